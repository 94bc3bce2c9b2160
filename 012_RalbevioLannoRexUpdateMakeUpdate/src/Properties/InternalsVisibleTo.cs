using System.Runtime.CompilerServices;

// The tests build packages with the editor's internal package writer.
[assembly: InternalsVisibleTo("Ralbevio.LannoRex.Update.Tests")]
