namespace Ralbevio.LannoRex.Update.Engine.UI
{
    /// <summary>
    /// The licence kind a package was built under, from update.xml's UpdateExecutable/@type
    /// ("limited", "trial"; anything else is Full).
    /// </summary>
    internal enum UpdateType
    {
        Full,
        Limited,
        Trial
    }
}
