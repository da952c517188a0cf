namespace RalleRex.Strings {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Global {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Global() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RalleRex.Strings.Global", typeof(Global).Assembly);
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
        
        internal static string DefaultDeviceName {
            get {
                return ResourceManager.GetString("DefaultDeviceName", resourceCulture);
            }
        }
        
        internal static string DefaultPriFileName {
            get {
                return ResourceManager.GetString("DefaultPriFileName", resourceCulture);
            }
        }
        
        internal static string DeviceNamePriFileDevice {
            get {
                return ResourceManager.GetString("DeviceNamePriFileDevice", resourceCulture);
            }
        }
        
        internal static string DeviceNameSetupFileDevice {
            get {
                return ResourceManager.GetString("DeviceNameSetupFileDevice", resourceCulture);
            }
        }
        
        internal static string DeviceNameUsbDevice {
            get {
                return ResourceManager.GetString("DeviceNameUsbDevice", resourceCulture);
            }
        }
        
        internal static string ExcelDataTitleBase {
            get {
                return ResourceManager.GetString("ExcelDataTitleBase", resourceCulture);
            }
        }
        
        internal static string ExcelDataTitleHigh {
            get {
                return ResourceManager.GetString("ExcelDataTitleHigh", resourceCulture);
            }
        }
        
        internal static string ExcelDataTitleM100 {
            get {
                return ResourceManager.GetString("ExcelDataTitleM100", resourceCulture);
            }
        }
        
        internal static string ExcelDataTitleThen {
            get {
                return ResourceManager.GetString("ExcelDataTitleThen", resourceCulture);
            }
        }
        
        internal static string ExcelDevicePageName {
            get {
                return ResourceManager.GetString("ExcelDevicePageName", resourceCulture);
            }
        }
        
        internal static string ExcelFormatLegendeBase {
            get {
                return ResourceManager.GetString("ExcelFormatLegendeBase", resourceCulture);
            }
        }
        
        internal static string ExcelFormatLegendeHigh {
            get {
                return ResourceManager.GetString("ExcelFormatLegendeHigh", resourceCulture);
            }
        }
        
        internal static string ExcelFormatLegendeM100 {
            get {
                return ResourceManager.GetString("ExcelFormatLegendeM100", resourceCulture);
            }
        }
        
        internal static string ExcelFormatLegendeThen {
            get {
                return ResourceManager.GetString("ExcelFormatLegendeThen", resourceCulture);
            }
        }
        
        internal static string ExcelInfoTitleBaseClock {
            get {
                return ResourceManager.GetString("ExcelInfoTitleBaseClock", resourceCulture);
            }
        }
        
        internal static string ExcelInfoTitleBaseTime {
            get {
                return ResourceManager.GetString("ExcelInfoTitleBaseTime", resourceCulture);
            }
        }
        
        internal static string ExcelInfoTitleDataOffset {
            get {
                return ResourceManager.GetString("ExcelInfoTitleDataOffset", resourceCulture);
            }
        }
        
        internal static string ExcelInfoTitleDataRange {
            get {
                return ResourceManager.GetString("ExcelInfoTitleDataRange", resourceCulture);
            }
        }
        
        internal static string ExcelInfoTitleDistance {
            get {
                return ResourceManager.GetString("ExcelInfoTitleDistance", resourceCulture);
            }
        }
        
        internal static string ExcelInfoTitleEventTime {
            get {
                return ResourceManager.GetString("ExcelInfoTitleEventTime", resourceCulture);
            }
        }
        
        internal static string ExcelInfoTitleFirmwareVersion {
            get {
                return ResourceManager.GetString("ExcelInfoTitleFirmwareVersion", resourceCulture);
            }
        }
        
        internal static string ExcelInfoTitleHighTime {
            get {
                return ResourceManager.GetString("ExcelInfoTitleHighTime", resourceCulture);
            }
        }
        
        internal static string ExcelInfoTitleMemSizeBase {
            get {
                return ResourceManager.GetString("ExcelInfoTitleMemSizeBase", resourceCulture);
            }
        }
        
        internal static string ExcelInfoTitleMemSizeHigh {
            get {
                return ResourceManager.GetString("ExcelInfoTitleMemSizeHigh", resourceCulture);
            }
        }
        
        internal static string ExcelInfoTitleMemSizeThen {
            get {
                return ResourceManager.GetString("ExcelInfoTitleMemSizeThen", resourceCulture);
            }
        }
        
        internal static string ExcelInfoTitlePrioInit {
            get {
                return ResourceManager.GetString("ExcelInfoTitlePrioInit", resourceCulture);
            }
        }
        
        internal static string ExcelInfoTitleSampleBase {
            get {
                return ResourceManager.GetString("ExcelInfoTitleSampleBase", resourceCulture);
            }
        }
        
        internal static string ExcelInfoTitleSampleHigh {
            get {
                return ResourceManager.GetString("ExcelInfoTitleSampleHigh", resourceCulture);
            }
        }
        
        internal static string ExcelInfoTitleSampleThen {
            get {
                return ResourceManager.GetString("ExcelInfoTitleSampleThen", resourceCulture);
            }
        }
        
        internal static string ExcelInfoTitleSerialNumber {
            get {
                return ResourceManager.GetString("ExcelInfoTitleSerialNumber", resourceCulture);
            }
        }
        
        internal static string ExcelInfoTitleSignalCount {
            get {
                return ResourceManager.GetString("ExcelInfoTitleSignalCount", resourceCulture);
            }
        }
        
        internal static string ExcelInfoTitleThenTime {
            get {
                return ResourceManager.GetString("ExcelInfoTitleThenTime", resourceCulture);
            }
        }
        
        internal static string ExcelStatisticPageName {
            get {
                return ResourceManager.GetString("ExcelStatisticPageName", resourceCulture);
            }
        }
        
        internal static string PriCreateFirstStatus {
            get {
                return ResourceManager.GetString("PriCreateFirstStatus", resourceCulture);
            }
        }
        
        internal static string PriCreateReadDevConfig {
            get {
                return ResourceManager.GetString("PriCreateReadDevConfig", resourceCulture);
            }
        }
        
        internal static string PriCreateReadDevInfo {
            get {
                return ResourceManager.GetString("PriCreateReadDevInfo", resourceCulture);
            }
        }
        
        internal static string PriCreateReadDevPass {
            get {
                return ResourceManager.GetString("PriCreateReadDevPass", resourceCulture);
            }
        }
        
        internal static string PriCreateReadLtl {
            get {
                return ResourceManager.GetString("PriCreateReadLtl", resourceCulture);
            }
        }
        
        internal static string PriCreateReadRecords {
            get {
                return ResourceManager.GetString("PriCreateReadRecords", resourceCulture);
            }
        }
        
        internal static string PriCreateReadStatistics {
            get {
                return ResourceManager.GetString("PriCreateReadStatistics", resourceCulture);
            }
        }
        
        internal static string PriCreateWriteInfos {
            get {
                return ResourceManager.GetString("PriCreateWriteInfos", resourceCulture);
            }
        }
    }
}
