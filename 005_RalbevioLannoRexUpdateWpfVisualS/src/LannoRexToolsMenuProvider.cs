using System;
using System.Windows;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.Services;
using Microsoft.Windows.Design.Interaction;
using Ralbevio.LannoRex.Update.Wpf.Design.Shared;

namespace Ralbevio.LannoRex.Update.Wpf.VisualStudio.Design.Four
{
    /// <summary>
    /// Provides a context menu for LannoRex components on the designer surface.
    /// </summary>
    internal class LannoRexToolsMenuProvider : PrimarySelectionContextMenuProvider
    {
        private MenuAction mMakeUpdate;
        private MenuAction mLogViewerAction;
        private MenuAction mRegUtilityAction;
        private Guid mAppId;

        /// <summary>
        /// Creates an instance of the <see cref="LannoRexToolsMenuProvider"/>
        /// </summary>
        public LannoRexToolsMenuProvider()
        {
            // Make out creation wizard accessible
            mMakeUpdate = new MenuAction("Make Update");
            // The pack URI loads the icon from the shared design assembly's resources, so the
            // assembly name and image path must match that assembly's build.
            mMakeUpdate.ImageUri = new Uri("pack://application:,,,/Ralbevio.LannoRex.Update.Wpf.Design.Shared;component/Images/LannoRexUpdateIcon.png", UriKind.Absolute);
            mMakeUpdate.Execute += mMakeUpdate_Execute;

            mLogViewerAction = new MenuAction("Update Execution Log Viewer");
            mLogViewerAction.ImageUri = new Uri("pack://application:,,,/Ralbevio.LannoRex.Update.Wpf.Design.Shared;component/Images/LogViewerIcon.png", UriKind.Absolute);
            mLogViewerAction.Execute += mLogViewerAction_Execute;

            mRegUtilityAction = new MenuAction("Elevation Service Registration Utility");
            mRegUtilityAction.ImageUri = new Uri("pack://application:,,,/Ralbevio.LannoRex.Update.Wpf.Design.Shared;component/Images/RegistrationUtilityIcon.png", UriKind.Absolute);
            mRegUtilityAction.Execute += mRegUtilityAction_Execute;

            // Group tools
            MenuGroup group = new MenuGroup("LannoRexToolsGroup", "LannoRex Tools");
            // HasDropDown shows the three tools as a submenu under "LannoRex Tools" rather than as
            // separate entries in the context menu.
            group.HasDropDown = true;
            group.Items.Add(mMakeUpdate);
            group.Items.Add(mLogViewerAction);
            group.Items.Add(mRegUtilityAction);

            // Add our group of tools to the main context window
            this.Items.Add(group);

            // Hook into update handler so we can grab app id
            UpdateItemStatus += LannoRexToolsMenuProvider_UpdateItemStatus;
        }

        /// <summary>
        /// This runs before the menu is shown. It caches the selected control's application id so
        /// the log viewer can open on that application.
        /// </summary>
        void LannoRexToolsMenuProvider_UpdateItemStatus(object sender, MenuActionEventArgs e)
        {
            ModelItem item = e.Selection.PrimarySelection;

            // The cast relies on this provider being attached only to UpdateDisplay through the
            // FeatureAttribute in the attribute table builder.
            UpdateDisplay sub = (UpdateDisplay)item.GetCurrentValue();

            if (sub.UpdateController != null)
            {
                mAppId = sub.UpdateController.ApplicationId;
            }
        }

        private void mMakeUpdate_Execute(object sender, MenuActionEventArgs e)
        {
            DTEHelper.LaunchMakeUpdate();
        }

        private void mRegUtilityAction_Execute(object sender, MenuActionEventArgs e)
        {
            DTEHelper.LaunchRegUtility();
        }

        private void mLogViewerAction_Execute(object sender, MenuActionEventArgs e)
        {
            string appId = "";

            // Guid.Empty means no id was captured, so the viewer gets no id. Otherwise "N" gives
            // 32 hex digits with no hyphens or braces.
            if (mAppId != Guid.Empty)
            {
                appId = mAppId.ToString("N");
            }

            DTEHelper.LaunchLogViewer(appId);
        }
    }
}
