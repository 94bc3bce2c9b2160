using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	/// <summary>
	/// The editor's run: shows the splash, which creates the main form; ends when the main form closes.
	/// </summary>
	internal class MakeUpdateApplicationContext : ApplicationContext
	{
		public MakeUpdateApplicationContext()
		{
			new SplashForm(this).Show();
		}
	}
}
