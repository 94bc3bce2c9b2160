using System;
using System.Collections.Generic;

namespace Ralbevio.LannoRex.Update.Engine.Core
{
	/// <summary>
	/// Represents a specific application update operation.
	/// </summary>
	[Serializable()]
	public abstract class UpdateAction
	{
		/// <summary>
		/// Perform the update action.
		/// </summary>
		public abstract void Execute(UpdateContext context);

		/// <summary>
		/// Rollback the update action.
		/// </summary>
		public abstract void RollbackExecute(UpdateContext context);

		/// <summary>
		/// Default constructor.
		/// </summary>
		protected UpdateAction()
		{
		}

		/// <summary>
		/// Performs pre-update preparations.
		/// </summary>
		public virtual void Prepare(UpdateContext context)
		{
		}

		/// <summary>
		/// Performs post-update cleanup.
		/// </summary>
		public virtual void Cleanup(UpdateContext context)
		{
		}

		/// <summary>
		/// Perform rollback preparations.
		/// </summary>
		public virtual void RollbackPrepare(UpdateContext context)
		{
		}

		/// <summary>
		/// Raised whenever current progress changes.
		/// </summary>
		public event EventHandler<UpdateProgressChangedEventArgs> ProgressChanged;

		/// <summary>
		/// Raises the <see cref="UpdateAction.ProgressChanged"/> event.
		/// </summary>
		/// <param name="e">Update progress event information.</param>
		protected virtual void OnProgressChanged(UpdateProgressChangedEventArgs e)
		{
			// Copying the delegate to a local first means a handler unsubscribing on another
			// thread between the null check and the call cannot cause a NullReferenceException.
			EventHandler<UpdateProgressChangedEventArgs> progressChanged = this.ProgressChanged;
			if (null != progressChanged)
			{
				// Handlers run synchronously on the thread that raised progress, so a slow handler
				// delays the action.
				progressChanged(this, e);
			}
		}
	}


	/// <summary>
	/// Update context, specifying the current update state, application directories, etc.
	/// </summary>
	public struct UpdateContext
	{
		/// <summary>
		/// This is a struct, so copies share the log, identity and SharedProperties instances, but
		/// each copy keeps its own ApplicationDirectory.
		/// </summary>
		private UpdateState mState;
		private string mApplicationDirectory;
		private string mUpdatePackageDirectory;
		private System.Security.Principal.WindowsIdentity mTargetApplicationIdentity;
		private IUpdateLog mLog;
		private System.Collections.IDictionary mSharedProperties;
		private object mEngine;

		/// <summary> 
		/// Default constructor.
		/// </summary>
		/// <param name="state">Current update state</param>
		/// <param name="log">Update Log.</param>
		/// <param name="applicationDirectory">Current application directory.</param>
		/// <param name="updatePackageDirectory">Current update package directory.</param>
		/// <param name="targetApplicationIdentity">Target application identity.</param>
		/// <param name="sharedProperties">Read/Write properties shared by all actions.</param>
		public UpdateContext(UpdateState state, IUpdateLog log, string applicationDirectory, string updatePackageDirectory, System.Security.Principal.WindowsIdentity targetApplicationIdentity, System.Collections.IDictionary sharedProperties)
		{
			this.mState = state;
			this.mLog = log;
			// Null directories are stored as empty strings so that Equals and GetHashCode can read
			// them from a freshly constructed context.
			this.mApplicationDirectory = (null == applicationDirectory ? string.Empty : applicationDirectory);
			this.mUpdatePackageDirectory = (null == updatePackageDirectory ? string.Empty : updatePackageDirectory);
			this.mTargetApplicationIdentity = targetApplicationIdentity;
			this.mSharedProperties = sharedProperties;
		}

		/// <summary>
		/// Current update state
		/// </summary>
		public UpdateState State
		{
			get
			{
				return this.mState;
			}
		}

		/// <summary>
		/// Log instance
		/// </summary>
		public IUpdateLog Log
		{
			get
			{
				return this.mLog;
			}
		}

		/// <summary>
		/// Current Application Directory
		/// </summary>
		public string ApplicationDirectory
		{
			get
			{
				return this.mApplicationDirectory;
			}
			// Setting this changes only this copy of the context, not copies already handed out.
			internal set
			{
				if(value != this.mApplicationDirectory)
				{
					this.mApplicationDirectory = value;
				}
			}
		}

		/// <summary>
		/// Directory containing the update package
		/// </summary>
		public string UpdatePackageDirectory
		{
			get
			{
				return this.mUpdatePackageDirectory;
			}
		}

		/// <summary>
		/// Target Application Identity
		/// </summary>
		public System.Security.Principal.WindowsIdentity TargetApplicationIdentity
		{
			get
			{
				return this.mTargetApplicationIdentity;
			}
		}

		/// <summary>
		/// Read/Write dictionary shared between all actions.
		/// </summary>
		public System.Collections.IDictionary SharedProperties
		{
			get
			{
				return this.mSharedProperties;
			}
		}

		/// <summary>
		/// The update engine running the actions (Engine's UpdateEngine), for the actions that need it;
		/// null outside the engine.
		/// </summary>
		internal object Engine
		{
			get
			{
				return this.mEngine;
			}
			set
			{
				this.mEngine = value;
			}
		}

		public string ExpandSharedProperties(string input)
		{
			return ExpansionHelper.ExpandSharedStrings(input, this);
		}

		#region Equals, ==, !=, and GetHashCode() overrides and overloads
		/// <summary>
		/// Compares two <see cref="UpdateContext"/> objects for equality.
		/// </summary>
		/// <param name="obj">Object to compare against.</param>
		/// <returns>true if the objects are equal.</returns>
		public override bool Equals(object obj)
		{
			// Null or any other type compares unequal.
			if (!(obj is UpdateContext))
				return false;
			UpdateContext context = (UpdateContext)obj;
			if (context.mState != mState)
				return false;
			// Log and identity are compared by reference, so two equivalent but separate instances
			// make the contexts unequal. SharedProperties is not compared at all.
			if ((object)context.mLog != (object)mLog)
				return false;
			if (context.mApplicationDirectory != mApplicationDirectory)
				return false;
			if (context.mUpdatePackageDirectory != mUpdatePackageDirectory)
				return false;
			if ((object)context.mTargetApplicationIdentity != (object)mTargetApplicationIdentity)
				return false;
			return true;
		}

		/// <summary>
		/// Gets the hash code of this instance.
		/// </summary>
		/// <returns>Hash code.</returns>
		public override int GetHashCode()
		{
			// Only the state and the two directories are hashed. Every field used here is also
			// compared in Equals, so equal contexts hash alike.
			return (mState.GetHashCode() ^ mApplicationDirectory.GetHashCode() ^ mUpdatePackageDirectory.GetHashCode());
		}

		/// <summary>
		/// Compares two <see cref="UpdateContext"/> objects for equality.
		/// </summary>
		public static bool operator ==(UpdateContext context1, UpdateContext context2)
		{
			// Equals takes an object, so each comparison boxes context2.
			return context1.Equals(context2);
		}

		/// <summary>
		/// Compares two <see cref="UpdateContext"/> objects for inequality.
		/// </summary>
		public static bool operator !=(UpdateContext context1, UpdateContext context2)
		{
			return !(context1 == context2);
		}
		#endregion Equals, ==, !=, and GetHashCode() overrides and overloads
	}
}
