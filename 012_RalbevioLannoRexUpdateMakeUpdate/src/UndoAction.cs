namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// A change to a project that can be undone and redone.
	/// </summary>
	internal abstract class UndoAction
	{
		public abstract void Undo(UpdateProject project);

		public abstract void Redo(UpdateProject project);
	}
}
