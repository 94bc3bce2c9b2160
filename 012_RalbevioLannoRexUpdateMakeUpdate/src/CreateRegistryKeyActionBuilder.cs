using System;
using System.ComponentModel;
using System.Globalization;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// ActionBuilder for a CreateRegistryKeyAction.
	/// </summary>
	[PreserveVisibleNames]
	internal class CreateRegistryKeyActionBuilder : RegistryActionBuilder
	{
		/// <summary>
		/// Initializes a new instance of CreateRegistryKeyActionBuilder.
		/// </summary>
		public CreateRegistryKeyActionBuilder() : base()
		{
		}

		/// <summary>
		/// Returns the action being built.
		/// </summary>
		public CreateRegistryKeyAction Action
		{
			get { return (CreateRegistryKeyAction)base.Action; }
		}

		/// <summary>
		/// Returns the key associated with the action.
		/// </summary>
		protected override RegistryKeyInfo Key
		{
			get { return Action.Key; }
		}

		/// <summary>
		/// When overridden in a derived class, returns a string suitable
		/// for passing to String.Format to retrieve a default version of
		/// the action description. The path of the registry key is passed
		/// as the first argument to Format.
		/// </summary>
		protected override string DisplayTextFormat
		{
			get { return Properties.Resources.CreateRegistryKeyActionBuilder_DefaultDisplayText; }
		}

		/// <summary>
		/// Performs validation logic specific to the action being edited and places any results it finds into the supplied collection.
		/// </summary>
		/// <param name="errors">The collection to be populated with validation errors.</param>
		protected override void ValidateActionCore(ValidationErrorCollection errors)
		{
			// An empty path stops validation here so the path checks never see an empty string.
			if (String.IsNullOrEmpty(Action.Key.KeyPath))
			{
				errors.AddError(Properties.Resources.CreateRegistryKeyActionBuilder_KeyRequired);
				return;
			}

			ValidateKeyPath(errors);

			// The root check runs only when the path has passed ValidateKeyPath and holds no
			// expansions, since an expanded path's final length is not known here.
			if (errors.Count == 0 && !ExpansionHelper.ContainsExpansions(Action.Key.KeyPath))
			{
				string rootKeyName;

				try
				{
					// A hive this method rejects is treated as having no required root, so the
					// length check is skipped rather than failing validation.
					rootKeyName = RegistryKeyInfo.GetRequiredRootKeyForHive(Action.Key.Hive);
				}
				catch (InvalidEnumArgumentException)
				{
					rootKeyName = String.Empty;
				}

				// The path must be at least two characters longer than the root name, room for a
				// separator and one character of subkey; with a root of 4 characters, a path of 5
				// or fewer characters is reported.
				if (!String.IsNullOrEmpty(rootKeyName) && Action.Key.KeyPath.Length < (rootKeyName.Length + 2))
				{
					errors.AddError(String.Format(CultureInfo.CurrentCulture,
						Properties.Resources.CreateRegistryKeyActionBuilder_KeyRequiredAfterRoot, rootKeyName));
				}
			}
		}

		/// <summary>
		/// Starts the process of editing this action's builder.
		/// </summary>
		/// <param name="provider"></param>
		public override void StartEditingAction(IServiceProvider provider)
		{
			// Without a provider or an editor service, no editor is shown and nothing is reported.
			if (provider == null)
				return;
			
			IWindowsFormsActionEditorService actionEditorService = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
			
			if (actionEditorService != null)
			{
				CreateRegistryKeyActionBuilderEditor control = new CreateRegistryKeyActionBuilderEditor();
				control.Builder = this;
				actionEditorService.ShowControl(control);
			}
		}
	}
}
