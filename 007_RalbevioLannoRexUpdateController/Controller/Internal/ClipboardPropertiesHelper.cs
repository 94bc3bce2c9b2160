using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Controller.Properties;

namespace Ralbevio.LannoRex.Update.Controller.Internal
{
    /// <summary>
    /// Reads the controller settings that the editor (Copy controller settings) puts on the
    /// clipboard, and applies them to a controller. The designer (007) finds it by reflection.
    /// </summary>
    internal static class ClipboardPropertiesHelper
    {
        internal const string SettingsMarker = "Ralbevio.LannoRex.Update.UpdateController settings";

        /// <summary>
        /// The settings, or null when the data holds no controller settings.
        /// </summary>
        public static Dictionary<string, string> GetProperties(IDataObject dataObject)
        {
            if (dataObject == null || !dataObject.GetDataPresent(DataFormats.Serializable))
            {
                return null;
            }

            Dictionary<string, string> properties = dataObject.GetData(DataFormats.Serializable) as Dictionary<string, string>;
            if (properties == null || !properties.ContainsKey(SettingsMarker))
            {
                return null;
            }
            return properties;
        }

        /// <summary>
        /// Sets each setting through its property descriptor, so a designer records the change.
        /// "AppId" names ApplicationId; values are read in the invariant culture.
        /// </summary>
        public static void ApplyProperties(UpdateController controller, Dictionary<string, string> propertyTable)
        {
            if (controller == null)
            {
                throw new ArgumentNullException("controller");
            }
            if (propertyTable == null)
            {
                throw new ArgumentNullException("propertyTable");
            }

            PropertyDescriptorCollection descriptors = TypeDescriptor.GetProperties(controller);
            foreach (KeyValuePair<string, string> item in propertyTable)
            {
                if (item.Key == SettingsMarker)
                {
                    continue;
                }

                string name = item.Key == "AppId" ? "ApplicationId" : item.Key;
                PropertyDescriptor descriptor = descriptors[name];
                if (descriptor == null || descriptor.IsReadOnly)
                {
                    throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.PasteProjectSettings_Error_PropertyNotFound, item.Key), "propertyTable");
                }

                object value = item.Value;
                if (item.Value != null && descriptor.PropertyType != typeof(string))
                {
                    value = descriptor.Converter.ConvertFromInvariantString(item.Value);
                }
                descriptor.SetValue(controller, value);
            }
        }
    }

    /// <summary>
    /// The component that the editor's copied controller settings carry as a toolbox item, so a
    /// designer can paste them.
    /// </summary>
    [ToolboxItem(false)]
    internal class PastedControllerPlaceholder : Component
    {
    }
}
