/*
 * Shows the wait cursor for as long as an instance lives and puts the previous cursor back on
 * Dispose, so it fits a using block.
 */
using System;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	internal sealed class WaitCursor : IDisposable
	{
		#region Fields (2)

		private Control mControl;
		private Cursor mOldCursor;

		#endregion Fields

		#region Constructors (3)

		public WaitCursor()
		{
			mOldCursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
		}

		public WaitCursor(Control control)
			: this(control, false)
		{
		}

		public WaitCursor(Control control, bool useControlForm)
		{
			if (control == null)
			{
				throw new ArgumentNullException("control");
			}

			if (useControlForm)
			{
				control = control.FindForm() ?? control;
			}

			mOldCursor = control.Cursor;
			control.Cursor = Cursors.WaitCursor;
			mControl = control;
		}

		#endregion Constructors

		#region Methods (1)

		// Public Methods (1) 

		public void Dispose()
		{
			// A null control marks the parameterless constructor, which changed the global
			// Cursor.Current rather than a control's cursor.
			if (mControl != null)
			{
				mControl.Cursor = mOldCursor;
			}
			else
			{
				Cursor.Current = mOldCursor;
			}
		}
		#endregion Methods
	}
}
