using System.Runtime.CompilerServices;

// The tests drive the editor's forms (internal) as the program does.
[assembly: InternalsVisibleTo("Ralbevio.LannoRex.Update.Tests")]
