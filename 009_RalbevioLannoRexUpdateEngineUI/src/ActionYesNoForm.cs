/*
 * Shows a yes/no prompt. The constructor builds the controls, puts the caller's message in the
 * main label and makes Yes the Enter-key default. The Yes and No buttons set DialogResult, and
 * OnClosing holds the form open until one of them has answered.
 */
namespace Ralbevio.LannoRex.Update.Engine.UI
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// A simple form that can be used to ask a yes/no question.
	/// </summary>
	internal class ActionYesNoForm : System.Windows.Forms.Form
	{ 
		#region Code to setup the form.

		private System.ComponentModel.IContainer components;
		private Panel pnlProgress;
		private Label lblMainInstruction;
		private Label lblBorder;
		private Button btnYes;
		private Button btnNo;
		public ActionYesNoForm( string message )
		{
			this.InitializeComponent();

			this.AcceptButton = this.btnYes;
			// The label has UseMnemonic off, so an ampersand in message shows as typed instead of
			// underlining the next letter.
			this.lblMainInstruction.Text = message;
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		// This helps ensure that someone doesn't just click the 'X' on the form to close it
		// when we may be in the middle of performing an action on form close.
		protected override void OnClosing( CancelEventArgs e )
		{
			base.OnClosing( e );

			// Any close with DialogResult still None, such as a plain Close() call, is cancelled,
			// so the caller always gets Yes or No back.
			if (this.DialogResult != DialogResult.Yes && this.DialogResult != DialogResult.No)
			{
				e.Cancel = true;
			}
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActionYesNoForm));
			this.btnNo = new System.Windows.Forms.Button();
			this.lblMainInstruction = new System.Windows.Forms.Label();
			this.pnlProgress = new System.Windows.Forms.Panel();
			this.lblBorder = new System.Windows.Forms.Label();
			this.btnYes = new System.Windows.Forms.Button();
			this.pnlProgress.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnNo
			// 
			resources.ApplyResources( this.btnNo, "btnNo" );
			this.btnNo.DialogResult = System.Windows.Forms.DialogResult.No;
			this.btnNo.Name = "btnNo";
			this.btnNo.UseVisualStyleBackColor = true;
			// 
			// lblMainInstruction
			// 
			resources.ApplyResources( this.lblMainInstruction, "lblMainInstruction" );
			this.lblMainInstruction.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.lblMainInstruction.Name = "lblMainInstruction";
			this.lblMainInstruction.UseMnemonic = false;
			// 
			// pnlProgress
			// 
			resources.ApplyResources( this.pnlProgress, "pnlProgress" );
			this.pnlProgress.BackColor = System.Drawing.SystemColors.Window;
			this.pnlProgress.Controls.Add( this.lblMainInstruction );
			this.pnlProgress.Name = "pnlProgress";
			// 
			// lblBorder
			// 
			this.lblBorder.BackColor = System.Drawing.SystemColors.ControlLight;
			resources.ApplyResources( this.lblBorder, "lblBorder" );
			this.lblBorder.Name = "lblBorder";
			// 
			// btnYes
			// 
			resources.ApplyResources( this.btnYes, "btnYes" );
			this.btnYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btnYes.Name = "btnYes";
			this.btnYes.UseVisualStyleBackColor = true;
			// 
			// ActionYesNoForm
			// 
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ControlBox = false;
			this.Controls.Add( this.btnYes );
			this.Controls.Add( this.lblBorder );
			this.Controls.Add( this.pnlProgress );
			this.Controls.Add( this.btnNo );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ActionYesNoForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.pnlProgress.ResumeLayout( false );
			this.ResumeLayout( false );

		}
		#endregion
	}
}
