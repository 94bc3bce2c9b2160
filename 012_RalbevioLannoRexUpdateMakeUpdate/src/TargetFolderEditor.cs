using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	// Represents a control that allows users to enter the subdirectory part of a TargetFolder.
	internal class TargetFolderEditor : ComboTextBox
	{
		/// <summary>
		/// Null means nothing is bound; the setter unbinds before replacing it and binds only a
		/// non-null value.
		/// </summary>
		private Ralbevio.LannoRex.Update.Engine.TargetFolderInfo mTargetFolder;
		private ComboBoxToolTipManager mComboBoxToolTipManager;
		private bool mPromptForPath;

		// Constructor.
		public TargetFolderEditor()
		{
			// Create the module that shows ComboBox item tooltips.
			mComboBoxToolTipManager = new ComboBoxToolTipManager();
			// The handler casts Items[e.Index] to TargetFolderBaseWrapper, so the combo box must
			// only ever hold wrappers.
			mComboBoxToolTipManager.ToolTipTextNeeded += mComboBoxToolTipManager_ToolTipTextNeeded;

			// Handle the ComboBox's SelectedValueChanged event so that we can pass
			// TargetFolder updates along when the user changes the folder base in the combo box.
			ComboBox.SelectedValueChanged += ComboBox_SelectedValueChanged;

			// Set the TextBox's GhostText to the default value.
			TextBox.GhostText = Properties.Resources.TargetFolderEditor_EmptySubdirectoryPrompt;

			// Set the combo box width to a standard size.
			ComboBox.Width = 160;

			// Populate the combo box with a list of target folder base selections.
			List<TargetFolderBaseWrapper> wrappers = new List<TargetFolderBaseWrapper>();
			// Every value of the enum becomes a choice, so a new TargetFolderBase member shows up
			// here without further changes.
			foreach(Engine.TargetFolderBase b in Enum.GetValues(typeof(Engine.TargetFolderBase)))
				wrappers.Add(new TargetFolderBaseWrapper(b));
			// Sorting uses the wrapper's comparison, so list order follows that comparison, not
			// the enum's declared order.
			wrappers.Sort();
			ComboBox.DataSource = wrappers;
			ComboBox.DisplayMember = "DisplayName";
			// SelectedValue is the raw TargetFolderBase, which is what bind() assigns and the
			// change handler casts back.
			ComboBox.ValueMember = "TargetFolderBase";
		} // constructor

		// Called when the object is being disposed.
		protected override void Dispose(bool disposing)
		{
			// Dispose the module that shows ComboBox item tooltips if 
			// we are disposing this instance.
			if(disposing)
				mComboBoxToolTipManager.Dispose();

			// Allow the base class to finish the dispose operation.
			base.Dispose(disposing);
		} // Dispose

		// Gets/sets a value indicating whether the control should be set up for user input.
		[DefaultValue(false)]
		public bool PromptForPath
		{
			// Only changes the prompt; it never affects what is stored in the TargetFolder.
			get { return mPromptForPath; }
			set
			{
				// Store before setGhostText, because that method reads PromptForPath.
				mPromptForPath = value;

				// Allow the control to update the text box prompt as necessary.
				setGhostText();
			}
		} // PromptForPath

		// Gets/sets the target folder reference.
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public Ralbevio.LannoRex.Update.Engine.TargetFolderInfo TargetFolder
		{
			get { return mTargetFolder; }
			set
			{
				// Only process the set call if the value is really changing.
				if(value != mTargetFolder)
				{
					// Only need to unbind the data if a valid value
					// is currently in use (a null value is used by the Form Designer 
					// to signal that the component has been disposed).
					if(mTargetFolder != null)
						unbind();

					// Hold the new value.
					mTargetFolder = value;

					// Only need to bind the data if a valid value is given.
					if(mTargetFolder != null)
						bind();
				}
			} // set
		} // TargetFolder

		// Binds the TargetFolder to the controls.
		private void bind()
		{
			// OnPropertyChanged pushes every keystroke into SubPath, and each push raises
			// BindingComplete, so TargetFolderUpdated fires per keystroke.
			Binding binding = new Binding("Text", mTargetFolder, nameof(mTargetFolder.SubPath), true, DataSourceUpdateMode.OnPropertyChanged);
			binding.BindingComplete += binding_BindingComplete;
			DataBindings.Add(binding);
			// Setting SelectedValue raises SelectedValueChanged, which writes Base back and fires
			// TargetFolderUpdated during binding.
			ComboBox.SelectedValue = mTargetFolder.Base;

			// Let the tooltip manager know about our combo box.
			mComboBoxToolTipManager.ComboBox = ComboBox;
		} // bind

		// Unbinds the TargetFolder from the controls.
		private void unbind()
		{
			// The indexer assumes the only binding is the one on "Text" added by bind().
			if(DataBindings.Count > 0)
			{
				Binding binding = DataBindings["Text"];
				// Detach the handler before removing so a stale folder cannot raise
				// TargetFolderUpdated.
				binding.BindingComplete -= binding_BindingComplete;
				DataBindings.Remove(binding);
			} // if we have any data bindings

			// Let the tooltip manager know we don't have a combo box.
			mComboBoxToolTipManager.ComboBox = null;
		} // unbind

		// Called when the SelectedValue property changes on the ComboBox.
		private void ComboBox_SelectedValueChanged(object sender, EventArgs e)
		{
			// Only set the value if there is anything to set to.
			if(mTargetFolder != null)
			{
				// Update the TargetFolder now.
				mTargetFolder.Base = (Engine.TargetFolderBase)ComboBox.SelectedValue;

				// Update the ghost text to suggest how the user should edit the subdirectory now.
				setGhostText();

				// Let subscribers know that something has changed.
				OnTargetFolderUpdated(EventArgs.Empty);
			} // if we have a TargetFolder set
		} // ComboBox_SelectedValueChanged

		// Sets the text box ghost text.
		private void setGhostText()
		{
			// The ghost text should suggest an explicit path if
			// either that base is selected, or the control is set up to prompt for
			// a path.
			if(((mTargetFolder != null) && (mTargetFolder.Base == Engine.TargetFolderBase.ExplicitPath)) ||
				PromptForPath)
				TextBox.GhostText = Properties.Resources.TargetFolderEditor_EmptyExplicitPathPrompt;
			else
				TextBox.GhostText = Properties.Resources.TargetFolderEditor_EmptySubdirectoryPrompt;
		} // setGhostText

		// Called when the data binding process completes.
		private void binding_BindingComplete(object sender, BindingCompleteEventArgs e)
		{
			// Fire the TargetFolderUpdated event if
			// we have a target folder reference, and
			// the binding update went through.
			if((mTargetFolder != null) &&
				(e.BindingCompleteContext == BindingCompleteContext.DataSourceUpdate))
				OnTargetFolderUpdated(EventArgs.Empty);
		} // binding_BindingComplete

		// Raises the TargetFolderUpdated event.
		protected virtual void OnTargetFolderUpdated(EventArgs e)
		{
			// Handlers live in the control's shared Events list keyed by a static object, so
			// nothing is stored until someone subscribes.
			EventHandler eh = (EventHandler)Events[TargetFolderUpdatedEvent];
			if(eh != null)
				eh(this, e);
		} // OnTargetFolderUpdated

		// Notification that the value of the TargetFolder has changed.
		public event EventHandler TargetFolderUpdated
		{
			// Kept in Events rather than a field so the component's handler list is torn down with
			// it.
			add { Events.AddHandler(TargetFolderUpdatedEvent, value); }
			remove { Events.RemoveHandler(TargetFolderUpdatedEvent, value); }
		} // TargetFolderUpdated

		// The key used to identify the TargetFolderUpdated event.
		private static readonly object TargetFolderUpdatedEvent = new object();

		#region Tooltip methods

		// Called when the tooltip manager needs text to show to the user.
		private void mComboBoxToolTipManager_ToolTipTextNeeded(object sender, ComboBoxToolTipTextNeededEventArgs e)
		{
			// Get the tooltip text using the description
			// for the item specified in the event.
			e.Text = ((TargetFolderBaseWrapper)ComboBox.Items[e.Index]).Description;
		} // mComboBoxToolTipManager_ToolTipTextNeeded

		#endregion
	} // class TargetFolderEditor
} // namespace Ralbevio.LannoRex.Update.MakeUpdate
