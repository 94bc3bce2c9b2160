/*
 * Records the exception each action of an update project failed to load with, keyed by that
 * action's builder, and formats those errors as padded, numbered lines. The constructor reads the
 * project once for each list's header text, the longest such text and the largest action count,
 * which later set the padding and the number format. AddError fills the table; HasErrors, GetError
 * and GetErrorText only read it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	internal class ActionLoadErrorInfo
	{
		private Dictionary<ActionBuilder, Exception> mTable;
		private string[] mActionListNames;
		private int mListNameLength;
		private int mMaxListActions;
		private string mNumberFormatString;

		internal ActionLoadErrorInfo(UpdateProject project)
		{
			mTable = new Dictionary<ActionBuilder, Exception>();
			mActionListNames = new string[project.ActionLists.Count];

			// build list names array, list name length and max list action count
			for (int iact = 0; iact < mActionListNames.Length; iact++)
			{
				ProjectActionList list = project.ActionLists[iact];
				mActionListNames[iact] = UpdateProject.GetActionListHeaderDisplayText(list.Name);
				if (mActionListNames[iact].Length > mListNameLength)
				{
					mListNameLength = mActionListNames[iact].Length;
				}
				if (list.ActionBuilders.Count > mMaxListActions)
				{
					mMaxListActions = list.ActionBuilders.Count;
				}
			}

			// Built once with invariant culture from 1 + max/10 by integer division: 9 actions
			// give 1, 25 give 3.
			mNumberFormatString = string.Format(
				CultureInfo.InvariantCulture,
				Resources.ActionReplacementError_NumberFormatFormat,
				1 + (mMaxListActions / 10));
		}

		public bool HasErrors
		{
			get
			{
				return mTable.Count > 0;
			}
		}

		internal void AddError(ProjectActionList list, int index, Exception error)
		{
			// Dictionary.Add throws if the same builder already has an error recorded.
			mTable.Add(list.ActionBuilders[index], error);
		}

		public string GetErrorText(ProjectActionList list, int index)
		{
			Exception error = this.GetError(list, index);
			if (error != null)
			{
				// This position indexes mActionListNames, so the list must hold the same place it
				// had when the constructor ran.
				int listIndex = list.ActionBuilders.Project.ActionLists.IndexOf(list);

				// get to real error
				while (error is TargetInvocationException &&
					error.InnerException != null)
				{
					error = error.InnerException;
				}

				string num = string.Format(
					CultureInfo.CurrentCulture,
					mNumberFormatString,
					index + 1);

				// Pads to the longest header: a longest of 12 characters and 8 for this list give
				// 4 spaces.
				string space =
					new string(
						' ',
						mListNameLength - mActionListNames[listIndex].Length);

				return string.Format(
					CultureInfo.CurrentCulture,
					Resources.ActionReplacementError_ItemFormat,
					space,
					num,
					error.Message);
			}
			else
			{
				return null;
			}
		}

		public Exception GetError(ProjectActionList list, int index)
		{
			Exception value;
			if (mTable.TryGetValue(list.ActionBuilders[index], out value))
			{
				return value;
			}
			else
			{
				return null;
			}
		}
	}
}
