/*
 * An exception type whose parameterless form takes its message from project resources, plus the
 * standard message, inner-exception and serialization constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    [Serializable()]
    class ReadOnlyException : Exception
    {
        public ReadOnlyException()
            : base(Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.ReadOnlyException_DefaultMessage) { }

        public ReadOnlyException(string message) : base(message) { }
        public ReadOnlyException(string message, Exception ex) : base(message, ex) { }
        /// <summary>
        /// Used by the runtime to rebuild the exception from serialized data, together with the
        /// Serializable attribute.
        /// </summary>
        protected ReadOnlyException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
