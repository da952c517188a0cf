using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ucCtrl.control.Data;
using ucCtrl.control.Internal.Strings;

namespace ucCtrl.ucCtrl.Data
{
    // [[clschk:{class: DeviceErrorSeverity}]]
    public enum DeviceErrorSeverity : byte
    {

        /// <summary>
        /// severity is completely unknown or not relevant.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// the problem is critical, and the device or service has become unusable, and it is expected to never restart.
        /// An operator must perform a power-cycle operation or press a reset button to recover.
        /// </summary>
        Fatal = 1,

        /// <summary>
        /// the problem is serious, the device or service is able to perform a restart, which is expected to be successful and
        /// practically a full recovery is expected without any other action beeing required.
        /// )
        /// </summary>
        Recoverable = 2,

        /// <summary>
        /// the problem is not severe, the device or service can keep working, and do a full recovery without any external
        /// handling.
        /// </summary>
        Tolerable = 3,

    }

 

    public static class DeviceErrorSeverityExtensions
    {

        public static string ToSeverityString(this DeviceErrorSeverity severity)
        {
            // Gives the enum member name, e.g. "Fatal"; a byte value with no member gives its
            // number as text.
            return severity.ToString();
        }

        public static IString ToSeverityIString(this DeviceErrorSeverity severity)
        {
            return new FixedString(severity.ToSeverityString());
        }

        /// <summary>
        /// A lower numeric value means worse, e.g. Fatal (1) is worse than Tolerable (3). Unknown
        /// (0) therefore ranks below Fatal in all four comparisons.
        /// </summary>
        public static bool IsWorseThan(this DeviceErrorSeverity severity, DeviceErrorSeverity other)
        {
            if (severity >= other)
                return false;
            return true;
        }


        /// <summary>
        /// Inclusive form of IsWorseThan: two equal severities count as equally bad.
        /// </summary>
        public static bool IsAsBadAsOrWorseThan(this DeviceErrorSeverity severity, DeviceErrorSeverity other)
        {
            if (severity > other)
                return false;
            return true;
        }


        /// <summary>
        /// Strictly higher value, e.g. Tolerable (3) is better than Recoverable (2), but
        /// Recoverable is not better than Recoverable.
        /// </summary>
        public static bool IsBetterThan(this DeviceErrorSeverity severity, DeviceErrorSeverity other)
        {
            if (severity <= other)
                return false;
            return true;
        }

        /// <summary>
        /// Inclusive form of IsBetterThan: two equal severities count as equally good.
        /// </summary>
        public static bool IsAsGoodAsOrBetterThan(this DeviceErrorSeverity severity, DeviceErrorSeverity other)
        {
            if (severity < other)
                return false;
            return true;
        }

    }

    /// <summary>
    /// Summary of a device's error state: how many errors and the worst severity among them.
    /// </summary>
    public class DeviceErrorInfo
    {
        public uint NumErrors { get; }
        public DeviceErrorSeverity WorstSeverity { get; }

        public DeviceErrorInfo(uint numErrors, DeviceErrorSeverity worstSeverity)
        {
            NumErrors = numErrors;
            WorstSeverity = worstSeverity;
        }
    }




    /// <summary>
    /// Represenation of a error ID as used within the abstraction layer within the antenna panel.
    /// 
    /// The error ID emitted within the protocol/antenna panel is a 32 bit unsigned integer value and encodes
    /// the module group, submodule group and a specific short id.
    /// 
    /// [[clschk:{class: DeviceErrorID; protocol-ref: [( ucCtrlErrorAbstr, 3, 4, errId )]}]]
    /// </summary>
    public class DeviceErrorID
    {
        /// <summary>
        /// Bit layout of the 32 bit ID: bits 31..24 group, 23..16 subgroup, 15..0 error code.
        /// Example: 0x01020003 is group 1, subgroup 2, code 3.
        /// </summary>
        private const int GroupIDPos = 24;
        private const int GroupIDMask = 0xff;
        private const int SubGroupIDPos = 16;
        private const int SubGroupIDMask = 0xff;
        private const int ErrorCodePos = 0;
        private const int ErrorCodeMask = 0xffff;

        private static byte GetGroupID(uint id)
        {
            return (byte)((id >> GroupIDPos) & GroupIDMask);
        }

        private static byte GetSubGroupID(uint id)
        {
            return (byte)((id >> SubGroupIDPos) & SubGroupIDMask);
        }

        private static ushort GetErrorCode(uint id)
        {
            return (ushort)((id >> ErrorCodePos) & ErrorCodeMask);
        }

        public byte GroupID { get; }

        public byte SubGroupID { get; }
        public ushort ErrorCode { get; }

        /// <summary>
        /// Casts to uint before shifting so a group ID of 0x80 or more does not land in the int
        /// sign bit. Rebuilds the same layout, so new DeviceErrorID(x).ID returns x for any x.
        /// </summary>
        public uint ID => (uint)GroupID << GroupIDPos | (uint)SubGroupID << SubGroupIDPos | ErrorCode;

        public DeviceErrorID(byte groupID, byte subGroupID, ushort errorCode)
        {
            GroupID = groupID;
            SubGroupID = subGroupID;
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Splits a raw protocol ID into its three fields; every uint value is accepted.
        /// </summary>
        public DeviceErrorID(uint id)
            : this(GetGroupID(id), GetSubGroupID(id), GetErrorCode(id))
        {

        }

    }


