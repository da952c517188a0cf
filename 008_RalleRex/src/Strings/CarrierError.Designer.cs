namespace RalleRex.Strings {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class CarrierError {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CarrierError() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RalleRex.Strings.CarrierError", typeof(CarrierError).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ComReadDataChannel {
            get {
                return ResourceManager.GetString("ComReadDataChannel", resourceCulture);
            }
        }
        
        internal static string ComWriteDataChannel {
            get {
                return ResourceManager.GetString("ComWriteDataChannel", resourceCulture);
            }
        }
        
        internal static string FileButtonClick {
            get {
                return ResourceManager.GetString("FileButtonClick", resourceCulture);
            }
        }
        
        internal static string FileDataLengthTooShort {
            get {
                return ResourceManager.GetString("FileDataLengthTooShort", resourceCulture);
            }
        }
        
        internal static string FileIndexOutOfRange {
            get {
                return ResourceManager.GetString("FileIndexOutOfRange", resourceCulture);
            }
        }
        
        internal static string FileInvalidCommand {
            get {
                return ResourceManager.GetString("FileInvalidCommand", resourceCulture);
            }
        }
        
        internal static string FileInvalidDirectoryHandle {
            get {
                return ResourceManager.GetString("FileInvalidDirectoryHandle", resourceCulture);
            }
        }
        
        internal static string FileInvalidFile {
            get {
                return ResourceManager.GetString("FileInvalidFile", resourceCulture);
            }
        }
        
        internal static string FileInvalidHandle {
            get {
                return ResourceManager.GetString("FileInvalidHandle", resourceCulture);
            }
        }
        
        internal static string FileInvalidPropertyHandle {
            get {
                return ResourceManager.GetString("FileInvalidPropertyHandle", resourceCulture);
            }
        }
        
        internal static string FileReadDataChannel {
            get {
                return ResourceManager.GetString("FileReadDataChannel", resourceCulture);
            }
        }
        
        internal static string FileWriteDataChannel {
            get {
                return ResourceManager.GetString("FileWriteDataChannel", resourceCulture);
            }
        }
    }
}
