/*
 * Event data telling a handler whether to skip revalidating the action builders; the flag is set
 * once at construction and read through SkipBuilderRevalidation.
 */
#region Using Directives

using System;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

#endregion

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	internal class ActionValidationNeededEventArgs : EventArgs
	{
        private bool mSkipBuilderRevalidation;
        
        public ActionValidationNeededEventArgs(bool skipBuilderValidation)
		{
            this.mSkipBuilderRevalidation = skipBuilderValidation;
		}

        public bool SkipBuilderRevalidation
        {
            get { return this.mSkipBuilderRevalidation; }
        }
	}
}
