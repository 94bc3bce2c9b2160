/*
 * Gives the UpdateController component a smart-tag panel in the Windows Forms designer.
 * ActionLists builds one UpdateControllerActionList the first time it is asked. Each panel entry
 * names one of that list's public methods by string. Each such method hands the component's Site,
 * as service provider, to ActionListHelper, and the controller too where the job needs it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace Ralbevio.LannoRex.Update.Controller.Design
{
    /// <summary>
    /// The Windows Forms designer of UpdateController: its smart-tag list offers the jobs of
    /// ActionListHelper.
    /// </summary>
    public class UpdateControllerDesigner : ComponentDesigner
    {
        /// <summary>
        /// Built on the first read of ActionLists and returned on every later read, so the panel
        /// always shows the same list object.
        /// </summary>
        DesignerActionListCollection mActionLists;

        public override DesignerActionListCollection ActionLists
        {
            get
            {
                if (mActionLists == null)
                    mActionLists = new DesignerActionListCollection(new DesignerActionList[] { new UpdateControllerActionList(this.Component) });
                return mActionLists;
            }
        }

        class UpdateControllerActionList : DesignerActionList
        {
            public UpdateControllerActionList(IComponent component) : base(component)
            {
            }

            /// <summary>
            /// The cast throws InvalidCastException if the list was built for a component of
            /// another type.
            /// </summary>
            UpdateController Controller
            {
                get { return (UpdateController)this.Component; }
            }

            /// <summary>
            /// The component's Site serves as the service provider. It is null while the component
            /// is not sited.
            /// </summary>
            IServiceProvider Services
            {
                get { return this.Component.Site; }
            }

            public void NewSetup()
            {
                ActionListHelper.ShowNewSetupDialog(Services, Controller, null);
            }

            public void PasteProjectSettings()
            {
                ActionListHelper.PasteProjectProperties(Services, Controller);
            }

            public void LaunchMakeUpdate()
            {
                ActionListHelper.LaunchMakeUpdate(Services);
            }

            public void LaunchLogViewer()
            {
                ActionListHelper.LaunchLogViewer(Services, Controller.ApplicationId);
            }

            public void LaunchServiceRegistrationUtility()
            {
                ActionListHelper.LaunchServiceRegistrationUtility(Services);
            }

            public override DesignerActionItemCollection GetSortedActionItems()
            {
                DesignerActionItemCollection items = new DesignerActionItemCollection();
                // The member-name strings must match the public methods above exactly, because the
                // designer finds them by name. The category strings group the entries under Setup
                // and Tools. The last argument also offers each entry as a designer verb.
                items.Add(new DesignerActionMethodItem(this, "NewSetup", "New Setup...", "Setup", true));
                items.Add(new DesignerActionMethodItem(this, "PasteProjectSettings", "Paste Project Settings", "Setup", true));
                // The tools are offered only where the registry names their folder.
                if (ActionListHelper.CanLaunchApplications())
                {
                    items.Add(new DesignerActionMethodItem(this, "LaunchMakeUpdate", "Launch Make Update", "Tools", true));
                    items.Add(new DesignerActionMethodItem(this, "LaunchLogViewer", "Update Execution Log Viewer", "Tools", true));
                    items.Add(new DesignerActionMethodItem(this, "LaunchServiceRegistrationUtility", "Elevation Service Registration Utility", "Tools", true));
                }
                return items;
            }
        }
    }
}
