/*
 * A dialog that previews an action builder without touching the caller's instance. The constructor
 * serializes the builder's action to XML in memory and reads it back into a new builder, so the
 * preview always runs on a separate builder. When the dialog is shown, the preview runs on a
 * thread-pool thread. It writes its output through WriterLog, which posts each line to the UI
 * thread and appends it to the read-only text box. Disposing the dialog detaches the log, so any
 * output that arrives later is dropped.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using System.IO;
using System.Xml;
using System.Threading;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	internal class ActionPreviewDialog : Form
	{
		private static Object mSerializerLock = new Object();

		private static ActionSerializer mSerializer;

		/// <summary>
		/// Created lazily with double-checked locking, so all dialogs share one ActionSerializer,
		/// built with a null argument.
		/// </summary>
		private static ActionSerializer Serializer
		{
			get
			{
				if (mSerializer == null)
				{
					lock (mSerializerLock)
					{
						if (mSerializer == null) mSerializer = new ActionSerializer(null);
					}
				}

				return mSerializer;
			}
		}

		private WriterLog mLog;
		private IPreviewableActionBuilder mBuilder;
		private ResolveEventHandler mResolveHandler;

		private IContainer components;
		private Panel panel1;
		private TextBox textBox;
		private Panel panel2;
		private Button btnCopy;
		private Button btnClose;

		public ActionPreviewDialog(IPreviewableActionBuilder builder, ResolveEventHandler resolveHandler)
		{
			if (builder == null) throw new ArgumentNullException("builder");

			InitializeComponent();

			this.AcceptButton = btnClose;
			this.CancelButton = btnClose;

			mLog = new WriterLog(this);
			mResolveHandler = resolveHandler;

			try
			{
				// The action goes through a full round trip: written with the "Action" element
				// name, then read back from the same stream.
				using (MemoryStream stream = new MemoryStream())
				{
					XmlWriter writer = XmlWriter.Create(stream, ActionSerializer.CreateWriterSettings());

					try
					{
						Serializer.Serialize(writer, builder.Action, "Action", new ActionSerializationInfo(builder.Description, false, String.Empty));
					}
					catch (InvalidOperationException)
					{
						// If serialization fails, mBuilder stays null, so the finally block logs
						// the cannot-initialize message and OnShown never starts a preview.
						return;
					}

					writer.Flush();

					// The stream is rewound after the flush, so the reader starts at the written
					// XML instead of at its end.
					stream.Seek(0, SeekOrigin.Begin);

					XmlReader reader = XmlReader.Create(stream);

					reader.ReadToDescendant("Action");

					IProjectReferenceActionBuilder referenceBuilder = builder as IProjectReferenceActionBuilder;

					IActionProject project;
					if (referenceBuilder != null) project = referenceBuilder.Project;
					else project = null;

					bool isSkipped;
					String condition;

					// The result is cast with "as", so a placeholder or any builder that cannot be
					// previewed also leaves mBuilder null.
					mBuilder = UpdateProject.ReadActionOrPlaceholder(reader.ReadOuterXml(), project, out isSkipped, out condition) as IPreviewableActionBuilder;

					referenceBuilder = mBuilder as IProjectReferenceActionBuilder;
					// The original project is reattached to the rebuilt builder, because the XML
					// round trip does not restore it.
					if (referenceBuilder != null) referenceBuilder.Project = project;

					return;
				}
			}
			finally
			{
				if (mBuilder == null) mLog.WriteLine(Resources.ActionPreviewDialog_CannotInitialize);
			}
		}

		protected override void Dispose(Boolean disposing)
		{
			if (disposing)
			{
				mLog.Close();

				if (components != null) components.Dispose();
			}

			base.Dispose(disposing);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			// The preview runs off the UI thread, so a long Preview call does not freeze the
			// dialog.
			if (mBuilder != null) ThreadPool.QueueUserWorkItem(new WaitCallback(showPreview));
		}

		private void showPreview(Object arg)
		{
			try
			{
				mBuilder.Preview(mLog, mResolveHandler);
			}
			catch (Exception)
			{
				mLog.WriteLine(Resources.ActionPreviewDialog_Error);
			}
		}

		private class WriterLog : IUpdateLog
		{
			private Int32 mIndentLevel;
			private ActionPreviewDialog mDialog;

			public WriterLog(ActionPreviewDialog dialog)
			{
				mDialog = dialog;
			}

			public void Close()
			{
				mDialog = null;
			}

			public Int32 IndentLevel
			{
				get
				{
					return mIndentLevel;
				}
				set
				{
					// The level is clamped at zero, so an extra Unindent does no harm. Each level
					// adds two spaces: level 3 indents by 6.
					mIndentLevel = Math.Max(0, value);
				}
			}

			public void Indent()
			{
				IndentLevel++;
			}

			public void Unindent()
			{
				IndentLevel--;
			}

			public void WriteLine(String content)
			{
				append(new String(' ', mIndentLevel * 2) + content + Environment.NewLine);
			}

			private void append(String text)
			{
				if (mDialog == null) return;

				try
				{
					if (mDialog.InvokeRequired)
					{
						// Calls from other threads are re-posted asynchronously to the UI thread.
						// If the form is disposed or has no handle, the text is dropped.
						mDialog.BeginInvoke(new Action<String>(append), new Object[] { text });
						return;
					}
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				catch (InvalidOperationException)
				{
					return;
				}

				if (mDialog.IsDisposed) return;

				mDialog.textBox.AppendText(text);
			}
		}

		private void btnClose_Click(Object sender, EventArgs e)
		{
			Close();
		}

		private void btnCopy_Click(Object sender, EventArgs e)
		{
			try
			{
				// Clipboard errors are swallowed, so a failed copy leaves the dialog open and
				// unchanged.
				Clipboard.SetData(DataFormats.Text, textBox.Text);
			}
			catch (System.Runtime.InteropServices.ExternalException)
			{
			}
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ActionPreviewDialog));
			this.panel1 = new Panel();
			this.textBox = new TextBox();
			this.panel2 = new Panel();
			this.btnCopy = new Button();
			this.btnClose = new Button();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.textBox);
			this.panel1.Controls.Add(this.panel2);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// textBox
			// 
			this.textBox.BackColor = SystemColors.Window;
			resources.ApplyResources(this.textBox, "textBox");
			this.textBox.Name = "textBox";
			this.textBox.ReadOnly = true;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.btnCopy);
			this.panel2.Controls.Add(this.btnClose);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// btnCopy
			// 
			resources.ApplyResources(this.btnCopy, "btnCopy");
			this.btnCopy.Name = "btnCopy";
			this.btnCopy.UseVisualStyleBackColor = true;
			this.btnCopy.Click += new EventHandler(this.btnCopy_Click);
			// 
			// btnClose
			// 
			resources.ApplyResources(this.btnClose, "btnClose");
			this.btnClose.Name = "btnClose";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new EventHandler(this.btnClose_Click);
			// 
			// ActionPreviewDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.panel1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ActionPreviewDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
