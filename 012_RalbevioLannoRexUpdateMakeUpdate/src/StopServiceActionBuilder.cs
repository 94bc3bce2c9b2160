/*
 * Design-time builder for the stop-service step. The display text shows the service name,
 * validation requires that name, and the build log records the timeout and whether reaching it
 * aborts or continues. Invalidate refreshes the text, then the validation, then raises
 * ActionChanged, so listeners see both.
 */
using System;
using System.Globalization;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Design-time builder for a step that stops a Windows service, with a timeout and what to do
	/// when it passes.
	/// </summary>
	[Serializable]
	[PreserveVisibleNames]
	internal class StopServiceActionBuilder : ActionBuilder
	{
		public new StopServiceAction Action
		{
			get { return (StopServiceAction)base.Action; }
		}

		protected override void InitializeNewAction()
		{
			resetDisplayText();
		}

		protected override void InitializeExistingAction()
		{
			resetDisplayText();
		}

		internal void Invalidate()
		{
			resetDisplayText();
			ValidateAction();
			OnActionChanged(EventArgs.Empty);
		}

		private void resetDisplayText()
		{
			DisplayText = string.Format(CultureInfo.CurrentCulture, Resources.StopServiceActionBuilder_DefaultDisplayText, Action.ServiceName);
		}

		protected override void ValidateActionCore(ValidationErrorCollection errors)
		{
			if (string.IsNullOrEmpty(Action.ServiceName))
				errors.AddError(Resources.ServiceActionBuilder_NoService);
		}

		public override void PrepareForBuild(BuildContext context)
		{
			LogHelper.WriteLine(context, Resources.ServiceActionBuilder_Log_TimeoutFormat, Action.TimeoutSeconds);
			// RollbackOnTimeout selects the abort text; otherwise the continue text is logged.
			LogHelper.WriteLine(context, Resources.ServiceActionBuilder_Log_TimeoutActionFormat, Action.RollbackOnTimeout ? Resources.ServiceTimeout_Abort : Resources.ServiceTimeout_Continue);
		}

		public override void StartEditingAction(IServiceProvider provider)
		{
			if (provider == null)
				return;

			IWindowsFormsActionEditorService editorService = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
			// Nothing is shown without a provider or a Windows Forms editor service. The editor
			// receives this builder through its constructor.
			if (editorService != null)
				editorService.ShowControl(new StopServiceActionBuilderEditor(this));
		}
	}
}
