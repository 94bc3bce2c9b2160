using System;
using ActiproSoftware.SyntaxEditor.Addons.DotNet.Ast;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate {
    internal partial class DynamicActionBuilder {
        /// <summary>
        /// Finds the one class of the code that derives from UpdateAction and returns its full
        /// name. Null when there is none, when there are several or when the class is not public
        /// or is abstract (the last two reported when errors is given).
        /// </summary>
        private string validateCompilationUnit(CompilationUnit cu, ValidationErrorCollection errors) {
            StringComparison comparison = (this.Action.Language == DynamicActionLanguage.VBNet) ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            TypeDeclaration actionClass = null;
            foreach (TypeDeclaration type in cu.Types) {
                foreach (string baseTypeName in type.BaseTypeNames) {
                    if (String.Equals(baseTypeName, "UpdateAction", comparison) || baseTypeName.EndsWith(".UpdateAction", comparison)) {
                        if (actionClass != null) {
                            if (errors != null) { errors.AddError(Resources.DynamicActionBuilder_Error_MultipleActionClasses); }
                            return null;
                        }
                        actionClass = type;
                    }
                }
            }

            if ((actionClass != null) && (!actionClass.IsPublic || actionClass.IsAbstract)) {
                if (errors != null) { errors.AddError(Resources.DynamicActionBuilder_Error_InvalidActionClass); }
                return null;
            }
            return (actionClass == null) ? null : actionClass.FullName;
        }
    }
}
