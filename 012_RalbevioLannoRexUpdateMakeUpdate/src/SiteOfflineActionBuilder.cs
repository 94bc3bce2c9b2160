namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  using System;
  using System.IO;
  using Ralbevio.LannoRex.Update.Engine;
  using Ralbevio.LannoRex.Update.Engine.Core.Design;

  /// <summary>
  /// Design-time builder for taking a site offline, which can package a custom offline page into
  /// the build.
  /// </summary>
  [Serializable]
  [PreserveVisibleNames]
  internal sealed class SiteOfflineActionBuilder : ActionBuilder
  {
    /// <summary>
    /// Keeps the user's page path during a build so that CleanupAfterBuild can put it back.
    /// </summary>
    private string mCustomOfflineFileLocation;

    public SiteOfflineActionBuilder()
    {
    }

    public new SiteOfflineAction Action
    {
      get { return (SiteOfflineAction)base.Action; }
    }

    public override void PrepareForBuild(BuildContext context)
    {
      // Custom offline page.
      this.mCustomOfflineFileLocation = this.Action.CustomOfflinePage;
      // The local path is cleared so that it does not go into the packaged action; the packaged
      // file name is used instead.
      this.Action.CustomOfflinePage = null;

      //new random file name with .htm extension.
      string randomFileName = string.Format("{0}.htm", Path.GetRandomFileName());

      // With no file at the path, no page is packaged and PackagedOfflineFileName is left unset.
      if (File.Exists(this.mCustomOfflineFileLocation))
      {
        this.Action.PackagedOfflineFileName = randomFileName;
        File.Copy(this.mCustomOfflineFileLocation, Path.Combine(context.BuildDirectory, randomFileName));
        context.Log.WriteLine(string.Format("Adding custom app_offline.htm file: {0}", this.mCustomOfflineFileLocation));
      }
    }

    /// <summary>
    /// Undoes PrepareForBuild, giving the action back its local path and dropping the packaged
    /// name.
    /// </summary>
    public override void CleanupAfterBuild(BuildContext context)
    {
      this.Action.CustomOfflinePage = this.mCustomOfflineFileLocation;
      this.Action.PackagedOfflineFileName = null;
      this.mCustomOfflineFileLocation = null;
    }

    /// <summary>
    /// Validates the action.
    /// </summary>
    /// <param name="errors">A collection containing any errors detected during the validation..</param>
    protected override void ValidateActionCore(ValidationErrorCollection errors)
    {
      // Custom page information
      if (!string.IsNullOrEmpty(this.Action.CustomOfflinePage) && !File.Exists(this.Action.CustomOfflinePage))
        errors.AddError("Custom offline page is defined but does not exist.");

    }

    /// <summary>
    /// This method is what the base application uses to bring up the action editor.
    /// </summary>
    /// <param name="provider">A programmatic service provider.</param>
    public override void StartEditingAction(System.IServiceProvider provider)
    {
      if (provider == null)
        return;

      IWindowsFormsActionEditorService service = (IWindowsFormsActionEditorService)
        (provider.GetService(typeof(IWindowsFormsActionEditorService)));

      if (service != null)
      {

        SiteOfflineActionEditor editor = new SiteOfflineActionEditor();
        editor.Builder = this;
        service.ShowControl(editor);
      }
    }

    /// <summary>
    /// Only validates; the display text is not rebuilt and no change event is raised.
    /// </summary>
    public void Invalidate()
    {
      this.ValidateAction();
    }
  }
}
