using System.IO;
using System.Text;
using System.Xml;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// The build log of each published update, kept beside the project file (x.aup has x.aupl).
	/// Each entry is an UpdateLog element appended to the file; the file is created by the
	/// first entry and held open until <see cref="Close"/>.
	/// </summary>
	internal sealed class ProjectLogFile
	{
		private readonly string mFileName;
		private FileStream mStream;

		public ProjectLogFile(string projectFileName)
		{
			mFileName = projectFileName + "l";
			if (File.Exists(mFileName))
				mStream = open();
		}

		public bool IsEmpty
		{
			get { return mStream == null || mStream.Length == 0; }
		}

		/// <summary>
		/// Adds the log of an update, with the copy of the project it was built from when given.
		/// </summary>
		public void AppendUpdateLog(ProjectLogEntryId entryId, string log, byte[] projectCopyData)
		{
			if (mStream == null)
				mStream = open();
			mStream.Seek(0, SeekOrigin.End);
			XmlWriterSettings settings = new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Fragment, Encoding = new UTF8Encoding(false), Indent = true };
			using (XmlWriter writer = XmlWriter.Create(mStream, settings))
			{
				writer.WriteStartElement("UpdateLog");
				writer.WriteAttributeString("version", entryId.Version.ToString());
				writer.WriteAttributeString("postdate", XmlConvert.ToString(entryId.PostedDateUtc, XmlDateTimeSerializationMode.Utc));
				writer.WriteAttributeString("signature", entryId.Signature);
				writer.WriteElementString("Log", log);
				if (projectCopyData != null)
				{
					writer.WriteStartElement("ProjectCopy");
					writer.WriteBase64(projectCopyData, 0, projectCopyData.Length);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			mStream.Flush();
		}

		public void Close()
		{
			if (mStream != null)
			{
				mStream.Close();
				mStream = null;
			}
		}

		private FileStream open()
		{
			return new FileStream(mFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
		}
	}
}
