/*
 * Runs a named action list once for each item of a list held in a shared property, storing each
 * item in another shared property before its run. Each finished run is kept in order, so a failure
 * partway through rolls back the finished runs, newest first, and rethrows; Cleanup hands the runs
 * to the engine in their original order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// Runs a secondary action list once for each item of the list held by the shared property
	/// <see cref="ListToIterate"/>, with the item in the shared property <see cref="ItemSPName"/>.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "IterateActionListActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "IterateActionListActionPaletteItem")]
	public class IterateActionListAction : UpdateAction
	{
		/// <summary>
		/// RollbackExecute and Cleanup both empty this list, so a second call does nothing.
		/// </summary>
		private List<UpdateEngine.ActionListRun> mRuns = new List<UpdateEngine.ActionListRun>();

		public string ActionListName { get; set; }

		public string ListToIterate { get; set; }

		public string ItemSPName { get; set; }

		public override void Execute(UpdateContext context)
		{
			UpdateEngine engine = UpdateEngine.FromContext(context);
			IList items = context.SharedProperties[ListToIterate] as IList;
			if (items == null)
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "The shared property \"{0}\" does not hold a list.", ListToIterate));

			try
			{
				foreach (object item in items)
				{
					context.SharedProperties[ItemSPName] = item;
					mRuns.Add(engine.RunActionList(ActionListName));
				}
			}
			catch
			{
				// With items A, B and C and a failure in B's run, only A's run is rolled back,
				// because B's run was never added.
				RollbackExecute(context);
				throw;
			}
		}

		public override void RollbackExecute(UpdateContext context)
		{
			for (int i = mRuns.Count - 1; i >= 0; i--)
				UpdateEngine.FromContext(context).RollbackActionList(mRuns[i]);
			mRuns.Clear();
		}

		public override void Cleanup(UpdateContext context)
		{
			foreach (UpdateEngine.ActionListRun run in mRuns)
				UpdateEngine.FromContext(context).CleanupActionList(run);
			mRuns.Clear();
		}
	}
}
