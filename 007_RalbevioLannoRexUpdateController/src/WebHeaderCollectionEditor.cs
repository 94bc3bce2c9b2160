/*
 * A design-time collection editor for WebHeaderCollection properties shows the headers as
 * name/value rows in a virtual-mode grid. OnEditValueChanged copies the property's collection into
 * a private working collection and a parallel list, and these back the committed rows; the grid's
 * last row is the new-row placeholder. Cell edits go into one pending item, tracked by its row
 * index, and RowValidating commits that item to both the collection and the list, or keeps the row
 * open with a message when the collection rejects it. Deleting a row removes it from both. OK
 * clears the property's collection and copies the working entries back.
 */
using System;
using System.ComponentModel.Design;
using System.Net;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;

namespace Ralbevio.LannoRex.Update.Controller.Design
{
	class WebHeaderCollectionEditor : CollectionEditor
	{
		public WebHeaderCollectionEditor(Type type) : base(type)
		{
		}

		protected override CollectionForm CreateCollectionForm()
		{
			return new WebHeaderCollectionEditorForm(this);
		}
		
		#region WebHeaderCollectionEditorForm Class

		/// <summary>
		/// Row model: rows 0..mList.Count-1 are committed headers, an optional in-progress row may
		/// sit at mList.Count, and the final row is the placeholder. For example, with mList.Count
		/// 3 and RowCount 5, rows 0–2 are committed, row 3 is being added and row 4 is the
		/// placeholder.
		/// </summary>
		class WebHeaderCollectionEditorForm : CollectionEditor.CollectionForm
		{
			/// <summary>
			/// Kept in step with mEditingCollection: entry i holds the name and value shown in row
			/// i, and each name is a key of the working collection.
			/// </summary>
			List<ListItem> mList;
			/// <summary>
			/// Row that mEditingValue belongs to, or -1 when no edit is pending.
			/// </summary>
			int mEditingRowIndex;
			ComboBoxColumn colHeader;
			DataGridViewTextBoxColumn colValue;
			/// <summary>
			/// Pending copy of a row's values; committed rows stay untouched until RowValidating
			/// accepts this copy.
			/// </summary>
			ListItem mEditingValue;
			WebHeaderCollection mEditingCollection;

			public WebHeaderCollectionEditorForm(WebHeaderCollectionEditor parent) : base(parent)
			{
				InitializeComponent();
				
				this.AcceptButton = btnOK;
				this.CancelButton = btnCancel;
				
				gridList.SetOwner(this);
				
				// Setting every HttpRequestHeader member on a scratch collection and reading its
				// Keys back turns the enum into the header-name strings offered in the drop-down.
				WebHeaderCollection collection = new WebHeaderCollection();
				foreach(HttpRequestHeader header in Enum.GetValues(typeof(HttpRequestHeader)))
				{
					collection[header] = string.Empty;
				}
				
				List<string> list = new List<string>();
				foreach(string s in collection.Keys)
				{
					list.Add(s);
				}
				list.Sort(StringComparer.CurrentCulture);
				foreach(string s in list)
				{
					this.colHeader.Items.Add(s);
				}
					
				// Loads the property's current headers into the working collection, the list and
				// the grid.
				OnEditValueChanged();
			}
			
			WebHeaderCollection EditingCollection
			{
				get { return mEditingCollection; }
			}
			
			#region ListItem Class
			
			class ListItem
			{
				public string Name;
				public string Value;
				
				public ListItem(string name, string value)
				{
					Name = name;
					Value = value;
				}
				
				internal ListItem Clone()
				{
					return new ListItem(Name, Value);
				}
			}
			
			#endregion ListItem Class
			
			#region ComboBoxColumn Class
			
			class ComboBoxColumn : DataGridViewComboBoxColumn
			{
                public ComboBoxColumn()
				{
					this.CellTemplate = new ComboBoxCell();
				}
			}
			
			#endregion ComboBoxColumn Class
			
			#region ComboBoxCell Class

			/// <summary>
			/// The drop-down style lets the user type header names that are not among the Items.
			/// </summary>
			class ComboBoxCell : DataGridViewComboBoxCell
			{
				ComboBox mHookedComboBox;
				
				public override Type EditType
				{
					get { return typeof(ShortComboBox); }
				}
				
