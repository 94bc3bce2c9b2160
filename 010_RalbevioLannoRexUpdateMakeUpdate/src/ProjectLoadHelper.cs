/*
 * Loads an update project from a file and returns either the project or the exception that stopped
 * it. Each call to TryLoadUpdateProject makes a fresh helper, whose loadProject stores the dialog
 * owner and hands callback to UpdateProject.LoadUpdateProject as a LoadProjectCallback. When the
 * load reports it will convert the project, callback asks the user to confirm. Unrecoverable
 * exceptions are rethrown, while cancellations leave no error behind.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Threading;

using Ralbevio.LannoRex.Update;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    internal class ProjectLoadHelper
    {
        #region Fields
        /// <summary>
        /// Kept so that callback, which gets no owner argument, can parent the conversion dialog.
        /// </summary>
        IWin32Window mDialogOwner;
        UpdateProject mProject;
        Exception mError;
        #endregion

        #region Utility Methods
        /// <summary>
        /// Returns true only when a project came back; a false result with a null error covers a
        /// canceled load.
        /// </summary>
        internal static bool TryLoadUpdateProject(MainForm mainForm, 
                                                  IWin32Window dialogOwner, 
                                                  string fileName, out UpdateProject project, out Exception error)
        {
            ProjectLoadHelper helper = new ProjectLoadHelper();
            helper.loadProject(mainForm, dialogOwner, fileName);

            project = helper.mProject;
            error = helper.mError;

            return helper.mProject != null;
        }
        #endregion

        #region Constructors
        private ProjectLoadHelper()
        { }
        #endregion

        #region loadProject
        private void loadProject(MainForm mainForm, 
                                 IWin32Window dialogOwner, 
                                 string fileName)
        {
            mDialogOwner = dialogOwner;
            mProject = null;
            mError = null;

            try
            {
                mProject = UpdateProject.LoadUpdateProject(fileName,
                                                           mainForm,
                                                           new LoadProjectCallback(callback));
            }
            catch (Exception ex)
            {
                // unrecoverable errors should 'bubble up'
                if (ex is OutOfMemoryException
                    || ex is StackOverflowException
                    || ex is ThreadAbortException)
                    throw;

                // A cancellation is not stored as an error, so the caller sees false with a null
                // error instead of a failure.
                if (!(ex is LoadCanceledException))
                {
                    mError = ex;
                }
            }
        }

        /// <summary>
        /// Returning true lets loading go on; when no conversion is pending it always does.
        /// </summary>
        private bool callback(Version projectVersion, bool willConvert, string fileName, string backupFileName)
        {
            if (!willConvert)
                return true;

            // The message text fills the details format with backupFileName. Only the convert
            // button, mapped to OK, yields true, and cancel yields false.
            return ErrorInfoDialog.ShowMessage(mDialogOwner, Properties.Resources.ConvertProjectDialog_Title
                                              , string.Format(CultureInfo.CurrentCulture
                                                             , Properties.Resources.ConvertProjectDialog_DetailsFormat
                                                             , backupFileName)
                                              , MessageBoxIcon.Question
                                              , Properties.Resources.ConvertProjectDialog_ConvertButton, DialogResult.OK
                                              , Properties.Resources.Button_Cancel, DialogResult.Cancel
                                              , 1, 2) == DialogResult.OK;
        }
        #endregion
    }
}
