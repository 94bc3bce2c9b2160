/*
 * A modal Windows Forms dialog collects the settings for a new update setup: a public update
 * location, a publish location, optional credentials for the public location, an application name,
 * a versioning choice and an elevation mode. Text-changed handlers keep the publish location
 * following the public one while one is a prefix of the other. They enable the verify button only
 * when both parse as absolute URIs, and the setup button only when both are non-empty. The caller
 * reads the choices through read-only properties after the dialog closes with OK or Cancel. The
 * setup button shows the Windows shield when app registration is in effect on Windows 6.0 or
 * later.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Net;

namespace Ralbevio.LannoRex.Update.Controller.Design
{
   internal class NewSetupDialog : Form
    {

        /// <summary>
        /// The tooltips are set after InitializeComponent because the picture boxes they attach to
        /// are created there.
        /// </summary>
        public NewSetupDialog()
        {
            InitializeComponent();
            this.Icon = Properties.Resources.ControllerIcon;
            toolTip1.SetToolTip(pictureBox1, Properties.Resources.ToolTip_UpdateLocation);
            toolTip1.SetToolTip(pictureBox2, Properties.Resources.ToolTip_Versioning);
            toolTip1.SetToolTip(pictureBox3, Properties.Resources.ToolTip_Elevation);

        }
    
        private void txtPublicUpdateLocation_TextChanged(object sender, EventArgs e)
        {

            if (string.IsNullOrEmpty(this.txtPublishUpdateLocation.Text) 
                    || this.txtPublicUpdateLocation.Text.StartsWith(this.txtPublishUpdateLocation.Text)
                    || this.txtPublishUpdateLocation.Text.StartsWith(this.txtPublicUpdateLocation.Text))
            {

                this.txtPublishUpdateLocation.Text = this.txtPublicUpdateLocation.Text;
            }

            this.btnVerifyPublishLocation.Enabled = verifyUpdateLocationPaths();

                    
            checkValidity();
        }

        /// <summary>
        /// Checks only that both boxes are non-empty, not that they are valid URIs, so Setup can be
        /// enabled while the verify button stays disabled.
        /// </summary>
        private void checkValidity()
        {
            this.btnSetup.Enabled = (!string.IsNullOrEmpty(txtPublicUpdateLocation.Text) &&
                                        !string.IsNullOrEmpty(txtPublishUpdateLocation.Text));
                                       
        }

        private void chkCredentialsRequired_CheckedChanged(object sender, EventArgs e)
        {
            // Disabling these boxes keeps their text; the credential getters below return it only
            // when the box is checked.
            this.txtPublicUpdateLocationDomain.Enabled =
            this.txtPublicUpdateLocationPassword.Enabled =
            this.txtPublicUpdateLocationUsername.Enabled = this.chkCredentialsRequired.Checked;
        }

        /// <summary>
        /// The verify dialog gets this dialog's ApplicationId. Credentials are passed only when the
        /// checkbox is ticked, otherwise PublicLocationCredentials is never assigned. The dialog is
        /// shown modally with this form as owner and disposed when the using block ends.
        /// </summary>
        private void btnVerifyPublishLocation_Click(object sender, EventArgs e)
        {

            using (CreateVerifyPublishLocation c = new CreateVerifyPublishLocation(this.mAppId))
            {
                c.PublicLocation = this.txtPublicUpdateLocation.Text;
                if (this.chkCredentialsRequired.Checked)
                {
                    c.PublicLocationCredentials = new NetworkCredential(this.txtPublicUpdateLocationUsername.Text, this.txtPublicUpdateLocationPassword.Text, this.txtPublicUpdateLocationDomain.Text);
                }

                c.PublishLocation = this.txtPublishUpdateLocation.Text;
                c.ShowDialog(this);
            }


        }

        private void txtPublishUpdateLocation_TextChanged(object sender, EventArgs e)
        {
            this.btnVerifyPublishLocation.Enabled = verifyUpdateLocationPaths();
            checkValidity();
        }

        /// <summary>
        /// Both texts must parse as absolute URIs; the parsed Uri objects are discarded, and the
        /// second parse is skipped when the first fails.
        /// </summary>
        private bool verifyUpdateLocationPaths()
        {
            Uri publicPath =null, publishPath =null;
            return Uri.TryCreate(this.txtPublicUpdateLocation.Text,UriKind.Absolute, out publicPath) && Uri.TryCreate(this.txtPublishUpdateLocation.Text,UriKind.Absolute , out publishPath);
        }

        #region Public Properties
        public string UpdateLocation
        {
            get
            {
                return this.txtPublicUpdateLocation.Text;
            }
        }

        public string PublishLocation
        {
            get
            {
                return this.txtPublishUpdateLocation.Text;
            }
        }

        /// <summary>
        /// This getter and the next two return string.Empty while the credentials checkbox is
        /// unticked, whatever text the boxes hold.
        /// </summary>
        public string UpdateLocationUsername
        {
            get
            {
                return this.chkCredentialsRequired.Checked ? this.txtPublicUpdateLocationUsername.Text : string.Empty;
            }
        }

        public string UpdateLocationPassword
        {
            get
            {
                return this.chkCredentialsRequired.Checked ? this.txtPublicUpdateLocationPassword.Text : string.Empty;
            }
        }

        public string UpdateLocationDomain
        {
            get
            {
                return this.chkCredentialsRequired.Checked ? this.txtPublicUpdateLocationDomain.Text : string.Empty;
            }
        }

        public string ApplicationName
        {
            get
            {
                return this.txtApplicationName.Text;
            }
        }

       

        /// <summary>
        /// False means the other radio button in the versioning group, rdoManualVersioning, is
        /// selected.
        /// </summary>
        public bool UseHostAssemblyVersion
        {
            get
            {
                return this.rdoUseHostAssemblyVersion.Checked;
            }

        }

        /// <summary>
        /// chkRegisterApp starts checked, but it is enabled only while rdoService is selected, so
        /// this is false for the other two elevation modes.
        /// </summary>
        public bool RegisterApplication
        {
            get
            {
                return this.chkRegisterApp.Enabled && this.chkRegisterApp.Checked;
            }
        }


        /// <summary>
        /// Service is tested first, then UAC; anything else, including the default rdoNoElevation,
        /// maps to ClientOnly.
        /// </summary>
        public LannoRexElevationType ElevationType
        {
            get
            {
                if (rdoService.Checked)
                {
                    return LannoRexElevationType.ServiceHostApp;
                }

                if (rdoUAC.Checked)
                {
                    return LannoRexElevationType.UACExpected;
                }

                return LannoRexElevationType.ClientOnly;

            }
        }


        /// <summary>
        /// Generated once per dialog instance, so the verify dialog and the caller see the same id.
        /// </summary>
        Guid mAppId = Guid.NewGuid();
        public Guid ApplicationId
        {
            get
            {
                return this.mAppId;
            }
        }

        #endregion

        /// <summary>
        /// CheckedChanged fires on both selecting and deselecting the service option, so leaving it
        /// disables registration and clears the shield.
        /// </summary>
        private void rdoService_CheckedChanged(object sender, EventArgs e)
        {
            chkRegisterApp.Enabled = this.rdoService.Checked;
            setShield();
        }

        private void chkRegisterApp_CheckedChanged(object sender, EventArgs e)
        {
            setShield();
        }

        /// <summary>
        /// The test matches RegisterApplication plus the OS check, so the shield appears exactly
        /// when setup will register the app on a system that can show it.
        /// </summary>
        private void setShield()
        {
            if (this.chkRegisterApp.Enabled && this.chkRegisterApp.Checked && osIsAtLeastVista())
            {
                enableElevationIcon_BCM_SETSHIELD(this.btnSetup, 1);
            }
            else
            {
                enableElevationIcon_BCM_SETSHIELD(this.btnSetup, 0);

            }
        }

        private static void enableElevationIcon_BCM_SETSHIELD(Button btnUpdate, int showShield)
        {
            // The shield is a Windows button message; other systems (Mono) draw no shield.
            if (btnUpdate == null || Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }
            // A button shows the shield only when it uses the system flat style.
            btnUpdate.FlatStyle = FlatStyle.System;
            // lParam 1 shows the shield and 0 hides it; wParam is unused and passed as 0.
            NativeMethods.SendMessage(new HandleRef(btnUpdate, btnUpdate.Handle), (uint)NativeMethods.WindowsMessages.BCM_SETSHIELD, new IntPtr(0), new IntPtr(showShield));
        }

        /// <summary>
        /// Non-NT platforms return false before any native call. Otherwise VerifyVersionInfo
        /// compares the running version against 6.0 with greater-or-equal on major and minor, so
        /// 6.0 and 6.1 both pass.
        /// </summary>
        private static bool osIsAtLeastVista()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return false;
            NativeMethods.OSVERSIONINFOEX osvi = new NativeMethods.OSVERSIONINFOEX();

            // Initialize the OSVERSIONINFOEX structure.
            osvi.dwOSVersionInfoSize = Marshal.SizeOf(osvi);
            osvi.dwMajorVersion = 6;
            osvi.dwMinorVersion = 0;


            // Initialize the condition mask.
            ulong dwlConditionMask = 0;
            dwlConditionMask = NativeMethods.VerSetConditionMask(dwlConditionMask,
                NativeMethods.VersionInfoTypeMask.VER_MAJORVERSION, NativeMethods.VersionInfoConditionMask.VER_GREATER_EQUAL);
            dwlConditionMask = NativeMethods.VerSetConditionMask(dwlConditionMask,
                NativeMethods.VersionInfoTypeMask.VER_MINORVERSION, NativeMethods.VersionInfoConditionMask.VER_GREATER_EQUAL);

            // Perform the test.
            return NativeMethods.VerifyVersionInfo(
                ref osvi,
                NativeMethods.VersionInfoTypeMask.VER_MAJORVERSION | NativeMethods.VersionInfoTypeMask.VER_MINORVERSION,
                dwlConditionMask);


        }

        /// <summary>
        /// Disposing components also disposes both tooltips, which were created with that
        /// container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The controls take their text, layout and images from the form's resources. Defaults set
        /// here are no elevation, host assembly versioning and a checked register box. Event
        /// handlers are attached here, so the dialog's reactions exist only after this runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewSetupDialog));
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.txtApplicationName = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnVerifyPublishLocation = new System.Windows.Forms.Button();
            this.txtPublicUpdateLocationDomain = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.txtPublicUpdateLocationPassword = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txtPublicUpdateLocationUsername = new System.Windows.Forms.TextBox();
            this.txt = new System.Windows.Forms.Label();
            this.chkCredentialsRequired = new System.Windows.Forms.CheckBox();
            this.grpElevation = new System.Windows.Forms.GroupBox();
            this.chkRegisterApp = new System.Windows.Forms.CheckBox();
            this.rdoUAC = new System.Windows.Forms.RadioButton();
            this.rdoNoElevation = new System.Windows.Forms.RadioButton();
            this.rdoService = new System.Windows.Forms.RadioButton();
            this.grpVersioning = new System.Windows.Forms.GroupBox();
            this.rdoManualVersioning = new System.Windows.Forms.RadioButton();
            this.rdoUseHostAssemblyVersion = new System.Windows.Forms.RadioButton();
            this.label5 = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtPublishUpdateLocation = new System.Windows.Forms.TextBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label4 = new System.Windows.Forms.Label();
            this.btnSetup = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txtPublicUpdateLocation = new System.Windows.Forms.TextBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip2 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.grpElevation.SuspendLayout();
            this.grpVersioning.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox3
            // 
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            // 
            // txtApplicationName
            // 
            resources.ApplyResources(this.txtApplicationName, "txtApplicationName");
            this.txtApplicationName.Name = "txtApplicationName";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnVerifyPublishLocation
            // 
            resources.ApplyResources(this.btnVerifyPublishLocation, "btnVerifyPublishLocation");
            this.btnVerifyPublishLocation.Name = "btnVerifyPublishLocation";
            this.toolTip2.SetToolTip(this.btnVerifyPublishLocation, resources.GetString("btnVerifyPublishLocation.ToolTip"));
            this.btnVerifyPublishLocation.UseVisualStyleBackColor = true;
            this.btnVerifyPublishLocation.Click += new System.EventHandler(this.btnVerifyPublishLocation_Click);
            // 
            // txtPublicUpdateLocationDomain
            // 
            resources.ApplyResources(this.txtPublicUpdateLocationDomain, "txtPublicUpdateLocationDomain");
            this.txtPublicUpdateLocationDomain.Name = "txtPublicUpdateLocationDomain";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // txtPublicUpdateLocationPassword
            // 
            resources.ApplyResources(this.txtPublicUpdateLocationPassword, "txtPublicUpdateLocationPassword");
            this.txtPublicUpdateLocationPassword.Name = "txtPublicUpdateLocationPassword";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // txtPublicUpdateLocationUsername
            // 
            resources.ApplyResources(this.txtPublicUpdateLocationUsername, "txtPublicUpdateLocationUsername");
            this.txtPublicUpdateLocationUsername.Name = "txtPublicUpdateLocationUsername";
            // 
            // txt
            // 
            resources.ApplyResources(this.txt, "txt");
            this.txt.Name = "txt";
            // 
            // chkCredentialsRequired
            // 
            resources.ApplyResources(this.chkCredentialsRequired, "chkCredentialsRequired");
            this.chkCredentialsRequired.Name = "chkCredentialsRequired";
            this.chkCredentialsRequired.UseVisualStyleBackColor = true;
            this.chkCredentialsRequired.CheckedChanged += new System.EventHandler(this.chkCredentialsRequired_CheckedChanged);
            // 
            // grpElevation
            // 
            this.grpElevation.Controls.Add(this.chkRegisterApp);
            this.grpElevation.Controls.Add(this.rdoUAC);
            this.grpElevation.Controls.Add(this.rdoNoElevation);
            this.grpElevation.Controls.Add(this.rdoService);
            resources.ApplyResources(this.grpElevation, "grpElevation");
            this.grpElevation.Name = "grpElevation";
            this.grpElevation.TabStop = false;
            // 
            // chkRegisterApp
            // 
            resources.ApplyResources(this.chkRegisterApp, "chkRegisterApp");
            this.chkRegisterApp.Checked = true;
            this.chkRegisterApp.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkRegisterApp.Name = "chkRegisterApp";
            this.toolTip2.SetToolTip(this.chkRegisterApp, resources.GetString("chkRegisterApp.ToolTip"));
            this.chkRegisterApp.UseVisualStyleBackColor = true;
            this.chkRegisterApp.CheckedChanged += new System.EventHandler(this.chkRegisterApp_CheckedChanged);
            // 
            // rdoUAC
            // 
            resources.ApplyResources(this.rdoUAC, "rdoUAC");
            this.rdoUAC.Name = "rdoUAC";
            this.rdoUAC.UseVisualStyleBackColor = true;
            // 
            // rdoNoElevation
            // 
            resources.ApplyResources(this.rdoNoElevation, "rdoNoElevation");
            this.rdoNoElevation.Checked = true;
            this.rdoNoElevation.Name = "rdoNoElevation";
            this.rdoNoElevation.TabStop = true;
            this.rdoNoElevation.UseVisualStyleBackColor = true;
            // 
            // rdoService
            // 
            resources.ApplyResources(this.rdoService, "rdoService");
            this.rdoService.Name = "rdoService";
            this.rdoService.UseVisualStyleBackColor = true;
            this.rdoService.CheckedChanged += new System.EventHandler(this.rdoService_CheckedChanged);
            // 
            // grpVersioning
            // 
            this.grpVersioning.Controls.Add(this.rdoManualVersioning);
            this.grpVersioning.Controls.Add(this.rdoUseHostAssemblyVersion);
            resources.ApplyResources(this.grpVersioning, "grpVersioning");
            this.grpVersioning.Name = "grpVersioning";
            this.grpVersioning.TabStop = false;
            // 
            // rdoManualVersioning
            // 
            resources.ApplyResources(this.rdoManualVersioning, "rdoManualVersioning");
            this.rdoManualVersioning.Name = "rdoManualVersioning";
            this.rdoManualVersioning.UseVisualStyleBackColor = true;
            // 
            // rdoUseHostAssemblyVersion
            // 
            resources.ApplyResources(this.rdoUseHostAssemblyVersion, "rdoUseHostAssemblyVersion");
            this.rdoUseHostAssemblyVersion.Checked = true;
            this.rdoUseHostAssemblyVersion.Name = "rdoUseHostAssemblyVersion";
            this.rdoUseHostAssemblyVersion.TabStop = true;
            this.rdoUseHostAssemblyVersion.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // txtPublishUpdateLocation
            // 
            resources.ApplyResources(this.txtPublishUpdateLocation, "txtPublishUpdateLocation");
            this.txtPublishUpdateLocation.Name = "txtPublishUpdateLocation";
            this.txtPublishUpdateLocation.TextChanged += new System.EventHandler(this.txtPublishUpdateLocation_TextChanged);
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // btnSetup
            // 
            this.btnSetup.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.btnSetup, "btnSetup");
            this.btnSetup.Name = "btnSetup";
            this.toolTip2.SetToolTip(this.btnSetup, resources.GetString("btnSetup.ToolTip"));
            this.btnSetup.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // txtPublicUpdateLocation
            // 
            resources.ApplyResources(this.txtPublicUpdateLocation, "txtPublicUpdateLocation");
            this.txtPublicUpdateLocation.Name = "txtPublicUpdateLocation";
            this.txtPublicUpdateLocation.TextChanged += new System.EventHandler(this.txtPublicUpdateLocation_TextChanged);
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 30000;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.IsBalloon = true;
            this.toolTip1.ReshowDelay = 100;
            this.toolTip1.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.toolTip1.ToolTipTitle = "LannoRex Update";
            // 
            // NewSetupDialog
            // 
            this.AcceptButton = this.btnSetup;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.pictureBox3);
            this.Controls.Add(this.txtApplicationName);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnVerifyPublishLocation);
            this.Controls.Add(this.txtPublicUpdateLocationDomain);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.txtPublicUpdateLocationPassword);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.txtPublicUpdateLocationUsername);
            this.Controls.Add(this.txt);
            this.Controls.Add(this.chkCredentialsRequired);
            this.Controls.Add(this.grpElevation);
            this.Controls.Add(this.grpVersioning);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtPublishUpdateLocation);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.btnSetup);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtPublicUpdateLocation);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "NewSetupDialog";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.grpElevation.ResumeLayout(false);
            this.grpElevation.PerformLayout();
            this.grpVersioning.ResumeLayout(false);
            this.grpVersioning.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// The container owning toolTip1 and toolTip2; it is released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.TextBox txtApplicationName;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnVerifyPublishLocation;
        private System.Windows.Forms.TextBox txtPublicUpdateLocationDomain;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txtPublicUpdateLocationPassword;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txtPublicUpdateLocationUsername;
        private System.Windows.Forms.Label txt;
        private System.Windows.Forms.CheckBox chkCredentialsRequired;
        private System.Windows.Forms.GroupBox grpElevation;
        private System.Windows.Forms.RadioButton rdoUAC;
        private System.Windows.Forms.RadioButton rdoNoElevation;
        private System.Windows.Forms.RadioButton rdoService;
        private System.Windows.Forms.GroupBox grpVersioning;
        private System.Windows.Forms.RadioButton rdoManualVersioning;
        private System.Windows.Forms.RadioButton rdoUseHostAssemblyVersion;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtPublishUpdateLocation;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnSetup;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtPublicUpdateLocation;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ToolTip toolTip2;
        private System.Windows.Forms.CheckBox chkRegisterApp;
    }
}
