/*
 * Provides the design-time builder for an MSI-running action. It keeps the display text showing
 * the MSI's file name and reports an error when the mapped source file is no longer on disk.
 * During a build it copies that file into the build directory under a random name and points the
 * action's mapping at the copy. CleanupAfterBuild puts the original name back. The project is
 * injected through the explicit IProjectReferenceActionBuilder.Project property, and its
 * ReconstructPath turns the stored source name into a full path for the existence check and the
 * copy.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Globalization;

using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  /// <summary>
  /// Unlike the other builders, it depends on a project reference (mProject) being set before
  /// validation or build, because both resolve the stored MSI name through it.
  /// </summary>
  [Serializable]
  [PreserveVisibleNamesAttribute]
  internal class ExecuteMsi2ActionBuilder : ActionBuilder, IProjectReferenceActionBuilder
  {
    //public no-arg ctor required for xml deserialization
    public ExecuteMsi2ActionBuilder() { }

    /// <summary>
    /// The cast throws InvalidCastException if the base action is not an ExecuteMsiAction2.
    /// </summary>
    public ExecuteMsiAction2 Action
    {
      get
      {
        return (ExecuteMsiAction2)base.Action;
      }
    }

    /// <summary>
    /// Reads through the explicit interface implementation, so it returns the same reference held
    /// in mProject.
    /// </summary>
    internal IActionProject Project
    {
      get
      {
        return ((IProjectReferenceActionBuilder)this).Project;
      }
    }

    #region InitializeNewAction
    protected override void InitializeNewAction()
    {
      initialize();
    }
    #endregion

    #region InitializeExistingAction
    protected override void InitializeExistingAction()
    {
      initialize();
    }
    #endregion

    #region initialize
    private void initialize()
    {
      ResetDisplayText();
    }
    #endregion

    #region invalidate
    internal void Invalidate()
    {
      Invalidate(true);
    }
    #endregion

    #region invalidate
    /// <summary>
    /// With checkFiles false, validation reuses the previous disk result instead of touching the
    /// file system. The finally block resets the flag even if ValidateAction throws, so later
    /// validations check the disk again.
    /// </summary>
    internal void Invalidate(bool checkFiles)
    {
      this.ResetDisplayText();
      try
      {
        mSkipFileValidation = !checkFiles;
        this.ValidateAction();
      }
      finally
      {
        mSkipFileValidation = false;
      }
    }
    #endregion

    #region ResetDisplayText
    /// <summary>
    /// Only the file-name part is shown: a stored source of "sub\setup.msi" puts "setup.msi" into
    /// the format. A null mapping or an empty name falls back to the plain default text.
    /// </summary>
    protected virtual void ResetDisplayText()
    {
      if (this.Action.FileMapping != null && !string.IsNullOrEmpty(this.Action.FileMapping.SourceFileName))
      {
        this.DisplayText = string.Format(CultureInfo.CurrentCulture, Resources.ExecuteMsi2ActionBuilder_DefaultDisplayTextWithMsiName, Path.GetFileName(this.Action.FileMapping.SourceFileName));
        return;
      }
      this.DisplayText = Resources.ExecuteMsi2ActionBuilder_DefaultDisplayText;
    }
    #endregion

    #region ValidateActionCore
    protected override void ValidateActionCore(Ralbevio.LannoRex.Update.Engine.Core.Design.ValidationErrorCollection errors)
    {
      bool hasMissingFile = false;

      if (!mSkipFileValidation)
      {
        // fileMapping still exist?
        hasMissingFile = this.Action.FileMapping == null ? true : !File.Exists(this.mProject.ReconstructPath(this.Action.FileMapping.SourceFileName));

        // Cached so that Invalidate(false) can repeat the last verdict; before any real check it
        // is false, which reports no error.
        mLastHasMissingFile = hasMissingFile;
      }
      else
      {
        // Reuses the cached verdict, because file checks are suppressed for this pass.
        hasMissingFile = mLastHasMissingFile;
      }

      if (hasMissingFile)
      {
        errors.AddError(Resources.FolderActionBuilder_MissingFiles);
      }
    }
    #endregion

    #region PrepareForBuild
    public override void PrepareForBuild(BuildContext context)
    {
      if (context.Log != null)
      {
        context.Log.Indent();
      }
      // Saved before the copy so CleanupAfterBuild can restore the project-relative name.
      mOriginalSourceFileName = this.Action.FileMapping.SourceFileName;
      try
      {
        // The "N" format gives 32 hex digits with no hyphens and no extension, so the copy's name
        // does not clash with other files in the build directory.
        string destinationFileName = Guid.NewGuid().ToString("N");
        string sourceFullPath = this.mProject.ReconstructPath(this.mOriginalSourceFileName);
        // Overwrite is allowed, so an existing file with the same name is replaced rather than
        // failing the build.
        File.Copy(sourceFullPath, Path.Combine(context.BuildDirectory, destinationFileName), true);
        if (context.Log != null)
        {
          context.Log.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.FolderActionBuilder_Copied, Path.GetFileName(mOriginalSourceFileName), FileVersionLogger.VersionInfo(new FileInfo(sourceFullPath))));
        }
        // From here until cleanup, the action refers to the bare copied name inside the build
        // directory.
        this.Action.FileMapping.SourceFileName = destinationFileName;
      }
      catch (Exception)
      {
        // Restores the original name before rethrowing, so a failed build does not leave the
        // action pointing at a copy that may not exist.
        this.CleanupAfterBuild(context);
        throw;
      }
      if (context.Log != null)
      {
        context.Log.Unindent();
      }
    }
    #endregion

    #region CleanupAfterBuild
    /// <summary>
    /// Restores the name only when PrepareForBuild saved one, so calling this twice, or without a
    /// prior build, leaves the mapping unchanged.
    /// </summary>
    public override void CleanupAfterBuild(BuildContext context)
    {
      if (mOriginalSourceFileName != null)
      {
        this.Action.FileMapping.SourceFileName = mOriginalSourceFileName;
      }
      mOriginalSourceFileName = null;
    }
    #endregion

    #region StartEditingAction
    /// <summary>
    /// Does nothing without a provider or without the editor service; this editor receives the
    /// builder through its constructor.
    /// </summary>
    public override void StartEditingAction(IServiceProvider provider)
    {
      if (provider == null)
      {
        return;
      }

      IWindowsFormsActionEditorService wfaes = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
      if (wfaes != null)
      {
        ExecuteMsi2ActionBuilderEditor editor = new ExecuteMsi2ActionBuilderEditor(this);
        wfaes.ShowControl(editor);
      }
    }
    #endregion

    bool mSkipFileValidation;
    bool mLastHasMissingFile;
    string mOriginalSourceFileName;
    private IActionProject mProject;
    IActionProject IProjectReferenceActionBuilder.Project
    {
      get
      {
        return mProject;
      }
      set
      {
        mProject = value;
      }
    }
  }
}
