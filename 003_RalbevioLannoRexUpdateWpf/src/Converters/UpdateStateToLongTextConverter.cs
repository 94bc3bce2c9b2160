/*
 * Turns the update controller's state into a long descriptive string for a three-value WPF
 * multi-binding. Convert reads the state, a target version and a no-update reason, and returns a
 * fixed resource text per state. The exceptions are ReadyToApply, which shows the version, and
 * NoUpdateAvailable, which shows the reason, when those values are non-empty. ConvertBack never
 * updates the source.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ControllerResources = Ralbevio.LannoRex.Update.Controller.Properties.Resources;

namespace Ralbevio.LannoRex.Update.Wpf.Converters
{
    /// <summary>
    /// UpdateStateは文字列に変換します。
    /// </summary>
    [ValueConversion(typeof(Ralbevio.LannoRex.Update.Controller.UpdateState), typeof(string))]
    public class UpdateStateToLongTextConverter : IMultiValueConverter
    {
        #region IMultiValueConverter メンバ

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // 引数チェック。
            if (values == null)
            {
                // A null array is a caller error and throws, unlike a wrong count, which returns
                // UnsetValue.
                throw new ArgumentNullException("values");
            }
            // 引数に入るバインディングの正規順。
            //  #0: コントローラの状態。
            //  #1: コントローラから取得したダウンロード対象のバージョン。
            //  #2: コントローラから取得した更新がない旨を示す理由。
            if (values.Length != 3)
            {
                // Example: a MultiBinding with two bindings gets UnsetValue here, not a text.
                return DependencyProperty.UnsetValue;
            }

            if (values[0] == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            // An integer outside the declared UpdateState members still converts but matches no
            // case, so the empty string set below is returned.
            Ralbevio.LannoRex.Update.Controller.UpdateState state =
                (Ralbevio.LannoRex.Update.Controller.UpdateState)System.Enum.ToObject(
                    typeof(Ralbevio.LannoRex.Update.Controller.UpdateState), values[0]);
            // Values become text through ToString, so a version object of any type is shown in its
            // string form. Null stays null and then counts as empty.
            string targetVer = values[1] != null ? values[1].ToString() : null;
            string reason = values[2] != null ? values[2].ToString() : null;

            // 作業用変数。
            string resultText = string.Empty;

            switch (state)
            {
                case Controller.UpdateState.Idle:
                    resultText = ControllerResources.ControllerDisplay_LongText_Idle;
                    break;
                case Controller.UpdateState.Checking:
                    resultText = ControllerResources.ControllerDisplay_LongText_Checking;
                    break;
                case Controller.UpdateState.NoUpdateAvailable:
                    // A null or empty reason falls back to the generic resource text for this
                    // state.
                    if (!(string.IsNullOrEmpty(reason)))
                    {
                        resultText = reason;
                    }
                    else
                    {
                        resultText = ControllerResources.ControllerDisplay_LongText_NoUpdateAvailable;
                    }
                    break;
                case Controller.UpdateState.Downloading:
                    resultText = ControllerResources.ControllerDisplay_LongText_Downloading;
                    break;
                case Controller.UpdateState.ReadyToApply:
                    // Shows the version text itself in place of the generic text. For example, a
                    // bound version of 2.1.0 makes the result read "2.1.0".
                    if (!(string.IsNullOrEmpty(targetVer)))
                    {
                        resultText = targetVer;
                    }
                    else
                    {
                        resultText = ControllerResources.ControllerDisplay_LongText_ReadyToApply;
                    }
                    break;
                case Controller.UpdateState.Updating:
                    resultText = ControllerResources.ControllerDisplay_LongText_Updating;
                    break;
            }

            // Never null: a state with no case gives string.Empty.
            return resultText;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Returns one element regardless of the length of targetTypes.
            return new object[] { Binding.DoNothing };
        }

        #endregion
    }
}
