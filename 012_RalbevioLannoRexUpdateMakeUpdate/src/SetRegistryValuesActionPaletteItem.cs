/*
 * Offers the set-registry-values action in the action palette. Its category, display name,
 * description and image all come from the project resources: the Registry category, the action's
 * UI display text and description, and the EditRegistry image.
 */
using System.Drawing;

using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    [PreserveVisibleNames]
    internal class SetRegistryValuesActionPaletteItem : ActionPaletteItem
    {
        #region Constructors
        public SetRegistryValuesActionPaletteItem()
        { }
        #endregion

        #region Properties
        public override string Category
        {
            get
            {
                return Resources.ActionCategory_Registry;
            }
        }

        public override string DisplayName
        {
            get
            {
                return Resources.SetRegistryValuesAction_UIDisplayText;
            }
        }

        public override string Description
        {
            get
            {
                return Resources.SetRegistryValuesAction_UIDescription;
            }
        }

        public override Image Image
        {
            get
            {
                return global::Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.EditRegistry;
            }
        }
        #endregion
    }
}
