/*
 * Edits a four-part version number in separate major, minor, build and revision text boxes and
 * exposes the result as a Version. The four integer fields are the shared state: text-change
 * handlers parse box text into them, and the show methods write them back into the boxes on focus
 * loss or after a full version is recognised. A build or revision of -1 means that part is absent,
 * so the produced Version can have two, three or four parts. Typing a whole dotted version such as
 * "2.1.7" into a box replaces all four fields at once.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    internal class VersionEditorControl : UserControl
    {
        #region Class variables

        private int mMajor;
        private int mMinor;
        /// <summary>
        /// Revision and build hold -1 when absent, matching how Version reports undefined parts.
        /// </summary>
        private int mRevision;
        private int mBuild;

        private IContainer components;
        private TextBox txtMajor;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private TextBox txtMinor;
        private TextBox txtBuild;
        private TextBox txtRevision;

        #endregion

        public VersionEditorControl() : this(new Version(1, 0, 0, 0))
        { 
        }

        public VersionEditorControl(Version value)
        {
            // Checked before any control is built, so a null never leaves a half-initialised
            // editor.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            InitializeComponent();
            mMajor = value.Major;
            mMinor = value.Minor;
            mRevision = value.Revision;
            mBuild = value.Build;
            displayValues();
        }

        public Version Version
        {
            get
            {
                // A revision is only emitted when a build exists, since Version has no constructor
                // taking a revision without a build. For example, build 5 with revision -1 gives a
                // three-part version such as 1.2.5.
                if (mBuild >= 0)
                {
                    if (mRevision >= 0)
                    {
                        return new Version(mMajor, mMinor, mBuild, mRevision);
                    }
                    return new Version(mMajor, mMinor, mBuild);
                }
                return new Version(mMajor, mMinor);
            }
        }

        private void txtMajor_TextChanged(object sender, EventArgs e)
        {
            if (!processEntireVersion(txtMajor.Text))
            {
                mMajor = textToInt(txtMajor.Text);
            }
        }

        private void txtMinor_TextChanged(object sender, EventArgs e)
        {
            if (!processEntireVersion(txtMajor.Text))
            {
                mMinor = textToInt(txtMinor.Text);
            }
        }

        private void txtBuild_TextChanged(object sender, EventArgs e)
        {
            if (!processEntireVersion(txtMajor.Text))
            {
                if (txtBuild.Text.Trim().Length > 0)
                {
                    mBuild = textToInt(txtBuild.Text);
                }
                else
                {
                    mBuild = -1;
                    // Clearing the build also drops the revision, because a version cannot carry a
                    // revision without a build.
                    if (mRevision >= 0)
                    {
                        mRevision = -1;
                    }
                }
            }
        }

        private void txtRevision_TextChanged(object sender, EventArgs e)
        {
            if (!processEntireVersion(txtMajor.Text))
            {
                if (txtRevision.Text.Trim().Length > 0)
                {
                    mRevision = textToInt(txtRevision.Text);
                    // A revision needs a build, so an absent build becomes 0: entering 4 with no
                    // build yields x.y.0.4.
                    if (mBuild == -1)
                    {
                        mBuild = 0;
                    }
                }
                else
                {
                    mRevision = -1;
                }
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

        private void txtBuild_Leave(object sender, EventArgs e)
        {
            // Build and revision edits can each change the other field, so both boxes are
            // refreshed.
            showBuild();
            showRevision();
        }

        private void txtRevision_Leave(object sender, EventArgs e)
        {
            showBuild();
            showRevision();
        }

        private void version_KeyDown(object sender, KeyEventArgs e)
        {
            // Either of the two listed key codes is swallowed and moves focus to the next box
            // instead of inserting a character.
            if (e.KeyValue == 0xBE || e.KeyValue == 0x6E)
            {
                e.SuppressKeyPress = true;
                this.SelectNextControl((Control)sender, true, true, false, false);
            }
        }

        private static int textToInt(string text)
        {
            int result;
            // No sign is allowed, so "-5", letters or values beyond Int32 all fall back to 0;
            // surrounding spaces are accepted, as in " 7 " giving 7.
            if (!Int32.TryParse(text, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite,
                CultureInfo.CurrentCulture, out result))
            {
                result = 0;
            }
            return result;
        }

        private bool processEntireVersion(string text)
        {
            // The pattern is not anchored, so any text containing a dotted number passes this
            // check and the Version parse below decides; a parse failure returns false so the
            // caller treats the text as a single number.
            if (Regex.IsMatch(text, @"\d+\.\d+(\.\d+)?(\.\d+)?"))
            {
                Version v;
                try
                {
                    v = new Version(text);
                }
                catch (OverflowException)
                {
                    return false;
                }
                catch (FormatException)
                {
                    return false;
                }
                catch (ArgumentException)
                {
                    return false;
                }
                mMajor = v.Major;
                mMinor = v.Minor;
                // A parsed "3.4.5" leaves Build 5 and Revision -1, which fits the absent-part
                // convention directly.
                mBuild = v.Build;
                mRevision = v.Revision;
                // Setting each box's Text raises its TextChanged handler again with a single
                // number, which stores that same value back.
                displayValues();
                return true;
            }
            return false;
        }

        private void displayValues()
        {
            showMajor();
            showMinor();
            showBuild();
            showRevision();
        }

        private void showMajor()
        {
            txtMajor.Text = mMajor.ToString(CultureInfo.CurrentCulture);
        }

        private void showMinor()
        {
            txtMinor.Text = mMinor.ToString(CultureInfo.CurrentCulture);
        }

        private void showBuild()
        {
            // The -1 sentinel shows as an empty box rather than "-1".
            if (mBuild != -1)
            {
                txtBuild.Text = mBuild.ToString(CultureInfo.CurrentCulture);
            }
            else
            {
                txtBuild.Text = "";
            }
        }

        private void showRevision()
        {
            if (mRevision != -1)
            {
                txtRevision.Text = mRevision.ToString(CultureInfo.CurrentCulture);
            }
            else
            {
                txtRevision.Text = "";
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Positions, sizes and label text come from the control's resource file through
        /// ApplyResources; only event wiring is set in code.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(VersionEditorControl));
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
            // VersionEditorControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.txtRevision);
            this.Controls.Add(this.txtBuild);
            this.Controls.Add(this.txtMinor);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtMajor);
            this.Name = "VersionEditorControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
