/*
 * Builds and runs a Windows Forms pane for editing an update project's action lists. The pane
 * holds a palette of available actions, a strip of tabs with one tab per action list, the builders
 * of the active list, and an editor area for the active builder and its condition. Assigning
 * Project builds the palette from the loaded assembly references, adds a tab per list and hooks
 * the first list; assigning another value or disposing the pane reverses all of this through
 * unhookProject. Changes in the project's list collection and its undo manager reach the tabs and
 * toolbar through events, and selection changes in the list call showSelectedBuilder.
 * showSelectedBuilder passes the active builder to the nested SelectedEditorManager, and in
 * read-only mode it first hands over an XML round-tripped copy. Nested classes supply drag
 * reordering for the tab strip, a fixed-size tab button and the renderer that draws those buttons
 * as tabs.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Ralbevio.LannoRex.Update.Controller;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	/// <summary>
	/// Summary description for ActionListProjectPane.
	/// </summary>
	internal class ActionListProjectPane : System.Windows.Forms.UserControl, IProjectPane
	{
		/// <summary>
		/// Static bitmaps shared by every pane instance. updateListButtonImage picks the inactive
		/// image when the list is not in use, and otherwise picks the valid or invalid image based
		/// on the list's IsValid.
		/// </summary>
		private static Bitmap mActionListValidImage = Properties.Resources.ActionListStatusValid;
		private static Bitmap mActionListInvalidImage = Properties.Resources.ActionListStatusInvalid;
		private static Bitmap mActionListInactiveImage = Properties.Resources.ActionListStatusInactive;
		/// <summary>
		/// Guards the lazy creation of mSerializer in the Serializer property. The serializer is
		/// shared by all instances and is used only to copy the active action when the pane is
		/// read-only.
		/// </summary>
		private static object mSerializerLock = new object();
		private static Ralbevio.LannoRex.Update.Engine.ActionSerializer mSerializer;

		/// <summary>
		/// Owns the builder panel, the placeholder panel and the condition controls that are passed
		/// in by the constructor. Every editor that is shown, replaced or removed goes through this
		/// object.
		/// </summary>
		private SelectedEditorManager mEditorManager;
		private UpdateProject mProject;
		private bool mReadOnly;
		/// <summary>
		/// Holds the builder and the read-only mode that were last shown in the editor.
		/// showSelectedBuilder compares against them so that it rebuilds the editor only when the
		/// selection or the mode has changed. Resetting mLastBuilder to null forces the next call
		/// to rebuild.
		/// </summary>
		private ActionBuilder mLastBuilder;
		private bool mLastBuilderReadOnly;
		/// <summary>
		/// Stays true while the constructor lays out the splitters. During that time the
		/// SplitterMoved handlers do not write designer or restored distances back into the user
		/// preferences.
		/// </summary>
		private bool mLoadingSettings;
		/// <summary>
		/// Splitter distances taken from the designer layout before any preferences are applied.
		/// applySettings falls back to them when no non-default preferences exist.
		/// </summary>
		private int mDefaultActionPaletteWidth;
		private int mDefaultActionListHeight;
		/// <summary>
		/// The list whose builders are shown. It is null between unhookActionList and the next
		/// hookActionList, and after the project is unhooked.
		/// </summary>
		private ProjectActionList mActionList;
		/// <summary>
		/// Set while a paste adds several lists at once. The ItemAdded handler then adds tabs
		/// without switching to each new list, and the paste hooks the first pasted list when it is
		/// done.
		/// </summary>
		private bool mIsAddingMultipleLists;
		/// <summary>
		/// Set by DraggableToolStrip.OnDragOver only while it clicks a tab during an action drag,
		/// and cleared right after. hookActionList reads it to reselect the dragged builders by
		/// their indexes.
		/// </summary>
		private ActionBuildListMoveInfo? mSourceDragInfo;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.SplitContainer splitVertical;
		private ThemeBorderPanel pnlActionPalette;
		private MenuGroupControl menuGroupTasks;
		private System.Windows.Forms.ToolStrip tsActionPalette;
		private System.Windows.Forms.ToolStripLabel tslActionPalette;
		private System.Windows.Forms.ToolStripButton tsbCollapseActionPalette;
		private System.Windows.Forms.ToolStripButton tsbExpandActionPalette;
		private System.Windows.Forms.SplitContainer splitHorizontal;
		private System.Windows.Forms.ToolStrip tsActionList;
		private System.Windows.Forms.ToolStripButton tsbDeleteAction;
		private System.Windows.Forms.ToolStripButton tsbMoveActionUp;
		private System.Windows.Forms.ToolStripButton tsbMoveActionDown;
		private ActionList actionList;
		private TabLookPanel pnlBuilderHolder;
		private System.Windows.Forms.Panel pnlPlaceholderControls;
		private System.Windows.Forms.Button btnLocateAssembly;
		private System.Windows.Forms.Panel pnlBuilder;
		private System.Windows.Forms.ContextMenuStrip mnuActionList;
		private System.Windows.Forms.ToolStripMenuItem tsmDeleteAction;
		private System.Windows.Forms.ContextMenuStrip mnuActionPalette;
		private System.Windows.Forms.ToolStripMenuItem tsmSelectActions;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton tsbCutActions;
		private System.Windows.Forms.ToolStripButton tsbCopyActions;
		private System.Windows.Forms.ToolStripButton tsbPasteActions;
		private System.Windows.Forms.ToolStripMenuItem tsmCutActions;
		private System.Windows.Forms.ToolStripMenuItem tsmCopyActions;
		private System.Windows.Forms.ToolStripMenuItem tsmPasteActions;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripButton tsbIncludeAction;
		private System.Windows.Forms.Panel pnlCondition;
		private GhostValueTextBox txtCondition;
		private System.Windows.Forms.CheckBox chkUseCondition;
		private System.Windows.Forms.Panel pnlConditionDetails;
		private System.Windows.Forms.Button btnEditCondition;
		private System.Windows.Forms.Panel panel1;
		private DraggableToolStrip tsActionLists;
		private System.Windows.Forms.ToolStrip tsActionListControls;
		private System.Windows.Forms.ToolStripDropDownButton tsbActionListOptions;
		private System.Windows.Forms.ToolStripMenuItem tsmDeleteActionList;
		private System.Windows.Forms.ToolStripMenuItem tsmRenameActionList;
		private System.Windows.Forms.ToolStripButton tsbAddActionList;
		private System.Windows.Forms.ToolStripButton tsbUndo;
		private System.Windows.Forms.ToolStripButton tsbRedo;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;

		public ActionListProjectPane()
		{
			// This is set before InitializeComponent because the designer code and applySettings
			// both move the splitters, which raises SplitterMoved.
			mLoadingSettings = true;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Gives the reordering strip access to this pane, so that a dropped tab can move the
			// matching list in mProject.
			tsActionLists.Owner = this;
			// A single renderer instance draws both the list tabs and the add-list strip next to
			// them.
			var buttonRenderer = new TabButtonRenderer();
			tsActionLists.Renderer = buttonRenderer;
			tsActionListControls.Renderer = buttonRenderer;

			mEditorManager = new SelectedEditorManager(pnlBuilder, pnlPlaceholderControls, pnlCondition, chkUseCondition, txtCondition);

			// The order matters here. The designer distances must be read before applySettings can
			// replace them with the stored preference values.
			saveDefaultSettings();
			applySettings();

			mLoadingSettings = false;

			// mProject is still null at this point, so setControlStates disables the toolbars, the
			// palette, the list and the editor holder.
			setControlStates();

			// Collapsing happens after the settings are applied, so the collapsed layout wins over
			// the restored palette width. collapseActionPalette also writes the flag back to the
			// preferences.
			if (Utilities.UserPreferences != null && Utilities.UserPreferences.ActionPaletteCollapsed)
			{
				collapseActionPalette();
			}

			// On every idle cycle, enablePasteButton checks the clipboard so the paste commands
			// stay current. Application.Idle is a static event, so Dispose removes this handler to
			// release the pane.
			Application.Idle += new EventHandler(Application_Idle);
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// A new delegate built from the same instance and method compares equal to the
				// subscribed delegate, so this removes the handler that the constructor added.
				Application.Idle -= new EventHandler(Application_Idle);

				if (mProject != null)
				{
					// unhookProject detaches from the project, its undo manager and the static
					// ActionAssemblyManager.ReferencesChanged event, and it removes every tab.
					unhookProject();
				}

				if (components != null) components.Dispose();
			}
			base.Dispose(disposing);
		}

		internal void FocusListBox()
		{
			actionList.FocusListBox();
		}



		#region Properties
		/// <summary>
		/// The explicit IProjectPane members forward to the Control members with the same names.
		/// </summary>
		bool IProjectPane.Enabled
		{
			get { return this.Enabled; }
			set { this.Enabled = value; }
		}

		bool IProjectPane.Visible
		{
			get { return this.Visible; }
			set { this.Visible = value; }
		}

		bool IProjectPane.Focus()
		{
			return this.Focus();
		}

		public UpdateProject Project
		{
			get
			{
				return mProject;
			}
			set
			{
				// Assigning the same project returns early, so the tabs and the palette are not
				// torn down and rebuilt.
				if (mProject == value)
				{
					return;
				}

				// unhookProject reads mProject, so it runs before the field is replaced. The new
				// project is hooked only after the field holds it.
				if (mProject != null)
				{
					unhookProject();
				}

				mProject = value;

				if (mProject != null)
				{
					hookProject();
				}

				setControlStates();
			}
		}

		public bool ReadOnly
		{
			get
			{
				return mReadOnly;
			}
			set
			{
				if (mReadOnly == value)
				{
					return;
				}

				// After the flag changes, showSelectedBuilder rebuilds the editor because
				// mReadOnly now differs from mLastBuilderReadOnly. The editor switches between the
				// live builder and a read-only copy.
				mReadOnly = value;
				setControlStates();

				if (mProject != null)
				{
					showSelectedBuilder(false);
				}
			}
		}
		#endregion

		protected override void OnHelpRequested(HelpEventArgs e)
		{
			HelpUtility.ShowHelpTopic(HelpTopic.ActionListTab);
			e.Handled = true;
		}

		/// <summary>
		/// Double-checked locking: the unlocked null test skips the lock once the serializer
		/// exists, and the second test inside the lock stops two threads from each creating one.
		/// The serializer is constructed with a null argument.
		/// </summary>
		private static Ralbevio.LannoRex.Update.Engine.ActionSerializer Serializer
		{
			get
			{
				if (mSerializer == null)
				{
					lock (mSerializerLock)
					{
						if (mSerializer == null)
						{
							mSerializer = new Ralbevio.LannoRex.Update.Engine.ActionSerializer(null);
						}
					}
				}

				return mSerializer;
			}
		}

        

		/// <summary>
		/// Creates the tab for a list and stores the list in Tag, which every lookup in this file
		/// relies on. It subscribes to the list's in-use, validity and name events, so the tab must
		/// later go through destroyListButton to detach them.
		/// </summary>
		private TabStripButton createListButton(ProjectActionList list)
		{
			TabStripButton button = new TabStripButton();
			button.AutoToolTip = false;
			button.Tag = list;
			button.Margin = new Padding(0);
			button.Padding = new Padding(0);

			list.IsInUseChanged += new EventHandler(list_IsInUseChanged);
			list.IsValidChanged += new EventHandler(list_IsValidChanged);
			list.NameChanged += new EventHandler(list_NameChanged);

			updateListButtonImage(list, button);
			updateListButtonText(list, button);

			button.Click += new EventHandler(listButton_Click);
			button.MouseEnter += new EventHandler(listButton_MouseEnter);

			return button;
		}

		/// <summary>
		/// Reverses createListButton by detaching the list and button handlers and removing the
		/// button from the strip. It expects button.Tag to be a ProjectActionList.
		/// </summary>
		private void destroyListButton(TabStripButton button)
		{
			ProjectActionList list = (ProjectActionList)button.Tag;
			list.IsInUseChanged -= new EventHandler(list_IsInUseChanged);
			list.IsValidChanged -= new EventHandler(list_IsValidChanged);
			list.NameChanged -= new EventHandler(list_NameChanged);

			button.Click -= new EventHandler(listButton_Click);
			button.MouseEnter -= new EventHandler(listButton_MouseEnter);

			tsActionLists.Items.Remove(button);
		}

		/// <summary>
		/// During a rename, the tab's slot holds a ToolStripTextBox whose Tag is the hidden button,
		/// so this yields that button in its place. Any other item type is skipped.
		/// </summary>
		private IEnumerable<TabStripButton> getActionListButtons()
		{
			foreach (var item in tsActionLists.Items)
			{
				var button = item as TabStripButton;
				if (button != null)
				{
					yield return button;
				}
				else
				{
					var textBox = item as ToolStripTextBox;
					if (textBox != null)
					{
						yield return (TabStripButton)textBox.Tag;
					}
				}
			}
		}

		/// <summary>
		/// Compares by reference against each tab's Tag and returns null when the list has no tab,
		/// for example before its ItemAdded event has been handled.
		/// </summary>
		private TabStripButton getActionListButton(ProjectActionList list)
		{
			foreach (TabStripButton button in getActionListButtons())
			{
				if (button.Tag == list)
				{
					return button;
				}
			}

			return null;
		}

		private void updateListImage(ProjectActionList list)
		{
			TabStripButton button = getActionListButton(list);
			if (button != null)
			{
				updateListButtonImage(list, button);
			}
		}

		private void updateListButtonImage(ProjectActionList list, TabStripButton button)
		{
			if (!list.IsInUse)
			{
				button.Image = mActionListInactiveImage;
			}
			else if (list.IsValid)
			{
				button.Image = mActionListValidImage;
			}
			else
			{
				button.Image = mActionListInvalidImage;
			}
		}

		private void updateListText(ProjectActionList list)
		{
			TabStripButton button = getActionListButton(list);
			if (button != null)
			{
				updateListButtonText(list, button);
			}
		}

		private void updateListButtonText(ProjectActionList list, TabStripButton button)
		{
			// The primary list has an empty name, so its tab shows the resource text instead.
			if (string.IsNullOrEmpty(list.Name))
			{
				button.Text = Properties.Resources.ActionListName_Primary;
			}
			else
			{
				button.Text = list.Name;
			}
		}

		private void list_IsInUseChanged(object sender, EventArgs e)
		{
			updateListImage((ProjectActionList)sender);
		}

		private void list_IsValidChanged(object sender, EventArgs e)
		{
			updateListImage((ProjectActionList)sender);
		}
		
		private void list_NameChanged(object sender, EventArgs e)
		{
			updateListText((ProjectActionList)sender);
		}

		/// <summary>
		/// A click on an inactive tab switches to its list. A click on the tab that is already
		/// active starts an in-place rename.
		/// </summary>
		private void listButton_Click(object sender, EventArgs e)
		{
			TabStripButton button = (TabStripButton)sender;
			ProjectActionList list = (ProjectActionList)button.Tag;
			if (list != mActionList)
			{
				hookActionList(list, false);
			}
			else
			{
				startEditingActionList(button, list);
			}			
		}

		private void startEditingActionList(TabStripButton button, ProjectActionList list)
		{
			// The primary list at index 0 cannot be renamed, and nothing happens when no project
			// is loaded.
			if (mProject == null || list == mProject.ActionLists[0])
			{
				return;
			}

			// AutoSize is turned off so that the box takes exactly the width and height of the
			// button it covers.
			ToolStripTextBox nameBox = new ToolStripTextBox();
			nameBox.AutoSize = false;
			nameBox.Margin = button.Margin;
			nameBox.Width = button.Bounds.Width;
			nameBox.Height = button.Bounds.Height;
			nameBox.Text = button.Text;
			// Three paths commit the rename: losing focus, pressing Enter, and a click outside the
			// box. All three end in destroyActionListTextBox.
			nameBox.LostFocus += new EventHandler(actionListTextBox_LostFocus);
			nameBox.KeyPress += new KeyPressEventHandler(actionListTextBox_KeyPress);
			nameBox.TextChanged += new EventHandler(actionListTextBox_TextChanged);
			nameBox.SelectAll();
			nameBox.Tag = button;

			// The text box is displayed in place of the tab button to make editing
			// easier. We don't want all the buttons to disappear from the button list
			// though, and just move around in weird ways when the text gets longer, so we
			// keep the button, and just mess with its text.
			int index = tsActionLists.Items.IndexOf(button);
			button.Text = nameBox.Text;

			// Now swap the text box in for the button.
			tsActionLists.Items.RemoveAt(index);
			tsActionLists.Items.Insert(index, nameBox);

			// Make sure it gets focus
			nameBox.Focus();

			// If the user tries to click somewhere else that requires hitting multiple
			// controls (like back the the save button, which may need to move the tab
			// strip back to its normal layout), they'll have to hit one control to
			// remove the text box, then another to actually do what they wanted. To
			// make things more streamlined, we set up a special click handler that
			// applies the text change then passes the external click on to its normal
			// target.
			nameBox.TextBox.Tag = nameBox;
			// The inner TextBox's Tag points back to the ToolStripTextBox, so
			// handleActionListTextBoxExternalClick can find the box from the control that
			// PopupManager passes in.
			PopupManager.SetPopupControl(nameBox.TextBox, new PopupExternalClickCallback(handleActionListTextBoxExternalClick));
		}

		/// <summary>
		/// Only one rename box exists at a time, so the loop stops at the first one it finds.
		/// </summary>
		private void stopEditingActionList()
		{
			foreach (var item in tsActionLists.Items)
			{
				var nameBox = item as ToolStripTextBox;
				if (nameBox != null)
				{
					destroyActionListTextBox(nameBox);
					break;
				}
			}
		}

		private bool handleActionListTextBoxExternalClick(Control activePopupControl, Point screenClickLocation, IntPtr targetWindowHandle)
		{
			// Commits the rename and restores the tab before the outside click is handled.
			destroyActionListTextBox((ToolStripTextBox)activePopupControl.Tag);
			return true;
		}

		private void actionListTextBox_LostFocus(object sender, EventArgs e)
		{
			destroyActionListTextBox((ToolStripTextBox)sender);
		}

		/// <summary>
		/// Repairs text that arrives by paste, which bypasses KeyPress. The caret is clamped to the
		/// new length: a caret at 5 in text that shrinks to 3 characters moves to 3.
		/// </summary>
		private void actionListTextBox_TextChanged(object sender, EventArgs e)
		{
			ToolStripTextBox textBox = (ToolStripTextBox)sender;
			if (!UpdateEngine.IsActionListNameValid(textBox.Text))
			{
				int selStart = textBox.SelectionStart;
				textBox.Text = UpdateEngine.MakeActionListNameValid(textBox.Text);
				textBox.SelectionStart = Math.Min(textBox.Text.Length, selStart);
			}
		}

		private void actionListTextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Only printable characters, from space upward, are tested one at a time. Control
			// characters such as Backspace pass through, and a rejected character is dropped by
			// setting Handled.
			if (e.KeyChar >= ' ')
			{
				if (!UpdateEngine.IsActionListNameValid(e.KeyChar.ToString()))
				{
					e.Handled = true;
					return;
				}
			}

			if (e.KeyChar == '\r')
			{
				destroyActionListTextBox((ToolStripTextBox)sender);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Ends a rename by detaching the box, applying the name and putting the tab button back
		/// where the box was. The handlers are removed before the box leaves the strip so that its
		/// LostFocus cannot call this method a second time.
		/// </summary>
		private void destroyActionListTextBox(ToolStripTextBox textBox)
		{
			// Removes the ability to hit any old control to commit the current tab name change.
			PopupManager.RemovePopupControl(textBox.TextBox);

			var button = (TabStripButton)textBox.Tag;

			// Decouple all the events
			textBox.LostFocus -= new EventHandler(actionListTextBox_LostFocus);
			textBox.KeyPress -= new KeyPressEventHandler(actionListTextBox_KeyPress);
			textBox.TextChanged -= new EventHandler(actionListTextBox_TextChanged);

			// The index is -1 if the box is no longer in the strip, for example after every item
			// was removed. In that case the name is applied but no button is restored.
			int index = tsActionLists.Items.IndexOf(textBox);
			
			// Change the name of the list. This will fire an event that will cause us to
			// set the button text itself.
			ProjectActionList list = (ProjectActionList)button.Tag;
			// renameActionList shows a message and leaves the name unchanged when the name is
			// invalid. The button is restored either way.
			renameActionList(list, textBox.Text);

			// Swap the button back in place of the text box.
			if (index != -1)
			{
				tsActionLists.Items.RemoveAt(index);
				// A removed box left undisposed still gets paint messages (Mono fails on them).
				textBox.Dispose();

				// However, if there is currently a button in place for it because the user
				// used undo, we can't put it back in.
				bool canSwapButton = true;
				// Items are compared by Tag. A button whose Tag already holds this list, such as
				// one recreated by undo, means the saved button must not be inserted a second
				// time.
				foreach (ToolStripItem item in tsActionLists.Items)
				{
					if (item.Tag == button.Tag)
					{
						canSwapButton = false;
						break;
					}
				}

				// The strip may have shrunk while the box was up, so the insert happens only when
				// the old index is still a valid insert position.
				if (canSwapButton && index <= tsActionLists.Items.Count)
				{
					tsActionLists.Items.Insert(index, button);
				}
			}

			if (mProject != null)
			{
				// The undo manager seals its current action even when the name was rejected.
				mProject.ActionsUndoManager.SealCurrentAction();
			}
		}

		/// <summary>
		/// The tooltip text is built on hover, so it reflects the list's broken rules at that
		/// moment. This relies on mProject being set, which holds while tabs exist because
		/// hookProject creates them and unhookProject removes them.
		/// </summary>
		private void listButton_MouseEnter(object sender, EventArgs e)
		{
			TabStripButton button = (TabStripButton)sender;
			ProjectActionList list = (ProjectActionList)button.Tag;
			if (!list.IsValid)
			{
				button.ToolTipText = mProject.CreateBrokenRulesTextForActionList(list);
			}
			else
			{
				button.ToolTipText = string.Empty;
			}
		}

		/// <summary>
		/// Moves a list to index 1, directly after the primary list at index 0. The delegate type
		/// matches this method's signature.
		/// </summary>
		private delegate void MoveActionListToFrontCallback(UpdateProject project, ProjectActionList list);
		private void moveActionListToFront(UpdateProject project, ProjectActionList list)
		{
			project.MoveActionList(project.ActionLists.IndexOf(list), 1);
		}

		/// <summary>
		/// Makes a list the active one by unhooking the previous list, checking the new list's tab,
		/// binding its builders to the list control and selecting builders. It then subscribes to
		/// the list's changes and enables the list options unless the list is the primary one.
		/// </summary>
		private void hookActionList(ProjectActionList list, bool delayMoveToFront)
		{
			unhookActionList();

			TabStripButton button = getActionListButton(list);
			if (button != null)
			{
				button.Checked = true;
			}
			
			mActionList = list;

			actionList.ActionBuilders = mActionList.ActionBuilders;
			if (mActionList.ActionBuilders.Count > 0)
			{
				// First check if we're rebuilding the list because of a drop operation.
				if (mSourceDragInfo != null)
				{
					// Just in case, confirm that this is the current list.
					if (mSourceDragInfo.Value.SourceListIndex == mProject.ActionLists.IndexOf(mActionList))
					{
						// Keeps only the dragged indexes that fall inside this list. For example,
						// indexes {2, 7} in a list of 5 builders select only the builder at index
						// 2.
						List<ActionBuilder> filteredBuilders = new List<ActionBuilder>(mSourceDragInfo.Value.GetSourceIndexes().Length);
						foreach (int builderIndex in mSourceDragInfo.Value.GetSourceIndexes())
						{
							if (builderIndex >= 0 && builderIndex < mActionList.ActionBuilders.Count)
							{
								filteredBuilders.Add(mActionList.ActionBuilders[builderIndex]);
							}
						}

						// Only select if at least one index is in range.
						actionList.SelectMultipleBuilders(filteredBuilders);
					}
				}
				else
				{
					// Otherwise keep things simple, and just select the first element.
					actionList.SelectSingleBuilder(mActionList.ActionBuilders[0]);
				}
			}

			// Any change to the builders, and any change to a builder's skip flag, refreshes the
			// toolbar states. unhookActionList removes both handlers.
			mActionList.ActionBuilders.ListChanged += new ListChangedEventHandler(actionBuilders_ListChanged);
			mActionList.ActionBuilders.ItemIsSkippedChanged += new EventHandler<ListItemChangedEventArgs>(actionBuilders_ItemIsSkippedChanged);

			// The primary list cannot be deleted or renamed, so its options are disabled.
			bool isPrimaryList = (list == mProject.ActionLists[0]);

			tsmDeleteActionList.Enabled = !isPrimaryList;
			tsmRenameActionList.Enabled = !isPrimaryList;
			tsbActionListOptions.Enabled = !isPrimaryList;
		}

		/// <summary>
		/// Does nothing when no list is hooked. Otherwise it unchecks all tabs, unbinds the
		/// builders from the list control and disables the list options until another list is
		/// hooked.
		/// </summary>
		private void unhookActionList()
		{
			if (mActionList != null)
			{
				foreach (TabStripButton button in getActionListButtons())
				{
					button.Checked = false;
				}

				actionList.ActionBuilders = null;

				mActionList.ActionBuilders.ListChanged -= new ListChangedEventHandler(actionBuilders_ListChanged);
				mActionList.ActionBuilders.ItemIsSkippedChanged -= new EventHandler<ListItemChangedEventArgs>(actionBuilders_ItemIsSkippedChanged);
				mActionList = null;

				tsmDeleteActionList.Enabled = false;
				tsmRenameActionList.Enabled = false;
				tsbActionListOptions.Enabled = false;
			}
		}

		/// <summary>
		/// The palette is built first, then the tabs are added in project order, so tab indexes
		/// match ActionLists indexes. The project must contain at least one list because index 0 is
		/// hooked. The undo and redo buttons are set from the current state because the Changed
		/// events fire only on later changes.
		/// </summary>
		private void hookProject()
		{
			createActionPalette();

			foreach (ProjectActionList list in mProject.ActionLists)
			{
				tsActionLists.Items.Add(createListButton(list));
			}

			hookActionList(mProject.ActionLists[0], false);
			ActionAssemblyManager.ReferencesChanged += new EventHandler(ActionAssemblyManager_ReferencesChanged);

			mProject.ActionLists.ListChanged += new ListChangedEventHandler(mProject_ActionLists_ListChanged);

			mProject.ActionsUndoManager.CanUndoChanged += mProject_ActionsUndoManager_CanUndoChanged;
			mProject.ActionsUndoManager.CanRedoChanged += mProject_ActionsUndoManager_CanRedoChanged;
			tsbUndo.Enabled = mProject.ActionsUndoManager.CanUndo;
			tsbRedo.Enabled = mProject.ActionsUndoManager.CanRedo;

			tsbAddActionList.Enabled = true;
		}

		#region --- Undo/Redo ---

		void mProject_ActionsUndoManager_CanUndoChanged(object sender, EventArgs e)
		{
			// The undo manager may raise this event from another thread. Invoke re-runs the
			// handler on the UI thread and waits for it to finish.
			if (this.InvokeRequired)
			{
				this.Invoke((EventHandler)mProject_ActionsUndoManager_CanUndoChanged, new object[] { sender, e });
				return;
			}

			tsbUndo.Enabled = mProject.ActionsUndoManager.CanUndo;
		}

		void mProject_ActionsUndoManager_CanRedoChanged(object sender, EventArgs e)
		{
			if (this.InvokeRequired)
			{
				this.Invoke((EventHandler)mProject_ActionsUndoManager_CanRedoChanged, new object[] { sender, e });
				return;
			}

			tsbRedo.Enabled = mProject.ActionsUndoManager.CanRedo;
		}

		#endregion --- Undo/Redo ---

		/// <summary>
		/// Mirrors the project's list collection onto the tab strip. Event indexes map directly to
		/// strip indexes because the add-list button sits on a separate strip.
		/// </summary>
		private void mProject_ActionLists_ListChanged(object sender, ListChangedEventArgs e)
		{
			if (this.InvokeRequired)
			{
				this.Invoke((ListChangedEventHandler)mProject_ActionLists_ListChanged, new object[] { sender, e });
				return;
			}

			switch (e.ListChangedType)
			{
				case ListChangedType.ItemAdded:
					// A new list gets its tab at the same index and becomes active, unless a
					// multi-list paste is in progress.
					TabStripButton newButton = createListButton(mProject.ActionLists[e.NewIndex]);
					tsActionLists.Items.Insert(e.NewIndex, newButton);

					if (!mIsAddingMultipleLists)
					{
						hookActionList(mProject.ActionLists[e.NewIndex], true);
					}
					break;

				case ListChangedType.ItemDeleted:
					// If the active list was the one deleted, the primary list becomes active.
					if (mActionList != null && !mProject.ActionLists.Contains(mActionList))
					{
						unhookActionList();
						hookActionList(mProject.ActionLists[0], false);
					}

					// A rename box must leave the strip before the loop below runs, because the
					// loop casts every item to TabStripButton and would fail on a
					// ToolStripTextBox.
					stopEditingActionList();

					foreach (TabStripButton button in tsActionLists.Items)
					{
						if (!mProject.ActionLists.Contains((ProjectActionList)button.Tag))
						{
							// Each event removes one list, so one stale tab is removed. The break
							// also stops the enumeration after the collection has been changed.
							destroyListButton(button);
							break;
						}
					}
					break;

				case ListChangedType.ItemMoved:
					// The moved list now sits at NewIndex, so its tab is taken out and reinserted
					// at that same index.
					ProjectActionList activeList = mProject.ActionLists[e.NewIndex];
					TabStripButton buttonToMove = getActionListButton(activeList);
					if (buttonToMove != null)
					{
						tsActionLists.Items.Remove(buttonToMove);
						tsActionLists.Items.Insert(e.NewIndex, buttonToMove);
					}
					break;

				// A reset can replace any number of lists, so the whole project is unhooked and
				// hooked again.
				case ListChangedType.Reset:
					unhookProject();
					hookProject();
					break;
			}
		}

		/// <summary>
		/// Reverses hookProject and expects mProject to still be set. It also clears the
		/// last-builder record, so the next showSelectedBuilder call rebuilds the editor.
		/// </summary>
		private void unhookProject()
		{
			unhookActionList();

			ActionAssemblyManager.ReferencesChanged -= new EventHandler(ActionAssemblyManager_ReferencesChanged);
			mProject.ActionLists.ListChanged -= new ListChangedEventHandler(mProject_ActionLists_ListChanged);

			mProject.ActionsUndoManager.CanUndoChanged -= mProject_ActionsUndoManager_CanUndoChanged;
			mProject.ActionsUndoManager.CanRedoChanged -= mProject_ActionsUndoManager_CanRedoChanged;

			clearActionPalette();

			mEditorManager.RemoveEditor();

			mLastBuilder = null;
			mLastBuilderReadOnly = false;

			stopEditingActionList();

			// Removes tabs from the front until the strip is empty. The cast is safe only because
			// stopEditingActionList has already taken out any rename box.
			while (tsActionLists.Items.Count > 0)
			{
				destroyListButton((TabStripButton)tsActionLists.Items[0]);
			}

			tsbAddActionList.Enabled = false;
		}

		// This is the only way I've found to get certain keystrokes that would bypass what
		// would normally be a "sinking" event. In this case, we want it to override Home,
		// End, and the rest.
		protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
		{
			// Ctrl+Z and Ctrl+Y are routed through the toolbar buttons, so the buttons' Enabled
			// states gate the shortcuts and the same click handlers run.
			if (e.Control)
			{
				// Catch a few of the normally "sunken" keydown events.
				if (e.KeyCode == Keys.Z)
				{
					if (tsbUndo.Enabled)
					{
						tsbUndo.PerformClick();
					}
				}
				else if (e.KeyCode == Keys.Y)
				{
					if (tsbRedo.Enabled)
					{
						tsbRedo.PerformClick();
					}
				}
			}

			base.OnPreviewKeyDown(e);
		}

		private void actionBuilders_ListChanged(object sender, ListChangedEventArgs e)
		{
			setActionButtonStates();
		}

		private void actionBuilders_ItemIsSkippedChanged(object sender, ListItemChangedEventArgs e)
		{
			setActionButtonStates();
		}

		/// <summary>
		/// Sets the static enabled states from whether a project is loaded and whether the pane is
		/// read-only, then hands over to setDynamicControlStates for the states that depend on the
		/// selection.
		/// </summary>
		private void setControlStates()
		{
			if (mProject == null)
			{
				tsActionList.Enabled = false;
				tsActionPalette.Enabled = false;
				menuGroupTasks.Enabled = false;
				actionList.Enabled = false;
				pnlBuilderHolder.Enabled = false;

				tsbCutActions.Enabled = false;
				tsbCopyActions.Enabled = false;
				tsbPasteActions.Enabled = false;
				tsbIncludeAction.Enabled = false;
			}
			else
			{
				tsActionList.Enabled = true;
				tsActionPalette.Enabled = true;
				menuGroupTasks.Enabled = true;
				actionList.Enabled = true;
				pnlBuilderHolder.Enabled = true;
				tsbIncludeAction.Enabled = true;

				if (!mReadOnly)
				{
					actionList.AllowActionReorder = true;
					actionList.AllowNewActions = true;
					actionList.AllowSetActionSkipping = true;
				}
				else
				{
					actionList.AllowActionReorder = false;
					actionList.AllowNewActions = false;
					actionList.AllowSetActionSkipping = false;
				}

				setDynamicControlStates();
			}
		}

		private void setDynamicControlStates()
		{
			// Deleting and cutting need a selection and write access. Copying needs only a
			// selection.
			tsbDeleteAction.Enabled = (actionList.SelectedBuilders.Count > 0 && !mReadOnly);

			if (actionList.SelectedBuilders.Count > 0)
			{
				tsbCutActions.Enabled = !mReadOnly;
				tsbCopyActions.Enabled = true;
			}
			else
			{
				tsbCutActions.Enabled = false;
				tsbCopyActions.Enabled = false;
			}

			// The context menu items copy the states of their toolbar buttons, so both routes
			// agree.
			tsmDeleteAction.Enabled = tsbDeleteAction.Enabled;
			tsmCutActions.Enabled = tsbCutActions.Enabled;
			tsmCopyActions.Enabled = tsbCopyActions.Enabled;

			setMoveActionButtonStates();
			setActionButtonStates();
		}

		/// <summary>
		/// Sets the Include toggle from the skip state of the selected builders. For example, if
		/// three selected builders have skip states false, true, false, the mismatch at the second
		/// one makes the active builder's state decide, or the first selected builder's state when
		/// no builder is active.
		/// </summary>
		private void setActionButtonStates()
		{
			tsbIncludeAction.Enabled = (actionList.SelectedBuilders.Count > 0 && !mReadOnly);
			bool? useAction = null;

			foreach (ActionBuilder builder in actionList.SelectedBuilders)
			{
				if (useAction == null)
				{
					useAction = !actionList.ActionBuilders.IsBuilderSkipped(builder);
				}
				else if (!actionList.ActionBuilders.IsBuilderSkipped(builder) != useAction.Value)
				{
					// All checkmarks should match. If not, the active builder's "skip" state rules.
					if (actionList.ActiveBuilder != null)
					{
						useAction = !actionList.ActionBuilders.IsBuilderSkipped(actionList.ActiveBuilder);
					}
					else
					{
						useAction = !actionList.ActionBuilders.IsBuilderSkipped(actionList.SelectedBuilders[0]);
					}
					break;
				}
			}

			// With no selection, useAction stays null and the toggle is shown unchecked.
			if (useAction != null)
			{
				tsbIncludeAction.Checked = useAction.Value;
			}
			else
			{
				tsbIncludeAction.Checked = false;
			}
		}

		/// <summary>
		/// Moving requires a bound list and write access. The list control decides whether the
		/// current selection can move.
		/// </summary>
		private void setMoveActionButtonStates()
		{
			if (actionList.ActionBuilders != null && !mReadOnly)
			{
				tsbMoveActionUp.Enabled = actionList.CanMoveSelectedBuildersUp;
				tsbMoveActionDown.Enabled = actionList.CanMoveSelectedBuildersDown;
			}
			else
			{
				tsbMoveActionUp.Enabled = false;
				tsbMoveActionDown.Enabled = false;
			}
		}

		/// <summary>
		/// The event may be raised on another thread. BeginInvoke queues the handler on the UI
		/// thread without waiting. If the pane is disposed or has no window handle, the exception
		/// is swallowed and the refresh is skipped.
		/// </summary>
		private void ActionAssemblyManager_ReferencesChanged(object sender, EventArgs e)
		{
			try
			{
				if (this.InvokeRequired)
				{
					this.BeginInvoke((EventHandler)ActionAssemblyManager_ReferencesChanged, sender, e);
					return;
				}
			}
			catch (ObjectDisposedException)
			{
				return;
			}
			catch (InvalidOperationException)
			{
				return;
			}

			// Rebuild the palette list of actions.
			createActionPalette();

			// Show all palette items.
			actionList.Refresh();

			// Change to default action editor if out of date editor is shown.
			showSelectedBuilder(false);
		}

		internal void RebuildPalette()
		{
			// Rebuild the palette list of actions.
			createActionPalette();
		}

		/// <summary>
		/// Keeps the top panel in view when the container shrinks below the splitter distance. For
		/// example, with a height of 300 and a distance of 420, the distance becomes 150.
		/// </summary>
		private void splitHorizontal_Resize(object sender, EventArgs e)
		{
			//Make sure that there's some panel above the splitter.
			if (splitHorizontal.SplitterDistance > splitHorizontal.Height)
			{
				splitHorizontal.SplitterDistance = splitHorizontal.Height / 2;
			}
		}

		private void chkUseCondition_CheckedChanged(object sender, EventArgs e)
		{
			pnlConditionDetails.Enabled = chkUseCondition.Checked;
		}

		private void btnEditCondition_Click(object sender, EventArgs e)
		{
			// The dialog opens with the current condition text. Only OK writes text back, and that
			// text change reaches the condition editor through the text box's TextChanged handler
			// in SelectedEditorManager.
			using (ConditionForm conditionForm = new ConditionForm(((Control)txtCondition).Text))
			{
				if (conditionForm.ShowDialog(this) == DialogResult.OK)
				{
					((Control)txtCondition).Text = conditionForm.ConditionText;
				}
			}
		}

		private void tsbAddActionList_Click(object sender, EventArgs e)
		{
			if (mProject == null)
			{
				return;
			}

			// By the time AddActionList returns, the ItemAdded handler has created the tab and
			// hooked the new list, so the lookup should find its button and the rename can start
			// at once.
			ProjectActionList list = mProject.AddActionList(); // Triggers an event that will create a button for the new list.
			TabStripButton button = getActionListButton(list);
			if (button != null)
			{
				startEditingActionList(button, list);
			}
		}

		private void tsmDeleteActionList_Click(object sender, EventArgs e)
		{
			// The primary list cannot be deleted. Removing a list raises ItemDeleted, and that
			// handler updates the tabs and the active list.
			if (mActionList != null && mProject != null && mActionList != mProject.ActionLists[0])
			{
                if (MessageBox.Show(this, Properties.Resources.DeleteActionList_ConfirmPrompt, Properties.Resources.LannoRexUpdate, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					mProject.ActionLists.Remove(mActionList);
				}
			}
		}

		private void tsmRenameActionList_Click(object sender, EventArgs e)
		{
			if (mActionList != null && mProject != null && mActionList != mProject.ActionLists[0])
			{
				TabStripButton button = getActionListButton(mActionList);
				if (button != null)
				{
					startEditingActionList(button, mActionList);
				}
			}
		}

		/// <summary>
		/// Renames a list and rewrites the references to it. An invalid name shows a message and
		/// changes nothing. For a valid name, when the active list's current name is valid, every
		/// RunActionListAction in every list whose ListName matches the old name, ignoring case, is
		/// updated. For example, renaming "Setup" to "Install" turns an action's ListName of
		/// "setup" into "Install".
		/// </summary>
		private void renameActionList(ProjectActionList listToRename, string name)
		{
			if (!UpdateEngine.IsActionListNameValid(name))
			{
				MessageBox.Show(this, Properties.Resources.ActionList_InvalidNameMessage, Properties.Resources.LannoRexUpdate, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else
			{
				if (mActionList.IsNameValid)
				{
					// Adjust all references to this action list to point to the new name.
					foreach (ProjectActionList list in mProject.ActionLists)
					{
						foreach (var builder in list.ActionBuilders)
						{
							RunActionListAction referencingAction = builder.Action as RunActionListAction;
							if (referencingAction != null)
							{
								if (string.Compare(referencingAction.ListName, listToRename.Name, StringComparison.OrdinalIgnoreCase) == 0)
								{
									referencingAction.ListName = name;

									// A RunActionListActionBuilder is invalidated. Any other
									// builder that wraps such an action is marked dirty instead.
									if (builder is RunActionListActionBuilder)
									{
										RunActionListActionBuilder runActionListBuilder = (RunActionListActionBuilder)builder;
										runActionListBuilder.Invalidate();
									}
									else
									{
										builder.SetActionDirty();
									}
								}
							}
						}
					}
				}

				listToRename.Name = name;

				// The project is validated again after the rename, so validity that depends on
				// list names, and the tab images that follow it, are recomputed.
				mProject.Validate();
			}
		}

		private void saveDefaultSettings()
		{
			mDefaultActionPaletteWidth = splitVertical.SplitterDistance;
			mDefaultActionListHeight = splitHorizontal.SplitterDistance;
		}

		/// <summary>
		/// Only positive stored distances are applied. When the preferences are missing or still
		/// default, the designer distances saved in saveDefaultSettings are restored.
		/// </summary>
		private void applySettings()
		{
			if (Utilities.UserPreferences != null && !Utilities.UserPreferences.IsDefault)
			{
				if (Utilities.UserPreferences.UIActionPaletteWidth > 0)
				{
					splitVertical.SplitterDistance = Utilities.UserPreferences.UIActionPaletteWidth;
				}

				if (Utilities.UserPreferences.UIActionListHeight > 0)
				{
					splitHorizontal.SplitterDistance = Utilities.UserPreferences.UIActionListHeight;
				}
			}
			else
			{
				// Revert to designer values
				splitVertical.SplitterDistance = mDefaultActionPaletteWidth;
				splitHorizontal.SplitterDistance = mDefaultActionListHeight;
			}
		}

		/// <summary>
		/// The width is stored only while the palette is expanded, which is when the collapse
		/// button is visible. The 24-pixel collapsed width therefore never replaces the stored
		/// width.
		/// </summary>
		private void splitVertical_SplitterMoved(object sender, SplitterEventArgs e)
		{
			if (!mLoadingSettings)
			{
				// If action palette is visible, save the width. (Don't save if collapsed.)
				if (tsbCollapseActionPalette.Visible)
				{
					Utilities.UserPreferences.UIActionPaletteWidth = splitVertical.SplitterDistance;
				}
			}
		}

		private void splitHorizontal_SplitterMoved(object sender, SplitterEventArgs e)
		{
			if (!mLoadingSettings)
			{
				Utilities.UserPreferences.UIActionListHeight = splitHorizontal.SplitterDistance;
			}
		}

		/// <summary>
		/// Creates a builder for the action type and adds it to the active list, or does nothing
		/// when the pane is read-only or no list is active. An index that is negative or at least
		/// the builder count appends the builder. For example, with 5 builders, 5 or -1 appends and
		/// 2 inserts before the third builder.
		/// </summary>
		private void addActionToProject(Type actionType, int index)
		{
			if (mReadOnly || mActionList == null)
			{
				return;
			}

			using (new WaitCursor(this, true))
			{
				UpdateActionInfo actionInfo = new UpdateActionInfo(actionType);
				ActionBuilder builder;
				try
				{
					builder = actionInfo.CreateBuilder(mProject);
				}
				catch (Exception ex)
				{
					// Reflection wraps constructor failures in TargetInvocationException, so the
					// chain is unwrapped to show the message of the innermost cause.
					while (ex is TargetInvocationException && ex.InnerException != null)
					{
						ex = ex.InnerException;
					}

					MessageBox.Show(this, string.Format(CultureInfo.CurrentCulture, Properties.Resources.AddNewAction_Error, ex.Message), Properties.Resources.LannoRexUpdate, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, Utilities.MsgBoxOptions(this));
					builder = null;
				}

				if (builder != null)
				{
					menuGroupTasks.ClearSelected();
					// Adding the builder can add assembly references to the project. The watcher
					// raises ReferencesChanged afterward if the set of loaded temporary references
					// changed.
					using (new ProjectReferenceWatcher(this))
					{
						if (index >= mActionList.ActionBuilders.Count || index < 0)
						{
							mActionList.ActionBuilders.Add(builder);
						}
						else
						{
							mActionList.ActionBuilders.Insert(index, builder);
						}
					}

					// Selecting the new builder makes it the active builder, which opens its
					// editor.
					actionList.SelectSingleBuilder(builder);
				}
			}
		}

		/// <summary>
		/// Watches the project's AssemblyReferences for the span of a using block. On Dispose, if
		/// the references changed, it reloads the temporary references from the project and raises
		/// ReferencesChanged only if the loaded set differs. For example, {A, B} becoming {A, B, C}
		/// is reported because C is new, and {A, B} becoming {A} is reported because B remains in
		/// the snapshot.
		/// </summary>
		class ProjectReferenceWatcher : IDisposable
		{
			private ActionListProjectPane mOwner;
			private bool mChanged;

			public ProjectReferenceWatcher(ActionListProjectPane owner)
			{
				mOwner = owner;
				mOwner.mProject.AssemblyReferences.ListChanged += new ListChangedEventHandler(Project_AssemblyReferences_ListChanged);
			}

			private void Project_AssemblyReferences_ListChanged(object sender, ListChangedEventArgs e)
			{
				mChanged = true;
			}

			public void Dispose()
			{
				mOwner.mProject.AssemblyReferences.ListChanged -= new ListChangedEventHandler(Project_AssemblyReferences_ListChanged);
				if (mChanged)
				{
					// The dictionary acts as a set of the references loaded before the reload. Its
					// values are unused.
					Dictionary<LoadedAssemblyReference, object> existingRefs = new Dictionary<LoadedAssemblyReference, object>(ActionAssemblyManager.TemporaryReferences.Count);
					foreach (LoadedAssemblyReference assmRef in ActionAssemblyManager.TemporaryReferences)
					{
						existingRefs.Add(assmRef, null);
					}

					// Load all temporary references
					ActionLoadErrorInfo errorInfo;
					ActionAssemblyManager.AddTemporaryReferencesFromProject(mOwner.mProject, out errorInfo);

					//See if any new references have been added. We can't just look at the execution
					//result or count of actions, since a new action in code could replace an old
					//placeholder, or a project could have added new hard references that didn't
					//already exist as placeholders.
					foreach (LoadedAssemblyReference assmRef in ActionAssemblyManager.TemporaryReferences)
					{
						// Every reference that is still present is removed from the snapshot.
						// Anything left afterward has disappeared.
						if (existingRefs.ContainsKey(assmRef))
						{
							existingRefs.Remove(assmRef);
						}
						else
						{
							ActionAssemblyManager.RaiseReferencesChanged(EventArgs.Empty);
							return;
						}
					}

					// If any references that existed before are no longer available, that is a change to report also.
					if (existingRefs.Count > 0)
					{
						ActionAssemblyManager.RaiseReferencesChanged(EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// Shows the editor for the active builder, or removes it when there is none. The work is
		/// skipped unless force is set, the active builder changed, or the read-only mode changed.
		/// </summary>
		private void showSelectedBuilder(bool force)
		{
			ActionBuilder active = actionList.ActiveBuilder;

			// This prevents weird tabbing behavior from causing the editor to be recreated repeatedly.
			// When the part was created the editor doesn't change, so nothing happens here.
			if (force || active != mLastBuilder || mReadOnly != mLastBuilderReadOnly)
			{
				// The editor's enabled state is applied before the editor is built, so a read-only
				// editor never appears enabled, even briefly.
				mEditorManager.SetControlEnabledState(!mReadOnly);

				if (active != null && mActionList != null)
				{
					bool useCondition;
					string condition;

					if (mReadOnly)
					{
						// Ensure that changes to the builder aren't reflected in read-only mode.
						using (MemoryStream stream = new MemoryStream())
						{
							// Serializes the action together with its description, use-condition
							// flag and condition into memory, then reads it back as a separate
							// builder or placeholder. The editor then works on the copy, and the
							// list's builder is untouched.
							XmlWriter writer = XmlWriter.Create(stream, Ralbevio.LannoRex.Update.Engine.ActionSerializer.CreateWriterSettings());
							try
							{
								Serializer.Serialize(writer, active.Action, "Action", new Ralbevio.LannoRex.Update.Engine.ActionSerializationInfo(active.Description, mActionList.ActionBuilders.UseCondition(active), mActionList.ActionBuilders.Condition(active)));
							}
							catch (InvalidOperationException ex)
							{
								// If serialization fails, no editor is shown. mLastBuilder is set
								// to null so that the next call tries again.
								Debug.WriteLine(ex.Message);
								mEditorManager.RemoveEditor();
								mLastBuilder = null;
								return;
							}

							writer.Flush();
							// The writer must be flushed and the stream rewound before the reader
							// can see the XML that was just written.
							stream.Seek(0, SeekOrigin.Begin);

							XmlReader reader = XmlReader.Create(stream);
							// Positions the reader on the "Action" element written above, so
							// ReadOuterXml returns exactly that element.
							reader.ReadToDescendant("Action");

							bool useConditionFinal;
							string conditionFinal;
							ActionBuilder readBuilder = UpdateProject.ReadActionOrPlaceholder(reader.ReadOuterXml(), mProject, out useConditionFinal, out conditionFinal);

							IProjectReferenceActionBuilder projectReferenceBuilder = readBuilder as IProjectReferenceActionBuilder;
							if (projectReferenceBuilder != null)
							{
								// A copy that refers to a project is pointed at the pane's
								// project.
								projectReferenceBuilder.Project = mProject;
							}
							active = readBuilder;
							useCondition = useConditionFinal;
							condition = conditionFinal;
						}
					}
					else
					{
						// In writable mode, the condition values come straight from the live
						// collection.
						useCondition = mActionList.ActionBuilders.UseCondition(active);
						condition = mActionList.ActionBuilders.Condition(active);
					}

					// The condition editor wraps the active list's collection and the builder
					// being shown. In read-only mode its setters ignore writes.
					mEditorManager.StartEditing(mProject, mActionList, active, new ConditionPropertyEditor(mActionList.ActionBuilders, active, mReadOnly));
				}
				else
				{
					mEditorManager.RemoveEditor();
				}

				mLastBuilder = active;
				mLastBuilderReadOnly = mReadOnly;
			}
		}

		#region --- SelectedEditorManager class ---

		/// <summary>
		/// Adapts one builder's condition settings in an ActionBuilderCollection to plain
		/// properties and events. It raises its events only for changes to its own builder and
		/// drops writes when it is read-only. Dispose detaches it from the collection, and
		/// SelectedEditorManager calls Dispose when it replaces the editor.
		/// </summary>
		class ConditionPropertyEditor
		{
			private ActionBuilderCollection mCollection;
            private ActionBuilder mBuilder;
			private bool mIsReadOnly;

			public ConditionPropertyEditor(ActionBuilderCollection collection, ActionBuilder builder, bool isReadOnly)
			{
				mCollection = collection;
				mBuilder = builder;
				mIsReadOnly = isReadOnly;
				mCollection.ItemUseConditionChanged += new EventHandler<ListItemChangedEventArgs>(mCollection_ItemUseConditionChanged);
				mCollection.ItemConditionChanged += new EventHandler<ListItemChangedEventArgs>(mCollection_ItemConditionChanged);
			}

			public void Dispose()
			{
				mCollection.ItemUseConditionChanged -= new EventHandler<ListItemChangedEventArgs>(mCollection_ItemUseConditionChanged);
				mCollection.ItemConditionChanged -= new EventHandler<ListItemChangedEventArgs>(mCollection_ItemConditionChanged);
			}

			public event EventHandler UseConditionChanged;
			public event EventHandler ConditionChanged;

			public bool UseCondition
			{
				get
				{
					return mCollection.UseCondition(mBuilder);
				}
				set
				{
					// Writes made in read-only mode are ignored without any error.
					if (!mIsReadOnly)
					{
						mCollection.SetUseCondition(mBuilder, value);
					}
				}
			}

			public string Condition
			{
				get
				{
					return mCollection.Condition(mBuilder);
				}
				set
				{
					if (!mIsReadOnly)
					{
						mCollection.SetCondition(mBuilder, value);
					}
				}
			}

			private void mCollection_ItemUseConditionChanged(object sender, ListItemChangedEventArgs e)
			{
				// The collection raises this event for every builder, so a reference comparison
				// filters out changes to other builders.
				if (e.Item == mBuilder)
				{
					OnUseConditionChanged(EventArgs.Empty);
				}
			}

			private void mCollection_ItemConditionChanged(object sender, ListItemChangedEventArgs e)
			{
				if (e.Item == mBuilder)
				{
					OnConditionChanged(EventArgs.Empty);
				}
			}

			private void OnUseConditionChanged(EventArgs e)
			{
				if (UseConditionChanged != null)
				{
					UseConditionChanged(this, e);
				}
			}

			private void OnConditionChanged(EventArgs e)
			{
				if (ConditionChanged != null)
				{
					ConditionChanged(this, e);
				}
			}
		}

		/// <summary>
		/// This class serves as a lightweight wrapper around the existing action editor. It handles
		/// resizing, replacement of invalid control types with default action editors, setting up
		/// plumbing to service and assembly resolution, and executing the existing editor's load-time
		/// code.
		/// </summary>
        private class SelectedEditorManager :IServiceProvider, Ralbevio.LannoRex.Update.Engine.Core.Design.IWindowsFormsActionEditorService, IAssemblyResolverService
		{
			private const int ScrollStep = 10;
			private Panel mContainer;
			private Panel mPlaceholderControlContainer;
			private Panel mConditionPanel;
			private CheckBox mUseConditionCheckBox;
			private TextBox mConditionTextBox;
			/// <summary>
			/// A DelayedAutoScrollPanel that fills mContainer and holds at most one editor control
			/// at a time.
			/// </summary>
			private DelayedAutoScrollPanel mInnerContainer;
			private Control mCurrentControl;
			/// <summary>
			/// Records whether the builder called ShowControl during StartEditingAction.
			/// </summary>
			private bool mControlSet;
			private ConditionPropertyEditor mConditionPropertyEditor;
			/// <summary>
			/// Non-null while an action is prepared in this project's undo manager. RemoveEditor
			/// finishes that action and clears the field.
			/// </summary>
			private UpdateProject mActiveProject;

			public SelectedEditorManager(Panel container, Panel placeholderControlContainer, Panel conditionPanel, CheckBox useConditionCheckBox, TextBox conditionTextBox)
			{
				mContainer = container;
				mPlaceholderControlContainer = placeholderControlContainer;
				mConditionPanel = conditionPanel;
				mUseConditionCheckBox = useConditionCheckBox;
				mConditionTextBox = conditionTextBox;

				mInnerContainer = new DelayedAutoScrollPanel(this);
				mContainer.Controls.Add(mInnerContainer);
				mInnerContainer.Dock = DockStyle.Fill;

				// The condition controls are wired once here. Their changes are forwarded only
				// while a condition editor is attached.
				mUseConditionCheckBox.CheckedChanged += new EventHandler(mUseConditionCheckBox_CheckedChanged);
				mConditionTextBox.TextChanged += new EventHandler(mConditionTextBox_TextChanged);
			}

			/// <summary>
			/// Removes controls from the end so the indexes of the remaining controls do not shift,
			/// and disposes each one. It then hides the placeholder and condition panels, detaches
			/// the condition editor and finishes any prepared undo action.
			/// </summary>
			public void RemoveEditor()
			{
				for (int i = mInnerContainer.Controls.Count - 1; i >= 0; i--)
				{
					Control control = mInnerContainer.Controls[i];
					mInnerContainer.Controls.RemoveAt(i);
					control.Dispose();
				}
				
				mCurrentControl = null;
				mPlaceholderControlContainer.Visible = false;

				mConditionPanel.Visible = false;
				this.ConditionPropertyEditor = null;

				if (mActiveProject != null)
				{
					mActiveProject.ActionsUndoManager.FinishPreparedAction();
					mActiveProject = null;
				}
			}

			public void SetControlEnabledState(bool enabled)
			{
				mContainer.Enabled = enabled;
				mConditionPanel.Enabled = enabled;
				mPlaceholderControlContainer.Enabled = enabled;
			}

			/// <summary>
			/// Assigning the control that is already current does nothing. Any other value first
			/// removes the old editor, which also finishes the prepared undo action, then adds the
			/// replacement and sizes it to the available area.
			/// </summary>
			public Control CurrentControl
			{
				get { return mCurrentControl; }
				set
				{
					if (value == CurrentControl)
					{
						return;
					}

					RemoveEditor();

					value = replaceDefaultEditor(value);
					mCurrentControl = value;

					if (value != null)
					{
						mInnerContainer.Controls.Add(value);
						value.Visible = true;
						value.BringToFront();

						sizeControl();
					}
				}
			}

			/// <summary>
			/// Swaps the event subscription from the old condition editor to the new one. The old
			/// editor is disposed so that it also detaches from its collection.
			/// </summary>
			private ConditionPropertyEditor ConditionPropertyEditor
			{
				set
				{
					if (mConditionPropertyEditor != null)
					{
						mConditionPropertyEditor.UseConditionChanged -= new EventHandler(mConditionPropertyEditor_UseConditionChanged);
						mConditionPropertyEditor.ConditionChanged -= new EventHandler(mConditionPropertyEditor_ConditionChanged);
						mConditionPropertyEditor.Dispose();
					}

					mConditionPropertyEditor = value;

					if (mConditionPropertyEditor != null)
					{
						mConditionPropertyEditor.UseConditionChanged += new EventHandler(mConditionPropertyEditor_UseConditionChanged);
						mConditionPropertyEditor.ConditionChanged += new EventHandler(mConditionPropertyEditor_ConditionChanged);
					}
				}
			}

			/// This is mostly used to test third-party assembly controls. They should always
			/// check for a valid UI control.
			private static Control replaceDefaultEditor(Control editor)
			{
				// An editor whose type comes from the ActionBuilder assembly with exactly this
				// full name is replaced by a new DefaultActionEditor instance, and its public
				// Builder property is copied over through reflection. Any other editor, and null,
				// is returned unchanged.
				if (editor != null)
				{
					Type editorType = editor.GetType();

					if (editorType.Assembly == typeof(ActionBuilder).Assembly && editorType.FullName == "Ralbevio.LannoRex.Update.Engine.Core.Design.DefaultActionEditor")
					{
						return new DefaultActionEditor
						{
							Builder = (ActionBuilder)editorType.GetProperty("Builder", BindingFlags.Public|BindingFlags.Instance).GetValue(editor, null)
						};
					}
				}

				return editor;
			}

			/// <summary>
			/// Order of steps: mControlSet is cleared, then the builder calls back into
			/// ShowControl. An exception is shown in an ActionEditorErrorDisplay. The undo action
			/// is prepared next, and then the condition controls are loaded. mContainer stays
			/// hidden until all of this is done.
			/// </summary>
			internal void StartEditing(UpdateProject project, ProjectActionList actionList, ActionBuilder builder, ConditionPropertyEditor conditionPropertyEditor)
			{
				mContainer.Visible = false;

				mControlSet = false;
				try
				{
					builder.StartEditingAction(this);
				}
				catch (Exception ex)
				{
					this.ShowControl(new ActionEditorErrorDisplay(ex));
				}

				mActiveProject = project;
				mActiveProject.ActionsUndoManager.PrepareAction(actionList, builder);

				// If the builder never called ShowControl, setting CurrentControl to null removes
				// any editor control left from before.
				if (!mControlSet)
				{
					CurrentControl = null;
				}

				// The previous condition editor is detached before the check box and text are
				// loaded. Otherwise their change handlers would write the loaded values back into
				// a collection. The new editor is attached only afterward.
				this.ConditionPropertyEditor = null;
				mUseConditionCheckBox.Checked = conditionPropertyEditor.UseCondition;
				mConditionTextBox.Text = conditionPropertyEditor.Condition;
				this.ConditionPropertyEditor = conditionPropertyEditor;

				Ralbevio.LannoRex.Update.Engine.PlaceholderAction placeholderAction = builder.Action as Ralbevio.LannoRex.Update.Engine.PlaceholderAction;
				// The locate-assembly panel appears only for placeholders whose reason is a
				// missing assembly.
				if (placeholderAction != null && placeholderAction.Reason == PlaceholderReason.Assembly)
				{
					mPlaceholderControlContainer.Visible = true;
				}
				else
				{
					mPlaceholderControlContainer.Visible = false;
				}

				mContainer.Visible = true;
				mConditionPanel.Visible = true;
			}

			private void mUseConditionCheckBox_CheckedChanged(object sender, EventArgs e)
			{
				if (mConditionPropertyEditor != null)
				{
					mConditionPropertyEditor.UseCondition = mUseConditionCheckBox.Checked;
				}
			}

			private void mConditionTextBox_TextChanged(object sender, EventArgs e)
			{
				if (mConditionPropertyEditor != null)
				{
					mConditionPropertyEditor.Condition = mConditionTextBox.Text;
				}
			}

			private void mConditionPropertyEditor_UseConditionChanged(object sender, EventArgs e)
			{
				// Echoes changes made elsewhere, such as by undo, back into the controls. Setting
				// the same value again does not raise CheckedChanged, so the echo does not loop.
				mUseConditionCheckBox.Checked = mConditionPropertyEditor.UseCondition;
			}

			private void mConditionPropertyEditor_ConditionChanged(object sender, EventArgs e)
			{
				mConditionTextBox.Text = mConditionPropertyEditor.Condition;
			}

			/// <summary>
			/// Sizes the editor to at least its MinimumSize and at least the available area. For
			/// example, with 400x300 available and a minimum of 500x200, the result is 500x300: the
			/// width scrolls and the height fills.
			/// </summary>
			private Size getControlSize()
			{
				// Resizing must take three scenarios into account:
				// Case 1: Control.MinimumSize is smaller than GetAvailableSize(); we should
				//         fill the entire available area and turn off all scrolling.
				// Case 2: Both components of GetAvailableSize() are smaller than
				//         Control.MinimumSize; we should expand to the minimum size and turn
				//         on all scrollbars.
				// Case 3: One component of Control.MinimumSize is smaller than
				//         GetAvailableSize(), and the other is larger; we should expand to
				//         take the available area for that component, and to the minimum
				//         for the other (and turn on the appropriate scrollbar).

				Size available = getAvailableSize();
				if (mCurrentControl != null)
				{
					Size minSize = mCurrentControl.MinimumSize;
					return new Size(Math.Max(minSize.Width, available.Width), Math.Max(minSize.Height, available.Height));
				}
				
				return available;
			}

			private void sizeControl()
			{
				if (mCurrentControl != null)
				{
					mCurrentControl.Size = getControlSize();
				}
			}

			/// <summary>
			/// Subtracts padding and any visible scroll bars. For example, a 420x320 client area
			/// with 10 pixels of padding on each side leaves 400x300, and a visible vertical scroll
			/// bar then takes SystemInformation.VerticalScrollBarWidth off the width.
			/// </summary>
			private Size getAvailableSize()
			{
				Size available = mContainer.ClientSize;
				available.Width = available.Width - mContainer.Padding.Horizontal;
				available.Height = available.Height - mContainer.Padding.Vertical;

				// Check for scroll bars
				if (mInnerContainer.VerticalScroll.Visible)
				{
					available.Width -= SystemInformation.VerticalScrollBarWidth;
				}
				if (mInnerContainer.HorizontalScroll.Visible)
				{
					available.Height -= SystemInformation.HorizontalScrollBarHeight;
				}

				return available;
			}

			#region --- IWindowsFormsActionEditorService implementation ---

			/// <summary>
			/// Builders call this from StartEditingAction to supply their editor. It is also used
			/// for the error display when StartEditingAction throws.
			/// </summary>
			public void ShowControl(Control editor)
			{
				mControlSet = true;
				CurrentControl = editor;
			}

			public ResolveEventHandler GetResolveHandler()
			{
				return new ResolveEventHandler(Program.AppDomain_AssemblyResolve);
			}

			/// <summary>
			/// Editors reach ShowControl and GetResolveHandler by requesting one of these two
			/// service types.
			/// </summary>
			public object GetService(Type serviceType)
			{
				// This manager supplies the action editor service and the assembly resolver service.
				// Every other service request gets null.
				if (serviceType == typeof(Ralbevio.LannoRex.Update.Engine.Core.Design.IWindowsFormsActionEditorService) || serviceType == typeof(IAssemblyResolverService))
				{
					return this;
				}

				return null;
			}

			#endregion --- IWindowsFormsActionEditorService implementation ---

			/// <summary>
			/// A panel that turns AutoScroll off while its bounds are set and sizes the editor to
			/// the new bounds. It then turns AutoScroll back on and sizes the editor again once
			/// layout resumes, so that getAvailableSize accounts for any scroll bars that appeared.
			/// </summary>
			private class DelayedAutoScrollPanel : System.Windows.Forms.Panel
			{
				private SelectedEditorManager mOwner;

				public DelayedAutoScrollPanel(SelectedEditorManager owner)
				{
					mOwner = owner;
					this.AutoScroll = true;
				}

				protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
				{
					// Set size of container and enable auto-scroll on the contents to get the
					//correct height reported for the entire control.
					try
					{
						this.SuspendLayout();
						this.AutoScroll = false;
						base.SetBoundsCore(x, y, width, height, specified);
						mOwner.sizeControl();
						this.AutoScroll = true;
					}
					finally
					{
						this.ResumeLayout();
						mOwner.sizeControl();
					}
				}
			}
		}

		#endregion --- SelectedEditorManager class ---

		private void actionList_ActiveBuilderChanged(object sender, EventArgs e)
		{
			showSelectedBuilder(false);
		}

		private void actionList_SelectedBuildersChanged(object sender, EventArgs e)
		{
			setDynamicControlStates();
		}

		#region --- Application Idle Redraw/Repaint ---

		private void Application_Idle(object sender, EventArgs e)
		{
			// The clipboard is checked only while the parent form is visible and not minimized.
			Form parentForm = this.FindForm();
			if (parentForm != null && parentForm.WindowState != FormWindowState.Minimized && parentForm.Visible)
			{
				enablePasteButton();
			}
		}

		#endregion --- Application Idle Redraw/Repaint ---
		#region --- Undo/Redo ---

		private void tsbUndo_Click(object sender, EventArgs e)
		{
			// The wait cursor goes on the parent form when there is one, and otherwise on the
			// pane.
			var parent = FindForm() ?? (Control)this;
			using (new WaitCursor(parent))
			{
				// CanUndo is checked again because the shortcut path calls PerformClick, and the
				// state may have changed since the button was last enabled.
				if (mProject.ActionsUndoManager.CanUndo)
				{
					mProject.ActionsUndoManager.Undo();
				}
			}
		}

		private void tsbRedo_Click(object sender, EventArgs e)
		{
			var parent = FindForm() ?? (Control)this;
			using (new WaitCursor(parent))
			{
				if (mProject.ActionsUndoManager.CanRedo)
				{
					mProject.ActionsUndoManager.Redo();
				}
			}
		}

		#endregion --- Undo/Redo ---

		private void tsbPasteActions_MouseEnter(object sender, EventArgs e)
		{
			enablePasteButton();
		}

		private void mnuActionList_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			enablePasteButton();
		}

		private void tsbCutActions_Click(object sender, EventArgs e)
		{
			// Cut deletes the selection only after the copy succeeded, and it does not ask for
			// confirmation.
			if (copySelectedActions())
			{
				deleteSelectedActions(true);
			}
		}

		private void tsbCopyActions_Click(object sender, EventArgs e)
		{
			copySelectedActions();
		}

		private void tsbPasteActions_Click(object sender, EventArgs e)
		{
			pasteActions();
		}

		private void tsbDeleteAction_Click(object sender, EventArgs e)
		{
			if (!mReadOnly)
			{
				deleteSelectedActions(false);
			}
		}

		private void tsmDeleteAction_Click(object sender, EventArgs e)
		{
			if (!mReadOnly)
			{
				deleteSelectedActions(false);
			}
		}

		/// <summary>
		/// Puts the selected builders on the clipboard as an ActionCopyInfo and returns true only
		/// when that succeeds. The final arguments to SetDataObject keep the data after the
		/// application exits and retry 5 times, 100 ms apart, if the clipboard is busy.
		/// </summary>
		private bool copySelectedActions()
		{
			using (new WaitCursor(this, true))
			{
				if (actionList.SelectedBuilders.Count > 0)
				{
					ActionCopyInfo copyInfo;
					try
					{
						copyInfo = new ActionCopyInfo(actionList.SelectedBuilders, actionList.ActionBuilders, DragUtility.ApplicationDragId);
					}
					catch (InvalidOperationException)
					{
						MessageBox.Show(this, Properties.Resources.Error_CannotCopyActions, Properties.Resources.LannoRexUpdate, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, Utilities.MsgBoxOptions(this));
						return false;
					}

					DataObject copyObject = new DataObject();
					copyObject.SetData(typeof(ActionCopyInfo), copyInfo);

					try
					{
						Clipboard.SetDataObject(copyObject, true, 5, 100);
						return true;
					}
					catch (ExternalException)
					{
						// Bad times with cut/copy/paste. Can be traced to a change from .Net 1.0 to
						// 1.1. So you don't lose data, don't delete the originals, but it might be
						// good to allow a save -- and cause LannoRexUpdate to shut down -- when this
						// occurs.
						MessageBox.Show(this, Properties.Resources.Error_CopyActionsFailed, Properties.Resources.LannoRexUpdate, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, Utilities.MsgBoxOptions(this));
						return false;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Pastes one of two clipboard formats. An ActionCopyInfo recreates builders and inserts
		/// them through the list control. A ProjectCopyInfo recreates whole lists and adds them
		/// inside one undo transaction. With neither format present, the paste commands are
		/// disabled.
		/// </summary>
		private void pasteActions()
		{
			if (mReadOnly)
			{
				return;
			}

			using (new WaitCursor(this, true))
			{
				IDataObject pasteObject;
				try
				{
					pasteObject = Clipboard.GetDataObject();
				}
				catch (ExternalException)
				{
					return;
				}

				if (pasteObject.GetDataPresent(typeof(ActionCopyInfo)))
				{
					object data = pasteObject.GetData(typeof(ActionCopyInfo));
					if (data != null)
					{
						ActionCopyInfo info = (ActionCopyInfo)data;
						KeyValuePair<ActionBuilder, CopiedActionInfo>[] actions;
						try
						{
							actions = info.RecreateBuilders(mProject);
						}
						catch (Exception ex)
						{
							while (ex is TargetInvocationException && ex.InnerException != null)
							{
								ex = ex.InnerException;
							}

							MessageBox.Show(this, string.Format(CultureInfo.CurrentCulture, Properties.Resources.PasteActions_Error, ex.Message), Properties.Resources.LannoRexUpdate, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, Utilities.MsgBoxOptions(this));
							return;
						}

						using (new ProjectReferenceWatcher(this))
						{
							// Recreated builders can bring new assembly references, so the insert
							// runs inside a reference watcher.
							actionList.InsertBuilders(actions);
						}
					}
				}
				else if (pasteObject.GetDataPresent(typeof(ProjectCopyInfo)) && mProject != null)
				{
					object data = pasteObject.GetData(typeof(ProjectCopyInfo));
					if (data is ProjectCopyInfo)
					{
						ProjectCopyInfo info = (ProjectCopyInfo)data;
						try
						{
							// Suppress any list-inserted events so we can select the proper list afterward.
							mIsAddingMultipleLists = true;

							ProjectActionList[] pastedLists;
							using (new ProjectReferenceWatcher(this))
							{
								try
								{
									pastedLists = info.RecreateData(mProject);
								}
								catch (Exception ex)
								{
									while (ex is TargetInvocationException && ex.InnerException != null)
									{
										ex = ex.InnerException;
									}

									MessageBox.Show(this, string.Format(CultureInfo.CurrentCulture, Properties.Resources.PasteActions_Error, ex.Message), Properties.Resources.LannoRexUpdate, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, Utilities.MsgBoxOptions(this));
									return;
								}

								if (pastedLists.Length > 0)
								{
									// Adding every pasted list inside one transaction makes the
									// whole paste a single undo step.
									using (mProject.ActionsUndoManager.BeginTransaction(Properties.Resources.UndoTransaction_PasteActionLists))
									{
										foreach (ProjectActionList list in pastedLists)
										{
											mProject.ActionLists.Add(list);
										}
									}

									// The ItemAdded handler skipped hooking while
									// mIsAddingMultipleLists was set, so the first pasted list is
									// hooked here.
									hookActionList(pastedLists[0], false);
								}
							}
						}
						finally
						{
							// The flag is reset even after an early return on a recreate error.
							mIsAddingMultipleLists = false;
						}
					}
				}
				else
				{
					tsbPasteActions.Enabled = tsmPasteActions.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Enables paste when the clipboard holds a non-null ActionCopyInfo or ProjectCopyInfo.
		/// Read-only mode disables it in every case, and the menu item follows the button.
		/// </summary>
		private void enablePasteButton()
		{
			IDataObject pasteObject;
			try
			{
				pasteObject = Clipboard.GetDataObject();
			}
			catch (ExternalException)
			{
				return;
			}
			// Mono returns null for an empty clipboard.
			if (pasteObject == null)
				pasteObject = new DataObject();

			if (pasteObject.GetDataPresent(typeof(ActionCopyInfo)))
			{
				if (pasteObject.GetData(typeof(ActionCopyInfo)) != null)
				{
					tsbPasteActions.Enabled = true;
				}
				else
				{
					tsbPasteActions.Enabled = false;
				}
			}
			else if (pasteObject.GetDataPresent(typeof(ProjectCopyInfo)))
			{
				if (pasteObject.GetData(typeof(ProjectCopyInfo)) != null)
				{
					tsbPasteActions.Enabled = true;
				}
				else
				{
					tsbPasteActions.Enabled = false;
				}
			}
			else
			{
				tsbPasteActions.Enabled = false;
			}

			if (mReadOnly)
			{
				tsbPasteActions.Enabled = false;
			}

			tsmPasteActions.Enabled = tsbPasteActions.Enabled;
		}

		private void deleteSelectedActions(bool skipPrompt)
		{
			using (new WaitCursor(this, true))
			{
				if (actionList.SelectedBuilders.Count > 0 && !mReadOnly)
				{
					// The confirmation prompt defaults to the second button, No.
					if (skipPrompt || MessageBox.Show(this, Properties.Resources.ConfirmDeleteActions, Properties.Resources.LannoRexUpdate, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, Utilities.MsgBoxOptions(this)) == DialogResult.Yes)
					{
						actionList.RemoveSelectedBuilders();
					}
				}
			}
		}

		private void tsbMoveActionUp_Click(object sender, EventArgs e)
		{
			// Repeats the checks behind the button's Enabled state, because a click can arrive
			// through PerformClick.
			if (mProject == null || mReadOnly || !actionList.CanMoveSelectedBuildersUp)
			{
				return;
			}

			actionList.MoveSelectedBuildersUp();
		}

		private void tsbMoveActionDown_Click(object sender, EventArgs e)
		{
			if (mProject == null || mReadOnly || !actionList.CanMoveSelectedBuildersDown)
			{
				return;
			}

			actionList.MoveSelectedBuildersDown();
		}

		/// <summary>
		/// Flips the Include toggle and applies the new value to every selected builder: skipped
		/// means not checked. The third argument is true for every builder except the last; for
		/// three builders it runs true, true, false. BeginUpdate and EndUpdate bracket the changes.
		/// </summary>
		private void tsbIncludeAction_Click(object sender, EventArgs e)
		{
			if (actionList.SelectedBuilders.Count > 0)
			{
				tsbIncludeAction.Checked = !tsbIncludeAction.Checked;

				try
				{
					actionList.BeginUpdate();
					int count = actionList.SelectedBuilders.Count;
					for (int i = 0; i < count; i++)
					{
						ActionBuilder builder = actionList.SelectedBuilders[i];
						actionList.ActionBuilders.SetIsBuilderSkipped(builder, !tsbIncludeAction.Checked, (i < count - 1));
					}
				}
				finally
				{
					actionList.EndUpdate();
				}
			}
		}

		/// <summary>
		/// Lets the user pick a file for the active placeholder's missing assembly. The file is
		/// accepted only if the isolated tester finds the original action type in it. The assembly
		/// is then loaded as a temporary reference, project items are repaired against it, its
		/// project reference is replaced and the editor is forced to rebuild.
		/// </summary>
		private void btnLocateAssembly_Click(object sender, EventArgs e)
		{
			if (mProject == null || actionList.ActiveBuilder == null)
			{
				return;
			}

			using (new WaitCursor(this))
			{

				// Don't bother checking for read-only here, since we don't generate placeholders in
				// read-only mode anyway, which means this button will never be shown.

				PlaceholderActionBuilder placeholderBuilder = actionList.ActiveBuilder as PlaceholderActionBuilder;
				if (placeholderBuilder != null)
				{
					using (OpenFileDialog dlg = new OpenFileDialog())
					{
						dlg.Filter = string.Format(CultureInfo.CurrentCulture, Properties.Resources.PlaceholderAssemblyFileFilter, placeholderBuilder.OriginalActionAssemblyName.Name);
						if (dlg.ShowDialog(this) == DialogResult.OK)
						{
							// Ensure that the file actually contains the specified type. Otherwise, the
							// user might be presented with the wrong version of an assembly, and gets no
							// help in locating the correct one. This test is done in an isolated
							// AppDomain to ensure that the assembly can be replaced later without
							// locking issues.
							using (IsolatedAssemblyTester tester = new IsolatedAssemblyTester(new ResolveEventHandler(Program.AppDomain_AssemblyResolve)))
							{
								bool containsType = tester.AssemblyContainsActionType(dlg.FileName, placeholderBuilder.OriginalActionTypeName, placeholderBuilder.OriginalActionAssemblyName.FullName);

								if (containsType)
								{
									LoadedAssemblyReference assmRef = ActionAssemblyManager.AddTemporaryReferenceFromFile(dlg.FileName);
									if (assmRef != null)
									{
										// Repair any items compartmentalized as bad references, and upgrade from placeholders if possible
										ActionLoadErrorInfo errorInfo;
										ActionAssemblyManager.FixProjectItems(mProject, assmRef.Assembly, out errorInfo);

										AssemblyReference reference = new AssemblyReference(assmRef.Assembly);
										// An equal reference is removed before the new one is
										// added, so the project holds exactly one entry for this
										// assembly.
										if (mProject.AssemblyReferences.Contains(reference))
										{
											mProject.AssemblyReferences.Remove(reference);
										}

										mProject.AssemblyReferences.Add(reference);

										// force rebuilds the editor even though the active builder
										// is the same object, so the editor reflects the repaired
										// items.
										showSelectedBuilder(true);
									}
								}
								else
								{
									MessageBox.Show(this, Properties.Resources.PlaceholderAssemblyDoesNotContainSelectedActionType, Properties.Resources.LannoRexUpdate, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, Utilities.MsgBoxOptions(this));
								}
							}
						}
					}
				}
			}
		}

		private void actionList_BuilderMoved(object sender, EventArgs e)
		{
			setDynamicControlStates();
		}

		private void actionList_ActionDropped(object sender, ActionDroppedEventArgs e)
		{
			addActionToProject(e.ActionType, e.DropIndex);
		}

		/// <summary>
		/// Collects the action infos from every currently loaded reference and skips assemblies
		/// that throw ReflectionTypeLoadException. The groups are cleared first, so the merge in
		/// addActionsToPalette starts from an empty palette.
		/// </summary>
		private void createActionPalette()
		{
			List<UpdateActionInfo> actionList = new List<UpdateActionInfo>();
			foreach (LoadedAssemblyReference assemblyRef in ActionAssemblyManager.GetCurrentReferences())
			{
				try
				{
					actionList.AddRange(new AssemblyActionInfoCollection(assemblyRef.Assembly));
				}
				catch (ReflectionTypeLoadException ex)
				{
					// Skip any assemblies that don't have any actions and otherwise cause problems. 
					Debug.WriteLine(ex.ToString());
				}
			}

			this.menuGroupTasks.MenuGroups.Clear();
			addActionsToPalette(actionList);
		}

		private void clearActionPalette()
		{
			this.menuGroupTasks.MenuGroups.Clear();
			this.menuGroupTasks.CreateGroups();
		}

		/// <summary>
		/// Merges new actions into the palette's existing groups. Category keys are matched with a
		/// case-sensitive culture comparer, and within a category the first item seen for each
		/// action type is kept. Categories are then sorted ignoring case, as are items by
		/// DisplayName, before the groups are rebuilt. For example, "Files" and "files" stay
		/// separate groups but sort next to each other.
		/// </summary>
		private void addActionsToPalette(IEnumerable<UpdateActionInfo> newActions)
		{
			// Load all defined action palette entries for comparison.
			Dictionary<string, Dictionary<Type, ActionPaletteItem>> paletteBuilders = new Dictionary<string, Dictionary<Type, ActionPaletteItem>>(StringComparer.CurrentCulture);
			foreach (MenuGroup group in this.menuGroupTasks.MenuGroups)
			{
				string groupName = group.Name;

				Dictionary<Type, ActionPaletteItem> existingItems = new Dictionary<Type, ActionPaletteItem>(group.Items.Count);
				foreach (GroupItem item in group.Items)
				{
					existingItems.Add(item.PaletteItem.ActionType, item.PaletteItem);
				}

				paletteBuilders.Add(groupName, existingItems);
			}

			// Add any new actions to the palette, but don't clear existing actions (of whatever type).
			foreach (UpdateActionInfo actionInfo in newActions)
			{
				ActionPaletteItem paletteItem = actionInfo.CreatePaletteItem();
				if (paletteItem != null)
				{
					Dictionary<Type, ActionPaletteItem> existingItems;
					if (!paletteBuilders.TryGetValue(paletteItem.Category, out existingItems))
					{
						existingItems = new Dictionary<Type, ActionPaletteItem>();
						paletteBuilders.Add(paletteItem.Category, existingItems);
					}

					if (!existingItems.ContainsKey(paletteItem.ActionType))
					{
						existingItems.Add(paletteItem.ActionType, paletteItem);
					}
				}
			}

			// Now rebuild the palette.
			this.menuGroupTasks.MenuGroups.Clear();

			List<string> categories = new List<string>(paletteBuilders.Keys);
			categories.Sort(delegate(string x, string y){ return String.Compare(x, y, StringComparison.CurrentCultureIgnoreCase); });
			
			foreach (string category in categories)
			{
				Dictionary<Type, ActionPaletteItem> existingItems = paletteBuilders[category];
				MenuGroup group = new MenuGroup(category);

				List<ActionPaletteItem> paletteItems = new List<ActionPaletteItem>(existingItems.Count);
				paletteItems.AddRange(existingItems.Values);
				paletteItems.Sort(delegate(ActionPaletteItem x, ActionPaletteItem y){ return String.Compare(x.DisplayName, y.DisplayName, StringComparison.CurrentCultureIgnoreCase); });
				foreach (ActionPaletteItem paletteItem in paletteItems)
				{
					group.Items.Add(new GroupItem(paletteItem));
				}

				this.menuGroupTasks.MenuGroups.Add(group);
			}

			this.menuGroupTasks.CreateGroups();
		}

		/// <summary>
		/// Inserts the selected palette action right after the active builder. For example, an
		/// active builder at index 2 gives an insert at 3. With no active builder, IndexOf returns
		/// -1, the index passed is -1, and addActionToProject appends.
		/// </summary>
		private void menuGroupTasks_Click(object sender, EventArgs e)
		{
			if (mReadOnly)
			{
				return;
			}

			if (mProject != null && menuGroupTasks.SelectedItem != null)
			{
				int i = mActionList.ActionBuilders.IndexOf(actionList.ActiveBuilder);
				addActionToProject(menuGroupTasks.SelectedItem.PaletteItem.ActionType, (i >= 0) ? (i + 1) : -1);
			}
		}

		private void menuGroupTasks_ItemDrag(object sender, ItemDragEventArgs e)
		{
			if (mReadOnly)
			{
				return;
			}

			// The palette item is dragged as a copy. A drop on the action list raises
			// ActionDropped, which calls addActionToProject at the drop index.
			DoDragDrop(e.Item, DragDropEffects.Copy);
		}

		private void tsmSelectActions_Click(object sender, EventArgs e)
		{
			using (new WaitCursor(this, true))
			{
				using (EditActionAssembliesForm dlg = new EditActionAssembliesForm(mProject))
				{
					// The dialog size is restored only when the stored height is positive. The
					// size is saved again after the dialog closes, whatever its result.
					UserPreferences preferences = UserPreferences.GetUserPreferences();
					if (preferences != null)
					{
						if (preferences.UIEditActionAssembliesWindowSize.Height > 0)
						{
							dlg.Size = preferences.UIEditActionAssembliesWindowSize;
						}
					}

					dlg.ShowDialog(this);

					if (preferences != null)
					{
						preferences.UIEditActionAssembliesWindowSize = dlg.Size;
					}
				}
			}
		}

		private void tsbCollapseActionPalette_Click(object sender, EventArgs e)
		{
			collapseActionPalette();
		}

		/// <summary>
		/// The collapse button is hidden before the splitter moves, so splitVertical_SplitterMoved
		/// does not store the 24-pixel width. Panel1MinSize is set to 0 before the distance so that
		/// so small a distance is allowed.
		/// </summary>
		private void collapseActionPalette()
		{
			tslActionPalette.Visible = false;
			tsbCollapseActionPalette.Visible = false;
			splitVertical.Panel1MinSize = 0;
			splitVertical.SplitterDistance = 24;
			splitVertical.IsSplitterFixed = true;
			tsbExpandActionPalette.Visible = true;
			pnlActionPalette.Visible = false;

			Utilities.UserPreferences.ActionPaletteCollapsed = true;

			this.Invalidate(true);
		}

		/// <summary>
		/// Restores the minimum size of 100 and the stored width, then makes the splitter movable
		/// again.
		/// </summary>
		private void tsbExpandActionPalette_Click(object sender, EventArgs e)
		{
			tsbExpandActionPalette.Visible = false;
			splitVertical.Panel1MinSize = 100;
			splitVertical.SplitterDistance = Utilities.UserPreferences.UIActionPaletteWidth;
			splitVertical.IsSplitterFixed = false;
			tslActionPalette.Visible = true;
			tsbCollapseActionPalette.Visible = true;
			pnlActionPalette.Visible = true;

			Utilities.UserPreferences.ActionPaletteCollapsed = false;

			this.Invalidate(true);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActionListProjectPane));
			this.splitHorizontal = new System.Windows.Forms.SplitContainer();
			this.actionList = new ActionList();
			this.mnuActionList = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsmCutActions = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmCopyActions = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmPasteActions = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmDeleteAction = new System.Windows.Forms.ToolStripMenuItem();
			this.tsActionList = new System.Windows.Forms.ToolStrip();
			this.tsbUndo = new System.Windows.Forms.ToolStripButton();
			this.tsbRedo = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbCutActions = new System.Windows.Forms.ToolStripButton();
			this.tsbCopyActions = new System.Windows.Forms.ToolStripButton();
			this.tsbPasteActions = new System.Windows.Forms.ToolStripButton();
			this.tsbDeleteAction = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbMoveActionUp = new System.Windows.Forms.ToolStripButton();
			this.tsbMoveActionDown = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.tsbIncludeAction = new System.Windows.Forms.ToolStripButton();
			this.tsbActionListOptions = new System.Windows.Forms.ToolStripDropDownButton();
			this.tsmDeleteActionList = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmRenameActionList = new System.Windows.Forms.ToolStripMenuItem();
			this.panel1 = new System.Windows.Forms.Panel();
			this.tsActionLists = new DraggableToolStrip();
			this.tsActionListControls = new System.Windows.Forms.ToolStrip();
			this.tsbAddActionList = new System.Windows.Forms.ToolStripButton();
			this.pnlBuilderHolder = new TabLookPanel();
			this.pnlBuilder = new System.Windows.Forms.Panel();
			this.pnlPlaceholderControls = new System.Windows.Forms.Panel();
			this.btnLocateAssembly = new System.Windows.Forms.Button();
			this.pnlCondition = new System.Windows.Forms.Panel();
			this.chkUseCondition = new System.Windows.Forms.CheckBox();
			this.pnlConditionDetails = new System.Windows.Forms.Panel();
			this.btnEditCondition = new System.Windows.Forms.Button();
			this.txtCondition = new GhostValueTextBox();
			this.splitVertical = new System.Windows.Forms.SplitContainer();
			this.pnlActionPalette = new ThemeBorderPanel();
			this.menuGroupTasks = new MenuGroupControl();
			this.mnuActionPalette = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsmSelectActions = new System.Windows.Forms.ToolStripMenuItem();
			this.tsActionPalette = new System.Windows.Forms.ToolStrip();
			this.tslActionPalette = new System.Windows.Forms.ToolStripLabel();
			this.tsbCollapseActionPalette = new System.Windows.Forms.ToolStripButton();
			this.tsbExpandActionPalette = new System.Windows.Forms.ToolStripButton();
			this.splitHorizontal.Panel1.SuspendLayout();
			this.splitHorizontal.Panel2.SuspendLayout();
			this.splitHorizontal.SuspendLayout();
			this.mnuActionList.SuspendLayout();
			this.tsActionList.SuspendLayout();
			this.panel1.SuspendLayout();
			this.tsActionListControls.SuspendLayout();
			this.pnlBuilderHolder.SuspendLayout();
			this.pnlPlaceholderControls.SuspendLayout();
			this.pnlCondition.SuspendLayout();
			this.pnlConditionDetails.SuspendLayout();
			this.splitVertical.Panel1.SuspendLayout();
			this.splitVertical.Panel2.SuspendLayout();
			this.splitVertical.SuspendLayout();
			this.pnlActionPalette.SuspendLayout();
			this.mnuActionPalette.SuspendLayout();
			this.tsActionPalette.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitHorizontal
			// 
			resources.ApplyResources(this.splitHorizontal, "splitHorizontal");
			this.splitHorizontal.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitHorizontal.Name = "splitHorizontal";
			// 
			// splitHorizontal.Panel1
			// 
			this.splitHorizontal.Panel1.Controls.Add(this.actionList);
			this.splitHorizontal.Panel1.Controls.Add(this.tsActionList);
			this.splitHorizontal.Panel1.Controls.Add(this.panel1);
			resources.ApplyResources(this.splitHorizontal.Panel1, "splitHorizontal.Panel1");
			// 
			// splitHorizontal.Panel2
			// 
			this.splitHorizontal.Panel2.Controls.Add(this.pnlBuilderHolder);
			this.splitHorizontal.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitHorizontal_SplitterMoved);
			this.splitHorizontal.Resize += new System.EventHandler(this.splitHorizontal_Resize);
			// 
			// actionList
			// 
			this.actionList.ActionBuilders = null;
			this.actionList.ContextMenuStrip = this.mnuActionList;
			resources.ApplyResources(this.actionList, "actionList");
			this.actionList.Name = "actionList";
			this.actionList.ActiveBuilderChanged += new System.EventHandler(this.actionList_ActiveBuilderChanged);
			this.actionList.SelectedBuildersChanged += new System.EventHandler(this.actionList_SelectedBuildersChanged);
			this.actionList.ActionDropped += new System.EventHandler<ActionDroppedEventArgs>(this.actionList_ActionDropped);
			this.actionList.BuilderMoved += new System.EventHandler(this.actionList_BuilderMoved);
			// 
			// mnuActionList
			// 
			this.mnuActionList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmCutActions,
            this.tsmCopyActions,
            this.tsmPasteActions,
            this.tsmDeleteAction});
			this.mnuActionList.Name = "lstActionsContextMenu";
			resources.ApplyResources(this.mnuActionList, "mnuActionList");
			this.mnuActionList.Opening += new System.ComponentModel.CancelEventHandler(this.mnuActionList_Opening);
			// 
			// tsmCutActions
			// 
			resources.ApplyResources(this.tsmCutActions, "tsmCutActions");
			this.tsmCutActions.Name = "tsmCutActions";
			this.tsmCutActions.Click += new System.EventHandler(this.tsbCutActions_Click);
			// 
			// tsmCopyActions
			// 
			resources.ApplyResources(this.tsmCopyActions, "tsmCopyActions");
			this.tsmCopyActions.Name = "tsmCopyActions";
			this.tsmCopyActions.Click += new System.EventHandler(this.tsbCopyActions_Click);
			// 
			// tsmPasteActions
			// 
			resources.ApplyResources(this.tsmPasteActions, "tsmPasteActions");
			this.tsmPasteActions.Name = "tsmPasteActions";
			this.tsmPasteActions.Click += new System.EventHandler(this.tsbPasteActions_Click);
			// 
			// tsmDeleteAction
			// 
			resources.ApplyResources(this.tsmDeleteAction, "tsmDeleteAction");
			this.tsmDeleteAction.Name = "tsmDeleteAction";
			this.tsmDeleteAction.Click += new System.EventHandler(this.tsmDeleteAction_Click);
			// 
			// tsActionList
			// 
			this.tsActionList.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.tsActionList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbUndo,
            this.tsbRedo,
            this.toolStripSeparator3,
            this.tsbCutActions,
            this.tsbCopyActions,
            this.tsbPasteActions,
            this.tsbDeleteAction,
            this.toolStripSeparator1,
            this.tsbMoveActionUp,
            this.tsbMoveActionDown,
            this.toolStripSeparator2,
            this.tsbIncludeAction,
            this.tsbActionListOptions});
			resources.ApplyResources(this.tsActionList, "tsActionList");
			this.tsActionList.Name = "tsActionList";
			// 
			// tsbUndo
			// 
			this.tsbUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbUndo.Image = Properties.Resources.Undo;
			resources.ApplyResources(this.tsbUndo, "tsbUndo");
			this.tsbUndo.Name = "tsbUndo";
			this.tsbUndo.Click += new System.EventHandler(this.tsbUndo_Click);
			// 
			// tsbRedo
			// 
			this.tsbRedo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbRedo.Image = Properties.Resources.Redo;
			resources.ApplyResources(this.tsbRedo, "tsbRedo");
			this.tsbRedo.Name = "tsbRedo";
			this.tsbRedo.Click += new System.EventHandler(this.tsbRedo_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
			// 
			// tsbCutActions
			// 
			this.tsbCutActions.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbCutActions, "tsbCutActions");
			this.tsbCutActions.Name = "tsbCutActions";
			this.tsbCutActions.Click += new System.EventHandler(this.tsbCutActions_Click);
			// 
			// tsbCopyActions
			// 
			this.tsbCopyActions.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbCopyActions, "tsbCopyActions");
			this.tsbCopyActions.Name = "tsbCopyActions";
			this.tsbCopyActions.Click += new System.EventHandler(this.tsbCopyActions_Click);
			// 
			// tsbPasteActions
			// 
			resources.ApplyResources(this.tsbPasteActions, "tsbPasteActions");
			this.tsbPasteActions.Name = "tsbPasteActions";
			this.tsbPasteActions.Click += new System.EventHandler(this.tsbPasteActions_Click);
			this.tsbPasteActions.MouseEnter += new System.EventHandler(this.tsbPasteActions_MouseEnter);
			// 
			// tsbDeleteAction
			// 
			this.tsbDeleteAction.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbDeleteAction, "tsbDeleteAction");
			this.tsbDeleteAction.Name = "tsbDeleteAction";
			this.tsbDeleteAction.Click += new System.EventHandler(this.tsbDeleteAction_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// tsbMoveActionUp
			// 
			this.tsbMoveActionUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbMoveActionUp, "tsbMoveActionUp");
			this.tsbMoveActionUp.Name = "tsbMoveActionUp";
			this.tsbMoveActionUp.Click += new System.EventHandler(this.tsbMoveActionUp_Click);
			// 
			// tsbMoveActionDown
			// 
			this.tsbMoveActionDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbMoveActionDown, "tsbMoveActionDown");
			this.tsbMoveActionDown.Name = "tsbMoveActionDown";
			this.tsbMoveActionDown.Click += new System.EventHandler(this.tsbMoveActionDown_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// tsbIncludeAction
			// 
			resources.ApplyResources(this.tsbIncludeAction, "tsbIncludeAction");
			this.tsbIncludeAction.Name = "tsbIncludeAction";
			this.tsbIncludeAction.Click += new System.EventHandler(this.tsbIncludeAction_Click);
			// 
			// tsbActionListOptions
			// 
			this.tsbActionListOptions.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.tsbActionListOptions.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsbActionListOptions.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmDeleteActionList,
            this.tsmRenameActionList});
			resources.ApplyResources(this.tsbActionListOptions, "tsbActionListOptions");
			this.tsbActionListOptions.Name = "tsbActionListOptions";
			// 
			// tsmDeleteActionList
			// 
			this.tsmDeleteActionList.Image = Properties.Resources.DeleteActionList;
			this.tsmDeleteActionList.Name = "tsmDeleteActionList";
			resources.ApplyResources(this.tsmDeleteActionList, "tsmDeleteActionList");
			this.tsmDeleteActionList.Click += new System.EventHandler(this.tsmDeleteActionList_Click);
			// 
			// tsmRenameActionList
			// 
			this.tsmRenameActionList.Name = "tsmRenameActionList";
			resources.ApplyResources(this.tsmRenameActionList, "tsmRenameActionList");
			this.tsmRenameActionList.Click += new System.EventHandler(this.tsmRenameActionList_Click);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.panel1.Controls.Add(this.tsActionLists);
			this.panel1.Controls.Add(this.tsActionListControls);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// tsActionLists
			// 
			this.tsActionLists.AllowDrop = true;
			this.tsActionLists.AllowMerge = false;
			resources.ApplyResources(this.tsActionLists, "tsActionLists");
			this.tsActionLists.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.tsActionLists.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.tsActionLists.Name = "tsActionLists";
			this.tsActionLists.Owner = null;
			// 
			// tsActionListControls
			// 
			this.tsActionListControls.AllowMerge = false;
			resources.ApplyResources(this.tsActionListControls, "tsActionListControls");
			this.tsActionListControls.BackColor = System.Drawing.SystemColors.AppWorkspace;
			this.tsActionListControls.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.tsActionListControls.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbAddActionList});
			this.tsActionListControls.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
			this.tsActionListControls.Name = "tsActionListControls";
			// 
			// tsbAddActionList
			// 
			resources.ApplyResources(this.tsbAddActionList, "tsbAddActionList");
			this.tsbAddActionList.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbAddActionList.Image = Properties.Resources.AddActionList;
			this.tsbAddActionList.Margin = new System.Windows.Forms.Padding(0);
			this.tsbAddActionList.Name = "tsbAddActionList";
			this.tsbAddActionList.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
			this.tsbAddActionList.Click += new System.EventHandler(this.tsbAddActionList_Click);
			// 
			// pnlBuilderHolder
			// 
			this.pnlBuilderHolder.Controls.Add(this.pnlBuilder);
			this.pnlBuilderHolder.Controls.Add(this.pnlPlaceholderControls);
			this.pnlBuilderHolder.Controls.Add(this.pnlCondition);
			resources.ApplyResources(this.pnlBuilderHolder, "pnlBuilderHolder");
			this.pnlBuilderHolder.Name = "pnlBuilderHolder";
			// 
			// pnlBuilder
			// 
			this.pnlBuilder.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.pnlBuilder, "pnlBuilder");
			this.pnlBuilder.Name = "pnlBuilder";
			// 
			// pnlPlaceholderControls
			// 
			this.pnlPlaceholderControls.BackColor = System.Drawing.Color.Transparent;
			this.pnlPlaceholderControls.Controls.Add(this.btnLocateAssembly);
			resources.ApplyResources(this.pnlPlaceholderControls, "pnlPlaceholderControls");
			this.pnlPlaceholderControls.Name = "pnlPlaceholderControls";
			// 
			// btnLocateAssembly
			// 
			resources.ApplyResources(this.btnLocateAssembly, "btnLocateAssembly");
			this.btnLocateAssembly.Name = "btnLocateAssembly";
			this.btnLocateAssembly.UseVisualStyleBackColor = true;
			this.btnLocateAssembly.Click += new System.EventHandler(this.btnLocateAssembly_Click);
			// 
			// pnlCondition
			// 
			this.pnlCondition.BackColor = System.Drawing.Color.Transparent;
			this.pnlCondition.Controls.Add(this.chkUseCondition);
			this.pnlCondition.Controls.Add(this.pnlConditionDetails);
			resources.ApplyResources(this.pnlCondition, "pnlCondition");
			this.pnlCondition.Name = "pnlCondition";
			// 
			// chkUseCondition
			// 
			resources.ApplyResources(this.chkUseCondition, "chkUseCondition");
			this.chkUseCondition.Name = "chkUseCondition";
			this.chkUseCondition.UseVisualStyleBackColor = true;
			this.chkUseCondition.CheckedChanged += new System.EventHandler(this.chkUseCondition_CheckedChanged);
			// 
			// pnlConditionDetails
			// 
			resources.ApplyResources(this.pnlConditionDetails, "pnlConditionDetails");
			this.pnlConditionDetails.Controls.Add(this.btnEditCondition);
			this.pnlConditionDetails.Controls.Add(this.txtCondition);
			this.pnlConditionDetails.Name = "pnlConditionDetails";
			// 
			// btnEditCondition
			// 
			resources.ApplyResources(this.btnEditCondition, "btnEditCondition");
			this.btnEditCondition.Name = "btnEditCondition";
			this.btnEditCondition.UseVisualStyleBackColor = true;
			this.btnEditCondition.Click += new System.EventHandler(this.btnEditCondition_Click);
			// 
			// txtCondition
			// 
			resources.ApplyResources(this.txtCondition, "txtCondition");
			this.txtCondition.ContextMenuDefault = null;
			this.txtCondition.GetFocusOnContextMenu = false;
			this.txtCondition.GhostText = "Use shared properties to conditionally execute this action";
			((Control)this.txtCondition).Name = "txtCondition";
			this.txtCondition.ShowCutCopyPasteContextMenu = false;
			this.txtCondition.ShowCutCopyPasteContextMenuStrip = true;
			this.txtCondition.UnderlineYOffset = 0;
			// 
			// splitVertical
			// 
			resources.ApplyResources(this.splitVertical, "splitVertical");
			this.splitVertical.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitVertical.Name = "splitVertical";
			// 
			// splitVertical.Panel1
			// 
			this.splitVertical.Panel1.Controls.Add(this.pnlActionPalette);
			this.splitVertical.Panel1.Controls.Add(this.tsActionPalette);
			// 
			// splitVertical.Panel2
			// 
			this.splitVertical.Panel2.Controls.Add(this.splitHorizontal);
			this.splitVertical.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitVertical_SplitterMoved);
			// 
			// pnlActionPalette
			// 
			this.pnlActionPalette.Controls.Add(this.menuGroupTasks);
			resources.ApplyResources(this.pnlActionPalette, "pnlActionPalette");
			this.pnlActionPalette.Name = "pnlActionPalette";
			// 
			// menuGroupTasks
			// 
			this.menuGroupTasks.ContextMenuStrip = this.mnuActionPalette;
			resources.ApplyResources(this.menuGroupTasks, "menuGroupTasks");
			this.menuGroupTasks.Name = "menuGroupTasks";
			this.menuGroupTasks.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.menuGroupTasks_ItemDrag);
			this.menuGroupTasks.Click += new System.EventHandler(this.menuGroupTasks_Click);
			// 
			// mnuActionPalette
			// 
			this.mnuActionPalette.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmSelectActions});
			this.mnuActionPalette.Name = "paletteMenu";
			resources.ApplyResources(this.mnuActionPalette, "mnuActionPalette");
			// 
			// tsmSelectActions
			// 
			this.tsmSelectActions.Name = "tsmSelectActions";
			resources.ApplyResources(this.tsmSelectActions, "tsmSelectActions");
			this.tsmSelectActions.Click += new System.EventHandler(this.tsmSelectActions_Click);
			// 
			// tsActionPalette
			// 
			this.tsActionPalette.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.tsActionPalette.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tslActionPalette,
            this.tsbCollapseActionPalette,
            this.tsbExpandActionPalette});
			resources.ApplyResources(this.tsActionPalette, "tsActionPalette");
			this.tsActionPalette.Name = "tsActionPalette";
			// 
			// tslActionPalette
			// 
			this.tslActionPalette.Name = "tslActionPalette";
			resources.ApplyResources(this.tslActionPalette, "tslActionPalette");
			// 
			// tsbCollapseActionPalette
			// 
			this.tsbCollapseActionPalette.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.tsbCollapseActionPalette.BackColor = System.Drawing.Color.Transparent;
			this.tsbCollapseActionPalette.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbCollapseActionPalette, "tsbCollapseActionPalette");
			this.tsbCollapseActionPalette.Name = "tsbCollapseActionPalette";
			this.tsbCollapseActionPalette.Click += new System.EventHandler(this.tsbCollapseActionPalette_Click);
			// 
			// tsbExpandActionPalette
			// 
			this.tsbExpandActionPalette.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.tsbExpandActionPalette.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsbExpandActionPalette, "tsbExpandActionPalette");
			this.tsbExpandActionPalette.Name = "tsbExpandActionPalette";
			this.tsbExpandActionPalette.Click += new System.EventHandler(this.tsbExpandActionPalette_Click);
			// 
			// ActionListProjectPane
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.splitVertical);
			this.Name = "ActionListProjectPane";
			this.splitHorizontal.Panel1.ResumeLayout(false);
			this.splitHorizontal.Panel1.PerformLayout();
			this.splitHorizontal.Panel2.ResumeLayout(false);
			this.splitHorizontal.ResumeLayout(false);
			this.mnuActionList.ResumeLayout(false);
			this.tsActionList.ResumeLayout(false);
			this.tsActionList.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.tsActionListControls.ResumeLayout(false);
			this.tsActionListControls.PerformLayout();
			this.pnlBuilderHolder.ResumeLayout(false);
			this.pnlPlaceholderControls.ResumeLayout(false);
			this.pnlCondition.ResumeLayout(false);
			this.pnlCondition.PerformLayout();
			this.pnlConditionDetails.ResumeLayout(false);
			this.pnlConditionDetails.PerformLayout();
			this.splitVertical.Panel1.ResumeLayout(false);
			this.splitVertical.Panel1.PerformLayout();
			this.splitVertical.Panel2.ResumeLayout(false);
			this.splitVertical.ResumeLayout(false);
			this.pnlActionPalette.ResumeLayout(false);
			this.mnuActionPalette.ResumeLayout(false);
			this.tsActionPalette.ResumeLayout(false);
			this.tsActionPalette.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		#region --- DraggableToolStrip class ---

		/// <summary>
		/// A tool strip whose items can be dragged to new positions, with a drop marker drawn
		/// between them. Dragging an action over an unchecked list tab switches to that list, so
		/// the action can be dropped into it.
		/// </summary>
		internal class DraggableToolStrip : ToolStrip
		{
			private class ItemDragInfo
			{
				private Guid mId;
				private int mIndex;

				public ItemDragInfo(Guid id, int index)
				{
					mId = id;
					mIndex = index;
				}

				public Guid Id
				{
					get { return mId; }
				}

				public int Index
				{
					get { return mIndex; }
				}
			}

			private const int DropIndicatorWidth = 6;

			/// <summary>
			/// A per-instance id that is carried in each drag. It lets this strip ignore item drags
			/// that started on another strip.
			/// </summary>
			private Guid mId;
			private ToolStripItem mMouseDownItem;
			private Point mMouseDownPoint;
			private int? mDropIndicatorPosition;
			private ActionListProjectPane mOwner;

			public DraggableToolStrip()
			{
				mId = Guid.NewGuid();
				this.AllowDrop = true;
			}

			public ActionListProjectPane Owner
			{
				get
				{
					return mOwner;
				}
				set
				{
					mOwner = value;
				}
			}

			/// <summary>
			/// The item at index 0 cannot be dragged. In tsActionLists that slot holds the primary
			/// list's tab, because hookProject adds the tabs in project order.
			/// </summary>
			private bool canDragItem(ToolStripItem item)
			{
				// This means canDragItem returns false for the new action list button.
				return (Items.Count > 0 && item != Items[0]);
			}

			/// <summary>
			/// Any index below 1 becomes 1, including the -1 that findDropPosition returns, so
			/// nothing can land before Items[0].
			/// </summary>
			private int modifyDropPosition(int index)
			{
				// The first item in the drop list will always be the "add new tab" button,
				// so we can't drag anything in front of it. (Drag to index computation was
				// made based on Items instead of DisplayedItems so that the button was
				// included in the calculation correctly.)
				return Math.Max(1, index);
			}

			/// <summary>
			/// Items.IndexOf(item) gives the new index. MoveActionList then raises ItemMoved, and
			/// that handler takes the button out and reinserts it at the same index.
			/// </summary>
			private void handleItemMoved(ToolStripItem item, int oldIndex)
			{
				if (mOwner != null && mOwner.mProject != null)
				{
					// Performing the actual movement of the button will force a repaint,
					// so by the time we get here, the coordinates will have changed. Ergo,
					// we need to move the button -> move the list -> move the button again.
					// Annoying.
					mOwner.mProject.MoveActionList(oldIndex, Items.IndexOf(item));
				}
			}

			/// <summary>
			/// Places the drop marker in the gap before the given position and repaints both the
			/// old and the new marker areas. The gap width is taken from the first two displayed
			/// items. For example, with items spanning 0–60 and 64–124, the spacing is 4, so
			/// position 2 gives 124 - 3 + 2 = 123, and the 6-pixel marker runs from 123 to 129.
			/// </summary>
			private void setDropIndicator(int position)
			{
				int xPos;

				// Tricky part: The indicator should appear in the middle of the space
				// between two buttons. This is easy to compute... normally.

				// However, the preceding button may be twice as wide as the other buttons,
				// and we'd like the drop indicator to be left-aligned relative to where
				// the button itself starts. So we need to compute the spacing between the
				// dragged button and either side of it; for simplicity we just compute
				// spacing between that button and the one to its right, assuming that if
				// the button being dragged is at the end of the strip, the space to its
				// right will also show the spacing between buttons. However, this means we
				// need to handle corner cases.

				if (position == 0)
				{
					// This one is easy. Just put it at the beginning.
					xPos = 0;
				}
				else if (position == DisplayedItems.Count)
				{
					// Slightly trickier. We need to compute the spacing first, from the
					// end of the last button to the beginning of the new location, minus
					// the width of the drag indicator. Then add this to the end of that
					// last button. If there's only one button between the button being
					// dragged and the new action button, though, there won't *be* any
					// spacing (unless two or more buttons to the right will also be
					// dragged), so we need to use the left spacing for the one button.

					if (DisplayedItems.Count > 1)
					{
						int spacing = DisplayedItems[1].Bounds.X - DisplayedItems[0].Bounds.Right;
						// After the last item, the marker is placed half a gap beyond that item's
						// right edge.
						xPos = DisplayedItems[DisplayedItems.Count - 1].Bounds.Right - DropIndicatorWidth / 2 + (spacing / 2);
					}
					else
					{
						int startingPoint = DisplayedItems[0].Bounds.X;
						// With a single displayed item there is no gap to measure, so that item's
						// left offset is used instead. For an item spanning 2–62, this gives 62 -
						// 3 + 2 = 61.
						xPos = DisplayedItems[DisplayedItems.Count - 1].Bounds.Right - DropIndicatorWidth / 2 + startingPoint;
					}
				}
				else
				{
					// Easier than the previous case, since we take the end of the
					// preceding button and add half the separation between it and the next
					// button. (The drop indicator has, ideally, an even amount of space on
					// each side.)
					int spacing = DisplayedItems[1].Bounds.X - DisplayedItems[0].Bounds.Right;
					xPos = DisplayedItems[position - 1].Bounds.Right - DropIndicatorWidth / 2 + (spacing / 2);
				}

				// Cleanup old indicator, if one still exists
				if (mDropIndicatorPosition != null)
				{
                    // The old marker's area is repainted without the marker before the position
                    // changes.
                    this.Invalidate(new Rectangle(mDropIndicatorPosition.Value, 0, DropIndicatorWidth, ClientSize.Height));
				}
				
				// Update dropIndicator
				mDropIndicatorPosition = xPos;

				// Add new indicator (or update current indicator)
				this.Invalidate(new Rectangle(xPos, 0, DropIndicatorWidth, ClientSize.Height));
			}

			private void clearDropIndicator()
			{
				if (mDropIndicatorPosition != null)
				{
					this.Invalidate(new Rectangle(mDropIndicatorPosition.Value, 0, DropIndicatorWidth, ClientSize.Height));
					mDropIndicatorPosition = null;
				}
			}

			/// <summary>
			/// DoDragDrop returns only when the drag ends, so the marker is cleared after the drop
			/// or the cancel.
			/// </summary>
			private void startDrag(ToolStripItem item)
			{
				if (canDragItem(item))
				{
					this.DoDragDrop(new ItemDragInfo(mId, Items.IndexOf(item)), DragDropEffects.Move);
					clearDropIndicator();
				}
			}

			/// <summary>
			/// Moves the dragged item when the drop comes from this strip. A drop at the item's own
			/// index, or just after it, changes nothing. For example, with 5 items, dragging index
			/// 1 to drop index 4 lowers the target to 3 because the removal shifts the later items.
			/// The item ends at index 3, and the project list is moved to match.
			/// </summary>
			protected override void OnDragDrop(DragEventArgs e)
			{
				base.OnDragDrop(e);

				if (e.Data.GetDataPresent(typeof(ItemDragInfo)))
				{
					ItemDragInfo dragInfo = (ItemDragInfo)e.Data.GetData(typeof(ItemDragInfo));
					if (dragInfo != null && dragInfo.Id == mId)
					{
						int dropIndex = modifyDropPosition(findDropPosition(this.PointToClient(new Point(e.X, e.Y))));
						if (dropIndex >= 0 && dropIndex <= Items.Count)
						{
							if (dropIndex != dragInfo.Index && dropIndex != dragInfo.Index + 1)
							{
								if (dragInfo.Index >= 0 && dragInfo.Index < Items.Count)
								{
									// Okay, the user isn't trying to replace a tab with itself, or move a
									// tab by only a single position (which would have the same effect as if
									// the tab didn't move at all).
									if (dropIndex > dragInfo.Index)
									{
										// Because removing the dragged tab first will change indexing.
										dropIndex--;
									}

									ToolStripItem item = Items[dragInfo.Index];
									Items.RemoveAt(dragInfo.Index);
									Items.Insert(dropIndex, item);

									handleItemMoved(item, dragInfo.Index);
								}
							}
						}
					}
				}
			}

			/// <summary>
			/// Handles two kinds of drag. An item drag from this strip shows the marker and allows
			/// a move. An action drag over an unchecked list tab clicks that tab, so the action can
			/// be dropped into that list.
			/// </summary>
			protected override void OnDragOver(DragEventArgs e)
			{
				base.OnDragOver(e);

				if (e.Data.GetDataPresent(typeof(ItemDragInfo)))
				{
					ItemDragInfo dragInfo = (ItemDragInfo)e.Data.GetData(typeof(ItemDragInfo));

					// If dragInfo is null, we're not dealing with items being dragged within
					// the bounds of this strip
					if (dragInfo != null && dragInfo.Id == mId)
					{
						int dropIndex = modifyDropPosition(findDropPosition(this.PointToClient(new Point(e.X, e.Y))));

						// Don't allow drag onto the new tab button.
						// The upper limit is *Items* because the drop index should account
						// for the new action tab button on the palette, even though it could
						// be invisible at the moment.
						if (dropIndex >= 0 && dropIndex <= Items.Count)
						{
							setDropIndicator(dropIndex);
							e.Effect = DragDropEffects.Move;
						}
						else
						{
							clearDropIndicator();
							e.Effect = DragDropEffects.None;
						}
					}
				}
				else if (e.Data.GetDataPresent(typeof(ActionCopyInfo)) || e.Data.GetDataPresent(typeof(ActionBuildListMoveInfo)))
				{
					// Wrong guid means the action is coming from a different list (or from a different list window).
					// Attempt to switch to the possible drop list so the action can be added.
					Point pt = PointToClient(new Point(e.X, e.Y));
					ToolStripButton button = GetItemAt(pt) as ToolStripButton;
					if (button != null && button.Tag is ProjectActionList && !button.Checked)
					{
						try
						{
							// If we're moving, we need to alert the shared event handler that
							// the original list may not have been the one we're viewing a
							// second before, in case we need to delete items from the old
							// list.
							if (mOwner != null && e.Data.GetDataPresent(typeof(ActionBuildListMoveInfo)))
							{
								ActionBuildListMoveInfo dragInfo = (ActionBuildListMoveInfo)e.Data.GetData(typeof(ActionBuildListMoveInfo));
								// The move info is handed to the pane only while the tab click
								// runs. hookActionList reads it to reselect the dragged builders.
								mOwner.mSourceDragInfo = dragInfo;
							}

							button.PerformClick();
						}
						finally
						{
							// The drag info is cleared in finally, so it does not remain after the
							// click, even if the click throws.
							mOwner.mSourceDragInfo = null;
						}
					}
				}
			}

			// dropPosition = -1 means don't allow drop
			private int findDropPosition(Point point)
			{
				// Over an item, the left half gives the item's index and the right half gives the
				// index after it. For example, for an item at X 64 with width 60, a point at 80
				// gives its index and a point at 100 gives index + 1. Before the first item the
				// result is 0, after the last it is the count, and in a gap between items it is
				// -1.
				ToolStripItem item = GetItemAt(point);
				if (item == null)
				{
					if (DisplayedItems.Count > 0)
					{
						if (point.X < DisplayedItems[0].Bounds.X)
						{
							return 0;
						}
						else if (point.X > DisplayedItems[DisplayedItems.Count - 1].Bounds.Right)
						{
							return DisplayedItems.Count;
						}
					}
					else
					{
						return 0; // drop at beginning
					}
				}
				else
				{
					if (point.X < item.Bounds.X + (item.Bounds.Width / 2))
					{
						return Items.IndexOf(item);
					}
					else
					{
						return Items.IndexOf(item) + 1;
					}
				}

				return -1; // Don't allow dropping between items or on button
			}

			/// <summary>
			/// Draws a bracket-shaped marker: two-pixel lines at the top and the bottom, and a
			/// two-pixel vertical bar at left + 2 and left + 3. At position 123, the bar covers x =
			/// 125 and 126.
			/// </summary>
			private void paintDropIndicator(Graphics g, int position)
			{
				int left = position;
				int right = position + DropIndicatorWidth;
				int top = 0;
				int bottom = ClientSize.Height;

				using (Pen pen = new Pen(ForeColor, 1))
				{
					// Horizontal lines
					g.DrawLine(pen, left, top, right, top);
					g.DrawLine(pen, left + 1, top + 1, right - 2, top + 1);
					g.DrawLine(pen, left, bottom - 1, right, bottom - 1);
					g.DrawLine(pen, left + 1, bottom - 2, right - 2, bottom - 2);

					// Vertical lines
					g.DrawLine(pen, left + 2, top + 2, left + 2, bottom - 2);
					g.DrawLine(pen, left + 3, top + 2, left + 3, bottom - 2);
				}
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				base.OnPaint(e);

				if (mDropIndicatorPosition != null)
				{
					paintDropIndicator(e.Graphics, (int)mDropIndicatorPosition);
				}
			}

			/// <summary>
			/// Remembers the item and the point under the mouse. OnMouseMove starts a drag once the
			/// pointer moves at least the system drag size in either direction, and OnMouseUp
			/// forgets the item.
			/// </summary>
			protected override void OnMouseDown(MouseEventArgs e)
			{
				base.OnMouseDown(e);

				ToolStripItem item = this.GetItemAt(e.Location);
				if (item != null)
				{
					mMouseDownItem = item;
					mMouseDownPoint = e.Location;
				}
			}

			protected override void OnMouseMove(MouseEventArgs e)
			{
				base.OnMouseMove(e);

				if (mMouseDownItem != null)
				{
					// If the mouse moves a sufficient distance while down, start dragging
					if (Math.Abs(e.X - mMouseDownPoint.X) >= SystemInformation.DragSize.Width || Math.Abs(e.Y - mMouseDownPoint.Y) >= SystemInformation.DragSize.Height)
					{
						startDrag(mMouseDownItem);
						mMouseDownItem = null;
					}
				}
			}

			protected override void OnMouseUp(MouseEventArgs e)
			{
				base.OnMouseUp(e);

				mMouseDownItem = null;
			}
		}

		#endregion --- DraggableToolStrip class ---

		/// <summary>
		/// A tab-style button with image scaling turned off. It is always 20 pixels high, and 20
		/// pixels wide when it has no text or shows only its image.
		/// </summary>
		internal class TabStripButton : ToolStripButton
		{
			public TabStripButton()
			{
				ImageScaling = ToolStripItemImageScaling.None;
			}

			public override Size GetPreferredSize(Size constrainingSize)
			{
				Size size = base.GetPreferredSize(constrainingSize);
				if (string.IsNullOrEmpty(Text) || DisplayStyle == ToolStripItemDisplayStyle.Image)
				{
					size.Width = 20;
				}

				size.Height = 20;
				return size;
			}
		}

		/// <summary>
		/// Draws TabStripButtons as tabs, with theme tab parts when visual styles are on and with
		/// system pens otherwise. The strip background is filled with the AppWorkspace color and
		/// gets no border. Other items, and tabs in the overflow menu, use the base drawing.
		/// </summary>
		private class TabButtonRenderer : ToolStripProfessionalRenderer
		{
			public TabButtonRenderer()
				: base()
			{
			}

			/// <summary>
			/// The precedence is disabled, then checked (pressed), then hovered (hot), then normal.
			/// The value is an int so it can be passed as a VisualStyleRenderer state.
			/// </summary>
			private static int getRenderState(TabStripButton tab)
			{
				int state;
				if (!tab.Enabled)
				{
					state = (int)PushButtonState.Disabled;
				}
				else if (tab.Checked)
				{
					state = (int)PushButtonState.Pressed;
				}
				else if (tab.Selected)
				{
					state = (int)PushButtonState.Hot;
				}
				else
				{
					state = (int)PushButtonState.Normal;
				}

				return state;
			}

			/// <summary>
			/// Chooses the tab part from the neighboring items: a tab with no tab neighbors uses
			/// both edges, the first tab uses the left edge, a middle tab uses the plain tab item
			/// and the last tab uses the right edge. Unpressed tabs start 2 pixels lower, so the
			/// checked tab stands taller. If creating the renderer throws
			/// InvalidOperationException, the renderer is null.
			/// </summary>
			private static void getRenderInfo(ToolStripItemRenderEventArgs e, int state, out Rectangle bounds, out VisualStyleRenderer renderer)
			{
				ToolStrip strip = e.Item.Owner;
				int itemIndex = strip.Items.IndexOf(e.Item);
				bool leftIsTab = itemIndex > 0 && strip.Items[itemIndex - 1] is TabStripButton;
				bool rightIsTab = itemIndex < strip.Items.Count - 1 && strip.Items[itemIndex + 1] is TabStripButton;

				VisualStyleElement element;
				if (!leftIsTab)
				{
					element = rightIsTab ? VisualStyleElement.Tab.TopTabItemLeftEdge.Normal : VisualStyleElement.Tab.TopTabItemBothEdges.Normal;
				}
				else
				{
					element = rightIsTab ? VisualStyleElement.Tab.TopTabItem.Normal : VisualStyleElement.Tab.TopTabItemRightEdge.Normal;
				}

				bounds = new Rectangle(Point.Empty, e.Item.Size);
				// Bounds.Y is 0 here, so the tab spans the full height of the strip.
				bounds.Height = e.ToolStrip.Height - bounds.Y;

				if (state != (int)PushButtonState.Pressed)
				{
					bounds.Y += 2;
					bounds.Height -= 2;
				}

				try
				{
					if (!VisualStyleRenderer.IsElementDefined(element))
					{
						element = VisualStyleElement.Tab.TabItem.Normal;

						if (VisualStyleRenderer.IsElementDefined(element))
						{
							renderer = null;
							return;
						}
					}
				}
				catch (InvalidOperationException)
				{
					// Visual style rendering isn't supported.
					renderer = null;
					return;
				}

				try
				{
					renderer = new VisualStyleRenderer("Tab", element.Part, state);
				}
				catch (InvalidOperationException)
				{
					renderer = null;
				}
			}

			private static Rectangle getNonVisualStyleBounds(ToolStripItemRenderEventArgs e, int state)
			{
				Rectangle bounds = new Rectangle(Point.Empty, e.Item.Size);

				if (state != (int)PushButtonState.Pressed)
				{
					bounds.Y += 2;
					bounds.Height -= 2;
				}

				return bounds;
			}

			/// <summary>
			/// Visual-style tabs are drawn only when the user has enabled visual styles.
			/// </summary>
			protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
			{
				TabStripButton tab = e.Item as TabStripButton;
				if (tab != null && !tab.IsOnOverflow)
				{
					drawTab(e, VisualStyleInformation.IsEnabledByUser);
				}
				else
				{
					base.OnRenderButtonBackground(e);
				}
			}

			private static void drawTab(ToolStripItemRenderEventArgs e, bool useVisualStyles)
			{
				int state = getRenderState((TabStripButton)e.Item);
				if (useVisualStyles)
				{
					Rectangle bounds;
					VisualStyleRenderer renderer;
					getRenderInfo(e, state, out bounds, out renderer);

					if (renderer == null)
					{
						// Renderer creation failed, so just draw non-visual-style version.
						drawTabWithoutVisualStyles(e, state);
					}
					else
					{
						renderer.DrawBackground(e.Graphics, bounds, bounds);

						if (state != (int)PushButtonState.Pressed)
						{
							renderer.DrawEdge(e.Graphics, bounds, Edges.Bottom, EdgeStyle.Etched, EdgeEffects.None);
						}
					}
				}
				else
				{
					drawTabWithoutVisualStyles(e, state);
				}
			}

			/// <summary>
			/// Draws a tab without visual styles. For an unpressed tab, the border on a side is
			/// skipped when the neighbor on that side is checked, so the selected tab's edge shows
			/// there. Each drawn border narrows the fill area by 2 pixels.
			/// </summary>
			private static void drawTabWithoutVisualStyles(ToolStripItemRenderEventArgs e, int state)
			{
				bool leftIsChecked = false;
				bool rightIsChecked = false;

				ToolStrip strip = e.Item.Owner;
				int itemIndex = strip.Items.IndexOf(e.Item);
				if (state != (int)PushButtonState.Pressed)
				{
					if (itemIndex > 0)
					{
						ToolStripButton leftItem = strip.Items[itemIndex - 1] as ToolStripButton;
						if (leftItem != null && leftItem.Checked)
						{
							leftIsChecked = true;
						}
					}

					if (itemIndex < strip.Items.Count - 1)
					{
						ToolStripButton rightItem = strip.Items[itemIndex + 1] as ToolStripButton;
						if (rightItem != null && rightItem.Checked)
						{
							rightIsChecked = true;
						}
					}
				}

				Rectangle bounds = getNonVisualStyleBounds(e, state);
				Rectangle tabBounds = bounds;

				if (!leftIsChecked)
				{
					e.Graphics.DrawLine(SystemPens.ButtonFace, bounds.X + 1, bounds.Y + 2, bounds.X + 1, bounds.Bottom - 1);
					e.Graphics.DrawLine(SystemPens.ButtonHighlight, bounds.X, bounds.Bottom - 1, bounds.X, bounds.Y + 2);
					e.Graphics.DrawLine(SystemPens.ButtonHighlight, bounds.X, bounds.Y + 2, bounds.X + 2, bounds.Y);

					bounds.X += 2;
					bounds.Width -= 2;
				}

				if (!rightIsChecked)
				{
					e.Graphics.DrawLine(SystemPens.ButtonShadow, bounds.Right - 2, bounds.Y + 2, bounds.Right - 2, bounds.Bottom);
					e.Graphics.DrawLine(SystemPens.WindowFrame, bounds.Right - 1, bounds.Bottom, bounds.Right - 1, bounds.Y + 2);
					e.Graphics.DrawLine(SystemPens.WindowFrame, bounds.Right - 1, bounds.Y + 2, bounds.Right - 3, bounds.Y);

					bounds.Width -= 2;
				}

				// Fill
				e.Graphics.FillRectangle(SystemBrushes.ButtonFace, bounds);

				// Top lines where applicable
				e.Graphics.DrawLine(SystemPens.ButtonHighlight, bounds.X, bounds.Y, bounds.Right - 1, bounds.Y);

				// Unpressed tabs get a bottom line, which separates them from the selected tab.
				// The selected tab has no bottom line, so it stays open toward the content.
				if (state != (int)PushButtonState.Pressed)
				{
					// Border
					e.Graphics.DrawLine(SystemPens.ButtonHighlight, tabBounds.X, tabBounds.Bottom - 1, tabBounds.Right - 1, tabBounds.Bottom - 1);
				}
			}

			protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
			{
				TabStripButton tab = e.Item as TabStripButton;
				if (tab != null && !tab.IsOnOverflow)
				{
					drawTabText(e, VisualStyleInformation.IsEnabledByUser);
				}
				else
				{
					base.OnRenderItemText(e);
				}
			}

			/// <summary>
			/// With visual styles, the text uses the theme's tab text color and moves 2 pixels down
			/// for unchecked tabs, matching their shorter bounds. If no renderer is available, the
			/// method calls itself with visual styles turned off, which does not recurse again.
			/// </summary>
			private void drawTabText(ToolStripItemTextRenderEventArgs e, bool useVisualStyles)
			{
				TabStripButton tab = (TabStripButton)e.Item;
				int state = getRenderState(tab);
				if (useVisualStyles)
				{
					Rectangle bounds;
					VisualStyleRenderer renderer;
					getRenderInfo(e, state, out bounds, out renderer);
					if (renderer == null)
					{
						drawTabText(e, false);
						return;
					}
					Rectangle textRect = e.TextRectangle;

					if (!tab.Checked)
					{
						textRect.Y += 2;
						textRect.Height -= 2;
					}

					TextRenderer.DrawText(e.Graphics, e.Item.Text, e.Item.Font, textRect, renderer.GetColor(ColorProperty.TextColor), Color.Transparent);
				}
				else
				{
					Color textColor;
					if (state == (int)PushButtonState.Disabled)
					{
						textColor = SystemColors.GrayText;
					}
					else
					{
						textColor = SystemColors.ControlText;
					}

					Rectangle bounds = getNonVisualStyleBounds(e, state);
					// The text area starts at the item's text X and extends to the right edge of
					// the tab bounds.
					bounds.Width = bounds.Width - (e.TextRectangle.X - bounds.X);
					bounds.X = e.TextRectangle.X;
					TextRenderer.DrawText(e.Graphics, e.Item.Text, e.Item.Font, bounds, textColor, Color.Transparent);
				}
			}

			/// <summary>
			/// Places the image at a fixed offset. A checked image-and-text tab draws it at y 4, an
			/// unchecked one 2 pixels lower at y 6 to match its lowered bounds, and any other item
			/// at y 3, always at x 2.
			/// </summary>
			protected override void OnRenderItemImage(ToolStripItemImageRenderEventArgs e)
			{
				TabStripButton tab = e.Item as TabStripButton;

				if (e.Image != null)
				{
					if (tab != null && !tab.IsOnOverflow && e.Item.DisplayStyle == ToolStripItemDisplayStyle.ImageAndText)
					{
						if (tab.Checked)
						{
							e = new ToolStripItemImageRenderEventArgs(e.Graphics, e.Item, e.Image, new Rectangle(2, 4, e.Image.Width, e.Image.Height));
						}
						else
						{
							e = new ToolStripItemImageRenderEventArgs(e.Graphics, e.Item, e.Image, new Rectangle(2, 6, e.Image.Width, e.Image.Height));
						}
					}
					else
					{
						e = new ToolStripItemImageRenderEventArgs(e.Graphics, e.Item, e.Image, new Rectangle(2, 3, e.Image.Width, e.Image.Height));
					}
				}

				base.OnRenderItemImage(e);
			}

			protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
			{
				// No border
			}

			/// <summary>
			/// Fills the strip with the AppWorkspace color. When the theme defines a tab pane part,
			/// an etched line is drawn along the bottom; otherwise no line is drawn.
			/// </summary>
			protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
			{
				Graphics g = e.Graphics;
				Rectangle bounds = new Rectangle(Point.Empty, e.ToolStrip.Size);
				e.Graphics.SetClip(bounds);

				g.FillRectangle(SystemBrushes.AppWorkspace, bounds);

				// See if there is a line to be drawn under the tab bar
				try
				{
					VisualStyleElement element = VisualStyleElement.Tab.Pane.Normal;
					if (VisualStyleRenderer.IsElementDefined(element))
					{
						VisualStyleRenderer renderer = new VisualStyleRenderer(element);
						renderer.DrawEdge(e.Graphics, bounds, Edges.Bottom, EdgeStyle.Etched, EdgeEffects.None);
					}
				}
				catch (InvalidOperationException)
				{
					// If visual styles not supported, draw nothing at all.
				}
			}
		}
	}
}
