namespace RalleRex.Strings {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class DataError {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DataError() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RalleRex.Strings.DataError", typeof(DataError).Assembly);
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
        
        internal static string PropCrcNotPossible {
            get {
                return ResourceManager.GetString("PropCrcNotPossible", resourceCulture);
            }
        }
        
        internal static string PropInvalidDataType {
            get {
                return ResourceManager.GetString("PropInvalidDataType", resourceCulture);
            }
        }
        
        internal static string PropValidateDataType {
            get {
                return ResourceManager.GetString("PropValidateDataType", resourceCulture);
            }
        }
        
        internal static string PropValidateEmpty {
            get {
                return ResourceManager.GetString("PropValidateEmpty", resourceCulture);
            }
        }
        
        internal static string PropValidateFloatValueMax {
            get {
                return ResourceManager.GetString("PropValidateFloatValueMax", resourceCulture);
            }
        }
        
        internal static string PropValidateFloatValueMin {
            get {
                return ResourceManager.GetString("PropValidateFloatValueMin", resourceCulture);
            }
        }
        
        internal static string PropValidateInvalidChar {
            get {
                return ResourceManager.GetString("PropValidateInvalidChar", resourceCulture);
            }
        }
        
        internal static string PropValidateInvalidType {
            get {
                return ResourceManager.GetString("PropValidateInvalidType", resourceCulture);
            }
        }
        
        internal static string PropValidateNull {
            get {
                return ResourceManager.GetString("PropValidateNull", resourceCulture);
            }
        }
        
        internal static string PropValidateStringLength {
            get {
                return ResourceManager.GetString("PropValidateStringLength", resourceCulture);
            }
        }
        
        internal static string PropValidateStringType {
            get {
                return ResourceManager.GetString("PropValidateStringType", resourceCulture);
            }
        }
        
        internal static string PropValidateValueMax {
            get {
                return ResourceManager.GetString("PropValidateValueMax", resourceCulture);
            }
        }
        
        internal static string PropValidateValueMemory {
            get {
                return ResourceManager.GetString("PropValidateValueMemory", resourceCulture);
            }
        }
        
        internal static string PropValidateValueMin {
            get {
                return ResourceManager.GetString("PropValidateValueMin", resourceCulture);
            }
        }
        
        internal static string RecRawDataFormatType {
            get {
                return ResourceManager.GetString("RecRawDataFormatType", resourceCulture);
            }
        }
        
        internal static string RecRawDataGlobCrc1 {
            get {
                return ResourceManager.GetString("RecRawDataGlobCrc1", resourceCulture);
            }
        }
        
        internal static string RecRawDataGlobCrc2 {
            get {
                return ResourceManager.GetString("RecRawDataGlobCrc2", resourceCulture);
            }
        }
        
        internal static string RecRawDataGlobHeadType {
            get {
                return ResourceManager.GetString("RecRawDataGlobHeadType", resourceCulture);
            }
        }
        
        internal static string SettCrcNotPossible {
            get {
                return ResourceManager.GetString("SettCrcNotPossible", resourceCulture);
            }
        }
        
        internal static string SettInvalidLevel {
            get {
                return ResourceManager.GetString("SettInvalidLevel", resourceCulture);
            }
        }
        
        internal static string StatRawDataFormatType {
            get {
                return ResourceManager.GetString("StatRawDataFormatType", resourceCulture);
            }
        }
        
        internal static string StatRawDataNull {
            get {
                return ResourceManager.GetString("StatRawDataNull", resourceCulture);
            }
        }
        
        internal static string StatRawDataSize {
            get {
                return ResourceManager.GetString("StatRawDataSize", resourceCulture);
            }
        }
        
        internal static string StatRawDataType {
            get {
                return ResourceManager.GetString("StatRawDataType", resourceCulture);
            }
        }
        
        internal static string StatRawDataVersion {
            get {
                return ResourceManager.GetString("StatRawDataVersion", resourceCulture);
            }
        }
    }
}
