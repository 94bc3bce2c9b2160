/*
 * Shows two update entries side by side with their publish locations, marking each field that
 * differs between them with a change icon. The constructor fills both comparison controls and sets
 * each icon's visibility from a field-by-field comparison. The field labels and icons take their
 * vertical positions from the row offsets that cmpA reports. positionLabels therefore reruns after
 * construction, after handle creation, after scaling, and whenever cmpA moves or reports new
 * positions. Changing the culture in either comparison control applies the same culture to the
 * other.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    internal partial class CompareUpdateDifferencesForm : Form
    {
        public CompareUpdateDifferencesForm(UpdateDirectoryUpdate updateA, UpdateDirectoryUpdate updateB, PublishLocation locationA, PublishLocation locationB)
        {
            InitializeComponent();

            // The header, posted time and size all come from updateA. updateB only fills its own
            // comparison column and feeds the change flags.
            header.Text = updateA.Version.ToString();
            lblLocationA.Text = locationA.GetShortDisplayText();
            lblLocationB.Text = locationB.GetShortDisplayText();
            toolTip.SetToolTip(lblLocationA, locationA.RawUploadDirectory);
            toolTip.SetToolTip(lblLocationB, locationB.RawUploadDirectory);

            DateTime postedLocal = updateA.PostedDateUtc.ToLocalTime();
            // The format gets the relative-time text followed by the same local time twice,
            // filling placeholders 0 to 2.
            lblCreated.Text = string.Format(CultureInfo.CurrentCulture, Properties.Resources.DirectorUpdateEditor_PostedTimeFormat,
                Utilities.GetRelativeTimeString(postedLocal), postedLocal, postedLocal);
            lblSize.Text = Utilities.GetFileSizeText(updateA.FileSize);

            cmpB.ShowUpdate(updateB);
            cmpA.ShowUpdate(updateA);

            picVersionsChanged.Visible = !UpdateDirectoryUpdate.UpdatesMatchTargetVersions(updateA, updateB);
            // The summary counts as changed if the plain or rich text differs, or if either set of
            // translations fails CompareTranslations.
            picSummaryChanged.Visible = updateA.PlainSummaryText != updateB.PlainSummaryText
                || updateA.RichSummary != updateB.RichSummary
                || !UpdateDirectory.CompareTranslations(updateA.TranslatedPlainSummaryTexts, updateB.TranslatedPlainSummaryTexts)
                || !UpdateDirectory.CompareTranslations(updateA.TranslatedRichSummaries, updateB.TranslatedRichSummaries);
            picCustomDataChanged.Visible = updateA.CustomData != updateB.CustomData;
            picIsTestChanged.Visible = updateA.IsTest != updateB.IsTest;
            picAllowChainingChanged.Visible = updateA.AllowChaining != updateB.AllowChaining;
            picOverrideElevationChanged.Visible = updateA.ForceElevationMode != updateB.ForceElevationMode;
            picAccessMode.Visible = updateA.VersionAccessMode != updateB.VersionAccessMode;

            positionLabels();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            positionLabels();
        }

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            positionLabels();
            // Scaling changes the width of pnlHeader's first column, so the header's left margin
            // (80 in the designer) is reset to that width, rounded to whole pixels.
            header.LeftMargin = (int)Math.Round(pnlHeader.ColumnStyles[0].Width);
        }

        private void cmpA_SelectedCultureChanged(object sender, EventArgs e)
        {
            // Keeps both controls on the same culture when the user changes it in cmpA.
            cmpB.SelectedCulture = cmpA.SelectedCulture;
        }

        private void cmpB_SelectedCultureChanged(object sender, EventArgs e)
        {
            cmpA.SelectedCulture = cmpB.SelectedCulture;
        }

        private void cmpA_ControlPositionsChanged(object sender, EventArgs e)
        {
            positionLabels();
        }

        private void cmpA_Move(object sender, EventArgs e)
        {
            positionLabels();
        }

        /// <summary>
        /// Each label's Top is the offset cmpA reports plus cmpA.Top, so a row reported at 30 with
        /// cmpA.Top at 20 lands at 50. Only cmpA's offsets are used.
        /// </summary>
        private void positionLabels()
        {
            lblVersions.Top = cmpA.VersionLabelTop + cmpA.Top;
            lblSummary.Top = cmpA.SummaryLabelTop + cmpA.Top;
            lblCustomData.Top = cmpA.CustomDataLabelTop + cmpA.Top;
            lblIsTest.Top = cmpA.TestingLabelTop + cmpA.Top;
            lblAllowChaining.Top = cmpA.ChainingLabelTop + cmpA.Top;
            lblOverrideElevation.Top = cmpA.ElevationLabelTop + cmpA.Top;
            lblAccessMode.Top = cmpA.AccessModeLabelTop + cmpA.Top;

            // Each icon sits one pixel below its label's top, so a label at 50 puts its icon at
            // 51.
            picVersionsChanged.Top = lblVersions.Top + 1;
            picSummaryChanged.Top = lblSummary.Top + 1;
            picCustomDataChanged.Top = lblCustomData.Top + 1;
            picIsTestChanged.Top = lblIsTest.Top + 1;
            picAllowChainingChanged.Top = lblAllowChaining.Top + 1;
            picOverrideElevationChanged.Top = lblOverrideElevation.Top + 1;
            picAccessMode.Top = lblAccessMode.Top + 1;
        }
    }
}
