namespace RalleRex.Strings {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class FeatureTitles {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal FeatureTitles() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RalleRex.Strings.FeatureTitles", typeof(FeatureTitles).Assembly);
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
        
        internal static string FeatureBitsCAN {
            get {
                return ResourceManager.GetString("FeatureBitsCAN", resourceCulture);
            }
        }
        
        internal static string FeatureBitsCiA447 {
            get {
                return ResourceManager.GetString("FeatureBitsCiA447", resourceCulture);
            }
        }
        
        internal static string FeatureBitsGPS {
            get {
                return ResourceManager.GetString("FeatureBitsGPS", resourceCulture);
            }
        }
        
        internal static string FeatureBitsIButton {
            get {
                return ResourceManager.GetString("FeatureBitsIButton", resourceCulture);
            }
        }
        
        internal static string FeatureBitsLongTermLog {
            get {
                return ResourceManager.GetString("FeatureBitsLongTermLog", resourceCulture);
            }
        }
        
        internal static string FeatureBitsVehicleAssistant {
            get {
                return ResourceManager.GetString("FeatureBitsVehicleAssistant", resourceCulture);
            }
        }
    }
}
