/*
 * Hosts a series of wizard pages in one dialog, shows one at a time, and keeps the header labels
 * and the four buttons in step with the current page. SetPage is the single switch point: it hides
 * and unhooks the old page, optionally pushes it onto a back stack, hooks the new page's change
 * events and copies its state into the controls. Previous, Next, Finish and Cancel first ask the
 * current page through its Can properties and Raise methods. Pages are cached one per type, pages
 * can pass values to each other through SharedData, and the Shown notification waits until the
 * form has first been activated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI {
    internal class WizardForm : Form {
        /// <summary>
        /// Back stack for Previous. Only SetPage calls with saveCurrentPageAsPrevious set push onto
        /// it.
        /// </summary>
        private Stack<WizardPage> mPreviousPages;
        private WizardPage mCurrentPage;
        /// <summary>
        /// Used as a set, with every value null, of each page that has gone through SetPage, so
        /// Dispose can release them.
        /// </summary>
        private Dictionary<WizardPage, Object> mAllShownPages;
        /// <summary>
        /// One page instance per page type, so a page keeps its state when it is revisited.
        /// </summary>
        private Dictionary<Type, WizardPage> mPageCache;
        private Dictionary<string, Object> mDataCache;

        /// <summary>
        /// Page whose Shown notification waits for the form's first activation.
        /// </summary>
        private WizardPage mPendingShownPage;
        /// <summary>
        /// Set on the first activation and never cleared.
        /// </summary>
        private bool mIsActivated;
        private IContainer components;
        private Panel pnlHeader;
        private Panel pnlButtons;
        private Button btnCancel;
        private Button btnFinish;
        private Button btnNext;
        private Button btnPrevious;
        protected Panel pnlAllPages;
        private Label lblExplanation;
        private Label lblMainText;

        private OpenFileDialog ofdImport;
        private SaveFileDialog sfdExport;
        private Panel pnlDivider;
        private Panel pnlDividerTop;
        private Panel panel1;
        private Panel panel2;
        private Panel pnlTexts;
        private Panel pnlHeaderContent;
        private PictureBox pictureBox1;

        public WizardForm() {
            InitializeComponent();

            // Finish is the accept button to begin with. setAcceptButton reassigns it once pages
            // are shown.
            AcceptButton = btnFinish;
            CancelButton = btnCancel;

            mPreviousPages = new Stack<WizardPage>();
            mPageCache = new Dictionary<Type, WizardPage>();

            mDataCache = new Dictionary<String, Object>(StringComparer.Ordinal);
            mAllShownPages = new Dictionary<WizardPage, Object>();
        }

        /// <summary>
        /// Pages that went through SetPage are disposed here. base.Dispose runs in the finally, so
        /// it still runs if a page's Dispose throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                if (disposing) {
                    if (components != null) {
                        components.Dispose();
                    }

                    if (mAllShownPages != null) {
                        foreach (WizardPage page in mAllShownPages.Keys) {
                            page.Dispose();
                        }

                        mAllShownPages.Clear();
                        mAllShownPages = null;
                    }
                }
            }
            finally {
                base.Dispose(disposing);
            }
        }

        [DefaultValue(null)]
        [Category("Appearance")]
        public Image HeaderImage {
            get { return pictureBox1.Image; }
            set {
                pictureBox1.Image = value;
                // The picture box is hidden whenever no image is set.
                pictureBox1.Visible = pictureBox1.Image != null;
            }
        }

        internal WizardPage CurrentPage {
            get { return mCurrentPage; }
        }

        /// <summary>
        /// Pushes the current page onto the back stack before showing the cached instance of TPage.
        /// </summary>
        protected void ShowPage<TPage>() where TPage : WizardPage, new() {
            TPage page = GetPage<TPage>();

            SetPage(page, true);
        }

        protected internal Dictionary<string, object> SharedData {
            get { return mDataCache; }
        }

        /// <summary>
        /// A missing key or a stored null gives default(T). A stored value of another type throws
        /// on the cast; for example, a boxed int read as long throws InvalidCastException.
        /// </summary>
        protected internal T GetSharedDataOrDefault<T>(string key) {
            object value;
            mDataCache.TryGetValue(key, out value);
            return (value != null) ? (T)value : default(T);
        }

        /// <summary>
        /// The first call for a type creates the page with its parameterless constructor. Later
        /// calls return that same instance.
        /// </summary>
        internal TPage GetPage<TPage>() where TPage : WizardPage, new() {
            Dictionary<Type, WizardPage> pageCache = mPageCache;

            WizardPage result;
            if (pageCache.TryGetValue(typeof(TPage), out result) == false) {
                // page not stored in cache

                result = new TPage();
                pageCache.Add(typeof(TPage), result);
            }
            // else => page retrieved from cache

            return (TPage)result;
        }

        /// <summary>
        /// base.OnClosing runs first, so Closing handlers run before this check. Any close that did
        /// not come through Finish, such as the title-bar button, is blocked while the current page
        /// forbids cancelling. Otherwise the current page is told it is hidden.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e) {
            base.OnClosing(e);

            if (DialogResult != DialogResult.OK && mCurrentPage != null && !mCurrentPage.CanCancel) {
                e.Cancel = true;
                return;
            }

            if (mCurrentPage != null) {
                mCurrentPage.RaiseHidden();
            }
        }

        /// <summary>
        /// Delivers a deferred Shown notification, at most once per pending page.
        /// </summary>
        protected override void OnActivated(EventArgs e) {
            base.OnActivated(e);

            mIsActivated = true;

            if (mPendingShownPage != null) {
                WizardPage pendingPage = mPendingShownPage;
                mPendingShownPage = null;
                pendingPage.RaiseShown();
            }
        }

        private void btnPrevious_Click(Object sender, EventArgs e) {
            PreviousPage();
        }

        private void btnNext_Click(Object sender, EventArgs e) {
            nextPage();
        }

        private void btnFinish_Click(Object sender, EventArgs e) {
            FinishPage();
        }

        private void btnCancel_Click(Object sender, EventArgs e) {
            cancelPage();
        }

        /// <summary>
        /// If the current page refuses to go back, the button is disabled and nothing moves.
        /// Otherwise the page is given the top of the stack and returns the page to show, or null
        /// to stay, which leaves the stack untouched. If it returns that same page, the page is
        /// popped and shown without pushing the current page. If it returns a different page, the
        /// stack is unwound until that page is found.
        /// </summary>
        internal void PreviousPage() {
            if (mCurrentPage.CanMoveToPreviousPage == false) {
                btnPrevious.Enabled = false;
                return;
            }

            if (mPreviousPages.Count > 0) {
                WizardPage targetPage = mPreviousPages.Peek();
                WizardPage overridePage = mCurrentPage.RaiseMovingToPreviousPage(targetPage);
                if (overridePage != null) {
                    mPreviousPages.Pop();
                    
                    if (overridePage == targetPage) {
                        SetPage(targetPage, false);
                        return;
                    }

                    returnToPage(overridePage);
                }
            }
        }

        /// <summary>
        /// Pops until the page is found and shows it, discarding every page above it. For example,
        /// with the stack holding A under B and page A requested, both B and A are popped and A is
        /// shown. If the page is never found, the loop ends with the stack empty.
        /// </summary>
        private void returnToPage(WizardPage page) {
            while (mPreviousPages.Count > 0) {
                WizardPage p = mPreviousPages.Pop();
                if (p == page) {
                    SetPage(p, false);
                    return;
                }
            }

            // our page wasn't in the stack... Just fall back to target page, and don't
            // update stack...
            SetPage(page, false);
        }

        /// <summary>
        /// If the current page refuses to move on, the Next button is disabled. Otherwise the page
        /// chooses the next page, null keeps the wizard where it is, and a chosen page is shown
        /// with the current one pushed onto the back stack.
        /// </summary>
        private void nextPage() {
            if (mCurrentPage.CanMoveToNextPage == false) {
                btnNext.Enabled = false;

                return;
            }

            WizardPage newPage = mCurrentPage.RaiseMovingToNextPage();
            if (newPage != null) {
                SetPage(newPage, true);
            }
        }

        /// <summary>
        /// Closes with OK only if the page's finishing hook returns true. Because DialogResult is
        /// then OK, OnClosing skips its cancel check.
        /// </summary>
        internal void FinishPage() {
            if (mCurrentPage.CanFinish == false) {
                btnFinish.Enabled = false;

                return;
            }

            if (mCurrentPage.RaiseFinishing()) {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// The return value of RaiseCanceling is not used. Once CanCancel passes, the form always
        /// closes with Cancel.
        /// </summary>
        private void cancelPage() {
            if (mCurrentPage.CanCancel == false) {
                btnCancel.Enabled = false;

                return;
            }

            mCurrentPage.RaiseCanceling();

            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// The old page is pushed, hidden, unhooked and sent Hidden before the new page is set up.
        /// The new page then gets its owner, its event hooks and its state copied into the
        /// controls. Showing is raised before the page is added to the panel and made visible, and
        /// Shown comes last. Previous is enabled only when the stack is non-empty and the page
        /// allows it. A null newPage leaves no current page, and the controls keep their old
        /// values.
        /// </summary>
        internal void SetPage(WizardPage newPage, bool saveCurrentPageAsPrevious) {
            if (mCurrentPage != null) {
                if (saveCurrentPageAsPrevious) {
                    mPreviousPages.Push(mCurrentPage);
                }

                mCurrentPage.Visible = false;
                unhookPageEvents(mCurrentPage);
                mCurrentPage.RaiseHidden();
                
                mCurrentPage = null;
            }

            mCurrentPage = newPage;
            if (mCurrentPage != null) {
                mCurrentPage.SetOwnerForm(this);
                // Repeated shows of the same page keep a single entry.
                mAllShownPages[mCurrentPage] = null;
                mCurrentPage.MainTextChanged += mCurrentPage_MainTextChanged;
                mCurrentPage.DescriptionTextChanged += mCurrentPage_DescriptionTextChanged;
                mCurrentPage.NextButtonTextChanged += mCurrentPage_NextButtonTextChanged;
                mCurrentPage.ShowHeaderChanged += mCurrentPage_ShowHeaderChanged;
                mCurrentPage.CanMoveToNextPageChanged += mCurrentPage_CanMoveToNextPageChanged;
                mCurrentPage.CanMoveToPreviousPageChanged += mCurrentPage_CanMoveToPreviousPageChanged;
                mCurrentPage.CanFinishChanged += mCurrentPage_CanFinishChanged;
                mCurrentPage.CanCancelChanged += mCurrentPage_CanCancelChanged;

                pnlHeader.Visible = mCurrentPage.ShowHeader;
                lblMainText.Text = mCurrentPage.MainText;
                lblExplanation.Text = mCurrentPage.DescriptionText;
                btnNext.Text = mCurrentPage.NextButtonText;
                btnNext.Enabled = mCurrentPage.CanMoveToNextPage;
                btnPrevious.Enabled = (mPreviousPages.Count > 0) && (mCurrentPage.CanMoveToPreviousPage);
                btnFinish.Enabled = mCurrentPage.CanFinish;
                btnCancel.Enabled = mCurrentPage.CanCancel;
                if (btnFinish.Enabled) {
                    btnFinish.Focus();
                }

                mCurrentPage.RaiseShowing();

                // The page control is added only once. Later visits just toggle its visibility.
                if (pnlAllPages.Controls.Contains(mCurrentPage) == false) {
                    pnlAllPages.Controls.Add(mCurrentPage);
                }

                mCurrentPage.Visible = true;
                mCurrentPage.Focus();
                setAcceptButton();

                raiseShown(mCurrentPage);
            }
        }

        /// <summary>
        /// Before activation only the latest page stays pending, and a page it replaces receives
        /// Shown at that moment. For example, two SetPage calls before activation give the first
        /// page Shown during the second call and the second page Shown on activation.
        /// </summary>
        private void raiseShown(WizardPage page) {
            if (mIsActivated) {
                page.RaiseShown();
                return;
            }

            if (mPendingShownPage != null) {
                mPendingShownPage.RaiseShown();
            }

            mPendingShownPage = page;
        }

        /// <summary>
        /// Finish takes priority over Next. If neither button is enabled, AcceptButton keeps its
        /// previous value.
        /// </summary>
        private void setAcceptButton() {
            if (btnFinish.Enabled) {
                AcceptButton = btnFinish;
                return;
            }

            if (btnNext.Enabled) {
                AcceptButton = btnNext;
            }
        }

        /// <summary>
        /// Removes the handlers added in SetPage, so a page that is no longer current stops driving
        /// the controls. Callers pass the current page.
        /// </summary>
        private void unhookPageEvents(WizardPage page) {
            page.MainTextChanged -= mCurrentPage_MainTextChanged;
            page.DescriptionTextChanged -= mCurrentPage_DescriptionTextChanged;
            mCurrentPage.NextButtonTextChanged -= mCurrentPage_NextButtonTextChanged;
            mCurrentPage.ShowHeaderChanged -= mCurrentPage_ShowHeaderChanged;
            page.CanMoveToNextPageChanged -= mCurrentPage_CanMoveToNextPageChanged;
            page.CanMoveToPreviousPageChanged -= mCurrentPage_CanMoveToPreviousPageChanged;
            page.CanFinishChanged -= mCurrentPage_CanFinishChanged;
            page.CanCancelChanged -= mCurrentPage_CanCancelChanged;
        }

        /// <summary>
        /// These handlers read mCurrentPage rather than sender. That works because only the current
        /// page is hooked.
        /// </summary>
        private void mCurrentPage_MainTextChanged(Object sender, EventArgs e) {
            lblMainText.Text = mCurrentPage.MainText;
        }

        private void mCurrentPage_DescriptionTextChanged(Object sender, EventArgs e) {
            lblExplanation.Text = mCurrentPage.DescriptionText;
        }

        private void mCurrentPage_NextButtonTextChanged(Object sender, EventArgs e) {
            btnNext.Text = mCurrentPage.NextButtonText;
        }

        private void mCurrentPage_ShowHeaderChanged(Object sender, EventArgs e) {
            pnlHeader.Visible = mCurrentPage.ShowHeader;
        }

        private void mCurrentPage_CanMoveToNextPageChanged(Object sender, EventArgs e) {
            btnNext.Enabled = mCurrentPage.CanMoveToNextPage;
            setAcceptButton();
        }

        private void mCurrentPage_CanMoveToPreviousPageChanged(Object sender, EventArgs e) {
            // Uses the same stack-and-page condition that SetPage uses.
            btnPrevious.Enabled = (mPreviousPages.Count > 0) && (mCurrentPage.CanMoveToPreviousPage);
        }

        private void mCurrentPage_CanFinishChanged(Object sender, EventArgs e) {
            btnFinish.Enabled = mCurrentPage.CanFinish;
            setAcceptButton();
        }

        private void mCurrentPage_CanCancelChanged(Object sender, EventArgs e) {
            btnCancel.Enabled = mCurrentPage.CanCancel;
        }

        /// <summary>
        /// Builds the designer layout. Most sizes, texts and positions come from the form's
        /// resources, and the four button click handlers are wired here.
        /// </summary>
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WizardForm));
            pnlHeader = new Panel();
            pnlHeaderContent = new Panel();
            pnlTexts = new Panel();
            lblExplanation = new Label();
            lblMainText = new Label();
            pictureBox1 = new PictureBox();
            pnlButtons = new Panel();
            btnCancel = new Button();
            btnFinish = new Button();
            btnNext = new Button();
            btnPrevious = new Button();
            pnlAllPages = new Panel();
            ofdImport = new OpenFileDialog();
            sfdExport = new SaveFileDialog();
            pnlDivider = new Panel();
            pnlDividerTop = new Panel();
            panel1 = new Panel();
            panel2 = new Panel();
            pnlHeader.SuspendLayout();
            pnlHeaderContent.SuspendLayout();
            pnlTexts.SuspendLayout();
            ((ISupportInitialize)(pictureBox1)).BeginInit();
            pnlButtons.SuspendLayout();
            SuspendLayout();
            // 
            // pnlHeader
            // 
            pnlHeader.BackColor = SystemColors.Window;
            pnlHeader.Controls.Add(pnlHeaderContent);
            resources.ApplyResources(pnlHeader, "pnlHeader");
            pnlHeader.Name = "pnlHeader";
            // 
            // pnlHeaderContent
            // 
            resources.ApplyResources(pnlHeaderContent, "pnlHeaderContent");
            pnlHeaderContent.Controls.Add(pnlTexts);
            pnlHeaderContent.Controls.Add(pictureBox1);
            pnlHeaderContent.Name = "pnlHeaderContent";
            // 
            // pnlTexts
            // 
            pnlTexts.Controls.Add(lblExplanation);
            pnlTexts.Controls.Add(lblMainText);
            resources.ApplyResources(pnlTexts, "pnlTexts");
            pnlTexts.Name = "pnlTexts";
            // 
            // lblExplanation
            // 
            resources.ApplyResources(lblExplanation, "lblExplanation");
            lblExplanation.Name = "lblExplanation";
            // 
            // lblMainText
            // 
            resources.ApplyResources(lblMainText, "lblMainText");
            lblMainText.ForeColor = SystemColors.ControlText;
            lblMainText.Name = "lblMainText";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(pictureBox1, "pictureBox1");
            pictureBox1.Name = "pictureBox1";
            pictureBox1.TabStop = false;
            // 
            // pnlButtons
            // 
            pnlButtons.Controls.Add(btnCancel);
            pnlButtons.Controls.Add(btnFinish);
            pnlButtons.Controls.Add(btnNext);
            pnlButtons.Controls.Add(btnPrevious);
            resources.ApplyResources(pnlButtons, "pnlButtons");
            pnlButtons.Name = "pnlButtons";
            // 
            // btnCancel
            // 
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.Name = "btnCancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // btnFinish
            // 
            resources.ApplyResources(btnFinish, "btnFinish");
            btnFinish.Name = "btnFinish";
            btnFinish.UseVisualStyleBackColor = true;
            btnFinish.Click += btnFinish_Click;
            // 
            // btnNext
            // 
            resources.ApplyResources(btnNext, "btnNext");
            btnNext.Name = "btnNext";
            btnNext.UseVisualStyleBackColor = true;
            btnNext.Click += btnNext_Click;
            // 
            // btnPrevious
            // 
            resources.ApplyResources(btnPrevious, "btnPrevious");
            btnPrevious.Name = "btnPrevious";
            btnPrevious.UseVisualStyleBackColor = true;
            btnPrevious.Click += btnPrevious_Click;
            // 
            // pnlAllPages
            // 
            resources.ApplyResources(pnlAllPages, "pnlAllPages");
            pnlAllPages.Name = "pnlAllPages";
            // 
            // ofdImport
            // 
            resources.ApplyResources(ofdImport, "ofdImport");
            // 
            // sfdExport
            // 
            sfdExport.DefaultExt = "txt";
            resources.ApplyResources(sfdExport, "sfdExport");
            sfdExport.OverwritePrompt = false;
            // 
            // pnlDivider
            // 
            pnlDivider.BackColor = SystemColors.Menu;
            resources.ApplyResources(pnlDivider, "pnlDivider");
            pnlDivider.Name = "pnlDivider";
            // 
            // pnlDividerTop
            // 
            pnlDividerTop.BackColor = SystemColors.ControlDark;
            resources.ApplyResources(pnlDividerTop, "pnlDividerTop");
            pnlDividerTop.Name = "pnlDividerTop";
            // 
            // panel1
            // 
            panel1.BackColor = SystemColors.ControlDark;
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // panel2
            // 
            panel2.BackColor = SystemColors.Menu;
            resources.ApplyResources(panel2, "panel2");
            panel2.Name = "panel2";
            // 
            // WizardForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(panel2);
            Controls.Add(panel1);
            Controls.Add(pnlDividerTop);
            Controls.Add(pnlDivider);
            Controls.Add(pnlAllPages);
            Controls.Add(pnlHeader);
            Controls.Add(pnlButtons);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "WizardForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            pnlHeader.ResumeLayout(false);
            pnlHeaderContent.ResumeLayout(false);
            pnlTexts.ResumeLayout(false);
            pnlTexts.PerformLayout();
            ((ISupportInitialize)(pictureBox1)).EndInit();
            pnlButtons.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
