/*
 * Lets the user edit a dynamic action's source code and the project-wide settings for compiling
 * it, keeping the form controls and the builder in step. BindAction loads the language, code,
 * debug flag and target framework into the controls while mIsBinding is set, so the change
 * handlers do not write those values straight back. After binding, the handlers copy user edits
 * into the action or project. Project PropertyChanged events update the controls in the other
 * direction; BindAction subscribes to them and UnbindAction unsubscribes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using Ralbevio.LannoRex.Update.Engine;
using ActiproSoftware.SyntaxEditor;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	internal partial class DynamicActionBuilderEditor : ActionBuilderEditor
	{
		private IAssemblyResolverService mResolverService;
		/// <summary>
		/// True only while BindAction fills the controls; every change handler that would write to
		/// the builder returns early while it is set.
		/// </summary>
		private bool mIsBinding;

		public DynamicActionBuilderEditor()
		: base()
		{
			InitializeComponent();
			cboTargetFramework.DataSource = TargetFramework.AvailableFrameworks;
			// The combo still lists every framework; only its tooltip is swapped for a resource
			// message.
			if (!TargetFramework.CanSetTargetFramework)
			{
				toolTip.SetToolTip(cboTargetFramework, Properties.Resources.DynamicActionBuilderEditor_CannotSelectTargetFrameworkTooltip);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				directoryToolTipManager.Dispose();
				if (components != null)
			    {
			        components.Dispose();
			    }
			}
			base.Dispose(disposing);
		}

		internal IAssemblyResolverService ResolverService
		{
			get { return mResolverService; }
			set { mResolverService = value; }
		}

		protected override EditorHelpTopic HelpTopic
		{
			get { return EditorHelpTopic.DynamicActionEditor; }
		}

		private DynamicActionBuilder Builder
		{
			get { return (DynamicActionBuilder)base.Builder; }
		}

		protected override void BindAction()
		{
			base.BindAction();

			try
			{
				mIsBinding = true;
				AddDescriptionBinding(txtDescription);

				// Index 0 is C# and index 1 is VB.NET, the same mapping used by
				// cboLanguage_SelectedIndexChanged and its revert.
				if (Builder.Action.Language == DynamicActionLanguage.VBNet)
					cboLanguage.SelectedIndex = 1;
				else
					cboLanguage.SelectedIndex = 0;

				editor.Document.Language = Builder.CreateLanguage();
				editor.Document.LanguageData = Builder.Project.ProjectResolver;
				editor.Document.Filename = "DynamicAction";
				editor.Document.Text = TextHelper.FixupNewLines(Builder.Action.Code);

				chkEnableDebug.Checked = Builder.Project.EnableDynamicActionDebugging;

				// UnbindAction removes this subscription; otherwise the project would keep calling
				// this editor after it is unbound.
				Builder.Project.PropertyChanged += project_PropertyChanged;

				updateTargetFramework();
			}
			finally
			{
				// In finally, so the handlers start responding again even if a binding step
				// throws.
				mIsBinding = false;
			}
		}

		protected override void UnbindAction()
		{
			Builder.Project.PropertyChanged -= project_PropertyChanged;
		}

		private void project_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "DynamicActionTargetFramework")
			{
				updateTargetFramework();
			}
			else if (e.PropertyName == "EnableDynamicActionDebugging")
			{
				chkEnableDebug.Checked = Builder.Project.EnableDynamicActionDebugging;
			}
		}

		private void updateTargetFramework()
		{
			// PropertyChanged may be raised on another thread. Invoke re-runs this method
			// synchronously on the UI thread, and the return stops the rest from also running on
			// the calling thread.
			if (InvokeRequired)
			{
				Invoke(new ThreadStart(updateTargetFramework));
				return;
			}

			// A null framework leaves the current combo selection unchanged.
			if (Builder != null && Builder.Project != null 
					&& Builder.Project.DynamicActionTargetFramework != null)
			{
				cboTargetFramework.SelectedItem = Builder.Project.DynamicActionTargetFramework;
			}
		}

		private void cboLanguage_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (Builder == null || mIsBinding)
				return;

			DynamicActionLanguage language;
			if (cboLanguage.SelectedIndex == 0)
				language = DynamicActionLanguage.CSharp;
			else if (cboLanguage.SelectedIndex == 1)
				language = DynamicActionLanguage.VBNet;
			else
				return;

			// Also stops the re-entry caused by the revert below: the restored index maps back to
			// the current language.
			if (language == Builder.Action.Language)
				return;

			// Switching language discards the code through ResetCode, so the user must confirm.
			// Any answer other than Yes restores the previous index.
			if (MessageBox.Show(this, Properties.Resources.DynamicActionBuilderEditor_ChangeLanguagesWarning, 
			                    Properties.Resources.MessageBoxCaption, 
			                    MessageBoxButtons.YesNo, MessageBoxIcon.None, 
			                    MessageBoxDefaultButton.Button1, getMessageBoxOptions()) != DialogResult.Yes)
			{
				cboLanguage.SelectedIndex = Builder.Action.Language == DynamicActionLanguage.VBNet ? 1 : 0;
				return;
			}

			Builder.Action.Language = language;
			Builder.ResetCode();
			
			editor.Document.Language = Builder.CreateLanguage();
			// mIsBinding is false here, so this assignment raises DocumentTextChanged, which
			// copies the new code back into the action and invalidates the builder.
			editor.Document.Text = TextHelper.FixupNewLines(Builder.Action.Code);
		}

		private MessageBoxOptions getMessageBoxOptions()
		{
			if (isRightToLeft(this))
				return MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
			return 0;
		}

		/// <summary>
		/// The first control with an explicit Yes or No decides; Inherit moves the check to the
		/// parent. For example, this control Inherit, its panel Inherit and the form Yes gives
		/// true. If no control in the chain decides, the current culture does.
		/// </summary>
		private static bool isRightToLeft(Control control)
		{
			while (control != null)
			{
				if (control.RightToLeft == RightToLeft.Yes)
					return true;
				if (control.RightToLeft == RightToLeft.No)
					return false;
				control = control.Parent;
			}
			return System.Globalization.CultureInfo.CurrentCulture.TextInfo.IsRightToLeft;
		}

		private void cboTargetFramework_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (Builder == null || Builder.Project == null || mIsBinding)
				return;

			TargetFramework framework = (TargetFramework)cboTargetFramework.SelectedItem;
			if (framework != Builder.Project.DynamicActionTargetFramework)
				Builder.Project.DynamicActionTargetFramework = framework;
		}

		private void chkEnableDebug_CheckedChanged(object sender, EventArgs e)
		{
			if (Builder == null || Builder.Project == null || mIsBinding)
				return;

			Builder.Project.EnableDynamicActionDebugging = chkEnableDebug.Checked;
		}

		private void editor_DocumentTextChanged(object sender, DocumentModificationEventArgs e)
		{
			if (Builder == null || mIsBinding)
				return;
			
			// Runs on each text change, copying the whole document into the action.
			Builder.Action.Code = editor.Document.Text;
			Builder.Invalidate(true);
		}

		protected override void OnActionUpdated()
		{
			Builder.Invalidate(true);
		}

		private void picHelp_Click(object sender, EventArgs e)
		{
			ShowHelp();
		}

		private void btnBuild_Click(object sender, EventArgs e)
		{
			if (Builder != null)
			{
				ResolveEventHandler resolveHandler;
				// Without a resolver service, the preview dialog receives a null handler.
				if (mResolverService != null)
					resolveHandler = mResolverService.GetResolveHandler();
				else
					resolveHandler = null;
				
				using (ActionPreviewDialog dialog = new ActionPreviewDialog(Builder, resolveHandler))
					dialog.ShowDialog(FindForm());
			}
		}

		private void btnReferences_Click(object sender, EventArgs e)
		{
			if (Builder == null || Builder.Project == null)
				return;

			using (DynamicActionReferenceDialog dialog = new DynamicActionReferenceDialog(Builder.Project))
				dialog.ShowDialog(this);
		}
	}
}
