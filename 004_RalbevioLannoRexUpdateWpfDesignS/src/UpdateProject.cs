/*
 * Builds an update project's settings in memory and writes them once to disk as XML. Construction
 * fixes an application ID and a fresh RSA key pair; callers then set locations, names, file
 * mappings and, if they choose, an assembly link before calling Save. Save picks a free file name
 * through MakeUnique, fills the placeholders in the ProjectTemplate resource with XML-escaped
 * values, and turns stored paths into paths relative to the project file's folder where it can. A
 * second Save on the same instance throws.
 */
using System;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.XPath;
using System.Text;
using System.Collections.Generic;
using System.IO;
using Ralbevio.LannoRex.Update.Wpf.Design.Shared.Properties;
using System.Globalization;
using System.Security.Permissions;

namespace Ralbevio.LannoRex.Update.Wpf.Design.Shared
{
    internal class UpdateProject
    {
        /// <summary>
        /// Runs the parameterless constructor first, so a random ID and a key pair are made, and
        /// then the given ID replaces the random one.
        /// </summary>
        public UpdateProject(Guid applicationId)
            : this()
        {
            mAppID = applicationId;
        }

        public UpdateProject()
        {
            mFileMappings = new List<string>();
            // mAppID has no initializer, so here it is always Guid.Empty and a new ID is always
            // generated.
            if (mAppID == Guid.Empty)
            {
                // No ID found, so generate new ID and project settings.
                mAppID = Guid.NewGuid();
            }
            using (RSACryptoServiceProvider provider = new RSACryptoServiceProvider())
            {
                // Passing true exports the private parameters too, so mKeyPair holds the full key
                // pair as an RSAKeyValue XML string.
                mKeyPair = provider.ToXmlString(true);
            }
        }

        private Guid mAppID;
        /// <summary>
        /// Written as the [LINKMODE] value; it stays "Direct" unless AddAssemblyInfoLink switches
        /// it to "AssemblyVersion".
        /// </summary>
        private string mVersionMode = "Direct";
        private string mKeyPair;
        private string mUpdateLocation;
        private string mPublishLocation;
        private string mProjectName;
        private string mUpdateTitleText;
        private List<string> mFileMappings;

        /// <summary>
        /// Empty means no linked assembly; an empty path is not rooted, so it reaches [LINKPATH]
        /// unchanged as an empty string.
        /// </summary>
        private string mLinkedAssemblyPath = "";
        /// <summary>
        /// Cleared by the first successful Save, after which any later Save throws.
        /// </summary>
        private bool mIsNew = true;

        public string UpdateLocation
        {
            get { return mUpdateLocation; }
            set { mUpdateLocation = value; }
        }

        public string PublishLocation
        {
            get { return mPublishLocation; }
            set { mPublishLocation = value; }
        }

        public string ProjectName
        {
            get { return mProjectName; }
            set { mProjectName = value; }
        }

        public string UpdateTitleText
        {
            set { mUpdateTitleText = value; }
        }

        /// <summary>
        /// Returns the live list, so callers add source file paths to it directly; each entry
        /// becomes one FileMappingInfo element on Save.
        /// </summary>
        public List<string> FileMappings
        {
            get { return mFileMappings; }
        }

        public string ApplicationID
        {
            get { return mAppID.ToString(); }
            // Throws FormatException if the string is not a valid GUID.
            set { mAppID = new Guid(value); }
        }

        public string PublicKey
        {
            // Builds the public half of the key by loading the full key pair and removing the six
            // private elements, which leaves Modulus and Exponent inside RSAKeyValue.
            get
            {
                if (mKeyPair.Length == 0)
                {
                    return "";
                }
                XmlDocument importDoc = new XmlDocument();
                importDoc.LoadXml(mKeyPair);
                XmlNode node = importDoc.SelectSingleNode("descendant::RSAKeyValue");
                node.RemoveChild(importDoc.SelectSingleNode("descendant::P"));
                node.RemoveChild(importDoc.SelectSingleNode("descendant::Q"));
                node.RemoveChild(importDoc.SelectSingleNode("descendant::DP"));
                node.RemoveChild(importDoc.SelectSingleNode("descendant::DQ"));
                node.RemoveChild(importDoc.SelectSingleNode("descendant::InverseQ"));
                node.RemoveChild(importDoc.SelectSingleNode("descendant::D"));
                return importDoc.DocumentElement.OuterXml;
            }
        }

