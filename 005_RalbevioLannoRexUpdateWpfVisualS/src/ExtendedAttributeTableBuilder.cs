/*
 * Registers design-time metadata for the update controls: property grid categories and
 * descriptions, hidden and non-serialized members, a custom value editor, toolbox visibility and
 * designer features. All of it is queued from the constructor. Most registrations go through
 * private helpers that wrap an attribute set in a callback registered for one type, while a few
 * are added through the base AddCustomAttributes overloads directly. Member names are plain
 * strings that the compiler does not check, so renaming a property on UpdateDisplay,
 * UpdateDetailsDisplay or UpdateController means changing the matching string here.
 */
using System;
using System.ComponentModel;
using Ralbevio.LannoRex.Update.Controller;
using Ralbevio.LannoRex.Update.Wpf.Design.Shared;
using Ralbevio.LannoRex.Update.Wpf.Design.Shared.Properties;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;

namespace Ralbevio.LannoRex.Update.Wpf.VisualStudio.Design.Four
{
    /// <summary>
    /// Provides attribute programming for <see cref="UpdateDisplay"/>.
    /// </summary>
    internal class ExtendedAttributeTableBuilder : AttributeTableBuilder
    {
        /// <summary>
        /// Creates a new instance of <see cref="ExtendedAttributeTableBuilder"/>.
        /// </summary>
        public ExtendedAttributeTableBuilder()
        {
            // Registration happens during construction, so the builder already carries every
            // attribute below by the time the constructor returns.
            AddUpdateDisplayAttributes();
        }

