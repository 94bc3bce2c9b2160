/*
 * Edits an action whose UpdateVersion is replaced, for the length of a build, by the version the
 * project is building. The builder subscribes to the assigned project's PropertyChanged so that
 * its display text follows PublishVersion and PublishVersionMode. PrepareForBuild and
 * CleanupAfterBuild must run as a pair on the same instance: the first stores the edited value in
 * mSavedNewValue and the second writes it back.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  using System;
  using System.ComponentModel;
  using System.Globalization;
  using Ralbevio.LannoRex.Update.Engine;
  using Ralbevio.LannoRex.Update.Engine.Core.Design;
  using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

  [PreserveVisibleNames]
  internal class UpdateWindowsApplicationDisplayVersionActionBuilder : ActionBuilder, IProjectReferenceActionBuilder
  {
    private IActionProject mProject;
    /// <summary>
    /// Holds the user's UpdateVersion between PrepareForBuild and CleanupAfterBuild; it is null
    /// before the first build.
    /// </summary>
    private string mSavedNewValue;

    public UpdateWindowsApplicationDisplayVersionActionBuilder()
    {

    }

    public UpdateWindowsApplicationDisplayVersionAction Action
    {
      get { return (UpdateWindowsApplicationDisplayVersionAction)base.Action; }
    }

    internal IActionProject Project
    {
      get
      {
        return this.mProject;
      }
    }

    IActionProject IProjectReferenceActionBuilder.Project
    {
      get { return this.mProject; }
      set
      {
        // Unhooking before the swap stops the old project's events from reaching this builder, and
        // assigning the same project again still ends with a single subscription.
        this.unhookProject();
        this.mProject = value;
        this.hookProject();
      }
    }

    private void hookProject()
    {
      if (this.mProject != null)
      {
        this.mProject.PropertyChanged += new PropertyChangedEventHandler(this.mProject_PropertyChanged);
      }
    }

    private void unhookProject()
    {
      if (this.mProject != null)
      {
        // Removal works with a new delegate because delegates with the same target and method
        // compare equal.
        this.mProject.PropertyChanged -= new PropertyChangedEventHandler(this.mProject_PropertyChanged);
      }
    }

    void mProject_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Other property names are ignored; only the text is rebuilt, with no revalidation or change
      // event.
      if (e.PropertyName == "PublishVersion" || e.PropertyName == "PublishVersionMode")
      {
        this.resetDisplayText();
      }
    }

    protected override void InitializeNewAction()
    {
      this.initialize();
    }

    protected override void InitializeExistingAction()
    {
      this.initialize();
    }

    private void initialize()
    {
      resetDisplayText();
    }

    internal void Invalidate()
    {
      this.resetDisplayText();
      this.ValidateAction();
      this.OnActionChanged(EventArgs.Empty);
    }

    private void resetDisplayText()
    {
      if (this.mProject != null)
      {
        this.DisplayText = string.Format(CultureInfo.CurrentCulture, Resources.UpdateWindowsApplicationDisplayVersionActionBuilder_UpdateVersionDisplayText, this.mProject.PublishVersion);
      }
      else
      {
        this.DisplayText = string.Format(CultureInfo.CurrentCulture, Resources.UpdateWindowsApplicationDisplayVersionActionBuilder_UnknownUpdateVersionDisplayText);
      }
    }

    protected override void ValidateActionCore(ValidationErrorCollection errors)
    {
      // Only an empty string adds the error; a null MSIProductId is not equal to string.Empty and
      // passes.
      if (this.Action.MSIProductId == string.Empty)
        errors.AddError(Resources.UpdateWindowsApplicationActionBuilder_Error_MSIProductIDRequired);
    }

    public override void StartEditingAction(System.IServiceProvider provider)
    {
      if (provider == null)
        return;

      IWindowsFormsActionEditorService service = provider.GetService(typeof(IWindowsFormsActionEditorService))
        as IWindowsFormsActionEditorService;

      if (service != null)
      {
        UpdateWindowsApplicationDisplayVersionActionBuilderEditor editor = new UpdateWindowsApplicationDisplayVersionActionBuilderEditor();
        editor.Builder = this;
        service.ShowControl(editor);
      }
    }

    public override void PrepareForBuild(BuildContext context)
    {
      this.mSavedNewValue = this.Action.UpdateVersion;

      // Requires Project to have been assigned; with none, reading BuildingUpdateVersion throws a
      // NullReferenceException.
      this.Action.UpdateVersion = this.Project.BuildingUpdateVersion.ToString();
    }

    public override void CleanupAfterBuild(BuildContext context)
    {
      this.Action.UpdateVersion = this.mSavedNewValue;
    }
  }
}
