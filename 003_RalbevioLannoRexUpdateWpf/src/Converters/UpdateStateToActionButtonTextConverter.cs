/*
 * Chooses the caption of the action button from the update state and the last error. Any error
 * makes it Retry; otherwise the state maps to Check, Cancel or Update. An unset state or a wrong
 * number of values leaves the target unset, and states outside the switch get an empty caption.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Ralbevio.LannoRex.Update.Controller;
namespace Ralbevio.LannoRex.Update.Wpf.Converters
{
  [ValueConversion(typeof(UpdateState), typeof(string))]
  [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Bad data from XML Basically")]
  [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Can only get here through the DataContext property.")]
  public class UpdateStateToActionButtonTextConverter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      if (values == null)
        throw new ArgumentNullException("values");

      // Exactly two values are expected: the state and the last error.
      if (values.Length != 2)
        return DependencyProperty.UnsetValue;
      // The state source may not have resolved yet, so let the target fall back.
      if (values[0] == DependencyProperty.UnsetValue)
        return DependencyProperty.UnsetValue;

      // binding returns these as objects so we need to convert them first
      UpdateState state = (UpdateState)Enum.ToObject(typeof(UpdateState), values[0]);
      // A value that is not an Exception, null included, counts as no error.
      Exception lastError = values[1] as Exception;

      if (lastError != null)
        return Controller.Properties.Resources.ControllerMenuItem_Retry;

      string actionText = "";

      switch (state)
      {
        case UpdateState.Idle:
        case UpdateState.NoUpdateAvailable:
          actionText = Controller.Properties.Resources.ControllerMenuItem_Check;
          break;
        // While a check or a download is running, the button offers Cancel.
        case UpdateState.Checking:
        case UpdateState.Downloading:
          actionText = Controller.Properties.Resources.ControllerMenuItem_Cancel;
          break;
        case UpdateState.ReadyToApply:
        // Updating shows the same Update caption as ReadyToApply.
        case UpdateState.Updating:
          actionText = Controller.Properties.Resources.ControllerMenuItem_Update;
          break;
      }

      return actionText;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      return new object[] { Binding.DoNothing };
    }
  }
}
