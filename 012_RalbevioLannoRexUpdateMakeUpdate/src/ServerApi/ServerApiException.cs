/*
 * An internal exception type that adds nothing to Exception, so callers can catch it apart from
 * other errors.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate.ServerApi
{
    using System;
    using System.Reflection;
    using System.Runtime.Serialization;

    [Serializable()]
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ServerApiException : Exception
    {
        public ServerApiException()
        {
        }

        public ServerApiException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the causing exception as InnerException.
        /// </summary>
        public ServerApiException(string message, Exception ex) : base(message, ex)
        {
        }

        /// <summary>
        /// Needed for the Serializable attribute: rebuilds the exception from serialized data.
        /// </summary>
        protected ServerApiException(SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
