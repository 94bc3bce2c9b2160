/*
 * Provides an editor panel for a SQL database action that binds a description text box and an
 * owner-drawn combo box of shared property names to the builder's action. BindAction collects
 * candidate names from open-connection and begin-transaction builders across the project's action
 * lists, keeping only the kinds the action allows, sorts them and then adds the bindings.
 * UnbindAction removes those same bindings. DrawItem shows each entry with a connection or
 * transaction image.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	class SqlDbActionBuilderEditor : ActionBuilderEditor
	{
		private IContainer components;
		private Label ActionDescription;
		protected System.Windows.Forms.TextBox txtDescription;
		protected System.Windows.Forms.PictureBox picHelp;
		protected Label lblSharedProperty;
		protected ExpansionComboBox cboSharedProperty;

		public SqlDbActionBuilderEditor()
		{
			InitializeComponent();
		}

		private static Image mConnectionImage = Properties.Resources.SqlDbConnection;
		private static Image mTransactionImage = Properties.Resources.SqlDbTransaction;

		/// <summary>
		/// Casts the base builder, so this returns null when that builder is not a
		/// SqlDbActionBuilder.
		/// </summary>
		private new SqlDbActionBuilder Builder
		{
			get { return base.Builder as SqlDbActionBuilder; }
		}

		protected override void BindAction()
		{
			var action = Builder.Action;
			// Without a project the list stays empty, but the bindings below are still added.
			if (Builder.Project != null)
			{
				var sprops = new List<ConnectionOrTransaction>();

				foreach (ProjectActionList alist in Builder.Project.ActionLists)
				{
					foreach (ActionBuilder b in alist.ActionBuilders)
					{
						if (b is SqlDbOpenConnectionActionBuilder && action.AllowConnection)
							sprops.Add(new ConnectionOrTransaction(((SqlDbOpenConnectionActionBuilder)b).Action.SharedPropertyName, false));
						else if (b is SqlDbBeginTransactionActionBuilder && action.AllowTransaction)
							sprops.Add(new ConnectionOrTransaction(((SqlDbBeginTransactionActionBuilder)b).Action.TransactionPropertyName, true));
					}
				}

				// Connections sort before transactions, then by name in the current culture, e.g.
				// (b,conn),(a,tx),(a,conn) becomes a conn, b conn, a tx.
				sprops.Sort(delegate(ConnectionOrTransaction a, ConnectionOrTransaction b)
				{
					if (a.IsTransaction != b.IsTransaction)
						return a.IsTransaction ? 1 : -1;
					else
						return String.Compare(a.Name, b.Name, StringComparison.CurrentCulture);
				});
				cboSharedProperty.Items.AddRange(sprops.ToArray());
			}

			AddDescriptionBinding(txtDescription);

			// The combo's Text is bound, and items supply that text through ToString.
			AddActionBinding(cboSharedProperty, "Text", "SharedPropertyName");
		}

		protected override void OnActionUpdated()
		{
			Builder.Invalidate();
		}

		protected override void UnbindAction()
		{
			RemoveDescriptionBinding(txtDescription);
			// Removes the same two bindings that BindAction added.
			RemoveBinding(cboSharedProperty, "Text");
		}

		private void picHelp_Click(object sender, EventArgs e)
		{
			ShowHelp();
		}

		private class ConnectionOrTransaction
		{
			string mName;
			bool mIsTransaction;
			public ConnectionOrTransaction(string name, bool isTransaction)
			{
				mName = name;
				mIsTransaction = isTransaction;
			}

			public string Name
			{
				get { return mName; }
			}

			public bool IsTransaction
			{
				get { return mIsTransaction; }
			}

			/// <summary>
			/// Two items are equal only when name and kind both match, while a plain string matches
			/// any item with that name; the name-only hash agrees with both cases.
			/// </summary>
			public override bool Equals(object obj)
			{
				var item = obj as ConnectionOrTransaction;
				if (item != null)
					return mIsTransaction == item.mIsTransaction && mName == item.mName;
				var s = obj as string;
				return s != null && mName == s;
			}

			public override int GetHashCode()
			{
				return mName.GetHashCode();
			}

			public override string ToString()
			{
				return mName;
			}
		}

		private void cboSharedProperty_DrawItem(object sender, DrawItemEventArgs e)
		{
			// Skips calls whose index is outside the item list, such as -1.
			if (e.Index < 0 || e.Index >= cboSharedProperty.Items.Count)
				return;
			var item = (ConnectionOrTransaction)cboSharedProperty.Items[e.Index];

			e.DrawBackground();

			var r = e.Bounds;
			Image img;
			if (item.IsTransaction)
				img = mTransactionImage;
			else
				img = mConnectionImage;
			e.Graphics.DrawImageUnscaled(img, r.Location);
			int gap = 2;
			// Text starts after the image plus a 2-pixel gap: bounds at x=0 and 150 wide with a
			// 16-pixel image give text at x=18, 132 wide.
			r = new Rectangle(r.X + img.Width + gap, r.Y, r.Width - img.Width - gap, r.Height);
			TextRenderer.DrawText(e.Graphics, item.Name, cboSharedProperty.Font, r, e.ForeColor, e.BackColor,
				TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
			e.DrawFocusRectangle();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SqlDbActionBuilderEditor));
			this.picHelp = new System.Windows.Forms.PictureBox();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.ActionDescription = new System.Windows.Forms.Label();
			this.lblSharedProperty = new System.Windows.Forms.Label();
			this.cboSharedProperty = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionComboBox();
			((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
			this.SuspendLayout();
			// 
			// picHelp
			// 
			resources.ApplyResources(this.picHelp, "picHelp");
			this.picHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.picHelp.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.Help;
			this.picHelp.Name = "picHelp";
			this.picHelp.TabStop = false;
			this.picHelp.Click += new System.EventHandler(this.picHelp_Click);
			// 
			// txtDescription
			// 
			resources.ApplyResources(this.txtDescription, "txtDescription");
			this.txtDescription.Name = "txtDescription";
			// 
			// ActionDescription
			// 
			resources.ApplyResources(this.ActionDescription, "ActionDescription");
			this.ActionDescription.Name = "ActionDescription";
			// 
			// lblSharedProperty
			// 
			resources.ApplyResources(this.lblSharedProperty, "lblSharedProperty");
			this.lblSharedProperty.Name = "lblSharedProperty";
			// 
			// cboSharedProperty
			// 
			resources.ApplyResources(this.cboSharedProperty, "cboSharedProperty");
			this.cboSharedProperty.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.cboSharedProperty.FormattingEnabled = true;
			this.cboSharedProperty.Name = "cboSharedProperty";
			this.cboSharedProperty.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cboSharedProperty_DrawItem);
			// 
			// SqlDbActionBuilderEditor
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.lblSharedProperty);
			this.Controls.Add(this.cboSharedProperty);
			this.Controls.Add(this.picHelp);
			this.Controls.Add(this.txtDescription);
			this.Controls.Add(this.ActionDescription);
			this.MinimumSize = new System.Drawing.Size(200, 86);
			this.Name = "SqlDbActionBuilderEditor";
			((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
