/*
 * Formats a byte count in the largest 1024-based unit it reaches, using culture-aware format
 * strings from the controller resources. ConvertBack does nothing.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Ralbevio.LannoRex.Update.Controller;
namespace Ralbevio.LannoRex.Update.Wpf.Converters
{
  [ValueConversion(typeof(long), typeof(string))]
  public class FileSizeToStringConverter : IValueConverter
  {
    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      var fileSizeInBytes = (long)value;
      // A size of zero shows as empty text.
      if (fileSizeInBytes == 0)
        return string.Empty;
      if (fileSizeInBytes < 1024)
        return string.Format(culture, Controller.Properties.Resources.FileSizeFormat_Bytes, fileSizeInBytes);
      // From 1024 bytes up, the size is divided as a float; for example, 1536 passes 1.5 to the KB
      // format.
      if (fileSizeInBytes < 1024 * 1024)
        return string.Format(culture, Controller.Properties.Resources.FileSizeFormat_KB,
          fileSizeInBytes / 1024f);
      if (fileSizeInBytes < 1024 * 1024 * 1024)
        return string.Format(culture, Controller.Properties.Resources.FileSizeFormat_MB,
          fileSizeInBytes / (1024f * 1024f));
      return string.Format(culture, Controller.Properties.Resources.FileSizeFormat_GB,
        fileSizeInBytes / (1024f * 1024f * 1024f));
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return Binding.DoNothing;
    }

    #endregion
  }
}
