/*
 * Event arguments that carry one file name, fixed at construction and readable only through a
 * get-only property.
 */
using System;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    class ExtractingQuickStartEventArgs : EventArgs
    {
        private string mFileName;
        public ExtractingQuickStartEventArgs(string fileName)
        {
            mFileName = fileName;
        }
        public string FileName
        {
            get { return mFileName; }
        }
    }
}
