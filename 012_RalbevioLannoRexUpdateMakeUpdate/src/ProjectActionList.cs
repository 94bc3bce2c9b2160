using System;
using System.ComponentModel.Design;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{	
	/// <summary>
	/// Represents an action list.
	/// </summary>
	[Serializable()]
	[PreserveVisibleNames()]
	internal class ProjectActionList
	{
	#region "Events"
		
		/// <summary>
		/// Occurs when the <see cref="Name"/> property has been changed.
		/// </summary>
		[field: NonSerialized()]
		public event EventHandler NameChanged;
		
		/// <summary>
		/// Occurs when the list is valid state has changed.
		/// </summary>
		[field: NonSerialized()]
		public event EventHandler IsValidChanged;

		/// <summary>
		/// Occurs when the list in use state has changed.
		/// </summary>
		[field: NonSerialized()]
		public event EventHandler IsInUseChanged;

	#endregion
	
		/// <summary>
		/// Holds a value indicating whether this action list is dirty or not.
		/// </summary>
		private bool mIsDirty;
		
		/// <summary>
		/// Holds the collection of all action builders.
		/// </summary>
		private ActionBuilderCollection mActionBuilders;
		
		/// <summary>
		/// Holds the name of this action list.
		/// </summary>
		private string mName;
		
		/// <summary>
		/// Holds a value indicating whether the action builders are valid or not.
		/// </summary>
		private bool mAreBuildersValid;
		
		/// <summary>
		/// Holds a value indicating whether the name is valid or not.
		/// </summary>
		private bool mIsNameValid;
		
		/// <summary>
		/// Holds a value indicating whether this action list is in use or not.
		/// </summary>
		private bool mIsInUse;
		
	#region "Constructors"
	
		/// <summary>
		/// Creates a new <see cref="ProjectActionList"/> object instance.
		/// </summary>
		/// <param name="project"><see cref="UpdateProject"/> object.</param>
		/// <param name="serializer"><see cref="ActionSerializer"/> object.</param>
		/// <param name="rawSerializer">Raw string <see cref="ActionSerializer"/> object.</param>
		internal ProjectActionList(UpdateProject project, ActionSerializer serializer, ActionSerializer rawSerializer)
		{
			mActionBuilders = new ActionBuilderCollection(project, serializer, rawSerializer);
			// The name starts empty, a value the Name setter itself would reject.
			mName = string.Empty;
		}
	
	#endregion

	#region "Properties"

		/// <summary>
		/// Gets a collection of all action builders.
		/// </summary>
		/// <value>A read-only <see cref="ActionBuilderCollection"/> object.</value>
		public ActionBuilderCollection ActionBuilders
		{
			get {return mActionBuilders;}
		}
		
		/// <summary>
		/// Gets a value indicating whether this action list is dirty or not.
		/// </summary>
		/// <value><see langword="true"/> if this action list is dirty; otherwise, <see langword="false"/>.</value>
		internal bool IsDirty
		{
			// The list counts as dirty if either its own flag (set by renaming) or the builder
			// collection reports changes.
			get {return (mIsDirty || mActionBuilders.IsDirty);}
		}
		
		/// <summary>
		/// Gets a value indicating whether this action list is valid or not.
		/// </summary>
		/// <value><see langword="true"/> if this action list is valid; otherwise, <see langword="false"/>.</value>
		public bool IsValid
		{
			get {return (mAreBuildersValid && mIsNameValid);}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the action builders are valid or not.
		/// </summary>
		/// <value><see langword="true"/> if the action builders are valid; otherwise, <see langword="false"/>.</value>
		internal bool AreBuildersValid
		{
			get {return mAreBuildersValid;}
			set
			{
				// IsValidChanged reports the combined IsValid, not this flag. If the name is
				// invalid, moving builders from false to true leaves IsValid false, so no event is
				// raised.
				bool lastValue = this.IsValid;
				
				mAreBuildersValid = value;
				
				if (lastValue != this.IsValid) 
					this.OnIsValidChanged(EventArgs.Empty);
			}
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether the name is valid or not.
		/// </summary>
		/// <value><see langword="true"/> if the name is valid; otherwise, <see langword="false"/>.</value>
		internal bool IsNameValid
		{
			get {return mIsNameValid;}
			set
			{
				// Both flags start false, so a new list stays invalid until both are set true.
				bool lastValue = this.IsValid;
				
				mIsNameValid = value;
				
				if (lastValue != this.IsValid) 
					this.OnIsValidChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this action list is in use or not.
		/// </summary>
		/// <value><see langword="true"/> is in use; otherwise, <see langword="false"/>.</value>
		public bool IsInUse
		{
			get { return mIsInUse; }
			internal set
			{
				// IsInUseChanged is raised only on an actual change.
				if (this.mIsInUse == value)
					return;

				this.mIsInUse = value;
				OnIsInUseChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets or sets the name of this action list.
		/// </summary>
		/// <value>The name of this action list; this must be a valid and unique name.</value>
		/// <exception cref="ArgumentException"><c>value</c> is the empty string "" or <see langword="null"/>.</exception>
		/// <exception cref="InvalidOperationException">This action list is the primary list and therefore cannot be renamed.</exception>
		public string Name
		{
			get	{return mName;}
			set
			{
				// Names made only of whitespace are rejected, but an accepted name is stored as
				// given, untrimmed.
				if (value == null || value.Trim().Length == 0)
					throw new ArgumentException(Resources.ArgumentException_EmptyActionListName, "value");
				// Setting the same name does nothing: it neither marks the list dirty nor raises
				// NameChanged.
				if (value == mName)
					return;
				// The primary list is the one at index 0 of the project's action lists. This check
				// comes after the same-name test, so assigning the primary list its current name
				// returns quietly instead of throwing.
				if (mActionBuilders.Project.ActionLists.IndexOf(this) == 0) 
					throw new InvalidOperationException(Resources.InvalidOperationException_CannotRenamePrimaryList);
					
				mName = value;
				mIsDirty = true;
				
				this.OnNameChanged(EventArgs.Empty);
			}
		}
		
	#endregion

	#region "Methods"

		/// <summary>
		/// Marks this action list as clean.
		/// </summary>
		internal void MarkClean()
		{
			// Both dirty sources are cleared, so IsDirty is false afterwards.
			mIsDirty = false;
			mActionBuilders.MarkClean();
		}
	
	#endregion

	#region "Event Methods"
	
		/// <summary>
		/// Invokes the <see cref="NameChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object that contains the event data.</param>
		protected virtual void OnNameChanged(EventArgs e)
		{
			// The handler is copied to a local so a subscriber removed between the null test and
			// the call cannot cause a null reference. The event fields are not serialized, so
			// after deserialization they are null until resubscribed.
			EventHandler handler = this.NameChanged;
			if (handler != null) handler(this, e);
		}

		/// <summary>
		/// Invokes the <see cref="IsValidChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object that contains the event data.</param>
		protected virtual void OnIsValidChanged(EventArgs e)
		{
			EventHandler handler = this.IsValidChanged;
			if (handler != null) handler(this, e);
		}
		
		/// <summary>
		/// Invokes the <see cref="IsInUseChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> object that contains the event data.</param>
		protected virtual void OnIsInUseChanged(EventArgs e)
		{
			EventHandler handler = this.IsInUseChanged;
			if (handler != null) handler(this, e);
		}

	#endregion
	
	}
}
