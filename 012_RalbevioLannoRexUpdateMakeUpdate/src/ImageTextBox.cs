/*
 * A text box that shows an image with an optional tooltip. Image, UseNearMargin and ImageToolTip
 * forward to a helper created for this control in the constructor. UseNearMargin starts true,
 * matching its DefaultValue attribute.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    internal class ImageTextBox : TextBox
    {
        private TextBoxImageHelper mHelper;

        public ImageTextBox()
        {
            mHelper = new TextBoxImageHelper(this);
            this.UseNearMargin = true;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Disposes the helper after the base text box on every call, regardless of the
            // disposing flag.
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
