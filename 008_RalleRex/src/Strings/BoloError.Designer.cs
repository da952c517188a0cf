namespace RalleRex.Strings {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class BoloError {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal BoloError() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RalleRex.Strings.BoloError", typeof(BoloError).Assembly);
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
        
        internal static string FlashInfoTimeOut {
            get {
                return ResourceManager.GetString("FlashInfoTimeOut", resourceCulture);
            }
        }
        
        internal static string FlashPageCompare {
            get {
                return ResourceManager.GetString("FlashPageCompare", resourceCulture);
            }
        }
        
        internal static string FlashPageLength {
            get {
                return ResourceManager.GetString("FlashPageLength", resourceCulture);
            }
        }
        
        internal static string FlashPageReadRepetitions {
            get {
                return ResourceManager.GetString("FlashPageReadRepetitions", resourceCulture);
            }
        }
        
        internal static string FlashPageWrite {
            get {
                return ResourceManager.GetString("FlashPageWrite", resourceCulture);
            }
        }
        
        internal static string FlashPageWriteRepetitions {
            get {
                return ResourceManager.GetString("FlashPageWriteRepetitions", resourceCulture);
            }
        }
        
        internal static string HandShakeMutexTimeOut {
            get {
                return ResourceManager.GetString("HandShakeMutexTimeOut", resourceCulture);
            }
        }
        
        internal static string HandShakeTryCountOut {
            get {
                return ResourceManager.GetString("HandShakeTryCountOut", resourceCulture);
            }
        }
        
        internal static string MutexTimeOut {
            get {
                return ResourceManager.GetString("MutexTimeOut", resourceCulture);
            }
        }
        
        internal static string NotStarted {
            get {
                return ResourceManager.GetString("NotStarted", resourceCulture);
            }
        }
        
        internal static string ProtocolDetectVersion {
            get {
                return ResourceManager.GetString("ProtocolDetectVersion", resourceCulture);
            }
        }
        
        internal static string ProtocolNotSupported {
            get {
                return ResourceManager.GetString("ProtocolNotSupported", resourceCulture);
            }
        }
        
        internal static string SwitchToApplikation {
            get {
                return ResourceManager.GetString("SwitchToApplikation", resourceCulture);
            }
        }
        
        internal static string SwitchToBolo {
            get {
                return ResourceManager.GetString("SwitchToBolo", resourceCulture);
            }
        }
        
        internal static string VersionTimeOut {
            get {
                return ResourceManager.GetString("VersionTimeOut", resourceCulture);
            }
        }
    }
}
