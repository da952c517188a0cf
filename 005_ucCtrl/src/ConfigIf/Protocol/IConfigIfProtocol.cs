/*
 * Defines the byte codes the ConfigIf protocol uses for data types, editor kinds and element
 * flags, each paired through a MapToEnum attribute with a member of an e-prefixed enum, and the
 * contract a ConfigIf protocol object offers. Through it, callers check module features, fetch
 * properties, folders or the whole tree by handle, index or folder, read or write property values,
 * and save, load or restore defaults. An implementer must also meet IModuleProtocol and
 * IPropertyDataParser, which this interface extends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using SEE;
using SEE.Extensions;
using ucCtrl.ConfigIf.Data;
using ucCtrl.ucCtrl.Protocol;

namespace ucCtrl.ConfigIf.Protocol
{
    /// <summary>
    /// Members take the implicit values 0, 1 and 2 in order, so adding a member before the last one
    /// changes the numbers of those after it.
    /// </summary>
    public enum ConfigIfFeature : uint
    {
        DataChannelTree,
        DataChannelFolder,
        DataPropertyValues,
    }

    internal enum DataType : byte
    {
        [MapToEnum(eDataType.None)]NONE = 0x00,  /// These values shall not be changed! They have to match the values in the ConfigIf Device Firmware!
        [MapToEnum(eDataType.Int8)]INT8 = 0x01,
        [MapToEnum(eDataType.Int16)]INT16 = 0x02,
        [MapToEnum(eDataType.Int32)]INT32 = 0x03,
        [MapToEnum(eDataType.Int64)]INT64 = 0x04,
        [MapToEnum(eDataType.UInt8)]UINT8 = 0x05,
        [MapToEnum(eDataType.UInt16)]UINT16 = 0x06,
        [MapToEnum(eDataType.UInt32)]UINT32 = 0x07,
        [MapToEnum(eDataType.UInt64)]UINT64 = 0x08,
        /// <summary>
        /// INVALID has no MapToEnum attribute, so it is not paired with any eDataType member.
        /// </summary>
        INVALID = 0x09,
        [MapToEnum(eDataType.Array)]ARRAY = 0x0A,
        [MapToEnum(eDataType.BitField)]BITFIELD = 0x0B,
        [MapToEnum(eDataType.Utf8)]STRING = 0x0C,
        [MapToEnum(eDataType.Version)]VERSION = 0x0D,
        [MapToEnum(eDataType.Char)]CHAR = 0x0E,
        [MapToEnum(eDataType.GpsPoint)]WGS84 = 0x0F,
        /// <summary>
        /// NUM_DATA_TYPES takes the implicit value 0x10, one past WGS84, and also has no attribute.
        /// </summary>
        NUM_DATA_TYPES
    }

    internal enum EditType : byte
    {
        [MapToEnum(eEditType.TextBlock)]TEXTBLOCK = 0x00,   /// These values shall not be changed! They have to match the values in the ConfigIf Device Firmware!
        [MapToEnum(eEditType.TextBox)]TEXTBOX = 0x01,
        [MapToEnum(eEditType.ComboBox)]COMBOBOX = 0x02,
        [MapToEnum(eEditType.CheckBox)]CHECKBOX = 0x03,
        [MapToEnum(eEditType.WatchBox)]WATCHBOX = 0x04,
        [MapToEnum(eEditType.Button)]BUTTON = 0x05,
        [MapToEnum(eEditType.Time)]TIME = 0x06,
        [MapToEnum(eEditType.Title)]TITLE = 0x07,
        [MapToEnum(eEditType.InfoText)]INFOTEXT = 0x08,
        [MapToEnum(eEditType.LEDColor)]LEDCOLOR = 0x09,
        [MapToEnum(eEditType.Password)]PASSWORD = 0x0A,
        [MapToEnum(eEditType.GpsMap)]GPSMAP = 0x0B,
        /// <summary>
        /// BoolList is paired with eEditType.SelectionList, not with a member of the same name.
        /// </summary>
        [MapToEnum(eEditType.SelectionList)]BoolList = 0x0C,
    };

    /// <summary>
    /// Bits combine, so ReadOnly together with IsHidden gives 0x05, and Default means no bit is
    /// set; 0x08, 0x10 and 0x40 have no name here.
    /// </summary>
    [Flags]
    public enum Flags : byte
    {
        [MapToEnum(eElementFlags.Default)] Default = 0x00,
        [MapToEnum(eElementFlags.ReadOnly)] ReadOnly = 0x01,
        [MapToEnum(eElementFlags.WriteOnly)] WriteOnly = 0x02,
        [MapToEnum(eElementFlags.Hidden)] IsHidden = 0x04,
        [MapToEnum(eElementFlags.HasError)] HasError = 0x20,
        [MapToEnum(eElementFlags.CrcPossible)] CRCPossible = 0x80,
    }

    [Flags]
    public enum PropertySetFlags : byte
    {
        None = 0,
        /// <summary>
        /// Silent is bit 0; None leaves every bit clear and is the default flags value of each set
        /// method below.
        /// </summary>
        Silent = 1 << 0,
    }

    public interface IConfigIfProtocol : IModuleProtocol, IPropertyDataParser
    {
        IEnumerable<ConfigIfFeature> ModuleFeatures { get; }

        bool HasFeature(ConfigIfFeature feature);
        IHandle HandleParse(BinaryReader reader);
        IIDString IIDStringParse(BinaryReader reader);
        Task<IEnumerable<IInfo>> InfosGetAsync();
        Task<UInt32> CRCGetAsync(IHandle handle);
        Task<IEnumerable<IDirectSettingGroup>> DirectSettingsGet();
        /// <summary>
        /// The index and folder overloads default crc to false, while the handle-only overload
        /// below defaults both crc and fill to true; a call made through this interface uses these
        /// defaults.
        /// </summary>
        Task<IProperty> PropertyGetAsync(IHandle handle, UInt16 idx, bool crc = false);
        Task<IProperty> PropertyGetAsync(IFolder folder, UInt16 idx, bool crc = false);
        Task<IProperty> PropertyGetAsync(IHandle handle, bool crc = true, bool fill = true);
        Task<IEnumerable<IProperty>> PropertiesGetAsync(IEnumerable<IHandle> handles, bool crc = false, bool fill = true);
        Task<IEnumerable<IProperty>> FolderGetPropertiesAsync(IFolder folder, bool crc = false);
        Task<IEnumerable<IProperty>> FolderGetPropertiesAsync(IHandle handle, bool crc = false);
        /// <summary>
        /// Each read comes in two forms, a BinaryReader over the value or the raw byte array, and
        /// can be keyed by property or by handle.
        /// </summary>
        Task<BinaryReader> PropertyValueReaderGetAsync(IProperty iProperty);
        Task<byte[]> PropertyValueGetAsync(IProperty iProperty);
        Task<BinaryReader> PropertyValueReaderGetAsync(IHandle handle);
        Task<byte[]> PropertyValueGetAsync(IHandle handle);
        Task<object> PropertyValueObjectGetAsync(IProperty property);
        /// <summary>
        /// A handle carries no type here, so the caller passes the eDataType that decides how the
        /// bytes become an object.
        /// </summary>
        Task<object> PropertyValueObjectGetAsync(IHandle handle, eDataType dataType);
        Task<IEnumerable<BinaryReader>> PropertyValueReadersGetAsync(IEnumerable<IProperty> iProperties);
        Task<IEnumerable<byte[]>> PropertyValuesGetAsync(IEnumerable<IProperty> iProperties);
        Task<IEnumerable<BinaryReader>> PropertyValueReadersGetAsync(IEnumerable<IHandle> iHandles);
        Task<IEnumerable<byte[]>> PropertyValuesGetAsync(IEnumerable<IHandle> iHandles);
        Task<IEnumerable<object>> PropertyValueObjectsGetAsync(IEnumerable<IProperty> iProperties);
        /// <summary>
        /// Set methods write the slice of data given by offset and len; the reader and byte-array
        /// variants return a result, while PropertyValuesSetAsync only completes.
        /// </summary>
        Task<BinaryReader> PropertyValueSetReaderAsync(IProperty iProperty, byte[] data, int offset, int len, PropertySetFlags flags = PropertySetFlags.None);
        Task<byte[]> PropertyValueSet(IProperty iProperty, byte[] data, int offset, int len, PropertySetFlags flags = PropertySetFlags.None);
        Task PropertyValuesSetAsync(IEnumerable<IProperty> properties, PropertySetFlags flags = PropertySetFlags.None);
        Task<IReadOnlyCollection<byte[]>> PropertyValuesSetGetAsync(IEnumerable<IProperty> properties, PropertySetFlags flags = PropertySetFlags.None);
        Task PropertyExecTrigger(IProperty iProperty);
        Task<IFolder> FolderGetAsync(UInt16 idx, bool CRC = false, bool fill = false);
        Task FolderFill(IFolder folder, bool CRC = false);
        Task<IFolder> FolderGetAsync(IHandle handle, bool CRC = false, bool fill = false);
        /// <summary>
        /// FoldersGetAsync and TreeGetAsync take an optional IAction, null by default, next to the
        /// CRC and fill switches.
        /// </summary>
        Task<IEnumerable<IFolder>> FoldersGetAsync(bool CRC = false, bool fill = false, IAction action = null);
        Task<IEnumerable<IFolder>> FoldersGetAsync(IHandle handle, bool CRC = false, bool fill = false, IAction action = null);
        Task<ITreeNode> TreeGetAsync(bool CRC = false, IAction action = null);
        Task<ITreeNode> TreeGetAsync(IHandle handle, bool CRC = false, IAction action = null);
        Task<string> IDStringGetValue(IIDString idString);
        Task SaveAsync();
        Task LoadAsync();
        Task LoadDefaultAsync();
        /// <summary>
        /// ValueGet is synchronous and reads one value of the given type from a reader the caller
        /// already holds.
        /// </summary>
        object ValueGet(eDataType dataType, BinaryReader reader);
        Task<IEnumerable<IDeviceInfoGroup>> DeviceInfoGroupsGetAsync();
        Task<IEnumerable<IDeviceInfoPropertyItem>> DeviceInfoPropertyItemsGetAsync();
        Task<IEnumerable<IFolder>> DeviceInfoPassGetAsync(IAction action = null);
    }
}
