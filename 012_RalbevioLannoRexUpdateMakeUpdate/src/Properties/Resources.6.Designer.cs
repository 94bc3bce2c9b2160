namespace Ralbevio.LannoRex.Update.MakeUpdate.Properties {
    internal partial class Resources {
        
        internal static string Zip_Argument_DuplicateEntry {
            get {
                return ResourceManager.GetString("Zip_Argument_DuplicateEntry", resourceCulture);
            }
        }
        
        internal static string Zip_Argument_MustRead {
            get {
                return ResourceManager.GetString("Zip_Argument_MustRead", resourceCulture);
            }
        }
        
        internal static string Zip_Argument_MustReadSeek {
            get {
                return ResourceManager.GetString("Zip_Argument_MustReadSeek", resourceCulture);
            }
        }
        
        internal static string Zip_Argument_MustReadWriteSeek {
            get {
                return ResourceManager.GetString("Zip_Argument_MustReadWriteSeek", resourceCulture);
            }
        }
        
        internal static string Zip_Argument_MustWriteSeek {
            get {
                return ResourceManager.GetString("Zip_Argument_MustWriteSeek", resourceCulture);
            }
        }
        
        internal static string Zip_Argument_ReadBeforeStart {
            get {
                return ResourceManager.GetString("Zip_Argument_ReadBeforeStart", resourceCulture);
            }
        }
        
        internal static string Zip_Argument_ReadCountPastEnd {
            get {
                return ResourceManager.GetString("Zip_Argument_ReadCountPastEnd", resourceCulture);
            }
        }
        
        internal static string Zip_ArgumentOutOfRange_NonNegativeRequired {
            get {
                return ResourceManager.GetString("Zip_ArgumentOutOfRange_NonNegativeRequired", resourceCulture);
            }
        }
        
        internal static string Zip_InvalidEntryFormat {
            get {
                return ResourceManager.GetString("Zip_InvalidEntryFormat", resourceCulture);
            }
        }
        
        internal static string Zip_InvalidOperation_EntryCorrupt {
            get {
                return ResourceManager.GetString("Zip_InvalidOperation_EntryCorrupt", resourceCulture);
            }
        }
        
        internal static string Zip_InvalidOperation_EntryNotInitialized {
            get {
                return ResourceManager.GetString("Zip_InvalidOperation_EntryNotInitialized", resourceCulture);
            }
        }
        
        internal static string Zip_InvalidOperation_EntryUnlinked {
            get {
                return ResourceManager.GetString("Zip_InvalidOperation_EntryUnlinked", resourceCulture);
            }
        }
        
        internal static string Zip_InvalidOperation_IncompatibleVersion {
            get {
                return ResourceManager.GetString("Zip_InvalidOperation_IncompatibleVersion", resourceCulture);
            }
        }
        
        internal static string Zip_InvalidOperation_InvalidFileHeader {
            get {
                return ResourceManager.GetString("Zip_InvalidOperation_InvalidFileHeader", resourceCulture);
            }
        }
        
        internal static string Zip_InvalidOperation_InvalidHeaderFormat {
            get {
                return ResourceManager.GetString("Zip_InvalidOperation_InvalidHeaderFormat", resourceCulture);
            }
        }
        
        internal static string Zip_ObjectDisposed_EntryUnlinked {
            get {
                return ResourceManager.GetString("Zip_ObjectDisposed_EntryUnlinked", resourceCulture);
            }
        }
    }
}
