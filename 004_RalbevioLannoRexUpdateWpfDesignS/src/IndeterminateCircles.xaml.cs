/*
 * Code-behind whose constructor only loads the control's XAML-defined content.
 */
namespace Ralbevio.LannoRex.Update.Wpf.Design.Shared {
    internal partial class IndeterminateCircles {
        public IndeterminateCircles() {
            this.InitializeComponent();
        }
    }
}
