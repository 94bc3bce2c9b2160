using System.Runtime.CompilerServices;

// The editor program (010) and the tests use the library's internal types; the tests also build
// packages with its internal package writer.
[assembly: InternalsVisibleTo("Ralbevio.LannoRex.Update.MakeUpdate.UI")]
[assembly: InternalsVisibleTo("Ralbevio.LannoRex.Update.Tests")]
// The server stand-in (stubs/LannoRexServer) writes Director.Xml with the library's code.
[assembly: InternalsVisibleTo("LannoRexServer")]
