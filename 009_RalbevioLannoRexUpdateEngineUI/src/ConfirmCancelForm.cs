/*
 * Asks the user to confirm a cancel. Yes closes with DialogResult.OK and No with
 * DialogResult.Cancel. Texts and layout come from resources, and there is no control box.
 */
namespace Ralbevio.LannoRex.Update.Engine.UI
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	internal class ConfirmCancelForm : Form
	{
		#region Code to setup the form.

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnNo;
		private System.Windows.Forms.Label lblMainInstruction;
		private Panel pnlProgress;
		private Label lblBorder;
		private Button btnYes;

		public ConfirmCancelForm()
		{
			this.InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfirmCancelForm));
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
			this.btnNo.AccessibleDescription = null;
			this.btnNo.AccessibleName = null;
			resources.ApplyResources( this.btnNo, "btnNo" );
			this.btnNo.BackgroundImage = null;
			this.btnNo.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnNo.Font = null;
			this.btnNo.Name = "btnNo";
			this.btnNo.UseVisualStyleBackColor = true;
			// 
			// lblMainInstruction
			// 
			this.lblMainInstruction.AccessibleDescription = null;
			this.lblMainInstruction.AccessibleName = null;
			resources.ApplyResources( this.lblMainInstruction, "lblMainInstruction" );
			this.lblMainInstruction.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.lblMainInstruction.Name = "lblMainInstruction";
			// 
			// pnlProgress
			// 
			this.pnlProgress.AccessibleDescription = null;
			this.pnlProgress.AccessibleName = null;
			resources.ApplyResources( this.pnlProgress, "pnlProgress" );
			this.pnlProgress.BackColor = System.Drawing.SystemColors.Window;
			this.pnlProgress.BackgroundImage = null;
			this.pnlProgress.Controls.Add( this.lblMainInstruction );
			this.pnlProgress.Font = null;
			this.pnlProgress.Name = "pnlProgress";
			// 
			// lblBorder
			// 
			this.lblBorder.AccessibleDescription = null;
			this.lblBorder.AccessibleName = null;
			resources.ApplyResources( this.lblBorder, "lblBorder" );
			this.lblBorder.BackColor = System.Drawing.SystemColors.ControlLight;
			this.lblBorder.Font = null;
			this.lblBorder.Name = "lblBorder";
			// 
			// btnYes
			// 
			this.btnYes.AccessibleDescription = null;
			this.btnYes.AccessibleName = null;
			resources.ApplyResources( this.btnYes, "btnYes" );
			this.btnYes.BackgroundImage = null;
			this.btnYes.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnYes.Font = null;
			this.btnYes.Name = "btnYes";
			this.btnYes.UseVisualStyleBackColor = true;
			// 
			// ConfirmCancelForm
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = null;
			this.ControlBox = false;
			this.Controls.Add( this.btnYes );
			this.Controls.Add( this.lblBorder );
			this.Controls.Add( this.pnlProgress );
			this.Controls.Add( this.btnNo );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = null;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConfirmCancelForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.pnlProgress.ResumeLayout( false );
			this.ResumeLayout( false );

		}
		#endregion

	}
}