        /// <summary>
        /// Records the project output path and switches the version mode, so the saved project
        /// takes its version from that assembly.
        /// </summary>
        internal void AddAssemblyInfoLink(string projOutputPath)
        {
            mVersionMode = "AssemblyVersion";
            mLinkedAssemblyPath = projOutputPath;
        }

        public string Save(string preferredPath)
        {
            return Save(preferredPath, true);
        }

        /// <summary>
        /// With makeNameUnique false an existing file at preferredPath is overwritten; the returned
        /// string is the path actually written.
        /// </summary>
        public string Save(string preferredPath, bool makeNameUnique)
        {
            string path;
            if (makeNameUnique)
            {
                path = MakeUnique(preferredPath, 0);
            }
            else
            {
                path = preferredPath;
            }
            if (mIsNew)
            {
                string template = Resources.ProjectTemplate;
                // XmlConvert gives the GUID in its hyphenated form, for example
                // 3f2504e0-4f89-11d3-9a0c-0305e82c3301.
                template = template.Replace("[APPID]", XmlConvert.ToString(mAppID));
                template = template.Replace("[APPNAME]", encodeForXml(mProjectName));
                template = template.Replace("[UPDATETITLETEXT]", encodeForXml(mUpdateTitleText));
                template = template.Replace("[KEYPAIR]", encodeForXml(mKeyPair));
                template = template.Replace("[PUBLISHLOCATION]", encodeForXml(mPublishLocation));
                template = template.Replace("[UPDATELOCATION]", encodeForXml(mUpdateLocation));
                // The file name without its extension is taken from the final path, so a name made
                // unique, such as project2, is the one recorded.
                template = template.Replace("[FILENAME]", encodeForXml(Path.GetFileNameWithoutExtension(path)));
                // Not escaped, because the value is always one of the two fixed words set in this
                // class.
                template = template.Replace("[LINKMODE]", mVersionMode);
                // Relative to the folder of the project file, so the link survives moving the
                // whole project tree.
                template = template.Replace("[LINKPATH]", encodeForXml(getRelativeOrAbsolutePath(path, mLinkedAssemblyPath)));
                if (mFileMappings.Count > 0)
                {
                    StringBuilder mappedFiles = new StringBuilder();
                    string xmlEntry = "<FileMappingInfo SourceFileName=\"{0}\" DestinationFileName=\"{1}\" />";
                    foreach (string mappedFile in mFileMappings)
                    {
                        // The source path is made relative to the project folder where possible,
                        // while the destination keeps only the file name, so C:\proj\bin\a.dll
                        // saved as C:\proj\app.xml gives SourceFileName bin\a.dll and
                        // DestinationFileName a.dll.
                        mappedFiles.AppendLine(String.Format(CultureInfo.InvariantCulture, xmlEntry, encodeForXml(getRelativeOrAbsolutePath(path, mappedFile)), encodeForXml(Path.GetFileName(mappedFile))));
                    }
                    template = template.Replace("[FILEMAPPINGS]", mappedFiles.ToString());
                }
                File.WriteAllText(path, template);
                // Set only after the write succeeds, so a Save that threw during writing can be
                // tried again.
                mIsNew = false;
            }
            else
            {
                throw new InvalidOperationException("Project is already saved");
            }
            return path;
        }

