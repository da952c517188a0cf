/*
 * Implements the shared request and parse logic for a device configuration module: it builds
 * command requests, sends them through the protocol handle supplied at construction, and turns the
 * binary replies into folders, properties, values, info lists and direct-setting groups. Derived
 * classes supply the module ID, the mapping from command bytes to concrete commands, ID-string
 * parsing, error and event parsing, and the folder-list walks. Most reads take two steps. A
 * descriptor is parsed first, and then extra requests fetch selection elements, the current value
 * and, optionally, a CRC. Enumerations of folder properties and direct-setting groups request
 * increasing indices until the device answers with an index-out-of-range error. Every multi-item
 * helper awaits one request at a time, so results keep the order of the input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using SEE;
using SEE.Extensions;

using USBIO;
using ucCtrl.ucCtrl.Protocol;
using ucCtrl.ucCtrl.Data;

using ucCtrl.ConfigIf.Data;
using ucCtrl.ConfigIf.Internal.Data;

namespace ucCtrl.ConfigIf.Protocol
{
	public abstract class ConfigIfProtocol : ProtocolBase, IConfigIfProtocol
	{
		/// <summary>
		/// Protocol handle used for every request, string parse, data transfer and event dispatch
		/// in this class; it is set once by the constructor.
		/// </summary>
		protected IucCtrlProtocolHandle _ucCtrlProtocol;
		#region Module Base Commands
		/// <summary>
		/// Command bytes are never sent directly; each one goes through GetCmd, which the derived
		/// class maps to an IucCtrlCmd.
		/// </summary>
		protected const byte CmdInfoGet = 0x20;
		protected const byte CmdCRCGet = 0x21;
		protected const byte CmdToStatic = 0x22;
		protected const byte CmdFromStatic = 0x23;
		protected const byte CmdFromDefault = 0x24;
		protected const byte CmdDirectSettingsGet = 0x28;
		#endregion
		#region User Tree Commands
		protected const byte CmdTreeItemGet = 0x30;
		protected const byte CmdTreeGet = 0x3A;
		protected const byte CmdDirPropertiesGet = 0x3B;

		protected const byte CmdPropertyGet = 0x31;
		protected const byte CmdValueListGet = 0x32;
		protected const byte CmdButtonClick = 0x35;
		protected const byte CmdDirGetValues = 0x36;
		protected const byte CmdValueGetAll = 0x37;
		protected const byte CmdListValuesGet = 0x38;
		protected const byte CmdListValuesSet = 0x39;
		protected const byte CmdValueGet = 0x33;
		protected const byte CmdValueSet = 0x34;
		#endregion

		public abstract UInt32 ModuleID { get; }
		/// <summary>
		/// Casts the feature values kept by the base class to the ConfigIf feature enum; HasFeature
		/// below converts the other way, to UInt32, for the base lookup.
		/// </summary>
		public IEnumerable<ConfigIfFeature> ModuleFeatures => Features.Cast<ConfigIfFeature>();
		public bool HasFeature(ConfigIfFeature feature) => base.HasFeature((UInt32)feature);
		public global::ucCtrl.ucCtrl.ucCtrlDevice.eStdModule ModuleType => global::ucCtrl.ucCtrl.ucCtrlDevice.eStdModule.ConfigIf;
		public override string Title => "ConfigIf";

		public abstract Task<bool> ValidateAsync(IucCtrlProtocolHandle protocol);
		protected abstract IucCtrlCmd GetCmd(byte command);
		#region Handle Command
		/// <summary>Creates a UInt32 Handle object from a response</summary>
		/// <param name="reader">The BinaryReader</param>
		/// <returns>UInt32 Handle Object</returns>
		public static UInt32Handle ParseHandleUInt32(BinaryReader reader) => new UInt32Handle(reader.ReadUInt32());
		/// <seealso cref="ParseHandleUInt32(BinaryReader)"/>
		public UInt32Handle HandleParseUInt32(BinaryReader reader) => ParseHandleUInt32(reader);
		/// <summary>
		/// Handles on the wire are always four-byte UInt32 values, so the generic IHandle parse is
		/// the UInt32 parse.
		/// </summary>
		public IHandle HandleParse(BinaryReader reader) => HandleParseUInt32(reader);
		#endregion
		#region ID String
		public abstract IDString IDStringParse(BinaryReader reader);
		public abstract Task<string> IDStringGetValue(IIDString idString);
		public IIDString IIDStringParse(BinaryReader reader) => IDStringParse(reader);
		#endregion
		#region Elements
		public abstract Task<IEnumerable<IFolder>> FoldersGetAsync(bool CRC = false, bool fill = false, IAction? action = null);
		public abstract Task<IEnumerable<IFolder>> FoldersGetAsync(IHandle handle, bool CRC = false, bool fill = false, IAction? action = null);
		internal abstract Task<IEnumerable<IDString>?> GetPropertyElementsAsync(PropertyDescr descr);
		public abstract Task<IEnumerable<IDeviceInfoGroup>> DeviceInfoGroupsGetAsync();
		public abstract Task<IEnumerable<IDeviceInfoPropertyItem>> DeviceInfoPropertyItemsGetAsync();
		public abstract Task<IEnumerable<IFolder>> DeviceInfoPassGetAsync(IAction action = null);
		#endregion
		#region Parser Methods
		/// <summary>Parses Errors produced by the ConfigIf Module</summary>
		/// <param name="id">Error ID</param>
		/// <param name="reader">Arguments of the Error</param>
		/// <returns><see cref="Error"/> of type matching <paramref name="id"/></returns>
		public abstract Error GetError(UInt32 id, BinaryReader reader);
		/// <seealso cref="GetError(UInt32, BinaryReader)"/>
		public abstract Event GetEvent(UInt32 id, BinaryReader reader);
		#endregion

		/// <summary>
		/// The constructor is internal, so only derived classes in this assembly can be built, and
		/// each is tied to one protocol handle and version.
		/// </summary>
		internal ConfigIfProtocol(IucCtrlProtocolHandle ucCtrlProtocol, VersionExt version) : base(version) => _ucCtrlProtocol = ucCtrlProtocol;
		#region Specific for ConfigIf
		#region Property Access
		/// <summary>
		/// Requests the property at position idx inside a directory, with the request carrying the
		/// directory handle ID and then the index. It returns null when the device reports
		/// IndexOutOfRangeError, which FolderGetPropertiesAsync uses as its end-of-list signal.
		/// Otherwise it parses the descriptor and lets GetPropertyAsync fetch elements, value and
		/// CRC.
		/// </summary>
		private async Task<Internal.Data.Property> PropertyGetAsync(UInt32Handle handleDir, UInt16 idx, bool crc = false)
		{
			ucCtrlRequest req = new(GetCmd(CmdPropertyGet));
			req.Write(handleDir.ID);
			req.Write(idx);
			IResponse resp = await _ucCtrlProtocol.GetResponseAsync(req);
			if (resp is IndexOutOfRangeError) return null;
			var descr = ParsePropertyDescr((BinaryReader)SysAnswer.Get(resp));
			return await GetPropertyAsync(descr, crc);
		}
		public async Task<IProperty> PropertyGetAsync(IHandle handleDir, UInt16 idx, bool crc = false) => await PropertyGetAsync(handleDir as UInt32Handle, idx, crc);
		public Task<IProperty> PropertyGetAsync(IFolder folder, UInt16 idx, bool crc = false) => PropertyGetAsync(folder.Handle, idx, false);
		/// <summary>
		/// Addresses the property by its own handle ID only, with no index. GetAnswerAsync is used
		/// here instead of GetResponseAsync, so there is no null-on-error branch and error replies
		/// are left to that helper.
		/// </summary>
		public async Task<Internal.Data.Property> PropertyGetAsync(UInt32Handle handle, bool crc = false, bool fill = true)
		{
			ucCtrlRequest req = new(GetCmd(CmdPropertyGet));
			req.Write(handle.ID);
			PropertyDescr descr = ParsePropertyDescr((BinaryReader)(await _ucCtrlProtocol.GetAnswerAsync(req)));
			return await GetPropertyAsync(descr, crc);
		}
		/// <summary>
		/// Issues one awaited request chain per handle in sequence, so the returned list has the
		/// same length and order as the input handles.
		/// </summary>
		public virtual async Task<IEnumerable<IProperty>> PropertiesGetAsync(IEnumerable<UInt32Handle> handles, bool crc = true, bool fill = true)
		{
			var properties = new List<IProperty>();
			foreach (var handle in handles)
				properties.Add(await PropertyGetAsync(handle, crc));
			return properties;
		}
		public async Task<IProperty> PropertyGetAsync(IHandle handle, bool crc = false, bool fill = true) => await PropertyGetAsync(handle as UInt32Handle, crc, fill);
		public async Task<IEnumerable<IProperty>> PropertiesGetAsync(IEnumerable<IHandle> handles, bool crc = true, bool fill = true) => await PropertiesGetAsync(handles.Cast<UInt32Handle>(), crc, fill);
		/// <summary>
		/// Walks directory indices 0, 1, 2, … until PropertyGetAsync returns null. For example, a
		/// folder with three properties costs four descriptor requests, and the fourth request ends
		/// the loop. An empty folder yields an empty list after one request.
		/// </summary>
		public async Task<IEnumerable<Internal.Data.Property>> FolderGetPropertiesAsync(UInt32Handle fHandle, bool crc = true, bool fill = true)
		{
			ushort idx = 0;
			var properties = new List<Internal.Data.Property>();
			while (true)
			{
				Internal.Data.Property p = await PropertyGetAsync(fHandle, idx, crc);
				if (p == null) break;
				properties.Add(p);
				idx++;
			}
			return properties;
		}
		public async Task<IEnumerable<IProperty>> FolderGetPropertiesAsync(IHandle handle, bool crc = false) => await FolderGetPropertiesAsync(handle as UInt32Handle, crc);
		public async Task<IEnumerable<Internal.Data.Property>> FolderGetPropertiesAsync(Internal.Data.Folder folder, bool crc = false) => (await FolderGetPropertiesAsync(folder.Handle, crc)).Select(property => property);
		public Task<IEnumerable<IProperty>> FolderGetPropertiesAsync(IFolder iFolder, bool crc = false) => FolderGetPropertiesAsync(iFolder.Handle, crc);
		#endregion
		#region Folder Access
		/// <summary>Gets a <see cref="IFolder"/> object from the Device</summary>
		/// <param name="idx">Index of the Folder</param>
		/// <param name="crc">Read the crc of the Folder</param>
		/// <returns>Selected <see cref="IFolder"/></returns>
		public async Task<IFolder> FolderGetAsync(UInt16 idx, bool crc = false, bool fill = false)
		{
			ucCtrlRequest req = new(GetCmd(CmdTreeItemGet));
			req.Write(idx);
			IResponse resp = await _ucCtrlProtocol.GetResponseAsync(req);
			if (resp is IndexOutOfRangeError) return null;
			return await ParseFolderAsync((BinaryReader)SysAnswer.Get(resp), null, crc, fill);
		}
		/// <summary>
		/// Uses the same tree-item command as the index overload but writes the four-byte handle ID
		/// instead of a two-byte index. There is no out-of-range branch here.
		/// </summary>
		public virtual async Task<Internal.Data.Folder> FolderGetAsync(UInt32Handle handle, bool crc, bool fill = false)
		{
			ucCtrlRequest req = new(GetCmd(CmdTreeItemGet));
			req.Write(handle.ID);
			BinaryReader reader = await _ucCtrlProtocol.GetAnswerDataAsync(req);
			return await ParseFolderAsync(reader, null, crc, fill);
		}

		public async Task<IFolder> FolderGetAsync(IHandle handle, bool crc, bool fill = false) => await FolderGetAsync(handle as UInt32Handle, crc, fill);

		/// <summary>
		/// The folder must be the internal Folder type because SetProperties lives there. Its
		/// property list is replaced by a fresh read from the device.
		/// </summary>
		public async Task FolderFill(IFolder folder, bool crc)
		{
			var f = folder as Internal.Data.Folder;
			f.SetProperties(await FolderGetPropertiesAsync(f, crc));
		}
		#endregion
		#region Tree Access
		/// <summary>Creates a Device Tree containing <see cref="ITreeNode"/> object createted from the <see cref="IFolder"/> object the <see cref="Device"/> offers</summary>
		/// <param name="CRC">Get the CRC for each folder</param>
		/// <param name="action">Action executed between the child folder</param>
		/// <returns>Device Tree</returns>
		public async Task<ITreeNode> TreeGetAsync(bool CRC = false, IAction action = null)
		{
			var fl = await FoldersGetAsync(CRC, true, action);
			return INodeConverter.TreeFromFolderList(fl);
		}
		/// <summary>Creates a Device Tree containing <see cref="ITreeNode"/> object createted from the <see cref="IFolder"/> object the <see cref="Device"/> offers at the specified handle</summary>
		/// <param name="handle">Handle specifies the node to start at</param>
		/// <param name="CRC">Get the CRC for each folder</param>
		/// <param name="action">Action executed between the child folder</param>
		/// <returns>Device Tree</returns>
		public async Task<ITreeNode> TreeGetAsync(IHandle handle, bool CRC = false, IAction action = null)
		{
			var fl = await FoldersGetAsync(handle, CRC, true, action);
			return INodeConverter.TreeFromFolderList(fl);
		}
		#endregion

		#region Handle methods
		public bool HandleIsMod(UInt32Handle handle) => handle.IsModule();
		public bool HandleIsNode(UInt32Handle handle) => handle.IsNode();
		public bool HandleIsDir(UInt32Handle handle) => handle.IsDir();
		public bool HandleIsProp(UInt32Handle handle) => handle.IsProperty();
		#endregion
		#region Parser Methods
		/// <summary>
		/// Accepts only directory handles; any other handle kind ends parsing with an exception
		/// that shows the handle ID in hex.
		/// </summary>
		internal UInt32Handle GetDirHandle(BinaryReader reader)
		{
			var handle = HandleParseUInt32(reader);
			if (!HandleIsDir(handle)) throw new Exception(String.Format("Invalid Handle 0x{0:X4}", handle.ID));
			return handle;
		}
		/// <summary>
		/// Rejects directory handles but lets every other handle kind through, so the check is
		/// looser than the directory check above.
		/// </summary>
		internal IHandle GetPropertyHandle(BinaryReader reader)
		{
			var handle = HandleParseUInt32(reader);
			if (HandleIsDir(handle)) throw new Exception(String.Format("Invalid Handle 0x{0:X4}", handle.ID));
			return handle;
		}
		#region CRC
		/// <summary>
		/// A CRC request is sent only when the caller asks for it and the element's flags include
		/// CrcPossible. In every other case the result is null and no request goes out.
		/// </summary>
		internal async Task<UInt32?> CRCGetAsync(ElementDescr descr, bool crc)
		{
			if (descr.Flags.HasFlag(ConfigIf.Data.eElementFlags.CrcPossible) & (crc == true))
				return await CRCGetAsync(descr.Handle);
			return null;
		}
		#endregion
		#region Folder Parser
		/// <summary>
		/// Reads the folder descriptor from the reply, then optionally loads its properties, then
		/// optionally its CRC, and combines the results into one Folder. With fill set to false the
		/// properties stay null rather than becoming an empty list.
		/// </summary>
		protected async Task<Internal.Data.Folder> ParseFolderAsync(BinaryReader reader, UInt32Handle handle = null, bool crc = false, bool fill = false)
		{
			var descr = ParseFolderDescr(reader, handle);
			var properties = fill ? await FolderGetPropertiesAsync(descr.Handle, crc) : null;
			return CreateFolder(descr, await CRCGetAsync(descr, crc), properties);
		}
		/// <summary>
		/// Wire layout after the optional four-byte directory handle: level byte, two-byte
		/// attributes, access-flags byte, eight-byte state, then the name ID string. That is 16
		/// fixed bytes when the handle is read here. Callers that already know the handle pass it
		/// in, and the stream must then start at the level byte.
		/// </summary>
		internal FolderDescr ParseFolderDescr(BinaryReader reader, UInt32Handle handle = null)
		{
			if (handle == null) handle = GetDirHandle(reader);
			var lvl = reader.ReadByte();
			var attributes = reader.ReadUInt16();
			var access = (Flags)reader.ReadByte();
			var state = reader.ReadUInt64();
			var name = IDStringParse(reader);
			return new FolderDescr(handle, attributes, access.ConvertEnumFlags<eElementFlags>(), state, name, lvl);
		}
		internal Internal.Data.Folder CreateFolder(FolderDescr descr, UInt32? crc = null, IEnumerable<Internal.Data.Property>? properties = null)
			=> new Internal.Data.Folder(descr.Handle, descr.AccessFlags, descr.Flags, descr.State, descr.Name, descr.Attributes, descr.Lvl, crc, properties);
		#endregion
		#endregion
		protected string StringParse(BinaryReader reader) => _ucCtrlProtocol.StringParse(reader);
		protected string LenStringParse(BinaryReader reader) => _ucCtrlProtocol.LenStringParse(reader);
		/// <summary>
		/// Decodes one value of the given data type from the current reader position. Integer types
		/// read their natural width, bit fields read a fixed eight bytes, and both text types use
		/// the length-prefixed string parser. Any other type, including None, throws
		/// InvalidResponseException. The reader must be non-null.
		/// </summary>
		public object ValueGet(eDataType dataType, BinaryReader reader)
		{
			switch (dataType)
			{
				case eDataType.Int8:
					return reader.ReadSByte();
				case eDataType.UInt8:
					return reader.ReadByte();
				case eDataType.Int16:
					return reader.ReadInt16();
				case eDataType.UInt16:
					return reader.ReadUInt16();
				case eDataType.Int32:
					return reader.ReadInt32();
				case eDataType.UInt32:
					return reader.ReadUInt32();
				case eDataType.Int64:
					return reader.ReadInt64();
				case eDataType.UInt64:
					return reader.ReadUInt64();
				case eDataType.GpsPoint:
					return reader.ReadLocation();
				case eDataType.Version:
					return reader.ReadVersion();
				case eDataType.BitField:
					return reader.ReadBytes(8);
				case eDataType.Ascii:
				case eDataType.Utf8:
					return _ucCtrlProtocol.LenStringParse(reader);
				default: throw new InvalidResponseException();
			}
		}
		/// <summary>
		/// Reads consecutive four-byte handles until szData reports no data left. A reply with no
		/// handle bytes gives an empty list.
		/// </summary>
		protected IEnumerable<IHandle> HandlesParse(BinaryReader reader)
		{
			var lst = new List<IHandle>();
			while (reader.szData() != 0)
				lst.Add(HandleParse(reader));
			return lst;
		}
		/// <summary>
		/// Fixed part of the descriptor: four-byte handle (only when not supplied), two-byte
		/// attributes, then one byte each for data, edit, view and access type, two-byte min,
		/// two-byte max, ID length byte, a reserved padding byte, eight-byte state and eight-byte
		/// CRC. That makes 32 bytes with the handle and 28 without, followed by the name and unit
		/// ID strings.
		/// </summary>
		internal virtual PropertyDescr ParsePropertyDescr(BinaryReader reader, UInt32Handle handle = null)
		{
			if (handle == null)
			{
				handle = HandleParseUInt32(reader);
				if (!HandleIsProp(handle)) throw new ElementException("Handle [" + handle.Title + "] is not a Property");
			}
			UInt16 Attributes = reader.ReadUInt16();                      // Attributes
			eDataType DataType = ((DataType)reader.ReadByte()).ConvertEnum(eDataType.None); // Data type
			eEditType EditType = ((EditType)reader.ReadByte()).ConvertEnum(eEditType.TextBlock); // Edit type
			eViewType ViewType = ((ViewType)reader.ReadByte()).ConvertEnum(eViewType.Unknown);  // View type
			eElementFlags Access = ((Flags)reader.ReadByte()).ConvertEnumFlags<eElementFlags>(); // Access flags
			UInt16 MinValue = reader.ReadUInt16();                      // Min Value
			UInt16 MaxValue = reader.ReadUInt16();                      // Max Value
			byte IDLen = reader.ReadByte();                                      // ID length
			// The padding byte must still be consumed, or the state and CRC fields would be read
			// one byte early.
			reader.ReadByte();                                      // Reserved, make sure we read the allignement
			UInt64 State = reader.ReadUInt64();                      // Get State flags
			UInt64 CRC = reader.ReadUInt64();                      // CRC
			var name = IDStringParse(reader);           // Parameter ID String
			var unitName = IDStringParse(reader);           // Unit ID String
			return new PropertyDescr(handle, Attributes, DataType, EditType, ViewType, Access, MinValue, MaxValue, IDLen, State, CRC, name, unitName);
		}
		/// <summary>
		/// Only combo boxes and selection lists have element lists, and a combo box must use UInt8
		/// data or parsing throws. Every other edit type returns null rather than an empty list.
		/// With withCount set, the first byte gives the number of ID strings (for example 3 means
		/// read exactly three); otherwise strings are read until no data remains.
		/// </summary>
		internal IEnumerable<IDString> ParsePropertyElements(PropertyDescr descr, BinaryReader reader, bool withCount = false)
		{
			if (descr.EditType == eEditType.ComboBox)
			{
				if (eDataType.UInt8 != descr.DataType)
					throw new Exception("Invalid Combobox Type");
			}
			else if (descr.EditType != eEditType.SelectionList) return null;
			var elements = new List<IDString>();
			if (withCount)
				reader.ReadByte().Times(() => elements.Add(IDStringParse(reader)));
			else
			{ while (reader.szData() > 0) elements.Add(IDStringParse(reader)); }
			return elements;
		}
		/// <summary>
		/// Returns null when the device reports ImpossibleToReadError, so properties that cannot be
		/// read still get built, just with an empty value.
		/// </summary>
		internal async Task<BinaryReader> GetPropertyValueAsync(IHandle handle)
		{
			ucCtrlRequest req = new(GetCmd(CmdValueGet));
			req.Write(handle.ID);
			IResponse resp = await _ucCtrlProtocol.GetResponseAsync(req);
			if (resp is ImpossibleToReadError) return null;
			return (BinaryReader)SysAnswer.Get(resp);
		}
		/// <summary>
		/// A null value reader becomes a zero-length data array. Otherwise the raw bytes are
		/// produced by PropertyDataFactory from the descriptor's data type and attributes.
		/// </summary>
		internal Internal.Data.Property CreateProperty(PropertyDescr descr, IEnumerable<IDString> elements, BinaryReader valueReader, UInt32? crc)
		{
			byte[] data;
			if (valueReader == null) data = new byte[0];
			else data = PropertyDataFactory.Parse_Value(valueReader, descr.DataType, descr.Attributes);
			return new Internal.Data.Property(
				descr.Handle, descr.AccessFlags, descr.Flags, descr.State, descr.Name, descr.DataType, descr.EditType, descr.ViewType, descr.UnitName, descr.Attributes, data, elements, crc);
		}
		/// <summary>
		/// Sends the requests in this order: elements, then value, then the optional CRC. Each
		/// property read therefore costs one to three extra round trips after the descriptor.
		/// </summary>
		internal async Task<Internal.Data.Property> GetPropertyAsync(PropertyDescr descr, bool crc)
		{
			var elements = await GetPropertyElementsAsync(descr);
			var valueReader = await GetPropertyValueAsync(descr.Handle);
			return CreateProperty(descr, elements, valueReader, await CRCGetAsync(descr, crc));
		}
		/// <summary>
		/// Parses the info reply as repeated records of a level byte and a four-byte handle, so the
		/// loop needs at least 5 bytes per record. Each property handle triggers a full property
		/// read with CRC, and each directory handle triggers a folder read with CRC and properties.
		/// Any other handle kind throws. A stream that ends partway through a record is caught by
		/// the EndOfStreamException handler, and the records read so far are returned.
		/// </summary>
		protected virtual async Task<List<Internal.Data.Info>> ElInfosGetAsync()
		{
			using (var reader = (await _ucCtrlProtocol.GetAnswerAsync(GetCmd(CmdInfoGet))).Reader)
			{
				var infos = new List<Internal.Data.Info>();
				try
				{
					while (reader.szData() >= 5)
					{
						byte lvl = reader.ReadByte();
						UInt32Handle handle = HandleParseUInt32(reader);
						if (handle == null) throw new Exception("Invalid Handle type this is a major problem with the Protocoll layer");
						if (HandleIsProp(handle))
						{
							var property = await PropertyGetAsync(handle, true);
							infos.Add(new Internal.Data.PropertyInfo(lvl, property));
						}
						else if (HandleIsDir(handle))
						{
							var dir = await FolderGetAsync(handle, true, true);
							infos.Add(new Internal.Data.FolderInfo(lvl, dir));
						}
						else { throw new Exception("This has to be either property or directory"); }
					}
				}
				catch (EndOfStreamException) { }
				return infos;
			}
		}
		public async Task<IEnumerable<IInfo>> InfosGetAsync()
		{
			return await ElInfosGetAsync();
		}
		#endregion
		#region Device function
		/// <summary>
		/// The CRC reply is read as a single UInt32 from the start of the answer.
		/// </summary>
		public Task<UInt32> CRCGetAsync(IHandle handle)
		{
			ucCtrlRequest req = new(GetCmd(CmdCRCGet));
			req.Write(handle.ID);
			return _ucCtrlProtocol.GetAnswerAsync(req, (BinaryReader reader) => reader.ReadUInt32());
		}
		/// <summary>
		/// The group data arrives through a data transfer into a memory stream instead of a single
		/// answer. IndexOutOfRangeError maps to null, which ends the enumeration in
		/// DirectSettingsGet. Every other error is turned into an exception and thrown.
		/// </summary>
		public virtual async Task<IDirectSettingGroup> DirectSettingsGroupGetAsync(UInt16 idx)
		{
			var data = new MemoryStream();
			ucCtrlRequest req = new ucCtrlRequest(GetCmd(CmdDirectSettingsGet));
			req.Write(idx);
			IResponse resp;
			using (IucCtrlDataTransfer dataIn = _ucCtrlProtocol.DataTransfer(req, data, true)) resp = await dataIn.GetResponseAsync();
			if (resp is Error)
			{
				if (resp is IndexOutOfRangeError) return null;
				throw (resp as Error).Create();
			}
			// The transfer leaves the stream position at the end of the written data, so it is
			// rewound before parsing, or the reader would see nothing.
			data.Position = 0;
			using (var reader = new BinaryReader(data))
			{
				var title = IDStringParse(reader);
				UInt16 predefVal = reader.ReadUInt16();
				var pages = new List<Internal.Data.DirectSettingPage>();
				while (reader.szData() > 0)
					pages.Add(new Internal.Data.DirectSettingPage(HandleParseUInt32(reader), IDStringParse(reader)));
				return new Internal.Data.DirectSettingGroup(title, predefVal, pages);
			}
		}
		/// <summary>
		/// Requests group indices 0, 1, 2, … until one comes back null. For example, two groups
		/// produce three requests and a two-element list.
		/// </summary>
		public async Task<IEnumerable<IDirectSettingGroup>> DirectSettingsGet()
		{
			var groups = new List<IDirectSettingGroup>();
			ushort i = 0;
			while (true)
			{
				IDirectSettingGroup dsGroup = await DirectSettingsGroupGetAsync(i);
				if (dsGroup == null) break;
				groups.Add(dsGroup);
				i++;
			}
			return groups;
		}

		public Task<BinaryReader> PropertyValueReaderGetAsync(IProperty iProperty) => PropertyValueReaderGetAsync(iProperty.Handle);

		public Task<byte[]> PropertyValueGetAsync(IProperty iProperty) => PropertyValueGetAsync(iProperty.Handle);
		public async Task<byte[]> PropertyValueGetAsync(IHandle handle) => (await PropertyValueReaderGetAsync(handle)).ReadBytes();
		/// <summary>
		/// Sends the same value request as GetPropertyValueAsync and likewise returns null when the
		/// device reports ImpossibleToReadError.
		/// </summary>
		public async Task<BinaryReader> PropertyValueReaderGetAsync(IHandle handle)
		{
			ucCtrlRequest req = new(GetCmd(CmdValueGet));
			req.Write(handle.ID);
			IResponse resp = await _ucCtrlProtocol.GetResponseAsync(req);
			if (resp is ImpossibleToReadError) return null;
			return (BinaryReader)SysAnswer.Get(resp);
		}

		public Task<object> PropertyValueObjectGetAsync(IProperty property) => PropertyValueObjectGetAsync(property.Handle, property.DataType);
		/// <summary>
		/// The value is decoded by ValueGet using the caller-given data type, which must match what
		/// the device sends or the reader position will not line up.
		/// </summary>
		public async Task<object> PropertyValueObjectGetAsync(IHandle handle, eDataType dataType)
			=> ValueGet(dataType, await PropertyValueReaderGetAsync(handle));

		public Task<IEnumerable<byte[]>> PropertyValuesGetAsync(IEnumerable<IProperty> iProperties) => PropertyValuesGetAsync(iProperties.Select(property => property.Handle));
		public virtual async Task<IEnumerable<byte[]>> PropertyValuesGetAsync(IEnumerable<IHandle> iHandles) => (await PropertyValueReadersGetAsync(iHandles)).Select(reader => reader.ReadBytes());

		public Task<IEnumerable<BinaryReader>> PropertyValueReadersGetAsync(IEnumerable<IProperty> iProperties) => PropertyValueReadersGetAsync(iProperties.Select(property => property.Handle));
		/// <summary>
		/// Sends one value request per handle in sequence, so readers line up one-to-one with the
		/// input handles.
		/// </summary>
		public virtual async Task<IEnumerable<BinaryReader>> PropertyValueReadersGetAsync(IEnumerable<IHandle> iHandles)
		{
			var readers = new List<BinaryReader>();
			foreach (IHandle handle in iHandles)
				readers.Add(await PropertyValueReaderGetAsync(handle));
			return readers;
		}
		/// <summary>
		/// Zip pairs each property with its reader by position. This works because
		/// PropertyValueReadersGetAsync returns exactly one reader per input property, in the same
		/// order.
		/// </summary>
		public async Task<IEnumerable<Object>> PropertyValueObjectsGetAsync(IEnumerable<IProperty> iProperties)
		{
			var properties = iProperties;
			var readers = await PropertyValueReadersGetAsync(iProperties);
			return properties.Zip(readers, (prop, reader) => ValueGet(prop.DataType, reader));
		}
		/// <summary>
		/// Request layout: one flags byte, the four-byte property handle ID, then count bytes of
		/// data starting at offset. The device's reply is returned as a reader, or null on
		/// ImpossibleToReadError.
		/// </summary>
		public async Task<BinaryReader> PropertyValueSetReaderAsync(IProperty iProperty, byte[] data, int offset, int count, PropertySetFlags flags = PropertySetFlags.None)
		{
			ucCtrlRequest req = new(GetCmd(CmdValueSet));
			req.Write((byte)flags);
			req.Write(iProperty.Handle.ID);
			req.Write(data, offset, count);
			IResponse resp = await _ucCtrlProtocol.GetResponseAsync(req);
			if (resp is ImpossibleToReadError) return null;
			return (BinaryReader)SysAnswer.Get(resp);
		}
		public async Task<byte[]> PropertyValueSet(IProperty iProperty, byte[] data, int offset, int len, PropertySetFlags flags = PropertySetFlags.None)
			=> (await PropertyValueSetReaderAsync(iProperty, data, offset, len, flags)).ReadBytes();

		/// <summary>Sets the property value to the value from the cache</summary>
		/// <param name="properties">Properties to set the values</param>
		/// <exception cref="System.Exception"/>
		public virtual async Task PropertyValuesSetAsync(IEnumerable<IProperty> properties, PropertySetFlags flags = PropertySetFlags.None)
		{
			foreach (var property in properties)
			{
				var answer = await PropertyValueSet(property, property.Value, 0, property.Value.Length, flags);
				property.SetPropertyValue(answer);
			}
		}
		/// <summary>
		/// Performs the same sequential writes but returns the reply bytes in input order and
		/// leaves the properties unchanged.
		/// </summary>
		public virtual async Task<IReadOnlyCollection<byte[]>> PropertyValuesSetGetAsync(IEnumerable<IProperty> properties, PropertySetFlags flags = PropertySetFlags.None)
		{
			var vals = new List<byte[]>();
			foreach (var property in properties)
				vals.Add(await PropertyValueSet(property, property.Value, 0, property.Value.Length, flags));
			return vals;
		}
		/// <summary>Executes a button property on the Device</summary>
		/// <param name="iProperty">Property to exectue the button for</param>
		/// <exception cref="Exception"/>
		public async Task PropertyExecTrigger(IProperty iProperty)
		{
			// Only the property handle ID is sent; the answer is awaited so that device errors
			// reach the caller, and its content is not used.
			ucCtrlRequest req = new(GetCmd(CmdButtonClick));
			req.Write(iProperty.Handle.ID);
			await _ucCtrlProtocol.GetAnswerAsync(req);
		}
		#endregion
		#region Module Command
		/// <summary>Saves Ram to persistent memory</summary>
		public Task SaveAsync() => _ucCtrlProtocol.GetAnswerAsync(GetCmd(CmdToStatic));
		/// <summary>Loads persistent memory to RAM</summary>
		public Task LoadAsync() => _ucCtrlProtocol.GetAnswerAsync(GetCmd(CmdFromStatic));
		/// <summary>Loads Default values to RAM</summary>
		public Task LoadDefaultAsync() => _ucCtrlProtocol.GetAnswerAsync(GetCmd(CmdFromDefault));
		#endregion
		#region Data Parser
		/// <summary>
		/// A data record is one four-byte handle followed by the rest of the reader's bytes, taken
		/// as the raw value.
		/// </summary>
		public PropertyData Parse(BinaryReader reader) => new PropertyData(HandleParse(reader), reader.ReadBytes());
		#endregion
		#region Protocol Event Handling
		/// <summary>
		/// Only ConfigIf events are forwarded to the control-event handler, and true is returned
		/// for them. All other events return false without being touched.
		/// </summary>
		public Task<Boolean> HandleEventAsync(Event ev)
		{
			if (ev is ConfigIfEvent)
			{
				_ucCtrlProtocol.EvHandler.OnControlEvent(ev as ConfigIfEvent);
				return Task.FromResult(true);
			}
			return Task.FromResult(false);
		}
		/// <summary>
		/// Errors are never handled at this level, and answers are passed through unchanged.
		/// </summary>
		public bool HandleError(Error error) => false;
		public SysAnswer HandleAnswer(SysAnswer Answer) => Answer;
		#endregion
	}
}
