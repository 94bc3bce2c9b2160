/*
 * Builds a signed update package for the project and reports project validation problems. The CSLA
 * rule methods check the custom updater, action lists, actions, extra files and the
 * publish-version source. BuildUpdatePackage runs the build as one pipeline: validate, check
 * conditions, save, write the update files into a temporary build directory, compress them, sign
 * the archive, and return the directory entry with the temp archive path. mBuildingUpdateVersion,
 * mBuildingCreateDate and mCancelCheckCallback hold per-build state; they are set at the start and
 * cleared in finally blocks. Calls to checkAsyncCanceled between steps end the build early through
 * AsyncCanceledException.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  using System;
  using System.Collections.Generic;
  using System.Text;
  using System.IO;
  using System.ComponentModel;
  using Ralbevio.LannoRex.Update.Engine;
  using Ralbevio.LannoRex.Update.Engine.Conditionals;
  using System.Security.Cryptography;
  using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
  using System.Diagnostics;
  using Csla.Validation;
  using System.Security;
  using System.Security.AccessControl;
  using Csla;
  using Ralbevio.LannoRex.Update.Engine.Core.Design;
  using Ralbevio.LannoRex.Update.Engine.UI.Zip;
  using System.Threading;
  using System.Text.RegularExpressions;
  using System.Reflection;
  using System.Globalization;
  using Ralbevio.LannoRex.Update.Engine.Core;
  using System.Linq;

  internal sealed partial class UpdateProject : BusinessBase<UpdateProject>, IActionProject
  {
    #region Validation Rules

    /// <summary>
    /// Applies only to non-KJUpdate projects, which need an external updater file. A missing file
    /// fails with a message that depends on whether the type is WindowsInstaller. A
    /// WindowsInstaller updater must also end in .msi or .msp, compared case-insensitively.
    /// </summary>
    private static bool validateCustomUpdater(object target, RuleArgs e)
    {
      UpdateProject project = (UpdateProject)target;

      if (project.mUpdateType != UpdateType.KJUpdate)
      {
        // File.Exists returns false for a null or empty path, so an unset file name is reported as
        // missing here rather than throwing.
        if (!File.Exists(project.mCustomUpdaterFileName))
        {
          if (project.mUpdateType == UpdateType.WindowsInstaller)
            e.Description = Resources.Validation_MsiUpdaterDoesNotExist;
          else
            e.Description = Resources.Validation_CustomUpdaterDoesNotExist;

          return false;
        }

        if (project.mUpdateType == UpdateType.WindowsInstaller && project.mCustomUpdaterFileName != null &&
          !project.mCustomUpdaterFileName.EndsWith(".msi", StringComparison.OrdinalIgnoreCase) &&
          !project.mCustomUpdaterFileName.EndsWith(".msp", StringComparison.OrdinalIgnoreCase))
        {
          e.Description = Resources.Validation_MsiUpdaterNotMsiOrMsp;
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Checks every builder in lists that are in use. Each one is re-validated unless
    /// mSkipBuilderRevalidation is set. Skipped builders are still re-validated but never affect
    /// the result.
    /// </summary>
    private static bool validateActions(object target, RuleArgs e)
    {
      bool valid = true;
      UpdateProject project = (UpdateProject)target;

      foreach (ProjectActionList actionList in project.mActionListSet)
      {
        if (actionList.IsInUse)
        {
          foreach (ActionBuilder builder in actionList.ActionBuilders)
          {
            // The loop does not stop at the first invalid builder, so every builder still gets its
            // ValidateAction call and its IsValid stays current for the detailed report built
            // later.
            if (!project.mSkipBuilderRevalidation)
              builder.ValidateAction();

            if (!actionList.ActionBuilders.IsBuilderSkipped(builder))
              valid = valid && builder.IsValid;
          }
        }
      }

      if (!valid)
      {
        e.Description = Resources.Project_ActionsInvalid;
      }

      return valid;
    }

    /// <summary>
    /// Fails on the first in-use list whose IsNameValid is false and reports it as a duplicate-name
    /// problem. Lists not in use are ignored even if their names clash.
    /// </summary>
    private static bool validateActionLists(object target, RuleArgs e)
    {
      bool valid = true;
      UpdateProject project = (UpdateProject)target;

      foreach (ProjectActionList list in project.mActionListSet)
      {
        if (list.IsInUse)
        {
          if (!list.IsNameValid)
          {
            valid = false;
            break;
          }
        }
      }

      if (valid == false)
      {
        e.Description = Resources.Project_DuplicateActionListNames;
      }

      return valid;
    }

    /// <summary>
    /// Extra files matter only for non-KJUpdate projects. Validate(true) is run on the
    /// sub-collection. Each of its broken rules is formatted into one line, and the lines are
    /// joined with newlines inside the project-level message.
    /// </summary>
    private static bool validateExtraFileNames(object target, RuleArgs e)
    {
      UpdateProject project = (UpdateProject)target;

      if (project.mUpdateType != UpdateType.KJUpdate)
      {
        project.mExtraFileNames.Validate(true);

        if (project.mExtraFileNames.IsValid)
          return true;

        string[] brokenRuleTexts = new string[project.mExtraFileNames.BrokenRules.Count];
        for (int i = 0; i < brokenRuleTexts.Length; i++)
        {
          brokenRuleTexts[i] = string.Format(CultureInfo.CurrentCulture, Resources.Project_BrokenSubRule,
            project.mExtraFileNames.BrokenRules[i]);
        }

        e.Description = string.Format(CultureInfo.CurrentCulture, Resources.Project_InvalidExtraFiles,
          string.Join(Environment.NewLine, brokenRuleTexts));
        return false;
      }

      return true;
    }

    /// <summary>
    /// Runs under PublishVersionSourceFileLock so the source-file check and the reset of
    /// mReadPublishVersion are not interleaved with other code that takes the same lock. It checks
    /// that a version can actually be read from the source file for the current mode. Other modes
    /// always pass.
    /// </summary>
    private static bool validatePublishVersionSettings(object target, RuleArgs e)
    {
      lock (PublishVersionSourceFileLock)
      {
        UpdateProject project = (UpdateProject)target;

        if (project.mPublishVersionMode == PublishVersionMode.AssemblyVersion)
        {
          // The stored source path goes through ReconstructPath before use, so a relative path
          // stored in the project is resolved first.
          string projectAssemblyPath = project.ReconstructPath(project.mPublishVersionSourceFile);

          if (!File.Exists(projectAssemblyPath))
          {
            e.Description = Resources.Project_MissingPublishVersionSourceFile;
            return false;
          }

          Exception readAssemblyVersionException;
          // Read errors come back through the out parameter instead of being thrown, and the
          // message of that exception becomes the rule description.
          AssemblyVersionFinder.ReadPublishAssemblyVersionFromFile(projectAssemblyPath, out readAssemblyVersionException);
          if (readAssemblyVersionException != null)
          {
            e.Description = string.Format(CultureInfo.CurrentCulture,
              Resources.Project_CannotReadAssemblyVersionFromSourceFile, readAssemblyVersionException.Message);
            return false;
          }

          // Same assembly, but with a maybe new assembly version
          project.mReadPublishVersion = null;
        }
        else if (project.mPublishVersionMode == PublishVersionMode.FileVersion)
        {
          string filePath = project.ReconstructPath(project.mPublishVersionSourceFile);

          if (!File.Exists(filePath))
          {
            e.Description = Resources.Project_MissingPublishVersionSourceFile;
            return false;
          }

          // Only FileNotFoundException and ArgumentOutOfRangeException are turned into rule
          // failures; any other exception from reading the version info propagates out of the
          // rule.
          Exception readFileVersionException = null;
          try
          {
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(filePath);

            // This will throw if not all the versions are set
            Version v = new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
          }
          catch (FileNotFoundException ex)
          {
            readFileVersionException = ex;
          }
          catch (ArgumentOutOfRangeException ex)
          {
            // The file does not have one of the version numbers specified
            readFileVersionException = ex;
          }

          if (readFileVersionException != null)
          {
            e.Description = string.Format(CultureInfo.CurrentCulture, 
              Resources.Project_CannotReadFileVersionFromSourceFile, readFileVersionException.Message);
            return false;
          }

          // Same file, but with a maybe new file version
          project.mReadPublishVersion = null;
        }

        return true;
      }
    }

    #endregion

    /// <summary>
    /// Raises the save-request event when the project has no file yet, so a handler can save it. If
    /// mFile is still null after the handlers run, the build cannot go on and an
    /// InvalidOperationException is thrown.
    /// </summary>
    internal void EnsureSaved()
    {
      // If the app is still open when the file is closed in the other UI, it can
      // trigger this.
      if (this.mFile == null)
      {
        this.OnSaveRequested(EventArgs.Empty);

        if (this.mFile == null)
          throw new InvalidOperationException(Resources.InvalidOperationException_SaveRequired);
      }
    }

    /// <summary>
    /// Produces the error text for a single list: a duplicate-name line if the name is invalid,
    /// then the invalid-action header and that list's invalid actions. No per-list heading is
    /// added, because groupByList is false.
    /// </summary>
    public string CreateBrokenRulesTextForActionList(ProjectActionList list)
    {
      StringBuilder builder = new StringBuilder();

      if (!list.IsNameValid)
      {
        builder.AppendLine(string.Format(CultureInfo.CurrentCulture, Resources.Project_DuplicateActionListNameDescriptionFormat,
          list.Name));
      }

      if (!list.AreBuildersValid)
      {
        // Separates the duplicate-name line from the action details with a blank line only when
        // both are present.
        if (builder.Length > 0)
          builder.AppendLine();

        builder.Append(Resources.Project_InvalidActionDetailsHeader);

        List<KeyValuePair<string, List<KeyValuePair<int, ActionBuilder>>>> actionLists = getInvalidActionLists(list);
        appendInvalidActionInfos(builder, actionLists, false);
      }

      return builder.ToString();
    }

    /// <summary>
    /// Creates a description of the broken rules that exist in this project.
    /// </summary>
    /// <param name="includeActionDetails">
    /// <see langword="true"/> to includes the detailed information about invalid
    /// actions, <see langword="false"/> otherwise.
    /// </param>
    public string CreateBrokenRulesText(bool includeActionDetails)
    {
      // An empty string means no broken rules, and callers can test for that directly.
      if (this.BrokenRulesCollection.Count == 0)
      {
        return string.Empty;
      }

      StringBuilder builder = new StringBuilder();
      // Tracks descriptions already written, by exact ordinal text, so several rules with the same
      // message appear only once.
      Dictionary<string, object> discoveredDescriptions = new Dictionary<string, object>(StringComparer.Ordinal);
      bool includesActionDetails = false;

      // Group the actions list together, but un--group duplicate names.
      foreach (BrokenRule br in this.BrokenRulesCollection)
      {
        // When details are requested, the generic "Actions" message is dropped and replaced by the
        // per-action listing appended at the end. Without details it falls through and is written
        // like any other description.
        if (includeActionDetails == true && br.Property == "Actions")
        {
          includesActionDetails = true;
          continue;
        }
        else if (br.Property == "ActionLists")
        {
          // Rebuilds the duplicate-name text from the lists themselves, comparing names
          // case-insensitively. The first occurrence of a name is stored as false; the second
          // writes the message and flips it to true, so each duplicated name is reported once. For
          // example, lists "Main", "main", "MAIN" produce one line.
          Dictionary<string, bool> discoveredNames = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

          foreach (ProjectActionList list in mActionListSet)
          {
            if (!discoveredNames.ContainsKey(list.Name))
            {
              discoveredNames.Add(list.Name, false);
            }
            else
            {
              if (!discoveredNames[list.Name])
              {
                if (builder.Length > 0)
                  builder.AppendLine();

                builder.AppendLine(string.Format(CultureInfo.CurrentCulture, Resources.Project_DuplicateActionListNameDescriptionFormat,
                  list.Name));

                discoveredNames[list.Name] = true;
              }
            }
          }

          continue;
        }

        if (!discoveredDescriptions.ContainsKey(br.Description))
        {
          if (builder.Length > 0)
          {
            builder.AppendLine();
          }

          builder.Append(br.Description);
          discoveredDescriptions.Add(br.Description, null);
        }
      }

      // Add the information about invalid actions.
      if (includesActionDetails)
      {
        if (builder.Length > 0)
          builder.AppendLine();

        builder.Append(Resources.Project_InvalidActionDetailsHeader);

        List<KeyValuePair<string, List<KeyValuePair<int, ActionBuilder>>>> actionLists = getInvalidActionLists(null);
        appendInvalidActionInfos(builder, actionLists, true);
      }

      return builder.ToString();
    }

    /// <summary>
    /// Appends one line per invalid action, with its validation errors indented below it. Each list
    /// value must be non-empty; getInvalidActionLists guarantees this, because it only adds a list
    /// once it has found an invalid builder.
    /// </summary>
    private void appendInvalidActionInfos(StringBuilder builder, List<KeyValuePair<string, List<KeyValuePair<int, ActionBuilder>>>> invalidActionLists,
      bool groupByList)
    {
      foreach (KeyValuePair<string, List<KeyValuePair<int, ActionBuilder>>> listPair in invalidActionLists)
      {
        if (groupByList)
        {
          if (builder.Length > 0)
            builder.AppendLine();

          // The list heading is indented three spaces so that, when grouped, the action lines sit
          // visually beneath it.
          builder.Append("   ");
          builder.Append(GetActionListHeaderDisplayText(listPair.Key));
        }

        List<KeyValuePair<int, ActionBuilder>> builders = listPair.Value;
        // Indexes are added in ascending order, so the last key is the widest number. For keys 3
        // and 12 the width is 2 and the format becomes "{0,2}", which right-aligns 3 as " 3" so
        // the descriptions line up.
        int decimalCharCount = builders[builders.Count - 1].Key.ToString(CultureInfo.CurrentCulture).Length;
        string actionNumberFormat = "{0," + decimalCharCount.ToString(CultureInfo.InvariantCulture) + "}";
        string indentFirstLineSpaces = "  ";
        // Continuation lines for error text are indented past the number column: width plus 3
        // spaces, or plus 6 when grouped under a list heading. A width of 2 gives 5 or 8 spaces.
        string indentTranslatedFollowingLines = new string(' ', decimalCharCount + (groupByList ? 6 : 3));

        foreach (KeyValuePair<int, ActionBuilder> indexedBuilder in builders)
        {
          builder.AppendLine();
          builder.Append(indentFirstLineSpaces);
          string actionNumber = string.Format(CultureInfo.CurrentCulture, actionNumberFormat, indexedBuilder.Key);

          builder.AppendFormat(CultureInfo.CurrentCulture, Resources.Project_InvalidActionDescriptionLine,
            actionNumber, indexedBuilder.Value.DisplayText);

          foreach (ValidationError oe in indexedBuilder.Value.ValidationErrors)
          {
            builder.AppendLine();

            // A null ErrorText is treated as empty. Splitting on both CR and LN with empty entries
            // removed handles both line-ending styles without producing blank pieces.
            string[] lines = (oe.ErrorText ?? string.Empty).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {
              builder.Append(indentTranslatedFollowingLines);
              builder.Append(line);
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns the invalid actions in the project grouped by list name.  Each invalid action's
    /// index in the original list is also returned.
    /// </summary>
    private List<KeyValuePair<string, List<KeyValuePair<int, ActionBuilder>>>> getInvalidActionLists(ProjectActionList targetList)
    {
      // targetList null selects every in-use list. A non-null targetList selects exactly that
      // instance by reference, whether or not it is in use.
      List<KeyValuePair<string, List<KeyValuePair<int, ActionBuilder>>>> invalidActionLists =
        new List<KeyValuePair<string, List<KeyValuePair<int, ActionBuilder>>>>();

      foreach (ProjectActionList list in mActionListSet)
      {
        if ((targetList == null && list.IsInUse) || object.ReferenceEquals(list, targetList))
        {
          // The index is 1-based and counts only non-skipped builders, so the numbers match what a
          // user sees when skipped actions are hidden. For builders A (skipped), B (invalid), C
          // (valid), D (invalid), the results are B=1 and D=3.
          int index = 1;
          List<KeyValuePair<int, ActionBuilder>> invalidBuilders = null;

          for (int i = 0; i < list.ActionBuilders.Count; i++)
          {
            var builder = list.ActionBuilders[i];

            if (!list.ActionBuilders.IsBuilderSkipped(builder))
            {
              if (!builder.IsValid)
              {
                // A list is added to the result only when its first invalid builder is found, so
                // lists with no invalid actions never appear.
                if (invalidBuilders == null)
                {
                  invalidBuilders = new List<KeyValuePair<int, ActionBuilder>>();
                  invalidActionLists.Add(new KeyValuePair<string, List<KeyValuePair<int, ActionBuilder>>>(list.Name, invalidBuilders));
                }

                invalidBuilders.Add(new KeyValuePair<int, ActionBuilder>(index, builder));
              }

              index++;
            }
          }
        }
      }

      return invalidActionLists;
    }

    /// <summary>
    /// Returns null if the build is canceled through cancelCheckCallback. Otherwise it returns the
    /// directory entry describing the update together with the path of the signed temp archive,
    /// which the caller then owns. Progress is reported in fixed bands: 1 validation, 1–4
    /// conditions, 4 save, 6–7 build directory, 7–63 update files, 63–93 compression, then 93, 94,
    /// 98 and 100.
    /// </summary>
    public BuiltUpdateInfo BuildUpdatePackage(Version updateVersion, bool isTest, bool allowChaining,
      ForceElevationMode forceElevationMode, CancelCheckCallback cancelCheckCallback, ResolveEventHandler resolveHandler, bool isCLIBuild)
    {
      try
      {
        // These fields are read by other build steps during this call and are reset in the outer
        // finally, even when the build throws or is canceled.
        this.mBuildingUpdateVersion = updateVersion;
        this.mBuildingCreateDate = DateTime.UtcNow;
        this.mCancelCheckCallback = cancelCheckCallback;
        var logger = new BuildLogger(this);

        checkAsyncCanceled();
        logger.WriteLine(Resources.Build_Starting);

        // Validate the UI if we need to
        if (mCustomUIData != null && this.UseCustomUpdateUI)
        {
          // The custom UI bytes are written to a temp file only so validateCustomUpdateUI can load
          // them from disk. The finally block always tries to remove the file.
          string tempUIFileName = null;
          try
          {
            tempUIFileName = Path.GetTempFileName();
            File.WriteAllBytes(tempUIFileName, mCustomUIData);
            validateCustomUpdateUI(tempUIFileName, resolveHandler);
          }
          finally
          {
            if (tempUIFileName != null)
            {
              try
              {
                // The read-only flag is cleared first, because File.Delete fails on read-only
                // files. Any failure to delete is swallowed so that cleanup cannot hide the result
                // of validation.
                File.SetAttributes(tempUIFileName, File.GetAttributes(tempUIFileName) & ~FileAttributes.ReadOnly);
                File.Delete(tempUIFileName);
              }
              catch (NotSupportedException)
              {
                ;
              }
              catch (ArgumentException)
              {
                ;
              }
              catch (IOException)
              {
                ;
              }
              catch (UnauthorizedAccessException)
              {
                ;
              }
              catch (SecurityException)
              {
                ;
              }
            }
          }
        }

        logger.WriteLine(Resources.Build_ValidatingProject);
        OnAsyncProgressChanged(1, Resources.Build_ValidatingProject);

        // Validate runs all the rules above. On failure the exception message carries the full
        // broken-rules text, including per-action details.
        if (!this.Validate())
        {
          throw new InvalidOperationException(
            string.Format(CultureInfo.CurrentCulture, Resources.Build_Invalid, this.CreateBrokenRulesText(true)));
        }

        checkAsyncCanceled();

        // Validate conditions
        validateConditions(logger, 1, 3);

        checkAsyncCanceled();

        logger.WriteLine(Resources.Build_SavingProject);
        OnAsyncProgressChanged(4, Resources.Build_SavingProject);
        // The project must have a file before the update files are generated; EnsureSaved throws
        // if the user does not save.
        this.EnsureSaved();

        checkAsyncCanceled();

        try
        {
          logger.WriteLine(Resources.Build_CreatingUpdateXml);
          OnAsyncProgressChanged(6, Resources.Build_CreatingUpdateXml);

          DirectoryInfo buildInfo = null;
          try
          {
            buildInfo = getBuildDirectory(logger, 6, 1);

            checkAsyncCanceled();

            int prebuildProgressAmount = 7;
            int buildProgressAmount = 56;
            int compileProgressAmount = 30;
            // Writes Update.xml and the payload into the build directory, filling the 7–63
            // progress band.
            this.createUpdateXml(logger, updateVersion, buildInfo.FullName, resolveHandler, true, prebuildProgressAmount, buildProgressAmount);

            checkAsyncCanceled();

            logger.WriteLine(Resources.Build_CompilingPackage);
            OnAsyncProgressChanged(prebuildProgressAmount + buildProgressAmount, Resources.Build_CompilingPackage);

            string tempZipFileName = Path.GetTempFileName();
            // The compressor may report the same or a lower percentage many times, so only
            // strictly increasing values are forwarded.
            int lastZipProgressPercent = -1;
            ZProgressCallback zipProgress = delegate (long compressedBytes, long totalBytes)
            {
              if (totalBytes > 0)
              {
                // Maps compressed bytes onto the 30-point band after 63. Halfway through 1000
                // bytes gives 63 + (500 * 30 / 1000) = 78. The result is clamped to 0–100, and the
                // totalBytes > 0 check avoids dividing by zero on an empty folder.
                long progress = prebuildProgressAmount + buildProgressAmount + ((compressedBytes * compileProgressAmount) / totalBytes);
                int progressNumber = (int)Math.Max(0, Math.Min(100, progress));
                if (progressNumber > lastZipProgressPercent)
                {
                  lastZipProgressPercent = progressNumber;
                  OnAsyncProgressChanged(progressNumber, Resources.Build_CompilingPackage);
                }
              }
            };

            // Handed to the compressor so that cancellation can also interrupt a long compression,
            // through the exception checkAsyncCanceled throws.
            ThreadStart procCheckCallback = delegate ()
            {
              checkAsyncCanceled();
            };

            bool forceCompressAll;
            string[] forceCompressedFileNames;
            // For KJUpdate and LannoRexManager packages only the listed engine files and Update.xml
            // are always compressed; other types compress every file unless uncompressed files are
            // allowed.
            if (this.UpdateType == UpdateType.KJUpdate || this.UpdateType == UpdateType.LannoRexManager)
            {
              forceCompressAll = false;
              forceCompressedFileNames = new string[] { "Update.xml",
                "Ralbevio.LannoRex.Update.Engine.UI.exe", "Ralbevio.LannoRex.Update.Engine.UI.exe.config",
                "Ralbevio.LannoRex.Update.Engine.dll", "Ralbevio.LannoRex.Update.Engine.Core.dll", "Ralbevio.LannoRex.Update.Engine.resources.dll",
                "Ralbevio.LannoRex.Update.Engine.UI.resources.dll", UacLauncherFileName,
                "System.Resources.Extensions.dll", "System.Memory.dll", "System.Runtime.CompilerServices.Unsafe.dll" };
            }
            else
            {
              forceCompressAll = !this.mAllowUncompressedFiles;
              forceCompressedFileNames = null;
            }

            checkAsyncCanceled();

            CompressionUtility.CompressFolder(buildInfo.FullName, tempZipFileName, true, zipProgress,
              procCheckCallback, forceCompressAll, forceCompressedFileNames);

            checkAsyncCanceled();

            logger.WriteLine(Resources.Build_SigningPackage);
            OnAsyncProgressChanged(93, Resources.Build_SigningPackage);
            byte[] hashData;
            // Signs the finished archive: the RSA key pair comes from the project's XML KeyPair,
            // and SignData hashes the file stream with SHA-1. The signature is stored in base64 in
            // the directory entry.
            using (RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider())
            {
              rsaProvider.FromXmlString(this.KeyPair);
              using (Stream fileStream = File.Open(tempZipFileName, FileMode.Open))
              {
                using (SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider())
                {
                  hashData = rsaProvider.SignData(fileStream, sha1);
                }
              }
            }

            byte[] uacLauncherHash;
            using (SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider())
            {
              // A SHA-1 hash of the UAC launcher bytes is stored in base64 next to the package
              // signature.
              uacLauncherHash = sha1.ComputeHash(this.mUacLauncherData);
            }

            checkAsyncCanceled();

            long package_Size = new FileInfo(tempZipFileName).Length;

            logger.WriteLine(Resources.Build_UpdatingDirector);
            OnAsyncProgressChanged(94, Resources.Build_UpdatingDirector);

            logger.WriteLine(Resources.Build_Finishing);
            OnAsyncProgressChanged(98, Resources.Build_Finishing);

            // Size is shown in whole kilobytes using integer division; 1500 bytes logs as 1.
            logger.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.Build_CompleteFormat, package_Size / 1024));

            // Save the local version we built with
            if (!string.IsNullOrEmpty(this.SaveLocation))
            {
              // The project is saved again after a successful build, when a save location exists.
              this.SaveUpdateProject(this.SaveLocation);
            }

            OnAsyncProgressChanged(100, Resources.Build_Complete);

            string resultRichSummary;
            IList<TranslatedTextItem> resultRichSummaryTranslations;
            if (this.UseRichSummaries)
            {
              resultRichSummary = this.CurrentRichSummary;
              resultRichSummaryTranslations = UpdateDirectory.GetTranslatedTextsFromTable(this.TranslatedRichSummaries);
            }
            else
            {
              resultRichSummary = null;
              resultRichSummaryTranslations = null;
            }

            // Only the first publish location supplies ACL data. Without an ACL manager the mode
            // falls back to default(AccessMode) and the lists to null.
            UpdateDirectoryUpdate upd = new UpdateDirectoryUpdate(updateVersion, this.CurrentPlainSummary,
              UpdateDirectory.GetTranslatedTextsFromTable(this.TranslatedPlainSummaryTexts),
              resultRichSummary, resultRichSummaryTranslations, this.CurrentCustomData,
              this.Targets, isTest, allowChaining, forceElevationMode, this.mBuildingCreateDate,
              Convert.ToBase64String(hashData), package_Size,
              Convert.ToBase64String(uacLauncherHash),
              mPublishLocations[0].ServerACLManager != null ? (AccessMode)mPublishLocations[0].ServerACLManager.Mode : default(AccessMode),
              mPublishLocations[0].ServerACLManager?.Lists);

            return new BuiltUpdateInfo(upd, tempZipFileName);
          }
          finally
          {
            // The build directory is always removed, whether the build succeeded, failed or was
            // canceled; only the temp archive survives a successful build.
            if (buildInfo != null)
              deleteRecursive(buildInfo);
          }
        }
        catch (AsyncCanceledException)
        {
          // Cancellation is not an error here: the caller gets null instead of an exception.
          return null;
        }
      }
      finally
      {
        this.mBuildingUpdateVersion = null;
        this.mBuildingCreateDate = DateTime.MinValue;
        this.mCancelCheckCallback = null;
      }
    }

    /// <summary>
    /// Uses a fixed per-application folder under the temp path,
    /// %TEMP%\MakeUpdate\&lt;ApplicationId&gt;, so leftovers from an earlier build of the same
    /// application are wiped first.
    /// </summary>
    private DirectoryInfo getBuildDirectory(BuildLogger logger, int progressStart, int progressAmount)
    {
      OnAsyncProgressChanged(progressStart);
      string tempBuildDirName = Path.Combine(Path.GetTempPath(), @"MakeUpdate\" + this.ApplicationId.ToString());
      logger.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.Build_CreatingTempDirectoryFormat, tempBuildDirName));

      if (Directory.Exists(tempBuildDirName))
      {
        try
        {
          Directory.Delete(tempBuildDirName, true);
        }
        catch (UnauthorizedAccessException)
        {
          // For read-only files
          this.deleteRecursive(new DirectoryInfo(tempBuildDirName));
        }

        // Deletion can finish slightly after the call returns, so this waits up to 10 × 100 ms,
        // one second in total, before creating the directory again.
        for (int i = 0; Directory.Exists(tempBuildDirName) && i < 10; i++)
        {
          Thread.Sleep(100);
        }
      }

      DirectoryInfo buildInfo = Directory.CreateDirectory(tempBuildDirName);

      OnAsyncProgressChanged(progressStart + progressAmount);
      return buildInfo;
    }

    /// <summary>
    /// Parses every condition on non-skipped builders and logs each failure, so one build reports
    /// all bad conditions. It then throws once at the end if any failed.
    /// </summary>
    private void validateConditions(BuildLogger logger, int progressStart, int progressAmount)
    {
      bool valid = true;
      int trueActionIndex = 0;

      logger.WriteLine(Resources.Build_Log_CheckingConditions);
      OnAsyncProgressChanged(progressStart);

      try
      {
        logger.Indent();

        for (int actionListIndex = 0; actionListIndex < mActionListSet.Count; actionListIndex++)
        {
          var actionList = mActionListSet[actionListIndex];

          for (int builderIndex = 0; builderIndex < actionList.ActionBuilders.Count; builderIndex++)
          {
            checkAsyncCanceled();

            var builder = actionList.ActionBuilders[builderIndex];
            if (!actionList.ActionBuilders.IsBuilderSkipped(builder))
            {
              // This number runs on across all lists rather than restarting for each list, so log
              // messages number actions project-wide among non-skipped builders.
              trueActionIndex++;

              if (actionList.ActionBuilders.UseCondition(builder))
              {
                string condition = actionList.ActionBuilders.Condition(builder);
                try
                {
                  Ralbevio.LannoRex.Update.Engine.Conditionals.ExpressionBuilder.Build(new ParsingContext(), new Tokenizer(condition));
                }
                catch (Exception ex)
                {
                  // Severe runtime exceptions are rethrown; every other parse failure only marks
                  // the project invalid and is logged.
                  if (ex is OutOfMemoryException || ex is ThreadAbortException || ex is StackOverflowException)
                    throw;

                  valid = false;
                  // Newlines in the parser message become spaces so that each error stays on one
                  // log line.
                  logger.WriteLine(string.Format(CultureInfo.CurrentCulture, Resources.Build_Error_ConditionErrorFormat,
                    getActionListHeaderDisplayText(actionList), trueActionIndex, ex.Message.Replace('\n', ' ').Replace('\r', ' ')));
                }
              }
            }

            // Both divisions run only inside loops whose counts are at least 1, so an empty set of
            // lists or an empty list never divides by zero. The arithmetic is integer, so small
            // progress ranges often repeat the same value.
            OnAsyncProgressChanged(progressStart + ((actionListIndex + 1) * progressAmount / mActionListSet.Count) +
              ((builderIndex + 1) * progressAmount / actionList.ActionBuilders.Count / mActionListSet.Count));
          }

          OnAsyncProgressChanged(progressStart + ((actionListIndex + 1) * progressAmount / mActionListSet.Count));
        }
      }
      finally
      {
        // Unindent sits in finally so the logger's indentation stays balanced even when
        // cancellation throws out of the loop.
        logger.Unindent();
      }

      if (!valid)
      {
        throw new InvalidOperationException(Resources.InvalidOperationException_FoundInvalidCondition);
      }
    }

    private static string getActionListHeaderDisplayText(ProjectActionList list)
    {
      return GetActionListHeaderDisplayText(list.Name);
    }

    /// <summary>
    /// A null or empty list name gets the default header; any other name is inserted into the
    /// header format.
    /// </summary>
    internal static string GetActionListHeaderDisplayText(string listName)
    {
      if (string.IsNullOrEmpty(listName))
        return Resources.Project_ActionListDefaultHeader;

      return string.Format(CultureInfo.CurrentCulture, Resources.Project_ActionListHeaderFormat, listName);
    }

    /// <summary>
    /// For each extra language, copies the engine's satellite resource assemblies, when a resource
    /// package for that culture name is known. Unknown languages are skipped silently, but progress
    /// still advances by one step per language.
    /// </summary>
    private void copyEngineResourceAssemblies(string directoryName, BuildLogger logger, int progressStart, int progressAmount)
    {
      logger.WriteLine(Resources.Build_CopyResources_CopyingAll);
      OnAsyncProgressChanged(progressStart, Resources.Build_CopyResources_CopyingAll);

      try
      {
        logger.Indent();

        int i = 0;
        foreach (var culture in this.mExtraLanguages)
        {
          LockedFile file;
          if (UpdateProject.mKnownResources.TryGetValue(culture.Name, out file))
          {
            string messageText = string.Format(CultureInfo.CurrentCulture, Resources.Build_CopyResources_CopyingLanguage,
              culture.DisplayName);
            logger.WriteLine(messageText);
            copyLanguageResources(culture, file, directoryName);
          }

          i++;
          OnAsyncProgressChanged(progressStart + (i * progressAmount / mExtraLanguages.Count));
        }
      }
      finally
      {
        logger.Unindent();
      }
    }

    /// <summary>
    /// Extracts only the expected resource assemblies from the language's archive into a subfolder
    /// named after the culture, such as "de-DE". Matching by entry name is case-insensitive. Since
    /// Add throws on a repeated key, the expected names must be distinct when case is ignored.
    /// </summary>
    private static void copyLanguageResources(CultureInfo culture, LockedFile file, string directoryName)
    {
      using (Stream stream = file.OpenReadableStream())
      using (ZReader zip = new ZReader(stream))
      {
        Dictionary<string, object> files = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        foreach (string assemblyFileName in mExpectedResourceAssemblies)
        {
          files.Add(assemblyFileName, null);
        }

        string languageDirectory = Path.Combine(directoryName, culture.Name);
        Directory.CreateDirectory(languageDirectory);
        foreach (ZEntry entry in zip.Entries)
        {
          if (files.ContainsKey(entry.Name))
          {
            entry.ExtractToDirectory(languageDirectory);
          }
        }
      }
    }

    /// <summary>
    /// Deletes depth-first: the files in each directory are deleted, with their read-only flags
    /// cleared, then each subdirectory, and last the directory itself, which is empty by then.
    /// </summary>
    private void deleteRecursive(DirectoryInfo directoryInfo)
    {
      foreach (var file in directoryInfo.GetFiles())
      {
        // remove read-only from the file.
        file.Attributes &= ~FileAttributes.ReadOnly;
        file.Delete();
      }

      foreach (var dir in directoryInfo.GetDirectories())
      {
        this.deleteRecursive(dir);
      }

      directoryInfo.Delete();
    }


    /// <summary>
    /// Generates the update files into buildPath without compressing, signing or checking for
    /// cancellation. The false argument selects the non-package mode of createUpdateXml, and
    /// progress spans the full 0–100 range. The build version and date fields are set only for the
    /// duration of the call.
    /// </summary>
    internal void CreateUpdateXml(Version updateVersion, string buildPath, ResolveEventHandler resolveHandler)
    {
      try
      {
        this.mBuildingUpdateVersion = updateVersion;
        this.mBuildingCreateDate = DateTime.UtcNow;
        this.createUpdateXml(new BuildLogger(this), updateVersion, buildPath, resolveHandler, false, 0, 100);
      }
      finally
      {
        this.mBuildingUpdateVersion = null;
        this.mBuildingCreateDate = DateTime.MinValue;
      }
    }
  }
}
