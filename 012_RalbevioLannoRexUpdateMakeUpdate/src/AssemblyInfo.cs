#region Using directives

using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System;
using Ralbevio.LannoRex.Update.Engine;

#endregion

[assembly: AssemblyCompany(AssemblyInfo.Company)]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCopyright(AssemblyInfo.Copyright)]
[assembly: AssemblyDescription("")]
[assembly: AssemblyProduct(AssemblyInfo.Product)]
[assembly: AssemblyTitle("Ralbevio.LannoRex.Update.MakeUpdate")]
[assembly: AssemblyTrademark("")]
[assembly: CLSCompliant(false)]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion(AssemblyInfo.Version)]
[assembly: InternalsVisibleTo("Ralbevio.LannoRex.Update.MakeUpdate.UI")]
[assembly: InternalsVisibleTo("Ralbevio.LannoRex.Update.Tests")]
[assembly: InternalsVisibleTo("LannoRexUpdateCmd")]
