/*
 * Each Add helper appends a row to a two-column table and records how the row's control maps to an
 * action property; nothing is bound until BindAction runs. BindAction connects plain controls
 * through data binding. It copies folder and registry-key values into their editors, whose update
 * events lead to OnActionUpdated. UnbindAction undoes each step, with the base last. Rows must
 * therefore exist before the editor is first bound.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Base of the plain editors: the builder's description and one labelled row per action
	/// property, bound to the action by the property's name as the other editors bind theirs.
	/// Subclasses add their rows in the constructor and pass data changes on to their builder in
	/// OnActionUpdated.
	/// </summary>
	[PreserveVisibleNames]
	internal class SimpleActionBuilderEditor : ActionBuilderEditor
	{
		/// <summary>
		/// Column 0 holds labels sized to their text and column 1 takes the remaining width.
		/// AutoScroll adds scroll bars once the rows outgrow the editor.
		/// </summary>
		private readonly TableLayoutPanel mTable = new TableLayoutPanel();
		private readonly TextBox mDescription = new TextBox();
		/// <summary>
		/// Each entry pairs a control with a two-element array: index 0 is the control property and
		/// index 1 the action property, the order AddActionBinding and RemoveBinding take.
		/// </summary>
		private readonly List<KeyValuePair<Control, string[]>> mBindings = new List<KeyValuePair<Control, string[]>>();
		/// <summary>
		/// Folder and registry-key editors are not data-bound. These lists keep the action property
		/// name so BindAction can copy the value in and watch the editor's update event.
		/// </summary>
		private readonly List<KeyValuePair<TargetFolderEditor, string>> mFolders = new List<KeyValuePair<TargetFolderEditor, string>>();
		private readonly List<KeyValuePair<RegistryKeyEditor, string>> mKeys = new List<KeyValuePair<RegistryKeyEditor, string>>();

		public SimpleActionBuilderEditor()
		{
			mTable.ColumnCount = 2;
			mTable.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			mTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			mTable.Dock = DockStyle.Fill;
			mTable.AutoScroll = true;
			Controls.Add(mTable);
			MinimumSize = new Size(300, 120);

			mDescription.Multiline = true;
			mDescription.Height = 48;
			// Added in the base constructor, so Description is always row 0 and subclass rows
			// follow in the order they are added.
			AddRow("Description:", mDescription);
		}

		/// <summary>
		/// Adds a labelled row; the control fills the row's width.
		/// </summary>
		protected T AddRow<T>(string label, T control) where T : Control
		{
			control.Dock = DockStyle.Fill;
			// RowCount starts at 0, so the first row goes to index 0. After Description, RowCount
			// is 1; the next AddRow raises it to 2 and fills row 1.
			mTable.RowCount++;
			mTable.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, mTable.RowCount - 1);
			mTable.Controls.Add(control, 1, mTable.RowCount - 1);
			return control;
		}

		/// <summary>
		/// Only records the binding, which takes effect at the next BindAction. A row added after
		/// binding stays unbound until the action is bound again.
		/// </summary>
		protected T AddBoundRow<T>(string label, T control, string controlPropertyName, string actionPropertyName) where T : Control
		{
			mBindings.Add(new KeyValuePair<Control, string[]>(control, new string[] { controlPropertyName, actionPropertyName }));
			return AddRow(label, control);
		}

		protected ExpansionTextBox AddTextBox(string label, string actionPropertyName)
		{
			return AddBoundRow(label, new ExpansionTextBox(), "Text", actionPropertyName);
		}

		protected CheckBox AddCheckBox(string text, string actionPropertyName)
		{
			// The label cell stays empty and the text sits on the check box itself.
			return AddBoundRow(string.Empty, new CheckBox { Text = text }, "Checked", actionPropertyName);
		}

		protected NumericUpDown AddNumber(string label, string actionPropertyName, decimal minimum, decimal maximum)
		{
			// NumericUpDown throws ArgumentOutOfRangeException when Value is set outside
			// minimum..maximum, so the range must cover every value the action property can hold.
			return AddBoundRow(label, new NumericUpDown { Minimum = minimum, Maximum = maximum }, "Value", actionPropertyName);
		}

		/// <summary>
		/// A drop-down list of the enum's values under their display names.
		/// </summary>
		protected ComboBox AddList<T>(string label, string actionPropertyName)
		{
			List<SimpleValueTypeListItem<T>> items = new List<SimpleValueTypeListItem<T>>();
			// T has no enum constraint, and Enum.GetValues throws ArgumentException for a non-enum
			// T. The values come back sorted by their numeric value.
			foreach (T value in Enum.GetValues(typeof(T)))
				items.Add(new SimpleValueTypeListItem<T>(value, UIUtility.GetEnumDisplayName(value)));
			// Initializers run in written order, so DisplayMember and ValueMember are set before
			// DataSource. SelectedValue then returns the T value, and the binding writes that
			// value to the action.
			ComboBox comboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Text", ValueMember = "Value", DataSource = items };
			return AddBoundRow(label, comboBox, "SelectedValue", actionPropertyName);
		}

		protected TargetFolderEditor AddTargetFolder(string label, string actionPropertyName)
		{
			TargetFolderEditor editor = AddRow(label, new TargetFolderEditor());
			mFolders.Add(new KeyValuePair<TargetFolderEditor, string>(editor, actionPropertyName));
			return editor;
		}

		protected RegistryKeyEditor AddRegistryKey(string label, string actionPropertyName)
		{
			RegistryKeyEditor editor = AddRow(label, new RegistryKeyEditor());
			mKeys.Add(new KeyValuePair<RegistryKeyEditor, string>(editor, actionPropertyName));
			return editor;
		}

		private object getActionValue(string actionPropertyName)
		{
			// The property is found by name through TypeDescriptor. An unknown name gives a null
			// descriptor and so a NullReferenceException here.
			return TypeDescriptor.GetProperties(Builder.Action)[actionPropertyName].GetValue(Builder.Action);
		}

		protected override void BindAction()
		{
			base.BindAction();

			AddDescriptionBinding(mDescription);
			foreach (KeyValuePair<Control, string[]> binding in mBindings)
				AddActionBinding(binding.Key, binding.Value[0], binding.Value[1]);
			foreach (KeyValuePair<TargetFolderEditor, string> folder in mFolders)
			{
				// The cast throws InvalidCastException if the named property is not a
				// TargetFolderInfo. The handler is attached after the value is set, so the
				// assignment does not reach valueUpdated.
				folder.Key.TargetFolder = (TargetFolderInfo)getActionValue(folder.Value);
				folder.Key.TargetFolderUpdated += valueUpdated;
			}
			foreach (KeyValuePair<RegistryKeyEditor, string> key in mKeys)
			{
				key.Key.RegistryKey = (RegistryKeyInfo)getActionValue(key.Value);
				key.Key.RegistryKeyUpdated += valueUpdated;
			}
		}

		protected override void UnbindAction()
		{
			RemoveDescriptionBinding(mDescription);
			foreach (KeyValuePair<Control, string[]> binding in mBindings)
				RemoveBinding(binding.Key, binding.Value[0]);
			foreach (KeyValuePair<TargetFolderEditor, string> folder in mFolders)
			{
				// Handlers come off before the value is cleared, so the null assignment does not
				// reach OnActionUpdated and the next bind does not attach a second handler.
				folder.Key.TargetFolderUpdated -= valueUpdated;
				folder.Key.TargetFolder = null;
			}
			foreach (KeyValuePair<RegistryKeyEditor, string> key in mKeys)
			{
				key.Key.RegistryKeyUpdated -= valueUpdated;
				key.Key.RegistryKey = null;
			}

			base.UnbindAction();
		}

		/// <summary>
		/// Shared by the folder and registry-key editors, so an edit in either one reaches the
		/// subclass's OnActionUpdated.
		/// </summary>
		private void valueUpdated(object sender, EventArgs e)
		{
			OnActionUpdated();
		}
	}
}
