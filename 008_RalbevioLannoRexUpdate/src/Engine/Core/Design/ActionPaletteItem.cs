using System;
using System.Drawing;
using System.Globalization;

namespace Ralbevio.LannoRex.Update.Engine.Core.Design
{
	/// <summary>
	/// One entry of the editor's action palette. This class is the entry of actions that name no
	/// palette item of their own: its texts come from the action type.
	/// </summary>
	public class ActionPaletteItem
	{
		private Type mActionType;

		public ActionPaletteItem()
		{
		}

		public Type ActionType
		{
			get { return mActionType; }
		}

		public virtual void Initialize(Type actionType)
		{
			if (actionType == null)
				throw new ArgumentNullException("actionType");

			mActionType = actionType;
		}

		public virtual string Category
		{
			get { return Properties.Resources.ActionPaletteItem_DefaultCategory; }
		}

		public virtual string DisplayName
		{
			get { return mActionType.Name; }
		}

		public virtual string Description
		{
			get { return string.Format(CultureInfo.CurrentCulture, Properties.Resources.ActionPaletteItem_DefaultDescriptionFormat, mActionType.FullName, mActionType.Assembly.GetName().Name); }
		}

		public virtual Image Image
		{
			get { return Properties.Resources.DefaultAction; }
		}
	}
}
