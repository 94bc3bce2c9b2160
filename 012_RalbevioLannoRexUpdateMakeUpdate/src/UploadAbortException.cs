/*
 * Declares an internal serializable exception whose four constructors all pass straight to
 * Exception, so it carries nothing beyond a message and an optional inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  [Serializable]
  internal class UploadAbortException : Exception
  {
    public UploadAbortException()
    {
    }

    public UploadAbortException(string message)
            : base(message)
    {
    }

    public UploadAbortException(string message, Exception ex)
            : base(message, ex)
    {
    }

    /// <summary>
    /// Rebuilds the exception from SerializationInfo during deserialization, as the [Serializable]
    /// attribute calls for.
    /// </summary>
    protected UploadAbortException(SerializationInfo info, StreamingContext context)
            : base(info, context)
    {
    }
  }
}
