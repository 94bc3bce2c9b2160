/*
 * Code-behind for a XAML resource dictionary whose constructor loads its XAML-defined resources
 * for lookup by key.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ralbevio.LannoRex.Update.Wpf.VisualStudio.Design.Four
{
    public partial class EditorResources : System.Windows.ResourceDictionary
    {

        public EditorResources()
        {
            InitializeComponent();
        }
    }
}
