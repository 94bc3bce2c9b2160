/*
 * Builds and edits an action that sets a list of values under one registry key. The typed Action
 * feeds the key and a resource display format to the RegistryActionBuilder base. Validation checks
 * the key path, then rejects value names that repeat, ignoring case. PrepareForBuild only logs the
 * values, and StartEditingAction hands this builder to a SetRegistryValuesActionBuilderEditor.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    [PreserveVisibleNames]
    internal class SetRegistryValuesActionBuilder : RegistryActionBuilder
    {
        #region Constructors

        public SetRegistryValuesActionBuilder()
        { }
        #endregion

        #region Properties

        /// <summary>
        /// Hides the base Action with a typed view; the cast fails if the base holds another action
        /// type.
        /// </summary>
        public new SetRegistryValuesAction Action
        {
            get { return (SetRegistryValuesAction)base.Action; }
        }

        protected override RegistryKeyInfo Key
        {
            get
            {
                return Action.Key;
            }
        }

        protected override string DisplayTextFormat
        {
            get
            {
                return Properties.Resources.SetRegistryValuesActionBuilder_DefaultDisplayText;
            }
        }
        #endregion
        #region Overrides

        /// <summary>
        /// Example: names "Path", "path", null and "" leave "Path" and "" in names and put "path"
        /// and "" in dups, so one error lists "path" and the default-value text; a name seen three
        /// times is still listed once.
        /// </summary>
        protected override void ValidateActionCore(ValidationErrorCollection errors)
        {
            ValidateKeyPath(errors);

            Dictionary<string, object> dups = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, object> names = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (RegistryValue val in Action.Values) {
                // A null name becomes empty, so it clashes with an explicit empty name; both stand
                // for the key's default value.
                string name = val.Name ?? String.Empty;
                if (names.ContainsKey(name)) {
                    dups[name] = null;
                }
                else
                    names.Add(name, null);
            }
            if (dups.Count > 0) {
                string[] dupNames = new string[dups.Count];
                int i = 0;
                foreach (string str in dups.Keys) {
                    if (String.IsNullOrEmpty(str)) {
                        dupNames[i++] = Resources.RegistryValue_Default;
                    }
                    else {
                        dupNames[i++] = str;
                    }
                }
                errors.AddError(String.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.RegistryValues_DuplicateValues, String.Join(Resources.RegistryValues_DuplicateValuesSeparator, dupNames)));
            }
        }

        public override void PrepareForBuild(BuildContext context)
        {
            // A section headed by the value count encloses one section per value holding its kind
            // and text; the using blocks close them in reverse order.
            using (LogHelper.CreateLogSection(context, Resources.SetRegistryValuesActionBuilder_Log_ValuesHeaderFormat, Action.Values.Count)) {
                for (int i = 0; i < Action.Values.Count; i++) {
                    RegistryValue val = Action.Values[i];
                    using (LogHelper.CreateLogSection(context, Resources.SetRegistryValuesActionBuilder_Log_ValueNameHeaderFormat, val.Name)) {
                        // The resource key comes from the enum name, such as
                        // RegistryValueKind_DWord; ResourceManager.GetString returns null when
                        // there is no such entry.
                        LogHelper.WriteLine(context, Resources.SetRegistryValuesActionBuilder_Log_ValueTypeFormat, Resources.ResourceManager.GetString("RegistryValueKind_" + val.ValueKind.ToString()));
                        LogHelper.WriteLine(context, Resources.SetRegistryValuesActionBuilder_Log_ValueValueFormat, val.ValueText);
                    }
                }
            }
        }

        /// <summary>
        /// Without a provider or an editor service nothing is shown; Builder is set through the
        /// ActionBuilderEditor cast because the editor's own Builder is a private read-only view.
        /// </summary>
        public override void StartEditingAction(IServiceProvider provider)
        {
            if (provider == null) {
                return;
            }

            IWindowsFormsActionEditorService service =
                provider.GetService(typeof(IWindowsFormsActionEditorService))
                as IWindowsFormsActionEditorService;
            if (service != null) {
                SetRegistryValuesActionBuilderEditor control =
                    new SetRegistryValuesActionBuilderEditor();
                ((ActionBuilderEditor)control).Builder = this;
                service.ShowControl(control);
            }
        }


        #endregion
    }
}
