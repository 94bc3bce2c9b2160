using System.Collections.ObjectModel;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	/// <summary>
	/// A category of the action palette: its name and its items; filtered out when no item matches.
	/// </summary>
	class MenuGroup
	{
		private readonly Collection<GroupItem> mItems = new Collection<GroupItem>();

		public MenuGroup(string name)
		{
			Name = name;
		}

		public string Name { get; set; }

		public Collection<GroupItem> Items
		{
			get { return mItems; }
		}

		public bool IsFiltered { get; set; }
	}
}
