/*
 * Shows menu groups as a filterable, keyboard-navigable list of collapsible category headers and
 * item rows inside a scrolling panel, and reports item drags to a listener. CreateGroups tears
 * down and rebuilds one docked panel per visible group from MenuGroups, reading the IsFiltered
 * flags that ApplyFilter sets from the filter box text. The nested row controls share the owner's
 * mSelectedItem, which setSelected updates whenever a row gains focus. While painting, the rows
 * also read the owner's scaled sizes and chevron bitmaps. The DPI factor accumulated in mScale
 * feeds every scaled size, and each rescale rebuilds all rows.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties;
using System.ComponentModel;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	internal class MenuGroupControl : UserControl
	{
		/// <summary>
		/// Design sizes at a scale of 1. The Scaled* properties multiply them by mScale and round
		/// up.
		/// </summary>
		private const float CategoryHeight = 15.0f;
		private const float ItemHeight = 16.0f;

		private const float SectionTopMargin = 2.0f;

		private const float ItemMargin = 2.0f;
		private const float ItemImagePadding = 5.0f;
		private const float ItemImageSize = 16.0f;
		private const float ItemInnerPadding = 2f;

		#region MenuGroupSubControl

		/// <summary>
		/// Base for header and item rows. It tracks mouse hover for painting, turns Up and Down
		/// arrows into moves between rows across groups, turns Enter into a click, and reports
		/// focus to the owner as the selection.
		/// </summary>
		private class MenuGroupSubControl : Control
		{
			/// <summary>
			/// True while the mouse is over the row. OnMouseEnter and OnMouseLeave set it, and each
			/// of them repaints the row.
			/// </summary>
			private bool mHighlighted;
			private MenuGroupControl mOwner;

			public MenuGroupSubControl(MenuGroupControl owner)
			{
				mOwner = owner;
			}

			public bool Highlighted
			{
				get { return mHighlighted; }
			}

			public MenuGroupControl Owner
			{
				get { return mOwner; }
			}

			protected override void OnMouseEnter(EventArgs e)
			{
				base.OnMouseEnter(e);
				mHighlighted = true;
				Invalidate();
			}

			protected override void OnMouseLeave(EventArgs e)
			{
				base.OnMouseLeave(e);
				mHighlighted = false;
				Invalidate();
			}

			protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
			{
				// Down first tries the next selectable row in this group's panel, without
				// wrapping; labels are not selectable, and the hidden rows of a collapsed group
				// are skipped. At the end of a group it walks forward through the scrolling panel
				// (Parent.Parent) until it reaches the next group Panel, then selects that panel's
				// first selectable row. Returning true swallows the key even when nothing follows,
				// so focus stays where it is.
				if (keyData == Keys.Down)
				{
					if (!Parent.SelectNextControl(this, true, false, true, false))
					{
						Control control = this;
						do
						{
							control = Parent.Parent.GetNextControl(control, true);

							if (control is Panel)
							{
								control.SelectNextControl(null, true, false, true, true);
								break;
							}
						}
						while (control != null);
					}

					return true;
				}
				else if (keyData == Keys.Up)
				{
					if (!Parent.SelectNextControl(this, false, false, true, false))
					{
						Control control = Parent;
						do
						{
							control = Parent.Parent.GetNextControl(control, false);

							if (control is MenuGroupSubControl && control.Visible)
							{
								control.Focus();
								break;
							}
						}
						while (control != null);
					}

					return true;
				}
				else
				{
					return base.ProcessCmdKey(ref msg, keyData);
				}
			}

			protected override void OnKeyUp(KeyEventArgs e)
			{
				base.OnKeyUp(e);

				// Enter acts as a click. A header toggles, and an item raises the owner's Click
				// through itemControl_Click.
				if (e.KeyCode == Keys.Return)
				{
					OnClick(e);
				}
			}

			protected override void OnMouseDown(MouseEventArgs e)
			{
				base.OnMouseDown(e);
				// Clicking moves focus here, and OnGotFocus then makes this row the owner's
				// selection.
				Focus();
			}

			protected override void OnGotFocus(EventArgs e)
			{
				base.OnGotFocus(e);
				// Selection follows focus, so every change of row, by mouse or by arrow key,
				// passes through here.
				mOwner.setSelected(this);
			}

			protected override void OnLostFocus(EventArgs e)
			{
				base.OnLostFocus(e);
			}
		}

		#endregion

		#region ItemControl

		/// <summary>
		/// A row for one GroupItem. GroupItem must be set before the first paint, because OnPaint
		/// reads its PaletteItem image and name.
		/// </summary>
		private class ItemControl : MenuGroupSubControl
		{
			public GroupItem GroupItem;

			public ItemControl(MenuGroupControl owner)
				: base(owner)
			{
				// UserPaint with AllPaintingInWmPaint leaves all drawing to OnPaint, and
				// ResizeRedraw repaints the row on resize. Selectable lets the row take focus for
				// arrow navigation.
				SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint, true);
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				base.OnPaint(e);

				Rectangle rectClient = new Rectangle(Point.Empty, ClientSize);
				// Shrinks the rectangle by one pixel each way, because DrawRectangle covers
				// Width+1 by Height+1 pixels. Without this, the right and bottom border edges
				// would fall outside the control.
				rectClient.Width--;
				rectClient.Height--;

				if (!SystemInformation.HighContrast)
				{
					// The selected row is marked only while it also has focus, so it looks
					// inactive once focus leaves. A hovered selected row gets both tints, 40 alpha
					// and then 80 alpha.
					if (Owner.mSelectedItem == this && Focused)
					{
						using (SolidBrush brush = new SolidBrush(Color.FromArgb(40, SystemColors.Highlight)))
						{
							e.Graphics.FillRectangle(brush, rectClient);
						}
						using (Pen pen = new Pen(Color.FromArgb(128, SystemColors.Highlight)))
						{
							e.Graphics.DrawRectangle(pen, rectClient);
						}
					}

					if (Highlighted)
					{
						using (SolidBrush brush = new SolidBrush(Color.FromArgb(80, SystemColors.Highlight)))
						{
							e.Graphics.FillRectangle(brush, rectClient);
						}
						e.Graphics.DrawRectangle(SystemPens.Highlight, rectClient);
					}
					// Layout at scale 1: the image sits at (2,2) sized 16x16. The text starts at x
					// = 16+5 = 21, spans Width-21, and is inset 2 pixels top and bottom, so in a
					// 20-pixel row it is centred within 16 pixels.
					e.Graphics.DrawImage(GroupItem.PaletteItem.Image,
						new Rectangle(Owner.ScaledItemInnerPaddingWidth, Owner.ScaledItemInnerPaddingHeight,
							Owner.ScaledItemImageWidth, Owner.ScaledItemImageHeight));

					TextRenderer.DrawText(e.Graphics, GroupItem.PaletteItem.DisplayName, Font,
						new Rectangle(
							Owner.ScaledItemImageWidth + Owner.ScaledItemImagePadding, Owner.ScaledItemInnerPaddingHeight,
							Width - Owner.ScaledItemImageWidth - Owner.ScaledItemImagePadding, Height - Owner.ScaledItemInnerPaddingHeight * 2),
						ForeColor, Color.Transparent,
						TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
				}
				else
				{
					Color foreColor;

					// In high contrast, hover wins. A hovered row is filled with Highlight and
					// drawn in HighlightText, and the focus outline is drawn only when the row is
					// not hovered.
					if (Highlighted)
					{
						e.Graphics.FillRectangle(SystemBrushes.Highlight, rectClient);
						e.Graphics.DrawRectangle(SystemPens.HighlightText, rectClient);

						foreColor = SystemColors.HighlightText;
					}
					else
					{
						foreColor = this.ForeColor;

						if (Owner.mSelectedItem == this && Focused)
						{
							e.Graphics.DrawRectangle(SystemPens.WindowText, rectClient);
						}
					}
					e.Graphics.DrawImage(GroupItem.PaletteItem.Image,
						new Rectangle(Owner.ScaledItemInnerPaddingWidth, Owner.ScaledItemInnerPaddingHeight,
							Owner.ScaledItemImageWidth, Owner.ScaledItemImageHeight));

					TextRenderer.DrawText(e.Graphics, GroupItem.PaletteItem.DisplayName, Font,
						new Rectangle(
							Owner.ScaledItemImageWidth + Owner.ScaledItemImagePadding, Owner.ScaledItemInnerPaddingHeight,
							Width - Owner.ScaledItemImageWidth - Owner.ScaledItemImagePadding, Height - Owner.ScaledItemInnerPaddingHeight * 2),
						foreColor, Color.Transparent,
						TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
				}
			}
		}

		#endregion

		#region CategoryControl

		/// <summary>
		/// Group header. Clicking it or pressing Enter toggles whether the rows below it in the
		/// same group panel are shown, and the state is stored per group name in the user
		/// preferences.
		/// </summary>
		private class CategoryControl : MenuGroupSubControl
		{
			private bool mExpanded;

			public CategoryControl(MenuGroupControl owner)
				: base(owner)
			{
				SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint, true);

				// Headers start expanded. CreateGroups collapses them afterwards from the stored
				// preference.
				mExpanded = true;
			}

			protected override void OnClick(EventArgs e)
			{
				base.OnClick(e);

				SetExpanded(!mExpanded);
			}

			/// <summary>
			/// Rows are docked Top and each is brought to the front as it is added, so the controls
			/// below the header in the panel have lower indexes than the header. Example with two
			/// items: Controls is [item2, space, item1, space, header, space]. The header is at
			/// index 4, so indexes 0 to 3 are hidden or shown, and the leading spacer stays
			/// visible. Call this only after the header has been added to its panel, because it
			/// needs a Parent.
			/// </summary>
			public void SetExpanded(bool expanded)
			{
				mExpanded = expanded;

				// Stores the collapsed flag keyed by the header text, which CreateGroups sets to
				// the group name.
				Utilities.UserPreferences.CollapsedActionCategories[Text] = !mExpanded;

				int index = Parent.Controls.IndexOf(this);
				try
				{
					// Layout is suspended so that toggling many rows causes a single relayout.
					// ResumeLayout sits in finally, so layout resumes even if a step throws.
					Parent.SuspendLayout();

					for (int delta = 0; delta < index; delta++)
					{
						Parent.Controls[delta].Visible = mExpanded;
					}
				}
				finally
				{
					Parent.ResumeLayout();
				}

				Invalidate();
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				base.OnPaint(e);

				Rectangle rectClient = new Rectangle(Point.Empty, ClientSize);
				rectClient.Width--;
				rectClient.Height--;

				// The chevron is right-aligned and vertically centred at x = Right - width, y =
				// (Height - height) / 2. For example, a 9-pixel image in a 15-pixel header gives y
				// = 3. The text rectangle stops before the chevron.
				int width = Owner.ScaledCategoryImageWidth;
				int height = Owner.ScaledCategoryImageHeight;

				if (!SystemInformation.HighContrast)
				{
					using (SolidBrush brush = new SolidBrush(Color.FromArgb(128, SystemColors.ControlLight)))
					{
						e.Graphics.FillRectangle(brush, rectClient);
					}
					if (Owner.mSelectedItem == this && Focused)
					{
						using (SolidBrush brush = new SolidBrush(Color.FromArgb(40, SystemColors.Highlight)))
						{
							e.Graphics.FillRectangle(brush, rectClient);
						}
						using (Pen pen = new Pen(Color.FromArgb(128, SystemColors.Highlight)))
						{
							e.Graphics.DrawRectangle(pen, rectClient);
						}
					}
					if (Highlighted)
					{
						e.Graphics.DrawRectangle(SystemPens.Highlight, rectClient);
					}

					// Expanded headers show the collapse chevron, and collapsed headers show the
					// expand chevron.
					if (mExpanded)
					{
						e.Graphics.DrawImage(Owner.mCollapseImage,
							new Rectangle(rectClient.Right - width, (Height - height) / 2, width, height));
					}
					else
					{
						e.Graphics.DrawImage(Owner.mExpandImage,
							new Rectangle(rectClient.Right - width, (Height - height) / 2, width, height));
					}

					TextRenderer.DrawText(e.Graphics, Text, Font,
						new Rectangle(0, 0, rectClient.Width - Owner.ScaledCategoryImageWidth, rectClient.Height),
						ForeColor, Color.Transparent,
						TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
				}
				else
				{
					Color foreColor;

					// In high contrast, the focused selection gets the full Highlight fill.
					// Otherwise the header is filled with Control, and only hover adds an outline.
					if (Owner.mSelectedItem == this && Focused)
					{
						e.Graphics.FillRectangle(SystemBrushes.Highlight, rectClient);
						e.Graphics.DrawRectangle(SystemPens.HighlightText, rectClient);

						foreColor = SystemColors.HighlightText;
					}
					else
					{
						foreColor = this.ForeColor;

						e.Graphics.FillRectangle(SystemBrushes.Control, rectClient);

						if (Highlighted)
						{
							e.Graphics.DrawRectangle(SystemPens.WindowText, rectClient);
						}
					}

					if (mExpanded)
					{
						e.Graphics.DrawImage(Owner.mCollapseImage,
							new Rectangle(rectClient.Right - width, (Height - height) / 2, width, height));
					}
					else
					{
						e.Graphics.DrawImage(Owner.mExpandImage,
							new Rectangle(rectClient.Right - width, (Height - height) / 2, width, height));
					}

					TextRenderer.DrawText(e.Graphics, Text, Font,
						new Rectangle(0, 0, rectClient.Width - Owner.ScaledCategoryImageWidth, rectClient.Height), foreColor, Color.Transparent,
						TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
				}
			}
		}

		#endregion

		#region Private Variables

		/// <summary>
		/// Chevron bitmaps recolored to ControlText by refreshExpandCollapseImages and disposed in
		/// Dispose. The expand bitmap's size drives ScaledCategoryImageWidth and
		/// ScaledCategoryImageHeight.
		/// </summary>
		private Bitmap mExpandImage;
		private Bitmap mCollapseImage;
		private Collection<MenuGroup> mMenuGroups;
		/// <summary>
		/// The row that currently holds the selection, or null. The rows' OnPaint methods and
		/// SelectedItem read it.
		/// </summary>
		private MenuGroupSubControl mSelectedItem;
		/// <summary>
		/// Where the left button went down on an item, in that item's coordinates. Point.Empty
		/// means no drag is pending.
		/// </summary>
		private Point mDetectDragPosition;
		private Font mBoldFont;
		/// <summary>
		/// Product of every factor passed to ScaleControl, starting at 1 by 1.
		/// </summary>
		private SizeF mScale;
		private System.ComponentModel.IContainer components;
		private ToolTip toolTip;
		private Panel pnlMenuItems;
		private FilterTextBox txtFilter;

		#endregion

		/// <summary>
		/// Raised once per press, when a pressed item moves more than 5 pixels on either axis; see
		/// itemControl_MouseMove.
		/// </summary>
		public event ItemDragEventHandler ItemDrag;

		/// <summary>
		/// A new <see cref="MenuGroupControl"/> instance.
		/// </summary>
		public MenuGroupControl()
		{
			// Must be 1 by 1 before any scaling, because ScaleControl multiplies onto it.
			mScale = new SizeF(1f, 1f);

			InitializeComponent();

			mMenuGroups = new Collection<MenuGroup>();

			// The chevrons and the bold font are created before any group is built, because
			// headers use them when they are built and painted.
			refreshExpandCollapseImages();

			mBoldFont = new Font(Font, FontStyle.Bold);

			this.SetStyle(ControlStyles.Selectable, true);

			this.txtFilter.ApplyFilter += TextBox1_ApplyFilter;
		}

		/// <summary>
		/// Each ApplyFilter notification from the filter box reapplies the filter using the box's
		/// current text.
		/// </summary>
		void TextBox1_ApplyFilter(object sender, EventArgs e)
		{
			ApplyFilter(this.txtFilter.Text);
		}

		void Button_Click(object sender, EventArgs e)
		{
			mMenuGroups.Clear();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (mExpandImage != null)
				{
					mExpandImage.Dispose();
				}

				if (mCollapseImage != null)
				{
					mCollapseImage.Dispose();
				}

				if (mBoldFont != null)
				{
					mBoldFont.Dispose();
				}

				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Gets a collection of menu groups that contain menu items to draw for this control.
		/// </summary>
		public Collection<MenuGroup> MenuGroups
		{
			get { return mMenuGroups; }
		}

		/// <summary>
		/// Gets the currectly selected menu item, or <see langword="null"/> if no item is selected.
		/// </summary>
		public GroupItem SelectedItem
		{
			get
			{
				// Only item rows map to a GroupItem. A selected header yields null, the same as no
				// selection.
				ItemControl item = mSelectedItem as ItemControl;

				if (item != null)
				{
					return item.GroupItem;
				}

				return null;
			}
		}

		/// <summary>
		/// Gets the HeightInPixels of a category control.
		/// </summary>
		private int ScaledCategoryHeight
		{
			// Design size times scale, rounded up so the result is never below the exact product.
			// At 125%, a 15-pixel header becomes ceil(18.75) = 19 pixels and a 16-pixel item
			// becomes 20.
			get { return (int)Math.Ceiling(CategoryHeight * mScale.Height); }
		}

		/// <summary>
		/// Gets the HeightInPixels of an item control.
		/// </summary>
		private int ScaledItemHeight
		{
			get { return (int)Math.Ceiling(ItemHeight * mScale.Height); }
		}

		/// <summary>
		/// Gets the scaled margin between item controls.
		/// </summary>
		private int ScaledItemMargin
		{
			get { return (int)Math.Ceiling(ItemMargin * mScale.Height); }
		}

		/// <summary>
		/// Gets the scaled padding between an item's image and the display name text.
		/// </summary>
		private int ScaledItemImagePadding
		{
			get { return (int)Math.Ceiling(ItemImagePadding * mScale.Width); }
		}

		/// <summary>
		/// Gets the width of the item's image in pixels, scaled to the current DPI.
		/// </summary>
		private int ScaledItemImageWidth
		{
			get { return (int)Math.Ceiling(ItemImageSize * mScale.Width); }
		}

		/// <summary>
		/// Gets the height of the item's image in pixels, scaled to the current DPI.
		/// </summary>
		private int ScaledItemImageHeight
		{
			get { return (int)Math.Ceiling(ItemImageSize * mScale.Height); }
		}

		/// <summary>
		/// Gets the scaled width of the inner padding of an item, useful in positioning its image and text.
		/// </summary>
		private int ScaledItemInnerPaddingWidth
		{
			get { return (int)Math.Ceiling((ItemInnerPadding) * mScale.Width); }
		}

		/// <summary>
		/// Gets the scaled height of the inner padding of an item, useful in positioning its image and text.
		/// </summary>
		private int ScaledItemInnerPaddingHeight
		{
			get { return (int)Math.Ceiling(ItemInnerPadding * mScale.Height); }
		}

		/// <summary>
		/// Gets the scaled width of the category's expand and collapse images.
		/// </summary>
		private int ScaledCategoryImageWidth
		{
			// Uses the recolored bitmap's own size, so mExpandImage must exist before a header is
			// painted. The collapse chevron is drawn at these same dimensions.
			get { return (int)Math.Ceiling(mExpandImage.Width * mScale.Width); }
		}

		/// <summary>
		/// Gets the scaled height of the category's expand and collapse images.
		/// </summary>
		private int ScaledCategoryImageHeight
		{
			get { return (int)Math.Ceiling(mExpandImage.Height * mScale.Height); }
		}

		/// <summary>
		/// Raises the <see cref="Control.FontChanged"/> event.
		/// </summary>
		/// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);

			// The old bold font is kept until every header has switched to the new one, and only
			// then disposed, so no header refers to a disposed font. Item rows are not touched.
			Font oldBoldFont = mBoldFont;

			// Create a new bold font that scales nicely.
			mBoldFont = new Font(Font, FontStyle.Bold);

			foreach (Control pnl in pnlMenuItems.Controls)
			{
				foreach (Control ctl in pnl.Controls)
				{
					if (ctl is CategoryControl)
					{
						ctl.Font = mBoldFont;
					}
				}
			}

			// Dispose our previous bold font.
			if (oldBoldFont != null)
			{
				oldBoldFont.Dispose();
			}
		}

		/// <summary>
		/// Clears the selected menu item.
		/// </summary>
		public void ClearSelected()
		{
			setSelected(null);
		}

		/// <summary>
		/// Matches each item's display name against the filter as a lower-cased substring, so the
		/// test ignores case. An empty filter matches every name. A group stays shown if at least
		/// one of its items matches, so a group with no items is hidden. It then rebuilds with
		/// filter true, which keeps the typed text in the box.
		/// </summary>
		internal void ApplyFilter(string filter)
		{
			foreach (var menugroup in this.MenuGroups)
			{
				bool filterMenuGroup = true;
				foreach (var item in menugroup.Items)
				{
					if (item.PaletteItem.DisplayName.ToLower().Contains(filter.ToLower()))
					{
						item.IsFiltered = false;
						filterMenuGroup = false;
					}
					else
					{
						item.IsFiltered = true;
					}
				}

				menugroup.IsFiltered = filterMenuGroup;
			}

			this.CreateGroups(true);
		}

		/// <summary>
		/// Creates the category and item controls for the menu groups.
		/// </summary>
		public void CreateGroups()
		{
			CreateGroups(false);
		}

		/// <summary>
		/// Rebuilds every group panel from MenuGroups. Passing false also empties the filter box.
		/// </summary>
		public void CreateGroups(bool filter)
		{
			try
			{
				if (!filter)
				{
					this.txtFilter.Text = string.Empty;
				}

				SuspendLayout();
				pnlMenuItems.SuspendLayout();

				// The scrolling panel is hidden and layout is suspended during the rebuild, and
				// the finally block restores both. The selection is cleared before the rows are
				// disposed, so mSelectedItem never points at a disposed row.
				pnlMenuItems.Visible = false;

				// Clear our selected item.
				setSelected(null);

				// Clean up all our current controls.
				for (int controlIndex = pnlMenuItems.Controls.Count - 1; controlIndex >= 0; controlIndex--)
				{
					// Children are removed from the last index down, so RemoveAt never shifts a
					// control that has not been visited yet. Item handlers are detached before
					// each row is disposed.
					Panel pnl = (Panel)pnlMenuItems.Controls[controlIndex];
					for (int itemIndex = pnl.Controls.Count - 1; itemIndex >= 0; itemIndex--)
					{
						Control ctl = pnl.Controls[itemIndex];

						// Unhook from our events.
						if (ctl is ItemControl)
						{
							unhookItemEvents((ItemControl)ctl);
						}

						pnl.Controls.RemoveAt(itemIndex);
						ctl.Dispose();
					}
					pnlMenuItems.Controls.RemoveAt(controlIndex);
					pnl.Dispose();
				}

				if (this.mMenuGroups == null)
				{
					// The finally block still resumes layout and shows the panel on this early
					// return.
					return;
				}

				foreach (MenuGroup mg in mMenuGroups)
				{
					if (!mg.IsFiltered)
					{
						// Each visible group gets its own auto-sizing panel docked Top. Every
						// child is docked Top and brought to the front after it is added, so each
						// new control lays out below the previous one: a spacer, the header, then
						// a spacer and a row for each unfiltered item. Panels are brought to the
						// front as well, which keeps the groups in MenuGroups order from top to
						// bottom.
						Panel panel = new Panel();
						panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
						panel.AutoSize = true;
						panel.Dock = DockStyle.Top;

						Label space = new Label();
						space.Height = this.ScaledItemMargin;
						space.Dock = DockStyle.Top;
						panel.Controls.Add(space);
						panel.Controls.Add(space);
						space.BringToFront();

						CategoryControl category = new CategoryControl(this);
						category.Height = this.ScaledCategoryHeight;
						category.Dock = DockStyle.Top;
						category.Font = mBoldFont;
						toolTip.SetToolTip(category, mg.Name);
						category.Text = mg.Name;
						category.TabStop = false; // Do not allow this control to be tabbed to.
						panel.Controls.Add(category);
						category.BringToFront();

						foreach (GroupItem mid in mg.Items)
						{
							if (!mid.IsFiltered)
							{
								space = new Label();
								space.Height = this.ScaledItemMargin;
								space.Dock = DockStyle.Top;
								panel.Controls.Add(space);
								space.BringToFront();

								ItemControl item = new ItemControl(this);
								item.GroupItem = mid;
								item.ForeColor = SystemColors.ControlText;
								if (!string.IsNullOrEmpty(mid.PaletteItem.Description))
								{
									toolTip.SetToolTip(item, mid.PaletteItem.Description);
								}
								else
								{
									toolTip.SetToolTip(item, mid.PaletteItem.DisplayName);
								}
								// Row height is the item height plus inner padding above and
								// below: 16 + 2*2 = 20 at scale 1, and 24 + 2*3 = 30 at 150%.
								item.Height = this.ScaledItemHeight + (this.ScaledItemInnerPaddingHeight * 2);
								item.Dock = DockStyle.Top;
								item.TabStop = false; // Do not allow this control to be tabbed to.
								hookItemEvents(item);

								panel.Controls.Add(item);
								item.BringToFront();
							}
						}

						// Collapse is applied only after all rows are in the panel, because
						// SetExpanded hides just the controls already below the header.
						if (Utilities.UserPreferences.IsActionCategoryCollapsed(mg.Name))
						{
							category.SetExpanded(false);
						}

						pnlMenuItems.Controls.Add(panel);
						panel.BringToFront();
					}
				}
			}
			finally
			{
				pnlMenuItems.ResumeLayout();
				ResumeLayout();

				pnlMenuItems.Visible = true;
			}
		}

		protected override void OnSystemColorsChanged(EventArgs e)
		{
			base.OnSystemColorsChanged(e);

			refreshExpandCollapseImages();
		}

		/// <summary>
		/// Recolors the black chevron resources to the current ControlText color. The resource
		/// images are disposed here, and the returned bitmaps belong to this control.
		/// </summary>
		private void refreshExpandCollapseImages()
		{
			using (Image expand = Resources.DoubleChevronDown)
			{
				mExpandImage = replaceColor(expand, Color.Black, SystemColors.ControlText);
			}

			using (Image collapse = Resources.DoubleChevronUp)
			{
				mCollapseImage = replaceColor(collapse, Color.Black, SystemColors.ControlText);
			}
		}

		/// <summary>
		/// Draws original into a new bitmap of the same size through an ImageAttributes remap
		/// table. Pixels exactly equal to oldColor come out as newColor, and all other pixels are
		/// copied unchanged. The caller owns the returned bitmap.
		/// </summary>
		private static Bitmap replaceColor(Image original, Color oldColor, Color newColor)
		{
			var bmp = new Bitmap(original.Width, original.Height);

			using (var g = Graphics.FromImage(bmp))
			{
				var attributes = new ImageAttributes();

				var cm = new ColorMap();
				cm.OldColor = oldColor;
				cm.NewColor = newColor;

				// We only have a single replacement so can pass cm directly.
				attributes.SetRemapTable(new[] { cm });

				g.DrawImage(original, 
					new Rectangle(0, 0, original.Width, original.Height), // Dest rect.
					0, 0, original.Width, original.Height, // Source rect.
					GraphicsUnit.Pixel, attributes);
			}

			return bmp;
		}

		/// <summary>
		/// Factors compound: a factor of 1.5 followed by 2 leaves mScale at 3 by 3. Each call
		/// rebuilds the groups, which also empties the filter box.
		/// </summary>
		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			base.ScaleControl(factor, specified);

			// Save our scaling factors, we'll need this to draw properly sized images.
			mScale = new SizeF(mScale.Width * factor.Width, mScale.Height * factor.Height);

			// Trigger our groups to be recreated so that everything is properly sized.
			CreateGroups();
		}

		/// <summary>
		/// Accepts null to clear the selection. Both the old row and the new row are repainted, so
		/// the old one drops its selection look and the new one gains it.
		/// </summary>
		private void setSelected(MenuGroupSubControl selected)
		{
			MenuGroupSubControl previousSelected = mSelectedItem;
			mSelectedItem = selected;

			if (previousSelected != null)
			{
				previousSelected.Invalidate();
			}

			if (mSelectedItem != null)
			{
				mSelectedItem.Invalidate();
			}
		}

		/// <summary>
		/// Only item rows are hooked, since headers handle their own clicks. unhookItemEvents
		/// removes these same handlers; a fresh delegate compares equal to the attached one because
		/// it has the same target and method.
		/// </summary>
		private void hookItemEvents(Control control)
		{
			control.MouseMove += new MouseEventHandler(itemControl_MouseMove);
			control.MouseDown += new MouseEventHandler(itemControl_MouseDown);
			control.MouseUp += new MouseEventHandler(itemControl_MouseUp);
			control.Click += new EventHandler(itemControl_Click);
		}

		private void unhookItemEvents(Control control)
		{
			control.MouseMove -= new MouseEventHandler(itemControl_MouseMove);
			control.MouseDown -= new MouseEventHandler(itemControl_MouseDown);
			control.MouseUp -= new MouseEventHandler(itemControl_MouseUp);
			control.Click -= new EventHandler(itemControl_Click);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);

			// If we don't forward focus to our selected control, then we can't tell
			// if the panel inside has focus, and thus can't allow arrow-key navigation
			// to properly start when the panel is focused.
			if (mSelectedItem != null)
			{
				mSelectedItem.Focus();
			}
			else
			{
				SelectNextControl(this, true, false, true, false);
			}
		}

		protected override void OnLeave(EventArgs e)
		{
			base.OnLeave(e);

			// Repaint our selected control if we lost focus so that
			// it looks like we are no longer active.
			if (mSelectedItem != null)
			{
				mSelectedItem.Invalidate();
			}
		}

		/// <summary>
		/// Coordinates are in the sending item's client space, the same space MouseDown stored.
		/// Example: a press at (10,8) followed by a move to (16,8) gives dx = 6 &gt; 5. The pending
		/// drag is cleared, so ItemDrag fires once, for the item that MouseDown selected. A press
		/// exactly at (0,0) equals Point.Empty and arms no drag.
		/// </summary>
		private void itemControl_MouseMove(object sender, MouseEventArgs e)
		{
			// Check if we are trying to perform a drag.
			if (mDetectDragPosition != Point.Empty)
			{
				if (Math.Abs(e.Location.X - mDetectDragPosition.X) > 5 ||
					Math.Abs(e.Location.Y - mDetectDragPosition.Y) > 5)
				{
					mDetectDragPosition = Point.Empty;

					if (ItemDrag != null)
					{
						ItemDrag(this, new ItemDragEventArgs(e.Button, new ActionDragInfo(SelectedItem.PaletteItem)));
					}
				}
			}
		}

		private void itemControl_MouseUp(object sender, MouseEventArgs e)
		{
			// Cancel drag on mouse button release.
			// If we did actually drag, then this won't get hit, proper for the framework!
			if (e.Button == MouseButtons.Left)
			{
				mDetectDragPosition = Point.Empty;
			}
		}

		private void itemControl_MouseDown(object sender, MouseEventArgs e)
		{
			// Setup dragging.
			if (e.Button == MouseButtons.Left)
			{
				// Left mouse down; set for possible drag event.
				mDetectDragPosition = e.Location;
			}

			// Set selected control.
			setSelected((ItemControl)sender);
		}

		/// <summary>
		/// Raises this control's own Click, so subscribers to MenuGroupControl.Click see item
		/// clicks and can read SelectedItem to learn which item. Enter reaches here too, through
		/// OnKeyUp.
		/// </summary>
		private void itemControl_Click(object sender, EventArgs e)
		{
			// Set as selected and forward the event.
			setSelected((ItemControl)sender);
			OnClick(e);
		}

		/// <summary>
		/// pnlMenuItems sits below the filter box at y = 25, anchored on all four sides, and
		/// scrolls automatically. Dpi AutoScaleMode with 96 DPI dimensions makes WinForms call
		/// ScaleControl with the screen's factor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.pnlMenuItems = new System.Windows.Forms.Panel();
			this.txtFilter = new Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.FilterTextBox();
			this.SuspendLayout();
			// 
			// pnlMenuItems
			// 
			this.pnlMenuItems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.pnlMenuItems.AutoScroll = true;
			this.pnlMenuItems.BackColor = System.Drawing.SystemColors.Window;
			this.pnlMenuItems.ForeColor = System.Drawing.SystemColors.WindowText;
			this.pnlMenuItems.Location = new System.Drawing.Point(0, 25);
			this.pnlMenuItems.Margin = new System.Windows.Forms.Padding(2);
			this.pnlMenuItems.Name = "pnlMenuItems";
			this.pnlMenuItems.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
			this.pnlMenuItems.Size = new System.Drawing.Size(301, 211);
			this.pnlMenuItems.TabIndex = 1;
			// 
			// txtFilter
			// 
			this.txtFilter.ContextMenuDefault = null;
			this.txtFilter.Dock = System.Windows.Forms.DockStyle.Top;
			this.txtFilter.GetFocusOnContextMenu = false;
			this.txtFilter.GhostText = "Filter Actions";
			this.txtFilter.Location = new System.Drawing.Point(0, 0);
			this.txtFilter.Name = "txtFilter";
			this.txtFilter.ShowCutCopyPasteContextMenu = false;
			this.txtFilter.ShowCutCopyPasteContextMenuStrip = true;
			this.txtFilter.Size = new System.Drawing.Size(301, 20);
			this.txtFilter.TabIndex = 2;
			this.txtFilter.UnderlineYOffset = 0;
			// 
			// MenuGroupControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.txtFilter);
			this.Controls.Add(this.pnlMenuItems);
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = "MenuGroupControl";
			this.Size = new System.Drawing.Size(301, 236);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
