/*
 * Extension methods for arrays and byte buffers: in-place reversal, resizing, slicing and
 * concatenation, searching, and reading and writing primitive values, enums, strings and
 * marshalled structs in byte arrays. The value readers come in three forms: from index 0, from a
 * given index, and with a ref index that is advanced past the bytes consumed, so a caller can read
 * a record field by field with one cursor. Multi-byte values go through BitConverter and so use
 * the machine's byte order. Several methods are built on SubArray, which pads with default values
 * when the requested range runs past the source. A second group treats a byte array as one long
 * bit string, with byte 0 most significant, for bit shifts and bit-range extraction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZALLELOR.Extensions {
    public static partial class ArrayExtension {
        /// <summary>
        /// Reverses in place with an XOR swap and returns the same array, not a copy. Only the
        /// first half is walked: for length 5, end is 2, so indices 0 and 4, then 1 and 3, are
        /// swapped and the middle item stays. The XOR swap works because below end an index and its
        /// mirror are never the same slot.
        /// </summary>
        [System.Diagnostics.DebuggerStepperBoundary]
        public static byte[] Reverse(this byte[] aData) {
            for (int a = 0, end = aData.Length >> 1; a < end; a++) {
                aData[a] ^= aData[aData.Length - a - 1];
                aData[aData.Length - a - 1] ^= aData[a];
                aData[a] ^= aData[aData.Length - a - 1];
            }

            return aData;
        }


        /// <summary>
        /// Same in-place XOR swap as the byte overload, returning the same array.
        /// </summary>
        [System.Diagnostics.DebuggerStepperBoundary]
        public static sbyte[] Reverse(this sbyte[] aData) {
            for (int a = 0, end = aData.Length >> 1; a < end; a++) {
                aData[a] ^= aData[aData.Length - a - 1];
                aData[aData.Length - a - 1] ^= aData[a];
                aData[a] ^= aData[aData.Length - a - 1];
            }

            return aData;
        }


        /// <summary>
        /// Returns a new array of nCount items. SubArray copies the first min(Length, nCount) items
        /// and pads with defaults, then each slot past the old length is filled from
        /// Activator.CreateInstance, which gives zero for value types and needs a public
        /// parameterless constructor for reference types. For [1, 2] and nCount 4 the result is [1,
        /// 2, 0, 0]; for nCount 1 it is [1] and the loop does not run.
        /// </summary>
        public static T[] SetCount<T>(this T[] aData, int nCount) {
            T[] aNew = aData.SubArray(0, nCount);
            
            for (int a = aData.Length, end = aNew.Length; a < end; a++) {
                aNew.SetValue(Activator.CreateInstance(typeof(T)), a);
            }

            return aNew;
        }

        /// <summary>
        /// Takes everything from nIndex to the end; an nIndex at or past Length gives a zero or
        /// negative length and so an empty array.
        /// </summary>
        [System.Diagnostics.DebuggerStepperBoundary]
        public static T[] SubArray<T>(this T[] oData, int nIndex) {
            return oData.SubArray(nIndex, oData.Length - nIndex);
        }


        /// <summary>
        /// Returns a new array of exactly nLength items, or an empty one when nLength is zero or
        /// negative. Only the part inside the source is copied and the rest keeps default values:
        /// for a 4-item source, SubArray(2, 5) holds items 2 and 3 followed by three defaults.
        /// </summary>
        [System.Diagnostics.DebuggerStepperBoundary]
        public static T[] SubArray<T>(this T[] oData, int nIndex, int nLength) {
            if (nLength <= 0) {
                return new T[0];
            }

            T[] oSub = new T[nLength];
            // The copy count is clamped to what remains after nIndex; an nIndex past the end makes
            // that count negative, which Array.Copy rejects with an exception.
            Array.Copy(oData, nIndex, oSub, 0, Math.Min(oData.Length - nIndex, nLength));
            return oSub;
        }


        /// <summary>
        /// Always allocates a new array one item longer, so each call copies the whole input; the
        /// input array is left unchanged.
        /// </summary>
        [System.Diagnostics.DebuggerStepperBoundary]
        public static T[] Add<T>(this T[] aThis, T oAdd) {
            T[] aResult = new T[aThis.Length + 1];
            Array.Copy(aThis, 0, aResult, 0, aThis.Length);
            aResult[aThis.Length] = oAdd;

            return aResult;
        }


        /// <summary>
        /// When either side is null or empty, the other argument is returned as is, not copied, so
        /// the result can be the caller's own array; if both are null, null is returned. Otherwise
        /// the result is a new array holding aThis followed by aAdd.
        /// </summary>
        [System.Diagnostics.DebuggerStepperBoundary]
        public static T[] AddArray<T>(this T[] aThis, T[] aAdd) {
            if (aAdd == null || aAdd.Length == 0) {
                return aThis;
            }

            if (aThis == null || aThis.Length == 0) {
                return aAdd;
            }

            T[] aResult = new T[aThis.Length + aAdd.Length];
            Array.Copy(aThis,  0, aResult, 0, aThis.Length);
            Array.Copy(aAdd,   0, aResult, aThis.Length, aAdd.Length);

            return aResult;
        }


        /// <summary>
        /// Same shortcuts as above. A null or empty aThis returns a new array holding nLength
        /// items of aAdd from nIndex.
        /// </summary>
        [System.Diagnostics.DebuggerStepperBoundary]
        public static T[] AddArray<T>(this T[] aThis, T[] aAdd, int nIndex, int nLength) {
            if (aAdd == null || aAdd.Length == 0) {
                return aThis;
            }

            if (aThis == null || aThis.Length == 0) {
                return aAdd.SubArray(nIndex, nLength);
            }

            // Outside the shortcuts the range is copied with Array.Copy, so nIndex + nLength must
            // lie within aAdd; only the empty-aThis path pads with defaults through SubArray.
            T[] aResult = new T[aThis.Length + nLength];
            Array.Copy(aThis, 0,      aResult, 0,       aThis.Length);
            Array.Copy(aAdd,  nIndex, aResult, aThis.Length, nLength);

            return aResult;
        }


        /// <summary>
        /// Unlike the array overloads this has no shortcuts: Concat enumerates both sides and a new
        /// array is always built.
        /// </summary>
        [System.Diagnostics.DebuggerStepperBoundary]
        public static T[] AddArray<T>(this T[] aThis, IEnumerable<T> iAdd) {
            return aThis.Concat(iAdd).ToArray();
        }


        /// <summary>
        /// Returns default(T) for an empty array, which cannot be told apart from a real last item
        /// equal to the default.
        /// </summary>
        [System.Diagnostics.DebuggerStepperBoundary]
        public static T LastItem<T>(this T[] aThis) {
            if (aThis.Length == 0){
                return default(T);
            }

            return aThis[aThis.Length - 1];
        }


        public static int IndexOf<T>(this T[] aThis, T oItem) {
            return aThis.IndexOf(oItem, 0);
        }


        /// <summary>
        /// Compares with aThis[n].Equals, so every element scanned before a match must be non-null;
        /// a start at or past Length returns -1 without scanning.
        /// </summary>
        public static int IndexOf<T>(this T[] aThis, T oItem, int nStartIndex) {
            for (int n = nStartIndex, end = aThis.Length; n < end; n++) {
                if (aThis[n].Equals(oItem)) {
                    return n;
                }
            }
            return -1;
        }
        
        
        /// <summary>
        /// Searches from index 0 by passing 0 as the start to the overload that takes one.
        /// </summary>
        public static int IndexOfSequence<T>(this T[] aThis, T[] aCompare) {
            return aThis.IndexOfSequence(aCompare, 0);
        }
        
        
        public static int LastIndexOf<T>(this T[] aThis, T oItem) {
            return aThis.LastIndexOf(oItem, aThis.Length - 1);
        }
        
        
        /// <summary>
        /// The start is clamped to the last index, so a start past the end scans the whole array,
        /// and a negative start returns -1. As in IndexOf, scanned elements must be non-null
        /// because Equals is called on them.
        /// </summary>
        public static int LastIndexOf<T>(this T[] aThis, T oItem, int nStartIndex) {
            for (int n = Math.Min(aThis.Length - 1, nStartIndex); n >= 0; n--) {
                if (aThis[n].Equals(oItem)) {
                    return n;
                }
            }
            return -1;
        }

        
        /// <summary>
        /// Passes Length as the start position to the overload that takes one.
        /// </summary>
        public static int LastIndexOfSequence<T>(this T[] aThis, T[] aCompare) {
            return aThis.LastIndexOfSequence(aCompare, aThis.Length);
        }
        


        /// <summary>
        /// Marshals bytes into a boxed instance of oType, which must be a value type. A positive
        /// nOffset first copies the tail from that offset; zero or negative offsets read from the
        /// start. The bytes from the offset must number at least Marshal.SizeOf(oType), since
        /// PtrToStructure reads that many from the pinned address.
        /// </summary>
        public static object ByteArrayToStruct(this byte[] aBuffer, int nOffset, Type oType) {
            if (aBuffer == null) {
                throw new ArgumentNullException("aBuffer");
            }
            
            if (oType == null) {
                throw new ArgumentNullException("oType");
            }

            if (!oType.IsValueType) {
                throw new ArgumentException("Das Ziel der Konvertierung ist kein Werttyp.");
            }

            byte[] aData = aBuffer;

            if (nOffset > 0) {
                aData = aBuffer.SubArray(nOffset);
            }

            object oStruct = null;
            // Pinning stops the garbage collector from moving the array while its address is in
            // use; the finally frees the handle even when PtrToStructure throws.
            System.Runtime.InteropServices.GCHandle oHandle = System.Runtime.InteropServices.GCHandle.Alloc(aData, System.Runtime.InteropServices.GCHandleType.Pinned);
            try {
                oStruct = System.Runtime.InteropServices.Marshal.PtrToStructure(oHandle.AddrOfPinnedObject(), oType);
            }
            finally {
                oHandle.Free();
            }
            
            return oStruct;
        }


        /// <summary>
        /// Unboxes the result of the Type overload, so T must be exactly the marshalled value type.
        /// </summary>
        public static T ByteArrayToStruct<T>(this byte[] aBuffer, int nOffset) {
            return (T)aBuffer.ByteArrayToStruct(nOffset, typeof(T));
        }


        /// <summary>
        /// Writes a boxed value type into a new buffer of Marshal.SizeOf bytes, using the interop
        /// marshaller's layout, which can differ from the managed layout.
        /// </summary>
        public static byte[] StructToByteArray(this object oStructure) {
            if (oStructure == null) {
                throw new ArgumentNullException("oStructure");
            }
            
            Type oType = oStructure.GetType();
            if (!oType.IsValueType) {
                throw new ArgumentException("oStructure");
            }

            int nSize = System.Runtime.InteropServices.Marshal.SizeOf(oType);

            byte[] aBuffer = new byte[nSize];
            System.Runtime.InteropServices.GCHandle oHandle = System.Runtime.InteropServices.GCHandle.Alloc(aBuffer, System.Runtime.InteropServices.GCHandleType.Pinned);
            try {
                // false tells StructureToPtr not to free old contents at the address first; the
                // buffer was just allocated, so there is nothing to free.
                System.Runtime.InteropServices.Marshal.StructureToPtr(oStructure, oHandle.AddrOfPinnedObject(), false);
            }
            finally {
                oHandle.Free();
            }

            return aBuffer;
        }



        #region ToString

        public static string ToString(this byte[] abyData, int nBase) {
            return ZALLELOR.Converter.DataConverter.ByteArrayToString(abyData, nBase);
        }

        public static string ToAsciiString(this byte[] abyData) {
            return abyData.ToAsciiString(0, abyData.Length);
        }


        /// <summary>
        /// Reads from nIndex to the end of the array.
        /// </summary>
        public static string ToAsciiString(this byte[] abyData, int nIndex) {
            return abyData.ToAsciiString(nIndex, abyData.Length - nIndex);
        }


        /// <summary>
        /// Decodes nCount bytes as ASCII and cuts at the first NUL, so a fixed-size zero-padded
        /// field yields just its text: bytes 'A', 'B', 0, 'C' give AB. The ASCII decoder turns
        /// bytes above 0x7F into '?'.
        /// </summary>
        public static string ToAsciiString(this byte[] abyData, int nIndex, int nCount) {
            string szString = System.Text.Encoding.ASCII.GetString(abyData, nIndex, nCount);

            int nIndexOf = szString.IndexOf('\0');
            if (nIndexOf >= 0) {
                szString = szString.Substring(0, nIndexOf);
            }

            return szString;
        }


        public static string ToUtf8String(this byte[] abyData) {
            return abyData.ToUtf8String(0, abyData.Length);
        }

        /// <summary>
        /// Starts at index 0; see the ref overload for the length prefix.
        /// </summary>
        public static string ToUtf8String(this byte[] abyData, bool bIncLength) {
            return abyData.ToUtf8String(0, bIncLength);
        }


        /// <summary>
        /// Copies nIndex into a local so the ref overload can advance it without changing the
        /// caller's value.
        /// </summary>
        public static string ToUtf8String(this byte[] abyData, int nIndex, bool bIncLength) {
            int nLength = nIndex;

            return abyData.ToUtf8String(ref nLength, bIncLength);
        }


        /// <summary>
        /// Decodes a UTF-8 string at nIndex and advances nIndex past it. With bIncLength, the first
        /// two bytes are a UInt16 byte count in machine byte order and nIndex moves past them
        /// first; without it, the count is the rest of the array cast to ushort. For bytes 03 00 61
        /// 62 63 on a little-endian machine with nIndex 0, the count is 3, the text is abc and
        /// nIndex ends at 5.
        /// </summary>
        public static string ToUtf8String(this byte[] abyData, ref int nIndex, bool bIncLength) {
            ushort uwLenght = (ushort)(abyData.Length - nIndex);

            if (bIncLength) {
                uwLenght = BitConverter.ToUInt16(abyData, nIndex);
                nIndex += 2;
            }

            string szString = System.Text.Encoding.UTF8.GetString(abyData, nIndex, uwLenght);

            // Text after the first NUL is dropped, but nIndex still advances by the full byte
            // count so the next field is read from the right place.
            int nIndexOf = szString.IndexOf('\0');
            if (nIndexOf >= 0) {
                szString = szString.Substring(0, nIndexOf);
            }

            nIndex += uwLenght;

            return szString;
        }


        /// <summary>
        /// Unlike the other UTF-8 overloads, this keeps NUL characters and moves no index.
        /// </summary>
        public static string ToUtf8String(this byte[] abyData, int nIndex, int nCount) {
            return System.Text.Encoding.UTF8.GetString(abyData, nIndex, nCount);
        }

        #endregion

        #region To Value

        public static bool ToBool(this byte[] abyData) {
            return abyData.ToBool(0);
        }

        /// <summary>
        /// BitConverter.ToBoolean reads one byte and treats any nonzero value as true.
        /// </summary>
        public static bool ToBool(this byte[] abyData, int nIndex) {
            return BitConverter.ToBoolean(abyData, nIndex);
        }


        /// <summary>
        /// Each ref overload reads at nIndex and then advances it by the value's width in bytes, so
        /// consecutive calls walk a packed record.
        /// </summary>
        public static bool ToBool(this byte[] abyData, ref int nIndex) {
            bool bResult = BitConverter.ToBoolean(abyData, nIndex);
            nIndex++;
            return bResult;
        }


        /// <summary>
        /// Reinterprets the byte as signed in the default unchecked context: 0xFF gives -1 and 0x80
        /// gives -128.
        /// </summary>
        public static sbyte ToI8(this byte[] abyData) {
            return (sbyte)abyData[0];
        }


        public static sbyte ToI8(this byte[] abyData, int nIndex) {
            return (sbyte)abyData[nIndex];
        }


        public static sbyte ToI8(this byte[] abyData, ref int nIndex) {
            sbyte bResult = (sbyte)abyData[nIndex];
            nIndex++;
            return bResult;
        }


        public static byte ToUI8(this byte[] abyData) {
            return abyData[0];
        }


        public static byte ToUI8(this byte[] abyData, int nIndex) {
            return abyData[nIndex];
        }


        public static byte ToUI8(this byte[] abyData, ref int nIndex) {
            byte byResult = abyData[nIndex];
            nIndex++;
            return byResult;
        }


        public static short ToI16(this byte[] abyData) {
            return abyData.ToI16(0);
        }

        /// <summary>
        /// Reads two bytes in machine byte order; on a little-endian machine bytes 34 12 give
        /// 0x1234.
        /// </summary>
        public static short ToI16(this byte[] abyData, int nIndex) {
            return BitConverter.ToInt16(abyData, nIndex);
        }


        public static short ToI16(this byte[] abyData, ref int nIndex) {
            short sResult = BitConverter.ToInt16(abyData, nIndex);
            nIndex += 2;
            return sResult;
        }


        public static ushort ToUI16(this byte[] abyData) {
            return abyData.ToUI16(0);
        }

        public static ushort ToUI16(this byte[] abyData, int nIndex) {
            return BitConverter.ToUInt16(abyData, nIndex);
        }


        public static ushort ToUI16(this byte[] abyData, ref int nIndex) {
            ushort usResult = BitConverter.ToUInt16(abyData, nIndex);
            nIndex += 2;
            return usResult;
        }


        public static int ToI32(this byte[] abyData) {
            return abyData.ToI32(0);
        }

        public static int ToI32(this byte[] abyData, int nIndex) {
            return BitConverter.ToInt32(abyData, nIndex);
        }


        public static int ToI32(this byte[] abyData, ref int nIndex) {
            int nResult = BitConverter.ToInt32(abyData, nIndex);
            nIndex += 4;
            return nResult;
        }


        public static uint ToUI32(this byte[] abyData) {
            return abyData.ToUI32(0);
        }

        public static uint ToUI32(this byte[] abyData, int nIndex) {
            return BitConverter.ToUInt32(abyData, nIndex);
        }


        public static uint ToUI32(this byte[] abyData, ref int nIndex) {
            uint unResult = BitConverter.ToUInt32(abyData, nIndex);
            nIndex += 4;
            return unResult;
        }


        public static long ToI64(this byte[] abyData) {
            return abyData.ToI64(0);
        }

        public static long ToI64(this byte[] abyData, int nIndex) {
            return BitConverter.ToInt64(abyData, nIndex);
        }


        public static long ToI64(this byte[] abyData, ref int nIndex) {
            long nlResult = BitConverter.ToInt64(abyData, nIndex);
            nIndex += 8;
            return nlResult;
        }


        public static ulong ToUI64(this byte[] abyData) {
            return abyData.ToUI64(0);
        }

        public static ulong ToUI64(this byte[] abyData, int nIndex) {
            return BitConverter.ToUInt64(abyData, nIndex);
        }


        public static ulong ToUI64(this byte[] abyData, ref int nIndex) {
            ulong ulResult = BitConverter.ToUInt64(abyData, nIndex);
            nIndex += 8;
            return ulResult;
        }


        public static T ToEnum<T>(this byte[] abyData) {
            return abyData.ToEnum<T>(0);
        }

        /// <summary>
        /// The width read is the marshalled size of the enum's underlying type, 1, 2 or 4 bytes;
        /// long- and ulong-based enums fall to the default branch and throw
        /// NotImplementedException.
        /// </summary>
        public static T ToEnum<T>(this byte[] abyData, int nIndex) {
            int nSizeOf = System.Runtime.InteropServices.Marshal.SizeOf(Enum.GetUnderlyingType(typeof(T)));

            switch (nSizeOf) {
            // Enum.ToObject converts the unsigned value to the enum's own underlying type, so
            // sbyte-, short- and int-based enums are handled as well.
            case 1: return (T)Enum.ToObject(typeof(T), abyData.ToUI8(nIndex));
            case 2: return (T)Enum.ToObject(typeof(T), abyData.ToUI16(nIndex)); 
            case 4: return (T)Enum.ToObject(typeof(T), abyData.ToUI32(nIndex));
            default: throw new NotImplementedException(); 
            }
        }


        /// <summary>
        /// Same width rule; the ref reader for that width advances nIndex by 1, 2 or 4.
        /// </summary>
        public static T ToEnum<T>(this byte[] abyData, ref int nIndex) {
            int nSizeOf = System.Runtime.InteropServices.Marshal.SizeOf(Enum.GetUnderlyingType(typeof(T)));

            switch (nSizeOf) {
            case 1: return (T)Enum.ToObject(typeof(T), abyData.ToUI8(ref nIndex));
            case 2: return (T)Enum.ToObject(typeof(T), abyData.ToUI16(ref nIndex));
            case 4: return (T)Enum.ToObject(typeof(T), abyData.ToUI32(ref nIndex));
            default: throw new NotImplementedException(); 
            }
        }


        public static Version ToVersion(this byte[] abyData) {
            return abyData.ToVersion(0);
        }

        public static Version ToVersion(this byte[] abyData, int nIndex) {
            return new Version(abyData, nIndex);
        }


        /// <summary>
        /// The ref overload counts a Version as 16 bytes of the buffer.
        /// </summary>
        public static Version ToVersion(this byte[] abyData, ref int nIndex) {
            Version kVersion = new Version(abyData, nIndex);
            nIndex += 16;
            return kVersion;
        }


        public static VersionSpan ToVersionSpan(this byte[] abyData) {
            return new VersionSpan(abyData);
        }


        public static VersionSpan ToVersionSpan(this byte[] abyData, int nIndex) {
            return new VersionSpan(abyData, nIndex);
        }


        /// <summary>
        /// The ref overload counts a VersionSpan as 32 bytes of the buffer.
        /// </summary>
        public static VersionSpan ToVersionSpan(this byte[] abyData, ref int nIndex) {
            VersionSpan kSpan = new VersionSpan(abyData, nIndex);
            nIndex += 32;
            return kSpan;
        }


        #endregion

        public static string ToAsciiArray(this byte[] abyData) {
            return ZALLELOR.Converter.DataConverter.ByteArrayToAsciiString(abyData, true);
        }


        /// <summary>
        /// Shifts the whole array left by nCount bits as one bit string with byte 0 most
        /// significant; bits leaving byte 0 are dropped, zeros enter at the end, and the result has
        /// the same length. A zero count returns the source itself rather than a copy, and a
        /// negative count shifts right instead.
        /// </summary>
        public static byte[] ShiftLeft(this byte[] aSource, int nCount) {
            if (nCount == 0) {
                return aSource;
            }

            if (nCount < 0) {
                return aSource.ShiftRight(-1 * nCount);
            }

            ushort uwOldBytes = 0;
            byte[] aResult = new byte[aSource.Length];

            // The shift splits into whole bytes and a remainder of 0 to 7 bits; each byte is
            // shifted by the remainder inside a 16-bit window so its top bits spill into the high
            // byte.
            int nPreByteCount = nCount / 8;
            int nInByteMove = nCount % 8;

            int n = 0;
            for (int end = aSource.Length; n < end; n++) {
                // The window for byte n holds byte n-1's shifted low part in its high byte and
                // takes byte n's top bits there too, so its high byte is byte n-1 of the shifted
                // result, stored nPreByteCount places earlier.
                ushort uwCurrent = aSource[n];
                uwCurrent <<= nInByteMove;
                uwCurrent |= uwOldBytes;

                if (n - nPreByteCount - 1 >= 0) {
                    aResult[n - nPreByteCount - 1] = (byte)(uwCurrent >> 8);
                }

                uwOldBytes = (ushort)((uwCurrent & 0xFF) << 8);
            }

            // The final carry is the last byte of the shifted result, with zeros brought in. Trace
            // for 0x12 0x34 shifted by 4: windows 0x0120 and 0x2340 write 0x23, then this writes
            // 0x40, giving 0x23 0x40.
            if (n - nPreByteCount - 1 >= 0) {
                aResult[n - nPreByteCount - 1] = (byte)(uwOldBytes >> 8);
            }

            return aResult;
        }


        /// <summary>
        /// Shifts right by nCount bits over the same bit string: zeros enter at byte 0 and bits
        /// leaving the last byte are dropped. A zero count returns the source itself, and a
        /// negative count shifts left.
        /// </summary>
        public static byte[] ShiftRight(this byte[] aSource, int nCount) {
            if (nCount == 0) {
                return aSource;
            }

            if (nCount < 0) {
                return aSource.ShiftLeft(-1 * nCount);
            }

            ushort uwOldBytes = 0;
            byte[] aResult = new byte[aSource.Length];

            int nPreByteCount = nCount / 8;
            // Shifting each byte left by 8 minus the remainder inside a 16-bit window puts the
            // bits that stay in this output byte into the high byte and those that spill into the
            // next output byte into the low byte. A whole-byte shift gives 8, which moves each
            // byte into the high byte unchanged.
            int nInByteMove = 8 - (nCount % 8);

            for (int n = 0, end = aSource.Length; n < end; n++) {
                ushort uwCurrent = aSource[n];
                uwCurrent <<= nInByteMove;
                uwCurrent |= uwOldBytes;

                // Stops once the target index passes the end; source bytes that would land there
                // are dropped. Trace for 0x12 0x34 shifted by 4: windows 0x0120 and 0x2340 give
                // 0x01 0x23.
                if (n + nPreByteCount >= aResult.Length) {
                    break;
                }

                aResult[n + nPreByteCount] = (byte)(uwCurrent >> 8);
                uwOldBytes = (ushort)((uwCurrent & 0xFF) << 8);
            }

            return aResult;
        }



        /// <summary>
        /// Extracts nBitCount bits starting at bit nBitIndex, where bit 0 is the most significant
        /// bit of byte 0, and returns them right-aligned in the fewest whole bytes. The covering
        /// bytes are copied, shifted right so the last wanted bit becomes the lowest bit, then
        /// trimmed from the front. For bytes AB CD, index 4 and count 8, the two covering bytes
        /// shift right by 4 to 0A BC, only the last is kept, and the result is BC.
        /// </summary>
        public static byte[] GetBitArray(this byte[] aData, int nBitIndex, int nBitCount) {
            int nBitOffset = nBitIndex & 7;
            int nByteOffset = nBitIndex >> 3;

            // Bytes covering the range including its leading bit offset, versus bytes needed for
            // the count alone; for offset 4 and count 8 these are 2 and 1. The + binds before >>,
            // so the first term is (offset + count) >> 3.
            int nByteLengthWithOffset = (nBitOffset + nBitCount >> 3) + (((nBitOffset + nBitCount) & 7) > 0 ? 1 : 0);
            int nByteLengthWithoutOffset = (nBitCount >> 3) + (((nBitCount & 7) > 0) ? 1 : 0);

            // Right-aligns the last wanted bit. When the range ends on a byte boundary, the shift
            // is 0.
            byte[] aResult = aData.SubArray(nByteOffset, nByteLengthWithOffset).ShiftRight((8 - ((nBitOffset + nBitCount) % 8)) % 8);
            aResult = aResult.SubArray(aResult.Length - nByteLengthWithoutOffset);
            if ((nBitCount & 7) > 0) {
                // Clears the bits above the count's remainder in the first byte, which still hold
                // bits from before the range.
                aResult[0] &= (byte)((1 << (nBitCount & 7)) - 1);
            }
            return aResult;
        }


        /// <summary>
        /// Splits the data into chunks of Marshal.SizeOf(T) bytes and turns each into a T through
        /// CastTo; a length that is not an exact multiple throws ArgumentException. Marshal.SizeOf
        /// gives 4 for bool, so bool items take 4 bytes each, of which only the first is read.
        /// </summary>
        public static T[] ToArray<T>(this byte[] aData) {
            int nSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(T));

            if ((aData.Length % nSize) != 0) {
                throw new ArgumentException();
            }

            T[] aReturn = new T[aData.Length / nSize];

            for (int n = 0; n < aReturn.Length; n++) {
                aReturn[n] = aData.SubArray(n * nSize, nSize).CastTo<T>();
            }

            return aReturn;
        }


        /// <summary>
        /// The range must end within the data; the full range skips the copy made by SubArray.
        /// </summary>
        public static T[] ToArray<T>(this byte[] aData, int nStartIndex, int nCount) {
            if (nStartIndex + nCount > aData.Length) {
                throw new ArgumentOutOfRangeException();
            }

            if (nStartIndex == 0 && nCount == aData.Length) {
                return aData.ToArray<T>();
            }

            return aData.SubArray(nStartIndex, nCount).ToArray<T>();
        }


        /// <summary>
        /// Reads one T from the start of the data; the size check uses the marshalled size, and
        /// bytes past it are ignored. The listed integer and bool types are read with BitConverter
        /// in machine byte order; every other type is passed to Convert.ChangeType with the array
        /// itself as the value.
        /// </summary>
        public static T CastTo<T>(this byte[] aData) {
            if (System.Runtime.InteropServices.Marshal.SizeOf(typeof(T)) > aData.Length) {
                throw new ArgumentOutOfRangeException();
            }

            switch (Type.GetTypeCode(typeof(T))) {
            case TypeCode.Boolean: return (T)(object)BitConverter.ToBoolean(aData, 0);
            case TypeCode.Byte:    return (T)(object)aData[0];
            case TypeCode.Int16:   return (T)(object)BitConverter.ToInt16(aData, 0);
            case TypeCode.Int32:   return (T)(object)BitConverter.ToInt32(aData, 0);
            case TypeCode.Int64:   return (T)(object)BitConverter.ToInt64(aData, 0);
            case TypeCode.SByte:   return (T)(object)(sbyte)aData[0];
            case TypeCode.UInt16:  return (T)(object)BitConverter.ToUInt16(aData, 0);
            case TypeCode.UInt32:  return (T)(object)BitConverter.ToUInt32(aData, 0);
            case TypeCode.UInt64:  return (T)(object)BitConverter.ToUInt64(aData, 0);
            default:               return (T)Convert.ChangeType(aData, typeof(T));
            }

        }


        /// <summary>
        /// The start must lie inside the array; index 0 avoids copying the tail.
        /// </summary>
        public static T CastTo<T>(this byte[] aData, int nStartIndex) {
            if (nStartIndex >= aData.Length) {
                throw new ArgumentOutOfRangeException();
            }

            if (nStartIndex == 0) {
                return aData.CastTo<T>();
            }

            return aData.SubArray(nStartIndex).CastTo<T>();
        }


        /// <summary>
        /// An sbyte is stored as its two's-complement byte; the wider types use BitConverter in
        /// machine byte order.
        /// </summary>
        public static byte[] ToByteArray(this sbyte   cValue)    { return new byte[] { unchecked((byte)cValue) }; }
        public static byte[] ToByteArray(this short   sValue)    { return BitConverter.GetBytes(sValue); }
        public static byte[] ToByteArray(this int     nValue)    { return BitConverter.GetBytes(nValue); }
        public static byte[] ToByteArray(this long    lValue)    { return BitConverter.GetBytes(lValue); }
        public static byte[] ToByteArray(this byte    byValue)   { return new byte[] { byValue }; }
        public static byte[] ToByteArray(this ushort  wValue)    { return BitConverter.GetBytes(wValue); }
        public static byte[] ToByteArray(this uint    nValue)    { return BitConverter.GetBytes(nValue); }
        public static byte[] ToByteArray(this ulong   ulValue)   { return BitConverter.GetBytes(ulValue); }


        public static IEnumerable<T> Intersection<T>(this IEnumerable<T> aArray1, IEnumerable<T> aArray2) {
            // The default comparison calls Equals on items of aArray1, which must therefore be
            // non-null.
            return aArray1.Intersection(aArray2, (oItem1, oItem2) => oItem1.Equals(oItem2));
        }


        /// <summary>
        /// Keeps each item of aArray1 that matches some item of aArray2 under farEqually, in
        /// aArray1's order and with its duplicates. aArray2 is enumerated again for each item of
        /// aArray1, so the cost is the product of the two sizes, and the list is built in full
        /// before returning.
        /// </summary>
        public static IEnumerable<T1> Intersection<T1, T2>(this IEnumerable<T1> aArray1, IEnumerable<T2> aArray2, Func<T1, T2, bool> farEqually) {
            List<T1> aIntersection = new List<T1>();

            foreach(T1 o1 in aArray1) {
                foreach (T2 o2 in aArray2) {
                    if (farEqually(o1, o2)) {
                        aIntersection.Add(o1);
                        break;
                    }
                }
            }

            return aIntersection;
        }

        
        public static IEnumerable<T> UniqueItems<T>(this IEnumerable<T> aSource, IEnumerable<T> aCompare) {
            return aSource.UniqueItems(aCompare, (oSource, oCompare) => oSource.Equals(oCompare));
        }


        /// <summary>
        /// The complement of Intersection: keeps items of aSource with no match in aCompare, again
        /// in order and with duplicates, so [1, 2, 2, 3] against [2] gives [1, 3].
        /// </summary>
        public static IEnumerable<T1> UniqueItems<T1, T2>(this IEnumerable<T1> aSource, IEnumerable<T2> aCompare, Func<T1, T2, bool> farEqually) {
            List<T1> aUniqueSequence = new List<T1>();

            foreach(T1 oItem1 in aSource) {
                bool bContains = false;

                foreach (T2 oItem2 in aCompare) {
                    if (farEqually(oItem1, oItem2)) {
                        bContains = true;
                        break;
                    }
                }

                if (!bContains) {
                    aUniqueSequence.Add(oItem1);
                }
            }

            return aUniqueSequence;
        }
    }
}
