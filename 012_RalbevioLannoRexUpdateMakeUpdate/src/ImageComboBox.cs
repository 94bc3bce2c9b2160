/*
 * A combo box that shows an image with an optional tooltip. Its Image, UseNearMargin and
 * ImageToolTip properties read and write a helper that is bound to this control in the
 * constructor. UseNearMargin is set to true at construction, matching its DefaultValue attribute.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    internal class ImageComboBox : ComboBox
    {
        private TextBoxImageHelper mHelper;

        public ImageComboBox()
        {
            mHelper = new TextBoxImageHelper(this);
            this.UseNearMargin = true;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The helper is disposed on every call, after the base control, whether or not
            // disposing is true.
            mHelper.Dispose();
        }

        [DefaultValue((string)null)]
        [Localizable(true)]
        public virtual System.Drawing.Image Image
        {
            get { return mHelper.Image; }
            set { mHelper.Image = value; }
        }

        [DefaultValue(true)]
        public virtual bool UseNearMargin
        {
            get { return mHelper.UseNearMargin; }
            set { mHelper.UseNearMargin = value; }
        }

        [Localizable(true)]
        public virtual string ImageToolTip
        {
            get { return mHelper.ToolTip; }
            set { mHelper.ToolTip = value; }
        }
    }
}
