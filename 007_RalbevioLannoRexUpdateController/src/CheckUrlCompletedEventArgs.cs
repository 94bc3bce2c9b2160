/*
 * Carries a boolean result of an asynchronous operation; Result calls RaiseExceptionIfNecessary
 * first, so reading it after an error or cancellation throws instead of returning.
 */
using System;
using System.ComponentModel;

namespace Ralbevio.LannoRex.Update.Controller.Design
{
    class CheckUrlCompletedEventArgs : AsyncCompletedEventArgs
    {
        bool mResult;

        internal CheckUrlCompletedEventArgs(Exception error, bool cancelled, object userState, bool result)
            : base(error, cancelled, userState)
        {
            this.mResult = result;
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
