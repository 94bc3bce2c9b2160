/*
 * Picks the status text for one update state in a multi-binding. The bound values give the display
 * mode, an error value, the intended click action and an optional override message, and the
 * converter parameter names the state. An error outranks every state. Otherwise the state name
 * selects a long or a short resource string by mode, and any other mode gives empty text unless an
 * override applies. ConvertBack does nothing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Ralbevio.LannoRex.Update.Controller;
namespace Ralbevio.LannoRex.Update.Wpf.Converters
{
  [ValueConversion(typeof(ControllerDisplayMode), typeof(string))]
  public class DisplayStateToMessageConverter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      if (values == null)
        throw new ArgumentNullException("values");
      if (parameter == null)
        throw new ArgumentNullException("parameter");
      // Mode, error and action must be bound; the fourth value is optional.
      if (values.Length < 3)
        return DependencyProperty.UnsetValue;
      // The mode or action source may not have resolved yet, so let the target fall back.
      if (values[0] == DependencyProperty.UnsetValue || values[2] == DependencyProperty.UnsetValue)
        return DependencyProperty.UnsetValue;
      ControllerDisplayMode displayMode =
        (ControllerDisplayMode)Enum.ToObject(typeof(ControllerDisplayMode), values[0]);
      string state = parameter.ToString();
      string message = "";
      UpdateControlClickAction intendedAction = (UpdateControlClickAction)Enum.ToObject(typeof(UpdateControlClickAction), values[2]); ;
      string okMessage = string.Empty;
      // The override is dropped in IconOnly mode, so icon-only display gets no text through the
      // NoUpdateAvailable or ReadyToApply branches.
      if (values.Length > 3 &&
          values[3] != null &&
          displayMode != ControllerDisplayMode.IconOnly)
        okMessage = values[3].ToString();
      bool longNotification =
        displayMode == ControllerDisplayMode.LongText ||
        displayMode == ControllerDisplayMode.LongTextAndIcon;
      bool shortNotification =
        displayMode == ControllerDisplayMode.ShortText ||
        displayMode == ControllerDisplayMode.ShortTextAndIcon;
      // Any value whose string form is non-empty counts as an error, and the state parameter is
      // then not consulted.
      if (values[1] != null && !string.IsNullOrEmpty(values[1].ToString()))
      {
        if (longNotification)
          return Controller.Properties.Resources.ControllerDisplay_LongText_ErrorWithUI;
        if (shortNotification)
          return Controller.Properties.Resources.ControllerDisplay_ShortText_ErrorWithUI;

        // Modes that are neither long nor short text show no error text.
        return string.Empty;
      }

      // The parameter must match a state name exactly; any other name leaves the message empty.
      switch (state)
      {
        case "Idle":
          if (longNotification)
          {
            // A BackgroundUpdate action gets the plain idle text, and every other action gets the
            // WithUI variant.
            message = intendedAction == UpdateControlClickAction.BackgroundUpdate ?
              Controller.Properties.Resources.ControllerDisplay_LongText_Idle :
              Controller.Properties.Resources.ControllerDisplay_LongText_IdleWithUI;
          }
          else if (shortNotification)
          {
            message = intendedAction == UpdateControlClickAction.BackgroundUpdate ?
              Controller.Properties.Resources.ControllerDisplay_ShortText_Idle :
              Controller.Properties.Resources.ControllerDisplay_ShortText_IdleWithUI;
          }
          break;
        case "Checking":
          if (longNotification)
            message = Controller.Properties.Resources.ControllerDisplay_LongText_Checking;
          else if (shortNotification)
            message = Controller.Properties.Resources.ControllerDisplay_ShortText_Checking;
          break;
        case "NoUpdateAvailable":
          // A non-empty override replaces the resource text in every mode except IconOnly, where
          // it was already cleared.
          if (string.IsNullOrEmpty(okMessage))
          {
            if (longNotification)
              message = Controller.Properties.Resources.ControllerDisplay_LongText_NoUpdateAvailable;
            else if (shortNotification)
              message = Controller.Properties.Resources.ControllerDisplay_ShortText_NoUpdateAvailable;
          }
          else
            message = okMessage;
          break;
        case "Downloading":
          if (longNotification)
            message = Controller.Properties.Resources.ControllerDisplay_LongText_Downloading;
          else if (shortNotification)
            message = Controller.Properties.Resources.ControllerDisplay_ShortText_Downloading;
          break;
        case "ReadyToApply":
          if (string.IsNullOrEmpty(okMessage))
          {
            if (longNotification)
            {
              message = intendedAction == UpdateControlClickAction.BackgroundUpdate ?
                Controller.Properties.Resources.ControllerDisplay_LongText_ReadyToApply :
                Controller.Properties.Resources.ControllerDisplay_LongText_ReadyToApplyWithUI;
            }
            else if (shortNotification)
            {
              message = intendedAction == UpdateControlClickAction.BackgroundUpdate ?
                Controller.Properties.Resources.ControllerDisplay_ShortText_ReadyToApply :
                Controller.Properties.Resources.ControllerDisplay_ShortText_ReadyToApplyWithUI;
            }
          }
          else
            message = okMessage;
          break;
      }

      return message;
    }
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      // Only one-way binding is supported; one DoNothing entry is returned whatever targets are
      // asked for.
      return new object[] { Binding.DoNothing };
    }
  }
}
