/*
 * Encrypts and decrypts strings with a key and vector taken from the SHA-384 hash of a password,
 * producing Base64 text, and also orders target folder bases for display. A password set by the
 * constructor, or by a two-argument Encrypt or Decrypt, stays in the fields and serves later
 * one-argument calls. The same password always yields the same key and vector, so Decrypt with
 * that password reverses Encrypt. TargetFolderBaseComparer puts three bases first in a fixed order
 * and sorts the rest by display name. TargetFolderBaseWrapper exposes a base's cached display name
 * and description and sorts with that comparer.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace Ralbevio.LannoRex.Update.MakeUpdate
    {
    public class SymmetricEncryption
        {
        private byte[] mKey;
        private byte[] mVector;
        
        /// <summary>
        /// Leaves the key unset, so the one-argument Encrypt and Decrypt throw until a password
        /// overload has run.
        /// </summary>
        public SymmetricEncryption()
            {
            }
        
        public SymmetricEncryption(string password)
            {
            GenerateKey(password);
            }
        
        private void GenerateKey(string password)
            {
            var sha = new SHA384Managed(); 			// Key must be 32 bytes for AES-256 algorithm.
            // SHA-384 produces 48 bytes, exactly the 32 bytes of the key plus the 16 bytes of the
            // vector.
            var hashOfPassword = sha.ComputeHash(new ASCIIEncoding().GetBytes(password));
            mKey = new byte[32];
            mVector = new byte[16];
            
            Array.Copy(hashOfPassword, 0, mKey, 0, 32);             // Use the first 256 bits for the AES key.
            Array.Copy(hashOfPassword, 32, mVector, 0, 16);         // Use the remaining 128 bits for the AES initialization vector.
            }

        /// <summary>
        /// Replaces the stored key and vector, and later one-argument calls keep using them.
        /// </summary>
        public string Encrypt(string plaintext, string password)
            {
            GenerateKey(password);
            return Encrypt(plaintext);
            }

        public string Encrypt(string plaintext)
            {
            // Null or empty input returns an empty string before the key is checked, so this works
            // even with no password set.
            if (string.IsNullOrEmpty(plaintext))
                return "";
            
            if (mKey == null) 
                throw new InvalidOperationException("Password must be provided or set.");
                
            var plaintextBytes = new ASCIIEncoding().GetBytes(plaintext);
            // RijndaelManaged defaults to a 128-bit block, which matches the 16-byte vector.
            var cipher = new RijndaelManaged().CreateEncryptor(mKey, mVector);
            using (var stream = new MemoryStream())
                {
                using (var encrypt = new CryptoStream(stream, cipher, CryptoStreamMode.Write))
                    {
                    encrypt.Write(plaintextBytes, 0, plaintextBytes.Length);
                    // Writes the padded last block. The MemoryStream is read only after the
                    // CryptoStream is disposed, and ToArray still works on the closed stream.
                    encrypt.FlushFinalBlock();
                    }
                return Convert.ToBase64String(stream.ToArray());
                }
            }

        /// <summary>
        /// As with Encrypt, the password's key and vector are kept for later calls.
        /// </summary>
        public string Decrypt(string encryptedText, string password)
            {
            GenerateKey(password);
            return Decrypt(encryptedText);
            }
        
        public string Decrypt(string encryptedText)
            {
            if (string.IsNullOrEmpty(encryptedText))
                return "";
            
            if (mKey == null) 
                throw new InvalidOperationException("Password must be provided or set.");
                
            // Text that is not valid Base64 makes FromBase64String throw FormatException.
            var encryptedBytes = Convert.FromBase64String(encryptedText);
            var cipher = new RijndaelManaged().CreateDecryptor(mKey, mVector);
            using (var stream = new MemoryStream(encryptedBytes))
                {
                using (var decrypt = new CryptoStream(stream, cipher, CryptoStreamMode.Read))
                    {
                    // Padding only adds bytes, so the decrypted bytes never outnumber the
                    // encrypted ones, and a buffer of this size holds the whole plaintext.
                    var result = new byte[encryptedBytes.Length];
                    var bytesRead = decrypt.Read(result, 0, result.Length);
                    return new ASCIIEncoding().GetString(result, 0, bytesRead);
                    }
                }
            }
        }
    }

namespace Ralbevio.LannoRex.Update.MakeUpdate
    {
    using System;
    using Ralbevio.LannoRex.Update.Engine;
    using System.Reflection;
    using System.Collections.Generic;

    /// <summary>
    /// Sorts the Start-menu shortcuts first, then the application folder, then .NET frameworks,
    /// then every other base by display name. For example, sorting X, DotNetFrameworks and
    /// ApplicationFolder gives ApplicationFolder, DotNetFrameworks, X.
    /// </summary>
    internal class TargetFolderBaseComparer : IComparer<TargetFolderBase>
        {
        /// <summary>
        /// Shared instance used by TargetFolderBaseWrapper.CompareTo; the comparer holds no state.
        /// </summary>
        public static readonly TargetFolderBaseComparer Default = new TargetFolderBaseComparer();

        public TargetFolderBaseComparer()
            {
            }

        public int Compare(TargetFolderBase x, TargetFolderBase y)
            {
            switch (x)
                {
                default:
                    // Any other base sorts after the three fixed ones. Two other bases compare by
                    // display name with string.CompareTo, which uses the current culture.
                    if (y == TargetFolderBase.DotNetFrameworks || y == TargetFolderBase.ApplicationFolder || y == TargetFolderBase.ApplicationShortcutsOnStartMenu)
                        return 1;

                    return UIUtility.GetEnumDisplayName(x).CompareTo(UIUtility.GetEnumDisplayName(y));
                case TargetFolderBase.DotNetFrameworks:
                    return (y == TargetFolderBase.ApplicationFolder || y == TargetFolderBase.ApplicationShortcutsOnStartMenu) ? 1 : (y == TargetFolderBase.DotNetFrameworks ? 0 : -1);
                case TargetFolderBase.ApplicationFolder:
                    return y == TargetFolderBase.ApplicationShortcutsOnStartMenu ? 1 : (y == TargetFolderBase.ApplicationFolder ? 0 : -1);
                case TargetFolderBase.ApplicationShortcutsOnStartMenu:
                    // Start-menu shortcuts precede every other base and are equal only to
                    // themselves.
                    if (y != TargetFolderBase.ApplicationShortcutsOnStartMenu)
                        return -1;
                    return 0;
                }
            }
        }

    /// <summary>
    /// Wraps a folder base for display. It caches the display name and description on first read
    /// and sorts through TargetFolderBaseComparer.
    /// </summary>
    [PreserveVisibleNames]
    internal class TargetFolderBaseWrapper : IComparable<TargetFolderBaseWrapper>
        {
        private TargetFolderBase mTargetFolderBase;
        private string mDisplayName;
        private string mDescription;

        public TargetFolderBaseWrapper(TargetFolderBase targetFolder)
            {
            this.mTargetFolderBase = targetFolder;
            }

        public TargetFolderBase TargetFolderBase
            {
            [PreserveName]
            get
                { return this.mTargetFolderBase; }
            }

        public string Description
            {
            get
                {
                // Null means not yet read. A value without a DescriptionAttribute caches an empty
                // string, so the lookup runs only once.
                if (mDescription == null)
                    {
                    System.ComponentModel.DescriptionAttribute attribute = getAttribute<System.ComponentModel.DescriptionAttribute>();
                    if (attribute != null)
                        this.mDescription = attribute.Description;
                    else
                        this.mDescription = string.Empty;
                    }

                return mDescription;
                }
            }

        public string DisplayName
            {
            [PreserveName]
            get
                {
                if (mDisplayName == null)
                    this.mDisplayName = UIUtility.GetEnumDisplayName(mTargetFolderBase);

                return mDisplayName;
                }
            }

        private T getAttribute<T>() where T : class
            {
            // Looks up the enum field named by the value's ToString, so the value must be a named
            // member of TargetFolderBase.
            object[] customAttributes = typeof(TargetFolderBase).GetField(mTargetFolderBase.ToString()).GetCustomAttributes(typeof(T), false);
            if (customAttributes != null && customAttributes.Length > 0)
                {
                foreach (Object attribute in customAttributes)
                    {
                    T customAttribute = attribute as T;
                    if (customAttribute != null)
                        {
                        return customAttribute;
                        }
                    }
                }
            return null;
            }

        public int CompareTo(TargetFolderBaseWrapper other)
            {
            // Any wrapper sorts after null.
            if (other == null)
                return 1;

            return TargetFolderBaseComparer.Default.Compare(this.mTargetFolderBase, other.mTargetFolderBase);
            }
        }
    }
