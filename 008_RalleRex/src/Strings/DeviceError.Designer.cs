namespace RalleRex.Strings {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class DeviceError {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DeviceError() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RalleRex.Strings.DeviceError", typeof(DeviceError).Assembly);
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
        
        internal static string DefaultDeviceError {
            get {
                return ResourceManager.GetString("DefaultDeviceError", resourceCulture);
            }
        }
        
        internal static string EventFifoOverRun {
            get {
                return ResourceManager.GetString("EventFifoOverRun", resourceCulture);
            }
        }
        
        internal static string FailedModFromStatic {
            get {
                return ResourceManager.GetString("FailedModFromStatic", resourceCulture);
            }
        }
        
        internal static string FailedModInit {
            get {
                return ResourceManager.GetString("FailedModInit", resourceCulture);
            }
        }
        
        internal static string FailedModSetDefault {
            get {
                return ResourceManager.GetString("FailedModSetDefault", resourceCulture);
            }
        }
        
        internal static string FailedModToStatic {
            get {
                return ResourceManager.GetString("FailedModToStatic", resourceCulture);
            }
        }
        
        internal static string HookError {
            get {
                return ResourceManager.GetString("HookError", resourceCulture);
            }
        }
        
        internal static string InternalErrorNotInit {
            get {
                return ResourceManager.GetString("InternalErrorNotInit", resourceCulture);
            }
        }
        
        internal static string InvalidDataSize {
            get {
                return ResourceManager.GetString("InvalidDataSize", resourceCulture);
            }
        }
        
        internal static string InvalidElement {
            get {
                return ResourceManager.GetString("InvalidElement", resourceCulture);
            }
        }
        
        internal static string InvalidError {
            get {
                return ResourceManager.GetString("InvalidError", resourceCulture);
            }
        }
        
        internal static string InvalidHandle {
            get {
                return ResourceManager.GetString("InvalidHandle", resourceCulture);
            }
        }
        
        internal static string InvalidStrSize {
            get {
                return ResourceManager.GetString("InvalidStrSize", resourceCulture);
            }
        }
        
        internal static string ListElementStrNotFound {
            get {
                return ResourceManager.GetString("ListElementStrNotFound", resourceCulture);
            }
        }
        
        internal static string LongTermLogReadDateLengthNull {
            get {
                return ResourceManager.GetString("LongTermLogReadDateLengthNull", resourceCulture);
            }
        }
        
        internal static string NameNotFound {
            get {
                return ResourceManager.GetString("NameNotFound", resourceCulture);
            }
        }
        
        internal static string PropertyImport {
            get {
                return ResourceManager.GetString("PropertyImport", resourceCulture);
            }
        }
        
        internal static string PropertyRead {
            get {
                return ResourceManager.GetString("PropertyRead", resourceCulture);
            }
        }
        
        internal static string RecordReadDateLengthNull {
            get {
                return ResourceManager.GetString("RecordReadDateLengthNull", resourceCulture);
            }
        }
        
        internal static string SettingImport {
            get {
                return ResourceManager.GetString("SettingImport", resourceCulture);
            }
        }
        
        internal static string SettingRead {
            get {
                return ResourceManager.GetString("SettingRead", resourceCulture);
            }
        }
        
        internal static string StatisticReadDateLengthNull {
            get {
                return ResourceManager.GetString("StatisticReadDateLengthNull", resourceCulture);
            }
        }
        
        internal static string Unexpected {
            get {
                return ResourceManager.GetString("Unexpected", resourceCulture);
            }
        }
        
        internal static string UnitNotFound {
            get {
                return ResourceManager.GetString("UnitNotFound", resourceCulture);
            }
        }
    }
}
