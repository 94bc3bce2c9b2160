/*
 * Contract for a pane that shows an UpdateProject and can be made read-only, enabled, visible or
 * focused.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	internal interface IProjectPane
	{
		UpdateProject Project { get; set; }

		bool ReadOnly { get; set; }

		bool Enabled { get; set; }

		bool Visible { get; set; }

		bool Focus();
	}
}
