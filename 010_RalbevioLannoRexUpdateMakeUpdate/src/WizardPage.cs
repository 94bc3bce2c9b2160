/*
 * Provides the base user control for the pages of a WizardForm. Each page keeps its header texts,
 * Next button text and navigation flags, and each setter raises a matching change event. The
 * owning form is attached through SetOwnerForm after the page is built, and from then on the form
 * runs the page's lifecycle through the internal Raise* methods. Subclasses react by overriding
 * the On* methods or by handling events, and they call back into the form through protected
 * helpers such as MoveTo, MoveBack, FinishWizard and CloseWizard. Data is shared between pages
 * through the form's dictionary. All handlers live in the inherited Events list, keyed by static
 * objects.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

using Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	[ToolboxItem(false)]
	internal class WizardPage : UserControl
	{
		/// <summary>
		/// Sets the defaults that the DefaultValue attributes below declare: the header is shown,
		/// and moving back and cancelling are allowed. CanMoveToNextPage and CanFinish stay false
		/// as field defaults. The Next button starts with the resource text that
		/// ShouldSerializeNextButtonText compares against.
		/// </summary>
		protected WizardPage()
		{
			InitializeComponent();

			mMainText = mDescriptionText = string.Empty;
			mShowHeader = true;
			mCanMoveToPreviousPage = mCanCancel = true;
			mNextButtonText = Resources.WizardPage_DefaultNextButtonText;

			// Every page starts with 8.25pt Tahoma; the Font override's DefaultValue names the
			// same font, so the designer writes out only a different one.
			Font = new Font("Tahoma", 8.25f);
			Padding = new Padding(8, 10, 8, 8);
		}

		[Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, " +
			"Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
			typeof(System.Drawing.Design.UITypeEditor))]
        public string MainText
		{
			get { return mMainText; }
			set
			{
				// Null becomes empty, so the getter never returns null, and assigning null to an
				// empty text counts as no change.
				if (value == null)
					value = string.Empty;

				// Assigning the current value returns early, so MainTextChanged fires only on a
				// real change; for example, setting "" and then null on a new page raises nothing.
				if (value == mMainText)
					return;

				mMainText = value;
				OnMainTextChanged(EventArgs.Empty);
			}
		}

		[Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, " +
			"Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
			typeof(System.Drawing.Design.UITypeEditor))]
		public string DescriptionText
		{
			// Follows the same null-to-empty and change-only rules as MainText.
			get { return mDescriptionText; }
			set
			{
				if (value == null)
					value = string.Empty;

				if (value == mDescriptionText)
					return;

				mDescriptionText = value;
				OnDescriptionTextChanged(EventArgs.Empty);
			}
		}

		[Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, " +
			"Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a",
			typeof(System.Drawing.Design.UITypeEditor))]
		public string NextButtonText
		{
			get { return mNextButtonText; }
			set
			{
				if (value == null)
					value = string.Empty;

				if (value == mNextButtonText)
					return;

				mNextButtonText = value;
				OnNextButtonTextChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Found by name under the WinForms designer convention: NextButtonText is written to
		/// designer code only when it differs from the resource default.
		/// </summary>
		private bool ShouldSerializeNextButtonText()
		{
			return mNextButtonText != Resources.WizardPage_DefaultNextButtonText;
		}

		/// <summary>
		/// Under the designer Reset convention, this restores the resource default by writing the
		/// field directly, and raises NextButtonTextChanged only if the text actually differed.
		/// </summary>
		private void ResetNextButtonText()
		{
			if (ShouldSerializeNextButtonText())
			{
				mNextButtonText = Resources.WizardPage_DefaultNextButtonText;
				OnNextButtonTextChanged(EventArgs.Empty);
			}
		}

		[DefaultValue(true)]
		public bool ShowHeader
		{
			get { return mShowHeader; }
			set
			{
				if (value == mShowHeader)
					return;

				mShowHeader = value;
				OnShowHeaderChanged(EventArgs.Empty);
			}
		}

		public bool CanMoveToNextPage
		{
			get { return mCanMoveToNextPage; }
			set
			{
				if (value == mCanMoveToNextPage)
					return;

				mCanMoveToNextPage = value;
				OnCanMoveToNextPageChanged(EventArgs.Empty);
			}
		}

		[DefaultValue(true)]
		public bool CanMoveToPreviousPage
		{
			get { return mCanMoveToPreviousPage; }
			set
			{
				if (value == mCanMoveToPreviousPage)
					return;

				mCanMoveToPreviousPage = value;
				OnCanMoveToPreviousPageChanged(EventArgs.Empty);
			}
		}

		public bool CanFinish
		{
			get { return mCanFinish; }
			set
			{
				if (value == mCanFinish)
					return;

				mCanFinish = value;
				OnCanFinishChanged(EventArgs.Empty);
			}
		}

		[DefaultValue(true)]
		public bool CanCancel
		{
			get { return mCanCancel; }
			set
			{
				if (value == mCanCancel)
					return;

				mCanCancel = value;
				OnCanCancelChanged(EventArgs.Empty);
			}
		}

		[DefaultValue(typeof(Font), "Tahoma, 8.25pt")]
		public override Font Font
		{
			get { return base.Font; }
			set { base.Font = value; }
		}

		/// <summary>
		/// Null until SetOwnerForm is called; every helper below checks it first and throws while
		/// it is null.
		/// </summary>
		internal WizardForm OwnerForm
		{
			get { return mOwnerForm; }
		}

		/// <summary>
		/// Comes from the owner form, so all pages of one form see the same entries. It throws
		/// while the page has no owner, which covers the whole constructor, because SetOwnerForm
		/// can only run on a constructed page.
		/// </summary>
		protected Dictionary<string, object> SharedData
		{
			get
			{
				if (mOwnerForm == null)
					throw new InvalidOperationException("Cannot access shared data from a constructor.");

				return mOwnerForm.SharedData;
			}
		}

		/// <summary>
		/// The lookup is delegated to the owner form, which decides what a missing key yields.
		/// </summary>
		protected T GetSharedDataOrDefault<T>(string key)
		{
			if (mOwnerForm == null)
				throw new InvalidOperationException("Cannot access shared data from a constructor.");

			return mOwnerForm.GetSharedDataOrDefault<T>(key);
		}

		/// <summary>
		/// Hides the owner form with CanCancel forced to true, so any CanCancel check made while
		/// Hide runs sees true. The field is written directly, so no CanCancelChanged fires. The
		/// finally block restores the old value even if Hide throws.
		/// </summary>
		protected void HideWizard()
		{
			if (mOwnerForm == null)
				throw new InvalidOperationException("Cannot call HideWizard() from a constructor.");

			bool temp = mCanCancel;

			try
			{
				mCanCancel = true;
				mOwnerForm.Hide();
			}
			finally
			{
				mCanCancel = temp;
			}
		}

		/// <summary>
		/// Wraps Show in the same temporary CanCancel override as HideWizard.
		/// </summary>
		protected void ShowWizard()
		{
			if (mOwnerForm == null)
				throw new InvalidOperationException("Cannot call ShowWizard() from a constructor.");

			bool temp = mCanCancel;

			try
			{
				mCanCancel = true;
				mOwnerForm.Show();
			}
			finally
			{
				mCanCancel = temp;
			}
		}

		/// <summary>
		/// Does nothing while CanFinish is false; otherwise it asks the owner form to run its
		/// finish step.
		/// </summary>
		protected void FinishWizard()
		{
			if (mOwnerForm == null)
				throw new InvalidOperationException("Cannot call FinsihWizard() from a constructor.");

			if (mCanFinish)
				mOwnerForm.FinishPage();
		}

		/// <summary>
		/// Hides the form before closing it, with CanCancel forced to true across both calls and
		/// restored afterwards, as in HideWizard.
		/// </summary>
		protected void CloseWizard()
		{
			if (mOwnerForm == null)
				throw new InvalidOperationException("Cannot call CloseWizard() from a constructor.");

			bool temp = mCanCancel;

			try
			{
				mCanCancel = true;
				mOwnerForm.Hide();
				mOwnerForm.Close();
			}
			finally
			{
				mCanCancel = temp;
			}
		}

		/// <summary>
		/// Lets a page reach another page of a given type through the owner form; the new()
		/// constraint allows that type to be constructed.
		/// </summary>
		protected TPage GetPage<TPage>()
			where TPage : WizardPage, new()
		{
			if (mOwnerForm == null)
				throw new InvalidOperationException("Cannot call GetPage() from a constructor.");

			return mOwnerForm.GetPage<TPage>();
		}

		/// <summary>
		/// saveCurrentAsPrevious is passed on to the form's SetPage, which decides whether this
		/// page is remembered for a later move back.
		/// </summary>
		protected void MoveTo(WizardPage page, bool saveCurrentAsPrevious)
		{
			if (mOwnerForm == null)
				throw new InvalidOperationException("Cannot call MoveTo() from a constructor.");

			mOwnerForm.SetPage(page, saveCurrentAsPrevious);
		}

		protected void MoveBack()
		{
			if (mOwnerForm == null)
				throw new InvalidOperationException("Cannot call MoveBack() from a constructor.");

			mOwnerForm.PreviousPage();
		}

		/// <summary>
		/// Each On* method looks up its delegate in Events by its static key and invokes it only if
		/// a handler is attached; an override that skips the base call suppresses the event.
		/// </summary>
		protected virtual void OnShowing(EventArgs e)
		{
			EventHandler handler = (EventHandler)Events[ShowingEvent];

			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnShown(EventArgs e)
		{
			EventHandler handler = (EventHandler)Events[ShownEvent];

			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Handlers choose the next page by setting e.Page; RaiseMovingToNextPage returns whatever
		/// they leave there.
		/// </summary>
		protected virtual void OnMovingToNextPage(GetPageEventArgs e)
		{
			EventHandler<GetPageEventArgs> handler = (EventHandler<GetPageEventArgs>)Events[MovingToNextPageEvent];

			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnMovingToPreviousPage(GetPageEventArgs e)
		{
			EventHandler<GetPageEventArgs> handler = (EventHandler<GetPageEventArgs>)Events[MovingToPreviousPageEvent];

			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnCanceling(EventArgs e)
		{
			EventHandler handler = (EventHandler)Events[CancelingEvent];

			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Any handler can veto finishing by setting e.Cancel.
		/// </summary>
		protected virtual void OnFinishing(CancelEventArgs e)
		{
			CancelEventHandler handler = (CancelEventHandler)Events[FinishingEvent];

			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnHidden(EventArgs e)
		{
			EventHandler handler = (EventHandler)Events[HiddenEvent];

			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnMainTextChanged(EventArgs e)
		{
			EventHandler handler = (EventHandler)Events[MainTextChangedEvent];

			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnDescriptionTextChanged(EventArgs e)
		{
			EventHandler handler = (EventHandler)Events[DescriptionTextChangedEvent];

			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnNextButtonTextChanged(EventArgs e)
		{
			EventHandler handler = (EventHandler)Events[NextButtonTextChangedEvent];

			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnShowHeaderChanged(EventArgs e)
		{
			EventHandler handler = (EventHandler)Events[ShowHeaderChangedEvent];

			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnCanMoveToNextPageChanged(EventArgs e)
		{
			EventHandler handler = (EventHandler)Events[CanMoveToNextPageChangedEvent];

			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnCanMoveToPreviousPageChanged(EventArgs e)
		{
			EventHandler handler = (EventHandler)Events[CanMoveToPreviousPageChangedEvent];

			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnCanFinishChanged(EventArgs e)
		{
			EventHandler handler = (EventHandler)Events[CanFinishChangedEvent];

			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnCanCancelChanged(EventArgs e)
		{
			EventHandler handler = (EventHandler)Events[CanCancelChangedEvent];

			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// The Raise* methods are the internal entry points the owner form uses to drive this page.
		/// </summary>
		internal void RaiseShowing()
		{
			OnShowing(EventArgs.Empty);
		}

		internal void RaiseShown()
		{
			OnShown(EventArgs.Empty);
		}

		/// <summary>
		/// The args start with a null page, so this returns null unless some handler sets e.Page.
		/// </summary>
		internal WizardPage RaiseMovingToNextPage()
		{
			GetPageEventArgs e = new GetPageEventArgs(null);
			OnMovingToNextPage(e);

			return e.Page;
		}

		/// <summary>
		/// Passes previousPage into the args so that handlers can keep it or replace it; the result
		/// is e.Page after all handlers have run.
		/// </summary>
		internal WizardPage RaiseMovingToPreviousPage(WizardPage previousPage)
		{
			GetPageEventArgs e = new GetPageEventArgs(previousPage);
			OnMovingToPreviousPage(e);

			return e.Page;
		}

		/// <summary>
		/// Cancel starts false, so with no handlers this returns true; it returns false as soon as
		/// any handler sets Cancel.
		/// </summary>
		internal bool RaiseFinishing()
		{
			CancelEventArgs e = new CancelEventArgs(false);
			OnFinishing(e);

			return !e.Cancel;
		}

		internal void RaiseCanceling()
		{
			OnCanceling(EventArgs.Empty);
		}

		internal void RaiseHidden()
		{
			OnHidden(EventArgs.Empty);
		}

		/// <summary>
		/// Must run before any protected helper is used; passing null detaches the page and makes
		/// the helpers throw again.
		/// </summary>
		internal void SetOwnerForm(WizardForm ownerForm)
		{
			mOwnerForm = ownerForm;
		}

		/// <summary>
		/// The custom accessors store handlers in the inherited Events list under per-event static
		/// keys, so a page without subscribers holds no delegates.
		/// </summary>
		public event EventHandler Showing
		{
			add { Events.AddHandler(ShowingEvent, value); }
			remove { Events.RemoveHandler(ShowingEvent, value); }
		}

		public event EventHandler Shown
		{
			add { Events.AddHandler(ShownEvent, value); }
			remove { Events.RemoveHandler(ShownEvent, value); }
		}

		public event EventHandler<GetPageEventArgs> MovingToNextPage
		{
			add { Events.AddHandler(MovingToNextPageEvent, value); }
			remove { Events.RemoveHandler(MovingToNextPageEvent, value); }
		}

		public event EventHandler<GetPageEventArgs> MovingToPreviousPage
		{
			add { Events.AddHandler(MovingToPreviousPageEvent, value); }
			remove { Events.RemoveHandler(MovingToPreviousPageEvent, value); }
		}

		public event EventHandler Canceling
		{
			add { Events.AddHandler(CancelingEvent, value); }
			remove { Events.RemoveHandler(CancelingEvent, value); }
		}

		public event CancelEventHandler Finishing
		{
			add { Events.AddHandler(FinishingEvent, value); }
			remove { Events.RemoveHandler(FinishingEvent, value); }
		}

		public event EventHandler Hidden
		{
			add { Events.AddHandler(HiddenEvent, value); }
			remove { Events.RemoveHandler(HiddenEvent, value); }
		}

		public event EventHandler MainTextChanged
		{
			add { Events.AddHandler(MainTextChangedEvent, value); }
			remove { Events.RemoveHandler(MainTextChangedEvent, value); }
		}

		public event EventHandler DescriptionTextChanged
		{
			add { Events.AddHandler(DescriptionTextChangedEvent, value); }
			remove { Events.RemoveHandler(DescriptionTextChangedEvent, value); }
		}

		public event EventHandler NextButtonTextChanged
		{
			add { Events.AddHandler(NextButtonTextChangedEvent, value); }
			remove { Events.RemoveHandler(NextButtonTextChangedEvent, value); }
		}

		public event EventHandler ShowHeaderChanged
		{
			add { Events.AddHandler(ShowHeaderChangedEvent, value); }
			remove { Events.RemoveHandler(ShowHeaderChangedEvent, value); }
		}

		public event EventHandler CanMoveToNextPageChanged
		{
			add { Events.AddHandler(CanMoveToNextPageChangedEvent, value); }
			remove { Events.RemoveHandler(CanMoveToNextPageChangedEvent, value); }
		}

		public event EventHandler CanMoveToPreviousPageChanged
		{
			add { Events.AddHandler(CanMoveToPreviousPageChangedEvent, value); }
			remove { Events.RemoveHandler(CanMoveToPreviousPageChangedEvent, value); }
		}

		public event EventHandler CanFinishChanged
		{
			add { Events.AddHandler(CanFinishChangedEvent, value); }
			remove { Events.RemoveHandler(CanFinishChangedEvent, value); }
		}

		public event EventHandler CanCancelChanged
		{
			add { Events.AddHandler(CanCancelChangedEvent, value); }
			remove { Events.RemoveHandler(CanCancelChangedEvent, value); }
		}

		/// <summary>
		/// When disposing managed resources, disposes the designer container if one exists, then
		/// lets UserControl release the rest.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout: DPI autoscaling from a 96 DPI base and a 440x296 default size.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// WizardPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Name = "WizardPage";
			this.Size = new System.Drawing.Size(440, 296);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// These are identity-only keys into Events, each a single object shared by all pages. They
		/// must stay distinct, because two events sharing a key would share their handler lists.
		/// </summary>
		private static readonly object ShowingEvent = new object();
		private static readonly object ShownEvent = new object();
		private static readonly object MovingToNextPageEvent = new object();
		private static readonly object MovingToPreviousPageEvent = new object();
		private static readonly object CancelingEvent = new object();
		private static readonly object FinishingEvent = new object();
		private static readonly object HiddenEvent = new object();
		private static readonly object MainTextChangedEvent = new object();
		private static readonly object DescriptionTextChangedEvent = new object();
		private static readonly object ShowHeaderChangedEvent = new object();
		private static readonly object CanMoveToNextPageChangedEvent = new object();
		private static readonly object CanMoveToPreviousPageChangedEvent = new object();
		private static readonly object CanFinishChangedEvent = new object();
		private static readonly object CanCancelChangedEvent = new object();
		private static readonly object NextButtonTextChangedEvent = new object();

		/// <summary>
		/// These fields back the properties above. mCanCancel is also written directly by
		/// HideWizard, ShowWizard and CloseWizard, which bypasses CanCancelChanged.
		/// </summary>
		private string mMainText;
		private string mDescriptionText;
		private bool mCanMoveToNextPage;
		private bool mCanMoveToPreviousPage;
		private bool mCanFinish;
		private bool mCanCancel;
		private bool mShowHeader;
		private string mNextButtonText;
		private WizardForm mOwnerForm;

		private System.ComponentModel.IContainer components;
	}
}
