/*
 * Lets the user edit an update project's version, target versions, per-language summary, custom
 * data and forced elevation mode as one wizard page. OnShowing takes the shared "Project", and
 * initialize copies its values into the m-fields (loadFromProject) and then into the controls
 * (showAll). Event handlers change only the fields, and saveToProject writes back whatever differs
 * on hide, on moving to the next page, before either settings dialog opens, and on dispose.
 * Summary editor text reaches the fields only through saveSummary, once entering the editor has
 * set mNeedsSummarySave. mIsUpdating and mIsShowingVersionsToUpdate keep handlers from reacting
 * while the page sets controls itself.
 */
using System;
using MSDN.Html.Editor;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
   using Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties;

   internal partial class BuildSettingsPage : BuildWizardPage
   {
      /// <summary>
      /// Null until initialize receives a project and again after uninitialize, so handlers and
      /// saveToProject check it before touching project data.
      /// </summary>
      private UpdateProject mProject;
      private Version mUpdateVersion;
      /// <summary>
      /// Cleared by txtVersion_TextChanged whenever the text does not parse, and OnMovingToNextPage
      /// refuses to advance while it is false.
      /// </summary>
      private bool mUpdateVersionIsValid;
      private PublishVersionMode mVersionMode;
      private UpdateTargetMode mTargetMode;
      /// <summary>
      /// A working copy of the project's targets, so the edit dialog can replace it without
      /// changing the project before saveToProject runs.
      /// </summary>
      private System.Collections.ObjectModel.Collection<TargetVersion> mTargets;
      private bool mUpdateAllVersions;
      private string mVersionSourceFileName;
      /// <summary>
      /// An empty string selects the base (default-language) summary; otherwise it holds the
      /// culture name used as the key into the translation dictionaries.
      /// </summary>
      private string mCurrentLanguage;
      /// <summary>
      /// Set when the summary editor is entered, so saveSummary reads text back from the editor
      /// only when the user may have changed it.
      /// </summary>
      private bool mNeedsSummarySave;
      private string mBasePlainSummary;
      private string mBaseRichSummary;
      private TranslatedTextDictionary mPlainSummaryTranslations;
      private TranslatedTextDictionary mRichSummaryTranslations;
      private string mCustomData;
      private ForceElevationMode mForceElevationMode;
      /// <summary>
      /// The spell-check dictionary in effect before showSummary switched it to the page language;
      /// uninitialize puts it back.
      /// </summary>
      private string mOriginalDictionary;
      /// <summary>
      /// Blocks the language combo and summary editor handlers while showSummaryLanguages
      /// repopulates them.
      /// </summary>
      private bool mIsUpdating;
      /// <summary>
      /// Lets the target radio buttons' CheckedChanged handlers ignore the changes that
      /// showVersionsToUpdate makes itself.
      /// </summary>
      private bool mIsShowingVersionsToUpdate;

      public BuildSettingsPage()
      {
         InitializeComponent();
      }

      internal override void HandleAcceptButtonChanged()
      {
         richSummary.HandleAcceptButtonChanged();
      }

      protected override void OnShowing(EventArgs e)
      {
         base.OnShowing(e);
         richSummary.OverrideAcceptButton(OwnerForm);

         // The expander state is restored from the saved user preference each time the page is
         // shown.
         if(Utilities.UserPreferences.ShowUpdateSettingDetails)
         {
            showExtraOptions();
         }
         else
         {
            hideExtraOptions();
         }

         // initialize does nothing for a null project, leaving the page empty.
         initialize(this.GetSharedDataOrDefault<UpdateProject>("Project"));
      }

      protected override void OnShown(EventArgs e)
      {
         base.OnShown(e);

         // Selecting the whole version text means typing replaces it rather than appending to it.
         txtVersion.SelectAll();
         txtVersion.Focus();
      }

      protected override void OnHidden(EventArgs e)
      {
         base.OnHidden(e);

         // The save must run before uninitialize, because uninitialize clears mProject and
         // saveToProject writes nothing to the project without it.
         saveToProject();
         uninitialize();
      }

      protected override void OnMovingToNextPage(GetPageEventArgs e)
      {
         base.OnMovingToNextPage(e);

         // With an invalid version e.Page is left unset, and the project is not saved on this
         // path.
         if(!mUpdateVersionIsValid)
         {
            MessageBox.Show(this, Resources.Error_InvalidUpdateVersion, Resources.LannoRexUpdate, MessageBoxButtons.OK,
               MessageBoxIcon.None, MessageBoxDefaultButton.Button1, Utilities.MsgBoxOptions(this));
         }
         else
         {
            saveToProject();
            e.Page = this.GetPage<PublishSettingsPage>();
         }
      }

      private void initialize(UpdateProject project)
      {
         if(project != null)
         {
            mProject = project;
            // Captured here because showSummary overwrites the global spell-check dictionary to
            // match the selected language.
            mOriginalDictionary = SpellCheckHelper.CurrentSettings.Dictionary;
            loadFromProject();
            showAll();
         }
      }

      private void uninitialize()
      {
         if(mProject != null)
         {
            SpellCheckHelper.CurrentSettings.Dictionary = mOriginalDictionary;
            mProject = null;
         }
      }

      private void loadFromProject()
      {
         mProject.ResetLinkedVersion();

         richSummary.BodyFont = HtmlFontConversion.HtmlFontFromSettings(mProject.DefaultRichTextSettings);
         richSummary.UsingRichText = mProject.UseRichSummaries;

         // The loaded version is taken as valid until the user edits the text box.
         mUpdateVersion = mProject.PublishVersion;
         mUpdateVersionIsValid = true;

         mVersionMode = mProject.PublishVersionMode;
         mVersionSourceFileName = mProject.PublishVersionSourceFile;

         // The elevation mode is carried in the wizard's shared data rather than the project, so
         // it survives moving between pages; without an entry it falls back to Default.
         if(SharedData.ContainsKey("ForceElevationMode"))
         {
            mForceElevationMode = (ForceElevationMode)(SharedData["ForceElevationMode"]);
         }
         else
         {
            mForceElevationMode = ForceElevationMode.Default;
         }

         mTargetMode = mProject.TargetMode;

         mTargets = new System.Collections.ObjectModel.Collection<TargetVersion>(mProject.Targets);
         // True for an empty list or a single all-versions entry; for example, targets [1.0, 2.0]
         // give false.
         mUpdateAllVersions = mTargets.Count == 0 || (mTargets.Count == 1 && mTargets[0].IsAllVersions);

         mPlainSummaryTranslations = new TranslatedTextDictionary(mProject);

         if(mProject.UseRichSummaries)
         {
            mRichSummaryTranslations = new TranslatedTextDictionary(mProject);
         }
         else
         {
            mRichSummaryTranslations = null;
         }

         mBasePlainSummary = mProject.CurrentPlainSummary;

         if(mProject.UseRichSummaries)
         {
            mBaseRichSummary = mProject.CurrentRichSummary;
         }
         else
         {
            mBaseRichSummary = null;
         }

         // Only extra languages get translation entries; the default language lives in
         // mBasePlainSummary and mBaseRichSummary.
         foreach(var language in mProject.ExtraLanguages)
         {
            mPlainSummaryTranslations[language.Name] = mProject.TranslatedPlainSummaryTexts[language.Name];
            if(mProject.UseRichSummaries)
            {
               mRichSummaryTranslations[language.Name] = mProject.TranslatedRichSummaries[language.Name];
            }
         }

         mCustomData = mProject.CurrentCustomData;
      }

      private void saveToProject()
      {
         // Written to shared data even when no project is loaded, so the choice carries over
         // regardless of mProject.
         SharedData["ForceElevationMode"] = mForceElevationMode;

         if(mProject != null)
         {
            // Each project property is assigned only when it differs from the page value.
            if(mProject.PublishVersionMode != mVersionMode)
            {
               mProject.PublishVersionMode = mVersionMode;
            }

            // The version is written only in Direct mode; in the other mode the text box is
            // read-only and shows the project's version.
            if(mVersionMode == PublishVersionMode.Direct)
            {
               mProject.PublishVersion = mUpdateVersion;
            }

            if(mProject.TargetMode != mTargetMode)
            {
               mProject.TargetMode = mTargetMode;
            }

            // Decides whether the target list changed: either side is "everything" while the other
            // is not, or the counts differ.
            var projectUpdatesEverything = mProject.Targets.Count == 0 ||
                                           (mProject.Targets.Count == 1 && mProject.Targets[0].IsAllVersions);
            var changedUpdatedVersions = mUpdateAllVersions != projectUpdatesEverything ||
                                         mTargets.Count != mProject.Targets.Count;

            if(!changedUpdatedVersions)
            {
               // Counts are equal here, so entries are compared pairwise by index; for example,
               // [1.0, 2.0+] against [1.0, 2.0] differs at index 1 on IncludeAllGreater.
               for(var i = mTargets.Count - 1; i >= 0; --i)
               {
                  if(mProject.Targets[i].Version != mTargets[i].Version
                     || mProject.Targets[i].IncludeAllGreater != mTargets[i].IncludeAllGreater)
                  {
                     changedUpdatedVersions = true;
                     break;
                  }
               }
            }

            if(changedUpdatedVersions)
            {
               // On any change the project list is rebuilt: a single AllVersions entry stands for
               // "all versions", otherwise the working targets are copied in order.
               mProject.Targets.Clear();
               if(mUpdateAllVersions)
               {
                  mProject.Targets.Add(TargetVersion.AllVersions);
               }
               else
               {
                  foreach(var item in mTargets)
                  {
                     mProject.Targets.Add(item);
                  }
               }
            }

            if(mProject.CurrentCustomData != mCustomData)
            {
               mProject.CurrentCustomData = mCustomData;
            }

            // Must run before the summary comparisons below so the editor's latest text is in the
            // fields being written out.
            saveSummary();

            if(mProject.CurrentPlainSummary != mBasePlainSummary)
            {
               mProject.CurrentPlainSummary = mBasePlainSummary;
            }

            if(mProject.CurrentRichSummary != mBaseRichSummary)
            {
               mProject.CurrentRichSummary = mBaseRichSummary;
            }

            foreach(var item in mPlainSummaryTranslations)
            {
               if(mProject.TranslatedPlainSummaryTexts[item.Key] != item.Value)
               {
                  mProject.TranslatedPlainSummaryTexts[item.Key] = item.Value;
               }
            }

            if(mRichSummaryTranslations != null)
            {
               foreach(var item in mRichSummaryTranslations)
               {
                  if(mProject.TranslatedRichSummaries[item.Key] != item.Value)
                  {
                     mProject.TranslatedRichSummaries[item.Key] = item.Value;
                  }
               }
            }
            else
            {
               // With rich summaries turned off, every extra language's rich translation is set to
               // an empty string.
               foreach(var item in mProject.ExtraLanguages)
               {
                  mProject.TranslatedRichSummaries[item.Name] = string.Empty;
               }
            }
         }
      }

      private void saveSummary()
      {
         // Nothing to read back unless the editor was entered since the last showSummary or save.
         if(!mNeedsSummarySave)
            return;

         // The wait cursor goes on the containing form, or on the page itself when it is not
         // inside a form, and the finally restores the previous cursor.
         System.Windows.Forms.Control owner = FindForm();
         if(owner == null)
         {
            owner = this;
         }
         Control control = owner;
         var savedCursor = control.Cursor;

         try
         {
            control.Cursor = Cursors.WaitCursor;

            if(mProject != null)
            {
               if(mProject.UseRichSummaries)
               {
                  // The editor text is stored under the base summary or under the current
                  // language, depending on which one the combo selects.
                  if(string.IsNullOrEmpty(mCurrentLanguage))
                  {
                     mBaseRichSummary = richSummary.GetRichText();
                  }
                  else
                  {
                     mRichSummaryTranslations[mCurrentLanguage] = richSummary.GetRichText();
                  }
               }
               else
               {
                  // When the project no longer uses rich summaries, any rich text held by the page
                  // is dropped.
                  mBaseRichSummary = null;
                  mRichSummaryTranslations = null;
               }

               if(string.IsNullOrEmpty(mCurrentLanguage))
               {
                  mBasePlainSummary = richSummary.GetPlainText();
               }
               else
               {
                  mPlainSummaryTranslations[mCurrentLanguage] = richSummary.GetPlainText();
               }
            }

            // Cleared only after a successful read, so an exception leaves the flag set and the
            // next call tries again.
            mNeedsSummarySave = false;
         }
         finally
         {
            control.Cursor = savedCursor;
         }
      }

      private void showAll()
      {
         // A null version leaves whatever text the box already holds.
         if(mUpdateVersion != null)
         {
            txtVersion.Text = mUpdateVersion.ToString();
         }

         // Direct mode lets the user type the version; otherwise the version box is read-only and
         // the auto-version panel shows the source file name.
         if(mVersionMode == PublishVersionMode.Direct)
         {
            txtVersion.ReadOnly = false;
            pnlAutoVersion.Visible = false;
            pnlManualVersion.Visible = true;
         }
         else
         {
            txtVersion.ReadOnly = true;
            txtAutoVersion.Text = mVersionSourceFileName;
            pnlAutoVersion.Visible = true;
            pnlManualVersion.Visible = false;
         }

         showVersionsToUpdate();
         showSummaryLanguages();
         txtCustomData.Text = mCustomData;

         // Checking the radio button raises its handler, which sets mForceElevationMode to the
         // same value; any mode not listed shows as the client setting.
         if(mForceElevationMode == ForceElevationMode.NoElevation)
         {
            rdoForceElevationNoElevation.Checked = true;
         }
         else if(mForceElevationMode == ForceElevationMode.Uac)
         {
            rdoForceElevationUac.Checked = true;
         }
         else if(mForceElevationMode == ForceElevationMode.Service)
         {
            rdoForceElevationService.Checked = true;
         }
         else
         {
            rdoForceElevationClientSetting.Checked = true;
         }
      }

      private void showVersionsToUpdate()
      {
         try
         {
            // Set inside the try so the finally always clears it, even if formatting throws.
            mIsShowingVersionsToUpdate = true;

            if(mTargetMode == UpdateTargetMode.PreviousPublishVersions)
            {
               if(mUpdateAllVersions)
               {
                  txtVersionsToUpdate.Text = TargetVersion.AllVersions.Text;
                  rdoAllVersions.Checked = true;
               }
               else
               {
                  // Reached when mUpdateAllVersions is false but the list still means everything,
                  // which shows the all-versions text with the specific-versions button checked.
                  if(mTargets.Count == 0 || (mTargets.Count == 1 && mTargets[0].IsAllVersions))
                  {
                     txtVersionsToUpdate.Text = TargetVersion.AllVersions.Text;
                  }
                  else
                  {
                     var sb = new System.Text.StringBuilder();
                     // Targets are listed in reverse order; for example [1.0, 2.0 with
                     // IncludeAllGreater] shows the 2.0 greater-than format, the delimiter, then
                     // the 1.0 direct format.
                     for(var i = mTargets.Count - 1; i >= 0; --i)
                     {
                        if(sb.Length > 0)
                        {
                           sb.Append(Resources.TargetVersionList_Delimiter);
                        }
                        if(mTargets[i].IncludeAllGreater)
                        {
                           sb.AppendFormat(CultureInfo.CurrentCulture,
                              Resources.TargetVersionList_GreaterThanFormat,
                              mTargets[i].Version);
                        }
                        else
                        {
                           sb.AppendFormat(CultureInfo.CurrentCulture, Resources.TargetVersionList_DirectFormat,
                              mTargets[i].Version);
                        }
                     }
                     txtVersionsToUpdate.Text = sb.ToString();
                  }
                  rdoSpecificVersions.Checked = true;
               }
            }
            else
            {
               // In any target mode other than PreviousPublishVersions the text box shows the
               // latest published version.
               txtVersionsToUpdate.Text = Resources.BuildWizard_LastPublishedVersion;
               rdoLastVersion.Checked = true;
            }
         }
         finally
         {
            mIsShowingVersionsToUpdate = false;
         }
      }

      private void showSummaryLanguages()
      {
         try
         {
            mIsUpdating = true;
            // The language controls appear only when the project has at least one extra language.
            lblCurrentLanguage.Visible = cboCurrentLanguage.Visible = btnLanguages.Visible =
               mProject.ExtraLanguages.Count > 0;

            try
            {
               cboCurrentLanguage.BeginUpdate();

               // With no extra languages the base summary is shown; with exactly one, that
               // language is preselected; with several, the previous selection is kept if it still
               // exists.
               if(mProject.ExtraLanguages.Count == 0)
               {
                  mCurrentLanguage = string.Empty;
               }
               else if(mProject.ExtraLanguages.Count == 1)
               {
                  mCurrentLanguage = mProject.ExtraLanguages[mProject.ExtraLanguages.Count - 1].Name;
               }

               cboCurrentLanguage.Items.Clear();
               // Index 0 is always the default-language entry, which the fallback below relies on.
               cboCurrentLanguage.Items.Add(CultureListSpecialItem.DefaultLanguageItem);
               foreach(var item in mProject.ExtraLanguages)
               {
                  cboCurrentLanguage.Items.Add(new CultureListItemWrapper(item));
                  if(String.Compare(item.Name, mCurrentLanguage, StringComparison.OrdinalIgnoreCase) == 0)
                  {
                     cboCurrentLanguage.SelectedIndex = cboCurrentLanguage.Items.Count - 1;
                  }
               }

               // Covers a previous language that the project no longer has, for example after one
               // is removed in the localization settings.
               if(string.IsNullOrEmpty(mCurrentLanguage) || cboCurrentLanguage.SelectedIndex == -1)
               {
                  mCurrentLanguage = string.Empty;
                  cboCurrentLanguage.SelectedIndex = 0;
               }

               showSummary();
            }
            finally
            {
               cboCurrentLanguage.EndUpdate();
            }
         }
         finally
         {
            mIsUpdating = false;
         }
      }

      private void showSummary()
      {
         // Rich text is preferred when present; an empty rich summary falls back to loading the
         // plain text into the editor.
         if(mProject.UseRichSummaries)
         {
            if(string.IsNullOrEmpty(mCurrentLanguage))
            {
               if(!string.IsNullOrEmpty(mBaseRichSummary))
               {
                  this.richSummary.SetRichText(mBaseRichSummary);
               }
               else
               {
                  this.richSummary.SetPlainText(mBasePlainSummary);
               }
            }
            else
            {
               if(mRichSummaryTranslations != null && !string.IsNullOrEmpty(mRichSummaryTranslations[mCurrentLanguage]))
               {
                  this.richSummary.SetRichText(mRichSummaryTranslations[mCurrentLanguage]);
               }
               else
               {
                  this.richSummary.SetPlainText(mPlainSummaryTranslations[mCurrentLanguage]);
               }
            }
         }
         else
         {
            if(string.IsNullOrEmpty(mCurrentLanguage))
            {
               this.richSummary.SetPlainText(mBasePlainSummary);
            }
            else
            {
               this.richSummary.SetPlainText(mPlainSummaryTranslations[mCurrentLanguage]);
            }
         }

         // Spell-check dictionary order: the selected language, else the first extra language,
         // else en-US; with no match the setting is cleared to null.
         SpellCheckDictionary dictionary = null;
         if(!string.IsNullOrEmpty(mCurrentLanguage))
         {
            dictionary = SpellCheckHelper.FindCultureDictionary(mCurrentLanguage, false);
         }
         else if(mProject.ExtraLanguages.Count > 0)
         {
            dictionary = SpellCheckHelper.FindCultureDictionary(mProject.ExtraLanguages[0].Name, false);
         }
         else
         {
            dictionary = SpellCheckHelper.FindCultureDictionary("en-US", false);
         }

         if(dictionary != null)
         {
            SpellCheckHelper.CurrentSettings.Dictionary = dictionary.FileName;
         }
         else
         {
            SpellCheckHelper.CurrentSettings.Dictionary = null;
         }

         // Text just loaded matches the fields, so no save is needed until the editor is entered
         // again.
         mNeedsSummarySave = false;
      }

      private void cboCurrentLanguage_SelectedIndexChanged(object sender, EventArgs e)
      {
         if(mIsUpdating)
            return;

         // The outgoing language's text must be saved before mCurrentLanguage changes, or it would
         // be stored under the new language's key.
         saveSummary();

         if(cboCurrentLanguage.SelectedIndex != -1)
         {
            if(cboCurrentLanguage.SelectedItem == CultureListSpecialItem.DefaultLanguageItem)
            {
               mCurrentLanguage = string.Empty;
            }
            else
            {
               mCurrentLanguage = ((CultureListItemWrapper)cboCurrentLanguage.SelectedItem).Culture.Name;
            }
            showSummary();
         }
      }

      private void textBox_Enter(object sender, EventArgs e)
      {
         ((TextBox)sender).SelectAll();
      }

      private void richSummary_Enter(object sender, EventArgs e)
      {
         if(mIsUpdating)
            return;

         // Entering the editor is taken as a possible edit, so the text is read back on the next
         // save or language switch.
         mNeedsSummarySave = true;
      }

      private void txtCustomData_TextChanged(object sender, EventArgs e)
      {
         if(mIsUpdating)
            return;

         if(mProject != null)
         {
            mCustomData = txtCustomData.Text;
         }
      }

      private void txtVersion_TextChanged(object sender, EventArgs e)
      {
         // The flag is false until parsing succeeds; on failure mUpdateVersion keeps the last
         // valid value. For example "1.2" parses, "1" throws ArgumentException, and "1.x" throws
         // FormatException.
         mUpdateVersionIsValid = false;
         try
         {
            mUpdateVersion = new Version(txtVersion.Text);
            mUpdateVersionIsValid = true;
         }
         catch(ArgumentException)
         {
         }
         catch(FormatException)
         {
         }
         catch(OverflowException)
         {
         }
      }

      private void rdoSpecificVersions_CheckedChanged(object sender, EventArgs e)
      {
         // The enabled state is updated before the guard so it follows programmatic changes too.
         txtVersionsToUpdate.Enabled = rdoSpecificVersions.Checked;

         if(mIsShowingVersionsToUpdate)
            return;

         if(rdoSpecificVersions.Checked)
         {
            mTargetMode = UpdateTargetMode.PreviousPublishVersions;
            showVersionsToUpdate();
         }
      }

      private void rdoAllVersions_CheckedChanged(object sender, EventArgs e)
      {
         if(mIsShowingVersionsToUpdate)
            return;

         // Updated on both check and uncheck, so choosing another option clears
         // mUpdateAllVersions.
         mUpdateAllVersions = rdoAllVersions.Checked;

         if(rdoAllVersions.Checked)
         {
            mTargetMode = UpdateTargetMode.PreviousPublishVersions;
            showVersionsToUpdate();
         }
      }

      private void rdoLastVersion_CheckedChanged(object sender, EventArgs e)
      {
         if(mIsShowingVersionsToUpdate)
            return;

         if(rdoLastVersion.Checked)
         {
            mTargetMode = UpdateTargetMode.LatestRelease;
            showVersionsToUpdate();
         }
      }

      private void btnEditVersionsToUpdate_Click(object sender, EventArgs e)
      {
         if(mProject != null)
         {
            // The dialog starts from the working copy; the result replaces it only on OK, and the
            // all-versions flag is recomputed the same way as in loadFromProject.
            using(var dlgTargets = new BuildTargetsForm(mTargets, mProject))
            {
               if(dlgTargets.ShowDialog(this) == DialogResult.OK)
               {
                  mTargets = new System.Collections.ObjectModel.Collection<TargetVersion>(dlgTargets.GetTargets());
                  mUpdateAllVersions = mTargets.Count == 0 || (mTargets.Count == 1 && mTargets[0].IsAllVersions);

                  showVersionsToUpdate();
               }
            }
         }
      }

      private void txtVersionsToUpdate_TextChanged(object sender, EventArgs e)
      {
         toolTip.SetToolTip(txtVersionsToUpdate, txtVersionsToUpdate.Text);
      }

      private void lnlEditVersionSettings_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
      {
         if(mProject != null)
         {
            // Page edits are saved first so the dialog sees them; after OK the page reloads from
            // the project, since the dialog may change version settings. On cancel the fields keep
            // their values.
            saveToProject();
            using(var dlgSettings =
               new ProjectSettingsForm(mProject, ProjectSettingsTab.Build, null))
            {
               if(dlgSettings.ShowDialog(this) == DialogResult.OK)
               {
                  loadFromProject();
                  showAll();
               }
            }
         }
      }

      private void btnLanguages_Click(object sender, EventArgs e)
      {
         if(mProject != null)
         {
            // Same save, edit, reload sequence as the version settings link, opened on the
            // localization tab so language changes come back through showSummaryLanguages.
            saveToProject();
            using(var dlgSettings =
               new ProjectSettingsForm(mProject, ProjectSettingsTab.Localization, null))
            {
               if(dlgSettings.ShowDialog(this) == DialogResult.OK)
               {
                  loadFromProject();
                  showAll();
               }
            }
         }
      }

      private void rdoForceElevationClientSetting_CheckedChanged(object sender, EventArgs e)
      {
         if(rdoForceElevationClientSetting.Checked)
         {
            mForceElevationMode = ForceElevationMode.Default;
         }
      }

      private void rdoForceElevationNoElevation_CheckedChanged(object sender, EventArgs e)
      {
         if(rdoForceElevationNoElevation.Checked)
         {
            mForceElevationMode = ForceElevationMode.NoElevation;
         }
      }

      private void rdoForceElevationUac_CheckedChanged(object sender, EventArgs e)
      {
         if(rdoForceElevationUac.Checked)
         {
            mForceElevationMode = ForceElevationMode.Uac;
         }
      }

      private void rdoForceElevationService_CheckedChanged(object sender, EventArgs e)
      {
         if(rdoForceElevationService.Checked)
         {
            mForceElevationMode = ForceElevationMode.Service;
         }
         // The warning follows this button in both directions, so it hides when another elevation
         // option is chosen.
         lblServiceElevationWarning.Visible = rdoForceElevationService.Checked;
      }

      private void expExtraOptions_ExpandedChanged(object sender, EventArgs e)
      {
         if(expExtraOptions.Expanded)
         {
            showExtraOptions();
         }
         else
         {
            hideExtraOptions();
         }
      }

      private void showExtraOptions()
      {
         // Each toggle also saves the user preference that OnShowing reads the next time the page
         // is shown.
         expExtraOptions.Expanded = true;
         pnlExtraOptions.Visible = true;
         Utilities.UserPreferences.ShowUpdateSettingDetails = true;
      }

      private void hideExtraOptions()
      {
         expExtraOptions.Expanded = false;
         pnlExtraOptions.Visible = false;
         Utilities.UserPreferences.ShowUpdateSettingDetails = false;
      }
   }
}
