using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.Engine.Core.Design
{
	/// <summary>
	/// Offered by the editor's service provider: shows a builder's editor control.
	/// </summary>
	public interface IWindowsFormsActionEditorService
	{
		void ShowControl(Control editor);
	}
}
