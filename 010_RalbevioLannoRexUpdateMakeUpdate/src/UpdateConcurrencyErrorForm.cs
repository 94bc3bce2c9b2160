/*
 * A warning dialog built on ErrorInfoDialog. It inserts an item name into its details text and
 * offers Yes and No buttons, with the third button hidden.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
  internal class UpdateConcurrencyErrorForm : ErrorInfoDialog
  {
    private System.ComponentModel.IContainer components;

    public UpdateConcurrencyErrorForm(string itemName)
    {
      InitializeComponent();
      DetailsText = string.Format(
        System.Globalization.CultureInfo.InvariantCulture,
        DetailsText,
        itemName);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateConcurrencyErrorForm));
      this.SuspendLayout();
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Button1.DialogResult = System.Windows.Forms.DialogResult.Yes;
      this.Button1.IsAccept = false;
      this.Button1.IsCancel = false;
      this.Button1.Text = resources.GetString("UpdateConcurrencyErrorForm.Button1.Text");
      this.Button1.Visible = true;
      this.Button2.DialogResult = System.Windows.Forms.DialogResult.No;
      this.Button2.IsAccept = false;
      this.Button2.IsCancel = false;
      this.Button2.Text = resources.GetString("UpdateConcurrencyErrorForm.Button2.Text");
      this.Button2.Visible = true;
      this.Button3.IsAccept = false;
      this.Button3.IsCancel = false;
      this.Button3.Text = resources.GetString("UpdateConcurrencyErrorForm.Button3.Text");
      this.Button3.Visible = false;
      this.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.Warning32;
      this.Name = "UpdateConcurrencyErrorForm";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
