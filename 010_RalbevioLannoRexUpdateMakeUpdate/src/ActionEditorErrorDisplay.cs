/*
 * Shows an exception's full ToString text (its type, message and stack trace) in a borderless
 * read-only text box, next to an error image and a label laid out from resources.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties;

	class ActionEditorErrorDisplay : UserControl
	{
		private System.ComponentModel.IContainer components;
		private PictureBox pictureBox1;
		private Label label1;
		private TextBox txtError;

		public ActionEditorErrorDisplay(Exception error)
		{
			this.InitializeComponent();

			this.txtError.Text = error.ToString();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActionEditorErrorDisplay));
			this.pictureBox1 = new PictureBox();
			this.label1 = new Label();
			this.txtError = new TextBox();
			((System.ComponentModel.ISupportInitialize)this.pictureBox1).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = Resources.ValidActionNo;
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// txtError
			// 
			resources.ApplyResources(this.txtError, "txtError");
			this.txtError.BackColor = SystemColors.Control;
			this.txtError.BorderStyle = BorderStyle.None;
			this.txtError.Name = "txtError";
			this.txtError.ReadOnly = true;
			// 
			// ActionEditorErrorDisplay
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.txtError);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pictureBox1);
			this.MinimumSize = new Size(286, 59);
			this.Name = "ActionEditorErrorDisplay";
			((System.ComponentModel.ISupportInitialize)this.pictureBox1).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
