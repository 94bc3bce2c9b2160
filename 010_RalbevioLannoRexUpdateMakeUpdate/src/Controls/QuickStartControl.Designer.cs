using System.Windows.Forms;
using System.Drawing;
namespace Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls
{
	partial class QuickStartControl : UserControl
	{
		private System.ComponentModel.IContainer components = null;
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuickStartControl));
			this.lblName = new GradientBoxLabel();
			this.pnlLinks = new System.Windows.Forms.Panel();
			this.lnkExtractVB = new System.Windows.Forms.LinkLabel();
			this.lnkExtractCS = new System.Windows.Forms.LinkLabel();
			this.lblDescription = new System.Windows.Forms.Label();
			this.pnlLinks.SuspendLayout();
			this.SuspendLayout();
			//
			//lblName
			//
			resources.ApplyResources(this.lblName, "lblName");
			this.lblName.Name = "lblName";
			//
			//pnlLinks
			//
			this.pnlLinks.Controls.Add(this.lnkExtractVB);
			this.pnlLinks.Controls.Add(this.lnkExtractCS);
			resources.ApplyResources(this.pnlLinks, "pnlLinks");
			this.pnlLinks.Name = "pnlLinks";
			//
			//lnkExtractVB
			//
			resources.ApplyResources(this.lnkExtractVB, "lnkExtractVB");
			this.lnkExtractVB.Name = "lnkExtractVB";
			this.lnkExtractVB.TabStop = true;
			this.lnkExtractVB.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkExtractVB_LinkClicked);
			//
			//lnkExtractCS
			//
			resources.ApplyResources(this.lnkExtractCS, "lnkExtractCS");
			this.lnkExtractCS.Name = "lnkExtractCS";
			this.lnkExtractCS.TabStop = true;
			this.lnkExtractCS.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkExtractCS_LinkClicked);
			//
			//lblDescription
			//
			resources.ApplyResources(this.lblDescription, "lblDescription");
			this.lblDescription.MaximumSize = new System.Drawing.Size(362, 0);
			this.lblDescription.Name = "lblDescription";
			//
			//QuickStartControl
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pnlLinks);
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.lblName);
			this.MinimumSize = new System.Drawing.Size(140, 0);
			this.Name = "QuickStartControl";
			this.pnlLinks.ResumeLayout(false);
			this.pnlLinks.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		private GradientBoxLabel lblName;
		private Panel pnlLinks;
		private LinkLabel lnkExtractVB;
		private LinkLabel lnkExtractCS;
		private Label lblDescription;
	}
}
