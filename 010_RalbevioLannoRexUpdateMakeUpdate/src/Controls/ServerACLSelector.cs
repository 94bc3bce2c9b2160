/*
 * A WinForms user control that lets the user pick which server access lists apply to a publish
 * location and choose a version access mode. Initialize fetches the application's lists
 * asynchronously. It can copy each list's selection from the location's ServerACLManager, then
 * fills the checked list box. After that, the ItemCheck handler writes every check change back
 * onto the ServerAccessList objects, so those objects hold the selection the caller reads from
 * ServerLists. The list box is enabled only while the combo box shows VersionSetting. A context
 * menu checks all items, none, or inverts them.
 */
using Ralbevio.LannoRex.Update.Engine.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls
{
    public class ServerACLSelector : UserControl
    {
        /// <summary>
        /// Keys into the inherited Events handler list; each event below stores its delegates under
        /// one of these objects instead of in a delegate field.
        /// </summary>
        private static readonly object StatusImageChangedEvent = new object();
        private static readonly object StatusTextChangedEvent = new object();
        private static readonly object ErrorChangedEvent = new object();
        private static readonly object CheckCompletedEvent = new object();

        private PublishLocation mPublishLocation;
        private object mPublishLocationCheckerLock;
        private UpdateProject mProject;
        private Exception mError;

        private IContainer components;
        private CheckedListBox lstAccessLists;
        private ComboBox cboAccessMode;
        private MiniHelpControl miniHelpControl1;
        private Label label1;
        private Panel panel1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem selectAllToolStripMenuItem;
        private ToolStripMenuItem selectNoneToolStripMenuItem;
        private ToolStripMenuItem invertToolStripMenuItem;

        public ServerACLSelector()
        {
            InitializeComponent();
            this.mPublishLocationCheckerLock = new object();
            
            // The items are the AccessMode values in Enum.GetValues order, and the rest of the
            // control casts between item index and AccessMode, so each value must equal its
            // position.
            this.cboAccessMode.DataSource = Enum.GetValues(typeof(AccessMode));
        }

        /// <summary>
        /// Clears only the project reference; the location, ServerLists and list box items stay as
        /// they were.
        /// </summary>
        internal void Uninitialize()
        {
            this.mProject = null;
        }

        /// <summary>
        /// Replaced on each Initialize call; the same objects are added to the list box, so check
        /// changes made there show up here.
        /// </summary>
        internal List<ServerAccessList> ServerLists
        {
            get;
            private set;
        }

        /// <summary>
        /// The mode is applied before the await, and the list box is rebuilt only after the lists
        /// arrive. When populateDefaults is false, each list keeps the IsSelected value it came
        /// back with.
        /// </summary>
        internal async Task Initialize(UpdateProject project, PublishLocation location, bool populateDefaults)
        {
            this.mProject = project;

            this.mPublishLocation = location;
            if (location.ServerACLManager != null)
            {
                // Setting SelectedIndex raises SelectedIndexChanged, which already toggles the
                // list box; the line that enables the list box below sets it again.
                this.cboAccessMode.SelectedIndex = (int)location.ServerACLManager.Mode;
            }


            this.ServerLists = await ServerLoginManager.BuilderServer.GetAppAccessListsAsync(this.mProject.ApplicationId);

            // A location whose raw upload directory equals the server publish constant but has no
            // manager gets one here, so the branch below enables the controls instead of disabling
            // them.
            if (location.RawUploadDirectory == ServerLoginManager.PUBLISHLOCATION
                && location.ServerACLManager == null)
            {
                //It's a new location, so it would be nice to pre-populate the server PublishLocation as a target 
                location.ServerACLManager = new ServerACLManager(location);
            }
            try
            {
                this.Visible = true;
                // BeginUpdate suspends redrawing while items are added; the finally block calls
                // EndUpdate even if a later step throws.
                this.lstAccessLists.BeginUpdate();
                if (this.lstAccessLists.Items.Count > 0)
                {
                    this.lstAccessLists.Items.Clear();
                }

                if (location.ServerACLManager == null)
                {
                    this.lstAccessLists.Enabled = false;
                    this.cboAccessMode.Enabled = false;
                }
                else
                {
                    this.lstAccessLists.Enabled = this.cboAccessMode.SelectedIndex == (int)AccessMode.VersionSetting;
                    this.cboAccessMode.Enabled = true;

                    foreach (ServerAccessList list in this.ServerLists)
                    {
                        //This populates the currently selected Lists on the ServerACLManager and initializes the current listboxes selection
                        if (populateDefaults)
                        {
                            // Matches by Id. For example, if the server returns lists 5 and 7 and
                            // the manager holds only 5, list 5 takes the manager's flag and list 7
                            // keeps its fetched value.
                            foreach (ServerAccessList index in location.ServerACLManager.Lists)
                            {
                                if (index.Id == list.Id) //it's selected for this location
                                {
                                    list.IsSelected = index.IsSelected;
                                    break; //no need to fire off more iterations
                                }
                            }
                        }

                        //now add it to the UI
                        this.lstAccessLists.Items.Add(list);
                        // SetItemChecked raises ItemCheck, which writes the same value back to
                        // list.IsSelected, so the object and the check box agree.
                        this.lstAccessLists.SetItemChecked(this.lstAccessLists.Items.Count - 1, list.IsSelected);
                    }
                }

                // With no items, the select and invert commands would have nothing to act on, so
                // the menu is disabled.
                this.contextMenuStrip1.Enabled = this.lstAccessLists.Items.Count > 0;
                this.Invalidate();
            }
            finally
            {
                this.lstAccessLists.EndUpdate();
            }
        }

        /// <summary>
        /// Checks only the first item whose Id matches and never unchecks anything; returns false
        /// when no item has that Id.
        /// </summary>
        internal bool SetCheckedForList(long id)
        {
            bool found = false;
            for (int i = 0; i < this.lstAccessLists.Items.Count; i++)
            {
                if (((ServerAccessList)this.lstAccessLists.Items[i]).Id == id)
                {
                    this.lstAccessLists.SetItemChecked(i, true);
                    found = true;
                    break;
                }
            }

            return found;
        }

        public AccessMode VersionAccessMode
        {
            get => (AccessMode)this.cboAccessMode.SelectedValue;
            set { this.cboAccessMode.SelectedIndex = (int)value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Exception Error
        {
            get { return this.mError; }
            // Raises ErrorChanged only when the reference changes, so assigning the same exception
            // twice fires the event once.
            private set
            {
                if (this.mError != value)
                {
                    this.mError = value;
                    this.OnErrorChanged(EventArgs.Empty);
                }
            }
        }

        protected virtual void OnStatusImageChanged(EventArgs e)
        {
            // The lookup returns null when nothing has subscribed, so the call is skipped.
            EventHandler handler = (EventHandler)this.Events[StatusImageChangedEvent];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnStatusTextChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)this.Events[StatusTextChangedEvent];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler StatusImageChanged { add { this.Events.AddHandler(StatusImageChangedEvent, value); } remove { this.Events.RemoveHandler(StatusImageChangedEvent, value); } }
        public event EventHandler StatusTextChanged { add { this.Events.AddHandler(StatusTextChangedEvent, value); } remove { this.Events.RemoveHandler(StatusTextChangedEvent, value); } }

        protected virtual void OnErrorChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)this.Events[ErrorChangedEvent];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnCheckCompleted(EventArgs e)
        {
            EventHandler handler = (EventHandler)this.Events[CheckCompletedEvent];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler ErrorChanged { add { this.Events.AddHandler(ErrorChangedEvent, value); } remove { this.Events.RemoveHandler(ErrorChangedEvent, value); } }
        public event EventHandler CheckCompleted { add { this.Events.AddHandler(CheckCompletedEvent, value); } remove { this.Events.RemoveHandler(CheckCompletedEvent, value); } }

        private void cboAccessMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox combo = (ComboBox)sender;
            // The access lists can be edited only while VersionSetting is selected. The item index
            // is the AccessMode value, as in Initialize.
            this.lstAccessLists.Enabled = combo.SelectedIndex == (int)AccessMode.VersionSetting;
        }

        /// <summary>
        /// ItemCheck fires before the box changes state, so the new value comes from e.NewValue
        /// rather than from the list box.
        /// </summary>
        private void lstAccessLists_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            CheckedListBox list = (CheckedListBox)sender;
            ((ServerAccessList)list.Items[e.Index]).IsSelected = e.NewValue == CheckState.Checked;
        }

        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < this.lstAccessLists.Items.Count; i++)
            {
                this.lstAccessLists.SetItemChecked(i, true);
            }
        }

        private void selectNoneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < this.lstAccessLists.Items.Count; i++)
            {
                this.lstAccessLists.SetItemChecked(i, false);
            }
        }

        private void invertToolStripMenuItem_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < this.lstAccessLists.Items.Count; i++)
            {
                // Reads each item's IsSelected, which ItemCheck keeps in step with its check box.
                // Setting item i changes only item i, so later reads are not affected.
                this.lstAccessLists.SetItemChecked(i, !((ServerAccessList)this.lstAccessLists.Items[i]).IsSelected);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the context menu, so disposing it also releases the menu.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The list box starts disabled until Initialize or a mode change enables
        /// it, and CheckOnClick toggles an item with a single click.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ServerACLSelector));
            this.lstAccessLists = new CheckedListBox();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.selectAllToolStripMenuItem = new ToolStripMenuItem();
            this.selectNoneToolStripMenuItem = new ToolStripMenuItem();
            this.invertToolStripMenuItem = new ToolStripMenuItem();
            this.cboAccessMode = new ComboBox();
            this.label1 = new Label();
            this.panel1 = new Panel();
            this.miniHelpControl1 = new MiniHelpControl();
            this.contextMenuStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lstAccessLists
            // 
            this.lstAccessLists.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lstAccessLists.CheckOnClick = true;
            this.lstAccessLists.ContextMenuStrip = this.contextMenuStrip1;
            this.lstAccessLists.Enabled = false;
            this.lstAccessLists.FormattingEnabled = true;
            this.lstAccessLists.IntegralHeight = false;
            this.lstAccessLists.Location = new Point(0, 0);
            this.lstAccessLists.Name = "lstAccessLists";
            this.lstAccessLists.Size = new Size(383, 218);
            this.lstAccessLists.TabIndex = 0;
            this.lstAccessLists.ItemCheck += new ItemCheckEventHandler(this.lstAccessLists_ItemCheck);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
                this.selectAllToolStripMenuItem,
                this.selectNoneToolStripMenuItem,
                this.invertToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new Size(138, 70);
            // 
            // selectAllToolStripMenuItem
            // 
            this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
            this.selectAllToolStripMenuItem.Size = new Size(137, 22);
            this.selectAllToolStripMenuItem.Text = "Select All";
            this.selectAllToolStripMenuItem.Click += new EventHandler(this.selectAllToolStripMenuItem_Click);
            // 
            // selectNoneToolStripMenuItem
            // 
            this.selectNoneToolStripMenuItem.Name = "selectNoneToolStripMenuItem";
            this.selectNoneToolStripMenuItem.Size = new Size(137, 22);
            this.selectNoneToolStripMenuItem.Text = "Select None";
            this.selectNoneToolStripMenuItem.Click += new EventHandler(this.selectNoneToolStripMenuItem_Click);
            // 
            // invertToolStripMenuItem
            // 
            this.invertToolStripMenuItem.Name = "invertToolStripMenuItem";
            this.invertToolStripMenuItem.Size = new Size(137, 22);
            this.invertToolStripMenuItem.Text = "Invert";
            this.invertToolStripMenuItem.Click += new EventHandler(this.invertToolStripMenuItem_Click);
            // 
            // cboAccessMode
            // 
            this.cboAccessMode.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.cboAccessMode.FormattingEnabled = true;
            this.cboAccessMode.Location = new Point(120, 3);
            this.cboAccessMode.Name = "cboAccessMode";
            this.cboAccessMode.Size = new Size(242, 21);
            this.cboAccessMode.TabIndex = 1;
            this.cboAccessMode.SelectedIndexChanged += new EventHandler(this.cboAccessMode_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(3, 6);
            this.label1.Name = "label1";
            this.label1.Size = new Size(113, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Version Access Mode:";
            // 
            // panel1
            // 
            this.panel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panel1.Controls.Add(this.lstAccessLists);
            this.panel1.Location = new Point(4, 30);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(383, 218);
            this.panel1.TabIndex = 5;
            // 
            // miniHelpControl1
            // 
            this.miniHelpControl1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.miniHelpControl1.HelpText = resources.GetString("miniHelpControl1.HelpText");
            this.miniHelpControl1.Location = new Point(368, 3);
            this.miniHelpControl1.Name = "miniHelpControl1";
            // 
            // ServerACLSelector
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.miniHelpControl1);
            this.Controls.Add(this.cboAccessMode);
            this.Name = "ServerACLSelector";
            this.Size = new Size(387, 248);
            this.contextMenuStrip1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
