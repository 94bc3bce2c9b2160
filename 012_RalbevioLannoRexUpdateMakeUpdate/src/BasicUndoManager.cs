using System;
using System.Collections.Generic;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// The journal of undoable changes to a project. <see cref="CurrentActionIndex"/> is the last
	/// change done (-1 for none); the ones after it can be redone until a new change is added.
	/// A new change merges into the current one while that is a <see cref="MergableUndoAction"/>
	/// that is not sealed and accepts it; otherwise the current one is sealed.
	/// </summary>
	internal class BasicUndoManager
	{
		private readonly UpdateProject mProject;
		private readonly List<UndoAction> mActionJournal = new List<UndoAction>();
		private int mCurrentActionIndex = -1;
		private bool mIsExecutingAction;
		private Transaction mTransaction;

		public BasicUndoManager(UpdateProject project)
		{
			mProject = project;
			MaxActionJournalSize = int.MaxValue;
		}

		public event EventHandler CanUndoChanged;

		public event EventHandler CanRedoChanged;

		public UpdateProject Project
		{
			get { return mProject; }
		}

		/// <summary>
		/// The oldest changes are forgotten beyond this number.
		/// </summary>
		public int MaxActionJournalSize { get; set; }

		public IList<UndoAction> ActionJournal
		{
			get { return mActionJournal.AsReadOnly(); }
		}

		public int CurrentActionIndex
		{
			get { return mCurrentActionIndex; }
		}

		/// <summary>
		/// Whether a change is being undone or redone, so that the changes it makes are not journaled.
		/// </summary>
		public bool IsExecutingAction
		{
			get { return mIsExecutingAction; }
		}

		public bool CanUndo
		{
			get { return mTransaction == null && mCurrentActionIndex >= 0; }
		}

		public bool CanRedo
		{
			get { return mTransaction == null && mCurrentActionIndex < mActionJournal.Count - 1; }
		}

		public void AddUndoAction(UndoAction action)
		{
			if (mTransaction != null)
			{
				mTransaction.Actions.Add(action);
				return;
			}
			update(delegate
			{
				mActionJournal.RemoveRange(mCurrentActionIndex + 1, mActionJournal.Count - mCurrentActionIndex - 1);
				MergableUndoAction current = mCurrentActionIndex >= 0 ? mActionJournal[mCurrentActionIndex] as MergableUndoAction : null;
				if (current != null && current.CanMerge(action))
				{
					current.Merge(action);
					return;
				}
				SealCurrentAction();
				mActionJournal.Add(action);
				if (mActionJournal.Count > MaxActionJournalSize)
					mActionJournal.RemoveAt(0);
				mCurrentActionIndex = mActionJournal.Count - 1;
			});
		}

		public void ClearJournal()
		{
			update(delegate
			{
				mActionJournal.Clear();
				mCurrentActionIndex = -1;
			});
		}

		/// <summary>
		/// Ends merging into the current change.
		/// </summary>
		public void SealCurrentAction()
		{
			MergableUndoAction current = mCurrentActionIndex >= 0 ? mActionJournal[mCurrentActionIndex] as MergableUndoAction : null;
			if (current != null && !current.IsSealed)
			{
				PrepareForSealing(current);
				current.Seal();
			}
		}

		/// <summary>
		/// Called before the current change is sealed.
		/// </summary>
		internal virtual void PrepareForSealing(MergableUndoAction action)
		{
		}

		public void Undo()
		{
			if (mTransaction != null)
				throw new InvalidOperationException(Resources.InvalidOperationException_CannotWorkInTransaction);
			if (!CanUndo)
				throw new InvalidOperationException(Resources.InvalidOperationException_CannotUndo);
			update(delegate
			{
				SealCurrentAction();
				execute(mActionJournal[mCurrentActionIndex], true);
				mCurrentActionIndex--;
			});
		}

		public void Redo()
		{
			if (mTransaction != null)
				throw new InvalidOperationException(Resources.InvalidOperationException_CannotWorkInTransaction);
			if (!CanRedo)
				throw new InvalidOperationException(Resources.InvalidOperationException_CannotRedo);
			update(delegate
			{
				execute(mActionJournal[mCurrentActionIndex + 1], false);
				mCurrentActionIndex++;
			});
		}

		/// <summary>
		/// Until the result is disposed, the changes added form one change that is undone and
		/// redone as a whole.
		/// </summary>
		/// <param name="name">What the changes do, as the user sees it.</param>
		public IDisposable BeginTransaction(string name)
		{
			if (mTransaction != null)
				throw new InvalidOperationException(Resources.InvalidOperationException_TransactionAlreadyActive);
			SealCurrentAction();
			update(delegate { mTransaction = new Transaction(this); });
			return mTransaction;
		}

		private void execute(UndoAction action, bool undo)
		{
			mIsExecutingAction = true;
			try
			{
				if (undo)
					action.Undo(mProject);
				else
					action.Redo(mProject);
			}
			finally
			{
				mIsExecutingAction = false;
			}
		}

		/// <summary>
		/// Makes a change to the journal and raises the events for what it changed.
		/// </summary>
		private void update(Action change)
		{
			bool couldUndo = CanUndo, couldRedo = CanRedo;
			change();
			if (couldUndo != CanUndo && CanUndoChanged != null)
				CanUndoChanged(this, EventArgs.Empty);
			if (couldRedo != CanRedo && CanRedoChanged != null)
				CanRedoChanged(this, EventArgs.Empty);
		}

		private class Transaction : UndoAction, IDisposable
		{
			private readonly BasicUndoManager mManager;
			public readonly List<UndoAction> Actions = new List<UndoAction>();

			public Transaction(BasicUndoManager manager)
			{
				mManager = manager;
			}

			public override void Undo(UpdateProject project)
			{
				for (int i = Actions.Count - 1; i >= 0; i--)
					Actions[i].Undo(project);
			}

			public override void Redo(UpdateProject project)
			{
				foreach (UndoAction action in Actions)
					action.Redo(project);
			}

			public void Dispose()
			{
				if (mManager.mTransaction != this)
					return;
				mManager.update(delegate { mManager.mTransaction = null; });
				if (Actions.Count > 0)
					mManager.AddUndoAction(this);
			}
		}
	}
}
