using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    /// <summary>
    /// The exception thrown when
    /// <see cref="Ralbevio.LannoRex.Update.EngineCoreDesign.Engine"/>.ApplicationId
    /// differs from the value of the ApplicationId property of the current update
    /// project.
    /// </summary>
    [Serializable]
    internal class ApplicationIdMismatchException : System.Exception
    {
        public ApplicationIdMismatchException() : base() { }
        public ApplicationIdMismatchException(string message) : base(message) { }
        public ApplicationIdMismatchException(string message, System.Exception ex) : base(message, ex) { }
        /// <summary>
        /// Required to deserialize this exception, for example across an AppDomain boundary. The
        /// base constructor restores the message and the inner exception from info.
        /// </summary>
        protected ApplicationIdMismatchException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