				public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
				{
					base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
					
					ComboBox c = this.DataGridView.EditingControl as ComboBox;
					if(c != null)
					{
						c.DropDownStyle = ComboBoxStyle.DropDown;
						c.DrawMode = DrawMode.OwnerDrawFixed;
						c.ItemHeight = 13;
						c.Text = initialFormattedValue as string;
						
						mHookedComboBox = c;
						mHookedComboBox.DrawItem += mHookedComboBox_DrawItem;
					}
				}
				
				public override void DetachEditingControl()
				{
					base.DetachEditingControl();
					
					if(mHookedComboBox != null)
					{
						mHookedComboBox.DrawItem -= mHookedComboBox_DrawItem;
					}
				}
				
				void mHookedComboBox_DrawItem(object sender, DrawItemEventArgs e)
				{
					if(mHookedComboBox == null || e.Index < 0 || e.Index >= mHookedComboBox.Items.Count)
						return;
						
                    e.DrawBackground();

					TextRenderer.DrawText(e.Graphics, mHookedComboBox.Items[e.Index] as string ?? string.Empty, e.Font, e.Bounds, e.ForeColor, e.BackColor, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);

					e.DrawFocusRectangle();
				}
                
                /// <summary>
                /// Returns the value unchanged, so a typed name that is not in Items is shown as
                /// typed rather than being looked up in the item list.
                /// </summary>
                protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter valueTypeConverter, System.ComponentModel.TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
                {
                    return value;
                }
			}
			
			#endregion ComboBoxCell Class
			
			#region ShortComboBox Class
			
			class ShortComboBox : DataGridViewComboBoxEditingControl
			{
				public ShortComboBox()
				{
					this.DrawMode = DrawMode.OwnerDrawFixed;
					using(Graphics g = this.CreateGraphics())
					{
						// The item height is rounded up from the font height. For example, 13.4 px
						// becomes 14, so glyphs are not clipped.
						this.ItemHeight = (int)Math.Ceiling(this.Font.GetHeight(g));
					}
					this.Height = 13;
				}
				
				protected override void OnFontChanged(EventArgs e)
				{
					base.OnFontChanged(e);

					using(Graphics g = this.CreateGraphics())
					{
						this.ItemHeight = (int)Math.Ceiling(this.Font.GetHeight(g));
					}
				}
				
				/// <summary>
				/// Pins the height to 13 px whatever height the grid requests, so the editor fits
				/// the 20 px row template.
				/// </summary>
				protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
				{
					base.SetBoundsCore(x, y, width, 13, specified);
				}
				
				protected override void OnTextChanged(EventArgs e)
				{
					base.OnTextChanged(e);
					// Marking the cell dirty on every keystroke lets typed text reach
					// CellValuePushed, and not only choices made from the list.
					EditingControlValueChanged = true;
					EditingControlDataGridView.NotifyCurrentCellDirty(true);
				}
				
				public override object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
				{
					object text = base.GetEditingControlFormattedValue(context);
					
					//I don't touch this value
					
					return text;
				}
			}
			
			#endregion ShortComboBox Class
			
			#region WebHeaderGrid Class
			
			class WebHeaderGrid : DataGridView
			{
				WebHeaderCollectionEditorForm mOwner;
				
				public WebHeaderGrid()
				{
				}
				
				public void SetOwner(WebHeaderCollectionEditorForm owner)
				{
					mOwner = owner;
				}
				
				protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
				{
					// Delete or Backspace on an empty cell of a committed row removes the whole
					// row. On the in-progress row it discards the edit. Any other case falls
					// through to normal text-editing keys.
					if((keyData == Keys.Delete || keyData == Keys.Back) && this.CurrentCell != null)
					{
						if(this.CurrentCell.RowIndex >= 0 && this.CurrentCell.RowIndex < mOwner.EditingCollection.Count)
						{
							string s = this.CurrentCell.EditedFormattedValue as string;
							if(string.IsNullOrEmpty(s))
							{
								int rowIndex = this.CurrentCell.RowIndex;
								DataGridViewRow row = this.Rows[rowIndex];
								
								// The user-deleting and user-deleted steps are raised by hand
								// around RemoveAt so that deleteRow also removes the header from
								// the list and the working collection.
								this.OnUserDeletingRow(new DataGridViewRowCancelEventArgs(row));
								
								this.Rows.RemoveAt(rowIndex);
								
								this.OnUserDeletedRow(new DataGridViewRowEventArgs(row));
								
								return true;
							}
						}
						else if(this.CurrentCell.RowIndex == mOwner.mEditingRowIndex)
						{
							string s = this.CurrentCell.EditedFormattedValue as string;
							if(string.IsNullOrEmpty(s))
							{
								this.CancelEdit();
								return true;
							}
						}
					}
				
					return base.ProcessCmdKey(ref msg, keyData);
				}
			}
			
