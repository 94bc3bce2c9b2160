/*
 * A modal dialog that edits target versions, kept in descending order, with one placeholder item
 * standing for all versions. The constructor loads the given targets and suggests versions from
 * the project's saved director file. Add, Remove and Clear keep the list, mIsAll, the checkbox and
 * the Clear button in step, and the caller reads GetTargets after the dialog closes. Only the
 * highest version can carry the allow-greater flag.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	using System;
	using System.Collections.ObjectModel;
	using System.Windows.Forms;
	using Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties;
	using Ralbevio.LannoRex.Update;
	using System.Globalization;
	using System.Collections.Generic;
	using System.IO;

	class BuildTargetsForm : Form
	{
		/// <summary>
		/// True while the list holds only the all-versions placeholder, whose item has no Tag;
		/// every other item's Tag is a Version.
		/// </summary>
		private bool mIsAll;
		private System.ComponentModel.IContainer components;
		private Label label1;
		private Button btnAdd;
		private CheckBox chkAllowGreater;
		private Button btnOK;
		private Button btnCancel;
		private ListView lvVersions;
		private Button btnRemove;
		private ComboBox cboVersion;
		private Button btnClear;

		public BuildTargetsForm(Collection<TargetVersion> targets, UpdateProject project)
		{
			this.InitializeComponent();

			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;

			this.populateVersionDropDown(project);

			this.mIsAll = targets.Count == 0
				|| (targets.Count == 1 && targets[0].IsAllVersions);

			try
			{
				this.lvVersions.BeginUpdate();

				if (this.mIsAll)
				{
					this.lvVersions.Items.Add(new ListViewItem(TargetVersion.AllVersions.Text));
				}
				else
				{
					Version maxVersion = null;
					bool allowAllGreater = false;

					List<TargetVersion> sortedTargets = new List<TargetVersion>(targets);
					// Descending order puts the highest version at index 0, which updateCheckBox
					// and GetTargets rely on.
					sortedTargets.Sort(delegate(TargetVersion x, TargetVersion y)
						{
							return -x.Version.CompareTo(y.Version);
						});

					foreach (TargetVersion target in sortedTargets)
					{
						ListViewItem item = new ListViewItem(target.Version.ToString());
						item.Tag = target.Version;
						this.lvVersions.Items.Add(item);

						// The first sorted entry is the maximum, so the checkbox takes the highest
						// version's IncludeAllGreater; among equal versions the strict comparison
						// keeps the first.
						if (maxVersion == null || target.Version > maxVersion)
						{
							maxVersion = target.Version;
							allowAllGreater = target.IncludeAllGreater;
						}
					}

					this.chkAllowGreater.Checked = allowAllGreater;
				}

				this.updateCheckBox();
				this.btnClear.Enabled = !this.mIsAll;
			}
			finally
			{
				this.lvVersions.EndUpdate();
			}
		}

		/// <summary>
		/// Suggests the builder server's stored update versions, highest first; any failure except
		/// out-of-memory, stack overflow or thread abort is swallowed and leaves the list empty.
		/// </summary>
		void populateVersionDropDown(UpdateProject project)
		{
			if (project != null)
			{
				SavedDirectorFile director = project.GetSavedDirector(ServerLoginManager.BuilderServer.Url);
				if (director != null)
				{
					try
					{
						using (Stream stream = director.GetDataStream())
						{
							UpdateDirectory dir = UpdateDirectory.Load(stream);
							List<Version> versions = new List<Version>();
							foreach (UpdateDirectoryUpdate update in dir.Updates)
							{
								versions.Add(update.Version);
							}

							versions.Sort(delegate(Version x, Version y)
								{
									return -x.CompareTo(y);
								});

							foreach (Version ver in versions)
							{
								this.cboVersion.Items.Add(ver.ToString());
							}
						}
					}
					catch (Exception ex)
					{
						if (ex is OutOfMemoryException
							|| ex is StackOverflowException
							|| ex is System.Threading.ThreadAbortException)
						{
							throw;
						}
					}
				}
			}

			if (this.cboVersion.Items.Count == 0)
			{
				// With no suggestions the combo box becomes a plain text field with no drop-down
				// arrow.
				this.cboVersion.DropDownStyle = ComboBoxStyle.Simple;
			}
		}

		public TargetVersion[] GetTargets()
		{
			if (this.mIsAll || this.lvVersions.Items.Count == 0)
			{
				return new TargetVersion[] { TargetVersion.AllVersions };
			}

			// Items come back in list order and only index 0, the highest, gets the checkbox
			// state, so 2.0 and 1.5 with the box checked yield (2.0, true) and (1.5, false).
			TargetVersion[] targets = new TargetVersion[this.lvVersions.Items.Count];
			for (int i = 0; i < targets.Length; ++i)
			{
				Version version = (Version)this.lvVersions.Items[i].Tag;
				targets[i] = new TargetVersion(
					version,
					(i == 0) ? this.chkAllowGreater.Checked : false);
			}
			return targets;
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			this.cboVersion.SelectAll();
			this.cboVersion.Focus();
		}

		private void cboVersion_Enter(object sender, EventArgs e)
		{
			// While the combo box has focus, Enter adds the typed version instead of closing the
			// dialog; Leave restores OK.
			this.AcceptButton = this.btnAdd;
		}

		private void cboVersion_Leave(object sender, EventArgs e)
		{
			this.AcceptButton = this.btnOK;
		}

		private void lvVersions_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.btnRemove.Enabled = (this.lvVersions.SelectedItems.Count > 0);
		}

		private void btnAdd_Click(object sender, EventArgs e)
		{
			Version toAdd = null;
			try
			{
				// The Version constructor throws these for text with fewer than two parts,
				// negative or non-numeric parts, or parts beyond Int32, and each leaves toAdd
				// null.
				toAdd = new Version(this.cboVersion.Text);
			}
			catch (ArgumentException)
			{ }
			catch (FormatException)
			{ }
			catch (OverflowException)
			{ }

			if (toAdd == null)
			{
				MessageBox.Show(
					this,
					Resources.Error_InvalidVersion,
					Resources.LannoRexUpdate,
					MessageBoxButtons.OK,
					MessageBoxIcon.None,
					MessageBoxDefaultButton.Button1,
					Utilities.MsgBoxOptions(this));
				return;
			}

			try
			{
				this.lvVersions.BeginUpdate();

				if (this.mIsAll)
				{
					// The placeholder is dropped first so the loop below only compares tagged
					// Version items.
					this.lvVersions.Items.Clear();
				}

				ListViewItem item = new ListViewItem(toAdd.ToString());
				item.Tag = toAdd;

				bool inserted = false;
				// Inserts before the first smaller version to keep descending order: adding 2.0 to
				// 3.0, 1.0 lands at index 1; an equal version goes after its twin, so duplicates
				// are kept.
				for (int i = 0; i < this.lvVersions.Items.Count; ++i)
				{
					if ((Version)this.lvVersions.Items[i].Tag < toAdd)
					{
						this.lvVersions.Items.Insert(i, item);
						inserted = true;
						break;
					}
				}

				if (!inserted)
				{
					this.lvVersions.Items.Add(item);
				}

				this.mIsAll = false;
				this.updateCheckBox();
				this.btnClear.Enabled = !this.mIsAll;

				this.cboVersion.SelectAll();
				this.cboVersion.Focus();
			}
			finally
			{
				this.lvVersions.EndUpdate();
			}
		}

		private void updateCheckBox()
		{
			// In placeholder mode the box is hidden and left checked, so the first version added
			// afterwards starts with allow-greater on.
			if (this.mIsAll)
			{
				this.chkAllowGreater.Text = string.Empty;
				this.chkAllowGreater.Visible = false;
				this.chkAllowGreater.Checked = true;
			}
			else
			{
				// Requires at least one item; index 0 is the highest version, so the label names
				// the version the flag applies to.
				Version ver = (Version)this.lvVersions.Items[0].Tag;
				this.chkAllowGreater.Text = string.Format(
					CultureInfo.CurrentCulture,
					Resources.AllowGreaterVersionCheckBox_Format,
					ver);
				this.chkAllowGreater.Visible = true;
			}
		}

		private void btnRemove_Click(object sender, EventArgs e)
		{
			try
			{
				this.lvVersions.BeginUpdate();

				// The selection is copied first because removing items while enumerating
				// SelectedItems would change that collection mid-loop.
				List<ListViewItem> toRemove = new List<ListViewItem>(
					this.lvVersions.SelectedItems.Count);
				foreach (ListViewItem item in this.lvVersions.SelectedItems)
				{
					toRemove.Add(item);
				}

				foreach (ListViewItem item in toRemove)
				{
					this.lvVersions.Items.Remove(item);
				}

				// Removing every item, the placeholder included, falls back to all versions.
				if (this.lvVersions.Items.Count == 0)
				{
					this.mIsAll = true;
					this.lvVersions.Items.Add(new ListViewItem(TargetVersion.AllVersions.Text));
				}

				this.updateCheckBox();
				this.btnClear.Enabled = !this.mIsAll;
			}
			finally
			{
				this.lvVersions.EndUpdate();
			}
		}

		private void btnClear_Click(object sender, EventArgs e)
		{
			try
			{
				this.lvVersions.BeginUpdate();

				this.lvVersions.Items.Clear();
				this.mIsAll = true;
				this.lvVersions.Items.Add(new ListViewItem(TargetVersion.AllVersions.Text));

				this.updateCheckBox();
				this.btnClear.Enabled = !this.mIsAll;
			}
			finally
			{
				this.lvVersions.EndUpdate();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BuildTargetsForm));
			this.label1 = new Label();
			this.btnAdd = new Button();
			this.chkAllowGreater = new CheckBox();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.lvVersions = new ListView();
			this.btnRemove = new Button();
			this.cboVersion = new ComboBox();
			this.btnClear = new Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// btnAdd
			// 
			resources.ApplyResources(this.btnAdd, "btnAdd");
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.UseVisualStyleBackColor = true;
			this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
			// 
			// chkAllowGreater
			// 
			resources.ApplyResources(this.chkAllowGreater, "chkAllowGreater");
			this.chkAllowGreater.Name = "chkAllowGreater";
			this.chkAllowGreater.UseVisualStyleBackColor = true;
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Name = "btnOK";
			this.btnOK.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// lvVersions
			// 
			resources.ApplyResources(this.lvVersions, "lvVersions");
			this.lvVersions.Name = "lvVersions";
			this.lvVersions.UseCompatibleStateImageBehavior = false;
			this.lvVersions.View = View.List;
			this.lvVersions.SelectedIndexChanged += new EventHandler(this.lvVersions_SelectedIndexChanged);
			// 
			// btnRemove
			// 
			resources.ApplyResources(this.btnRemove, "btnRemove");
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.UseVisualStyleBackColor = true;
			this.btnRemove.Click += new EventHandler(this.btnRemove_Click);
			// 
			// cboVersion
			// 
			this.cboVersion.FormattingEnabled = true;
			resources.ApplyResources(this.cboVersion, "cboVersion");
			this.cboVersion.Name = "cboVersion";
			this.cboVersion.Enter += new EventHandler(this.cboVersion_Enter);
			this.cboVersion.Leave += new EventHandler(this.cboVersion_Leave);
			// 
			// btnClear
			// 
			resources.ApplyResources(this.btnClear, "btnClear");
			this.btnClear.Name = "btnClear";
			this.btnClear.UseVisualStyleBackColor = true;
			this.btnClear.Click += new EventHandler(this.btnClear_Click);
			// 
			// BuildTargetsForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.btnClear);
			this.Controls.Add(this.cboVersion);
			this.Controls.Add(this.btnRemove);
			this.Controls.Add(this.lvVersions);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.chkAllowGreater);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BuildTargetsForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
