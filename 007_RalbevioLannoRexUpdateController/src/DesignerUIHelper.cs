/*
 * Shows dialogs, message boxes and error reports through the IUIService obtained from a designer
 * service provider. Every public method throws ArgumentNullException for a null provider. When the
 * provider has no IUIService, the Show methods return DialogResult.Cancel, so callers treat it
 * like a user cancel, and the error methods do nothing. The private helpers walk a control's
 * parent chain to choose right-to-left message box options.
 */
using System;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Globalization;

namespace Ralbevio.LannoRex.Update.Controller.Design
{
    static class DesignerUIHelper
    {
        #region UI methods

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static DialogResult ShowUIDialog(IServiceProvider serviceProvider, Form form)
        {
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");

            IUIService uiService = (IUIService)serviceProvider.GetService(typeof(IUIService));
            if (uiService != null)
            {
                return uiService.ShowDialog(form);
            }
            return DialogResult.Cancel;
        }

        /// <summary>
        /// A CommonDialog is not a Form, so instead of being passed to IUIService.ShowDialog it is
        /// shown modally, owned by the host's dialog owner window.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static DialogResult ShowUICommonDialog(IServiceProvider serviceProvider, CommonDialog dialog)
        {
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");

            IUIService uiService = (IUIService)serviceProvider.GetService(typeof(IUIService));
            if (uiService != null)
            {
                return dialog.ShowDialog(uiService.GetDialogOwnerWindow());
            }
            return DialogResult.Cancel;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static DialogResult ShowUIMessage(IServiceProvider serviceProvider, string message, string caption, MessageBoxButtons buttons)
        {
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");

            IUIService uiService = (IUIService)serviceProvider.GetService(typeof(IUIService));
            if (uiService != null)
            {
                return uiService.ShowMessage(message, caption, buttons);
            }
            return DialogResult.Cancel;
        }

        /// <summary>
        /// Shorthand for the overload below with no exception, which shows the message alone.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static void ShowUIErrorMessage(IServiceProvider serviceProvider, string errorMessage)
        {
            ShowUIErrorMessage(serviceProvider, errorMessage, null);
        }

        /// <summary>
        /// With an exception, IUIService.ShowError receives both the exception and the message; a
        /// null exception falls back to the message-only call.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public static void ShowUIErrorMessage(IServiceProvider serviceProvider, string errorMessage, Exception exception)
        {
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");

            IUIService uiService = (IUIService)serviceProvider.GetService(typeof(IUIService));
            if (uiService != null)
            {
                if (exception != null)
                {
                    uiService.ShowError(exception, errorMessage);
                }
                else
                {
                    uiService.ShowError(errorMessage);
                }
            }
            return;
        }

        #endregion

        #region Helper functions

        /// <summary>
        /// Right-to-left controls get RightAlign plus RtlReading; all others get 0, meaning no
        /// extra options.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        static MessageBoxOptions getMessageBoxOptions(Control control)
        {
            if (isRightToLeft(control))
                return MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
            else
                return 0;
        }

        /// <summary>
        /// Walks up the Parent chain, and the first explicit Yes or No decides the result while
        /// Inherit moves one level up. For Button (Inherit) in Panel (Inherit) on Form (No), the
        /// result is false. A null control, or a chain with no explicit setting, falls back to the
        /// current culture.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        static bool isRightToLeft(Control control)
        {
            Control ctrlNext = control;
            while (ctrlNext != null)
            {
                if (ctrlNext.RightToLeft == RightToLeft.Yes)
                    return true;
                if (ctrlNext.RightToLeft == RightToLeft.No)
                    return false;
                ctrlNext = ctrlNext.Parent;
            }
            return CultureInfo.CurrentCulture.TextInfo.IsRightToLeft;
        }

        #endregion
    }
}