			#endregion WebHeaderGrid Class

			void gridList_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
			{
				// The placeholder row has no backing data and is left blank.
				if(e.RowIndex != this.gridList.RowCount - 1)
				{
					ListItem item;
					if(e.RowIndex == mEditingRowIndex)
					{
						//the editing field
						item = mEditingValue;
					}
					else if(this.mEditingRowIndex == -1 && e.RowIndex == this.mList.Count)
					{
						//the adding field
						mEditingValue = new ListItem(string.Empty, string.Empty);
						mEditingRowIndex = e.RowIndex;
						
						item = mEditingValue;
					}
					else
					{
						//try normal value
						item = mList[e.RowIndex];
					}
					
					DataGridViewColumn column = this.gridList.Columns[e.ColumnIndex];
					if(column == this.colHeader)
					{
						e.Value = item.Name;
					}
					else if(column == this.colValue)
					{
						e.Value = item.Value;
					}
				}
			}
			
			void gridList_CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
			{
				// The first pushed cell of a committed row clones that row. Later cells of the
				// same edit reuse the clone. For new rows, mEditingValue was already set by
				// NewRowNeeded or CellValueNeeded.
				if(e.RowIndex < mList.Count)
				{
					if(mEditingValue == null)
						mEditingValue = mList[e.RowIndex].Clone();
					mEditingRowIndex = e.RowIndex;
				}
				
				DataGridViewColumn column = this.gridList.Columns[e.ColumnIndex];
				if(column == this.colHeader)
				{
					mEditingValue.Name = (string)e.Value;
				}
				else if(column == this.colValue)
				{
					mEditingValue.Value = (string)e.Value;
				}
			}
			
			void gridList_NewRowNeeded(object sender, DataGridViewRowEventArgs e)
			{
				mEditingValue = new ListItem(string.Empty, string.Empty);
				mEditingRowIndex = this.gridList.RowCount - 1;
			}
			
			void gridList_CancelRowEdit(object sender, QuestionEventArgs e)
			{
				// The pending row is the uncommitted row just above the placeholder. It keeps its
				// index but its values are reset to blank, so the row stays in place and empty.
				if(mEditingRowIndex == mList.Count && mEditingRowIndex == this.gridList.RowCount-2)
				{
					//this is the new row
					mEditingValue = new ListItem(string.Empty, string.Empty);
					return;
				}
				
				mEditingValue = null;
				mEditingRowIndex = -1;
			}
			
			void gridList_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
			{
				deleteRow(e);
			}
			
			void deleteRow(DataGridViewRowCancelEventArgs e)
			{
				// Only committed rows have a header to remove; removal from the working collection
				// is by name.
				if(e.Row.Index < mList.Count)
				{
					ListItem item = mList[e.Row.Index];
					EditingCollection.Remove(item.Name);
					mList.RemoveAt(e.Row.Index);

				}
				if(e.Row.Index == mEditingRowIndex)
				{
					mEditingValue = null;
					mEditingRowIndex = -1;
				}
			}
			
