/*
 * Sets up an action that either carries a patch, generated at build time from a base file to a
 * target file, or, when no patch is produced, the marker for copying the file. PrepareForBuild
 * rewrites the action for the build output: it drops the base path, shortens the target to its
 * file name, and records the patch file name and the target's MD5 hash. It also saves the original
 * paths so CleanupAfterBuild can put them back, so the two calls are paired. The project must be
 * set before validation or a build, since both turn the stored paths into full ones through it.
 */
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using System;
using System.Security.Cryptography;
using System.Globalization;
using System.ComponentModel;
using System.IO;

namespace Ralbevio.LannoRex.Update.MakeUpdate {
    [PreserveVisibleNames()]
    internal class PatchFileActionBuilder : ActionBuilder, IProjectReferenceActionBuilder {
        /// <summary>
        /// Paths saved by PrepareForBuild and restored by CleanupAfterBuild; both are null outside
        /// a build.
        /// </summary>
        private string mOriginalBaseFileName = null;
        private string mOriginalTargetFileName = null;

        private IActionProject mProject = null;

        public PatchFileActionBuilder() { }

        public new PatchFileAction Action {
            get { return (PatchFileAction)base.Action; }
        }

        /// <summary>
        /// Reads the same field through the explicit interface property.
        /// </summary>
        internal IActionProject Project {
            get { return ((IProjectReferenceActionBuilder)this).Project; }
        }

        IActionProject IProjectReferenceActionBuilder.Project {
            get { return this.mProject; }
            // Unlike some builders, setting the project here does not refresh the display text.
            set { this.mProject = value; }
        }

        protected override void InitializeNewAction() {
            this.initialize();
        }

        protected override void InitializeExistingAction() {
            this.initialize();
        }

        private void initialize() {
            this.resetDisplayText();
        }

        internal void Invalidate() {
            this.resetDisplayText();
            this.ValidateAction();
            this.OnActionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Only the file-name part of the base path is shown.
        /// </summary>
        private void resetDisplayText() {
            if (!String.IsNullOrEmpty(this.Action.BaseFileName)) {
                base.DisplayText =
                    String.Format(CultureInfo.CurrentCulture,
                        Resources.PatchFileActionBuilder_DefaultDisplayText,
                        Path.GetFileName(this.Action.BaseFileName));
            } else {
                base.DisplayText = Resources.PatchFileActionBuilder_DefaultDisplayTextNoBaseFile;
            }
        }

        /// <summary>
        /// Each missing prerequisite adds its own error: the SDK bin folder that PatchHelper looks
        /// up, and the base and target files after ReconstructPath resolves their stored paths.
        /// </summary>
        protected override void ValidateActionCore(ValidationErrorCollection errors) {
            if (String.IsNullOrEmpty(PatchHelper.GetWindowsSdkBin())) {
                errors.AddError(Resources.PatchFileActionBuilder_MissingWindowsSdk);
            }
            if (!File.Exists(this.mProject.ReconstructPath(this.Action.BaseFileName))) {
                errors.AddError(Resources.PatchFileActionBuilder_MissingBaseFile);
            }
            if (!File.Exists(this.mProject.ReconstructPath(this.Action.TargetFileName))) {
                errors.AddError(Resources.PatchFileActionBuilder_MissingTargetFile);
            }
        }

        public override void PrepareForBuild(BuildContext context) {
            if (context.Log != null) { context.Log.Indent(); }

            // The originals are saved before anything changes, so CleanupAfterBuild, which is also
            // called below on failure, can restore them.
            this.mOriginalBaseFileName = this.Action.BaseFileName;
            this.mOriginalTargetFileName = this.Action.TargetFileName;
            try {
                string source = this.mProject.ReconstructPath(this.mOriginalBaseFileName);
                string target = this.mProject.ReconstructPath(this.mOriginalTargetFileName);

                // Only paths are changed here. The target path is resolved from the saved original
                // first, so it stays usable after the property is shortened.
                this.Action.BaseFileName = null; //This is not otherwise needed at client-side runtime and is unique for each target of the patch
                this.Action.TargetFileName = Path.GetFileName(target); //Since we never have to support renames, we can do this without ambiguity

                // The patch goes into a GUID-named file in the build directory, and the action
                // keeps only that generated file name.
                string patchPath = Path.Combine(context.BuildDirectory, Guid.NewGuid().ToString("N"));
                // A null result means no patch was produced and the file is copied instead. A true
                // or false result is stored as UsesPatch.
                bool? compatible = PatchHelper.CreatePatchFile(context, source, target, patchPath, false);
                if (compatible.HasValue) {
                    this.Action.PatchFileName = Path.GetFileName(patchPath);
                    this.Action.UsesPatch = compatible.Value;

                    FileAttributes sourceAttributes = File.GetAttributes(patchPath);
                    FileAttributes targetAttributes = File.GetAttributes(target);

                    // Copies the target's ReadOnly and Hidden bits onto the patch file and keeps
                    // its other attributes; sourceAttributes holds the patch file's attributes.
                    // Example: patch Archive and target ReadOnly|Archive give masked values 0 and
                    // ReadOnly, so the patch becomes Archive|ReadOnly.
                    FileAttributes compareMask = FileAttributes.ReadOnly | FileAttributes.Hidden;

                    if ((sourceAttributes & compareMask) != (targetAttributes & compareMask)) {
                        File.SetAttributes(patchPath, (sourceAttributes & ~(compareMask)) | (targetAttributes & compareMask));
                    }

                } else {
                    // "*" in PatchFileName marks a full copy instead of a patch.
                    this.Action.PatchFileName = "*"; //Don't patch, copy file
                    this.Action.UsesPatch = false; //We don't need to rename so it's the same as compatible
                }

                // Hashes the target file as it exists now. MD5 gives 16 bytes, which Base64 turns
                // into 24 characters.
                using (FileStream fileStream = File.Open(target, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                    using (MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider()) {
                        byte[] hash = md5Provider.ComputeHash(fileStream);
                        this.Action.TargetFileHash = Convert.ToBase64String(hash);
                    }
                }
            } catch (Exception) {
                this.CleanupAfterBuild(context);
                throw;
            }

            if (context.Log != null) { context.Log.Unindent(); }
        }

        /// <summary>
        /// Restores only the two paths. PatchFileName, UsesPatch and TargetFileHash keep their
        /// build values.
        /// </summary>
        public override void CleanupAfterBuild(BuildContext context) {
            this.Action.BaseFileName = this.mOriginalBaseFileName;
            this.Action.TargetFileName = this.mOriginalTargetFileName;

            this.mOriginalBaseFileName = null;
            this.mOriginalTargetFileName = null;
        }

        /// <summary>
        /// The editor is shown only when the provider offers an action editor service.
        /// </summary>
        public override void StartEditingAction(IServiceProvider provider) {
            if (provider == null) { return; }

            IWindowsFormsActionEditorService actionEditorService = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
            
            if (actionEditorService != null) {
                PatchFileActionBuilderEditor editor = new PatchFileActionBuilderEditor();
                editor.Builder = this;

                actionEditorService.ShowControl(editor);
            }
        }
    }
}
