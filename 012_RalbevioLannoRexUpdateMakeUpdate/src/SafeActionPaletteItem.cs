using System;
using System.Drawing;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Wraps a palette item that may come from a plug-in assembly: a member of it that throws gives
	/// the default palette text or image of the action type in place of an error.
	/// </summary>
	internal class SafeActionPaletteItem : ActionPaletteItem
	{
		private ActionPaletteItem mInner;

		public SafeActionPaletteItem(ActionPaletteItem inner)
		{
			if (inner == null)
				throw new ArgumentNullException("inner");
			mInner = inner;
		}

		public override void Initialize(Type actionType)
		{
			base.Initialize(actionType);
			try
			{
				mInner.Initialize(actionType);
			}
			catch (Exception)
			{
				mInner = null;
			}
		}

		public override string Category
		{
			get { return guard(() => mInner.Category, () => base.Category); }
		}

		public override string DisplayName
		{
			get { return guard(() => mInner.DisplayName, () => base.DisplayName); }
		}

		public override string Description
		{
			get { return guard(() => mInner.Description, () => base.Description); }
		}

		public override Image Image
		{
			get { return guard(() => mInner.Image, () => base.Image); }
		}

		private T guard<T>(Func<T> get, Func<T> fallback) where T : class
		{
			if (mInner != null)
			{
				try
				{
					T value = get();
					if (value != null)
						return value;
				}
				catch (Exception)
				{
				}
			}
			return fallback();
		}
	}
}