			void gridList_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
			{
				// Branch for a new row, that is one beyond the committed list but not the
				// placeholder. An empty name discards the row. Otherwise Add may reject the name
				// or value with an ArgumentException.
				if(e.RowIndex >= mList.Count && e.RowIndex != gridList.RowCount-1)
				{
					if(! string.IsNullOrEmpty(mEditingValue.Name))
					{
						try
						{
							EditingCollection.Add(mEditingValue.Name, mEditingValue.Value);
						}
						catch(ArgumentException ex)
						{
							MessageBox.Show(this, ex.Message, this.Text);
							// Cancelling keeps the user on the row with the pending values intact,
							// so it can be corrected.
							e.Cancel = true;
							return;
						}
						mList.Add(mEditingValue);
					}
					else
					{
						gridList.CancelEdit();
					}
					mEditingValue = null;
					mEditingRowIndex = -1;
				}
				else if(mEditingValue != null && e.RowIndex < mList.Count && e.RowIndex == mEditingRowIndex)
				{
					if(! string.IsNullOrEmpty(mEditingValue.Name))
					{
						
						try
						{
							// Editing a committed row writes by name; when the name was changed,
							// the entry under the old name is removed and a name already used by
							// another row is refused.
							string oldName = mList[e.RowIndex].Name;
							// Header names in WebHeaderCollection ignore case, so changing
							// "Accept" to "accept" is not a rename: the indexer overwrites the
							// same entry.
							bool renamed = !string.Equals(oldName, mEditingValue.Name, StringComparison.OrdinalIgnoreCase);
							if(renamed && EditingCollection[mEditingValue.Name] != null)
								throw new ArgumentException("A header with this name already exists.");
							EditingCollection[mEditingValue.Name] = mEditingValue.Value;
							if(renamed)
								EditingCollection.Remove(oldName);
						}
						catch(ArgumentException ex)
						{
							MessageBox.Show(this, ex.Message, this.Text);
							e.Cancel = true;
							return;
						}
						mList[e.RowIndex] = mEditingValue;
					}
					// An empty name on a committed row drops the pending values and leaves the
					// committed row unchanged.
					mEditingValue = null;
					mEditingRowIndex = -1;
				}
				else
				{
					// Leaving a row with nothing to commit clears the pending state only while the
					// grid holds focus. Otherwise the state is kept.
					if(gridList.ContainsFocus)
					{
						mEditingValue = null;
						mEditingRowIndex = -1;
					}
				}
			}
			
			void gridList_RowValidated(object sender, DataGridViewCellEventArgs e)
			{
			}

			void btnOK_Click(object sender, EventArgs e)
			{
				// Writes into the same collection object the property returns, in the working
				// collection's key order, rather than assigning a new object.
				WebHeaderCollection collection = (WebHeaderCollection)Context.PropertyDescriptor.GetValue(Context.Instance);
				collection.Clear();
				foreach(string key in EditingCollection)
				{
					collection[key] = EditingCollection[key];
				}
            }

			protected override void OnEditValueChanged()
			{
				mEditingRowIndex = -1;
				mEditingValue = null;
				
				gridList.CancelEdit();
				
				mEditingCollection = new WebHeaderCollection();
				WebHeaderCollection collection = (WebHeaderCollection)Context.PropertyDescriptor.GetValue(Context.Instance);
				foreach(string key in collection)
				{
					mEditingCollection[key] = collection[key];
				}
				
				
				mList = new List<ListItem>(EditingCollection.Count);
				foreach(string key in EditingCollection.Keys)
				{
					// A null value is shown as an empty string.
					mList.Add(new ListItem(key, EditingCollection[key] ?? string.Empty));
				}
				
				// With AllowUserToAddRows on, DataGridView refuses a RowCount below 1. The flag is
				// switched off to clear every row, then switched back on before setting committed
				// rows plus one placeholder.
				gridList.AllowUserToAddRows = false;
				gridList.RowCount = 0;
				gridList.AllowUserToAddRows = true;
				gridList.RowCount = this.mList.Count + 1;
				this.gridList.Invalidate();
			}
			
			protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
			{
				base.OnClosing(e);
				
			}

			/// <summary>
	        /// Clean up any resources being used.
	        /// </summary>
	        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
	        protected override void Dispose(bool disposing)
	        {
		        if (disposing && (components != null))
		        {
			        components.Dispose();
		        }
		        base.Dispose(disposing);
	        }

