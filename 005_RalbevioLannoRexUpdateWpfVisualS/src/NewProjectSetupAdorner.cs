/*
 * Puts a button on the primarily selected UpdateDisplay in the designer that runs the project
 * setup. The button and its panel are built once in the constructor, while Activate records the
 * model item that a later click reads and edits. A click first asks before overwriting an existing
 * setup, then shows NewProjectSetupWindow and passes its answers to DTEHelper.CreateNewProject as
 * a dictionary. Finally it copies the settings of the returned controller into the display's
 * properties inside one editing scope, so they commit together. A failure anywhere after the
 * dialog is shown to the user in an error box.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Model;
using Ralbevio.LannoRex.Update.Controller;
using Ralbevio.LannoRex.Update.Wpf.Design.Shared;
using Ralbevio.LannoRex.Update.Wpf.Design.Shared.Properties;

namespace Ralbevio.LannoRex.Update.Wpf.VisualStudio.Design.Four
{
    /// <summary>
    /// A "new setup" button on the selected UpdateDisplay: runs the new-project window, creates the
    /// update project through DTEHelper and writes the new settings into the display.
    /// </summary>
    internal class NewProjectSetupAdorner : PrimarySelectionAdornerProvider
    {
        /// <summary>
        /// Set by Activate; setup_Click relies on it, so the button is only usable after the
        /// adorner has been activated on an item.
        /// </summary>
        private ModelItem mItem;

        public NewProjectSetupAdorner()
        {
            Button setup = new Button();
            setup.Content = Resources.NewSetup_Description;
            setup.Click += setup_Click;
            AdornerPanel panel = new AdornerPanel();
            panel.Children.Add(setup);
            Adorners.Add(panel);
        }

        protected override void Activate(ModelItem item)
        {
            // Remembers the selected item, so the click handler can read its current value and
            // edit its properties.
            mItem = item;
            base.Activate(item);
        }

        private void setup_Click(object sender, RoutedEventArgs e)
        {
            UpdateDisplay display = (UpdateDisplay)mItem.GetCurrentValue();
            // A non-empty ApplicationId marks a display that is already set up; answering No
            // leaves it untouched.
            if (display.ApplicationId != Guid.Empty
                && MessageBox.Show(Resources.NewSetup_AlreadySetup_UpdateDisplay, Resources.NewSetup_AlreadySetup_Title, MessageBoxButton.YesNo) == MessageBoxResult.No)
                return;

            NewProjectSetupWindow window = new NewProjectSetupWindow();
            // ShowDialog returns a nullable bool, so only an explicit true continues; a closed or
            // cancelled window gives false or null.
            if (window.ShowDialog() != true)
                return;

            try
            {
                // The keys DTEHelper.CreateNewProject reads.
                Dictionary<string, object> settings = new Dictionary<string, object>();
                // The keys are matched by name on the reading side, so renaming one here breaks
                // that hand-over. PublicPath takes the window's UpdateLocation.
                settings["ApplicationId"] = window.ApplicationId;
                settings["PublicPath"] = window.UpdateLocation;
                settings["PublishLocation"] = window.PublishLocation;
                settings["ApplicationName"] = window.ApplicationName;
                settings["ElevationType"] = window.ElevationType;
                settings["UpdateLocationUserName"] = window.UpdateLocationUsername;
                settings["UpdateLocationPassword"] = window.UpdateLocationPassword;
                settings["UpdateLocationDomain"] = window.UpdateLocationDomain;
                settings["UseHostAssemblyVersion"] = window.UseHostAssemblyVersion;
                settings["RegisterApplication"] = window.RegisterApplication;
                using (UpdateController controller = DTEHelper.CreateNewProject(settings))
                {
                    // A null controller means no project was created; the display is left as it
                    // was and no scope is opened.
                    if (controller == null)
                        return;
                    using (ModelEditingScope scope = mItem.BeginEdit(Resources.NewSetup_TransactionDescription))
                    {
                        // The values come from the created controller rather than from the window,
                        // so the display gets what the project creation actually produced,
                        // including the PublicKeyToken that the window does not provide.
                        mItem.Properties["ApplicationId"].SetValue(controller.ApplicationId);
                        mItem.Properties["PublicKeyToken"].SetValue(controller.PublicKeyToken);
                        mItem.Properties["UpdateLocation"].SetValue(controller.UpdateLocation);
                        mItem.Properties["ElevationType"].SetValue(controller.ElevationType);
                        mItem.Properties["UpdateLocationUserName"].SetValue(controller.UpdateLocationUserName);
                        mItem.Properties["UpdateLocationPassword"].SetValue(controller.UpdateLocationPassword);
                        mItem.Properties["UpdateLocationDomain"].SetValue(controller.UpdateLocationDomain);
                        mItem.Properties["UseHostAssemblyVersion"].SetValue(controller.UseHostAssemblyVersion);
                        // UpdateController has no ApplicationName, so this one value is taken from
                        // the window.
                        mItem.Properties["ApplicationName"].SetValue(window.ApplicationName);
                        // Without Complete the edits are not committed when the scope is disposed.
                        scope.Complete();
                    }
                }
            }
            catch (Exception ex)
            {
                // This covers failures in both the project creation and the property edits; only
                // the exception message is shown, under the product title.
                MessageBox.Show(string.Format(CultureInfo.CurrentCulture, Resources.NewSetup_UnexpectedError, ex.Message), Resources.LannoRexUpdate, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
