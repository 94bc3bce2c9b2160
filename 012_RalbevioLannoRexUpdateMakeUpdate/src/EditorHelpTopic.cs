/*
 * Lists the help topics of the action editors, one member per topic, with values counting up from
 * zero in declaration order.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// The help topics of the action editors; (EditorHelpTopic)(-1) stands for no topic.
	/// </summary>
	internal enum EditorHelpTopic
	{
		/// <summary>
		/// BeginTransactionActionEditor is 0. Inserting or reordering members changes the value of
		/// every member after that point, while -1 stays outside the range.
		/// </summary>
		BeginTransactionActionEditor,
		CommentActionEditor,
		ComparedFolderActionEditor,
		CreateFileShortcutActionEditor,
		DeleteFilesActionEditor,
		DynamicActionEditor,
		ExecuteMsi2ActionEditor,
		FindServiceByNameActionEditor,
		FolderActionEditor,
		InsertXmlAttributeActionEditor,
		InsertXmlElementActionEditor,
		InstallFramework45ActionEditor,
		InstallFramework4ActionEditor,
		InstallFramework5ActionEditor,
		InstallFramework6ActionEditor,
		InstallFramework7ActionEditor,
		InstallServiceActionEditor,
		PatchFileActionEditor,
		PatchFolderActionEditor,
		ReadRegistryValueActionEditor,
		ReadXmlNodeTextActionEditor,
		ReplaceFilesOnRestartEditor,
		ReplacePublicKeyActionEditor,
		RestartWindowsActionEditor,
		RunActionListActionEditor,
		SetRegistryValuesActionEditor,
		SqlDbBeginTransactionActionEditor,
		SqlDbOpenConnectionActionEditor,
		StopServiceActionEditor,
		TransactedQueryActionEditor,
		TransactedStoredProcedureActionEditor,
	}
}
