using System;
using System.ComponentModel;
using Ralbevio.LannoRex.Update.Controller.Properties;

namespace Ralbevio.LannoRex.Update.Controller.Internal
{
    /// <summary>
    /// A property-grid category whose text is a string resource of the controller.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class ResourceCategoryAttribute : CategoryAttribute
    {
        public ResourceCategoryAttribute(string resourceName) : base(resourceName) { }

        protected override string GetLocalizedString(string value)
        {
            return Resources.ResourceManager.GetString(value, Resources.Culture) ?? value;
        }
    }

    /// <summary>
    /// A property-grid description whose text is a string resource of the controller.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class ResourceDescriptionAttribute : DescriptionAttribute
    {
        private bool mLoaded;

        public ResourceDescriptionAttribute(string resourceName) : base(resourceName) { }

        public override string Description
        {
            get
            {
                if (!mLoaded)
                {
                    mLoaded = true;
                    DescriptionValue = Resources.ResourceManager.GetString(base.Description, Resources.Culture) ?? base.Description;
                }
                return base.Description;
            }
        }
    }
}
