/*
 * Lets the user edit a step that installs an assembly in the global assembly cache. It supplies
 * the base GAC editor with this action's reference and with a label and tooltip for each reference
 * type, and adds a folder picker to the inherited controls. BindAction ties the assembly file name
 * text box and the folder to the current action. UnbindAction undoes that in reverse order. Every
 * change ends in a call to Builder.Invalidate.
 */
using System;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that installs an assembly in the global assembly cache: the assembly
	/// file and its folder, and the install reference the base editor shows.
	/// </summary>
	[PreserveVisibleNames]
	internal class InstallGacAssemblyActionBuilderEditor : GacActionBuilderEditor
	{
		/// <summary>
		/// Created once with the editor and reused for every action bound to it. BindAction points
		/// it at the current action's folder, and UnbindAction sets it back to null.
		/// </summary>
		private readonly TargetFolderEditor ctTargetFolder = new TargetFolderEditor { Dock = DockStyle.Bottom };

		public InstallGacAssemblyActionBuilderEditor()
		{
			Controls.Add(ctTargetFolder);
			Controls.Add(new Label { Text = "Assembly folder:", Dock = DockStyle.Bottom, AutoSize = true });
		}

		/// <summary>
		/// Hides the base Builder behind the concrete type. The cast throws InvalidCastException if
		/// the editor is given a builder of any other type.
		/// </summary>
		private new InstallGacAssemblyActionBuilder Builder
		{
			get { return (InstallGacAssemblyActionBuilder)base.Builder; }
		}

		protected override GacReferenceInfo ActionReference
		{
			get { return Builder.Action.Reference; }
		}

		protected override void InvalidateBuilder()
		{
			Builder.Invalidate();
		}

		/// <summary>
		/// Any value other than the three listed gives an empty label. GetReferenceTypeToolTip
		/// below instead falls back to the None description.
		/// </summary>
		protected override string GetReferenceTypeIdentityLabel(GacReferenceType type)
		{
			switch (type)
			{
				case GacReferenceType.File:
					return Resources.InstallGacAssembly_ReferenceIdentifierLabel_FilePath;
				case GacReferenceType.RegistryKey:
					return Resources.InstallGacAssembly_ReferenceIdentifierLabel_InstalledProgramKey;
				case GacReferenceType.AssemblyIdentity:
					return Resources.InstallGacAssembly_ReferenceIdentifierLabel_OpaqueString;
				default:
					return string.Empty;
			}
		}

		protected override string GetReferenceTypeToolTip(GacReferenceType type)
		{
			switch (type)
			{
				case GacReferenceType.File:
					return Resources.InstallGacAssembly_ReferenceTypeDescription_FilePath;
				case GacReferenceType.RegistryKey:
					return Resources.InstallGacAssembly_ReferenceTypeDescription_InstalledProgramKey;
				case GacReferenceType.AssemblyIdentity:
					return Resources.InstallGacAssembly_ReferenceTypeDescription_OpaqueString;
				default:
					return Resources.InstallGacAssembly_ReferenceTypeDescription_None;
			}
		}

		protected override void BindAction()
		{
			base.BindAction();
			// Runs after base.BindAction, so the inherited bindings exist first. The text box's
			// Text follows the action's AssemblyFileName property.
			AddActionBinding(txtAssembly, "Text", "AssemblyFileName");
			// The folder is assigned before the handler is attached, so the assignment itself
			// never reaches ctTargetFolder_TargetFolderUpdated.
			ctTargetFolder.TargetFolder = Builder.Action.TargetFolder;
			ctTargetFolder.TargetFolderUpdated += ctTargetFolder_TargetFolderUpdated;
		}

		protected override void UnbindAction()
		{
			// The handler is detached first, so the null assignment does not invalidate the
			// builder. Detaching also stops the += in BindAction from adding a second handler on
			// the next bind, which would call Invalidate twice per edit.
			ctTargetFolder.TargetFolderUpdated -= ctTargetFolder_TargetFolderUpdated;
			ctTargetFolder.TargetFolder = null;
			RemoveBinding(txtAssembly, "Text");
			// The base runs last, mirroring the order in BindAction.
			base.UnbindAction();
		}

		private void ctTargetFolder_TargetFolderUpdated(object sender, EventArgs e)
		{
			Builder.Invalidate();
		}

		protected override void OnActionUpdated()
		{
			Builder.Invalidate();
		}
	}
}
