#region Using Directives

using System;

#endregion

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Provides a base class for an undoable action that knows how to merge.
	/// </summary>
	internal abstract class MergableUndoAction : UndoAction
	{
		private bool mIsSealed;

		/// <summary>
		/// When overridden in a class, determines if this action can merge the specific
		/// <paramref name="action"/>.
		/// </summary>
		/// <param name="action">The action to check if applicable.</param>
		/// <returns>
		/// <see langword="true"/> if this action can merge; otherwise, <see langword="false"/>.
		/// </returns>
		protected abstract bool CanMergeCore(UndoAction action);
		
		/// <summary>
		/// When overridden in a class, merges the specified action into this action.
		/// </summary>
		/// <param name="action">The action to merge.</param>
		protected abstract void MergeCore(UndoAction action);

		/// <summary>
		/// Initializes a new instance of the <see cref="MergableUndoAction"/> class.
		/// </summary>
		protected MergableUndoAction()
		{
		}

		/// <summary>
		/// Gets a value indicating whether this action is sealed.
		/// </summary>
		/// <value><see langword="true"/> if this action is sealed; otherwise, <see langword="false"/>.</value>
		public bool IsSealed
		{
			get { return this.mIsSealed; }
		}

		/// <summary>
		/// Seals this action.
		/// </summary>
		public void Seal()
		{
			this.mIsSealed = true;
		}

		/// <summary>
		/// Determines if this action can merge the specified other action.
		/// </summary>
		/// <param name="action">The action to check if applicable.</param>
		/// <returns>
		/// <see langword="true"/> if this action can merge the specified other action;
		/// otherwise, <see langword="false"/>.
		/// </returns>
		public bool CanMerge(UndoAction action)
		{
			return !mIsSealed && this.CanMergeCore(action);
		}

		/// <summary>
		/// Merges the specified action into this action.
		/// </summary>
		/// <param name="action">The action to merge.</param>
		public void Merge(UndoAction action)
		{
			// Throws rather than merging silently so callers must test CanMerge first.
			if (!this.CanMerge(action))
				throw new InvalidOperationException("Invalid action to merge.");

			this.MergeCore(action);
		}
	}
}
