using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    /// <summary>
    /// Keeps the pass code of a project's key pair for the current user, one file per application,
    /// encrypted for the user (ProtectedData).
    /// </summary>
    internal static class KeyPairPasswordHelper
    {
        /// <summary>
        /// The kept pass code, or an empty string.
        /// </summary>
        public static string GetPersisted(Guid applicationId)
        {
            string fileName = getFileName(applicationId);
            if (!File.Exists(fileName))
                return string.Empty;
            try
            {
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(File.ReadAllBytes(fileName), null, DataProtectionScope.CurrentUser));
            }
            catch (CryptographicException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// An empty pass code forgets the kept one.
        /// </summary>
        public static void Persist(Guid applicationId, string password)
        {
            string fileName = getFileName(applicationId);
            if (string.IsNullOrEmpty(password))
            {
                File.Delete(fileName);
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            File.WriteAllBytes(fileName, ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser));
        }

        private static string getFileName(Guid applicationId)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Northwind Labs", "LannoRex Update", "KeyPairs", applicationId.ToString("D") + ".key");
        }
    }
}
