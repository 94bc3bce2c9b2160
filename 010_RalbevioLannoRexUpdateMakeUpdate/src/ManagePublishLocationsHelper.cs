/*
 * Opens the dialogs for managing a project's publish locations. It shows nothing when there are no
 * locations and goes straight to the single-location form when there is one. Otherwise it loops: a
 * selection form picks a primary location, an optional secondary location and a compare flag, then
 * either the compare form or the single-location form opens. A Retry result from that second form
 * returns to the selection form, and the choices are saved on the project.
 */
using System;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    /// <summary>
    /// Methods used to show the dialogs for managing publish locations
    /// </summary>
    internal static class ManagePublishLocationsHelper
    {
        internal static void ShowDialog(IWin32Window owner, UpdateProject project)
        {
            if (project == null)
                throw new ArgumentNullException("project");

            //no locations to manage
            if (project.PublishLocations.Count == 0)
                return;

            //show manage for a single location
            if (project.PublishLocations.Count == 1)
            {
                using (var form = new ManageSingleLocationForm(project, project.PublishLocations[0]))
                    form.ShowDialog(owner);
            }
            //show select/compare to start
            else
            {
                // The selection starts from the locations saved on the project by an earlier call,
                // with compare initially off.
                var primaryLocation = project.LastManagedLocation;
                var secondaryLocation = project.LastComparedLocation;
                var compare = false;

                // The loop ends when the selection form is cancelled or when the manage or compare
                // form closes with anything other than Retry.
                while(true)
                {
                    using (var form = new ManageSelectLocationForm(project, primaryLocation, secondaryLocation, compare))
                    {
                        if (form.ShowDialog(owner) == DialogResult.Cancel)
                            break;

                        // These are kept locally so that after a Retry the selection form reopens
                        // with the user's last choices.
                        compare = form.Compare;
                        primaryLocation = form.PrimaryLocation;
                        secondaryLocation = form.SecondaryLocation;

                        // The choices are stored on the project before the next form opens, so a
                        // later call preselects them however that form closes.
                        project.LastManagedLocation = form.PrimaryLocation;
                        project.LastComparedLocation = form.SecondaryLocation;
                    }

                    if (compare)
                    {
                        using (var form = new ManageCompareLocationsForm(project, primaryLocation, secondaryLocation))
                        {
                            if (form.ShowDialog(owner) != DialogResult.Retry)
                                break;
                        }
                    }
                    else
                    {
                        using (var form = new ManageSingleLocationForm(project, primaryLocation))
                        {
                            if (form.ShowDialog(owner) != DialogResult.Retry)
                                break;
                        }
                    }
                }
            }
        }
    }
}
