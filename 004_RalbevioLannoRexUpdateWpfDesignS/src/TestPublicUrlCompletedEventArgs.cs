/*
 * Carries the boolean outcome of an asynchronous public URL test. Reading Result first rethrows
 * the stored error or reports cancellation, so a failed test never returns a value.
 */
using System;
using System.ComponentModel;

namespace Ralbevio.LannoRex.Update.Wpf.Design.Shared
{
    internal class TestPublicUrlCompletedEventArgs : AsyncCompletedEventArgs
    {
        private bool mResult;

        internal TestPublicUrlCompletedEventArgs(Exception error, bool cancelled, object userState, bool result)
            : base(error, cancelled, userState)
        {
            mResult = result;
        }

        public bool Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return mResult;
            }
        }
    }
}
