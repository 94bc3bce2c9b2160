namespace Ralbevio.LannoRex.Update.MakeUpdate.UI {
	internal class FontListItem {
		private string mName;
		private bool mIsSystemFont;

		public FontListItem(string name, bool isSystemFont) {
			mName = name;
			mIsSystemFont = isSystemFont;
		}

		public string Name {
			get { return mName; }
		}

		public bool IsSystemFont {
			get { return mIsSystemFont; }
		}

		public override string ToString() {
			return mName;
		}
	}
}
