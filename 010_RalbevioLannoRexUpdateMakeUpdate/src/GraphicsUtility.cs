/*
 * Blends two colors channel by channel, alpha included, by a weight.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate.UI {
  using System.Windows.Forms;
  using System.Drawing;

  internal static class GraphicsUtility {

    internal static Color CombineColors(Color baseColor, Color addedColor, int amount) {
      // Weights sum to 255: 0 keeps baseColor, 255 gives addedColor; R 200 with R 100 at amount 51
      // gives (200*204+100*51)/255 = 180.
      int baseAmount = 255 - amount;
      return Color.FromArgb(
        (baseColor.A * baseAmount + addedColor.A * amount) / 255,
        (baseColor.R * baseAmount + addedColor.R * amount) / 255,
        (baseColor.G * baseAmount + addedColor.G * amount) / 255,
        (baseColor.B * baseAmount + addedColor.B * amount) / 255
        );
    }

  }

}
