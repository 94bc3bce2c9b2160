using System;
using System.CodeDom.Compiler;
using System.Drawing;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	/// <summary>
	/// Project > Copy controller settings: the UpdateController settings of the project, as code in
	/// the chosen language, for a chosen publish location; copied for the designer or as text.
	/// </summary>
	internal class CopyControllerSettingsForm : Form
	{
		private readonly UpdateProject mProject;
		private readonly ComboBox cboLanguage;
		private readonly ComboBox cboLocation;
		private readonly TextBox txtCode;

		public CopyControllerSettingsForm(UpdateProject project)
		{
			mProject = project;
			Label lblLanguage = new Label { Text = "Language:", Location = new Point(12, 15), AutoSize = true };
			cboLanguage = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(100, 12), Width = 120 };
			cboLanguage.Items.AddRange(new object[] { "C#", "VB" });
			Label lblLocation = new Label { Text = "Update location:", Location = new Point(12, 43), AutoSize = true };
			cboLocation = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(100, 40), Width = 468, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			foreach (PublishLocation location in project.PublishLocations)
				cboLocation.Items.Add(location.GetDisplayText());
			txtCode = new TextBox { Multiline = true, ReadOnly = true, WordWrap = false, ScrollBars = ScrollBars.Both, Location = new Point(12, 72), Size = new Size(556, 220), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, Font = new Font(FontFamily.GenericMonospace, 9F) };
			Button btnCopyDesigner = new Button { Text = "Copy for &designer", Location = new Point(262, 304), Size = new Size(120, 26), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			Button btnCopyCode = new Button { Text = "Copy &code", Location = new Point(388, 304), Size = new Size(90, 26), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			Button btnClose = new Button { Text = "Close", Location = new Point(488, 304), Size = new Size(80, 26), Anchor = AnchorStyles.Bottom | AnchorStyles.Right, DialogResult = DialogResult.Cancel };
			Controls.AddRange(new Control[] { lblLanguage, cboLanguage, lblLocation, cboLocation, txtCode, btnCopyDesigner, btnCopyCode, btnClose });
			CancelButton = btnClose;
			Text = "Copy Controller Settings";
			ClientSize = new Size(580, 342);
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			cboLanguage.SelectedIndexChanged += delegate { showCode(); };
			cboLocation.SelectedIndexChanged += delegate { showCode(); };
			btnCopyDesigner.Click += delegate
			{
				using (CodeDomProvider provider = createProvider())
					createHelper().CopyControllerProjectSettings(provider);
			};
			btnCopyCode.Click += delegate { if (txtCode.Text.Length > 0) Clipboard.SetText(txtCode.Text); };
			cboLanguage.SelectedIndex = 0;
			if (cboLocation.Items.Count > 0)
				cboLocation.SelectedIndex = 0;
		}

		private ControllerSyncHelper createHelper()
		{
			PublishLocation location = cboLocation.SelectedIndex < 0 ? null : mProject.PublishLocations[cboLocation.SelectedIndex];
			return new ControllerSyncHelper(mProject, location);
		}

		private CodeDomProvider createProvider()
		{
			return CodeDomProvider.CreateProvider(cboLanguage.SelectedIndex == 1 ? "VisualBasic" : "CSharp");
		}

		private void showCode()
		{
			using (CodeDomProvider provider = createProvider())
				txtCode.Text = createHelper().GetControllerCodeSnippet(provider);
		}

		public string CodeText
		{
			get { return txtCode.Text; }
		}
	}
}
