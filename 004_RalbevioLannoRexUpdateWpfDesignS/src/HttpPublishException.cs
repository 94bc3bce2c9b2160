using System;
using System.Runtime.Serialization;

namespace Ralbevio.LannoRex.Update.Wpf.Design.Shared
{
    /// <summary>
    /// This is a serializable exception class.  Format follows:
    /// http://msdn.microsoft.com/en-us/library/72se8y27.aspx
    /// </summary>
    [Serializable]
    public class HttpPublishException : Exception
    {
        //
        // For guidelines regarding the creation of new exception types, see
        //    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpgenref/html/cpconerrorraisinghandlingguidelines.asp
        // and
        //    http://msdn.microsoft.com/library/default.asp?url=/library/en-us/dncscol/html/csharp07192001.asp
        //

        public HttpPublishException() { }
        /// <summary>
        /// Takes only a message, with no inner exception.
        /// </summary>
        public HttpPublishException(string message) : base(message) { }
        /// <summary>
        /// Keeps the original exception as InnerException so the underlying HTTP failure stays
        /// available to the caller.
        /// </summary>
        public HttpPublishException(string message, Exception ex) : base(message, ex) { }

        // Constructor needed for serialization 
        // when exception propagates from a remoting server to the client.
        protected HttpPublishException(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}
