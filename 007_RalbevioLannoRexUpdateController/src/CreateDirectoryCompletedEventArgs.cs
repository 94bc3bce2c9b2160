using System;
using Ralbevio.LannoRex.Update.Controller.Design;

namespace Ralbevio.LannoRex.Update
{
    /// <summary>
    /// Completion data for creating a publish folder, with the same boolean result as a check
    /// (Controller.Design and Wpf.Design.Shared link this file).
    /// </summary>
    class CreateDirectoryCompletedEventArgs : CheckUrlCompletedEventArgs
    {
        internal CreateDirectoryCompletedEventArgs(Exception error, bool cancelled, object userState, bool result)
            : base(error, cancelled, userState, result)
        {
        }
    }
}
