using System;
using System.Collections.ObjectModel;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// An installed version that an update applies to, optionally with every greater version.
	/// </summary>
	internal class TargetVersion
	{
		private static readonly Version AllVersionsVersion = new Version(0, 0, 0, 0);

		/// <summary>
		/// Every version: 0.0.0.0 and greater, which Director.Xml also stores that way.
		/// </summary>
		public static readonly TargetVersion AllVersions = new TargetVersion(AllVersionsVersion, true);

		public TargetVersion(Version version, bool includeAllGreater)
		{
			Version = version;
			IncludeAllGreater = includeAllGreater;
		}

		public Version Version { get; private set; }

		public bool IncludeAllGreater { get; private set; }

		public bool IsAllVersions
		{
			get { return IncludeAllGreater && Version == AllVersionsVersion; }
		}

		public string Text
		{
			get
			{
				if (IsAllVersions)
					return Resources.TargetVersion_All;
				return Version + (IncludeAllGreater ? Resources.TargetVersion_Greater : Resources.TargetVersion_Normal);
			}
		}
	}

	/// <summary>
	/// The target versions of a project, which tell whether they changed since the last save.
	/// </summary>
	internal class TargetVersionCollection : Collection<TargetVersion>
	{
		public bool IsDirty { get; private set; }

		public void MarkClean()
		{
			IsDirty = false;
		}

		protected override void InsertItem(int index, TargetVersion item)
		{
			base.InsertItem(index, item);
			IsDirty = true;
		}

		protected override void SetItem(int index, TargetVersion item)
		{
			base.SetItem(index, item);
			IsDirty = true;
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			IsDirty = true;
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			IsDirty = true;
		}
	}
}
