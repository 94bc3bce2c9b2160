/*
 * Converts a System.Drawing.Icon into a WPF BitmapSource for one-way binding, copying the whole
 * image from the icon's native handle with default size options. Any value that is not an icon,
 * including null, converts to null. ConvertBack always throws NotSupportedException, so the
 * converter cannot be used in a two-way binding.
 */
namespace Ralbevio.LannoRex.Update.Wpf.Design.Shared {
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Interop;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Converts a System.Drawing.Icon (the UAC shield) into a WPF image source.
    /// </summary>
    internal class IconConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            System.Drawing.Icon icon = value as System.Drawing.Icon;
            if(icon == null) {
                return null;
            }
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}

// NewProjectSetupWindow imports this namespace.
namespace Ralbevio.LannoRex.Update.Wpf.Design.Shared.Converters {
}
