using Microsoft.Windows.Design.Metadata;
using Ralbevio.LannoRex.Update.Wpf.VisualStudio.Design.Four;

[assembly: ProvideMetadata(typeof(Metadata))]

namespace Ralbevio.LannoRex.Update.Wpf.VisualStudio.Design.Four
{
    /// <summary>
    /// How the designer finds the attribute table of this assembly.
    /// </summary>
    internal class Metadata : IProvideAttributeTable
    {
        public AttributeTable AttributeTable
        {
            get { return new ExtendedAttributeTableBuilder().CreateTable(); }
        }
    }
}
