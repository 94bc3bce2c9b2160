/*
 * Redirects TextWriter output into a text box, appending each string on the box's UI thread and
 * raising OutputWritten after every append.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Globalization;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	internal class OutputWriter : TextWriter
	{
		private TextBoxBase mControl;

		public event EventHandler OutputWritten;

		public OutputWriter(TextBox control)
			: base(CultureInfo.CurrentCulture)
		{
			if (control == null)
			{
				throw new System.ArgumentNullException("control");
			}

			mControl = control;
		}

		public override System.Text.Encoding Encoding
		{
			get
			{
				return System.Text.Encoding.Default;
			}
		}

		/// <summary>
		/// Routes single characters through the string path, so every write ends in appendText.
		/// </summary>
		public override void Write(char value)
		{
			Write(value.ToString());
		}

		public override void WriteLine(string value)
		{
			Write(value + Environment.NewLine);
		}

		public override void Write(string value)
		{
			appendText(value);
		}

		private void appendText(string value)
		{
			// Off the UI thread, this queues itself with BeginInvoke and returns at once, so the
			// text appears later. OutputWritten is raised on the UI thread, after the text is in
			// the box.
			if (mControl.InvokeRequired)
			{
				mControl.BeginInvoke(new Action<string>(appendText), value);
			}
			else
			{
				mControl.AppendText(value);
				OnOutputWritten(EventArgs.Empty);
			}
		}

		private void OnOutputWritten(EventArgs e)
		{
			EventHandler handler = OutputWritten;

			if (handler != null)
			{
				handler(this, e);
			}
		}

		public void ClearOutput()
		{
			// Clears on the UI thread, queued the same way as appends. It does not raise
			// OutputWritten.
			if (mControl.InvokeRequired)
			{
				mControl.BeginInvoke(new ThreadStart(ClearOutput));
			}
			else
			{
				mControl.Clear();
			}
		}
	}
}
