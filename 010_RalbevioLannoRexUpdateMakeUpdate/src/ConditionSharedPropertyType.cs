/*
 * The kinds of value a shared condition property can hold: text or number.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	internal enum ConditionSharedPropertyType
	{
		String = 0,
		Number = 1
	}
}
