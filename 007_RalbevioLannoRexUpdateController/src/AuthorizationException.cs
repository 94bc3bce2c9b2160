using System;
using System.Runtime.Serialization;

namespace Ralbevio.LannoRex.Update
{
    /// <summary>
    /// The exception reported when a publish location refuses the credentials (Controller.Design
    /// and Wpf.Design.Shared link this file).
    /// </summary>
    [Serializable]
    public class AuthorizationException : Exception
    {
        public AuthorizationException(string message, Exception ex) : base(message, ex)
        {
        }

        protected AuthorizationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
