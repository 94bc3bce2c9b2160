namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  using System;
  using System.Diagnostics.CodeAnalysis;
  using System.Globalization;

  using Ralbevio.LannoRex.Update.Engine;
  using Ralbevio.LannoRex.Update.Engine.Core.Design;

  /// <summary>
  /// Defines a builder class that encapsulates a
  /// <see cref="ReplaceFilesOnRestartAction"/>
  /// .
  /// </summary>
  [Serializable()]
  [PreserveVisibleNames]
  [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "Reviewed.")]
  internal class ReplaceFilesOnRestartActionBuilder : FolderActionBuilder
  {
    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="ReplaceFilesOnRestartActionBuilder"/>
    /// class.
    /// </summary>
    public ReplaceFilesOnRestartActionBuilder()
    {
    }

    /// <summary>
    /// When overridden in a derived class, performs any pre-build steps necessary to initialize resources that will
    /// be used during the build process.
    /// </summary> 
    /// <param name="context">The build context in which the build action takes place.</param>
    public override void PrepareForBuild(BuildContext context)
    {
      // The note is logged before the base builder's output, so it comes first in this action's
      // log section.
      if (!((ReplaceFilesOnRestartAction)Action).AllowApplicationRestart)
        LogHelper.WriteLine(context, Properties.Resources.ReplaceFilesOnRestartActionBuilder_Log_SuppressingRestart);

      base.PrepareForBuild(context);
    }

    /// <summary>
    /// This overrides the base label hook. The subpath is shown without its leading slash, and when
    /// there is no subpath a second format is used so no empty segment appears.
    /// </summary>
    protected override void ResetDisplayText()
    {
      if (string.IsNullOrEmpty(Action.TargetFolder.SubPath))
      {
        DisplayText = string.Format(CultureInfo.CurrentCulture,
          Properties.Resources.ReplaceFilesOnRestartActionBuilder_DefaultDisplayTextNoSubPath,
          UIUtility.GetEnumDisplayName(Action.TargetFolder.Base));
      }
      else
      {
        DisplayText = string.Format(CultureInfo.CurrentCulture,
          Properties.Resources.ReplaceFilesOnRestartActionBuilder_DefaultDisplayTextWithSubPath,
          UIUtility.GetEnumDisplayName(Action.TargetFolder.Base),
          UIUtility.TrimLeadingSlash(Action.TargetFolder.SubPath));
      }
    }
  }
}
