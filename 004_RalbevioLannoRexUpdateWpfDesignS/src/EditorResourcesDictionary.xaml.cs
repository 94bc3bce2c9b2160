/*
 * Code-behind for a WPF resource dictionary whose entries are defined in its XAML.
 */
namespace Ralbevio.LannoRex.Update.Wpf.Design.Shared
{
    using System.Windows;
    using EnvDTE;
    using Ralbevio.LannoRex.Update.Controller;
    using VSLangProj;
    using Microsoft.Win32;
    using Ralbevio.LannoRex.Update.Wpf.Design.Shared.Properties;
    using System.Windows.Markup;

    /// <summary>
    /// Interaction logic for EditorResourcesDictionary.xaml
    /// </summary>
    public partial class EditorResourcesDictionary : ResourceDictionary
    {
        #region Constructors/Destructors
        public EditorResourcesDictionary()
        {
            // Loads the XAML entries into this dictionary, which stays empty without this call.
            InitializeComponent();
        }
        #endregion
    }
}
