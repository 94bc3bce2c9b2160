using System;
using System.Runtime.Serialization;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    /// <summary>
    /// The exception thrown when the user cancels an async operation.
    /// </summary>
    [Serializable]
    class AsyncCanceledException : System.Exception
    {
        public AsyncCanceledException() : base() { }
        public AsyncCanceledException(string message) : base(message) { }
        public AsyncCanceledException(string message, System.Exception ex) : base(message, ex) { }
        /// <summary>
        /// Deserialization constructor. Without it, [Serializable] alone is not enough, and
        /// restoring this exception from a stream fails.
        /// </summary>
        protected AsyncCanceledException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
