/*
 * An exception type that adds no data or behaviour to Exception; its constructors pass the message
 * and inner exception through to the base.
 */
using System;
using System.Runtime.Serialization;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    [Serializable()]
    class LoadCanceledException : Exception
    {
        // Constructors
        public LoadCanceledException() { }
        public LoadCanceledException(string message) : base(message) { }
        public LoadCanceledException(string message, Exception ex) : base(message, ex) { }
        /// <summary>
        /// This constructor lets [Serializable] instances be rebuilt from serialized data.
        /// </summary>
        protected LoadCanceledException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