        private void AddUpdateDisplayAttributes()
        {
            #region UpdateDetailsDisplay

            // Attributes are attached per type, so hiding or categorizing a name on
            // UpdateDetailsDisplay has no effect on a same-named property of UpdateDisplay.
            Type detailsType = typeof(UpdateDetailsDisplay);
            // DefaultValueAttribute only declares 10 as the default the designer reports for
            // Padding; it does not set the property's value.
            AddMemberAttributes(detailsType, "Padding", new DefaultValueAttribute(10));
            // These three members are hidden from the grid on the details control only;
            // UpdateDisplay gives its own members of the same names categories and descriptions
            // further down.
            AddMemberAttributes(detailsType, "ReadyToApplyImageSmall", new BrowsableAttribute(false));
            AddMemberAttributes(detailsType, "NoUpdateImageSmall", new BrowsableAttribute(false));
            AddMemberAttributes(detailsType, "AutoHideDelaySeconds", new BrowsableAttribute(false));
            // Category and description for one member come from two separate calls; each call
            // registers its own callback, and the attributes from both accumulate on that member.
            AddMemberAttributes(detailsType, "ShowCloseButton", new CategoryAttribute(Resources.Category_Behavior));
            AddMemberAttributes(detailsType, "ShowCloseButton", new DescriptionAttribute(Ralbevio.LannoRex.Update.Wpf.Design.Shared.Properties.Resources.Description_ShowCloseButton));
            AddMemberAttributes(detailsType, "SecondaryForeground", new CategoryAttribute(Resources.Category_Brushes));
            AddMemberAttributes(detailsType, "SecondaryForeground", new DescriptionAttribute(Resources.Description_SecondaryForeground));
            // StringConverter makes the grid treat UpdateController.Version as text. This call
            // uses the base AddCustomAttributes, so the attribute is added to the table directly
            // rather than through a callback.
            AddCustomAttributes(typeof(UpdateController), "Version", new TypeConverterAttribute(typeof(System.ComponentModel.StringConverter)));

            #endregion UpdateDetailsDisplay

            #region UpdateDisplay

            Type updateType = typeof(UpdateDisplay);

            // Every member from here to EnableAutoChaining shares the UpdateController category,
            // so the grid groups them together; each takes its description from the matching
            // Description_ resource.
            AddMemberAttributes(updateType, "ApplicationId", new CategoryAttribute(Resources.Category_UpdateController));
            AddMemberAttributes(updateType, "ApplicationId", new DescriptionAttribute(Resources.Description_ApplicationId));
            AddMemberAttributes(updateType, "PublicKeyToken", new CategoryAttribute(Resources.Category_UpdateController));
            AddMemberAttributes(updateType, "PublicKeyToken", new DescriptionAttribute(Resources.Description_PublicKeyToken));
            AddMemberAttributes(updateType, "UpdateLocation", new CategoryAttribute(Resources.Category_UpdateController));
            AddMemberAttributes(updateType, "UpdateLocation", new DescriptionAttribute(Resources.Description_UpdateLocation));
            AddMemberAttributes(updateType, "ControlledRolloutEnabled", new CategoryAttribute(Resources.Category_UpdateController));
            AddMemberAttributes(updateType, "ControlledRolloutEnabled", new DescriptionAttribute(Resources.Description_ControlledRolloutEnabled));
            AddMemberAttributes(updateType, "ControlledRolloutHours", new CategoryAttribute(Resources.Category_UpdateController));
            AddMemberAttributes(updateType, "ControlledRolloutHours", new DescriptionAttribute(Resources.Description_ControlledRolloutHours));
            AddMemberAttributes(updateType, "DisableControllerIpc", new CategoryAttribute(Resources.Category_UpdateController));
            AddMemberAttributes(updateType, "DisableControllerIpc", new DescriptionAttribute(Resources.Description_DisableControllerIpc));
            AddMemberAttributes(updateType, "ElevationType", new CategoryAttribute(Resources.Category_UpdateController));
            AddMemberAttributes(updateType, "ElevationType", new DescriptionAttribute(Resources.Description_ElevationType));
            AddMemberAttributes(updateType, "PreferredDownloadPath", new CategoryAttribute(Resources.Category_UpdateController));
            AddMemberAttributes(updateType, "PreferredDownloadPath", new DescriptionAttribute(Resources.Description_PreferredDownloadPath));
            AddMemberAttributes(updateType, "UpdateLocationDomain", new CategoryAttribute(Resources.Category_UpdateController));
            AddMemberAttributes(updateType, "UpdateLocationDomain", new DescriptionAttribute(Resources.Description_UpdateLocationDomain));
            AddMemberAttributes(updateType, "UpdateLocationPassword", new CategoryAttribute(Resources.Category_UpdateController));
            AddMemberAttributes(updateType, "UpdateLocationPassword", new DescriptionAttribute(Resources.Description_UpdateLocationPassword));
            AddMemberAttributes(updateType, "UpdateLocationUserName", new CategoryAttribute(Resources.Category_UpdateController));
            AddMemberAttributes(updateType, "UpdateLocationUserName", new DescriptionAttribute(Resources.Description_UpdateLocationUserName));
            AddMemberAttributes(updateType, "UseHostAssemblyVersion", new CategoryAttribute(Resources.Category_UpdateController));
            AddMemberAttributes(updateType, "UseHostAssemblyVersion", new DescriptionAttribute(Resources.Description_UseHostAssemblyVersion));
            AddMemberAttributes(updateType, "Version", new CategoryAttribute(Resources.Category_UpdateController));
            AddMemberAttributes(updateType, "Version", new DescriptionAttribute(Resources.Description_Version));
            AddMemberAttributes(updateType, "EnableAutoChaining", new CategoryAttribute(Resources.Category_UpdateController));
            AddMemberAttributes(updateType, "EnableAutoChaining", new DescriptionAttribute(Resources.Description_EnableAutoChaining));

            // ClickAction, AutoStart, ApplyUpdateOptions, RecheckDelayMinutes,
            // AutoHideDelaySeconds and ShowUpdateSummary are placed under Behavior, while the
            // name, image, custom text, summary text and display mode members are placed under
            // Appearance.
            AddMemberAttributes(updateType, "ClickAction", new CategoryAttribute(Resources.Category_Behavior));
            AddMemberAttributes(updateType, "ClickAction", new DescriptionAttribute(Resources.Description_ClickAction));

            AddMemberAttributes(updateType, "ApplicationName", new CategoryAttribute(Resources.Category_Appearance));
            AddMemberAttributes(updateType, "ApplicationName", new DescriptionAttribute(Resources.Description_ApplicationName));

            AddMemberAttributes(updateType, "ReadyToApplyImageSmall", new CategoryAttribute(Resources.Category_Appearance));
            AddMemberAttributes(updateType, "ReadyToApplyImageSmall", new DescriptionAttribute(Resources.Description_ReadyToApplyImageSmall));

            AddMemberAttributes(updateType, "ReadyToApplyImageLarge", new CategoryAttribute(Resources.Category_Appearance));
            AddMemberAttributes(updateType, "ReadyToApplyImageLarge", new DescriptionAttribute(Resources.Description_ReadyToApplyImageLarge));

            AddMemberAttributes(updateType, "ReadyToApplyCustomText", new CategoryAttribute(Resources.Category_Appearance));
            AddMemberAttributes(updateType, "ReadyToApplyCustomText", new DescriptionAttribute(Resources.Description_ReadyToApplyCustomText));

            AddMemberAttributes(updateType, "NoUpdateImageSmall", new CategoryAttribute(Resources.Category_Appearance));
            AddMemberAttributes(updateType, "NoUpdateImageSmall", new DescriptionAttribute(Resources.Description_NoUpdateImageSmall));

            AddMemberAttributes(updateType, "NoUpdateImageLarge", new CategoryAttribute(Resources.Category_Appearance));
            AddMemberAttributes(updateType, "NoUpdateImageLarge", new DescriptionAttribute(Resources.Description_NoUpdateImageLarge));

            AddMemberAttributes(updateType, "NoUpdateCustomText", new CategoryAttribute(Resources.Category_Appearance));
            AddMemberAttributes(updateType, "NoUpdateCustomText", new DescriptionAttribute(Resources.Description_NoUpdateCustomText));

            AddMemberAttributes(updateType, "AutoStart", new CategoryAttribute(Resources.Category_Behavior));
            AddMemberAttributes(updateType, "AutoStart", new DescriptionAttribute(Resources.Description_ClickAction));

            // ApplyUpdateOptions also receives an editor attribute further down, so it ends up
            // with a category, a description and a custom editor.
            AddMemberAttributes(updateType, "ApplyUpdateOptions", new CategoryAttribute(Resources.Category_Behavior));
            AddMemberAttributes(updateType, "ApplyUpdateOptions", new DescriptionAttribute(Resources.Description_ApplyUpdateOptions));

            AddMemberAttributes(updateType, "RecheckDelayMinutes", new CategoryAttribute(Resources.Category_Behavior));
            AddMemberAttributes(updateType, "RecheckDelayMinutes", new DescriptionAttribute(Resources.Description_RecheckDelayMinutes));

            AddMemberAttributes(updateType, "AutoHideDelaySeconds", new CategoryAttribute(Resources.Category_Behavior));
            AddMemberAttributes(updateType, "AutoHideDelaySeconds", new DescriptionAttribute(Resources.Description_AutoHideDelaySeconds));

            AddMemberAttributes(updateType, "ShowUpdateSummary", new CategoryAttribute(Resources.Category_Behavior));

            AddMemberAttributes(updateType, "SummaryCustomText", new CategoryAttribute(Resources.Category_Appearance));

            AddMemberAttributes(updateType, "DisplayMode", new CategoryAttribute(Resources.Category_Appearance));
            AddMemberAttributes(updateType, "DisplayMode", new DescriptionAttribute(Resources.Description_DisplayMode));

            // UpdateController is the only UpdateDisplay member placed in the Data category.
            AddMemberAttributes(updateType, "UpdateController", new CategoryAttribute(Resources.Category_Data));
            AddMemberAttributes(updateType, "UpdateController", new DescriptionAttribute(Resources.Description_UpdateController));
            // With both attributes, InitialSharedProperties is left out of the property grid and
            // the designer does not write its value into the markup.
            AddMemberAttributes(updateType, "InitialSharedProperties", new BrowsableAttribute(false));
            AddMemberAttributes(updateType, "InitialSharedProperties", new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));

