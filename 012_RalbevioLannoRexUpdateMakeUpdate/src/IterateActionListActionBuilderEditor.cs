using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that runs an action list once for each item of a list.
	/// </summary>
	[PreserveVisibleNames]
	internal class IterateActionListActionBuilderEditor : SimpleActionBuilderEditor
	{
		public IterateActionListActionBuilderEditor()
		{
			AddTextBox("Action list:", "ActionListName");
			AddTextBox("List to iterate:", "ListToIterate");
			AddTextBox("Item shared property:", "ItemSPName");
		}

		protected override void OnActionUpdated()
		{
			((IterateActionListActionBuilder)Builder).Invalidate();
		}
	}
}
