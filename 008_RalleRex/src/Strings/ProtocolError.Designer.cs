namespace RalleRex.Strings {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ProtocolError {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ProtocolError() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RalleRex.Strings.ProtocolError", typeof(ProtocolError).Assembly);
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
        
        internal static string CourierBoloCloseMutexTimeOut {
            get {
                return ResourceManager.GetString("CourierBoloCloseMutexTimeOut", resourceCulture);
            }
        }
        
        internal static string CourierBoloDataWrite {
            get {
                return ResourceManager.GetString("CourierBoloDataWrite", resourceCulture);
            }
        }
        
        internal static string CourierBoloModusAlways {
            get {
                return ResourceManager.GetString("CourierBoloModusAlways", resourceCulture);
            }
        }
        
        internal static string CourierBoloModusEnabled {
            get {
                return ResourceManager.GetString("CourierBoloModusEnabled", resourceCulture);
            }
        }
        
        internal static string CourierBoloModusNotEnabled {
            get {
                return ResourceManager.GetString("CourierBoloModusNotEnabled", resourceCulture);
            }
        }
        
        internal static string CourierBoloOpenMutexTimeOut {
            get {
                return ResourceManager.GetString("CourierBoloOpenMutexTimeOut", resourceCulture);
            }
        }
        
        internal static string CourierHandShakeMutexTimeOut {
            get {
                return ResourceManager.GetString("CourierHandShakeMutexTimeOut", resourceCulture);
            }
        }
        
        internal static string CourierHandShakeTryCountOut {
            get {
                return ResourceManager.GetString("CourierHandShakeTryCountOut", resourceCulture);
            }
        }
        
        internal static string CourierJumpToFail {
            get {
                return ResourceManager.GetString("CourierJumpToFail", resourceCulture);
            }
        }
        
        internal static string CourierOpenMutexTimeOut {
            get {
                return ResourceManager.GetString("CourierOpenMutexTimeOut", resourceCulture);
            }
        }
        
        internal static string CourierSetValueReadOnly {
            get {
                return ResourceManager.GetString("CourierSetValueReadOnly", resourceCulture);
            }
        }
        
        internal static string CourierTestModusEnabled {
            get {
                return ResourceManager.GetString("CourierTestModusEnabled", resourceCulture);
            }
        }
        
        internal static string CourierTryCount {
            get {
                return ResourceManager.GetString("CourierTryCount", resourceCulture);
            }
        }
        
        internal static string CourierVersionTryCount {
            get {
                return ResourceManager.GetString("CourierVersionTryCount", resourceCulture);
            }
        }
        
        internal static string CourierVersionTryCountOut {
            get {
                return ResourceManager.GetString("CourierVersionTryCountOut", resourceCulture);
            }
        }
        
        internal static string CourierWriteDataOnPort {
            get {
                return ResourceManager.GetString("CourierWriteDataOnPort", resourceCulture);
            }
        }
        
        internal static string CultureDeviceNotOpen {
            get {
                return ResourceManager.GetString("CultureDeviceNotOpen", resourceCulture);
            }
        }
        
        internal static string DeviceNotConnected {
            get {
                return ResourceManager.GetString("DeviceNotConnected", resourceCulture);
            }
        }
        
        internal static string ErrorDefaultText {
            get {
                return ResourceManager.GetString("ErrorDefaultText", resourceCulture);
            }
        }
        
        internal static string EventFifoAddMutexTimeOut {
            get {
                return ResourceManager.GetString("EventFifoAddMutexTimeOut", resourceCulture);
            }
        }
        
        internal static string EventFifoMutexTimeOut {
            get {
                return ResourceManager.GetString("EventFifoMutexTimeOut", resourceCulture);
            }
        }
        
        internal static string ProtocolAnswerLengthException {
            get {
                return ResourceManager.GetString("ProtocolAnswerLengthException", resourceCulture);
            }
        }
        
        internal static string ProtocolAnswerNullException {
            get {
                return ResourceManager.GetString("ProtocolAnswerNullException", resourceCulture);
            }
        }
        
        internal static string ProtocolDetectVersion {
            get {
                return ResourceManager.GetString("ProtocolDetectVersion", resourceCulture);
            }
        }
        
        internal static string ProtocolEnumConvertException {
            get {
                return ResourceManager.GetString("ProtocolEnumConvertException", resourceCulture);
            }
        }
        
        internal static string ProtocolInvalidCommandException {
            get {
                return ResourceManager.GetString("ProtocolInvalidCommandException", resourceCulture);
            }
        }
        
        internal static string ProtocolInvalidHandleException {
            get {
                return ResourceManager.GetString("ProtocolInvalidHandleException", resourceCulture);
            }
        }
        
        internal static string ProtocolInvalidVersion {
            get {
                return ResourceManager.GetString("ProtocolInvalidVersion", resourceCulture);
            }
        }
        
        internal static string ProtocolUndefinedError {
            get {
                return ResourceManager.GetString("ProtocolUndefinedError", resourceCulture);
            }
        }
        
        internal static string ProtocolValueInfoCount {
            get {
                return ResourceManager.GetString("ProtocolValueInfoCount", resourceCulture);
            }
        }
        
        internal static string ProtocolValueInfoType {
            get {
                return ResourceManager.GetString("ProtocolValueInfoType", resourceCulture);
            }
        }
    }
}
