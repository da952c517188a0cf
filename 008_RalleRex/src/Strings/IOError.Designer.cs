namespace RalleRex.Strings {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class IOError {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal IOError() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RalleRex.Strings.IOError", typeof(IOError).Assembly);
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
        
        internal static string CfgFileVersion {
            get {
                return ResourceManager.GetString("CfgFileVersion", resourceCulture);
            }
        }
        
        internal static string ExcelDataUndefinedSource {
            get {
                return ResourceManager.GetString("ExcelDataUndefinedSource", resourceCulture);
            }
        }
        
        internal static string LTLReadLength0 {
            get {
                return ResourceManager.GetString("LTLReadLength0", resourceCulture);
            }
        }
        
        internal static string LtlFileVersion {
            get {
                return ResourceManager.GetString("LtlFileVersion", resourceCulture);
            }
        }
        
        internal static string SectorContentLengthGreater {
            get {
                return ResourceManager.GetString("SectorContentLengthGreater", resourceCulture);
            }
        }
        
        internal static string SectorContentLengthLess0 {
            get {
                return ResourceManager.GetString("SectorContentLengthLess0", resourceCulture);
            }
        }
        
        internal static string SectorContentToLongTermLogTyp {
            get {
                return ResourceManager.GetString("SectorContentToLongTermLogTyp", resourceCulture);
            }
        }
        
        internal static string SectorContentToPropertyTyp {
            get {
                return ResourceManager.GetString("SectorContentToPropertyTyp", resourceCulture);
            }
        }
        
        internal static string SectorContentToSettingTyp {
            get {
                return ResourceManager.GetString("SectorContentToSettingTyp", resourceCulture);
            }
        }
        
        internal static string SectorContentToSetupConfigTyp {
            get {
                return ResourceManager.GetString("SectorContentToSetupConfigTyp", resourceCulture);
            }
        }
        
        internal static string SectorContentToSetupDescriptionTyp {
            get {
                return ResourceManager.GetString("SectorContentToSetupDescriptionTyp", resourceCulture);
            }
        }
        
        internal static string SectorContentToSetupExtensionTyp {
            get {
                return ResourceManager.GetString("SectorContentToSetupExtensionTyp", resourceCulture);
            }
        }
        
        internal static string SectorContentToSetupFirmwareTyp {
            get {
                return ResourceManager.GetString("SectorContentToSetupFirmwareTyp", resourceCulture);
            }
        }
        
        internal static string SectorContentToSetupPageTyp {
            get {
                return ResourceManager.GetString("SectorContentToSetupPageTyp", resourceCulture);
            }
        }
        
        internal static string SectorContentToSetupTyp {
            get {
                return ResourceManager.GetString("SectorContentToSetupTyp", resourceCulture);
            }
        }
        
        internal static string SectorContentToStringGroupTyp {
            get {
                return ResourceManager.GetString("SectorContentToStringGroupTyp", resourceCulture);
            }
        }
        
        internal static string SectorContentToStringGroupsTyp {
            get {
                return ResourceManager.GetString("SectorContentToStringGroupsTyp", resourceCulture);
            }
        }
        
        internal static string SectorContentToValueInfosTyp {
            get {
                return ResourceManager.GetString("SectorContentToValueInfosTyp", resourceCulture);
            }
        }
        
        internal static string SectorHeaderInvalidDataLength {
            get {
                return ResourceManager.GetString("SectorHeaderInvalidDataLength", resourceCulture);
            }
        }
        
        internal static string SectorInvalidCrc {
            get {
                return ResourceManager.GetString("SectorInvalidCrc", resourceCulture);
            }
        }
        
        internal static string SectorLogicalToSettingTyp {
            get {
                return ResourceManager.GetString("SectorLogicalToSettingTyp", resourceCulture);
            }
        }
        
        internal static string SectorStreamReadDataLength {
            get {
                return ResourceManager.GetString("SectorStreamReadDataLength", resourceCulture);
            }
        }
        
        internal static string SupFileVersion {
            get {
                return ResourceManager.GetString("SupFileVersion", resourceCulture);
            }
        }
    }
}
