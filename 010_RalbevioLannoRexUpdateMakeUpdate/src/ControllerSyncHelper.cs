/*
 * Produces a project's update controller settings in three forms: an XAML element snippet, a
 * source-code snippet generated through CodeDom in the project's language, and a clipboard package
 * holding both a property bag and that code. A helper is built from a project, an optional
 * existing controller and an optional publish location. In every output, whether a controller is
 * present decides between the full settings and an identity-only set of application id, key and
 * location. The update location is taken from the controller first and falls back to the publish
 * location's upload directory for the project.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    using System;
    using System.CodeDom;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Drawing.Design;
    using System.Globalization;
    using System.IO;
    using System.Windows.Forms;
    using Ralbevio.LannoRex.Update.Controller;
    using Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties;
    
    /// <summary>
    /// Provides routines to assist syncing project update settings with the setting in a pasted component.
    /// </summary>
    internal class ControllerSyncHelper
    {
        /// <summary>
        /// Required; its ApplicationId and PublicKey feed every output, and it is passed to the
        /// publish location to work out the upload directory.
        /// </summary>
        private UpdateProject mProject;
        /// <summary>
        /// Stays null when the two-argument constructor is used, and that null is what selects the
        /// identity-only branch in each output method.
        /// </summary>
        private UpdateController mController;
        /// <summary>
        /// May be null in either constructor, so every use checks it before asking for an upload
        /// directory.
        /// </summary>
        private PublishLocation mLocation;
    
        /// <summary>
        /// Initializes a new instance of the <see cref="ControllerSyncHelper"/> class.
        /// </summary>
        /// <param name="project">The project for the controller sync helper.</param>
        /// <param name="location">The location publish location for the sync helper.</param>
        public ControllerSyncHelper(UpdateProject project, PublishLocation location)
        {
            // Only the project is checked; a null location is allowed and simply drops the
            // location fallback.
            if (project == null)
            {
                throw new ArgumentNullException("project");
            }
    
            this.mProject = project;
            this.mLocation = location;
        }
    
        /// <summary>
        /// Initializes a new instance of the <see cref="ControllerSyncHelper"/> class.
        /// </summary>
        /// <param name="project">The project for the controller sync helper.</param>
        /// <param name="controller">The existing update controller for the project.</param>
        /// <param name="location">The location publish location for the sync helper.</param>
        public ControllerSyncHelper(UpdateProject project, UpdateController controller, PublishLocation location)
        {
            // The controller is required here, because this overload is the one that turns on the
            // full-settings branches.
            if (project == null)
            {
                throw new ArgumentNullException("project");
            }
            else if (controller == null)
            {
                throw new ArgumentNullException("controller");
            }
    
            this.mProject = project;
            this.mController = controller;
            this.mLocation = location;
        }
    
        /// <summary>
        /// Gets the current update controller code snippet.
        /// </summary>
        /// <param name="codeProvider">The code provider to use, which will change based on the development language of the project.</param>
        /// <returns>The data object containing the controller code snippet</returns>
        public string GetControllerCodeSnippet(CodeDomProvider codeProvider)
        {
            // The code language follows the provider passed in, so the same settings produce C#
            // text from one provider and other syntax from another.
            return this.buildSettingsCode(codeProvider);
        }
    
        /// <summary>
        /// Gets the current update controller xaml snippet.
        /// </summary>
        /// <returns>The data object containing the controller xaml snippet.</returns>
        public string GetControllerXamlSnippet()
        {
            // With a controller, the element carries its identity, location, version mode,
            // optional version, optional credentials and elevation; without one, only identity and
            // location.
            if (this.mController != null)
            {
                string version;
                // The explicit Version attribute appears only when the host assembly version is
                // not used; otherwise the {4} slot in the template stays empty.
                if (!this.mController.UseHostAssemblyVersion)
                {
                    version = Environment.NewLine + "    Version=\"" + this.mController.Version.ToString() + "\"";
                }
                else
                {
                    version = string.Empty;
                }
    
                string credentialInformation;
                // Credentials are written only when a user name is set; a null password or domain
                // becomes an empty attribute value rather than being left out.
                if (!string.IsNullOrEmpty(this.mController.UpdateLocationUserName))
                {
                    // {0} is the line break that puts each attribute on its own indented line. The
                    // credential values are inserted through XMLEncode.
                    credentialInformation = string.Format(
                        CultureInfo.InvariantCulture,
                        @"{0}    UpdateLocationUserName=""{1}""{0}    UpdateLocationPassword=""{2}""{0}    UpdateLocationDomain=""{3}""",
                        Environment.NewLine,
                        XMLEncode(this.mController.UpdateLocationUserName),
                        XMLEncode(this.mController.UpdateLocationPassword ?? string.Empty),
                        XMLEncode(this.mController.UpdateLocationDomain ?? string.Empty));
                }
                else
                {
                    credentialInformation = string.Empty;
                }
    
                // Location order: the controller's own UpdateLocation, else the publish location's
                // upload directory, else no attribute at all.
                string location = this.mController.UpdateLocation;
                if (string.IsNullOrEmpty(location) && (this.mLocation != null))
                {
                    location = this.mLocation.GetUploadDirectory(this.mProject);
                }
    
                string locationAttribute;
                if (!string.IsNullOrEmpty(location))
                {
                    locationAttribute = string.Format(CultureInfo.InvariantCulture, @"{0}    UpdateLocation=""{1}""", Environment.NewLine, XMLEncode(location));
                }
                else
                {
                    locationAttribute = string.Empty;
                }
    
                // The controller's ApplicationId and PublicKeyToken are used here, while the code
                // snippet and the clipboard bag take them from the project. UseHostAssemblyVersion
                // is written by Boolean.ToString, so the attribute reads True or False.
                return string.Format(
                    CultureInfo.InvariantCulture,
@"<!--Add namespace declaration:
xmlns:ralbevio=""http://schemas.talvinor.com/wpf/xaml/lannorexupdate""-->

<ralbevio:UpdateDisplay ApplicationId=""{0}""
		PublicKeyToken=""{1}""{2}
		UseHostAssemblyVersion=""{3}""{4}{5} 
		ElevationType=""{6}"">
</ralbevio:UpdateDisplay>",
                        this.mController.ApplicationId.ToString(),
                        XMLEncode(this.mController.PublicKeyToken),
                        locationAttribute,
                        this.mController.UseHostAssemblyVersion.ToString(CultureInfo.InvariantCulture),
                        version,
                        credentialInformation,
                        this.mController.ElevationType.ToString());
            }
            else
            {
                string locationAttribute;
                // Unlike the controller branch, the attribute is written whenever a publish
                // location exists, even if its upload directory is null or empty, giving
                // UpdateLocation with an empty value.
                if (this.mLocation != null)
                {
                    locationAttribute = string.Format(CultureInfo.InvariantCulture, @"{0}    UpdateLocation=""{1}""", Environment.NewLine, XMLEncode(this.mLocation.GetUploadDirectory(this.mProject) ?? string.Empty));
                }
                else
                {
                    locationAttribute = string.Empty;
                }
    
                // Only the project's identity is written, so the element has no version,
                // credential or elevation attributes.
                return string.Format(
                    CultureInfo.InvariantCulture,
@"<!--Add namespace declaration:
xmlns:ralbevio=""http://schemas.talvinor.com/wpf/xaml/lannorexupdate""-->

<ralbevio:UpdateDisplay ApplicationId=""{0}""
		PublicKeyToken=""{1}""{2}>
</ralbevio:UpdateDisplay>", this.mProject.ApplicationId.ToString(), XMLEncode(this.mProject.PublicKey), locationAttribute);
            }        
        }

        /// <summary>
        /// Escapes the five XML special characters so a value can sit inside a quoted attribute.
        /// The ampersand is replaced first so the entities added by the later replacements are not
        /// escaped again: a&lt;b gives a&amp;lt;b, whereas doing &amp; last would give
        /// a&amp;amp;lt;b. A null Value throws, which is why callers coalesce nullable credentials
        /// to empty.
        /// </summary>
        private static string XMLEncode(string Value)
        {
            return Value.Replace("&", "&amp;").Replace("'", "&apos;").Replace("\"", "&quot;").Replace("<", "&lt;").Replace(">", "&gt;");
        }
    
        /// <summary>
        /// Copies the project dependent settings to the clipboard.
        /// </summary>
        /// <param name="codeProvider">The code provider.</param>
        public void CopyControllerProjectSettings(CodeDomProvider codeProvider)
        {
            // The placeholder type is found by its full name through reflection over the
            // controller's assembly, and the clipboard data is built as toolbox data for that type
            // when it is present.
            ToolboxItem toolboxItem = null;
    
            foreach (Type type in typeof(UpdateController).Assembly.GetTypes())
            {
                if (type.FullName == "Ralbevio.LannoRex.Update.Controller.Internal.PastedControllerPlaceholder")
                {
                    toolboxItem = new ToolboxItem(type);
                    break;
                }
            }
    
            IDataObject clipboardContent;
            // If the type is missing, or the container is not implemented, a plain DataObject is
            // used and still carries the property bag and the code text.
            if (toolboxItem != null)
            {
                try
                {
                    clipboardContent = new ToolboxItemContainer(toolboxItem).ToolboxData;
                }
                catch (NotImplementedException)
                {
                    // Mono has no toolbox container: the plain data object carries the settings.
                    clipboardContent = new DataObject();
                }
            }
            else
            {
                clipboardContent = new DataObject();
            }
    
            // Each key is added at most once per branch, since Dictionary.Add throws on a
            // duplicate key. The first entry has an empty value and serves only as a marker for
            // this kind of content.
            Dictionary<string, string> propertyBag = new Dictionary<string, string>();
    
            if (this.mController != null)
            {
                propertyBag.Add("Ralbevio.LannoRex.Update.UpdateController settings", string.Empty);
                // An empty format string gives the Guid's default form of 32 hex digits in
                // hyphen-separated groups.
                propertyBag.Add("AppId", this.mProject.ApplicationId.ToString(string.Empty, CultureInfo.InvariantCulture));
                // Same location fallback as the XAML and code snippets, and UpdateLocation is left
                // out of the bag when no location is found.
                string location = this.mController.UpdateLocation;
                if (string.IsNullOrEmpty(location) && (this.mLocation != null))
                {
                    location = this.mLocation.GetUploadDirectory(this.mProject);
                }

                if (!string.IsNullOrEmpty(location))
                {
                    propertyBag.Add("UpdateLocation", location);
                }

                propertyBag.Add("PublicKeyToken", this.mProject.PublicKey);
                propertyBag.Add("ElevationType", this.mController.ElevationType.ToString());
                // Booleans and the elevation enum are stored as their ToString text; the
                // credential entries are stored even when null or empty.
                propertyBag.Add("UseHostAssemblyVersion", this.mController.UseHostAssemblyVersion.ToString());
                propertyBag.Add("UpdateLocationUserName", this.mController.UpdateLocationUserName);
                propertyBag.Add("UpdateLocationPassword", this.mController.UpdateLocationPassword);
                propertyBag.Add("UpdateLocationDomain", this.mController.UpdateLocationDomain);
    
                // The bag goes under the Serializable format and the generated code goes in as a
                // plain string, so one paste can read either form.
                clipboardContent.SetData(DataFormats.Serializable, propertyBag);
                clipboardContent.SetData(this.GetControllerCodeSnippet(codeProvider));
            }
            else
            {
                propertyBag.Add("Ralbevio.LannoRex.Update.UpdateController settings", string.Empty);
                propertyBag.Add("AppId", this.mProject.ApplicationId.ToString(string.Empty, CultureInfo.InvariantCulture));
                if (this.mLocation != null)
                {
                    // Here the key is added whenever a publish location exists, even if the upload
                    // directory it returns is null.
                    propertyBag.Add("UpdateLocation", this.mLocation.GetUploadDirectory(this.mProject));
                }

                propertyBag.Add("PublicKeyToken", this.mProject.PublicKey);
    
                clipboardContent.SetData(DataFormats.Serializable, propertyBag);
                clipboardContent.SetData(this.GetControllerCodeSnippet(codeProvider));
            }

            // Passing true keeps the data on the clipboard after the application exits, and the
            // call is retried up to 5 times, 100 milliseconds apart, if the clipboard is busy.
            Clipboard.SetDataObject(clipboardContent, true, 5, 100);
        }
        
        /// <summary>
        /// Renders the statement list one statement at a time, in order, into a single writer using
        /// default generator options, so the snippet's text and layout follow the provider's
        /// language.
        /// </summary>
        private string buildSettingsCode(CodeDomProvider codeProvider)
        {
            using (StringWriter sw = new StringWriter(CultureInfo.InvariantCulture))
            {
                List<CodeStatement> codeStatements = this.createSettingsCode(codeProvider);
                CodeGeneratorOptions options = new CodeGeneratorOptions();
                foreach (CodeStatement codeStatement in codeStatements)
                {
                    codeProvider.GenerateCodeFromStatement(codeStatement, sw, options);
                }

                return sw.ToString();
            }
        }
        
        private List<CodeStatement> createSettingsCode(CodeDomProvider codeProvider)
        {
            // Written as a name string rather than a Type, so the generated code refers to the
            // controller type by its full name.
            CodeTypeReference type = new CodeTypeReference("Ralbevio.LannoRex.Update.Controller.UpdateController");
        
            List<CodeStatement> statements = new List<CodeStatement>();
    
            string controllerVariableName = Resources.ControllerSettingsCode_ControllerVariableName;
            string controllerFieldName = Resources.ControllerSettingsCode_ControllerFieldName;
        
            CodeVariableReferenceExpression controllerVariable = new CodeVariableReferenceExpression(controllerVariableName);
            // The field is reached through this, which the provider writes in its own syntax, for
            // example Me in Visual Basic.
            CodeFieldReferenceExpression controllerField = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), controllerFieldName);
            using (StringWriter sw = new StringWriter(CultureInfo.InvariantCulture))
            {
                CodeGeneratorOptions options = new CodeGeneratorOptions();
                codeProvider.GenerateCodeFromStatement(new CodeExpressionStatement(controllerField), sw, options);

                statements.Add(new CodeCommentStatement(string.Format(CultureInfo.InvariantCulture, Resources.ControllerSettingsCode_TodoComment, sw.ToString().Trim())));
            }

            statements.Add(new CodeCommentStatement(new CodeComment()));
            statements.Add(new CodeCommentStatement(Resources.ControllerSettingsCode_Comment));
            // The local is initialized from the field, and every later assignment goes through the
            // local.
            statements.Add(new CodeVariableDeclarationStatement(type, controllerVariableName, controllerField));
            statements.Add(new CodeCommentStatement(new CodeComment("Identity properties")));
            // The application id is emitted as a new Guid built from its string form, so the
            // generated code rebuilds the same value when it runs.
            statements.Add(new CodeAssignStatement(
                new CodePropertyReferenceExpression(controllerVariable, "ApplicationId"),
                new CodeObjectCreateExpression(typeof(Guid), new CodePrimitiveExpression(this.mProject.ApplicationId.ToString(string.Empty, CultureInfo.InvariantCulture)))));
            statements.Add(new CodeAssignStatement(
                new CodePropertyReferenceExpression(controllerVariable, "PublicKeyToken"),
                new CodePrimitiveExpression(this.mProject.PublicKey)));
            statements.Add(new CodeCommentStatement(new CodeComment("Behavior properties")));
            // Starts null so that, with no controller, only the publish location can supply a
            // value.
            string location = null;
            if (this.mController != null)
            {
                location = this.mController.UpdateLocation;
            }

            // When neither source gives a non-empty location, no UpdateLocation assignment is
            // generated.
            if (string.IsNullOrEmpty(location) && (this.mLocation != null))
            {
                location = this.mLocation.GetUploadDirectory(this.mProject);
            }

            if (!string.IsNullOrEmpty(location))
            {
                statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(controllerVariable, "UpdateLocation"), new CodePrimitiveExpression(location)));
            }
    
            // Without a controller, the snippet stops after identity and location, matching the
            // identity-only XAML and clipboard outputs.
            if (this.mController != null)
            {
                statements.Add(new CodeAssignStatement(
                        new CodePropertyReferenceExpression(controllerVariable, "UseHostAssemblyVersion"),
                        new CodePrimitiveExpression(this.mController.UseHostAssemblyVersion)));
                if (!this.mController.UseHostAssemblyVersion)
                {
                    CodeTypeReference versionType = new CodeTypeReference(typeof(Version));
                    // Emitted as new Version(text) from the version string, so only the parts that
                    // are defined are written.
                    statements.Add(new CodeAssignStatement(
                        new CodePropertyReferenceExpression(controllerVariable, "Version"),
                        new CodeObjectCreateExpression(
                            versionType,
                            new CodePrimitiveExpression(this.mController.Version.ToString()))));
                }

                // Emitted as a reference to the named enum field, for example UpdateElevationType
                // followed by the member name, rather than as a number.
                statements.Add(new CodeAssignStatement(
                    new CodePropertyReferenceExpression(controllerVariable, "ElevationType"),
                    new CodeFieldReferenceExpression(new CodeTypeReferenceExpression(typeof(UpdateElevationType)), Enum.GetName(typeof(UpdateElevationType), this.mController.ElevationType))));
                // The credential assignments are written only when a user name is set; a null
                // password or domain is emitted as the language's null literal.
                if (!string.IsNullOrEmpty(this.mController.UpdateLocationUserName))
                {
                    statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(controllerVariable, "UpdateLocationUserName"), new CodePrimitiveExpression(this.mController.UpdateLocationUserName)));
                    statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(controllerVariable, "UpdateLocationPassword"), new CodePrimitiveExpression(this.mController.UpdateLocationPassword)));
                    statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(controllerVariable, "UpdateLocationDomain"), new CodePrimitiveExpression(this.mController.UpdateLocationDomain)));
                }
            }
    
            return statements;
        }
    }
}