        /// <summary>
        /// Escapes text for XML by placing it as the text of a scratch element and writing out only
        /// that content, so "a&lt;b&amp;c" becomes "a&amp;lt;b&amp;amp;c".
        /// </summary>
        private static string encodeForXml(string data)
        {
            XmlDocument doc = new XmlDocument();
            XmlNode node;
            node = doc.AppendChild(doc.CreateElement("xml"));
            node.InnerText = data;
            using (StringWriter writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                XmlTextWriter xmlwriter = new XmlTextWriter(writer);
                node.WriteContentTo(xmlwriter);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Returns the path relative to the folder of baseDirectory when it can, either below that
        /// folder or through ..\ steps to a shared ancestor, and otherwise returns the path it was
        /// given.
        /// </summary>
        private static string getRelativeOrAbsolutePath(string baseDirectory, string absolutePath)
        {
            absolutePath = absolutePath ?? string.Empty;

            // Callers pass the project file path; an extension marks it as a file, so its
            // containing folder is used as the base.
            if (Path.HasExtension(baseDirectory))
            {
                // Change base directory from project/file
                // name to directory containing project file
                // to obtain the project's root directory
                baseDirectory = Path.GetDirectoryName(baseDirectory);
            }

            // Paths that are already relative are kept as they are, and a null becomes an empty
            // string.
            if (!Path.IsPathRooted(absolutePath))
            {
                return absolutePath;
            }

            if (!string.IsNullOrEmpty(baseDirectory))
            {
                try
                {
                    string returnPath = Path.GetFullPath(absolutePath);

                    DirectoryInfo dir = new DirectoryInfo(returnPath);
                    // Walks up from the file to check whether the base folder is one of its
                    // ancestors, comparing names case-insensitively.
                    while ((dir != null) && (string.Compare(dir.FullName, baseDirectory, StringComparison.OrdinalIgnoreCase) != 0))
                    {
                        dir = dir.Parent;
                    }
                    if (dir != null)
                    {
                        // Strips the base prefix and its separator, so C:\proj\bin\a.dll under
                        // base C:\proj gives bin\a.dll.
                        returnPath = returnPath.Substring(baseDirectory.Length);
                        if (returnPath.StartsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                        {
                            returnPath = returnPath.Substring(1);
                        }
                        return returnPath;
                    }

                    // If we haven't returned, check if the file is part of the base directory's vol
                    // calculate the number of '..\' to traverse
                    dir = new DirectoryInfo(absolutePath);
                    // Finds the nearest ancestor of the file whose full name begins the base path,
                    // to serve as the common ancestor.
                    while (dir != null)
                    {
                        if (baseDirectory.StartsWith(dir.FullName, StringComparison.Ordinal))
                        {
                            break;
                        }
                        dir = dir.Parent;
                    }

                    // When the only shared ancestor is the drive root, no relative path is built
                    // and the absolute path is returned.
                    if ((dir != null) && (dir.FullName != dir.Root.FullName))
                    {
                        string remainder = returnPath.Substring(dir.FullName.Length);
                        if (remainder.StartsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                        {
                            remainder = remainder.Substring(1);
                        }

                        DirectoryInfo nextPath = new DirectoryInfo(baseDirectory);
                        int count = 0;
                        // Counts how many levels the base folder sits below the common ancestor;
                        // each level becomes one ..\ step.
                        while ((nextPath != null) && (string.Compare(nextPath.FullName, dir.FullName, StringComparison.OrdinalIgnoreCase) != 0))
                        {
                            nextPath = nextPath.Parent;
                            count++;
                        }
                        if (nextPath != null)
                        {
                            returnPath = string.Empty;
                            for (int i = 0; i < count; i++)
                            {
                                returnPath = Path.Combine(returnPath, @"..\");
                            }
                            // Example: base C:\work\proj and file C:\work\lib\a.dll give ancestor
                            // C:\work, remainder lib\a.dll and count 1, so the result is
                            // ..\lib\a.dll.
                            returnPath = Path.Combine(returnPath, remainder);
                            return returnPath;
                        }
                    }
                    return absolutePath;
                }
                catch (ArgumentException)
                {
                    // Contains invalid path chars?
                    return absolutePath;
                }
                catch (IOException)
                {
                    // Drive letter can't be determined
                    return absolutePath;
                }
                catch (System.Security.SecurityException)
                {
                    // Caller does not have permission to access path
                    return absolutePath;
                }
                catch (NotSupportedException)
                {
                    // Path format is not supported
                    return absolutePath;
                }
            }
            else
            {
                return absolutePath;
            }
        }

        /// <summary>
        /// Recurses until it finds a path with no existing file, replacing a trailing counter in
        /// the name each time: if project.xml and project1.xml exist, a call with uniqueVar 0
        /// yields project1.xml and then project2.xml.
        /// </summary>
        internal static string MakeUnique(string preferredPath, int uniqueVar)
        {
            if (File.Exists(preferredPath))
            {
                string directory = Path.GetFileNameWithoutExtension(preferredPath);
                // Only a suffix equal to the current counter is stripped, so project1 becomes
                // project2 rather than project12.
                if (directory.EndsWith(uniqueVar.ToString(CultureInfo.InvariantCulture), StringComparison.Ordinal))
                {
                    directory = directory.Substring(0, directory.Length - uniqueVar.ToString(CultureInfo.InvariantCulture).Length);
                }
                uniqueVar++;
                directory = directory + uniqueVar.ToString(CultureInfo.InvariantCulture);
                string folder = Path.GetDirectoryName(preferredPath);
                // The directory part is kept, and the new name gets the original extension back.
                directory = Path.Combine(folder, String.Format(CultureInfo.InvariantCulture, "{0}{1}", directory, Path.GetExtension(preferredPath)));
                return MakeUnique(directory, uniqueVar);
            }
            else
            {
                return preferredPath;
            }
        }
    }
}
