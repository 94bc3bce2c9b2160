/*
 * Shows one update's settings in a read-only panel: its test flag, chaining, elevation mode,
 * access mode, target versions, custom data, and a summary that can be shown in the default
 * language or a translated one. ShowUpdate sets each group's labels by switching their visibility,
 * caches the plain and rich summaries by culture, then rebuilds the language combo box. Changing
 * the combo's selection sets mCurrentCulture and picks which summary to show.
 * SelectedCultureChanged and ControlPositionsChanged are kept in the control's Events list; a host
 * can use the second event with the *LabelTop properties to line up its own labels with these
 * rows. Until ShowUpdate has filled the combo, the SelectedCulture setter does nothing.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Globalization;

#endregion
namespace Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls
{
	internal partial class UpdateComparisonControl : UserControl
	{
		/// <summary>
		/// The update last passed to ShowUpdate; it stays null until that call.
		/// </summary>
		private UpdateDirectoryUpdate mUpdate;
		private string mPlainSummary;
		private string mRichSummary;
		/// <summary>
		/// Filled again on each ShowUpdate call; if two items share a culture, the later item's
		/// text wins.
		/// </summary>
		private Dictionary<CultureInfo, string> mTranslatedPlainSummaries;
		private Dictionary<CultureInfo, string> mTranslatedRichSummaries;
		/// <summary>
		/// A null value means the default, untranslated summary is selected.
		/// </summary>
		private CultureInfo mCurrentCulture;

		/// <summary>
		/// Static key objects for the Events list, so every instance looks up handlers under the
		/// same keys.
		/// </summary>
		private static object SelectedCultureChangedEvent = new object ();
		private static object ControlPositionsChangedEvent = new object ();

		public event EventHandler SelectedCultureChanged
		{
			add
			{
				this.Events.AddHandler (SelectedCultureChangedEvent, value);
			}
			remove
			{
				this.Events.RemoveHandler (SelectedCultureChangedEvent, value);
			}
		}

		public event EventHandler ControlPositionsChanged
		{
			add
			{
				this.Events.AddHandler (ControlPositionsChangedEvent, value);
			}
			remove
			{
				this.Events.RemoveHandler (ControlPositionsChangedEvent, value);
			}
		}

		#region Methods
		public UpdateComparisonControl()
		{
			InitializeComponent();

		}

		public CultureInfo SelectedCulture
		{
			get
			{
				return mCurrentCulture;
			}
			// The setter never assigns mCurrentCulture itself: it moves the combo selection, and
			// the SelectedIndexChanged handler then updates the field and the summary. A culture
			// that is not in the list leaves the selection as it was.
			set
			{
				if (! object.ReferenceEquals (value, mCurrentCulture) && cboCurrentLanguage.Items.Count > 0)
				{
					if (value == null)
					{
						cboCurrentLanguage.SelectedIndex = 0;
						return;
					}

					// Starts at 1 because index 0 holds the default-language item, which is not a
					// CultureListItemWrapper.
					for (int i = 1; i < cboCurrentLanguage.Items.Count; i ++)
					{
						if (((CultureListItemWrapper) cboCurrentLanguage.Items[i]).Culture.Equals (value))
						{
							cboCurrentLanguage.SelectedIndex = i;
							return;
						}
					}
				}
			}
		}

		internal int VersionLabelTop
		{
			get
			{
				return lblAllVersionsSelected.Top;
			}
		}

		/// <summary>
		/// Each *LabelTop value adds a row's Top to a label's offset inside its panel. The summary
		/// and custom-data rows have no label of their own, so they reuse
		/// lblAllVersionsSelected.Top as the offset.
		/// </summary>
		internal int SummaryLabelTop
		{
			get
			{
				return txtSummary.Top + lblAllVersionsSelected.Top;
			}
		}

		internal int CustomDataLabelTop
		{
			get
			{
				return txtCustomData.Top + lblAllVersionsSelected.Top;
			}
		}

		internal int TestingLabelTop
		{
			get
			{
				return pnlTesting.Top + lblIsTest.Top;
			}
		}

		internal int ChainingLabelTop
		{
			get
			{
				return pnlChaining.Top + lblAllowChaining.Top;
			}
		}

		internal int ElevationLabelTop
		{
			get
			{
				return pnlOverrideElevation.Top + lblElevationClientSetting.Top;
			}
		}

		internal int AccessModeLabelTop
		{
			get
			{
				return pnlAccessMode.Top + lblAccessModeApp.Top;
			}
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// Reported once the handle exists, so a host can align to the first layout.
			this.OnControlPositionsChanged(EventArgs.Empty);
		}

		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			base.ScaleControl(factor, specified);
			// Scaling, for example for a DPI change, moves the rows, so listeners are told again.
			OnControlPositionsChanged(EventArgs.Empty);
		}


		/// <summary>
		/// The update must not be null, because its members are read at once. For the test,
		/// chaining and elevation groups, exactly one label ends up visible.
		/// </summary>
		public void ShowUpdate (UpdateDirectoryUpdate update)
		{
			mUpdate = update;
			if (mUpdate.IsTest)
			{
				this.picIsTest.Visible = true;
				this.lblIsTest.Visible = true;
				this.lblNoTest.Visible = false;
			}
			else
			{
				this.picIsTest.Visible = false;
				this.lblIsTest.Visible = false;
				this.lblNoTest.Visible = true;
			}

			if (mUpdate.AllowChaining)
			{
				this.lblAllowChaining.Visible = true;
				this.lblDisableChaining.Visible = false;
			}
			else
			{
				this.lblAllowChaining.Visible = false;
				this.lblDisableChaining.Visible = true;
			}

			#region Set up labels for elevation settings
			if (mUpdate.ForceElevationMode == ForceElevationMode.NoElevation)
			{
				lblElevationClientSetting.Visible = false;
				lblElevationSimple.Visible = true;
				lblElevationUac.Visible = false;
				lblElevationService.Visible = false;
			}
			else if (mUpdate.ForceElevationMode == ForceElevationMode.Uac)
			{
				lblElevationClientSetting.Visible = false;
				lblElevationSimple.Visible = false;
				lblElevationUac.Visible = true;
				lblElevationService.Visible = false;
			}
			else if (mUpdate.ForceElevationMode == ForceElevationMode.Service)
			{
				lblElevationClientSetting.Visible = false;
				lblElevationSimple.Visible = false;
				lblElevationUac.Visible = false;
				lblElevationService.Visible = true;
			}
			else
			{
				lblElevationClientSetting.Visible = true;
				lblElevationSimple.Visible = false;
				lblElevationUac.Visible = false;
				lblElevationService.Visible = false;
			}
			#endregion

			#region Set up labels for access modes
			// A mode that matches none of the three branches leaves these labels as they were set
			// before.
			if (mUpdate.VersionAccessMode == AccessMode.AppSetting)
			{
				lblAccessModeApp.Visible = true;
				lblAccessModeVersion.Visible = false;
				lblAccessModeNone.Visible = false;
			}
			else if (mUpdate.VersionAccessMode == AccessMode.VersionSetting)
			{
				lblAccessModeApp.Visible = false;
				lblAccessModeVersion.Visible = true;
				lblAccessModeNone.Visible = false;
			}
			else if (mUpdate.VersionAccessMode == AccessMode.Unrestricted)
			{
				lblAccessModeApp.Visible = false;
				lblAccessModeVersion.Visible = false;
				lblAccessModeNone.Visible = true;
			}
			#endregion

			// An empty list, or a single all-versions entry, both count as "all versions".
			if (mUpdate.TargetVersions.Count == 0 || (mUpdate.TargetVersions.Count == 1 && mUpdate.TargetVersions[0].IsAllVersions))
			{
				txtVersionsToUpdate.Text = TargetVersion.AllVersions.Text;
				lblAllVersionsSelected.Visible = true;
				lblSpecificVersionsSelected.Visible = false;
				txtVersionsToUpdate.Visible = false;
			}
			else
			{
				if (mUpdate.TargetVersions.Count > 1 || ! mUpdate.TargetVersions[0].IsAllVersions)
				{
					StringBuilder sb = new StringBuilder ();
					// Walks the list from last to first, so the text shows versions in reverse
					// order. For [1.0, 2.0 with IncludeAllGreater] it gives 2.0 in the
					// greater-than format, then the delimiter, then 1.0 in the direct format.
					for (int i = mUpdate.TargetVersions.Count - 1; i >= 0; i --)
					{
						if (sb.Length > 0)
						{
                            sb.Append(Properties.Resources.TargetVersionList_Delimiter);
						}

						if (mUpdate.TargetVersions[i].IncludeAllGreater)
						{
							sb.AppendFormat (CultureInfo.CurrentCulture, Properties.Resources.TargetVersionList_GreaterThanFormat, mUpdate.TargetVersions[i].Version);
						}
						else
						{
							sb.AppendFormat(CultureInfo.CurrentCulture, Properties.Resources.TargetVersionList_DirectFormat, mUpdate.TargetVersions[i].Version);
						}
					}
					txtVersionsToUpdate.Text = sb.ToString ();
				}
				else
				{
                    txtVersionsToUpdate.Text = TargetVersion.AllVersions.Text;
				}
				
				lblAllVersionsSelected.Visible = false;
				lblSpecificVersionsSelected.Visible = true;
				txtVersionsToUpdate.Visible = true;
			}

			// Cached so that showSummary can switch languages without reading the update again.
			mPlainSummary = mUpdate.PlainSummaryText;
			mRichSummary = mUpdate.RichSummary;
			mTranslatedPlainSummaries = new Dictionary<CultureInfo, string> ();
			mTranslatedRichSummaries = new Dictionary<CultureInfo, string>();

			foreach (TranslatedTextItem item in mUpdate.TranslatedPlainSummaryTexts)
			{
				mTranslatedPlainSummaries[item.Culture] = item.Text;
			}
			foreach(TranslatedTextItem item in mUpdate.TranslatedRichSummaries)
			{
				mTranslatedRichSummaries[item.Culture] = item.Text;
			}

			initializeLanguageComboBox();

			this.txtCustomData.Text = mUpdate.CustomData;
		}

		/// <summary>
		/// The combo is hidden when there are no translations, or when there is exactly one plain
		/// and one rich translation with the same culture name. It is still filled in both cases,
		/// so a selection and a summary are always set.
		/// </summary>
		private void initializeLanguageComboBox()
		{
			bool showCombo;
			if (mTranslatedPlainSummaries.Count == 0 && mTranslatedRichSummaries.Count == 0)
			{
				mCurrentCulture = null;
				showCombo = false;
			}
			else if (mTranslatedPlainSummaries.Count == 1 && mTranslatedRichSummaries.Count == 1)
			{
				CultureInfo onlyCulture = null;
				foreach (KeyValuePair<CultureInfo, string> keyPair in mTranslatedPlainSummaries)
				{
					onlyCulture = keyPair.Key;
				}
				foreach (KeyValuePair<CultureInfo, string> keyPair in mTranslatedRichSummaries)
				{
					// Clears the candidate when the rich entry's culture differs from the plain
					// one, either in whether it is null or in its name.
					if ((onlyCulture == null) != (keyPair.Key == null) || (onlyCulture != null && keyPair.Key.Name != onlyCulture.Name))
					{
						onlyCulture = null;
					}
				}
				if (onlyCulture == null)
				{
					showCombo = true;
				}
				else
				{
					showCombo = false;
				}
			}
			else
			{
				showCombo = true;
			}

			cboCurrentLanguage.Visible = lblCurrentLanguage.Visible = showCombo;

			try
			{
				cboCurrentLanguage.BeginUpdate();
				cboCurrentLanguage.Items.Clear();
				cboCurrentLanguage.Items.Add(CultureListSpecialItem.DefaultLanguageItem);
				// Merging by culture name makes a culture found in both dictionaries appear once;
				// the instance from the rich dictionary replaces the plain one.
				Dictionary<string, CultureInfo> cultures = new Dictionary<string,CultureInfo>();
				foreach (CultureInfo culture in mTranslatedPlainSummaries.Keys)
				{
					cultures[culture.Name] = culture;
				}
				foreach (CultureInfo culture in mTranslatedRichSummaries.Keys)
				{
					cultures[culture.Name] = culture;
				}
				foreach (CultureInfo culture in cultures.Values)
				{
					cboCurrentLanguage.Items.Add(new CultureListItemWrapper(culture));
					// Keeps the earlier choice when the new update has the same culture. Setting
					// SelectedIndex fires the SelectedIndexChanged handler, which shows the
					// summary.
					if (culture.Equals(mCurrentCulture))
					{
						cboCurrentLanguage.SelectedIndex = cboCurrentLanguage.Items.Count - 1;
					}
				}
				// Items.Clear left the index at -1, so this fallback always selects the default
				// item when nothing matched.
				if (mCurrentCulture == null || cboCurrentLanguage.SelectedIndex == -1)
				{
					cboCurrentLanguage.SelectedIndex = 0;
				}
			}
			finally
			{
				cboCurrentLanguage.EndUpdate();
			}

			// Raised even when the selection handler has already raised it during the rebuild.
			OnSelectedCultureChanged(EventArgs.Empty);
		}



		private void cboCurrentLanguage_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The index is -1 right after Items.Clear; in that case only the event is raised.
			if (cboCurrentLanguage.SelectedIndex != -1)
			{
				if (cboCurrentLanguage.SelectedItem == CultureListSpecialItem.DefaultLanguageItem)
				{
					mCurrentCulture = null;
				}
				else
				{
					mCurrentCulture = ((CultureListItemWrapper) cboCurrentLanguage.SelectedItem).Culture;
				}

				showSummary();
			}
			OnSelectedCultureChanged(EventArgs.Empty);
		}

		private void reportedControl_Move(object sender, EventArgs e)
		{
			OnControlPositionsChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Fallback order: for the default culture, show the rich text if it is non-empty,
		/// otherwise the plain text. For a translation, try the non-empty translated rich text,
		/// then the translated plain text, then the default plain text. For example, a culture with
		/// only an empty rich entry shows mPlainSummary.
		/// </summary>
		private void showSummary()
		{
			if (mCurrentCulture == null)
			{
				if (!string.IsNullOrEmpty(mRichSummary))
				{
					this.txtSummary.ShowRichContent (mRichSummary);
				}
				else
				{
				this.txtSummary.ShowPlainContent (mPlainSummary);
				}
			}
			else if (mTranslatedRichSummaries != null && mTranslatedRichSummaries.ContainsKey(mCurrentCulture) && ! string.IsNullOrEmpty(mTranslatedRichSummaries[mCurrentCulture]))
			{
				this.txtSummary.ShowRichContent(mTranslatedRichSummaries[mCurrentCulture]);
			}
			else if (mTranslatedPlainSummaries.ContainsKey(mCurrentCulture))
			{
				txtSummary.ShowPlainContent(mTranslatedPlainSummaries[mCurrentCulture]);
			}
			else
			{
				txtSummary.ShowPlainContent(mPlainSummary);
			}
		}

		protected virtual void OnSelectedCultureChanged (EventArgs e)
		{
			EventHandler h = (EventHandler) this.Events[SelectedCultureChangedEvent];
			if (h != null)
			{
				h (this, e);
			}
		}

		protected virtual void OnControlPositionsChanged (EventArgs e)
		{
			EventHandler h = (EventHandler)this.Events[ControlPositionsChangedEvent];
			if (h != null)
			{
				h(this, e);
			}
		}
		#endregion
	}
}
