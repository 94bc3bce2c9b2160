using System.Runtime.CompilerServices;

// The WPF controls (003) drive the controller through its internal UI core and resources.
[assembly: InternalsVisibleTo("Ralbevio.LannoRex.Update.Wpf")]
[assembly: InternalsVisibleTo("Ralbevio.LannoRex.Update.Tests")]
