#pragma warning disable 1591

namespace Ralbevio.LannoRex.Update.MakeUpdate {
    partial class FindServiceByNameActionBuilderEditor {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox picHelp;
        private System.Windows.Forms.TextBox txtDescription;
        private System.Windows.Forms.Label ActionDescription;
        private ExpansionTextBox txtServiceName;
        private System.Windows.Forms.Label label14;
        private ExpansionTextBox txtSPDirectoryResults;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cboFailureAction;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel pnlDefaultValue;
        private ExpansionTextBox txtDefaultValue;
        private System.Windows.Forms.Label label5;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if( disposing && components != null )
                components.Dispose();
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            picHelp = new System.Windows.Forms.PictureBox();
            txtDescription = new System.Windows.Forms.TextBox();
            ActionDescription = new System.Windows.Forms.Label();
            txtServiceName = new ExpansionTextBox();
            label14 = new System.Windows.Forms.Label();
            txtSPDirectoryResults = new ExpansionTextBox();
            label1 = new System.Windows.Forms.Label();
            cboFailureAction = new System.Windows.Forms.ComboBox();
            label4 = new System.Windows.Forms.Label();
            pnlDefaultValue = new System.Windows.Forms.Panel();
            txtDefaultValue = new ExpansionTextBox();
            label5 = new System.Windows.Forms.Label();
            (( System.ComponentModel.ISupportInitialize )( picHelp )).BeginInit();
            pnlDefaultValue.SuspendLayout();
            this.SuspendLayout();

            picHelp.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            picHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            picHelp.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.Help;
            picHelp.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            picHelp.Location = new System.Drawing.Point( 370, 0 );
            picHelp.Name = "picHelp";
            picHelp.Size = new System.Drawing.Size( 16, 16 );
            picHelp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            picHelp.TabIndex = 31;
            picHelp.TabStop = false;
            picHelp.Click += new System.EventHandler( this.picHelp_Click );

            txtDescription.Anchor = (( System.Windows.Forms.AnchorStyles )(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            txtDescription.Location = new System.Drawing.Point( 0, 19 );
            txtDescription.Name = "txtDescription";
            txtDescription.Size = new System.Drawing.Size( 389, 20 );
            txtDescription.TabIndex = 30;

            ActionDescription.AutoSize = true;
            ActionDescription.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            ActionDescription.Location = new System.Drawing.Point( 0, 3 );
            ActionDescription.Name = "ActionDescription";
            ActionDescription.Size = new System.Drawing.Size( 94, 13 );
            ActionDescription.TabIndex = 29;
            ActionDescription.Text = "Action description:";

            txtServiceName.Anchor = (( System.Windows.Forms.AnchorStyles )(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            txtServiceName.Location = new System.Drawing.Point( 0, 61 );
            txtServiceName.Multiline = true;
            txtServiceName.Name = "txtServiceName";
            txtServiceName.Size = new System.Drawing.Size( 389, 21 );
            txtServiceName.TabIndex = 72;

            label14.Anchor = (( System.Windows.Forms.AnchorStyles )(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            label14.AutoSize = true;
            label14.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            label14.Location = new System.Drawing.Point( 0, 45 );
            label14.Name = "label14";
            label14.Size = new System.Drawing.Size( 122, 13 );
            label14.TabIndex = 71;
            label14.Text = "Service name to search:";

            txtSPDirectoryResults.Anchor = (( System.Windows.Forms.AnchorStyles )(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            txtSPDirectoryResults.Location = new System.Drawing.Point( 0, 103 );
            txtSPDirectoryResults.Multiline = true;
            txtSPDirectoryResults.Name = "txtSPDirectoryResults";
            txtSPDirectoryResults.Size = new System.Drawing.Size( 389, 21 );
            txtSPDirectoryResults.TabIndex = 75;

            label1.Anchor = (( System.Windows.Forms.AnchorStyles )(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            label1.AutoSize = true;
            label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            label1.Location = new System.Drawing.Point( 0, 87 );
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size( 217, 13 );
            label1.TabIndex = 74;
            label1.Text = "Shared property to read directory results into:";

            cboFailureAction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cboFailureAction.FormattingEnabled = true;
            cboFailureAction.Location = new System.Drawing.Point( 0, 145 );
            cboFailureAction.Name = "cboFailureAction";
            cboFailureAction.Size = new System.Drawing.Size( 201, 21 );
            cboFailureAction.TabIndex = 86;

            label4.AutoSize = true;
            label4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            label4.Location = new System.Drawing.Point( 0, 129 );
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size( 196, 13 );
            label4.TabIndex = 85;
            label4.Text = "Action to take if the value can\'t be read:";

            pnlDefaultValue.Anchor = (( System.Windows.Forms.AnchorStyles )(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            pnlDefaultValue.Controls.Add( this.txtDefaultValue );
            pnlDefaultValue.Controls.Add( this.label5 );
            pnlDefaultValue.Location = new System.Drawing.Point( 0, 171 );
            pnlDefaultValue.Name = "pnlDefaultValue";
            pnlDefaultValue.Size = new System.Drawing.Size( 389, 37 );
            pnlDefaultValue.TabIndex = 87;

            txtDefaultValue.Anchor = (( System.Windows.Forms.AnchorStyles )(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            txtDefaultValue.Location = new System.Drawing.Point( 0, 14 );
            txtDefaultValue.Name = "txtDefaultValue";
            txtDefaultValue.Size = new System.Drawing.Size( 389, 20 );
            txtDefaultValue.TabIndex = 1;

            label5.AutoSize = true;
            label5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            label5.Location = new System.Drawing.Point( 0, -2 );
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size( 73, 13 );
            label5.TabIndex = 0;
            label5.Text = "Default value:";

            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.cboFailureAction );
            this.Controls.Add( this.label4 );
            this.Controls.Add( this.pnlDefaultValue );
            this.Controls.Add( this.txtSPDirectoryResults );
            this.Controls.Add( this.label1 );
            this.Controls.Add( this.txtServiceName );
            this.Controls.Add( this.label14 );
            this.Controls.Add( this.picHelp );
            this.Controls.Add( this.txtDescription );
            this.Controls.Add( this.ActionDescription );
            this.MinimumSize = new System.Drawing.Size( 389, 223 );
            this.Name = "FindServiceByNameActionBuilderEditor";
            this.Size = new System.Drawing.Size( 389, 223 );
            (( System.ComponentModel.ISupportInitialize )( picHelp )).EndInit();
            pnlDefaultValue.ResumeLayout( false );
            pnlDefaultValue.PerformLayout();
            this.ResumeLayout( false );
            this.PerformLayout();
        }

        #endregion
    }
}
#pragma warning restore 1591
