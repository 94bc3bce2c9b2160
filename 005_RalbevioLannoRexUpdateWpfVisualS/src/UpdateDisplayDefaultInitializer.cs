using Microsoft.Windows.Design.Model;
using Ralbevio.LannoRex.Update.Wpf.Design.Shared;

namespace Ralbevio.LannoRex.Update.Wpf.VisualStudio.Design.Four
{
    /// <summary>
    /// Runs when an UpdateDisplay is dropped from the toolbox: the project gets its reference to
    /// the controller assembly.
    /// </summary>
    internal class UpdateDisplayDefaultInitializer : DefaultInitializer
    {
        public override void InitializeDefaults(ModelItem item)
        {
            DTEHelper.CheckControllerReference();
            base.InitializeDefaults(item);
        }
    }
}
