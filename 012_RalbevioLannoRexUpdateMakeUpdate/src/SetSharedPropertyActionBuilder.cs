/*
 * Design-time builder for an action that assigns a value to a shared property. The value can be
 * fixed text, blank, a number, a text list, a directory, the processor type, or a value taken from
 * the owning project. The builder keeps the project reference and listens to its PropertyChanged
 * event, so the display text follows changes to the publish version, version mode or application
 * name. PrepareForBuild copies project-derived values into the action and CleanupAfterBuild puts
 * the saved version text and date back, so the two are called as a pair around a build.
 */
using System;
using System.Collections.Generic;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using System.Windows.Forms;
using System.Globalization;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	internal class SetSharedPropertyActionBuilder : ActionBuilder, IProjectReferenceActionBuilder
	{
		/// <summary>
		/// Project that supplies the version, application name and build date. It may be null, and
		/// it is set through the interface property so the event subscription moves with it.
		/// </summary>
		private IActionProject mProject;
		
		// Handling of version and date modes
		private string mSavedNewValue;
		/// <summary>
		/// Holds the action's own date while PrepareForBuild has swapped in the project's build
		/// date; it is only meaningful between PrepareForBuild and CleanupAfterBuild.
		/// </summary>
		private DateTime mSavedNewDateTimeValue;

		#region Initialization
		
		public SetSharedPropertyActionBuilder()
		{}

		#endregion

		#region Properties

		public SetSharedPropertyAction Action
		{
			get {return (SetSharedPropertyAction) base.Action;}
		}
		
		internal IActionProject Project
		{
			get {return mProject;}
		}
		
		IActionProject IProjectReferenceActionBuilder.Project
		{
			get {return mProject;}
			// Unhooking before the field is replaced detaches the handler from the old project.
			// Without it the old project would keep refreshing this builder, and assigning the
			// same project again would add a second handler.
			set
			{
				unhookProject();
				mProject = value;
				hookProject();
			}
		}

		#endregion

		private void hookProject()
		{
			if (mProject != null)
				mProject.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(mProject_PropertyChanged);
		}

		private void unhookProject()
		{
			if (mProject != null)
				mProject.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(mProject_PropertyChanged);
		}

		private void mProject_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Refreshes only when the changed project property feeds the current value type; for
			// example, a PublishVersion change is ignored for a Blank action.
			if (e.PropertyName == "PublishVersion" || e.PropertyName == "PublishVersionMode")
				if (Action.RealValueType == SetSharedPropertyValueType.UpdateVersion)
					resetDisplayText();
			if (e.PropertyName == "ApplicationName")
				if (Action.RealValueType == SetSharedPropertyValueType.ApplicationName)
					resetDisplayText();
		}

		protected override void InitializeNewAction()
		{
			initialize();
		}

		protected override void InitializeExistingAction()
		{
			initialize();
		}

		private void initialize()
		{
			resetDisplayText();
		}
		
		/// <summary>
		/// Text is rebuilt and validation rerun before ActionChanged is raised, so listeners see
		/// the new text and errors.
		/// </summary>
		internal void Invalidate()
		{
			resetDisplayText();
			ValidateAction();
			OnActionChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Formats DisplayText from a resource template chosen by RealValueType; a value type not
		/// listed here leaves the text unchanged.
		/// </summary>
		private void resetDisplayText()
		{
			switch (Action.RealValueType)
			{
				case SetSharedPropertyValueType.Default:
					DisplayText = String.Format(
						CultureInfo.CurrentCulture,
						Properties.Resources.SetSharedPropertyActionBuilder_DefaultDisplayText,
						Action.PropertyName, 
						Action.NewValue);
					break;
				case SetSharedPropertyValueType.Blank:
					DisplayText = String.Format(
						CultureInfo.CurrentCulture,
						Properties.Resources.SetSharedPropertyActionBuilder_BlankDisplayText,
						Action.PropertyName);
					break;
				case SetSharedPropertyValueType.UpdateVersion:
					// A concrete version is shown only when the project gives it directly (Direct);
					// in the other modes it is read from a file at build time.
					if (mProject != null && mProject.PublishVersionMode == PublishVersionMode.Direct)
						DisplayText = String.Format(
							CultureInfo.CurrentCulture,
							Properties.Resources.SetSharedPropertyActionBuilder_UpdateVersionDisplayText,
							Action.PropertyName,
							mProject.PublishVersion.ToString());
					else
						DisplayText = String.Format(
							CultureInfo.CurrentCulture,
							Properties.Resources.SetSharedPropertyActionBuilder_UnknownUpdateVersionDisplayText,
							Action.PropertyName);
					break;
				case SetSharedPropertyValueType.ApplicationName:
					// With no project attached the display text is left as it was, because the
					// application name is only known from the project.
					if (Project != null)
						DisplayText = String.Format(
							CultureInfo.CurrentCulture,
							Properties.Resources.SetSharedPropertyActionBuilder_ApplicationNameDisplayText,
							Action.PropertyName,
							mProject.ApplicationName);
					break;
				case SetSharedPropertyValueType.Directory:
					DisplayText = String.Format(
						CultureInfo.CurrentCulture,
						Properties.Resources.SetSharedPropertyActionBuilder_DirectoryDisplayText,
						Action.PropertyName,
						UIUtility.GetEnumDisplayName(Action.NewValueDirectory));
					break;
				case SetSharedPropertyValueType.ProcessorType:
					DisplayText = String.Format(
						CultureInfo.CurrentCulture,
						Properties.Resources.SetSharedPropertyActionBuilder_ProcessorTypeDisplayText,
						Action.PropertyName);
					break;
				case SetSharedPropertyValueType.PublishDateTime:
					DisplayText = String.Format(
						CultureInfo.CurrentCulture,
						Properties.Resources.SetSharedPropertyActionBuilder_PublishDateTimeDisplayText,
						Action.PropertyName);
					break;
				case SetSharedPropertyValueType.Number:
					DisplayText = String.Format(
						CultureInfo.CurrentCulture,
						Properties.Resources.SetSharedPropertyActionBuilder_DefaultDisplayText,
						Action.PropertyName,
						Action.NewNumberValue);
					break;
				case SetSharedPropertyValueType.TextList:
					DisplayText = String.Format(
						CultureInfo.CurrentCulture,
						Properties.Resources.SetSharedPropertyActionBuilder_DefaultDisplayText,
						Action.PropertyName,
						"(Text List)");
					break;
			}
		}

		protected override void ValidateActionCore(ValidationErrorCollection errors)
		{
			if (String.IsNullOrEmpty(Action.PropertyName))
				errors.AddError(Properties.Resources.SetSharedPropertyActionBuilder_Error_SharedPropertyRequired);
		}

		public override void StartEditingAction(IServiceProvider provider)
		{
			if (provider == null) return;
			IWindowsFormsActionEditorService winEditor = 
				provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;

			if (winEditor != null)
			{
				SetSharedPropertyActionBuilderEditor editor = new SetSharedPropertyActionBuilderEditor();
				editor.Builder = this;
				winEditor.ShowControl(editor);
			}
		}
		
		/// <summary>
		/// Project is dereferenced for UpdateVersion, ApplicationName and PublishDateTime, so a
		/// project must be attached before building those types. Version and application name share
		/// mSavedNewValue because only one value type applies at a time.
		/// </summary>
		public override void PrepareForBuild(BuildContext context)
		{
			// Set update version if using update version value
			if (Action.RealValueType == SetSharedPropertyValueType.UpdateVersion)
			{
				// Saves the edited value so CleanupAfterBuild can restore it after the build has
				// used the project's current version text.
				mSavedNewValue = Action.NewValue;
				Action.NewValue = Project.BuildingUpdateVersion.ToString();
			}

			// Set application name if using application name value
			if (Action.RealValueType == SetSharedPropertyValueType.ApplicationName)
			{
				mSavedNewValue = Action.NewValue;
				Action.NewValue = Project.ApplicationName;
			}

			// Set publish date and time if using the publish date time value
			if (Action.RealValueType == SetSharedPropertyValueType.PublishDateTime)
			{
				mSavedNewDateTimeValue = Action.NewDateTimeValue;
				Action.NewDateTimeValue = Project.BuildingDateTime;
			}
		}

		/// <summary>
		/// Restores from fields filled by the last PrepareForBuild; before any build they still
		/// hold null and DateTime.MinValue.
		/// </summary>
		public override void CleanupAfterBuild(BuildContext context)
		{
			// Restore update version action if it was saved
			if (Action.RealValueType == SetSharedPropertyValueType.UpdateVersion)
				Action.NewValue = mSavedNewValue;

			// Restore publish date and time action if it was saved
			if (Action.RealValueType == SetSharedPropertyValueType.PublishDateTime)
				Action.NewDateTimeValue = mSavedNewDateTimeValue;
		}
	}
}