            // UpdateReady is registered the same way as the properties, but its description comes
            // from the Event_UpdateReady resource rather than a Description_ one.
            AddMemberAttributes(updateType, "UpdateReady", new CategoryAttribute(Resources.Category_Action));
            AddMemberAttributes(updateType, "UpdateReady", new DescriptionAttribute(Resources.Event_UpdateReady));

            // These six members are hidden from the grid, which keeps them out of design-time
            // editing.
            AddMemberAttributes(updateType, "ToolTipText", new BrowsableAttribute(false));
            AddMemberAttributes(updateType, "UpdateState", new BrowsableAttribute(false));
            AddMemberAttributes(updateType, "IsDetailsOpen", new BrowsableAttribute(false));
            AddMemberAttributes(updateType, "PercentDownloaded", new BrowsableAttribute(false));
            AddMemberAttributes(updateType, "Error", new BrowsableAttribute(false));
            AddMemberAttributes(updateType, "CurrentUpdate", new BrowsableAttribute(false));
            // CreateEditorAttribute wraps ApplyUpdateOptionsExtendedEditor in an editor attribute
            // so the property grid uses that editor's inline and extended templates for
            // ApplyUpdateOptions.
            AddMemberAttributes(updateType, "ApplyUpdateOptions", PropertyValueEditor.CreateEditorAttribute(typeof(ApplyUpdateOptionsExtendedEditor)));