	        /// <summary>
	        /// VirtualMode means the grid stores no cell values: every value goes through the
	        /// CellValueNeeded and CellValuePushed handlers wired below, and EditOnEnter starts
	        /// editing as soon as a cell is entered.
	        /// </summary>
	        void InitializeComponent()
	        {
				System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
				this.gridList = new WebHeaderCollectionEditor.WebHeaderCollectionEditorForm.WebHeaderGrid();
				this.colHeader = new WebHeaderCollectionEditor.WebHeaderCollectionEditorForm.ComboBoxColumn();
				this.colValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
				this.btnOK = new System.Windows.Forms.Button();
				this.btnCancel = new System.Windows.Forms.Button();
				this.label1 = new System.Windows.Forms.Label();
				((System.ComponentModel.ISupportInitialize)(this.gridList)).BeginInit();
				this.SuspendLayout();
				// 
				// gridList
				// 
				this.gridList.AllowUserToResizeRows = false;
				this.gridList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
							| System.Windows.Forms.AnchorStyles.Left)
							| System.Windows.Forms.AnchorStyles.Right)));
				this.gridList.BackgroundColor = System.Drawing.SystemColors.Window;
				this.gridList.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
				this.gridList.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
				this.gridList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
				this.gridList.ColumnHeadersVisible = false;
				this.gridList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
				this.colHeader,
				this.colValue});
				dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
				dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
				dataGridViewCellStyle1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
				dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
				dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
				dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
				dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
				this.gridList.DefaultCellStyle = dataGridViewCellStyle1;
				this.gridList.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
				this.gridList.GridColor = System.Drawing.SystemColors.InactiveBorder;
				this.gridList.Location = new System.Drawing.Point(12, 25);
				this.gridList.Name = "gridList";
				this.gridList.RowHeadersVisible = false;
				this.gridList.RowTemplate.Height = 20;
				this.gridList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
				this.gridList.ShowEditingIcon = false;
				this.gridList.Size = new System.Drawing.Size(485, 278);
				this.gridList.TabIndex = 1;
				this.gridList.VirtualMode = true;
				this.gridList.RowValidating += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.gridList_RowValidating);
				this.gridList.CellValuePushed += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.gridList_CellValuePushed);
				this.gridList.CellValueNeeded += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.gridList_CellValueNeeded);
				this.gridList.NewRowNeeded += new System.Windows.Forms.DataGridViewRowEventHandler(this.gridList_NewRowNeeded);
				this.gridList.CancelRowEdit += new System.Windows.Forms.QuestionEventHandler(this.gridList_CancelRowEdit);
				this.gridList.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.gridList_UserDeletingRow);
				// 
				// colHeader
				// 
				this.colHeader.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
				this.colHeader.HeaderText = "Header";
				this.colHeader.Name = "colHeader";
				// 
				// colValue
				// 
				this.colValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
				this.colValue.HeaderText = "Value";
				this.colValue.Name = "colValue";
				// 
				// btnOK
				// 
				this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
				this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
				this.btnOK.Location = new System.Drawing.Point(341, 309);
				this.btnOK.Name = "btnOK";
				this.btnOK.Size = new System.Drawing.Size(75, 23);
				this.btnOK.TabIndex = 2;
				this.btnOK.Text = "OK";
				this.btnOK.UseVisualStyleBackColor = true;
				this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
				// 
				// btnCancel
				// 
				this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
				this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
				this.btnCancel.Location = new System.Drawing.Point(422, 309);
				this.btnCancel.Name = "btnCancel";
				this.btnCancel.Size = new System.Drawing.Size(75, 23);
				this.btnCancel.TabIndex = 3;
				this.btnCancel.Text = "Cancel";
				this.btnCancel.UseVisualStyleBackColor = true;
				// 
				// label1
				// 
				this.label1.AutoSize = true;
				this.label1.Location = new System.Drawing.Point(12, 9);
				this.label1.Name = "label1";
				this.label1.Size = new System.Drawing.Size(175, 13);
				this.label1.TabIndex = 0;
				this.label1.Text = "Enter the headers in the collection:";
				
				// 
				// WebHeaderCollectionEditorForm
				// 
				this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
				this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
				this.ClientSize = new System.Drawing.Size(509, 344);
				this.Controls.Add(this.btnCancel);
				this.Controls.Add(this.btnOK);
				this.Controls.Add(this.gridList);
				this.Controls.Add(this.label1);
				this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
				this.MaximizeBox = false;
				this.MinimizeBox = false;
				this.Name = "WebHeaderCollectionEditorForm";
				this.ShowIcon = false;
				this.ShowInTaskbar = false;
				this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
				this.Text = "HTTP Headers Editor";
				((System.ComponentModel.ISupportInitialize)(this.gridList)).EndInit();
				this.ResumeLayout(false);
				this.PerformLayout();
	        }

			/// <summary>
			/// Custom grid, handed this form through SetOwner in the constructor so its key
			/// handling can read the editing state.
			/// </summary>
			WebHeaderGrid gridList;
			Button btnOK;
			Button btnCancel;
			Label label1;

			/// <summary>
			/// Required designer variable.
			/// </summary>
			System.ComponentModel.IContainer components = null;
		}
		#endregion WebHeaderCollectionEditorForm Class
	}
}
