/*
 * Supplies image animations for five states, each built from the project's image resources on
 * first access and then kept in a static field. Working is the only one built from a sequence of
 * images, twelve in all; the error, login-required, completed and canceled states each wrap a
 * single image. Every later read returns the same instance, so all callers share one object per
 * state.
 */
using Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    internal static class AnimationDatas
    {
        private static AnimationData<System.Drawing.Image> mWorking;
        private static AnimationData<System.Drawing.Image> mError;
        private static AnimationData<System.Drawing.Image> mLoginRequired;
        private static AnimationData<System.Drawing.Image> mCompleted;
        private static AnimationData<System.Drawing.Image> mCanceled;

        public static AnimationData<System.Drawing.Image> Working
        {
            get
            {
                if (mWorking == null)
                {
                    mWorking = new AnimationData<System.Drawing.Image>(new System.Drawing.Image[] { Resources.Working01, Resources.Working02, Resources.Working03, Resources.Working04, Resources.Working05, Resources.Working06, Resources.Working07, Resources.Working08, Resources.Working09, Resources.Working10, Resources.Working11, Resources.Working12 }, 10);
                }
                return mWorking;
            }
        }

        public static AnimationData<System.Drawing.Image> Error
        {
            get
            {
                if (mError == null)
                {
                    mError = new AnimationData<System.Drawing.Image>(Resources.ErrorImage);
                }
                return mError;
            }
        }

        public static AnimationData<System.Drawing.Image> LoginRequired
        {
            get
            {
                if (mLoginRequired == null)
                {
                    mLoginRequired = new AnimationData<System.Drawing.Image>(Resources.KeyImage);
                }
                return mLoginRequired;
            }
        }

        public static AnimationData<System.Drawing.Image> Completed
        {
            get
            {
                if (mCompleted == null)
                {
                    mCompleted = new AnimationData<System.Drawing.Image>(Resources.Completed);
                }
                return mCompleted;
            }
        }

        public static AnimationData<System.Drawing.Image> Canceled
        {
            get
            {
                if (mCanceled == null)
                {
                    mCanceled = new AnimationData<System.Drawing.Image>(Resources.CanceledImage);
                }
                return mCanceled;
            }
        }
    }
}
