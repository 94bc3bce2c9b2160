using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Editor of the step that sets a shared property; which value row applies depends on the kind
	/// of value.
	/// </summary>
	[PreserveVisibleNames]
	internal class SetSharedPropertyActionBuilderEditor : SimpleActionBuilderEditor
	{
		public SetSharedPropertyActionBuilderEditor()
		{
			AddTextBox("Shared property:", "PropertyName");
			AddList<SetSharedPropertyValueType>("Kind of value:", "RealValueType");
			AddTextBox("Text:", "NewValue");
			AddNumber("Number:", "NewNumberValue", decimal.MinValue, decimal.MaxValue).DecimalPlaces = 2;
			AddTextBox("Date and time:", "NewDateTimeValue");
			AddList<TargetFolderBase>("Folder:", "NewValueDirectory");
		}

		protected override void OnActionUpdated()
		{
			((SetSharedPropertyActionBuilder)Builder).Invalidate();
		}
	}
}
