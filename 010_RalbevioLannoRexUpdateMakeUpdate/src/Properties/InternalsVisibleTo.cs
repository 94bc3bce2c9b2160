using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Ralbevio.LannoRex.Update.Tests")]
