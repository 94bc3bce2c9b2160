/*
 * Keeps the update project's paths and helpers: it turns paths into a form relative to the action
 * base directory and back, creates new projects, loads saved ones, reports async progress and
 * cancellation, and caches the XML schema set. The action base directory is the explicit setting
 * if there is one, and otherwise the directory of the save location. Relative paths are found by
 * walking up the parents of the given path. They are rebuilt by combining with the base directory,
 * or with the current directory when there is none. Loading reads the whole locked file into
 * memory before parsing, and it closes the file only if loading fails.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using Csla;

using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Core.Design;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	internal sealed partial class UpdateProject : BusinessBase<UpdateProject>, IActionProject, IDisposable
	{
		#region Business Methods

		#region Helper Methods

		private static void copyAssemblyResources(string assemblyName, CultureInfo culture, string basePath, string buildPath)
		{
			string sourceDirectory = Path.Combine(basePath, culture.Name);
            if (Directory.Exists(sourceDirectory))
            {
				string resourceFileName = new AssemblyName(assemblyName).Name + ".resources.dll";
				string resourceFileFullPath = Path.Combine(sourceDirectory, resourceFileName);
                if (File.Exists(resourceFileFullPath))
                {
					string buildManagedDirectory = Path.Combine(buildPath, culture.Name);
                    if (!Directory.Exists(buildManagedDirectory))
                    {
                        Directory.CreateDirectory(buildManagedDirectory);
                    }
					File.Copy(resourceFileFullPath, Path.Combine(buildManagedDirectory, resourceFileName));
                }
            }
		}

		/// <summary>
		/// Encodes the logo as PNG and then as base64 text. Without a logo it returns an empty
		/// string, not null.
		/// </summary>
		private string getLogoImageString()
		{
			string ret;
			if (mUpdateLogoImage != null)
			{
				using (MemoryStream ms = new MemoryStream())
				{
					mUpdateLogoImage.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
					ret = Convert.ToBase64String(ms.ToArray());
				}
			}
			else
				ret = string.Empty;
			return ret;
		}

		/// <summary>
		/// Picks a label in order: a dynamic builder's description, then the last segment of its
		/// action class name; then a comment builder's description, even if empty; then
		/// DisplayText, then the palette display name, then the action's type name.
		/// </summary>
		private static string getBuilderDisplayText(ActionBuilder builder)
		{
            DynamicActionBuilder dynamicActionBuilder = builder as DynamicActionBuilder;
            if (dynamicActionBuilder != null)
            {
                if (!string.IsNullOrEmpty(dynamicActionBuilder.Description))
                    return dynamicActionBuilder.Description;
                string className = dynamicActionBuilder.GetActionClassName();
                if (!string.IsNullOrEmpty(className))
                {
                    // "A.B.MyAction" gives "MyAction". A name ending in a dot, such as "A.B.", has
                    // an empty last part, so the whole name is returned.
                    int dotIndex = className.LastIndexOf('.');
                    if (dotIndex >= 0)
                    {
                        string lastPart = className.Substring(dotIndex + 1);
                        if (!string.IsNullOrEmpty(lastPart))
                            return lastPart;
                    }
                    return className;
                }
            }
            CommentActionBuilder commentActionBuilder = builder as CommentActionBuilder;
            if (commentActionBuilder != null)
                return commentActionBuilder.Description;
            if (!string.IsNullOrEmpty(builder.DisplayText))
                return builder.DisplayText;
            // Asks the action's palette entry for a display name before falling back to the bare
            // type name.
            ActionPaletteItem paletteItem = new UpdateActionInfo(builder.Action.GetType()).CreatePaletteItem();
            if (!string.IsNullOrEmpty(paletteItem.DisplayName))
                return paletteItem.DisplayName;
            return builder.Action.GetType().Name;
        }

		#endregion

		/// <summary>
		/// The undo manager is created only after internal construction and validation, and it is
		/// bound to the finished project.
		/// </summary>
		public static UpdateProject NewUpdateProject(System.ComponentModel.ISynchronizeInvoke synchronizingObject)
		{
			UpdateProject ret = newUpdateProjectInternal(synchronizingObject);
			ret.mUndoManager = new ActionListsUndoManager(ret);
			return ret;
		}

		private void OnAsyncProgressChanged(
			int progressPercent)
		{
			OnAsyncProgressChanged(progressPercent, string.Empty);
		}

		private void OnAsyncProgressChanged(
			int progressPercent,
			string message)
		{
			this.OnAsyncProgressChanged(
				new System.ComponentModel.ProgressChangedEventArgs(progressPercent, message));
		}

		/// <summary>
		/// Raises the event on the calling thread. Nothing here marshals it through the
		/// synchronizing object.
		/// </summary>
		private void OnAsyncProgressChanged(
			System.ComponentModel.ProgressChangedEventArgs e)
		{
			if (AsyncProgressChanged != null)
			{
				AsyncProgressChanged(this, e);
			}
		}

		/// <summary>
		/// Throws AsyncCanceledException when the callback reports cancellation. Without a
		/// callback, work is never canceled here.
		/// </summary>
		private void checkAsyncCanceled()
		{
			if (mCancelCheckCallback != null && mCancelCheckCallback())
				throw new AsyncCanceledException();
		}

		private static UpdateProject newUpdateProjectInternal(System.ComponentModel.ISynchronizeInvoke synchronizingObject)
		{
			UpdateProject ret = new UpdateProject()
			{
				mApplicationName = "New Application",
				mAllowUncompressedFiles = true,
				mSynchronizingObject = synchronizingObject,
				mUseRichSummaries = true
			};
			// Dynamic actions start with the locked references their code template uses.
			ret.mDynamicActionAssemblyReferences.AddFrameworkAssembly(ret.mDynamicActionTargetFramework, "System", true);
			// Adds the engine assembly, which holds UpdateAction, as a locked reference alongside
			// System.
			ret.mDynamicActionAssemblyReferences.AddAssembly(typeof(Engine.Core.UpdateAction).Assembly, true);
			// Marking clean after the defaults are set means a new project does not start out
			// dirty; validation then runs on those defaults.
			ret.MarkClean();
			ret.Validate();
			return ret;
		}

		public string GetFullActionBaseDirectory()
		{
			return getActionBaseDirectory();
		}

		#region Base Directory Handling

		/// <summary>
		/// SaveLocation is resolved against the current directory first. An unsaved project gives
		/// an empty string, so the action base directory is also empty.
		/// </summary>
		private string getSaveDirectory()
		{
			if(!string.IsNullOrEmpty(SaveLocation))
				return Path.GetDirectoryName(Path.GetFullPath(SaveLocation));
			return string.Empty;
		}

		private string getActionBaseDirectory()
		{
			if (!string.IsNullOrEmpty(mActionBaseDirectory))
				return mActionBaseDirectory;
			else
				return getSaveDirectory();
		}

		public string GetRelativeOrAbsolutePath(string absolutePath)
		{
			return getRelativeOrAbsolutePathInternal(getActionBaseDirectory(), absolutePath);
		}

		public string ReconstructPath(string relativeOrAbsolutePath)
		{
			return reconstructPathInternal(getActionBaseDirectory(), relativeOrAbsolutePath);
		}

		#endregion

		#region interface IActionProject

		/// <summary>
		/// Both interface members forward to the public methods, so both routes use the same base
		/// directory.
		/// </summary>
		string IActionProject.GetRelativeOrAbsolutePath(string absolutePath) { return GetRelativeOrAbsolutePath(absolutePath); }

		string IActionProject.ReconstructPath(string relativeOrAbsolutePath) { return ReconstructPath(relativeOrAbsolutePath); }

		#endregion

		#region Internal stuff

		/// <summary>
		/// Example: base C:\Proj with C:\Proj\Files\a.dll walks up to C:\Proj, cuts 7 characters,
		/// drops the leading separator and returns Files\a.dll. A null or non-rooted path throws
		/// ArgumentException. An empty base, or a path outside the base, comes back unchanged.
		/// </summary>
		private static string getRelativeOrAbsolutePathInternal(string baseDirectory, string absolutePath)
		{
			if (absolutePath == null)
				absolutePath = string.Empty;
			if (!Path.IsPathRooted(absolutePath))
				throw new ArgumentException(Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.ArgumentException_PathNotAbsolute, "value");
			if (!string.IsNullOrEmpty(baseDirectory))
			{
				try
				{
					// normalize absolute path:
					string fullPath = Path.GetFullPath(absolutePath);

					// in any case:
					// 1) must have parts in common
					// 2) parts in common must ALL be directory names
					// 3) parts not in common must ALL be file/directory names

					if (fullPath.Length >= baseDirectory.Length)
					{
						// A parent matches only if its FullName equals baseDirectory, ignoring
						// case. A path shorter than the base cannot lie inside it.
						DirectoryInfo dirInfo = new DirectoryInfo(fullPath);

						// walk up the parent directories until the base directory is found:
						while (dirInfo != null && string.Compare(dirInfo.FullName, baseDirectory, StringComparison.OrdinalIgnoreCase) != 0)
							dirInfo = dirInfo.Parent;

						if (dirInfo != null)
						{
							// The match ignores case only, so fullPath begins with exactly
							// baseDirectory.Length characters that correspond to the base.
							fullPath = fullPath.Substring(baseDirectory.Length);
							if (fullPath.StartsWith(Path.DirectorySeparatorChar.ToString()))
								fullPath = fullPath.Substring(1);
							return fullPath;
						}
						else
						{
							// Returns the caller's text, not the normalized form.
							return absolutePath;
						}
					}
					else
					{
						return absolutePath;
					}
				}
				catch (ArgumentException) // source path has invalid characters for current file system
				{
					// A path that cannot be normalized is kept as given rather than failing the
					// caller.
					return absolutePath;
				}
				catch (IOException) // this is an invalid path
				{
					return absolutePath;
				}
				catch (System.Security.SecurityException) // user does not have required permissions
				{
					return absolutePath;
				}
				catch (NotSupportedException) // source path has invalid colon characters
				{
					return absolutePath;
				}
			}
			else
				return absolutePath;
		}

		/// <summary>
		/// Rooted input is returned unchanged. Relative input is combined with the base directory,
		/// or with the current directory when the base is empty, and ".." segments are not
		/// resolved. Null or empty input becomes the base directory itself. Any path error returns
		/// the input unchanged.
		/// </summary>
		private static string reconstructPathInternal(string baseDirectory, string relativeOrAbsolutePath)
		{
			if (relativeOrAbsolutePath == null)
				relativeOrAbsolutePath = string.Empty;
			try
			{
				if (Path.IsPathRooted(relativeOrAbsolutePath))
					return relativeOrAbsolutePath;
				else
				{
					try
					{
						if (!string.IsNullOrEmpty(baseDirectory))
							return Path.Combine(baseDirectory, relativeOrAbsolutePath);
						else
							return Path.Combine(Directory.GetCurrentDirectory(), relativeOrAbsolutePath);
					}
					catch (ArgumentException) // Path contains a bad character
					{
						return relativeOrAbsolutePath;
					}
					catch (PathTooLongException) // total absolute path length will be greater than 260
					{
						return relativeOrAbsolutePath;
					}
					catch (NotSupportedException) // path contains colon character
					{
						return relativeOrAbsolutePath;
					}
					catch (UnauthorizedAccessException) // caller does not have the required permission
					{
						return relativeOrAbsolutePath;
					}
				}
			}
			catch (ArgumentException) // value is a zero length string, is empty, contains only white space, or contains one or more invalid characters defined by the System.IO.Path.GetInvalidPathChars method.
			{
				return relativeOrAbsolutePath;
			}
		}

		#endregion

		#region Loading and Saving

		public static UpdateProject LoadUpdateProject(string loadLocation, System.ComponentModel.ISynchronizeInvoke synchronizingObject)
		{
			return LoadUpdateProject(loadLocation, synchronizingObject, null, null);
		}

		public static UpdateProject LoadUpdateProject(string loadLocation, System.ComponentModel.ISynchronizeInvoke synchronizingObject, LoadProjectCallback callback)
		{
			return LoadUpdateProject(loadLocation, synchronizingObject, callback, null);
		}

		public static UpdateProject LoadUpdateProject(string loadLocation, System.ComponentModel.ISynchronizeInvoke synchronizingObject, string keyPairPassword)
		{
			return LoadUpdateProject(loadLocation, synchronizingObject, null, keyPairPassword);
		}

		public static UpdateProject LoadUpdateProject(string loadLocation, System.ComponentModel.ISynchronizeInvoke synchronizingObject, LoadProjectCallback callback, string keyPairPassword)
		{
			UpdateProject retVal = null;
			// The lock is taken before reading and is handed to createFromStream with the project.
			LockedFile projectFile = new LockedFile(loadLocation, FileAccess.ReadWrite, false, false);
			try
			{
				using (MemoryStream ms = new MemoryStream())
				{
					using (Stream fileStream = projectFile.OpenReadableStream())
					{
						// Copies in 4096-byte chunks until Read returns 0, then rewinds so that
						// parsing starts at the first byte.
						byte[] buffer = new byte[4096];
						int read;
						while ((read = fileStream.Read(buffer, 0, buffer.Length)) != 0)
						{
							ms.Write(buffer, 0, read);
						}
						ms.Position = 0;
					}
					retVal = createFromStream(ms, projectFile, synchronizingObject, callback, keyPairPassword);
				}
			}
			catch (Exception)
			{
				// Releases the file lock on any failure, then rethrows with the original stack.
				projectFile.Close();
				throw;
			}
			return retVal;
		}

		#endregion

		/// <summary>
		/// Builds the set from three embedded schema resources on the first call, then returns the
		/// same cached static instance after that.
		/// </summary>
		private static System.Xml.Schema.XmlSchemaSet getProjectSchemaCollection()
		{
			if (mProjectSchemas == null)
			{
				mProjectSchemas = new System.Xml.Schema.XmlSchemaSet();
				mProjectSchemas.Add(System.Xml.Schema.XmlSchema.Read(typeof(UpdateProject).Assembly.GetManifestResourceStream("Ralbevio.LannoRex.Update.MakeUpdate.UpdateSchema.xsd"), null));
				mProjectSchemas.Add(System.Xml.Schema.XmlSchema.Read(typeof(UpdateProject).Assembly.GetManifestResourceStream("Ralbevio.LannoRex.Update.MakeUpdate.DirectorSchema.xsd"), null));
				mProjectSchemas.Add(System.Xml.Schema.XmlSchema.Read(typeof(UpdateProject).Assembly.GetManifestResourceStream("Ralbevio.LannoRex.Update.MakeUpdate.ProjectSchema.xsd"), null));
			}
			return mProjectSchemas;
		}	
		#endregion
	}
}
