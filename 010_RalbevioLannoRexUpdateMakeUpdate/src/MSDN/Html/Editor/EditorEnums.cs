/*
 * Option sets for the HTML editor, covering scroll bars, alignment, font sizes, headings, list
 * types, image alignment, measurement units and navigation targets.
 */
using System.Reflection;

namespace MSDN.Html.Editor
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum DisplayScrollBarOption
	{
		Yes = 0,
		No = 1,
		Auto = 2
	}

	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum HorizontalAlignOption
	{
		Default = 0,
		Left = 1,
		Center = 2,
		Right = 3
	}

	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum HtmlFontSize
	{
		/// <summary>
		/// Default is zero, and the seven named sizes run from 1 for xxSmall to 7 for xxLarge.
		/// </summary>
		Default = 0,
		xxSmall = 1,
		xSmall = 2,
		Small = 3,
		Medium = 4,
		Large = 5,
		xLarge = 6,
		xxLarge = 7
	}

	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum HtmlHeadingType
	{
		/// <summary>
		/// Heading levels start at 1, so each value equals its heading number and zero is not a
		/// member.
		/// </summary>
		H1 = 1,
		H2 = 2,
		H3 = 3,
		H4 = 4,
		H5 = 5
	}

	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum HtmlListType
	{
		Ordered = 0,
		Unordered = 1
	}

	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum ImageAlignOption
	{
		AbsBottom = 0,
		AbsMiddle = 1,
		Baseline = 2,
		Bottom = 3,
		Left = 4,
		Middle = 5,
		Right = 6,
		TextTop = 7,
		Top = 8
	}

	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum MeasurementOption
	{
		/// <summary>
		/// Unit for a size value: pixels, or a percentage.
		/// </summary>
		Pixel = 0,
		Percent = 1
	}

	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum NavigateActionOption
	{
		/// <summary>
		/// Default, at zero, sits alongside the explicit choice of a new window or the same window.
		/// </summary>
		Default = 0,
		NewWindow = 1,
		SameWindow = 2
	}

	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum VerticalAlignOption
	{
		Default = 0,
		Top = 1,
		Bottom = 2
	}
}
