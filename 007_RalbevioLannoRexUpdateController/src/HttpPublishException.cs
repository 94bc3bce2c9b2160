/*
 * Defines the exception type for failed HTTP publishes, with the usual message and inner-exception
 * constructors plus a serialization constructor.
 */
using System;
using System.Runtime.Serialization;
using Ralbevio.LannoRex.Update.Controller;

namespace Ralbevio.LannoRex.Update.Controller.Design
{
    /// <summary>
    /// The exception that is thrown when a publish over HTTP fails.
    /// </summary>
    [Serializable]
    public class HttpPublishException : Exception
    {
        public HttpPublishException()
        {
        }

        public HttpPublishException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying failure as the inner exception so its cause stays reachable.
        /// </summary>
        public HttpPublishException(string message, Exception ex) : base(message, ex)
        {
        }

        /// <summary>
        /// Used by runtime serialization, alongside the Serializable attribute, to rebuild the
        /// exception from serialized data.
        /// </summary>
        protected HttpPublishException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
