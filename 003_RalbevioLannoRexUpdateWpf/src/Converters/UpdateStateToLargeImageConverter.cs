/*
 * Maps the update controller's state, plus an optional error object, to a large status image for a
 * WPF multi-binding. Convert checks the value array, turns the first value into an UpdateState,
 * and picks one bitmap per state. For Checking, Downloading and Updating it picks an error variant
 * when the second value is an Exception. Each bitmap is built on first use by loadBitmap from a
 * System.Drawing resource and kept in a static field, so all instances of the converter share one
 * image per case and later calls only return the cached object. ConvertBack never pushes values
 * back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Interop;
using SDI = System.Drawing;
using System.Windows.Media.Imaging;
using ControllerResources = Ralbevio.LannoRex.Update.Controller.Properties.Resources;

namespace Ralbevio.LannoRex.Update.Wpf.Converters
{
    /// <summary>
    /// UpdateStateはImageSourceに変換します。
    /// </summary>
    [ValueConversion(typeof(Ralbevio.LannoRex.Update.Controller.UpdateState), typeof(System.Windows.Media.ImageSource))]
    public class UpdateStateToLargeImageConverter : IMultiValueConverter
    {
        /// <summary>
        /// Idle時のソース。
        /// </summary>
        private static BitmapSource IdleImage;
        /// <summary>
        /// 確認中時のソース。
        /// </summary>
        private static BitmapSource CheckingImage;
        /// <summary>
        /// 確認中（エラー化）時のソース。
        /// </summary>
        private static BitmapSource CheckingImageError;
        /// <summary>
        /// NoUpdateAvailable時のソース。
        /// </summary>
        private static BitmapSource NoUpdateAvailableImage;
        /// <summary>
        /// Downloading時のソース。
        /// </summary>
        private static BitmapSource DownloadingImage;
        /// <summary>
        /// Downloading（エラー化）時のソース。
        /// </summary>
        private static BitmapSource DownloadingImageError;
        /// <summary>
        /// ReadyToApply時のソース。
        /// </summary>
        private static BitmapSource ReadyToApplyImage;
        /// <summary>
        /// Updating時のソース。
        /// </summary>
        private static BitmapSource UpdatingImage;
        /// <summary>
        /// Updating（エラー化）時のソース。
        /// </summary>
        private static BitmapSource UpdatingImageError;

        #region IMultiValueConverter メンバ

        /// <summary>
        /// Expects exactly two bound values. A wrong count or an unresolved state gives
        /// DependencyProperty.UnsetValue, so the target uses its fallback instead of showing a
        /// wrong picture.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // 引数チェック。
            if (values == null)
            {
                // A null array is treated as a caller error rather than an unresolved binding, so
                // it throws instead of returning UnsetValue.
                throw new ArgumentNullException("values");
            }
            // 引数に入るバインディングの正規順。
            //  #0: コントローラの状態。
            //  #1: エラー状態を持つ場合は顛末、正常時はnull。
            if (values.Length != 2)
            {
                // Example: a MultiBinding with three bindings gets UnsetValue here before any
                // image is loaded.
                return DependencyProperty.UnsetValue;
            }

            // The state source may not have resolved yet, so let the target fall back.
            if (values[0] == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            // Enum.ToObject accepts the bound integer or enum value. An integer outside the
            // declared UpdateState members still converts, matches no case below, and leaves
            // result null.
            Ralbevio.LannoRex.Update.Controller.UpdateState state =
                (Ralbevio.LannoRex.Update.Controller.UpdateState)System.Enum.ToObject(
                    typeof(Ralbevio.LannoRex.Update.Controller.UpdateState), values[0]);
            // Stays null for any state without a case, so the bound image then shows nothing.
            System.Windows.Media.ImageSource result = null;

            // 顛末の取得。
            Exception ex = values[1] as Exception;

            // 更新の処理が進む度に状態をここで設定していく必要がある。
            switch (state)
            {
                // Idle, NoUpdateAvailable and ReadyToApply ignore the second value entirely, so an
                // Exception bound alongside them changes nothing.
                case Controller.UpdateState.Idle:
                    // The null check runs on every call, but loadBitmap runs only the first time.
                    // The static field then keeps the image for the lifetime of the application.
                    if (UpdateStateToLargeImageConverter.IdleImage == null)
                    {
                        UpdateStateToLargeImageConverter.IdleImage =
                            loadBitmap(ControllerResources.ControllerIdleLarge);
                    }
                    result = UpdateStateToLargeImageConverter.IdleImage;
                    break;

                case Controller.UpdateState.Checking:
                    // Only a value of type Exception counts as an error here. Null, UnsetValue or
                    // any other object takes the normal branch, because the as cast yields null.
                    if (ex == null)
                    {
                        if (UpdateStateToLargeImageConverter.CheckingImage == null)
                        {
                            // The normal Checking and Downloading images come from this WPF
                            // assembly's own resources, while every other image comes from the
                            // controller's resources.
                            UpdateStateToLargeImageConverter.CheckingImage =
                                loadBitmap(Update.Wpf.Properties.Resources.Checking_48_Frame4);
                        }
                        result = UpdateStateToLargeImageConverter.CheckingImage;
                    }
                    else
                    {
                        // The error image has its own field, so moving between error and normal
                        // states reuses both cached bitmaps instead of reloading either.
                        if (UpdateStateToLargeImageConverter.CheckingImageError == null)
                        {
                            UpdateStateToLargeImageConverter.CheckingImageError =
                                loadBitmap(ControllerResources.ControllerCheckingLargeError);
                        }
                        result = UpdateStateToLargeImageConverter.CheckingImageError;
                    }
                    break;

                case Controller.UpdateState.NoUpdateAvailable:
                    if (UpdateStateToLargeImageConverter.NoUpdateAvailableImage == null)
                    {
                        UpdateStateToLargeImageConverter.NoUpdateAvailableImage =
                            loadBitmap(ControllerResources.ControllerNoUpdateAvailableLarge);
                    }
                    result = UpdateStateToLargeImageConverter.NoUpdateAvailableImage;
                    break;

                case Controller.UpdateState.Downloading:
                    if (ex == null)
                    {
                        if (UpdateStateToLargeImageConverter.DownloadingImage == null)
                        {
                            UpdateStateToLargeImageConverter.DownloadingImage =
                                loadBitmap(Update.Wpf.Properties.Resources.Downloading_48_Frame12);
                        }
                        result = UpdateStateToLargeImageConverter.DownloadingImage;
                    }
                    else
                    {
                        if (UpdateStateToLargeImageConverter.DownloadingImageError == null)
                        {
                            UpdateStateToLargeImageConverter.DownloadingImageError =
                                loadBitmap(ControllerResources.ControllerDownloadingLargeError);
                        }
                        result = UpdateStateToLargeImageConverter.DownloadingImageError;
                    }
                    break;

                case Controller.UpdateState.ReadyToApply:
                    if (UpdateStateToLargeImageConverter.ReadyToApplyImage == null)
                    {
                        UpdateStateToLargeImageConverter.ReadyToApplyImage =
                            loadBitmap(ControllerResources.ControllerReadyToApplyLarge);
                    }
                    result = UpdateStateToLargeImageConverter.ReadyToApplyImage;
                    break;

                case Controller.UpdateState.Updating:
                    if (ex == null)
                    {
                        // ※ Updating画像が未定であるので、とりあえずReadyToApply画像を使用しておく。
                        if (UpdateStateToLargeImageConverter.UpdatingImage == null)
                        {
                            // Loads the same resource as ReadyToApplyImage but into a separate
                            // field, so a second BitmapSource is created the first time Updating
                            // is shown.
                            UpdateStateToLargeImageConverter.UpdatingImage =
                                loadBitmap(ControllerResources.ControllerReadyToApplyLarge);
                        }
                        result = UpdateStateToLargeImageConverter.UpdatingImage;
                    }
                    else
                    {
                        // ※ UpdatingのError画像が未定であるので、とりあえずReadyToApplyのError画像を使用しておく。
                        if (UpdateStateToLargeImageConverter.UpdatingImageError == null)
                        {
                            // Loads the ReadyToApply error resource. Nothing else uses it, since
                            // the ReadyToApply case has no error branch.
                            UpdateStateToLargeImageConverter.UpdatingImageError =
                                loadBitmap(ControllerResources.ControllerReadyToApplyLargeError);
                        }
                        result = UpdateStateToLargeImageConverter.UpdatingImageError;
                    }
                    break;
            }

            // Returns a cached instance, so every binding showing the same state shares one
            // BitmapSource object.
            return result;
        }

        /// <summary>
        /// An image cannot be turned back into a state, so the binding source is never updated.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Returns a one-element array whatever the length of targetTypes.
            return new object[] { Binding.DoNothing };
        }

        #endregion

        /// <summary>
        /// ソースからビットマップを構築します。
        /// </summary>
        /// <param name="source">変換元のビットマップ。</param>
        /// <returns>構築したビットマップ。</returns>
        private static BitmapSource loadBitmap(SDI.Bitmap source)
        {
            // GetHbitmap makes a GDI bitmap handle from the System.Drawing image, and
            // CreateBitmapSourceFromHBitmap builds a WPF BitmapSource from it. The zero palette
            // handle, the empty rectangle and FromEmptyOptions take the whole bitmap at its own
            // size with no palette.
            return
                Imaging.CreateBitmapSourceFromHBitmap(
                    source.GetHbitmap(),
                    IntPtr.Zero,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
