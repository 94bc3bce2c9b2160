/*
 * Delegates for the completion events of the URL check and the directory creation operations.
 */
namespace Ralbevio.LannoRex.Update.Wpf.Design.Shared
{
    internal delegate void CheckUrlCompletedEventHandler(object sender, CheckUrlCompletedEventArgs e);

    internal delegate void CreateDirectoryCompletedEventHandler(object sender, CreateDirectoryCompletedEventArgs e);
}
