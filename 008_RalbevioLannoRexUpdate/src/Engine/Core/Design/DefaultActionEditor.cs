using System;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.Engine.Core.Design
{
	/// <summary>
	/// Editor of the default <see cref="ActionBuilder"/>: the builder's description and a property
	/// grid over the action's public properties.
	/// </summary>
	public class DefaultActionEditor : UserControl
	{
		private ActionBuilder mBuilder;
		private TextBox mDescriptionTextBox = new TextBox();
		private PropertyGrid mPropertyGrid = new PropertyGrid();

		public DefaultActionEditor()
		{
			Label descriptionLabel = new Label { Text = Properties.Resources.DefaultActionEditor_Description, AutoSize = true, Dock = DockStyle.Top };
			mDescriptionTextBox.Dock = DockStyle.Top;
			Label propertiesLabel = new Label { Text = Properties.Resources.DefaultActionEditor_Properties, AutoSize = true, Dock = DockStyle.Top };
			mPropertyGrid.Dock = DockStyle.Fill;
			mPropertyGrid.ToolbarVisible = false;
			mPropertyGrid.PropertyValueChanged += delegate { if (mBuilder != null) mBuilder.SetActionDirty(); };

			// Docked controls are laid out from the last added, so the fill comes first.
			Controls.Add(mPropertyGrid);
			Controls.Add(propertiesLabel);
			Controls.Add(mDescriptionTextBox);
			Controls.Add(descriptionLabel);
			MinimumSize = new System.Drawing.Size(300, 200);
		}

		public ActionBuilder Builder
		{
			get { return mBuilder; }
			set
			{
				mBuilder = value;
				mDescriptionTextBox.DataBindings.Clear();
				mPropertyGrid.SelectedObject = null;
				if (mBuilder != null)
				{
					mDescriptionTextBox.DataBindings.Add("Text", mBuilder, "Description", true, DataSourceUpdateMode.OnPropertyChanged);
					mPropertyGrid.SelectedObject = mBuilder.Action;
				}
			}
		}
	}
}
