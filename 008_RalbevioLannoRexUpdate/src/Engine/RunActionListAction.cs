using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// Runs a secondary action list of the update, by name, as part of this action: rolling this
	/// action back rolls back the list's actions, cleaning it up cleans them up.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "RunActionListActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "RunActionListActionPaletteItem")]
	public class RunActionListAction : UpdateAction
	{
		private UpdateEngine.ActionListRun mRun;

		public string ListName { get; set; }

		public override void Execute(UpdateContext context)
		{
			mRun = UpdateEngine.FromContext(context).RunActionList(ListName);
		}

		public override void RollbackExecute(UpdateContext context)
		{
			if (mRun != null)
				UpdateEngine.FromContext(context).RollbackActionList(mRun);
			mRun = null;
		}

		public override void Cleanup(UpdateContext context)
		{
			if (mRun != null)
				UpdateEngine.FromContext(context).CleanupActionList(mRun);
			mRun = null;
		}
	}
}
