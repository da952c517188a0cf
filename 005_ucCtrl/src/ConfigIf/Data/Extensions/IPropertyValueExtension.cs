/*
 * Reads and writes typed values in a property's raw byte array, and decodes them only when the
 * property's DataType matches the requested type. A getter returns null when the value is missing
 * or the type does not match. Each TryGet turns that null into false with a zero out value, while
 * setters throw InvalidOperationException. Bytes are converted with BitConverter, so they use the
 * host's byte order.
 */
using ucCtrl.ConfigIf.Internal.Data;
using SEE;
using System;
using System.Text;

namespace ucCtrl.ConfigIf.Data.Extensions {
    public static class IPropertyValueExtension {
        public static UInt32? GetUInt32(this IProperty property) {
            if (null != property.Value && property.DataType == eDataType.UInt32) {
                // Only the first four bytes are read, and an array shorter than four bytes makes
                // BitConverter throw instead of returning null.
                return BitConverter.ToUInt32(property.Value, 0);
            }
            return null;
        }
        public static bool TryGet(this IProperty property, out UInt32 value) {
            var x = property.GetUInt32();
            if (x.HasValue) {
                value = x.Value;
                return true;
            }
            value = 0;
            return false;
        }
        public static void Set(this IProperty property, UInt32 value) {
            if (null != property.Value && property.DataType == eDataType.UInt32) {
                // The existing Value must be non-null even though SetPropertyValue replaces it
                // with four new bytes.
                property.SetPropertyValue(BitConverter.GetBytes(value));
            } else {
                throw new System.InvalidOperationException("property not compatible to UInt32");
            }
        }
        public static UInt16? GetUInt16(this IProperty property) {
            if (null != property.Value && property.DataType == eDataType.UInt16) {
                return BitConverter.ToUInt16(property.Value, 0);
            }
            return null;
        }
        public static bool TryGet(this IProperty property, out UInt16 value) {
            var x = property.GetUInt16();
            if (x.HasValue) {
                value = x.Value;
                return true;
            }
            value = 0;
            return false;
        }
        public static Byte? GetByte(this IProperty property) {
            if (null != property.Value && property.DataType == eDataType.UInt8) {
                // Only the first byte is used, and any later bytes are ignored.
                return property.Value[0];
            }
            return null;
        }
        public static bool TryGet(this IProperty property, out Byte value) {
            var x = property.GetByte();
            if (x.HasValue) {
                value = x.Value;
                return true;
            }
            value = 0;
            return false;
        }
        public static void Set(this IProperty property, UInt16 value) {
            if (null != property.Value && property.DataType == eDataType.UInt16) {
                property.SetPropertyValue(BitConverter.GetBytes(value));
            } else {
                throw new System.InvalidOperationException("property not compatible to UInt32");
            }
        }

        public static DateTime? GetDateTime(this IProperty property) {
            // A timestamp is a UInt32 shown with a Date, Time or Clock view; a UInt32 with any
            // other view type gives null.
            if (null != property.Value && property.DataType == eDataType.UInt32
                && ((property.ViewType == eViewType.Date)
                    || (property.ViewType == eViewType.Time)
                    || (property.ViewType == eViewType.Clock))) {
                UInt32 x = BitConverter.ToUInt32(property.Value, 0);
                // The conversion from the raw count to a DateTime is done by Y2KTimeTools.
                return SEE.Y2KTimeTools.FromY2KTimestamp(x);
            }
            return null;
        }

        public static bool? GetBool(this IProperty property) {
            // Eight bytes are read and any nonzero value counts as true, so a bit field with
            // several bits set also reads as true.
            if (null != property.Value && property.DataType == eDataType.BitField) {
                return ((BitConverter.ToUInt64(property.Value, 0) != 0) ? true : false);
            }
            return null;
        }
        public static void Set(this IProperty property, bool value) {
            // Unlike GetBool, this setter also accepts UInt64 properties; true is stored as the
            // eight-byte value 1 and false as 0.
            if (null != property.Value && (property.DataType == eDataType.UInt64 || property.DataType == eDataType.BitField)) {
                property.SetPropertyValue(BitConverter.GetBytes((UInt64)(value ? 1 : 0)));
            } else {
                throw new System.InvalidOperationException("property not compatible to bool");
            }
        }
    }
}
