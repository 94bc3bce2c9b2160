/*
 * Defines an exception type for a failed authorization while reading a test file. Its four
 * constructors only pass their arguments to Exception, and the protected one lets it be
 * deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace Ralbevio.LannoRex.Update.Wpf.Design.Shared
{
    [Serializable]
    public class ReadTestFileAuthorizationException : Exception
    {
        public ReadTestFileAuthorizationException()
            : base() { }
        public ReadTestFileAuthorizationException(string message)
            : base(message) { }
        public ReadTestFileAuthorizationException(string message, Exception ex)
            : base(message, ex) { }
        protected ReadTestFileAuthorizationException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
