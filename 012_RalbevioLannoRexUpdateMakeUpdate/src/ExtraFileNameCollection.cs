using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// The full file names of a project's extra files or of its custom UI's dependencies, which
	/// a build copies. A file that does not exist is a broken rule. Any change marks the
	/// collection dirty and validates it again, unless validation is suspended.
	/// </summary>
	internal class ExtraFileNameCollection : BindingList<string>
	{
		private readonly List<string> mBrokenRules = new List<string>();
		private bool mIsDirty;
		private bool mValidationSuspended;

		public bool IsDirty
		{
			get { return mIsDirty; }
		}

		public bool IsValid
		{
			get { return mBrokenRules.Count == 0; }
		}

		/// <summary>
		/// The description of each broken rule.
		/// </summary>
		public IList<string> BrokenRules
		{
			get { return mBrokenRules.AsReadOnly(); }
		}

		public void MarkClean()
		{
			mIsDirty = false;
		}

		public void SuspendValidation()
		{
			mValidationSuspended = true;
		}

		public void ResumeValidation()
		{
			mValidationSuspended = false;
			Validate(false);
		}

		/// <param name="force">Whether to validate also while validation is suspended.</param>
		public void Validate(bool force)
		{
			if (mValidationSuspended && !force)
				return;
			mBrokenRules.Clear();
			foreach (string fileName in this)
			{
				if (!File.Exists(fileName))
					mBrokenRules.Add(string.Format(CultureInfo.CurrentCulture, Resources.FolderActionBuilder_MissingFiles, fileName));
			}
		}

		protected override void OnListChanged(ListChangedEventArgs e)
		{
			mIsDirty = true;
			Validate(false);
			base.OnListChanged(e);
		}
	}
}