    /// <summary>
    /// Description of a module or submodule group. requires to be resolved with a list of group
    /// descriptions from the device. The type discriminates between module and submodule and the ID
    /// relates to the byte within the address.
    /// 
    /// [[clschk:{class: DeviceErrorGroupDescription; protocol-ref:
    /// [(ucCtrlErrorAbstr, 4, 4, modDescr) ,(ucCtrlErrorAbstr, 4, 4, subModDescr),( ucCtrlErrorAbstr, 5,N, module), ( ucCtrlErrorAbstr, 5, N, subModule)]}]]
    /// </summary>
    public class DeviceErrorGroupDescription
    {
        /// <summary>
        /// Module descriptions are matched against the group byte of an ID, SubGroup descriptions
        /// against the subgroup byte.
        /// </summary>
        public enum Type
        {
            Module,
            SubGroup
        };

        
        public Type eType { get; }
        public  byte ID { get; }
        public string Name { get; }

        public DeviceErrorGroupDescription(Type type, byte id, string name)
        {
            eType = type;
            ID = id;
            Name = name;
        }
    }


    /// <summary>
    /// Object describing a error for the given device.
    /// </summary>
    public class DeviceError
    {
        public DeviceErrorSeverity Severity { get; }
        public DeviceErrorID ID { get; }
        /// <summary>
        /// A null message is not rejected here; only reading Message then throws
        /// NullReferenceException.
        /// </summary>
        private FixedString _Message { get; }
        public IString MessageString => _Message;
        public string Message => _Message.Value;

        public DeviceError(DeviceErrorID id, DeviceErrorSeverity severity, FixedString message)
        {
            ID = id;
            Severity = severity;
            _Message = message;
        }

        /// <summary>
        /// Convenience constructor for a raw protocol ID; the fields are split out as in
        /// DeviceErrorID.
        /// </summary>
        public DeviceError(uint  id, DeviceErrorSeverity severity, FixedString message)
            :this(new DeviceErrorID(id), severity, message )
        {
        }
    }

    public class DeviceErrorDescr
    {
        public DeviceError Error { get; }
        public DeviceErrorGroupDescription Group { get; }
        public DeviceErrorGroupDescription SubGroup { get; }

        /// <summary>
        /// Group and SubGroup are null when the lookup found no matching description, and GroupName
        /// or SubGroupName then throws NullReferenceException.
        /// </summary>
        public string GroupName => Group.Name;
        public string SubGroupName => SubGroup.Name;
        public string Message => Error.Message;

        public DeviceErrorDescr(DeviceError error, DeviceErrorGroupDescription group, DeviceErrorGroupDescription subGroup)
        {
            Error = error;
            Group = group;
            SubGroup = subGroup;

        }

    }

    public static class DeviceErrorGroupDescrExtension
    {

        public static IEnumerable<DeviceErrorDescr> GetDeviceErrorDescrs(this IEnumerable<DeviceErrorGroupDescription> descrs, IEnumerable<DeviceError> errors)
        {
            // Select is lazy: lookups run each time the result is enumerated, and each enumeration
            // creates new DeviceErrorDescr objects.
            return errors.Select((error) => new DeviceErrorDescr(error, descrs.GroupDescrGet(error), descrs.SubGroupDescrGet(error)));
        }

        public static DeviceErrorGroupDescription GroupDescrGet( this IEnumerable<DeviceErrorGroupDescription> descrs,  DeviceError error)
        {
            return descrs.GroupDescrGet(error.ID);
        }

        public static DeviceErrorGroupDescription GroupDescrGet(this IEnumerable<DeviceErrorGroupDescription> descrs, uint id)
        {
            return descrs.GroupDescrGet(new DeviceErrorID(id));
        }

        public static DeviceErrorGroupDescription GroupDescrGet(this IEnumerable<DeviceErrorGroupDescription> descrs, DeviceErrorID id)
        {
            // Uses the group byte of the ID with the Module type.
            return descrs.Get(id.GroupID, DeviceErrorGroupDescription.Type.Module );
        }

        
        public static DeviceErrorGroupDescription SubGroupDescrGet(this IEnumerable<DeviceErrorGroupDescription> descrs, DeviceError error)
        {
            return descrs.SubGroupDescrGet(error.ID);
        }

        public static DeviceErrorGroupDescription SubGroupDescrGet(this IEnumerable<DeviceErrorGroupDescription> descrs, uint id)
        {
            return descrs.SubGroupDescrGet(new DeviceErrorID(id));
        }

        public static DeviceErrorGroupDescription SubGroupDescrGet(this IEnumerable<DeviceErrorGroupDescription> descrs, DeviceErrorID id)
        {
            // Uses the subgroup byte of the ID with the SubGroup type.
            return descrs.Get(id.SubGroupID, DeviceErrorGroupDescription.Type.SubGroup);
        }

        public static DeviceErrorGroupDescription Get ( this IEnumerable<DeviceErrorGroupDescription> descrs, byte id, DeviceErrorGroupDescription.Type type)
        {
            // Linear scan per lookup. The first match wins, later duplicates are ignored, and no
            // match gives null.
            return  descrs.FirstOrDefault( (descr) => (descr.eType==type)&&(descr.ID==id) );
        }

        public static DeviceErrorDescr GetErrorDescr( this IEnumerable<DeviceErrorGroupDescription> descr, DeviceError error)
        {
            return new DeviceErrorDescr(error, descr.GroupDescrGet(error), descr.SubGroupDescrGet(error));
        }

    }

    public class ucCtrl_ModuleInfo
    {
        public byte ID { get; }
        public SEE.VersionExt Version { get; }

        /// <summary>
        /// Internal constructor, so instances are only created inside this library.
        /// </summary>
        internal ucCtrl_ModuleInfo(byte id, SEE.VersionExt version)
        {
            ID = id;
            Version = version;
        }
    }
}
