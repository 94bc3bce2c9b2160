// Stands in for Visual Studio's WPF designer property-editing API
// (Microsoft.Windows.Design.PropertyEditing): editor classes and the attributes naming them.
using System;
using System.ComponentModel;
using System.Windows;

namespace Microsoft.Windows.Design.PropertyEditing
{
    public class PropertyValueEditor
    {
        public DataTemplate InlineEditorTemplate { get; set; }

        public static EditorAttribute CreateEditorAttribute(Type editorType)
        {
            return new EditorAttribute(editorType, typeof(PropertyValueEditor));
        }
    }

    public class ExtendedPropertyValueEditor : PropertyValueEditor
    {
        public DataTemplate ExtendedEditorTemplate { get; set; }
    }

    /// <summary>
    /// Unlike the designer's CategoryEditor, this stub declares no abstract members to override.
    /// </summary>
    public abstract class CategoryEditor
    {
        public static EditorAttribute CreateEditorAttribute(Type editorType)
        {
            return new EditorAttribute(editorType, typeof(CategoryEditor));
        }
    }
}
