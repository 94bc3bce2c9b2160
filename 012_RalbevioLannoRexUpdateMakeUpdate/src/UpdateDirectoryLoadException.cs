/*
 * Declares an internal serializable exception type, offering the standard constructors for no
 * message, a message, or a message wrapping an inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace Ralbevio.LannoRex.Update.MakeUpdate {
    [Serializable]
    internal class UpdateDirectoryLoadException : Exception {
        public UpdateDirectoryLoadException() { }

        public UpdateDirectoryLoadException(string message) : base(message) { }

        public UpdateDirectoryLoadException(string message, Exception ex) : base(message, ex) { }

        /// <summary>
        /// Rebuilds the exception from serialized data, pairing with the Serializable attribute.
        /// </summary>
        protected UpdateDirectoryLoadException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
