/*
 * An immutable pair of an UpdateDirectoryUpdate and the path of its update file.
 */
using System;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	internal class BuiltUpdateInfo
	{
		private UpdateDirectoryUpdate mUpdate;
		private String mUpdateFilePath;

		public BuiltUpdateInfo(UpdateDirectoryUpdate update, String updateFilePath)
		{
			mUpdate = update;
			mUpdateFilePath = updateFilePath;
		}

		public UpdateDirectoryUpdate Update
		{
			get
			{
				return mUpdate;
			}
		}

		public String UpdateFilePath
		{
			get
			{
				return mUpdateFilePath;
			}
		}
	}
}
