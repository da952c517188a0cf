/*
 * Reads device error data from a binary reader. This covers a status record (a 32-bit value plus a
 * severity) and lists of errors and of error-group descriptions. Each list method calls its
 * single-item reader repeatedly and stops at the first null. The item readers return null when the
 * stream's szData() check fails, so a list runs to the end of the available data. Severity always
 * takes four bytes on the wire, of which only the low byte is kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SEE;
using SEE.Extensions;
using ucCtrl.ucCtrl.Data;
using Strings = ucCtrl.control.Internal.Strings;

namespace ucCtrl.ucCtrl.V2.Protocol.Extensions
{
    public static class DeviceErrorExtensions
    {
        public static DeviceErrorInfo ReadDeviceErrorInfo(this BinaryReader reader)
        {
            return new DeviceErrorInfo(reader.ReadUInt32(), reader.ReadDeviceErrorSeverity());
        }
        public static IEnumerable<DeviceErrorGroupDescription> ReadDeviceErrorGroupDescriptions(this BinaryReader reader)
        {
            List<DeviceErrorGroupDescription> list = new List<DeviceErrorGroupDescription>();
            while (true)
            {
                DeviceErrorGroupDescription e = reader.ReadDeviceErrorGroupDescription();
                // The loop ends only on null, so the list holds every record read before the
                // szData() check failed.
                if (e == null) break;
                list.Add(e);
            }
            return list;
        }
        public static DeviceErrorGroupDescription ReadDeviceErrorGroupDescription(this BinaryReader reader)
        {
            // A record is a type byte, a second byte and a string read with the LenUInt16
            // converter. Null is returned only when szData() reports zero.
            if(reader.BaseStream.szData() != 0)
            return new DeviceErrorGroupDescription(
                (DeviceErrorGroupDescription.Type)reader.ReadByte(),
                reader.ReadByte(),
                reader.ReadLenString(LenStringConverter.LenUInt16));
            return null;
        }

        public static IEnumerable<DeviceError> ReadDeviceErrors(this BinaryReader reader)
        {
            List<DeviceError> list = new List<DeviceError>();
            while (true)
            {
                var e = reader.ReadDeviceError();
                if (e == null) break;
                list.Add(e);
            }
            return list;
        }

        public static DeviceError ReadDeviceError(this BinaryReader reader)
        {
            // A null ID ends the list in ReadDeviceErrors. Otherwise a four-byte severity and a
            // LenUInt16 string follow, and the text is wrapped in a FixedString.
            var errId = reader.ReadDeviceErrorID();
            if (errId == null) return null;
            return new DeviceError(errId, reader.ReadDeviceErrorSeverity(), new Strings.FixedString(reader.ReadLenString(LenStringConverter.LenUInt16)));
        }

        public static DeviceErrorSeverity ReadDeviceErrorSeverity(this BinaryReader reader)
        {
            // This consumes four bytes but keeps only the low byte: 0x00000102 gives severity
            // value 2.
            return (DeviceErrorSeverity)(byte)reader.ReadUInt32();
        }

        public static DeviceErrorID ReadDeviceErrorID(this BinaryReader reader)
        {
            // The check guards the four-byte ID read, so the list reader can stop at the end of
            // data instead of reading past it.
            if (reader.BaseStream.szData() >= 4)
                return new DeviceErrorID(reader.ReadUInt32());
            return null;
        }
    }
}
