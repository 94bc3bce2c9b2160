using System;
using System.Diagnostics.CodeAnalysis;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using System.Globalization;
using System.ComponentModel;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    /// <summary>
    /// Provides an abstract base class for action builders that manage registry actions.
    /// </summary>
    [PreserveVisibleNames]
    internal abstract class RegistryActionBuilder : ActionBuilder
    {
        /// <summary>
        /// Gets a format specifier that determines the display name of current action.
        /// </summary>
        /// <value>The format specifier that determines the display name of the action that the builder manages.</value>
        protected abstract string DisplayTextFormat
        { get; }

        /// <summary>
        /// Gets the registry key info.
        /// </summary>
        /// <value>The registry key info.</value>
        protected abstract RegistryKeyInfo Key
        { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistryActionBuilder" /> class.
        /// </summary>
        public RegistryActionBuilder() { }

        /// <summary>
        /// Initializes a new action of the associated action type.
        /// </summary>
        protected override void InitializeNewAction()
        {
            this.initialize();
        }

        /// <summary>
        /// Initializes an existing action of the associated action type.
        /// </summary>
        protected override void InitializeExistingAction()
        {
            this.initialize();
        }

        private void initialize()
        {
            resetDisplayText();
        }

        internal void Invalidate()
        {
            this.resetDisplayText();
            this.ValidateAction();
            this.OnActionChanged(EventArgs.Empty);
        }

        private void resetDisplayText()
        {
            // Example: with KeyPath "\\Software\\X", the display shows "Software\\X"; a null
            // KeyPath shows as empty.
            this.DisplayText = string.Format(CultureInfo.CurrentCulture, this.DisplayTextFormat,
                UIUtility.GetEnumDisplayName(Key.Hive),
                trimLeadingSlash(Key.KeyPath));
        }

        private static string trimLeadingSlash(string path)
        {
            if (path == null)
                return string.Empty;
            else if (path.Length > 0 && path[0] == '\\')
                return path.Substring(1);
            else
                return path;
        }

        /// <summary>
        /// Validates key path.
        /// </summary>
        /// <param name="errors">The errors.</param>
        protected void ValidateKeyPath(ValidationErrorCollection errors)
        {
            // A path holding expansions is checked only after expansion, so no checks run here.
            if (ExpansionHelper.ContainsExpansions(Key.KeyPath))
                return;
            string requiredRoot;
            try
            {
                requiredRoot = RegistryKeyInfo.GetRequiredRootKeyForHive(Key.Hive);
            }
            catch (InvalidEnumArgumentException)
            {
                // An unrecognized hive has no required root, so the root check is skipped.
                requiredRoot = string.Empty;
            }

            if (!string.IsNullOrEmpty(Key.KeyPath))
            {
                // Find the lengths of each key in the path and ensure there's no blank key, since
                // MSDN lists these as exceptions
                int lastBeginIndex = 0;
                string keyPath = Key.KeyPath;
                bool blankKeyReported = false;
                int index;
                while ((index = keyPath.IndexOf('\\', lastBeginIndex)) >= 0)
                {
                    if (index == lastBeginIndex)
                    {
                        // An empty segment at the very start is not reported, so a single leading
                        // backslash is allowed. The blank-key error is added only once.
                        if (index > 0 && !blankKeyReported)
                        {
                            blankKeyReported = true;
                            errors.AddError(Properties.Resources.RegistryKeyValidation_KeyContainsBlankKey);
                        }
                    }
                    else if (index - lastBeginIndex >= 256)
                    {
                        errors.AddError(string.Format(CultureInfo.CurrentCulture, Properties.Resources.RegistryKeyValidation_KeyTooLong,
                            keyPath.Substring(lastBeginIndex, index - lastBeginIndex)));
                    }

                    lastBeginIndex = index + 1;
                }
                // The last segment has no trailing backslash, so it is checked separately.
                if (keyPath.Length - lastBeginIndex >= 256)
                {
                    errors.AddError(string.Format(CultureInfo.CurrentCulture, Properties.Resources.RegistryKeyValidation_KeyTooLong,
                        keyPath.Substring(lastBeginIndex, keyPath.Length - lastBeginIndex)));
                }
                // The path must equal the required root or begin with it followed by a backslash.
                // With root "Software", "SoftwareX" fails and "Software\\X" passes.
                if (!string.IsNullOrEmpty(requiredRoot)
                    && (string.Compare(keyPath, 0, requiredRoot, 0, requiredRoot.Length, StringComparison.OrdinalIgnoreCase) != 0
                    || (keyPath.Length > requiredRoot.Length && keyPath[requiredRoot.Length] != '\\')))
                {
                    // The key is not in the required root and isn't the required root itself
                    // (MSDN lists a limit of 255 characters on the total length of the subkey for
                    // Platform SDK & Windows 9.x; XP is limited to 255 characters from
                    // HKEY_CURRENT_USER, but some inspection of the code suggests that there is
                    // no distinction, so we'll treat the subkey name as unlimited in length.)
                    errors.AddError(string.Format(CultureInfo.CurrentCulture, Properties.Resources.RegistryKeyValidation_MissingRequiredRoot,
                        requiredRoot));
                }
            }
            else if (!string.IsNullOrEmpty(requiredRoot))
            {
                errors.AddError(string.Format(CultureInfo.CurrentCulture, Properties.Resources.RegistryKeyValidation_MissingRequiredRoot,
                    requiredRoot));
            }
        }
    }
}
