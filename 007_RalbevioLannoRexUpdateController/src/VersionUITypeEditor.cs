using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace Ralbevio.LannoRex.Update.Controller.Design
{
    /// <summary>
    /// Edits UpdateController.Version in the property grid with VersionUITypeEditorControl in a
    /// drop-down.
    /// </summary>
    public class VersionUITypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService editorService = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (editorService == null)
                return value;

            // With the host assembly's version in use, the boxes only show the version.
            UpdateController controller = context == null ? null : context.Instance as UpdateController;
            using (VersionUITypeEditorControl editor = new VersionUITypeEditorControl((value as Version) ?? new Version(1, 0, 0, 0), controller != null && controller.UseHostAssemblyVersion))
            {
                editorService.DropDownControl(editor);
                return editor.Version;
            }
        }
    }
}
