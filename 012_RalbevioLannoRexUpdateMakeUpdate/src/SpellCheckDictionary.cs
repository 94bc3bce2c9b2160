using System;
using System.Globalization;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// A spell-check dictionary file, named DICT-LL-CC-Name.dict, with the culture (ll-CC) it is for.
	/// </summary>
	internal class SpellCheckDictionary
	{
		private string mFileName;
		private string mDisplayName;

		public SpellCheckDictionary(string fileName, string displayName)
		{
			mFileName = fileName;
			mDisplayName = displayName;
		}

		public string FileName
		{
			get { return mFileName; }
		}

		public string DisplayName
		{
			get { return mDisplayName; }
		}

		public string Culture
		{
			get
			{
				string[] parts = mFileName.Split('-');
				return parts[1].ToLowerInvariant() + "-" + parts[2].ToUpperInvariant();
			}
		}

		public override string ToString()
		{
			return mDisplayName;
		}
	}
}
