namespace Ralbevio.LannoRex.Update.Engine.Core.Design.Properties {
    using System.Drawing;
    using System.Resources;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Resources {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager {
            get {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("Ralbevio.LannoRex.Update.Engine.Core.Design.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Custom Actions.
        /// </summary>
        internal static string ActionPaletteItem_DefaultCategory {
            get { return ResourceManager.GetString("ActionPaletteItem_DefaultCategory"); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The {0} action from {1}.
        /// </summary>
        internal static string ActionPaletteItem_DefaultDescriptionFormat {
            get { return ResourceManager.GetString("ActionPaletteItem_DefaultDescriptionFormat"); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Description:.
        /// </summary>
        internal static string DefaultActionEditor_Description {
            get { return ResourceManager.GetString("DefaultActionEditor_Description"); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Action properties:.
        /// </summary>
        internal static string DefaultActionEditor_Properties {
            get { return ResourceManager.GetString("DefaultActionEditor_Properties"); }
        }

        internal static Bitmap DefaultAction {
            get { return (Bitmap)ResourceManager.GetObject("DefaultAction"); }
        }
    }
}
