using System;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Ralbevio.LannoRex.Update.Engine")]

namespace Ralbevio.LannoRex.Update
{
    internal static class AssemblyInfo
    {
        public const String CurrentVersion  = "1.0.0.12";
        public const String PublicKeyToken  = "56cb4e8edf3a64f4";
        public const String PublicKey       = "002400000480000094000000060200000024000052534131000400000100010093679691a4d8dfebd47976ff509ca18de09b2260c02c3c35773ea48dc489f66ff3ffc2679254978cecc378e3a79d3eaa0ba24418ab5b18cf0c25622875473f197b6403448a371c28c4aa6a5247b590921fb279fe784232ae26b4bce8644199f8da13fe0a6acacadc9cc13e83f80678c0b08e1fc600b1858b6de7e946f511d4bc";
    }
}
