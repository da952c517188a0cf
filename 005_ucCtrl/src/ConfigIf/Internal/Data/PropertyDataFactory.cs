/*
 * Reads one property value from a binary stream, choosing how many bytes to consume from the
 * property's data type. Fixed-width types read their size directly, and length-prefixed arrays and
 * text keep their two-byte prefix in the returned array. Bit fields take their width from a
 * MemSizeAttribute.
 */
using System.IO;
using System.Runtime.InteropServices;
using ucCtrl.ConfigIf.Data;


namespace ucCtrl.ConfigIf.Internal.Data
{
    public static class PropertyDataFactory
    {
        /// <summary>
        /// Reads the raw value bytes of a property with the given data type
        /// </summary>
        public static byte[] Parse_Value( BinaryReader reader, eDataType dataType, PropertyAttributes attributes )
        {
            switch ( dataType ) {
                case eDataType.None:
                    return null;
                case eDataType.Int8:
                    return reader.ReadBytes( 1 );
                case eDataType.Int16:
                    return reader.ReadBytes( 2 );
                case eDataType.Int32:
                    return reader.ReadBytes( 4 );
                case eDataType.Int64:
                    return reader.ReadBytes( 8 );
                case eDataType.UInt8:
                    return reader.ReadBytes( 1 );
                case eDataType.UInt16:
                    return reader.ReadBytes( 2 );
                case eDataType.UInt32:
                    return reader.ReadBytes( 4 );
                case eDataType.UInt64:
                case eDataType.GpsPoint:
                    return reader.ReadBytes( 8 );
                case eDataType.Array:
                case eDataType.Ascii:
                case eDataType.Utf8: {
                        // Length prefixed data, the length is kept in front of the value
                        var length = reader.ReadUInt16();
                        // Marshal.SizeOf of the ushort length is 2, so the stream is sized for
                        // prefix plus data, e.g. length 3 gives a 5-byte buffer holding 03 00
                        // followed by the three bytes.
                        var stream = new MemoryStream( Marshal.SizeOf( length ) + length );
                        var writer = new BinaryWriter( stream );
                        writer.Write( length );
                        // If the stream ends early, ReadBytes returns fewer than length bytes, and
                        // this Write then throws ArgumentException.
                        writer.Write( reader.ReadBytes( length ), 0, length );
                        // GetBuffer returns the underlying array, whose size equals the capacity
                        // because the writes never go past it.
                        return stream.GetBuffer();
                    }
                case eDataType.BitField: {
                        var memSize = attributes.GetOrDefault<MemSizeAttribute>();
                        // Without a MemSizeAttribute the field is read as 8 bytes.
                        return reader.ReadBytes( ( int )( memSize?.NumBytes ?? 8u ) );
                    }
                case eDataType.Version:
                    return reader.ReadBytes( 16 );
                default:
                    // Unknown types consume nothing and return null, as None does.
                    return null;
            }
        }
    }
}
