using System;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that copies the files of a source folder that match masks: the source
	/// folder, the masks (one a line, each kept as a mapping's source name), the target folder and
	/// whether subfolders are searched too.
	/// </summary>
	[PreserveVisibleNames]
	internal class MassFileActionBuilderEditor : SimpleActionBuilderEditor
	{
		private readonly TextBox mMasks;

		public MassFileActionBuilderEditor()
		{
			AddTextBox("Source folder:", "SourceFolder");
			mMasks = AddRow("File masks (one a line):", new TextBox { Multiline = true, Height = 60, ScrollBars = ScrollBars.Vertical });
			AddTargetFolder("Target folder:", "TargetFolder");
			AddCheckBox("Include subfolders", "Recursive");
		}

		private new MassFileActionBuilder Builder
		{
			get { return (MassFileActionBuilder)base.Builder; }
		}

		protected override void BindAction()
		{
			base.BindAction();

			string[] masks = new string[Builder.Action.FileMappings.Count];
			for (int i = 0; i < masks.Length; i++)
				masks[i] = Builder.Action.FileMappings[i].SourceFileName;
			mMasks.Text = string.Join(Environment.NewLine, masks);
			mMasks.TextChanged += mMasks_TextChanged;
		}

		protected override void UnbindAction()
		{
			mMasks.TextChanged -= mMasks_TextChanged;
			base.UnbindAction();
		}

		private void mMasks_TextChanged(object sender, EventArgs e)
		{
			Builder.Action.FileMappings.Clear();
			foreach (string mask in mMasks.Lines)
			{
				if (mask.Trim().Length > 0)
					Builder.Action.FileMappings.Add(new FileMappingInfo(mask.Trim(), null));
			}
			Builder.Invalidate();
		}

		protected override void OnActionUpdated()
		{
			Builder.Invalidate();
		}
	}
}
