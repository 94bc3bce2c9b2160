using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// A place a project publishes its updates and Director.Xml to: a folder, an ftp or http(s)
	/// location, or the LannoRex server. Kept in the project file as a PublishLocation element.
	/// </summary>
	internal class PublishLocation
	{
		private string mUserName;
		private string mPassword;

		public PublishLocation()
		{
			UseKeepAlive = true;
		}

		/// <summary>
		/// The location as entered: a URL, or a folder path that may be relative to the project's
		/// action base directory.
		/// </summary>
		public string RawUploadDirectory { get; set; }

		/// <summary>
		/// Whether publishing goes to this location.
		/// </summary>
		public bool IsActive { get; set; }

		/// <summary>
		/// The access lists of updates published to the LannoRex server; null elsewhere.
		/// </summary>
		public ServerACLManager ServerACLManager { get; set; }

		/// <summary>
		/// Whether the user name and password are kept in the project file (the password
		/// encrypted for the current user); otherwise they last until the project is closed.
		/// </summary>
		public bool StoreCredentials { get; set; }

		public bool UseKeepAlive { get; set; }

		/// <summary>
		/// Whether publishing leaves the texts shared by all updates in Director.Xml as they are.
		/// </summary>
		public bool DoNotUpdateGlobalData { get; set; }

		/// <remarks>Every caller passes null for <paramref name="project"/>; credentials belong to the location.</remarks>
		public string GetUserName(UpdateProject project)
		{
			return mUserName;
		}

		public void SetUserName(string userName, UpdateProject project)
		{
			mUserName = userName;
		}

		public string GetPassword(UpdateProject project)
		{
			return mPassword;
		}

		public void SetPassword(string password, UpdateProject project)
		{
			mPassword = password;
		}

		public bool GetHasPassword()
		{
			return !string.IsNullOrEmpty(mPassword);
		}

		/// <summary>
		/// The location with a relative folder path resolved against the project.
		/// </summary>
		public string GetUploadDirectory(UpdateProject project)
		{
			if (project == null || string.IsNullOrEmpty(RawUploadDirectory) || RawUploadDirectory.Contains("://"))
				return RawUploadDirectory;
			return project.ReconstructPath(RawUploadDirectory);
		}

		public string GetDisplayText()
		{
			if (RawUploadDirectory == ServerLoginManager.PUBLISHLOCATION)
				return Resources.SubscriptionPublishLocation;
			return RawUploadDirectory;
		}

		/// <summary>
		/// The last part of the display text, such as the folder name.
		/// </summary>
		public string GetShortDisplayText()
		{
			string text = GetDisplayText().TrimEnd('/', '\\');
			return text.Substring(text.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
		}

		/// <summary>
		/// Reads the attributes of the PublishLocation element the reader is on, and leaves the
		/// reader there.
		/// </summary>
		public void LoadFromXml(XmlReader reader)
		{
			RawUploadDirectory = reader.GetAttribute("UploadDirectory");
			IsActive = XmlConvert.ToBoolean(reader.GetAttribute("IsActive"));
			UseKeepAlive = XmlConvert.ToBoolean(reader.GetAttribute("UseKeepAlive"));
			DoNotUpdateGlobalData = XmlConvert.ToBoolean(reader.GetAttribute("DoNotUpdateGlobalData"));
			StoreCredentials = XmlConvert.ToBoolean(reader.GetAttribute("StoreCredentials"));
			mUserName = reader.GetAttribute("UserName");
			string password = reader.GetAttribute("Password");
			if (!string.IsNullOrEmpty(password))
				mPassword = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(password), null, DataProtectionScope.CurrentUser));
			string accessMode = reader.GetAttribute("AccessMode");
			if (accessMode != null)
			{
				ServerACLManager = new ServerACLManager(this);
				ServerACLManager.Mode = (AccessMode)Enum.Parse(typeof(AccessMode), accessMode);
				foreach (string id in reader.GetAttribute("AccessLists").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
					ServerACLManager.Lists.Add(new ServerAccessList { Id = XmlConvert.ToInt64(id), IsSelected = true });
			}
		}

		/// <summary>
		/// Writes the PublishLocation element that <see cref="LoadFromXml"/> reads.
		/// </summary>
		public void SaveToXml(XmlWriter writer)
		{
			writer.WriteStartElement("PublishLocation");
			writer.WriteAttributeString("UploadDirectory", RawUploadDirectory);
			writer.WriteAttributeString("IsActive", XmlConvert.ToString(IsActive));
			writer.WriteAttributeString("UseKeepAlive", XmlConvert.ToString(UseKeepAlive));
			writer.WriteAttributeString("DoNotUpdateGlobalData", XmlConvert.ToString(DoNotUpdateGlobalData));
			writer.WriteAttributeString("StoreCredentials", XmlConvert.ToString(StoreCredentials));
			if (StoreCredentials)
			{
				writer.WriteAttributeString("UserName", mUserName);
				if (GetHasPassword())
					writer.WriteAttributeString("Password", Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(mPassword), null, DataProtectionScope.CurrentUser)));
			}
			if (ServerACLManager != null)
			{
				writer.WriteAttributeString("AccessMode", ServerACLManager.Mode.ToString());
				List<string> ids = new List<string>();
				foreach (ServerAccessList list in ServerACLManager.Lists)
					ids.Add(XmlConvert.ToString(list.Id));
				writer.WriteAttributeString("AccessLists", string.Join(" ", ids));
			}
			writer.WriteEndElement();
		}
	}
}