            #endregion UpdateDisplay

            #region ApplyUpdateOptionsExtendedEditor

            // UpdateDisplay is made visible in the toolbox, while the editor class, which is
            // public, is kept out of it.
            Type extendedDisplayType = typeof(ApplyUpdateOptionsExtendedEditor);
            AddTypeAttributes(updateType, new ToolboxBrowsableAttribute(true));
            AddTypeAttributes(extendedDisplayType, new ToolboxBrowsableAttribute(false));

            #endregion ApplyUpdateOptionsExtendedEditor

            // FeatureAttribute links the adorner, the context menu provider and the default
            // initializer to UpdateDisplay so the designer creates them for its instances. The
            // first goes through the callback helper and the other two through the base
            // AddCustomAttributes directly; either way all three end up on the same type.
            AddTypeAttributes(updateType, new FeatureAttribute(typeof(NewProjectSetupAdorner)));
            AddCustomAttributes(updateType, new FeatureAttribute(typeof(LannoRexToolsMenuProvider)));
            AddCustomAttributes(updateType, new FeatureAttribute(typeof(UpdateDisplayDefaultInitializer)));
                        
            #region CircularProgressIndicator
            // The progress indicator only gets this one attribute, which keeps it out of the
            // toolbox.
            Type circularProgressIndicatorType = typeof(CircularProgressIndicator);
            AddTypeAttributes(circularProgressIndicatorType, new ToolboxBrowsableAttribute(false));
            #endregion CircularProgressIndicator
        }

        /// <summary>
        /// Registers a callback for the given type; the lambda captures the attribute array and
        /// adds it to the type itself through the builder that the callback receives.
        /// </summary>
        private void AddTypeAttributes(Type type, params Attribute[] attribs)
        {
            AddCallback(type, b => b.AddCustomAttributes(attribs));
        }

        private void AddCategoryEditor(Type type, Type editorType)
        {
            AddCallback(type, b => b.AddCustomAttributes(CategoryEditor.CreateEditorAttribute(editorType)));
        }

        /// <summary>
        /// Same pattern as the type-level helper, but the attributes go onto the member named by
        /// memberName, which is passed through as a plain string.
        /// </summary>
        private void AddMemberAttributes(Type type, string memberName, params Attribute[] attribs)
        {
            AddCallback(type, b => b.AddCustomAttributes(memberName, attribs));
        }
    }
}
