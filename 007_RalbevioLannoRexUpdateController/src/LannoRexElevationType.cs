namespace Ralbevio.LannoRex.Update.Controller.Design
{
    /// <summary>
    /// The elevation chosen in the new-setup dialog.
    /// </summary>
    internal enum LannoRexElevationType
    {
        ClientOnly,
        UACExpected,
        ServiceHostApp
    }
}
