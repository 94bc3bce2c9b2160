/*
 * Edits an action that reads a file's version into a named property, or the assembly version when
 * GetAssemblyVersion is set. Display text comes from a resource format for both new and loaded
 * actions. Validation requires a file name and a property name, and StartEditingAction hands the
 * editor service an editor bound to this builder.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  using System;
  using System.Globalization;
  using Ralbevio.LannoRex.Update.Engine;
  using Ralbevio.LannoRex.Update.Engine.Core.Design;
  using Ralbevio.LannoRex.Update.Engine.Core;
  using System.Windows.Forms;

  [PreserveVisibleNames]
  internal class ReadFileVersionActionBuilder : ActionBuilder
  {
    public ReadFileVersionActionBuilder()
    {

    }

    public ReadFileVersionAction Action
    {
      get { return (ReadFileVersionAction)base.Action; }
    }

    protected override void InitializeNewAction()
    {
      this.initialize();
    }

    private void initialize()
    {
      this.resetDisplayText();
    }

    internal void Invalidate()
    {
      this.resetDisplayText();
      this.ValidateAction();
      this.OnActionChanged(EventArgs.Empty);
    }

    protected override void InitializeExistingAction()
    {
      // Base initialization runs first, and the display text is then rebuilt from the loaded
      // action.
      base.InitializeExistingAction();
      this.resetDisplayText();
    }

    private void resetDisplayText()
    {
      // The word "assembly" or "file" is passed as the third format argument, after the file name
      // and the property name.
      string target = this.Action.GetAssemblyVersion ? "assembly" : "file";
      this.DisplayText = string.Format(CultureInfo.CurrentCulture, Properties.Resources.ReadFileVersionActionBuilder_DefaultDisplayText, this.Action.FileName, this.Action.PropertyName, target);
    }

    protected override void ValidateActionCore(ValidationErrorCollection errors)
    {
      // Both checks run independently, so a missing file name and a missing property name yield
      // two errors.
      if (string.IsNullOrEmpty(this.Action.FileName))
        errors.AddError(Properties.Resources.ReadFileVersionActionBuilder_NoFileName);

      if (string.IsNullOrEmpty(this.Action.PropertyName))
        errors.AddError(Properties.Resources.ReadFileVersionActionBuilder_NoPropertyName);
    }

    public override void PrepareForBuild(BuildContext context)
    {
      base.PrepareForBuild(context);
    }

    public override void StartEditingAction(System.IServiceProvider provider)
    {
      if (provider == null)
        return;

      IWindowsFormsActionEditorService service = provider.GetService(typeof(IWindowsFormsActionEditorService))
        as IWindowsFormsActionEditorService;

      if (service != null)
      {
        ReadFileVersionActionBuilderEditor editor = new ReadFileVersionActionBuilderEditor();
        editor.Builder = this;
        service.ShowControl(editor);
      }
    }
  }
}
