/*
 * A dialog that offers assemblies to reference. At construction it lists every .dll in the target
 * framework's directory that loads as an assembly, and its Browse button adds assembly files the
 * user picks. GetSelectedAssemblyNames joins the selected rows and the browsed files.
 * ClearSelection empties both, so the same dialog can be shown again with nothing chosen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Picks assemblies for dynamic actions to reference: the target framework's assemblies, or
	/// assembly files the user browses to.
	/// </summary>
	[PreserveVisibleNames]
	internal class DynamicActionAddReferenceDialog : Form
	{
		private readonly ListView lvwAssemblies = new ListView();
		private readonly List<AssemblyName> mBrowsedAssemblies = new List<AssemblyName>();

		public DynamicActionAddReferenceDialog(TargetFramework targetFramework)
		{
			Text = "Add Reference";
			ClientSize = new Size(480, 360);
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;

			lvwAssemblies.Dock = DockStyle.Fill;
			lvwAssemblies.View = View.Details;
			lvwAssemblies.FullRowSelect = true;
			lvwAssemblies.Columns.Add("Name", 260);
			lvwAssemblies.Columns.Add("Version", 120);
			lvwAssemblies.Sorting = SortOrder.Ascending;
			// If there is no framework, or its directory does not exist, the list stays empty.
			if ((targetFramework != null) && Directory.Exists(targetFramework.Directory))
			{
				foreach (string path in Directory.GetFiles(targetFramework.Directory, "*.dll"))
				{
					AssemblyName name = getAssemblyName(path);
					if (name != null)
						lvwAssemblies.Items.Add(new ListViewItem(new string[] { name.Name, Convert.ToString(name.Version) }) { Tag = name });
				}
			}

			Button btnBrowse = new Button { Text = "Browse...", Anchor = AnchorStyles.Left | AnchorStyles.Top, Location = new Point(8, 8) };
			btnBrowse.Click += btnBrowse_Click;
			Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right | AnchorStyles.Top, Location = new Point(312, 8) };
			Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Top, Location = new Point(396, 8) };
			Panel pnlButtons = new Panel { Dock = DockStyle.Bottom, Height = 40 };
			pnlButtons.Controls.AddRange(new Control[] { btnBrowse, btnOK, btnCancel });
			Controls.Add(lvwAssemblies);
			Controls.Add(pnlButtons);
			AcceptButton = btnOK;
			CancelButton = btnCancel;
		}

		/// <summary>
		/// Returns null for a file that is not an assembly or cannot be loaded, so such files are
		/// left out; other exceptions reach the caller.
		/// </summary>
		private static AssemblyName getAssemblyName(string path)
		{
			try
			{
				return AssemblyName.GetAssemblyName(path);
			}
			catch (BadImageFormatException)
			{
				return null;
			}
			catch (FileLoadException)
			{
				return null;
			}
		}

		public void ClearSelection()
		{
			lvwAssemblies.SelectedItems.Clear();
			mBrowsedAssemblies.Clear();
		}

		/// <summary>
		/// The assemblies selected in the list, then those browsed to.
		/// </summary>
		public IEnumerable<AssemblyName> GetSelectedAssemblyNames()
		{
			List<AssemblyName> names = new List<AssemblyName>();
			foreach (ListViewItem item in lvwAssemblies.SelectedItems)
				names.Add((AssemblyName)item.Tag);
			// Browsed assemblies are not rows of the list, so they are appended separately after
			// the selected rows.
			names.AddRange(mBrowsedAssemblies);
			return names;
		}

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Assemblies (*.dll;*.exe)|*.dll;*.exe", Multiselect = true })
			{
				if (dialog.ShowDialog(this) != DialogResult.OK)
					return;
				foreach (string path in dialog.FileNames)
				{
					AssemblyName name = getAssemblyName(path);
					if (name != null)
						mBrowsedAssemblies.Add(name);
				}
				// Closes the dialog with OK right after a confirmed browse, even when none of the
				// picked files was an assembly. A cancelled browse leaves the dialog open.
				DialogResult = DialogResult.OK;
			}
		}
	}
}
