using System.ComponentModel;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.Controller
{
    // The WinForms displays the designer (007) names; they carry the application name shown in their title.

    public class UpdateDisplay : Control
    {
        public string ApplicationName { get; set; }
    }

    public class UpdateDetailsDisplay : Control
    {
        public string ApplicationName { get; set; }
    }

    public class UpdateNotifyIconDisplay : Component
    {
        public string ApplicationName { get; set; }
    }

    public class StatusStripUpdateDisplay : ToolStripStatusLabel
    {
        public string ApplicationName { get; set; }
    }
}
