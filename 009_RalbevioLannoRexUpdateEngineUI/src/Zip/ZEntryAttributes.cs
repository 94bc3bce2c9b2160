using System;

namespace Ralbevio.LannoRex.Update.Engine.UI.Zip
{
    /// <summary>
    /// The file attributes an entry keeps, stored as an Int32 from version 1.11. The values match
    /// FileAttributes.ReadOnly and FileAttributes.Hidden.
    /// </summary>
    [Flags]
    internal enum ZEntryAttributes
    {
        None = 0,
        ReadOnly = 1,
        Hidden = 2
    }
}
