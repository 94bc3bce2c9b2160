namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// The values of this assembly's attributes (AssemblyInfo.cs reaches them through its using
	/// of this namespace).
	/// </summary>
	internal static class AssemblyInfo
	{
		public const string Company = "Northwind Labs";
		public const string Copyright = "Copyright © Northwind Labs";
		public const string Product = "LannoRex Update";
		public const string Version = "6.0.0.113";
	}
}
