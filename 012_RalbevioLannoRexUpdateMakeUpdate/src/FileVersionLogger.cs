/*
 * Formats version details of a file for logging. For a file whose extension is exactly ".exe" or
 * ".dll" it returns "(assembly/file)", built from the published assembly version and the Windows
 * file version. Either part reads "none" when it cannot be read, and a null or other file gives an
 * empty string.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Globalization;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	internal class FileVersionLogger
	{
		public static string VersionInfo(FileInfo info)
		{
			if (info == null)
				return string.Empty;

			// Speciell läsning av versions information i exekverbara och bibliotekfiler
			if (info.Extension == ".exe" || info.Extension == ".dll")
			{
				string assemblyVersion = "none";
				string windowsVersion = "none";
				Version tmpVer = AssemblyVersionFinder.ReadPublishAssemblyVersionFromFile(info.FullName);
				if (tmpVer != null)
				{
					assemblyVersion = tmpVer.ToString();
				}
				// A missing file leaves the file version as "none"; other exceptions from the
				// lookup propagate.
				try
				{
					FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(info.FullName);
					if (fvi != null)
						windowsVersion = (fvi.FileVersion ?? string.Empty).Trim();
				}
				catch (FileNotFoundException)
				{
				}

				return string.Format(CultureInfo.CurrentCulture, "({0}/{1})", assemblyVersion, windowsVersion);
			}
			return string.Empty;
		}
	}
}
