/*
 * Design-time builder for LannoRexManagerSetVersionAction. It exposes the typed action, opens
 * LannoRexManagerSetVersionActionEditor through the editor service, and re-runs validation on
 * request through Invalidate. No display text is built here.
 */
using System;
               using Ralbevio.LannoRex.Update.Engine;
                                          using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    [Serializable]
    [global::Ralbevio.LannoRex.Update.Engine.PreserveVisibleNamesAttribute]
    internal sealed class LannoRexManagerSetVersionActionBuilder : 
        global::Ralbevio.LannoRex.Update.Engine.Core.Design.ActionBuilder
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LannoRexManagerSetVersionActionBuilder"/> class.
        /// </summary>
        public LannoRexManagerSetVersionActionBuilder()
            : base()
        {
        }

        #region Properties

        /// <summary>
        /// The cast throws InvalidCastException if the base action is of another type.
        /// </summary>
        public LannoRexManagerSetVersionAction Action
        {
            get { return (LannoRexManagerSetVersionAction)base.Action; }
        }

        #endregion

        /// <summary>
        /// Allows the builder to provide a form for configuring the action.
        /// </summary>
        /// <param name="provider">The <see cref="IServiceProvider"/> that provides services for the action builder.</param>
        public override void StartEditingAction(IServiceProvider provider)
        {
            if ( provider == null ) return;

            // A direct cast is used: a missing service gives null and nothing is shown, while a
            // service of the wrong type throws InvalidCastException.
            global::Ralbevio.LannoRex.Update.Engine.Core.Design.IWindowsFormsActionEditorService editorService = 
                (global::Ralbevio.LannoRex.Update.Engine.Core.Design.IWindowsFormsActionEditorService)
                provider.GetService(typeof(global::Ralbevio.LannoRex.Update.Engine.Core.Design.IWindowsFormsActionEditorService));
            if ( editorService != null ) {
                LannoRexManagerSetVersionActionEditor fileExistsActionEditor = new LannoRexManagerSetVersionActionEditor();
                fileExistsActionEditor.Builder = this;
                editorService.ShowControl(fileExistsActionEditor);
            }
        }

        /// <summary>
        /// Only re-runs validation; it does not rebuild display text or raise a change notification
        /// itself.
        /// </summary>
        public void Invalidate()
        {
            ValidateAction();
        }
    }
}
