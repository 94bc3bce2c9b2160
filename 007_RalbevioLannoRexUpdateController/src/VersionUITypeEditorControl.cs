/*
 * Edits a System.Version as four separate numbers held in integer fields, where -1 marks an absent
 * build or revision, just as Version reports it. Each box's TextChanged handler either spreads a
 * whole dotted version typed into it across all four fields, or parses its own text into its
 * field. Leave handlers rewrite the boxes from the fields, and the Version property builds the
 * result from those same fields. Setting a box's Text fires its TextChanged handler again.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Globalization;
namespace Ralbevio.LannoRex.Update.Controller.Design{
  /// <summary>
  /// User interface to edit a .net framework version, used by Controller.
  /// </summary>
  internal class VersionUITypeEditorControl : UserControl {
    private int mMajor = 0;
    private int mMinor = 0;
    private int mRevision = 0;
    private int mBuild = 0;

    private IContainer components;
    private TextBox txtMajor;
    private Label label1;
    private Label label2;
    private Label label3;
    private Label label4;
    private TextBox txtMinor;
    private TextBox txtBuild;
    private TextBox txtRevision;

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    public VersionUITypeEditorControl(Version value,
                                        Boolean useHostAssemblyVersion) 
      {
        // Handlers are wired here, so displayValues below already runs through the TextChanged
        // handlers.
        InitializeComponent();
        if(useHostAssemblyVersion) {
          txtMajor.Enabled = txtMinor.Enabled = txtBuild.Enabled = txtRevision.Enabled = false;
        }
        mMajor = value.Major;
        mMinor = value.Minor;
        mRevision = value.Revision;
        mBuild = value.Build;
        displayValues();
      }

    /// <summary>
    /// Uses only leading non-negative parts, e.g. build 5 and revision -1 gives 1.2.5.
    /// </summary>
    public Version Version {
      get {
        if (mBuild >= 0) {
          if (mRevision >= 0) {
            return new Version(mMajor,mMinor,mBuild,mRevision);
          }
          return new Version(mMajor,mMinor,mBuild);
        }
        return new Version(mMajor,mMinor);
      }
    }

    private void txtMajor_TextChanged(object sender, EventArgs e)
      {
        // try to find x.y.z.q
        if(processEntireVersion(txtMajor.Text)) {
          return;
        }
        mMajor = textToInt(txtMajor.Text);
      }

    private void txtMinor_TextChanged(object sender, EventArgs e)
      {
        // try to find x.y.z.q
        if(processEntireVersion(txtMinor.Text)) {
          return;
        }
        mMinor = textToInt(txtMinor.Text);
      }

    private void txtBuild_TextChanged(object sender, EventArgs e) {
        // try to find x.y.z.q
        if(processEntireVersion(txtBuild.Text)) {
          return;
        }
        if (txtBuild.Text.Trim().Length > 0) {
          mBuild = textToInt(txtBuild.Text);
        }else {
          // A revision cannot exist without a build, so clearing the build also clears the
          // revision.
          mBuild = -1; // forget build & revision
          if (mRevision >= 0) {
            mRevision = -1;
          }
        }
      }

    private void txtRevision_TextChanged(object sender, EventArgs e) {
        // try to find x.y.z.q
        if(processEntireVersion(txtRevision.Text)) {
          return;
        }
        if (txtRevision.Text.Trim().Length > 0) {
          mRevision = textToInt(txtRevision.Text);
          // promote 0 for build if needed
          if (mBuild == -1) {
            mBuild = 0;
          }
        }else {
          mRevision = -1;
        }
      }

    private void txtMajor_Leave(object sender, EventArgs e)
      {
        showMajor();
      }

    private void txtMinor_Leave(object sender, EventArgs e)
      {
        showMinor();
      }

    /// <summary>
    /// Reformats the revision too, since a build change may have cleared it.
    /// </summary>
    private void txtBuild_Leave(object sender, EventArgs e) {
      showBuild();
      showRevision();
    }

    private void txtRevision_Leave(object sender, EventArgs e) {
      showBuild();
      showRevision();
    }

    private void version_KeyDown(object sender, KeyEventArgs e)
      {
      // Period on the main keyboard or keypad moves focus forward instead of typing a dot. Only
      // the major, minor and build boxes use this handler.
      if (e.KeyValue == 190 || e.KeyValue==110) {
          e.SuppressKeyPress = true;
          SelectNextControl((Control)sender, true, true, false, false);
        }
      }

    /// <summary>
    /// Text that is empty, not a number or too large becomes 0, e.g. "abc" gives 0.
    /// </summary>
    private static int textToInt(String text)
      {
        int val;
        if (!Int32.TryParse(text,
                       NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite,
                       CultureInfo.CurrentCulture,
                       out val)) {
          val = 0;
        }
        return val;
      }

    /// <summary>
    /// The pattern is unanchored, so "v1.2x" passes it but then fails Version parsing and returns
    /// false. The caller then reads the text as a single number, which gives 0. On success every
    /// field is overwritten and all boxes are rewritten as single numbers. Those numbers make the
    /// handlers fired by displayValues take the plain path.
    /// </summary>
    private Boolean processEntireVersion(String text) {
        // try to find x.y.z.q
        if(!Regex.IsMatch(text,@"\d+\.\d+(\.\d+)?(\.\d+)?")){
          // not a valid version format
          return false;
        }
        try {
          Version v = new Version(text);
          mMajor = v.Major;
          mMinor = v.Minor;
          mBuild = v.Build;
          mRevision = v.Revision;
          displayValues();
          return true;
        } catch(ArgumentException) { return false; }
          catch(FormatException) { return false; }
          catch(OverflowException) { return false; }
      }

    /// <summary>
    /// Build is shown before revision; blanking the build fires its handler, which also resets the
    /// revision to -1.
    /// </summary>
    private void displayValues() {
      showMajor();
      showMinor();
      showBuild();
      showRevision();
    }

    private void showMajor() {
      txtMajor.Text = mMajor.ToString(CultureInfo.CurrentCulture);
    }

    private void showMinor() {
      txtMinor.Text = mMinor.ToString(CultureInfo.CurrentCulture);
    }

    private void showBuild() {
      if (mBuild != -1) {
        txtBuild.Text = mBuild.ToString(CultureInfo.CurrentCulture);
      }else {
        txtBuild.Text = String.Empty;
      }
    }

    private void showRevision() {
      if (mRevision != -1) {
        txtRevision.Text = mRevision.ToString(CultureInfo.CurrentCulture);
      }else {
        txtRevision.Text = String.Empty;
      }
    }

    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(VersionUITypeEditorControl));
      this.txtMajor = new TextBox();
      this.label1 = new Label();
      this.label2 = new Label();
      this.label3 = new Label();
      this.label4 = new Label();
      this.txtMinor = new TextBox();
      this.txtBuild = new TextBox();
      this.txtRevision = new TextBox();
      this.SuspendLayout();
      // 
      // txtMajor
      // 
      resources.ApplyResources(this.txtMajor, "txtMajor");
      this.txtMajor.Name = "txtMajor";
      this.txtMajor.Leave += new EventHandler(this.txtMajor_Leave);
      this.txtMajor.TextChanged += new EventHandler(this.txtMajor_TextChanged);
      this.txtMajor.KeyDown += new KeyEventHandler(this.version_KeyDown);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // txtMinor
      // 
      resources.ApplyResources(this.txtMinor, "txtMinor");
      this.txtMinor.Name = "txtMinor";
      this.txtMinor.Leave += new EventHandler(this.txtMinor_Leave);
      this.txtMinor.TextChanged += new EventHandler(this.txtMinor_TextChanged);
      this.txtMinor.KeyDown += new KeyEventHandler(this.version_KeyDown);
      // 
      // txtBuild
      // 
      resources.ApplyResources(this.txtBuild, "txtBuild");
      this.txtBuild.Name = "txtBuild";
      this.txtBuild.Leave += new EventHandler(this.txtBuild_Leave);
      this.txtBuild.TextChanged += new EventHandler(this.txtBuild_TextChanged);
      this.txtBuild.KeyDown += new KeyEventHandler(this.version_KeyDown);
      // 
      // txtRevision
      // 
      resources.ApplyResources(this.txtRevision, "txtRevision");
      this.txtRevision.Name = "txtRevision";
      this.txtRevision.Leave += new EventHandler(this.txtRevision_Leave);
      this.txtRevision.TextChanged += new EventHandler(this.txtRevision_TextChanged);
      // 
      // VersionUITypeEditorControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(this.txtRevision);
      this.Controls.Add(this.txtBuild);
      this.Controls.Add(this.txtMinor);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.txtMajor);
      this.Name = "VersionUITypeEditorControl";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
