using System;
using System.Drawing;

namespace Ralbevio.LannoRex.Update.Engine.Core.Design
{
	/// <summary>
	/// Design-time owner of one <see cref="UpdateAction"/>: keeps its display text, description and
	/// validation state, opens its editor and prepares it for a build. This class is itself the
	/// builder of actions that name no builder of their own.
	/// </summary>
	[Serializable()]
	public class ActionBuilder
	{
		private UpdateAction mAction;
		private string mDisplayText;
		private string mDescription;
		private Image mImage;
		private ValidationErrorCollection mValidationErrors = new ValidationErrorCollection();

		[field: NonSerialized()]
		public event EventHandler IsValidChanged;
		[field: NonSerialized()]
		public event EventHandler ValidationErrorsChanged;
		[field: NonSerialized()]
		public event EventHandler DisplayTextChanged;
		[field: NonSerialized()]
		public event EventHandler ImageChanged;
		[field: NonSerialized()]
		public event EventHandler DescriptionChanged;
		[field: NonSerialized()]
		public event EventHandler ActionChanged;

		public ActionBuilder()
		{
		}

		public UpdateAction Action
		{
			get { return mAction; }
		}

		/// <summary>
		/// Short text that shows the action in a list; empty lets the list show the palette name.
		/// </summary>
		public string DisplayText
		{
			get { return mDisplayText; }
			set
			{
				if (mDisplayText != value)
				{
					mDisplayText = value;
					raise(DisplayTextChanged);
				}
			}
		}

		/// <summary>
		/// The user's own text for the action.
		/// </summary>
		public string Description
		{
			get { return mDescription; }
			set
			{
				if (mDescription != value)
				{
					mDescription = value;
					raise(DescriptionChanged);
				}
			}
		}

		/// <summary>
		/// Image of this one action; null lets the list show the palette image.
		/// </summary>
		public Image Image
		{
			get { return mImage; }
			protected set
			{
				if (mImage != value)
				{
					mImage = value;
					raise(ImageChanged);
				}
			}
		}

		public bool IsValid
		{
			get { return mValidationErrors.Count == 0; }
		}

		public ValidationErrorCollection ValidationErrors
		{
			get { return mValidationErrors; }
		}

		/// <summary>
		/// Takes the action to build; a new action gets its defaults, an existing one is read.
		/// </summary>
		public void Initialize(UpdateAction action, bool isNew)
		{
			if (action == null)
				throw new ArgumentNullException("action");

			mAction = action;
			if (isNew)
				InitializeNewAction();
			else
				InitializeExistingAction();
		}

		protected virtual void InitializeNewAction()
		{
		}

		protected virtual void InitializeExistingAction()
		{
		}

		/// <summary>
		/// Collects the action's errors afresh through <see cref="ValidateActionCore"/>.
		/// </summary>
		public void ValidateAction()
		{
			bool wasValid = IsValid;
			ValidationErrorCollection errors = new ValidationErrorCollection();
			ValidateActionCore(errors);
			mValidationErrors = errors;
			raise(ValidationErrorsChanged);
			if (wasValid != IsValid)
				raise(IsValidChanged);
		}

		protected virtual void ValidateActionCore(ValidationErrorCollection errors)
		{
		}

		/// <summary>
		/// Tells the lists holding this builder that its action changed.
		/// </summary>
		public void SetActionDirty()
		{
			ValidateAction();
			OnActionChanged(EventArgs.Empty);
		}

		protected virtual void OnActionChanged(EventArgs e)
		{
			EventHandler handler = ActionChanged;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Shows the action's editor through the <see cref="IWindowsFormsActionEditorService"/> that
		/// the provider offers; this builder shows the <see cref="DefaultActionEditor"/>.
		/// </summary>
		public virtual void StartEditingAction(IServiceProvider provider)
		{
			if (provider == null)
				return;

			IWindowsFormsActionEditorService editorService = provider.GetService(typeof(IWindowsFormsActionEditorService)) as IWindowsFormsActionEditorService;
			if (editorService != null)
				editorService.ShowControl(new DefaultActionEditor { Builder = this });
		}

		/// <summary>
		/// Changes the action for the package being built (files into the build directory and the like).
		/// </summary>
		public virtual void PrepareForBuild(BuildContext context)
		{
		}

		/// <summary>
		/// Undoes what <see cref="PrepareForBuild"/> changed on the action.
		/// </summary>
		public virtual void CleanupAfterBuild(BuildContext context)
		{
		}

		private void raise(EventHandler handler)
		{
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}
