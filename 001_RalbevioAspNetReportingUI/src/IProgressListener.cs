using Ralbevio.LannoRex.Update.Engine.Core;
using System;


namespace Ralbevio.AspNet.ReportingUI
{
    /// <summary>
    /// Sets Contract for an ProgressListener to drive
    /// clients'-side progress reporting
    /// </summary>
    interface IProgressListener
    {  
        /// <summary>
        /// Reports status in the form of a ProgressData
        /// object.
        /// </summary>
        /// <param name="data">Progress to report.</param>
        void ReportProgress(ProgressData data); 

        /// <summary>
        /// Clears any committed status reports
        /// </summary>
        void Clear();
    }
}
