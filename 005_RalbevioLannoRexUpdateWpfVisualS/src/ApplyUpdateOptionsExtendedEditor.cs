/*
 * Supplies a property editor for the designer's property grid whose extended and inline views are
 * two DataTemplates looked up by key in an EditorResources dictionary that each editor instance
 * creates for itself.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Windows.Design.PropertyEditing;
using Ralbevio.LannoRex.Update.Controller;
using Ralbevio.LannoRex.Update.Wpf;

namespace Ralbevio.LannoRex.Update.Wpf.VisualStudio.Design.Four
{
    public class ApplyUpdateOptionsExtendedEditor : ExtendedPropertyValueEditor
    {
        EditorResources mResources = new EditorResources();

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ApplyUpdateOptionsExtendedEditor()
        {
            // Attach our resources to the editor we derive from
            this.ExtendedEditorTemplate = mResources["ApplyUpdateOptionsTemplate"] as DataTemplate;
            // The as casts leave a template null instead of throwing if a key is missing or holds
            // something other than a DataTemplate.
            this.InlineEditorTemplate = mResources["ApplyUpdateOptionsInlineTemplate"] as DataTemplate;
        }
    }
}
