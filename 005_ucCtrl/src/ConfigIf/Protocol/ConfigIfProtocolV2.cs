using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SEE;
using ucCtrl.ConfigIf.Data;
using ucCtrl.ConfigIf.Internal.Data;
using ucCtrl.ucCtrl.Data;
using ucCtrl.ucCtrl.Protocol;
using ucCtrl.ucCtrl.V2.Protocol;

namespace ucCtrl.ConfigIf.Protocol
{
    /// <summary>
    /// The ConfigIf module over protocol version 2: its commands go to the module as V2 commands.
    /// Like the CmdIf and UpdaterIf modules it adds no errors or events of its own.
    /// </summary>
    internal class ConfigIfProtocolV2 : ConfigIfProtocol, IModuleProtocolHandle
    {
        public static readonly VersionExt Proto_Version = new VersionExt("ConfigIf", 1, 0, 0);

        internal ConfigIfProtocolV2(IucCtrlProtocolHandle ucCtrlProtocol, VersionExt version) : base(ucCtrlProtocol, version) { }

        public override uint ModuleID => ucCtrlProtocolV2.ModuleConfigIf;

        public static bool IsValid(VersionExt oModuleVersion)
            => oModuleVersion != null && oModuleVersion.CheckCompatibility(Proto_Version,
                VersionExt.CompatibleValueMask.Name | VersionExt.CompatibleValueMask.Major | VersionExt.CompatibleValueMask.Minor);

        public override async Task<bool> ValidateAsync(IucCtrlProtocolHandle protocol) => IsValid(await protocol.GetModuleVersionAsync());

        protected override IucCtrlCmd GetCmd(byte command) => new ucCtrlCmdV2(command);

        /// <summary>An id string: its handle, then its text after a 16-bit length; one without a handle isn't translated.</summary>
        public override IDString IDStringParse(BinaryReader reader)
        {
            UInt32Handle handle = HandleParseUInt32(reader);
            return new IDString(handle, LenStringParse(reader), !handle.IsNone);
        }

        /// <summary>The text comes with the id string.</summary>
        public override Task<string> IDStringGetValue(IIDString idString) => Task.FromResult(idString.Value);

        /// <summary>Folder 0, 1, 2 and so on, in tree order, until the device reports out of range.</summary>
        public override async Task<IEnumerable<IFolder>> FoldersGetAsync(bool CRC = false, bool fill = false, IAction? action = null)
        {
            var folders = new List<IFolder>();
            for (ushort idx = 0; ; idx++)
            {
                IFolder folder = await FolderGetAsync(idx, CRC, fill);
                if (folder == null) break;
                folders.Add(folder);
                action?.Report(1);
            }
            return folders;
        }

        /// <summary>The folder of the handle and the folders below it.</summary>
        public override async Task<IEnumerable<IFolder>> FoldersGetAsync(IHandle handle, bool CRC = false, bool fill = false, IAction? action = null)
        {
            var folders = (await FoldersGetAsync(CRC, fill, action)).Cast<Folder>()
                .SkipWhile(folder => !folder.Handle.Equals(handle)).ToList();
            if (folders.Count == 0) throw new ConfigIfInvalidHandleException(handle);
            return folders.Take(1).Concat(folders.Skip(1).TakeWhile(folder => folder.Level > folders[0].Level)).ToList();
        }

        /// <summary>The element names of a ComboBox or SelectionList property; the others have none.</summary>
        internal override async Task<IEnumerable<IDString>?> GetPropertyElementsAsync(PropertyDescr descr)
        {
            if (descr.EditType != eEditType.ComboBox && descr.EditType != eEditType.SelectionList)
                return null;
            ucCtrlRequest req = new(GetCmd(CmdValueListGet));
            req.Write(descr.Handle.ID);
            return ParsePropertyElements(descr, await _ucCtrlProtocol.GetAnswerDataAsync(req));
        }

        /// <summary>The ConfigIf commands hold no device info request.</summary>
        public override Task<IEnumerable<IDeviceInfoGroup>> DeviceInfoGroupsGetAsync() => throw new RequestNotSupportedException();
        public override Task<IEnumerable<IDeviceInfoPropertyItem>> DeviceInfoPropertyItemsGetAsync() => throw new RequestNotSupportedException();
        public override Task<IEnumerable<IFolder>> DeviceInfoPassGetAsync(IAction action = null) => throw new RequestNotSupportedException();

        public override Error GetError(uint id, BinaryReader reader) => null;
        public override Event GetEvent(uint id, BinaryReader reader) => null;
    }
}
