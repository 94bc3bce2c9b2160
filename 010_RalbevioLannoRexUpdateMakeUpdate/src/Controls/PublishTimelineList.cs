/*
 * Shows a tree of BackgroundTask objects in an owner-drawn list box, one row per task, each with a
 * state icon and its name. Populate lays out top-level tasks and subscribes to their events.
 * Sub-tasks that start later are inserted beneath their parent at one level deeper. The array
 * mItemsInProgress runs parallel to Items by index, and mInProgressItemCount counts its true
 * entries. When that count goes from 0 to 1 the shared "working" animation starts, and when it
 * returns to 0 the animation stops. Each animation tick repaints the running rows. When every row
 * reports Complete, a final "done" row is appended once. Background erasing and item painting are
 * customized to limit flicker.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Ralbevio.LannoRex.Update.MakeUpdate.Tasks;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls {
	/// <summary>
	/// Acts as the host of its own Animation, exposing handle, disposal and visibility state
	/// through IAnimationContainer.
	/// </summary>
	internal class PublishTimelineList : ListBox, IAnimationContainer {

		#region Fields

		const int HorizontalMargin = 2;
		const int VerticalMargin = 1;
		const int ImageSpacing = 2;

		/// <summary>
		/// Pixels of indent per nesting level; a level-2 row starts 20 px to the right.
		/// </summary>
		private const int LevelIndent = 10;
                
		Image mCompletedImage, mFailedImage, mCanceledImage;
		Animation<Image> mInProgressAnimation;

		/// <summary>
		/// (-1,-1) means no erase has happened yet, which makes the first erase fill the whole
		/// client area.
		/// </summary>
		Size mSizeWhenLastErased;
        
		/// <summary>
		/// Bold copy of Font for in-progress rows and the done row; rebuilt on font change and
		/// disposed with the control.
		/// </summary>
		Font mBoldFont;

		/// <summary>
		/// Indexed like Items; any insertion into Items must shift this array the same way, or the
		/// flags land on the wrong rows.
		/// </summary>
		bool[] mItemsInProgress;
		/// <summary>
		/// Number of true entries in mItemsInProgress; only its 0↔1 transitions switch the
		/// animation data.
		/// </summary>
		int mInProgressItemCount;

		/// <summary>
		/// Guards against appending the done row more than once; Populate resets it.
		/// </summary>
		bool mAllItemsComplete;

		#endregion

		#region Initialization

		public PublishTimelineList() {

			SetStyle(ControlStyles.ResizeRedraw, true);

			DrawMode = DrawMode.OwnerDrawVariable;
			mSizeWhenLastErased = new Size(-1, -1);

			mCompletedImage = Properties.Resources.Completed;
			mFailedImage = Properties.Resources.ErrorImage;
			mCanceledImage = Properties.Resources.CanceledImage;

			mInProgressAnimation = new Animation<Image>(this);
			mInProgressAnimation.Animate += mInProgressAnimation_Animate;

			mItemsInProgress = new bool[0];

			mBoldFont = new Font(Font, FontStyle.Bold);
		}

		/// <summary>
		/// Unhooks every listed task so the tasks' events no longer reference this control's
		/// handlers before the items are dropped.
		/// </summary>
		protected override void Dispose(bool disposing) {

			foreach(TaskInfo item in this.Items) {
				item.Task.StateChanged -= item_StateChanged;
				item.Task.SubTaskStarting -= item_SubTaskStarting;
			}

			Items.Clear();

			if(mBoldFont != null) {
				mBoldFont.Dispose();
				mBoldFont = null;
			}

			if(mInProgressAnimation != null) {
				mInProgressAnimation.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Gets the background task at the specified index.
		/// </summary>
		/// <param name="index">
		/// The index of the task to retrieve.
		/// </param>
		/// <returns>
		/// A <see cref="BackgroundTask"/> representing the task.
		/// </returns>
		public BackgroundTask GetTaskAt(int index) {

			return ((TaskInfo)Items[index]).Task;
		}

		/// <summary>
		/// Replaces all rows with the given tasks at level 0; null is treated as an empty list.
		/// </summary>
		public void Populate(IList<BackgroundTask> tasks) {

			if(tasks == null) {
				tasks = new BackgroundTask[0];
			}

			try {
                // BeginUpdate is paired with EndUpdate in the finally block so the list repaints
                // even if a task throws.
                BeginUpdate();

                mAllItemsComplete = false;

                // unhook events on currently-populated tasks.
                foreach (TaskInfo ti in this.Items) {
                    ti.Task.StateChanged -= item_StateChanged;
                    ti.Task.SubTaskStarting -= item_SubTaskStarting;
                }
                Items.Clear();

                // don't actually dispose in-progress animation, since we will start
                // or stop the animation once tasks are repopulated.
                int priorInProgressCount = mInProgressItemCount;

                // The flags array is rebuilt to match the new row count exactly.
                mItemsInProgress = new bool[tasks.Count];
                mInProgressItemCount = 0;

                for (int i = 0; i < tasks.Count; i++) {
                    Items.Add(new TaskInfo(tasks[i], 0));

                    if (tasks[i].State == BackgroundTaskState.InProgress) {
                        mItemsInProgress[i] = true;
                        mInProgressItemCount++;
                    }

                    tasks[i].StateChanged += item_StateChanged;
                    tasks[i].SubTaskStarting += item_SubTaskStarting;
                }

                // The animation is switched only on a change between none running and some
                // running; if tasks ran both before and after, it keeps running untouched.
                if (priorInProgressCount == 0 && mInProgressItemCount > 0) {
                    mInProgressAnimation.Data = AnimationDatas.Working;
                }
                else if (priorInProgressCount > 0 && mInProgressItemCount == 0) {
                    mInProgressAnimation.Data = null;
                }
            }
            finally {
                EndUpdate();
            }
		}

		/// <summary>
		/// Events may arrive on a worker thread; Invoke re-enters this handler synchronously on the
		/// UI thread before Items is touched.
		/// </summary>
		private void item_SubTaskStarting(object sender, SubTaskEventArgs e) {

			if(InvokeRequired) {
				Invoke(new EventHandler<SubTaskEventArgs>(item_SubTaskStarting), sender, e);
				return;
			}

			int index = getTaskIndex(e.ParentTask);
			if(index >= 0) {
				// add the new task beneath the parent task, but above any sub-sub-tasks
				// the parent task may already have.
				TaskInfo parentItem = (TaskInfo)Items[index];
				// Starts at the end and moves to the first later row whose level is not deeper
				// than the parent. Example: parent at index 1 level 0, children at 2 and 3 level
				// 1, next top-level row at 4 gives insertIndex 4, after the parent's existing
				// descendants.
				int insertIndex = Items.Count;
				for(int i = index + 1; i < Items.Count; i++) {
					if(((TaskInfo)Items[i]).Level <= parentItem.Level) {
						insertIndex = i;
						break;
					}
				}

				// Grows by one and shifts flags right from insertIndex. Example: length 3→4 with
				// insertIndex 1 copies [2]→[3] and [1]→[2], freeing slot 1.
				Array.Resize(ref mItemsInProgress, mItemsInProgress.Length + 1);
				for(int i = mItemsInProgress.Length - 1; i > insertIndex; i--) {
					mItemsInProgress[i] = mItemsInProgress[i - 1];
				}

				// A sub-task that starts already in progress is counted in mInProgressItemCount
				// like any other running task.
				mItemsInProgress[insertIndex] = (e.SubTask.State == BackgroundTaskState.InProgress);
				if(mItemsInProgress[insertIndex]) {
					mInProgressItemCount++;
					if(mInProgressItemCount == 1) {
						mInProgressAnimation.Data = AnimationDatas.Working;
					}
				}

				// Hooking the sub-task lets its own sub-tasks nest below it in turn.
				e.SubTask.StateChanged += item_StateChanged;
				e.SubTask.SubTaskStarting += item_SubTaskStarting;

				// Inserted only after the flags array has been shifted, so index-based lookups
				// stay aligned.
				Items.Insert(insertIndex, new TaskInfo(e.SubTask, parentItem.Level + 1));
			}
		}

		/// <summary>
		/// The sender is cast to BackgroundTask; senders not found in the list are ignored.
		/// </summary>
		private void item_StateChanged(object sender, EventArgs e) {

			if(InvokeRequired) {
				Invoke(new EventHandler(item_StateChanged), sender, e);
				return;
			}

			int index = getTaskIndex((BackgroundTask)sender);
			if(index >= 0) {

				bool inProgress = (((TaskInfo)Items[index]).Task.State == BackgroundTaskState.InProgress);
				// Adjusts the count only when the stored flag disagrees with the current state, so
				// repeated events for the same state never count twice.
				if(mItemsInProgress[index] != inProgress) {

					if(mItemsInProgress[index]) {

						mItemsInProgress[index] = false;
						mInProgressItemCount--;

						if(mInProgressItemCount == 0) {
							mInProgressAnimation.Data = null;
						}
					}
					else {

						mItemsInProgress[index] = true;
						mInProgressItemCount++;

						if(mInProgressItemCount == 1) {
							mInProgressAnimation.Data = AnimationDatas.Working;
						}
					}
				}

				// The row is repainted on any state change, since its icon, font and color depend
				// on state.
				Invalidate(GetItemRectangle(index));

				if(!mAllItemsComplete) {
					// check if we're done with all items, so we can add one last
					// "done" task.
					bool done = true;
					// Every row, sub-tasks included, must be Complete; a failed or canceled task
					// prevents the done row.
					foreach(TaskInfo item in Items) {
						if(item.Task.State != BackgroundTaskState.Complete) {
							done = false;
							break;
						}
					}

					// add an extra step at the end to show that all steps are complete
					if(done) {
						mAllItemsComplete = true;
						// The done row is a level-0 CompletedTask, which drawItem renders bold and
						// dark blue without an icon.
						Items.Add(new TaskInfo(new CompletedTask(), 0));
					}
				}
			}
		}

		/// <summary>
		/// Linear search by reference; returns -1 when the task is not listed.
		/// </summary>
		private int getTaskIndex(BackgroundTask task) {

			for(int index = 0; index < Items.Count; index++) {
				if(((TaskInfo)Items[index]).Task == task) {
					return index;
				}
			}
			return -1;
		}

		/// <summary>
		/// Each animation step only invalidates the running rows; drawItem then picks up
		/// CurrentFrame.
		/// </summary>
		private void mInProgressAnimation_Animate(object sender, AnimationEventArgs<Image> e) {

			if(mInProgressItemCount == 0) {
				return;
			}

			for(int i = 0; i < mItemsInProgress.Length; i++) {
				if(mItemsInProgress[i]) {
					Invalidate(GetItemRectangle(i));
				}
			}
		}
		#endregion

		protected override void OnFontChanged(EventArgs e) {
			
			base.OnFontChanged(e);

			// The old bold font is disposed before a new one is derived from the current Font.
			if(mBoldFont != null) {
				mBoldFont.Dispose();
				mBoldFont = null;
			}

			if(Font != null) {
				mBoldFont = new Font(Font, FontStyle.Bold);
			}
		}

		#region Background Drawing
		/// <summary>
		/// Overridden to reduce flicker when the control is resized or scrolled.
		/// </summary>
		/// <param name="m">
		/// The message to handle.</param>
		protected override void WndProc(ref Message m) {

			if(m.Msg == 0x14 /* WM_ERASEBKGND */) {

				eraseBackground(m.WParam);
				// A nonzero result tells Windows the background has been erased, so the default
				// erase does not paint over the rows.
				m.Result = (IntPtr)1;
			}
			else {

				base.WndProc(ref m);
			}
		}

		/// <summary>
		/// Ensures areas of the list appear to be empty when appropriate.
		/// </summary>
		/// <param name="hdc">
		/// An <see cref="IntPtr"/> representing a device context.</param>
		private void eraseBackground(IntPtr hdc) {

			Rectangle rect = ClientRectangle;
			// With no items, or on the first erase, the whole client area is filled.
			if(Items.Count > 0 && mSizeWhenLastErased != new Size(-1, -1)) {

				int itemAreaHeight;
				if(IntegralHeight) {
					// With IntegralHeight every row has ItemHeight; otherwise the heights of the
					// rows from TopIndex onward are summed.
					itemAreaHeight = ItemHeight * (Items.Count - TopIndex);
				}
				else {
					itemAreaHeight = 0;
					for(int i = Items.Count, n = TopIndex; n < i; n++) {
						itemAreaHeight += GetItemRectangle(n).Height;
					}
				}

				// Leaves only the strip below the last row. Example: client height 200 and rows
				// totaling 150 give Y 150 and height 50; a non-positive height skips the fill.
				rect.Height -= itemAreaHeight;
				rect.Y += itemAreaHeight;
			}

			Graphics g = null;
			SolidBrush br = null;
			try {
				if(rect.Width > 0 && rect.Height > 0) {
					g = Graphics.FromHdc(hdc);
					br = new SolidBrush(BackColor);

					g.FillRectangle(br, rect);
				}

				Size clientSize = ClientSize;
				// When the control has widened since the last erase, the newly exposed strip is
				// filled. Example: old width 100, new 130 fills x 100–130 over the full height.
				if(mSizeWhenLastErased.Width >= 0 && mSizeWhenLastErased.Width < clientSize.Width) {

					// width was expanded while resizing: erase the strip along the right edge
					// of the control.

					int width = clientSize.Width - mSizeWhenLastErased.Width;
					if(g == null) {
						g = Graphics.FromHdc(hdc);
						br = new SolidBrush(BackColor);
					}
					g.FillRectangle(br, new Rectangle(clientSize.Width - width, 0, width, clientSize.Height));
				}
				// Recorded after every erase so the next one can detect widening.
				mSizeWhenLastErased = clientSize;
			}
			finally {

				if(g != null) g.Dispose();
				if(br != null) br.Dispose();
			}
		}
		#endregion
        
		#region Item Sizing
        /// <summary>
        /// Width is indent plus text plus 16 for the icon and 6 of padding; height is the taller of
        /// text and icon plus 2. Example: level 1, text 80×13 gives width 112, height 18.
        /// In-progress rows are measured in bold to match drawing.
        /// </summary>
        protected sealed override void OnMeasureItem(MeasureItemEventArgs e) {
            if (e.Index >= 0 && e.Index < Items.Count) {
                // Retrieve the object from the list.            
                TaskInfo item = (TaskInfo)Items[e.Index];
                Font f;

                if (item.Task.State == BackgroundTaskState.InProgress) {
                    f = mBoldFont;
                }
                else {
                    f = Font;
                }

                Size textExtent = TextRenderer.MeasureText(e.Graphics, item.Task.Name, f, Size.Empty, TextFormatFlags.NoClipping | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);

                e.ItemWidth = (item.Level * LevelIndent) + textExtent.Width + 16 + 4 + 2;
                e.ItemHeight = Math.Max(textExtent.Height, 16) + 2;
            }
        }

        #endregion

        #region Item Drawing
        /// <summary>
        /// Each row is painted at the origin of an offscreen premultiplied-ARGB bitmap, then copied
        /// unscaled to its bounds. DrawItemState.Default is passed, so rows render the same whether
        /// or not they are selected.
        /// </summary>
        protected sealed override void OnDrawItem(DrawItemEventArgs e) {
            if (e.Index >= 0 && e.Index < Items.Count) {
                if (e.Bounds.Width > 0) {

                    if (e.Bounds.Height > 0) {
                        // WORKAROUND: Attempting to place an image into an ARGB32 bitmap
                        // that is offset to the right of the control's client region
                        // sometimes yields a "A generic error occurred in GDI+" exception,
                        // at seemingly random times.  So offset later.

                        int width = e.Bounds.Width;

                        Rectangle bounds = e.Bounds;

                        using (Bitmap bmp = new Bitmap(width, bounds.Height, PixelFormat.Format32bppPArgb)) {
                            using (Graphics g = Graphics.FromImage(bmp)) {
                                drawItem(g,
                                    e.Index,
                                    new Rectangle(Point.Empty, e.Bounds.Size),
                                    DrawItemState.Default,
                                    BackColor,
                                    ForeColor,
                                    e.Font);
                            }

                            e.Graphics.DrawImageUnscaled(bmp, e.Bounds.Location);
                        }
                    }
                }
            }
        }

        private void drawItem(Graphics g, int index, Rectangle bounds, DrawItemState state, Color backColor, Color foreColor, Font font) {

            if (index < 0 || index >= Items.Count) {
                return;
            }

            if (bounds.Width <= 1 || bounds.Height <= 1) {
                // not enough space to meaningfully render the item
                return;
            }

            TaskInfo item = (TaskInfo)Items[index];
            //Inset the rectangle for the image
            const int ImageWidth = 20;
            // paddedBounds is shifted right by the level indent; textBounds starts 20 px further
            // right and 1 px lower, leaving room for the icon.
            Rectangle paddedBounds = new Rectangle(bounds.X + (LevelIndent * item.Level), bounds.Y, bounds.Width - (LevelIndent * item.Level), bounds.Height);
            Rectangle textBounds = new Rectangle(paddedBounds.X + ImageWidth, paddedBounds.Y + 1, paddedBounds.Width - ImageWidth, paddedBounds.Height);

            using (SolidBrush b = new SolidBrush(backColor)) {
                g.FillRectangle(b, bounds);
            }

            Color calculatedBackColor;
            // Highlighted tasks get 80/255 of the system highlight blended into the back color
            // behind the text. Example: back 255, highlight 0 gives (255×175)/255 = 175.
            if (item.Task != null && item.Task.Highlight) {
                int alpha = 80;

                Color systemHighlightColor = SystemColors.Highlight;

                calculatedBackColor = Color.FromArgb((byte)Math.Min(255, Math.Max(0, ((backColor.R * (255 - alpha) + systemHighlightColor.R * alpha) / 255))),
                                                    (byte)Math.Min(255, Math.Max(0, ((backColor.G * (255 - alpha) + systemHighlightColor.G * alpha) / 255))),
                                                    (byte)Math.Min(255, Math.Max(0, ((backColor.B * (255 - alpha) + systemHighlightColor.B * alpha) / 255))));

                using (SolidBrush b = new SolidBrush(calculatedBackColor)) {
                    g.FillRectangle(b, textBounds);
                }
            }
            else {
                calculatedBackColor = backColor;
            }

            bool isCompletedTask = item.Task is CompletedTask;

            if (!isCompletedTask) {

                if (item.Task.State == BackgroundTaskState.InProgress) {
                    Image currentFrame = mInProgressAnimation.CurrentFrame;
                    if (currentFrame != null) {
                        // Icons are 16×16 and vertically centered: (height − 16)/2, so an 18 px
                        // row gets a 1 px offset. A NotStarted task draws no icon.
                        g.DrawImage(currentFrame, paddedBounds.X + ImageSpacing, paddedBounds.Y + (bounds.Height - 16) / 2, 16, 16);
                    }
                }
                else if (item.Task.State == BackgroundTaskState.Complete || isCompletedTask) {
                    g.DrawImage(mCompletedImage, paddedBounds.X + ImageSpacing, paddedBounds.Y + (bounds.Height - 16) / 2, 16, 16);
                }
                else if (item.Task.State == BackgroundTaskState.Canceled) {
                    g.DrawImage(mCanceledImage, paddedBounds.X + ImageSpacing, paddedBounds.Y + (bounds.Height - 16) / 2, 16, 16);
                }
                else if (item.Task.State == BackgroundTaskState.Failed) {
                    g.DrawImage(mFailedImage, paddedBounds.X + ImageSpacing, paddedBounds.Y + (bounds.Height - 16) / 2, 16, 16);
                }
            }

            Color newForeColor;
            if (isCompletedTask) {
                if (state != DrawItemState.Selected) {
                    // The done row is dark blue unless drawn selected.
                    newForeColor = Color.DarkBlue;
                }
                else {
                    newForeColor = foreColor;
                }
            }
            else if (item.Task.State == BackgroundTaskState.NotStarted) {
                // Not-started text is blended 120/255 toward the fore color. Example: back 255,
                // fore 0 gives (255×135)/255 = 135, a mid grey.
                int alpha = 120;

                newForeColor = Color.FromArgb((byte)Math.Min(255, Math.Max(0, ((backColor.R * (255 - alpha) + foreColor.R * alpha) / 255))),
                                                    (byte)Math.Min(255, Math.Max(0, ((backColor.G * (255 - alpha) + foreColor.G * alpha) / 255))),
                                                    (byte)Math.Min(255, Math.Max(0, ((backColor.B * (255 - alpha) + foreColor.B * alpha) / 255))));
            }
            else {
                newForeColor = foreColor;
            }


            Font textFont;
            if (item.Task.State == BackgroundTaskState.InProgress || isCompletedTask) {
                textFont = mBoldFont;
            }
            else {
                textFont = font;
            }

            // The blended back color is passed so text anti-aliasing matches the highlight fill.
            TextRenderer.DrawText(g, item.Task.Name, textFont, textBounds, newForeColor, calculatedBackColor, TextFormatFlags.NoClipping | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
        }
        #endregion

		#region IAnimationContainer Members

		public bool SupportsInvoke {
			// True only once a window handle exists.
			get { return IsHandleCreated; }
		}

		bool IAnimationContainer.IsDisposed {
			get { return IsDisposed; }
		}

		bool IAnimationContainer.Visible {
			get { return Visible; }
		}
		#endregion

		/// <summary>
		/// Pairs a task with its nesting depth, where 0 is top level and each sub-task is its
		/// parent's level plus one.
		/// </summary>
		private class TaskInfo {

			public BackgroundTask Task;
			public int Level;

			public TaskInfo(BackgroundTask task, int level) {

				Task = task;
				Level = level;
			}
		}

		// a "done" task that gets appended to the end of all tasks.
		private class CompletedTask : BackgroundTask {

			public CompletedTask()
				: base(Resources.BackgroundTaskList_Done, true) {
			}

			/// <summary>
			/// Does no work and always reports success.
			/// </summary>
			protected override bool PerformCore(UpdateProject project, Dictionary<object, object> properties, Engine.Core.IUpdateLog log) {
				return true;
			}
		}
	}
}
