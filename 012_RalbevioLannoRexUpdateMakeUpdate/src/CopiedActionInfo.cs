/*
 * An immutable record of the skip flag, the use-condition flag and the condition text for an
 * action.
 */
using System;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	internal class CopiedActionInfo
	{
		private Boolean mIsSkipped;
		private Boolean mUseCondition;
		private String mCondition;

		public CopiedActionInfo(Boolean isSkipped, Boolean useCondition, String condition)
		{
			mIsSkipped = isSkipped;
			mUseCondition = useCondition;
			mCondition = condition;
		}

		public Boolean IsSkipped
		{
			get
			{
				return mIsSkipped;
			}
		}

		public Boolean UseCondition
		{
			get
			{
				return mUseCondition;
			}
		}

		public String Condition
		{
			get
			{
				return mCondition;
			}
		}
	}
}
