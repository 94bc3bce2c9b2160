using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Ralbevio.LannoRex.Update.Wpf.VisualStudio.Design.Four")]
