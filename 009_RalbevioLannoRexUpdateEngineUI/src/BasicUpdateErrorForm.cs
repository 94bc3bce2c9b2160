/*
 * Shows an update error dialog with a main instruction and the caller's detail text. When
 * errorDisplayLevel is All, it also shows a collapsible box with the exception's message chain
 * from ErrorUtility.GetMessageText. The form grows to fit the wrapped detail label.
 * DetailsControl's ExpandedChanged event calls showHideErrorDetails, which adds or removes the
 * details panel's height. Cancel is the only button and closes with DialogResult.Cancel.
 */
namespace Ralbevio.LannoRex.Update.Engine.UI
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	internal class BasicUpdateErrorForm : Form
	{
		#region Code to setup the form.

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblErrorDetailsBorder2;
		private System.Windows.Forms.Label lblLeftSpacer;
		private System.Windows.Forms.TextBox txtErrorDetails;
		private System.Windows.Forms.Panel pnlControls;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lblBorder;
		private System.Windows.Forms.Label lblErrorDetailsBorder;
		private System.Windows.Forms.Panel pnlErrorDetails;
		private System.Windows.Forms.Label lblTopSpacer;
		private System.Windows.Forms.Label lblBottomSpacer;
		private System.Windows.Forms.Label lblDetail;
		private DetailsControl detailsControl;
		private Panel pnlTop;
		private Panel pnlTopContent;
		private Label lblMiddleSpacer;
		private Label lblMainInstruction;

		public BasicUpdateErrorForm( string detailText, Exception exception, ErrorDisplayLevel errorDisplayLevel, bool hasParent )
		{
			this.InitializeComponent();

			this.CancelButton = this.btnCancel;

			// Center relative to the main form, or screen if we don't have a parent window.
			if ( hasParent )
			{
				this.StartPosition = FormStartPosition.CenterParent;
				// Determines whether an item appears for your form in the Windows taskbar. By default, this property is true, 
				//    and the form appears in the Windows taskbar.
				//    Use this property when you exclude a dialog box or message box from appearing in the Windows taskbar.
				this.ShowInTaskbar = false;
			}
			else
			{
				this.StartPosition = FormStartPosition.CenterScreen;
				this.ShowInTaskbar = true;
			}

			// pnlTop's height is recorded before the text is set, so the change can be added to
			// the form. If the panel goes from 80 to 110 pixels, the form grows by 30. If it does
			// not change, the form stays the same size.
			int oldTopHeight = pnlTop.Height;

			// Format the detail text appropriately 
			this.lblDetail.Text = detailText;

			// Resize the form to account for possibly being longer due to the change in label height
			this.Height += ( pnlTop.Height - oldTopHeight );

			// If we should be showing the error, display it.
			if ( errorDisplayLevel == ErrorDisplayLevel.All )
			{
				// The exception text is loaded and the toggle made visible only at
				// ErrorDisplayLevel.All. At other levels both stay as set in InitializeComponent
				// and the resources.
				this.txtErrorDetails.Text = ErrorUtility.GetMessageText( exception );
				this.detailsControl.Visible = true;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		void detailsControl_ExpandedChanged( object sender, EventArgs e )
		{
			this.showHideErrorDetails();
		}

		/// <summary>
		/// base.ScaleControl scales every child for the form's font or DPI. The text box is then
		/// put back at fixed pixel bounds (9, 6, 318 by 50), so it stays put inside the details
		/// panel.
		/// </summary>
		protected override void ScaleControl( SizeF factor, BoundsSpecified specified )
		{
			base.ScaleControl( factor, specified );

			// re-apply location and width so that it does not move.
			this.txtErrorDetails.Left = 9;
			this.txtErrorDetails.Width = 318;
			
			// re-apply top and height
			this.txtErrorDetails.Top = 6;
			this.txtErrorDetails.Height = 50;
		}

		/// <summary>
		/// Expanded's setter raises ExpandedChanged only when the value really changes, so each
		/// grow is paired with one shrink. The form returns to its collapsed height as long as
		/// pnlErrorDetails.Height stays the same between toggles.
		/// </summary>
		void showHideErrorDetails()
		{
			// Toggle visibility of the error details
			if (this.detailsControl.Expanded)
			{
				this.Height += this.pnlErrorDetails.Height;
				this.pnlErrorDetails.Visible = true;
			}
			else
			{
				this.pnlErrorDetails.Visible = false;
				this.Height -= pnlErrorDetails.Height;
			}
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BasicUpdateErrorForm));
			this.lblErrorDetailsBorder2 = new System.Windows.Forms.Label();
			this.lblLeftSpacer = new System.Windows.Forms.Label();
			this.txtErrorDetails = new System.Windows.Forms.TextBox();
			this.pnlControls = new System.Windows.Forms.Panel();
			this.btnCancel = new System.Windows.Forms.Button();
			this.detailsControl = new Ralbevio.LannoRex.Update.Engine.UI.DetailsControl();
			this.lblBorder = new System.Windows.Forms.Label();
			this.lblErrorDetailsBorder = new System.Windows.Forms.Label();
			this.pnlErrorDetails = new System.Windows.Forms.Panel();
			this.lblTopSpacer = new System.Windows.Forms.Label();
			this.lblBottomSpacer = new System.Windows.Forms.Label();
			this.lblDetail = new System.Windows.Forms.Label();
			this.pnlTop = new System.Windows.Forms.Panel();
			this.pnlTopContent = new System.Windows.Forms.Panel();
			this.lblMiddleSpacer = new System.Windows.Forms.Label();
			this.lblMainInstruction = new System.Windows.Forms.Label();
			this.pnlControls.SuspendLayout();
			this.pnlErrorDetails.SuspendLayout();
			this.pnlTop.SuspendLayout();
			this.pnlTopContent.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblErrorDetailsBorder2
			// 
			this.lblErrorDetailsBorder2.BackColor = System.Drawing.SystemColors.ControlLightLight;
			resources.ApplyResources(this.lblErrorDetailsBorder2, "lblErrorDetailsBorder2");
			this.lblErrorDetailsBorder2.Name = "lblErrorDetailsBorder2";
			// 
			// lblLeftSpacer
			// 
			resources.ApplyResources(this.lblLeftSpacer, "lblLeftSpacer");
			this.lblLeftSpacer.Name = "lblLeftSpacer";
			// 
			// txtErrorDetails
			// 
			this.txtErrorDetails.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.txtErrorDetails, "txtErrorDetails");
			this.txtErrorDetails.Name = "txtErrorDetails";
			this.txtErrorDetails.ReadOnly = true;
			// 
			// pnlControls
			// 
			this.pnlControls.Controls.Add(this.btnCancel);
			this.pnlControls.Controls.Add(this.detailsControl);
			resources.ApplyResources(this.pnlControls, "pnlControls");
			this.pnlControls.Name = "pnlControls";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// detailsControl
			// 
			resources.ApplyResources(this.detailsControl, "detailsControl");
			this.detailsControl.Name = "detailsControl";
			this.detailsControl.ExpandedChanged += new System.EventHandler(this.detailsControl_ExpandedChanged);
			// 
			// lblBorder
			// 
			this.lblBorder.BackColor = System.Drawing.SystemColors.ControlLight;
			resources.ApplyResources(this.lblBorder, "lblBorder");
			this.lblBorder.Name = "lblBorder";
			// 
			// lblErrorDetailsBorder
			// 
			this.lblErrorDetailsBorder.BackColor = System.Drawing.SystemColors.ControlLight;
			resources.ApplyResources(this.lblErrorDetailsBorder, "lblErrorDetailsBorder");
			this.lblErrorDetailsBorder.Name = "lblErrorDetailsBorder";
			// 
			// pnlErrorDetails
			// 
			this.pnlErrorDetails.Controls.Add(this.lblErrorDetailsBorder2);
			this.pnlErrorDetails.Controls.Add(this.txtErrorDetails);
			this.pnlErrorDetails.Controls.Add(this.lblErrorDetailsBorder);
			resources.ApplyResources(this.pnlErrorDetails, "pnlErrorDetails");
			this.pnlErrorDetails.Name = "pnlErrorDetails";
			// 
			// lblTopSpacer
			// 
			resources.ApplyResources(this.lblTopSpacer, "lblTopSpacer");
			this.lblTopSpacer.Name = "lblTopSpacer";
			// 
			// lblBottomSpacer
			// 
			resources.ApplyResources(this.lblBottomSpacer, "lblBottomSpacer");
			this.lblBottomSpacer.Name = "lblBottomSpacer";
			// 
			// lblDetail
			// 
			resources.ApplyResources(this.lblDetail, "lblDetail");
			this.lblDetail.MaximumSize = new System.Drawing.Size( 317, 0 );
			this.lblDetail.Name = "lblDetail";
			// 
			// pnlTop
			// 
			resources.ApplyResources(this.pnlTop, "pnlTop");
			this.pnlTop.BackColor = System.Drawing.SystemColors.Window;
			this.pnlTop.Controls.Add(this.pnlTopContent);
			this.pnlTop.Controls.Add(this.lblLeftSpacer);
			this.pnlTop.Name = "pnlTop";
			// 
			// pnlTopContent
			// 
			resources.ApplyResources(this.pnlTopContent, "pnlTopContent");
			this.pnlTopContent.Controls.Add(this.lblBottomSpacer);
			this.pnlTopContent.Controls.Add(this.lblDetail);
			this.pnlTopContent.Controls.Add(this.lblMiddleSpacer);
			this.pnlTopContent.Controls.Add(this.lblMainInstruction);
			this.pnlTopContent.Controls.Add(this.lblTopSpacer);
			this.pnlTopContent.Name = "pnlTopContent";
			// 
			// lblMiddleSpacer
			// 
			resources.ApplyResources(this.lblMiddleSpacer, "lblMiddleSpacer");
			this.lblMiddleSpacer.Name = "lblMiddleSpacer";
			// 
			// lblMainInstruction
			// 
			resources.ApplyResources(this.lblMainInstruction, "lblMainInstruction");
			this.lblMainInstruction.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.lblMainInstruction.Name = "lblMainInstruction";
			// 
			// BasicUpdateErrorForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pnlControls);
			this.Controls.Add(this.lblBorder);
			this.Controls.Add(this.pnlTop);
			this.Controls.Add(this.pnlErrorDetails);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BasicUpdateErrorForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.pnlControls.ResumeLayout(false);
			this.pnlErrorDetails.ResumeLayout(false);
			this.pnlErrorDetails.PerformLayout();
			this.pnlTop.ResumeLayout(false);
			this.pnlTop.PerformLayout();
			this.pnlTopContent.ResumeLayout(false);
			this.pnlTopContent.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
