/*
 * Supplies the palette entries for actions. A shared base stores a category, a display name, a
 * description and an image, and each subclass fills them from the project's resources in a
 * parameterless constructor. The values are read once, when an entry is built, and the overrides
 * only return the stored fields, so an entry never changes afterwards. Entries that pass the same
 * category string fall into one category. Two XML entries also pass the same image.
 */
using System.Drawing;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// A palette entry whose category, texts and icon are resources, read when the entry is made.
	/// </summary>
	[PreserveVisibleNames]
	internal class ResourceActionPaletteItem : ActionPaletteItem
	{
		private readonly string mCategory;
		private readonly string mDisplayName;
		private readonly string mDescription;
		private readonly Image mImage;

		/// <summary>
		/// Protected, so only subclasses create entries. Nothing is checked: a null argument is
		/// stored and returned as it is. The argument order matters: display name and description
		/// are both strings, so swapping them still compiles and the mistake only shows in the
		/// palette.
		/// </summary>
		protected ResourceActionPaletteItem(string category, string displayName, string description, Image image)
		{
			mCategory = category;
			mDisplayName = displayName;
			mDescription = description;
			mImage = image;
		}

		public override string Category
		{
			get { return mCategory; }
		}

		public override string DisplayName
		{
			get { return mDisplayName; }
		}

		public override string Description
		{
			get { return mDescription; }
		}

		/// <summary>
		/// Returns the same Image instance on every call, so the entry keeps its image for its
		/// whole lifetime.
		/// </summary>
		public override Image Image
		{
			get { return mImage; }
		}
	}

	/// <summary>
	/// First of four entries under ActionCategory_Database. Each subclass passes category, display
	/// text, description and image in the order the base constructor expects.
	/// </summary>
	[PreserveVisibleNames]
	internal class BeginTransactionActionPaletteItem : ResourceActionPaletteItem
	{
		public BeginTransactionActionPaletteItem()
			: base(Resources.ActionCategory_Database, Resources.BeginTransactionAction_UIDisplayText, Resources.BeginTransactionAction_UIDescription, Resources.BeginTransactionAction)
		{
		}
	}

	/// <summary>
	/// Database entry; like every entry here, it reads its resources again each time an instance is
	/// made.
	/// </summary>
	[PreserveVisibleNames]
	internal class CommitTransactionActionPaletteItem : ResourceActionPaletteItem
	{
		public CommitTransactionActionPaletteItem()
			: base(Resources.ActionCategory_Database, Resources.CommitTransactionAction_UIDisplayText, Resources.CommitTransactionAction_UIDescription, Resources.CommitTransactionAction)
		{
		}
	}

	/// <summary>
	/// Database entry. The entries hold no reference to one another, so grouping depends only on
	/// the shared category string.
	/// </summary>
	[PreserveVisibleNames]
	internal class TransactedQueryActionPaletteItem : ResourceActionPaletteItem
	{
		public TransactedQueryActionPaletteItem()
			: base(Resources.ActionCategory_Database, Resources.TransactedQueryAction_UIDisplayText, Resources.TransactedQueryAction_UIDescription, Resources.TransactedQueryAction)
		{
		}
	}

	/// <summary>
	/// Last of the ActionCategory_Database entries.
	/// </summary>
	[PreserveVisibleNames]
	internal class TransactedStoredProcedureActionPaletteItem : ResourceActionPaletteItem
	{
		public TransactedStoredProcedureActionPaletteItem()
			: base(Resources.ActionCategory_Database, Resources.TransactedStoredProcedureAction_UIDisplayText, Resources.TransactedStoredProcedureAction_UIDescription, Resources.TransactedStoredProcedureAction)
		{
		}
	}

	/// <summary>
	/// First of six entries under ActionCategory_SqlDb. This category string is separate from
	/// ActionCategory_Database, even where action names overlap.
	/// </summary>
	[PreserveVisibleNames]
	internal class SqlDbOpenConnectionActionPaletteItem : ResourceActionPaletteItem
	{
		public SqlDbOpenConnectionActionPaletteItem()
			: base(Resources.ActionCategory_SqlDb, Resources.SqlDbOpenConnectionAction_UIDisplayText, Resources.SqlDbOpenConnectionAction_UIDescription, Resources.SqlDbOpenConnectionAction)
		{
		}
	}

	/// <summary>
	/// SqlDb entry; like all six SqlDb entries, its image resource has the same name as its text
	/// prefix.
	/// </summary>
	[PreserveVisibleNames]
	internal class SqlDbCloseConnectionActionPaletteItem : ResourceActionPaletteItem
	{
		public SqlDbCloseConnectionActionPaletteItem()
			: base(Resources.ActionCategory_SqlDb, Resources.SqlDbCloseConnectionAction_UIDisplayText, Resources.SqlDbCloseConnectionAction_UIDescription, Resources.SqlDbCloseConnectionAction)
		{
		}
	}

	/// <summary>
	/// Separate from BeginTransactionActionPaletteItem: it has a different category, texts and
	/// image, so the two share no values.
	/// </summary>
	[PreserveVisibleNames]
	internal class SqlDbBeginTransactionActionPaletteItem : ResourceActionPaletteItem
	{
		public SqlDbBeginTransactionActionPaletteItem()
			: base(Resources.ActionCategory_SqlDb, Resources.SqlDbBeginTransactionAction_UIDisplayText, Resources.SqlDbBeginTransactionAction_UIDescription, Resources.SqlDbBeginTransactionAction)
		{
		}
	}

	/// <summary>
	/// SqlDb entry, separate from CommitTransactionActionPaletteItem in the same way.
	/// </summary>
	[PreserveVisibleNames]
	internal class SqlDbCommitTransactionActionPaletteItem : ResourceActionPaletteItem
	{
		public SqlDbCommitTransactionActionPaletteItem()
			: base(Resources.ActionCategory_SqlDb, Resources.SqlDbCommitTransactionAction_UIDisplayText, Resources.SqlDbCommitTransactionAction_UIDescription, Resources.SqlDbCommitTransactionAction)
		{
		}
	}

	/// <summary>
	/// SqlDb entry with its own set of resources.
	/// </summary>
	[PreserveVisibleNames]
	internal class SqlDbRunQueryActionPaletteItem : ResourceActionPaletteItem
	{
		public SqlDbRunQueryActionPaletteItem()
			: base(Resources.ActionCategory_SqlDb, Resources.SqlDbRunQueryAction_UIDisplayText, Resources.SqlDbRunQueryAction_UIDescription, Resources.SqlDbRunQueryAction)
		{
		}
	}

	/// <summary>
	/// Last of the ActionCategory_SqlDb entries.
	/// </summary>
	[PreserveVisibleNames]
	internal class SqlDbBackupDatabaseActionPaletteItem : ResourceActionPaletteItem
	{
		public SqlDbBackupDatabaseActionPaletteItem()
			: base(Resources.ActionCategory_SqlDb, Resources.SqlDbBackupDatabaseAction_UIDisplayText, Resources.SqlDbBackupDatabaseAction_UIDescription, Resources.SqlDbBackupDatabaseAction)
		{
		}
	}

	/// <summary>
	/// First of four ActionCategory_Update entries. Its image resource has an Icon suffix that its
	/// text resources lack.
	/// </summary>
	[PreserveVisibleNames]
	internal class CommentActionPaletteItem : ResourceActionPaletteItem
	{
		public CommentActionPaletteItem()
			: base(Resources.ActionCategory_Update, Resources.CommentAction_UIDisplayText, Resources.CommentAction_UIDescription, Resources.CommentActionIcon)
		{
		}
	}

	/// <summary>
	/// Update entry whose image resource name matches its text prefix.
	/// </summary>
	[PreserveVisibleNames]
	internal class DynamicActionPaletteItem : ResourceActionPaletteItem
	{
		public DynamicActionPaletteItem()
			: base(Resources.ActionCategory_Update, Resources.DynamicAction_UIDisplayText, Resources.DynamicAction_UIDescription, Resources.DynamicAction)
		{
		}
	}

	[PreserveVisibleNames]
	internal class PreventApplicationRestartActionPaletteItem : ResourceActionPaletteItem
	{
		public PreventApplicationRestartActionPaletteItem()
			: base(Resources.ActionCategory_Update, Resources.PreventApplicationRestartAction_UIDisplayText, Resources.PreventApplicationRestartAction_UIDescription, Resources.PreventApplicationRestartActionIcon)
		{
		}
	}

	/// <summary>
	/// Last Update entry. Its image resource leaves out the Action part of the text prefix.
	/// </summary>
	[PreserveVisibleNames]
	internal class ReplacePublicKeyActionPaletteItem : ResourceActionPaletteItem
	{
		public ReplacePublicKeyActionPaletteItem()
			: base(Resources.ActionCategory_Update, Resources.ReplacePublicKeyAction_UIDisplayText, Resources.ReplacePublicKeyAction_UIDescription, Resources.ReplacePublicKey)
		{
		}
	}

	/// <summary>
	/// First of nine ActionCategory_FilesAndFolders entries, the largest group in this file.
	/// </summary>
	[PreserveVisibleNames]
	internal class FolderActionPaletteItem : ResourceActionPaletteItem
	{
		public FolderActionPaletteItem()
			: base(Resources.ActionCategory_FilesAndFolders, Resources.FolderAction_UIDisplayText, Resources.FolderAction_UIDescription, Resources.FolderActionIcon)
		{
		}
	}

	[PreserveVisibleNames]
	internal class MassFileActionPaletteItem : ResourceActionPaletteItem
	{
		public MassFileActionPaletteItem()
			: base(Resources.ActionCategory_FilesAndFolders, Resources.MassFileAction_UIDisplayText, Resources.MassFileAction_UIDescription, Resources.MassFileActionIcon)
		{
		}
	}

	[PreserveVisibleNames]
	internal class CopyFolderContentsActionPaletteItem : ResourceActionPaletteItem
	{
		public CopyFolderContentsActionPaletteItem()
			: base(Resources.ActionCategory_FilesAndFolders, Resources.CopyFolderContentsAction_UIDisplayText, Resources.CopyFolderContentsAction_UIDescription, Resources.CopyFolderContentsActionIcon)
		{
		}
	}

	/// <summary>
	/// Its image resource has no Icon suffix, unlike most folder entries around it.
	/// </summary>
	[PreserveVisibleNames]
	internal class ComparedFolderActionPaletteItem : ResourceActionPaletteItem
	{
		public ComparedFolderActionPaletteItem()
			: base(Resources.ActionCategory_FilesAndFolders, Resources.ComparedFolderAction_UIDisplayText, Resources.ComparedFolderAction_UIDescription, Resources.ComparedFolderAction)
		{
		}
	}

	[PreserveVisibleNames]
	internal class ReplaceFilesOnRestartActionPaletteItem : ResourceActionPaletteItem
	{
		public ReplaceFilesOnRestartActionPaletteItem()
			: base(Resources.ActionCategory_FilesAndFolders, Resources.ReplaceFilesOnRestartAction_UIDisplayText, Resources.ReplaceFilesOnRestartAction_UIDescription, Resources.ReplaceFilesOnRestartActionIcon)
		{
		}
	}

	[PreserveVisibleNames]
	internal class CreateFolderActionPaletteItem : ResourceActionPaletteItem
	{
		public CreateFolderActionPaletteItem()
			: base(Resources.ActionCategory_FilesAndFolders, Resources.CreateFolderAction_UIDisplayText, Resources.CreateFolderAction_UIDescription, Resources.CreateFolderActionIcon)
		{
		}
	}

	[PreserveVisibleNames]
	internal class DeleteFolderActionPaletteItem : ResourceActionPaletteItem
	{
		public DeleteFolderActionPaletteItem()
			: base(Resources.ActionCategory_FilesAndFolders, Resources.DeleteFolderAction_UIDisplayText, Resources.DeleteFolderAction_UIDescription, Resources.DeleteFolderActionIcon)
		{
		}
	}

	/// <summary>
	/// The file patch entry, followed by the folder patch entry; each has its own texts and image.
	/// </summary>
	[PreserveVisibleNames]
	internal class PatchFileActionPaletteItem : ResourceActionPaletteItem
	{
		public PatchFileActionPaletteItem()
			: base(Resources.ActionCategory_FilesAndFolders, Resources.PatchFileAction_UIDisplayText, Resources.PatchFileAction_UIDescription, Resources.PatchFileActionIcon)
		{
		}
	}

	[PreserveVisibleNames]
	internal class PatchFolderActionPaletteItem : ResourceActionPaletteItem
	{
		public PatchFolderActionPaletteItem()
			: base(Resources.ActionCategory_FilesAndFolders, Resources.PatchFolderAction_UIDisplayText, Resources.PatchFolderAction_UIDescription, Resources.PatchFolderActionIcon)
		{
		}
	}

	/// <summary>
	/// First of four ActionCategory_OperatingSystem entries.
	/// </summary>
	[PreserveVisibleNames]
	internal class CreateFileShortcutActionPaletteItem : ResourceActionPaletteItem
	{
		public CreateFileShortcutActionPaletteItem()
			: base(Resources.ActionCategory_OperatingSystem, Resources.CreateFileShortcutAction_UIDisplayText, Resources.CreateFileShortcutAction_UIDescription, Resources.CreateFileShortcutAction)
		{
		}
	}

	[PreserveVisibleNames]
	internal class ExecuteMsiActionPaletteItem : ResourceActionPaletteItem
	{
		public ExecuteMsiActionPaletteItem()
			: base(Resources.ActionCategory_OperatingSystem, Resources.ExecuteMsiAction_UIDisplayText, Resources.ExecuteMsiAction_UIDescription, Resources.ExecuteMsiActionIcon)
		{
		}
	}

	[PreserveVisibleNames]
	internal class RestartWindowsActionPaletteItem : ResourceActionPaletteItem
	{
		public RestartWindowsActionPaletteItem()
			: base(Resources.ActionCategory_OperatingSystem, Resources.RestartWindowsAction_UIDisplayText, Resources.RestartWindowsAction_UIDescription, Resources.RestartWindowsActionIcon)
		{
		}
	}

	[PreserveVisibleNames]
	internal class RunCommandLineActionPaletteItem : ResourceActionPaletteItem
	{
		public RunCommandLineActionPaletteItem()
			: base(Resources.ActionCategory_OperatingSystem, Resources.RunCommandLineAction_UIDisplayText, Resources.RunCommandLineAction_UIDescription, Resources.RunCommandLineActionIcon)
		{
		}
	}

	/// <summary>
	/// First of three ActionCategory_Registry entries. Both delete entries use image resources
	/// without the Action part.
	/// </summary>
	[PreserveVisibleNames]
	internal class DeleteRegistryKeyActionPaletteItem : ResourceActionPaletteItem
	{
		public DeleteRegistryKeyActionPaletteItem()
			: base(Resources.ActionCategory_Registry, Resources.DeleteRegistryKeyAction_UIDisplayText, Resources.DeleteRegistryKeyAction_UIDescription, Resources.DeleteRegistryKey)
		{
		}
	}

	[PreserveVisibleNames]
	internal class DeleteRegistryValuesActionPaletteItem : ResourceActionPaletteItem
	{
		public DeleteRegistryValuesActionPaletteItem()
			: base(Resources.ActionCategory_Registry, Resources.DeleteRegistryValuesAction_UIDisplayText, Resources.DeleteRegistryValuesAction_UIDescription, Resources.DeleteRegistryValues)
		{
		}
	}

	/// <summary>
	/// Last Registry entry; its image resource has the Icon suffix.
	/// </summary>
	[PreserveVisibleNames]
	internal class ReadRegistryValueActionPaletteItem : ResourceActionPaletteItem
	{
		public ReadRegistryValueActionPaletteItem()
			: base(Resources.ActionCategory_Registry, Resources.ReadRegistryValueAction_UIDisplayText, Resources.ReadRegistryValueAction_UIDescription, Resources.ReadRegistryValueActionIcon)
		{
		}
	}

	/// <summary>
	/// First of three ActionCategory_Xml entries. It passes the same SetXmlValue image as
	/// InsertXmlElementActionPaletteItem.
	/// </summary>
	[PreserveVisibleNames]
	internal class InsertXmlAttributeActionPaletteItem : ResourceActionPaletteItem
	{
		public InsertXmlAttributeActionPaletteItem()
			: base(Resources.ActionCategory_Xml, Resources.InsertXmlAttributeAction_UIDisplayText, Resources.InsertXmlAttributeAction_UIDescription, Resources.SetXmlValue)
		{
		}
	}

	/// <summary>
	/// Shares its category and image with the previous entry; only its texts differ.
	/// </summary>
	[PreserveVisibleNames]
	internal class InsertXmlElementActionPaletteItem : ResourceActionPaletteItem
	{
		public InsertXmlElementActionPaletteItem()
			: base(Resources.ActionCategory_Xml, Resources.InsertXmlElementAction_UIDisplayText, Resources.InsertXmlElementAction_UIDescription, Resources.SetXmlValue)
		{
		}
	}

	/// <summary>
	/// The only Xml entry with an image of its own.
	/// </summary>
	[PreserveVisibleNames]
	internal class ReadXmlNodeTextActionPaletteItem : ResourceActionPaletteItem
	{
		public ReadXmlNodeTextActionPaletteItem()
			: base(Resources.ActionCategory_Xml, Resources.ReadXmlNodeTextAction_UIDisplayText, Resources.ReadXmlNodeTextAction_UIDescription, Resources.ReadXmlNodeTextActionIcon)
		{
		}
	}

	/// <summary>
	/// First of three ActionCategory_DotNet entries.
	/// </summary>
	[PreserveVisibleNames]
	internal class InstallFramework4ActionPaletteItem : ResourceActionPaletteItem
	{
		public InstallFramework4ActionPaletteItem()
			: base(Resources.ActionCategory_DotNet, Resources.InstallFramework4Action_UIDisplayText, Resources.InstallFramework4Action_UIDescription, Resources.InstallFramework4Action)
		{
		}
	}

	[PreserveVisibleNames]
	internal class InstallGacAssemblyActionPaletteItem : ResourceActionPaletteItem
	{
		public InstallGacAssemblyActionPaletteItem()
			: base(Resources.ActionCategory_DotNet, Resources.InstallGacAssemblyAction_UIDisplayText, Resources.InstallGacAssemblyAction_UIDescription, Resources.InstallGacAssembly)
		{
		}
	}

	[PreserveVisibleNames]
	internal class RegisterAssemblyActionPaletteItem : ResourceActionPaletteItem
	{
		public RegisterAssemblyActionPaletteItem()
			: base(Resources.ActionCategory_DotNet, Resources.RegisterAssemblyAction_UIDisplayText, Resources.RegisterAssemblyAction_UIDescription, Resources.RegisterAssemblyActionIcon)
		{
		}
	}

	/// <summary>
	/// The only entry under ActionCategory_LibraryRegistration.
	/// </summary>
	[PreserveVisibleNames]
	internal class InstallLibraryActionPaletteItem : ResourceActionPaletteItem
	{
		public InstallLibraryActionPaletteItem()
			: base(Resources.ActionCategory_LibraryRegistration, Resources.InstallLibraryAction_UIDisplayText, Resources.InstallLibraryAction_UIDescription, Resources.InstallLibrary)
		{
		}
	}

	/// <summary>
	/// The only entry under ActionCategory_SharedProperties.
	/// </summary>
	[PreserveVisibleNames]
	internal class SetSharedPropertyActionPaletteItem : ResourceActionPaletteItem
	{
		public SetSharedPropertyActionPaletteItem()
			: base(Resources.ActionCategory_SharedProperties, Resources.SetSharedPropertyAction_UIDisplayText, Resources.SetSharedPropertyAction_UIDescription, Resources.SetSharedProperty)
		{
		}
	}
}
