using System.Runtime.CompilerServices;

// The editor program (010) and the tests use the library's internal types.
[assembly: InternalsVisibleTo("Ralbevio.LannoRex.Update.MakeUpdate.UI")]
[assembly: InternalsVisibleTo("Ralbevio.LannoRex.Update.Tests")]
