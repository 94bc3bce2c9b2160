/*
 * Sets up, checks and test-compiles an update action whose behaviour is user-written C# or VB.NET
 * source. A new action gets a template class whose name avoids clashes with other dynamic actions
 * of the same language in the project. Validation parses the code with the SyntaxEditor .NET
 * language add-ons to find the action class name, caches that name, and flags duplicate names
 * among the project's builders. Preview compiles the code in a separate AppDomain inside a
 * temporary folder and writes the outcome to a log. The project must be set before code is checked
 * or previewed, and code changes go through Invalidate so the cached class name is cleared.
 */
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Addons.CSharp;
using ActiproSoftware.SyntaxEditor.Addons.DotNet.Ast;
using ActiproSoftware.SyntaxEditor.Addons.DotNet.Dom;
using ActiproSoftware.SyntaxEditor.Addons.VB;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Security;
using System.Threading;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate {
    [PreserveVisibleNames()]
    internal partial class DynamicActionBuilder : ActionBuilder, IProjectReferenceActionBuilder, IPreviewableActionBuilder {

        /// <summary>
        /// Project this builder belongs to. It stays null until the interface setter assigns it,
        /// and while it is null the code is neither checked nor previewed.
        /// </summary>
        private IActionProject mProject = null;
        /// <summary>
        /// True only during one Invalidate call, so ValidateActionCore can skip the parse-based
        /// checks. Invalidate resets it in a finally block.
        /// </summary>
        private bool mSkipCodeValidation = false;
        /// <summary>
        /// Reentrancy guard. Validating this builder can invalidate another builder, whose own
        /// validation can then invalidate this one again.
        /// </summary>
        private bool mValidating = false;
        /// <summary>
        /// Class name from the last parse that found one. A null value makes getActionClassName
        /// parse the code again.
        /// </summary>
        private string mCachedActionClassName = null;

        public DynamicActionBuilder() {}

        /// <summary>
        /// Narrows the base Action to DynamicAction with a cast, so the builder only works when
        /// paired with a DynamicAction.
        /// </summary>
        public new DynamicAction Action {
            get { return (DynamicAction)base.Action; }
        }

        /// <summary>
        /// Code checks need a known project and must not have been switched off by the current
        /// Invalidate call.
        /// </summary>
        private bool CheckCode {
            get { return (!mSkipCodeValidation) && (this.mProject != null); }
        }

        internal IActionProject Project {
            get { return mProject; }
        }

        IActionProject IProjectReferenceActionBuilder.Project {
            get { return mProject; }
            // Assigning the project also refreshes the display text through initialize.
            set {
                this.mProject = value;
                this.initialize();
            }
        }

        /// <summary>
        /// The language comes from user preferences before ResetCode runs, because ResetCode picks
        /// both the template and the name comparison rules from that language.
        /// </summary>
        protected override void InitializeNewAction() {
            this.initialize();

            this.Action.Language = UserPreferences.GetUserPreferences().DefaultDynamicActionLanguage;
            this.ResetCode();
        }

        protected override void InitializeExistingAction() {
            this.initialize();
        }

        private void initialize() {
            this.resetDisplayText();
        }

        /// <summary>
        /// Replaces the code with a starter class for the current language and then calls
        /// Invalidate(false), which drops the cached class name and revalidates. Braces are doubled
        /// because the template passes through String.Format. The C# template declares namespace
        /// DynamicCodeActions, so the unique name is sought among classes in that namespace. The VB
        /// template has no namespace, so its search uses an empty namespace.
        /// </summary>
        internal void ResetCode() {
            if (this.Action.Language == DynamicActionLanguage.CSharp) {
                this.Action.Code = String.Format(CultureInfo.InvariantCulture,
                   "using System;\r\n" +
            "using System.Collections.Generic;\r\n" +
            "using System.Text;\r\n" +
                    "using Ralbevio.LannoRex.Update.Engine.Core;\r\n" +
            "\r\n" +
            "namespace DynamicCodeActions {{\r\n" +
            "\tpublic class {0} : UpdateAction {{\r\n" +
            "\r\n" +
            "\t\tpublic override void Execute(UpdateContext context) {{\r\n" +
            "\t\t\t//Add code here to define the activity that this action\r\n" +
            "\t\t\t//should take on the client system during the update.\r\n" +
            "\r\n" +
            "\t\t}}\r\n" +
            "\r\n" +
            "\t\tpublic override void RollbackExecute(UpdateContext context) {{\r\n" +
            "\t\t\t//Add code here to undo work that was performed in the Execute\r\n" +
            "\t\t\t//method.  The method is not performed if the Execute method\r\n" +
            "\t\t\t//is not completed.\r\n" +
            "\r\n" +
            "\t\t}}\r\n" +
            "\t}}\r\n" +
            "}}",
                    this.findUniqueName("DynamicCodeActions"));
                this.Invalidate(false);
            } else if (this.Action.Language == DynamicActionLanguage.VBNet) {
                this.Action.Code = String.Format(CultureInfo.InvariantCulture,
                    "Imports Ralbevio.LannoRex.Update.Engine.Core\r\n" +
            "\r\n" +
            "Public Class {0}\r\n" +
            "\tInherits UpdateAction\r\n" +
            "\r\n" +
            "\tPublic Overrides Sub Execute(ByVal context As Ralbevio.LannoRex.Update.Engine.Core.UpdateContext)\r\n" +
            "\t\t'Add code here to define the activity that this action\r\n" +
            "\t\t'should take on the client system during the update.\r\n" +
            "\r\n" +
            "  End Sub\r\n" +
            "\r\n" +
            "  Public Overrides Sub RollbackExecute(ByVal context As Ralbevio.LannoRex.Update.Engine.Core.UpdateContext)\r\n" +
            "\t\t'Add code here to undo work that was performed in the Execute\r\n" +
            "\t\t'method.  The method is not performed if the Execute method\r\n" +
            "\t\t'is not completed.\r\n" +
            "\r\n" +
            "\tEnd Sub\r\n" +
            "\r\n" +
            "End Class",
                    this.findUniqueName(String.Empty));
                this.Invalidate(false);
            } else {
                // Any other language gets empty code, and findUniqueName is not called for it.
                this.Action.Code = String.Empty;
                this.Invalidate(false);
            }
        }

        /// <summary>
        /// Test-compiles the current code and writes progress, compiler messages and a final
        /// success or failure line to the log. The compiler object is created in a fresh AppDomain,
        /// and unloading that domain in the finally block releases whatever the compile loaded. All
        /// files go into a new folder under the temp path.
        /// </summary>
        void IPreviewableActionBuilder.Preview(IUpdateLog log, ResolveEventHandler resolveHandler) {
            if (this.Project == null) {
                log.WriteLine(Resources.DynamicActionBuilder_Preview_NoProject);
                return;
            }

            ValidationErrorCollection errors = new ValidationErrorCollection();
            // A failed parse passes an empty class name to the compiler. Parse errors collected
            // here are not logged; the log shows only the compiler's own messages.
            string actionClassName = this.getActionClassName(errors) ?? String.Empty;

            // The "N" format gives 32 hex digits without dashes, so each preview gets its own
            // folder name.
            string workingDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture));

            AppDomain currentDomain = null;

            try {
                currentDomain = AppDomain.CreateDomain("Dynamic Action Test Build");
                // The handler is attached before CreateInstanceAndUnwrap, so it is already in
                // place when the new domain loads the compiler's assembly. The finally block
                // removes it again before unloading.
                currentDomain.AssemblyResolve += new ResolveEventHandler(DynamicActionAssemblyResolver.Domain_AssemblyResolve);
                DynamicActionCompiler compiler = (DynamicActionCompiler)currentDomain.CreateInstanceAndUnwrap(
                    typeof(DynamicActionCompiler).Assembly.FullName,
                    typeof(DynamicActionCompiler).FullName);

                bool succeeded = false;

                log.WriteLine(Resources.DynamicActionBuilder_Preview_Starting);
                log.Indent();

                try {
                    if (!Directory.Exists(workingDirectory)) { Directory.CreateDirectory(workingDirectory); }

                    compiler.InitializeResolver(workingDirectory, resolveHandler);

                    List<String> assemblyPaths = new List<String>();

                    // References that the target framework does not already contain are copied
                    // into the working folder and compiled from there. Framework assemblies are
                    // used from their original paths. Two references with the same file name make
                    // File.Copy throw, and the catch below then logs the error and ends the
                    // preview.
                    foreach (DynamicActionAssemblyReference reference in this.Project.DynamicActionAssemblyReferences) {
                        if (!this.Project.DynamicActionTargetFramework.ContainsAssembly(reference.AssemblyName.FullName, false)) {
                            string referencePath = Path.Combine(workingDirectory, Path.GetFileName(reference.Path));
                            File.Copy(reference.Path, referencePath);
                            assemblyPaths.Add(referencePath);
                        } else {
                            assemblyPaths.Add(reference.Path);
                        }
                    }

                    // A single DynamicActionInfo describes the one class to compile, and null code
                    // is passed as an empty string.
                    DynamicActionCompileResult compileResult = compiler.CompileDynamicActionAssembly(
                        this.Project.DynamicActionTargetFramework,
                        this.Action.Language,
                        workingDirectory,
                        Path.GetTempPath(),
                        assemblyPaths,
                        new DynamicActionInfo[] {
                        new DynamicActionInfo(actionClassName, 0, 0, 0, this.Action.Code ?? String.Empty, false, null),
                    },
                        false, false);

                    // A non-null Error means the compile itself failed. Otherwise each compiler
                    // message is logged, and success is judged by HasErrors.
                    if (compileResult.Error != null) {
                        log.WriteLine(String.Format(CultureInfo.CurrentCulture, Resources.DynamicActionBuilder_Preview_ErrorFormat, compileResult.Error.Message));
                    } else {
                        foreach (string message in compileResult.CompileErrors) {
                            log.WriteLine(message);
                        }

                        succeeded |= !compileResult.HasErrors;
                    }
                } catch (Exception exp) {
                    // Out-of-memory, stack overflow and thread abort are rethrown. Any other
                    // failure is logged and ends the preview, and the finally block still unloads
                    // the domain.
                    if ((exp is OutOfMemoryException) || (exp is StackOverflowException) || (exp is ThreadAbortException)) {
                        throw;
                    } else {
                        log.WriteLine(String.Format(CultureInfo.CurrentCulture, Resources.DynamicActionBuilder_Preview_ErrorFormat, exp.Message));
                        return;
                    }
                }

                log.Unindent();

                if (succeeded) {
                    log.WriteLine(Resources.DynamicActionBuilder_Preview_Succeeded);
                } else {
                    log.WriteLine(Resources.DynamicActionBuilder_Preview_Failed);
                }
            } finally {
                if (currentDomain != null) {
                    currentDomain.AssemblyResolve -= new ResolveEventHandler(DynamicActionAssemblyResolver.Domain_AssemblyResolve);
                    AppDomain.Unload(currentDomain);
                }
            }

            // Deleting the temporary folder is best-effort: the listed file-system exceptions are
            // swallowed.
            try {
                Directory.Delete(workingDirectory, true);
            } catch (IOException) { } catch (NotSupportedException) { } catch (SecurityException) { } catch (UnauthorizedAccessException) { }
        }

        /// <summary>
        /// Returns the first name in the sequence DynamicAction1, DynamicAction2 and so on that no
        /// other dynamic action of the same language declares in the given namespace. VB names are
        /// compared ignoring case and C# names exactly. Example: if other C# actions declare
        /// DynamicCodeActions.DynamicAction1 and DynamicCodeActions.DynamicAction3, the loop tries
        /// 1, finds it taken, and returns DynamicAction2.
        /// </summary>
        private string findUniqueName(string namespaceName) {
            Dictionary<string, object> existingClassNames;
            StringComparison comparison;
            if (this.Action.Language == DynamicActionLanguage.VBNet) {
                existingClassNames = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                comparison = StringComparison.OrdinalIgnoreCase;
            } else if (this.Action.Language == DynamicActionLanguage.CSharp) {
                existingClassNames = new Dictionary<string, object>(StringComparer.Ordinal);
                comparison = StringComparison.Ordinal;
            } else {
                existingClassNames = null; comparison = StringComparison.Ordinal;
            }

            // With no project the set stays empty and DynamicAction1 is returned.
            if ((this.Project != null) && (existingClassNames != null)) {
                foreach (ProjectActionList actionList in this.Project.ActionLists) {
                    foreach (ActionBuilder builder in actionList.ActionBuilders) {
                        DynamicActionBuilder otherBuilder = builder as DynamicActionBuilder;
                        if ((builder != this) && (otherBuilder != null) && (otherBuilder.Action.Language == this.Action.Language)) {
                            string className = otherBuilder.GetActionClassName();
                            if (!String.IsNullOrEmpty(className)) {
                                // Splits the full name at its last dot, so "A.B.C" gives namespace
                                // "A.B" and class "C". A name with no dot has an empty namespace,
                                // which is how VB classes without a namespace match the empty
                                // string passed in.
                                int index = className.LastIndexOf('.');
                                string classNamespace;
                                if (index >= 0) {
                                    classNamespace = className.Substring(0, index);
                                    className = className.Substring(index + 1);
                                } else {
                                    classNamespace = String.Empty;
                                }

                                if ((String.Compare(namespaceName, classNamespace, comparison) == 0) && (!String.IsNullOrEmpty(className))) {
                                    // The dictionary serves as a set; only its keys matter.
                                    existingClassNames[className] = null;
                                }
                            }
                        }
                    }
                }
            }

            string uniqueName;
            int i = 1;
            do {
                // Post-increment means the first candidate is DynamicAction1.
                uniqueName = String.Format(CultureInfo.CurrentCulture, "DynamicAction{0}", i++);
            } while (existingClassNames.ContainsKey(uniqueName));
            return uniqueName;
        }

        /// <summary>
        /// Drops the cached class name so the next lookup parses the code again, then refreshes the
        /// display text, validates and raises ActionChanged. Passing true skips only the
        /// parse-based checks for this one call. The flag is cleared in finally even if validation
        /// or an event handler throws.
        /// </summary>
        internal void Invalidate(bool skipCodeValidation) {
            this.mCachedActionClassName = null;

            try {
                this.mSkipCodeValidation = skipCodeValidation;
                this.resetDisplayText();
                base.ValidateAction();
                base.OnActionChanged(EventArgs.Empty);
            } finally {
                this.mSkipCodeValidation = false;
            }
        }

        private void resetDisplayText() {
            // Every dynamic action shows the same fixed resource text.
            base.DisplayText = String.Format(CultureInfo.CurrentCulture, Resources.DynamicActionBuilder_DefaultDisplayText);
        }

        /// <summary>
        /// Maps the action language to a SyntaxEditor language. Any other value throws
        /// NotSupportedException, which getActionClassName does not catch.
        /// </summary>
        internal DotNetSyntaxLanguage CreateLanguage() {
            if (this.Action.Language == DynamicActionLanguage.CSharp) {
                return new CSharpSyntaxLanguage();
            } else if (this.Action.Language == DynamicActionLanguage.VBNet) {
                return new VBSyntaxLanguage();
            } else {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Checks run only when code checks are on and this builder sits in one of its project's
        /// action lists. The method reports a missing class and syntax errors. For each other
        /// non-skipped dynamic action of the same language with the same class name, it adds a
        /// duplicate error and invalidates that builder so it reports the clash too. Names are
        /// compared ignoring case for VB and exactly for C#.
        /// </summary>
        protected override void ValidateActionCore(ValidationErrorCollection errors) {
            if (this.mValidating) { return; } //Don't recurse

            try {
                this.mValidating = true;

                bool builderContained = false;
                if (this.Project != null) {
                    foreach (ProjectActionList actionList in this.Project.ActionLists) {
                        if (actionList.ActionBuilders.Contains(this)) {
                            builderContained = true;
                            break;
                        }
                    }
                }

                if (this.CheckCode && builderContained) {
                    // A null name means there were syntax errors, which were already added to
                    // errors, or no action class was found.
                    string cn = this.getActionClassName(errors);
                    if (cn != null) {
                        foreach (ProjectActionList actionList in this.Project.ActionLists) {
                            foreach (ActionBuilder builder in actionList.ActionBuilders) {
                                DynamicActionBuilder otherBuilder = builder as DynamicActionBuilder;
                                if (!actionList.ActionBuilders.IsBuilderSkipped(builder) && (builder != this) && (otherBuilder != null) && (otherBuilder.Action.Language == this.Action.Language)) {
                                    // Names of other builders come from their cache, or from a
                                    // parse that reports no errors.
                                    string otherClassName = otherBuilder.getActionClassName(null);
                                    if (this.Action.Language == DynamicActionLanguage.VBNet) {
                                        if (String.Compare(otherClassName, cn, StringComparison.OrdinalIgnoreCase) == 0) {
                                            errors.AddError(String.Format(CultureInfo.CurrentCulture, Resources.DynamicActionBuilder_Error_DuplicateClassNameFormat, cn));
                                            otherBuilder.Invalidate(false);
                                        }
                                    } else if (this.Action.Language == DynamicActionLanguage.CSharp) {
                                        if (String.Compare(otherClassName, cn, StringComparison.Ordinal) == 0) {
                                            errors.AddError(String.Format(CultureInfo.CurrentCulture, Resources.DynamicActionBuilder_Error_DuplicateClassNameFormat, cn));
                                            otherBuilder.Invalidate(false);
                                        }
                                    } else {
                                        throw new NotSupportedException();
                                    }
                                }
                            }
                        }
                    } else {
                        // This error is also added after syntax errors, so failing code yields
                        // both kinds of message.
                        errors.AddError(Resources.DynamicActionBuilder_Error_NoClassDefined);
                    }
                }
            } finally {
                this.mValidating = false;
            }
        }

        internal string GetActionClassName() {
            return this.getActionClassName(null);
        }

        /// <summary>
        /// Parses the code into a SyntaxEditor Document, with the project's resolver as language
        /// data. When there are no syntax errors, it asks validateCompilationUnit for the class
        /// name. Syntax errors go into errors only when errors is non-null. Project must be set,
        /// because its ProjectResolver is read. A found name is cached until Invalidate, while a
        /// null result is not cached, so code that fails is parsed again on each call.
        /// </summary>
        private string getActionClassName(ValidationErrorCollection errors) {
            if (this.mCachedActionClassName == null) {
                using (Document doc = new Document()) {
                    using (DotNetSyntaxLanguage language = this.CreateLanguage()) {
                        doc.Language = language;
                        doc.LanguageData = this.Project.ProjectResolver;
                        doc.Text = this.Action.Code;
                        // Runs a semantic parse over the whole text, which fills
                        // SemanticParseData.
                        doc.Language.PerformSemanticParse(doc, new TextRange(0, doc.Text.Length), SemanticParseFlags.None);
                        CompilationUnit cu = doc.SemanticParseData as CompilationUnit;
                        if (cu != null) {
                            if (cu.SyntaxErrors.Count == 0) {
                                //Find the UpdateAction-derived class
                                this.mCachedActionClassName = this.validateCompilationUnit(cu, errors);
                            } else if (errors != null) {
                                foreach (SyntaxError se in cu.SyntaxErrors) {
                                    errors.AddError(String.Format(CultureInfo.CurrentCulture, Resources.DynamicActionBuilder_Error_SyntaxErrorFormat, se.Message));
                                }
                            }
                        }
                    }
                }
            }
            return this.mCachedActionClassName;
        }

        /// <summary>
        /// Shows the editor only when the provider offers an action editor service. The resolver
        /// service is passed along and may be null.
        /// </summary>
        public override void StartEditingAction(IServiceProvider provider) {
            if (provider == null) { return; }

            IWindowsFormsActionEditorService actionEditorService = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
            IAssemblyResolverService resolverService = provider.GetService(typeof(IAssemblyResolverService)) as IAssemblyResolverService;

            if (actionEditorService != null) {
                DynamicActionBuilderEditor editor = new DynamicActionBuilderEditor();
                editor.ResolverService = resolverService;
                editor.Builder = this;

                actionEditorService.ShowControl(editor);
            }
        }

        /// <summary>
        /// The explicit interface members expose the base members, because the typed Action
        /// property hides base.Action.
        /// </summary>
        UpdateAction IPreviewableActionBuilder.Action {
            get { return base.Action; }
        }

        string IPreviewableActionBuilder.Description {
            get { return base.Description; }
        }
    }
}
