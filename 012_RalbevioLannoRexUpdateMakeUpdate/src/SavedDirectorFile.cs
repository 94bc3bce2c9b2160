using System;
using System.IO;
using System.Xml;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// The copy of the Director.Xml last published to a location, kept in the project file (as a
	/// DirectorFile element) so that a damaged directory at the location can be repaired.
	/// </summary>
	internal class SavedDirectorFile
	{
		private byte[] mData;

		public SavedDirectorFile(string uploadDirectory, UpdateDirectory directory)
		{
			UploadDirectory = uploadDirectory;
			Update(directory);
		}

		/// <summary>
		/// Reads the DirectorFile element the reader is on, and leaves the reader there.
		/// </summary>
		public SavedDirectorFile(XmlReader reader)
		{
			UploadDirectory = reader.GetAttribute("UploadDirectory");
			CreatedTimeUtc = XmlConvert.ToDateTime(reader.GetAttribute("CreatedTimeUtc"), XmlDateTimeSerializationMode.Utc);
			mData = Convert.FromBase64String(reader.GetAttribute("Data"));
		}

		public string UploadDirectory { get; private set; }

		public DateTime CreatedTimeUtc { get; private set; }

		public void Update(UpdateDirectory directory)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				directory.Save(stream, UploadDirectory == ServerLoginManager.PUBLISHLOCATION);
				mData = stream.ToArray();
			}
			CreatedTimeUtc = DateTime.UtcNow;
		}

		/// <summary>
		/// The saved Director.Xml (as it is published: with access lists on the LannoRex server only), for <see cref="UpdateDirectory.Load(Stream)"/>.
		/// </summary>
		public Stream GetDataStream()
		{
			return new MemoryStream(mData, false);
		}

		/// <summary>
		/// Writes the DirectorFile element that the reading constructor reads.
		/// </summary>
		public void SaveToXml(XmlWriter writer)
		{
			writer.WriteStartElement("DirectorFile");
			writer.WriteAttributeString("UploadDirectory", UploadDirectory);
			writer.WriteAttributeString("CreatedTimeUtc", XmlConvert.ToString(CreatedTimeUtc, XmlDateTimeSerializationMode.Utc));
			writer.WriteAttributeString("Data", Convert.ToBase64String(mData));
			writer.WriteEndElement();
		}
	}
}
