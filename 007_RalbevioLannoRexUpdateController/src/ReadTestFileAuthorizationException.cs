using System;
using System.Runtime.Serialization;

namespace Ralbevio.LannoRex.Update.Controller.Design {
    /// <summary>
    /// Exceptions that are returned when authorization has not been retrieved yet.
    /// </summary>
    [Serializable]
    public class ReadTestFileAuthorizationException : Exception {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReadTestFileAuthorizationException"/> class.
        /// </summary>
        public ReadTestFileAuthorizationException() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadTestFileAuthorizationException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public ReadTestFileAuthorizationException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadTestFileAuthorizationException"/> class that
        /// contains the specified message and a reference to the inner exception that is the cause of this
        /// exception.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="ex">The inner exception that is the cause of this exception.</param>
        public ReadTestFileAuthorizationException(string message, Exception ex) :
            base(message, ex) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadTestFileAuthorizationException"/> class.
        /// </summary>
        /// <param name="info">The serialization information.</param>
        /// <param name="context">The context.</param>
        protected ReadTestFileAuthorizationException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) { }
    }
}
