using System;
using System.Windows.Forms;
using System.Drawing;
namespace Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls
{
	partial class RssItemControl : UserControl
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
			this.lblDescription = new System.Windows.Forms.Label();
			this.lblPublicationDate = new System.Windows.Forms.Label();
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblNew = new System.Windows.Forms.Label();
			this.SuspendLayout();
			//
			//lblDescription
			//
			this.lblDescription.AutoSize = true;
			this.lblDescription.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblDescription.Location = new System.Drawing.Point(0, 17);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Padding = new System.Windows.Forms.Padding(0, 4, 0, 0);
			this.lblDescription.Size = new System.Drawing.Size(0, 17);
			this.lblDescription.TabIndex = 1;
			this.lblDescription.Click += new System.EventHandler(this.lblDescription_Click);
			//
			//lblPublicationDate
			//
			this.lblPublicationDate.AutoSize = true;
			this.lblPublicationDate.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblPublicationDate.Font = new System.Drawing.Font("Tahoma", 6.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, Convert.ToByte(0));
			this.lblPublicationDate.Location = new System.Drawing.Point(0, 34);
			this.lblPublicationDate.Name = "lblPublicationDate";
			this.lblPublicationDate.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
			this.lblPublicationDate.Size = new System.Drawing.Size(0, 13);
			this.lblPublicationDate.TabIndex = 2;
			this.lblPublicationDate.Click += new System.EventHandler(this.lblPublicationDate_Click);
			//
			//lblTitle
			//
			this.lblTitle.AutoSize = true;
			this.lblTitle.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblTitle.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(0));
			this.lblTitle.Location = new System.Drawing.Point(0, 4);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(0, 13);
			this.lblTitle.TabIndex = 0;
			this.lblTitle.Click += new System.EventHandler(this.lblTitle_Click);
			//
			//lblNew
			//
			this.lblNew.AutoSize = true;
			this.lblNew.Font = new System.Drawing.Font("Tahoma", 6.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, Convert.ToByte(0));
			this.lblNew.ForeColor = System.Drawing.Color.Red;
			this.lblNew.Location = new System.Drawing.Point(0, 4);
			this.lblNew.Name = "lblNew";
			this.lblNew.Size = new System.Drawing.Size(0, 11);
			this.lblNew.TabIndex = 3;
			this.lblNew.Visible = false;
			//
			//RssItemControl
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.lblNew);
			this.Controls.Add(this.lblPublicationDate);
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.lblTitle);
			this.Cursor = System.Windows.Forms.Cursors.Hand;
			this.Font = new System.Drawing.Font("Tahoma", 8.25f);
			this.Name = "RssItemControl";
			this.Padding = new System.Windows.Forms.Padding(0, 4, 0, 4);
			this.Size = new System.Drawing.Size(223, 51);
			this.Click += new System.EventHandler(this.RssItemPane_Click);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		private Label lblDescription;
		private Label lblPublicationDate;
		private Label lblTitle;
		private Label lblNew;
	}
}
