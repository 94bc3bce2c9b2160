using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	// Represents palette item information about one type of UpdateAction.
	class UpdateActionInfo
	{
		#region Static members

		// Creates an action builder for an action and configures it to use the specified path aliases.
		public static Engine.Core.Design.ActionBuilder CreateBuilderForAction(Engine.Core.UpdateAction action, UpdateProject project)
		{
			// Pass to main method.
			return CreateBuilderForAction(action, project, string.Empty);
		} // CreateBuilderForAction

		// Creates an action builder for an action and configures it to use the specified path aliases, and description.
		public static Engine.Core.Design.ActionBuilder CreateBuilderForAction(Engine.Core.UpdateAction action, IActionProject project, string description)
		{
			// Check to make sure we got an action.
			if(action == null)
				throw new ArgumentNullException("action");
			// Checked here because the project is handed to builders that reference the project.
			if(project == null)
				throw new ArgumentNullException("project");

			// Find the UpdateActionInfo for the action's type.
			UpdateActionInfo actionInfo = new UpdateActionInfo(action.GetType());
			// Any builder type must have a public parameterless constructor, since it is created
			// through Activator.
			Engine.Core.Design.ActionBuilder builder = (Engine.Core.Design.ActionBuilder)Activator.CreateInstance(actionInfo.GetBuilderType());
			IProjectReferenceActionBuilder referenceBuilder = builder as IProjectReferenceActionBuilder;
			// Only builders that need the project receive it; the project must be set before
			// Initialize reads it.
			if(referenceBuilder != null)
				referenceBuilder.Project = project;
			// False marks an existing action; CreateBuilder passes true for a freshly created one.
			builder.Initialize(action, false);

			// Use the specified description.
			builder.Description = description;

			// Make sure we do final validation on the action.
			builder.ValidateAction();

			// Return instance.
			return builder;
		} // CreateBuilderForAction

		#endregion

		#region Construction

		// Initializes information about one type of UpdateAction.
		public UpdateActionInfo(Type actionType)
		{
			// Check to make sure we got an action type.
			if(actionType == null)
				throw new ArgumentNullException("actionType");
			// The abstract UpdateAction base is rejected, so CreateAction always targets a
			// concrete subtype.
			if((actionType == typeof(Engine.Core.UpdateAction)) ||
				(!typeof(Engine.Core.UpdateAction).IsAssignableFrom(actionType)))
				throw new ArgumentException(Properties.Resources.TypeMustBeUpdateAction, "actionType");
			// Builder and palette item types are resolved lazily from this type and cached in
			// their fields.
			mActionType = actionType;
		} // constructor

		#endregion

		#region Properties

		// Gets the action type.
		public Type ActionType { get { return mActionType; } }

		#endregion

		#region Methods

		// Gets the type of class that can build actions of the same type that this object represents.
		public Type GetBuilderType()
		{
			// Only need to search the action attributes on the first call.
			if(mBuilderType == null)
			{
				// Look for the attribute that specifies the builder type.
				Engine.Core.ActionBuilderAttribute attribute = (Engine.Core.ActionBuilderAttribute)TypeDescriptor.GetAttributes(ActionType)[typeof(Engine.Core.ActionBuilderAttribute)];
				// If the attribute was not found, use the default value.
				if(attribute == null)
					attribute = Engine.Core.ActionBuilderAttribute.Default;

				// Load the type specified by the attribute.
				Type builderType = null;
				// Type.GetType with throwOnError false still throws FileLoadException for an
				// unloadable assembly; that case falls back to the default builder.
				try
				{
					// An unqualified name only resolves from the calling assembly or mscorlib.
					builderType = Type.GetType(attribute.BuilderTypeName, false);
				}
				catch(System.IO.FileLoadException)
				{ }
				// If the type was not created or is otherwise invalid, use the default type.
				if((builderType == null) ||
					(!typeof(Engine.Core.Design.ActionBuilder).IsAssignableFrom(builderType)))
					builderType = typeof(Engine.Core.Design.ActionBuilder);

				// Hold the type we got.
				mBuilderType = builderType;
			} // if we have not checked the action type information yet

			// Return the value we found.
			return mBuilderType;
		} // GetBuilderType

		// Gets the type of class that can build palette items that represent actions of the type that this object represents.
		public Type GetPaletteItemType()
		{
			// Only need to search the action attributes on the first call.
			if(!mPaletteItemTypeSet)
			{
				// Look for the attribute that specifies the palette item type.
				Engine.Core.ActionPaletteItemAttribute attribute = (Engine.Core.ActionPaletteItemAttribute)TypeDescriptor.GetAttributes(ActionType)[typeof(Engine.Core.ActionPaletteItemAttribute)];
				// If the attribute was not found, use the default value.
				if(attribute == null)
					attribute = Engine.Core.ActionPaletteItemAttribute.Default;

				// Pay attention to the attribute if it specified a palette item type.
				if(!string.IsNullOrEmpty(attribute.ActionPaletteItemTypeName))
				{
					// Load the type specified by the attribute.
					Type paletteItemType = null;
					// Same fallback as GetBuilderType: an unloadable or wrong type becomes the
					// base ActionPaletteItem.
					try
					{
						// Reached only when the attribute names a type; otherwise mPaletteItemType
						// stays null and no item is created.
						paletteItemType = Type.GetType(attribute.ActionPaletteItemTypeName, false);
					}
					catch(System.IO.FileLoadException)
					{ }
					// If the type was not created or is otherwise invalid, use the default type.
					if((paletteItemType == null) ||
						(!typeof(Engine.Core.Design.ActionPaletteItem).IsAssignableFrom(paletteItemType)))
						paletteItemType = typeof(Engine.Core.Design.ActionPaletteItem);

					// Hold the type we got.
					mPaletteItemType = paletteItemType;
				} // if we got a palette item type

				// We've checked attributes.
				mPaletteItemTypeSet = true;
			} // if we have not checked the action type information yet

			// Return the value we found (may be null).
			return mPaletteItemType;
		} // GetPaletteItemType

		// Creates an instance of the action type the information represents.
		public Engine.Core.UpdateAction CreateAction()
		{
			// Requires a public parameterless constructor on the action type.
			return (Engine.Core.UpdateAction)Activator.CreateInstance(mActionType);
		} // CreateAction

		// Creates an instance of the builder type the information represents.
		public Engine.Core.Design.ActionBuilder CreateBuilder(UpdateProject project)
		{
			// Create the configuration information before building an instance of the builder.
			if(mBuilderType == null)
				GetBuilderType();

			// Build the instance.
			Engine.Core.Design.ActionBuilder builder = (Engine.Core.Design.ActionBuilder)Activator.CreateInstance(mBuilderType);
			// Same project handoff as CreateBuilderForAction, but here project may be null without
			// a check.
			IProjectReferenceActionBuilder referenceBuilder = builder as IProjectReferenceActionBuilder;
			if(referenceBuilder != null)
				referenceBuilder.Project = project;
			// True marks a newly created action, unlike the existing action passed with false
			// elsewhere.
			builder.Initialize(CreateAction(), true);
			return builder;
		} // CreateBuilder

		// Creates an instance of the palette item type the information represents.
		// This method may return null.
		public Engine.Core.Design.ActionPaletteItem CreatePaletteItem()
		{
			// Create the configuration information before building an instance of the object.
			if(!mPaletteItemTypeSet)
				GetPaletteItemType();

			// Null here means the attribute named no palette item type, so the action gets no
			// palette entry.
			if(mPaletteItemType != null)
			{
				// Build the instance.
				Engine.Core.Design.ActionPaletteItem item;
				try
				{
					// Any construction failure, including constructor exceptions, falls back to a
					// plain ActionPaletteItem.
					item = (Engine.Core.Design.ActionPaletteItem)Activator.CreateInstance(mPaletteItemType);
				}
				catch(Exception)
				{
					// The fallback is initialized here and again after wrapping.
					item = new Engine.Core.Design.ActionPaletteItem();
					item.Initialize(mActionType);
				}
				// Every returned item is wrapped in SafeActionPaletteItem, whichever path built
				// the inner item.
				item = new SafeActionPaletteItem(item);
				item.Initialize(mActionType);
				return item;
			}
			return null;
		} // CreatePaletteItem

		#endregion

		#region Fields

		// Hold the types that the information represents.
		private Type mActionType;
		/// <summary>
		/// Only meaningful once mPaletteItemTypeSet is true; null is a valid cached result.
		/// </summary>
		private Type mPaletteItemType;
		/// <summary>
		/// Null means not yet resolved; once resolved it is never null because of the default
		/// fallback.
		/// </summary>
		private Type mBuilderType;
		/// <summary>
		/// A separate flag is needed because a null palette item type is a legitimate cached
		/// answer.
		/// </summary>
		private bool mPaletteItemTypeSet;

		#endregion
	} // class UpdateActionInfo
} // namespace Ralbevio.LannoRex.Update.MakeUpdate
