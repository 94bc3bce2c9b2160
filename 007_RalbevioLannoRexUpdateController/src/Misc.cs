/*
 * Declares delegate signatures for completion events carrying URL-check, directory-creation and
 * public-URL-test event arguments, and a callback that returns an UpdateController and passes back
 * an error text through an out parameter.
 */
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing.Design;
using Ralbevio.LannoRex.Update.Wpf.Design.Shared;

namespace Ralbevio.LannoRex.Update.Controller.Design
{
	delegate void CheckUrlCompletedEventHandler(object sender, CheckUrlCompletedEventArgs e);

	delegate void CreateDirectoryCompletedEventHandler(object sender, CreateDirectoryCompletedEventArgs e);

	delegate UpdateController GetControllerCallback(out string error);

	delegate void TestPublicUrlCompletedEventHandler(object sender, TestPublicUrlCompletedEventArgs e);
}
