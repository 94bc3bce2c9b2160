namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// The licence a Director.Xml was written under (its type attribute).
	/// </summary>
	internal enum LicenseType
	{
		None,
		Limited,
		Subscription,
	}
}
