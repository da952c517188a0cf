/*
 * Attribute types that each carry a few numbers from an element description and pack them into a
 * 64-bit extension value by ORing bits in. MaxLen, ArrayDef, MemSize and Bitfield write into the
 * memory extension, while Poll, UMinMax, SMinMax and LED write into the value extension.
 * ValueDefAttribute packs nothing, and its numbers are read directly. Every type has Clone and
 * field-wise Equals, and the interface Equals overloads cast with as, so an attribute of another
 * type compares unequal.
 */
using System;
using SEE;


namespace ucCtrl.ConfigIf.Data
{
    // Attributes shared with property descriptors
    public class PollAttribute : IValueAttribute, IEquatable<PollAttribute>
    {
        public uint PollCycle_ms { get; }

        internal PollAttribute( uint pollCycle_ms ) => PollCycle_ms = pollCycle_ms;

        /// <summary>
        /// The cycle is placed in bits 32–63, e.g. 100 ms ORs in 0x0000006400000000.
        /// </summary>
        public void ModifyValueExt( ref ulong valExt ) => valExt |= (PollCycle_ms & 0xffffffffUL) << 32;

        public IAttribute Clone() => new PollAttribute( PollCycle_ms );

        public bool Equals( PollAttribute other )
        {
            if ( other == null ) {
                return false;
            }
            return PollCycle_ms == other.PollCycle_ms;
        }

        bool IEquatable<IAttribute>.Equals( IAttribute other ) => Equals( other as PollAttribute );
        bool IEquatable<IValueAttribute>.Equals( IValueAttribute other ) => Equals( other as PollAttribute );
    }


    public class UMinMaxAttribute : IValueAttribute, IEquatable<UMinMaxAttribute>
    {
        // For uints (UInt8, UInt16, UInt32, bitfield)
        public uint MinVal { get; }
        public uint MaxVal { get; }

        internal UMinMaxAttribute( uint minVal, uint maxVal )
        {
            // Zero for both bounds is taken as no limit, so the stored range becomes
            // 0..uint.MaxValue, and a range of exactly 0..0 cannot be expressed.
            if ( ( minVal == 0 ) && ( maxVal == 0 ) ) {
                MaxVal = uint.MaxValue;     // We assume that if both parameter are set to '0' the standard value range is the valid one
                MinVal = 0;
            }
            else {
                MaxVal = maxVal;    // Implementinbg with uint range
                MinVal = minVal;
            }
        }

        public void ModifyValueExt( ref ulong valExt )
        {
            // MaxVal goes to bits 32–63 and MinVal to bits 0–31, e.g. min 10 and max 200 give
            // 0x000000C80000000A.
            valExt |= ( ( MaxVal & 0xffffffffUL ) << 32 ) | ( MinVal & 0xffffffffUL );
        }

        public IAttribute Clone() => new UMinMaxAttribute( MinVal, MaxVal );

        public bool Equals( UMinMaxAttribute other )
        {
            if ( other == null ) {
                return false;
            }
            return MinVal == other.MinVal && MaxVal == other.MaxVal;
        }

        bool IEquatable<IAttribute>.Equals( IAttribute other ) => Equals( other as UMinMaxAttribute );
        bool IEquatable<IValueAttribute>.Equals( IValueAttribute other ) => Equals( other as UMinMaxAttribute );
    }


    public class SMinMaxAttribute : IValueAttribute, IEquatable<SMinMaxAttribute>
    {
        // For signed ints (Int8, Int16, Int32)
        public int MinVal { get; }
        public int MaxVal { get; }

        internal SMinMaxAttribute( int minVal, int maxVal )
        {
            // Zero for both bounds widens to the full int range, so a range of exactly 0..0 cannot
            // be expressed.
            if ( ( minVal == 0 ) && ( maxVal == 0 ) ) {
                MinVal = int.MinValue;      // We assume that if both parameter are set to '0' the standard value range is the valid one
                MaxVal = int.MaxValue;
            }
            else {
                MaxVal = maxVal;
                MinVal = minVal;
            }
        }

        public void ModifyValueExt( ref ulong valExt )
        {
            // The unchecked block keeps the negative-to-ulong casts from throwing if the build
            // enables overflow checking.
            unchecked {
                // Negative values are sign-extended by the cast and then masked to their
                // two's-complement low 32 bits, e.g. min -1 and max 5 give 0x00000005FFFFFFFF.
                valExt |= ( ( ( ulong )MaxVal & 0xffffffff ) << 32 ) | ( ( ulong )MinVal & 0xffffffff );
            }
        }

        public IAttribute Clone() => new SMinMaxAttribute( MinVal, MaxVal );

        public bool Equals( SMinMaxAttribute other )
        {
            if ( other == null ) {
                return false;
            }
            return MinVal == other.MinVal && MaxVal == other.MaxVal;
        }

        bool IEquatable<IAttribute>.Equals( IAttribute other ) => Equals( other as SMinMaxAttribute );
        bool IEquatable<IValueAttribute>.Equals( IValueAttribute other ) => Equals( other as SMinMaxAttribute );
    }


    public class MaxLenAttribute : IMemoryAttribute, IEquatable<MaxLenAttribute>
    {
        public ushort MaxLen { get; }

        internal MaxLenAttribute( ushort maxLen ) => MaxLen = maxLen;

        /// <summary>
        /// MaxLen lands in bits 0–15 of the memory extension.
        /// </summary>
        public void ModifyMemoryExt( ref ulong memExt ) => memExt |= ( uint )( MaxLen & 0xffff );

        public IAttribute Clone() => new MaxLenAttribute( MaxLen );

        public bool Equals( MaxLenAttribute other )
        {
            if ( other == null ) {
                return false;
            }
            return MaxLen == other.MaxLen;
        }

        bool IEquatable<IAttribute>.Equals( IAttribute other ) => Equals( other as MaxLenAttribute );
        bool IEquatable<IMemoryAttribute>.Equals( IMemoryAttribute other ) => Equals( other as MaxLenAttribute );
    }


    public class ArrayDefAttribute : IMemoryAttribute, IEquatable<ArrayDefAttribute>
    {
        public eDataType Type { get; }

        internal ArrayDefAttribute( eDataType dataType ) => Type = dataType;

        /// <summary>
        /// The data type's byte value lands in bits 16–23 of the memory extension.
        /// </summary>
        public void ModifyMemoryExt( ref ulong memExt ) => memExt |= ( uint )( ( ( byte )Type & 0xff ) << 16 );

        public IAttribute Clone() => new ArrayDefAttribute( Type );

        public bool Equals( ArrayDefAttribute other )
        {
            if ( other == null ) {
                return false;
            }
            return Type == other.Type;
        }

        bool IEquatable<IAttribute>.Equals( IAttribute other ) => Equals( other as ArrayDefAttribute );
        bool IEquatable<IMemoryAttribute>.Equals( IMemoryAttribute other ) => Equals( other as ArrayDefAttribute );
    }


    /// <summary>
    /// This attribute implements neither extension interface, and PropertyAttributes reads Mul, Div
    /// and Precision from it directly.
    /// </summary>
    public class ValueDefAttribute : IAttribute, IEquatable<ValueDefAttribute>
    {
        public int Mul { get; }
        public int Div { get; }
        public uint Precision { get; }

        internal ValueDefAttribute( int mul, int div, uint precision )
        {
            Mul = mul;
            Div = div;
            Precision = precision;
        }

        public IAttribute Clone() => new ValueDefAttribute( Mul, Div, Precision );

        public bool Equals( ValueDefAttribute other )
        {
            if ( other == null ) {
                return false;
            }
            return Mul == other.Mul &&
                Div == other.Div &&
                Precision == other.Precision;
        }

        bool IEquatable<IAttribute>.Equals( IAttribute other ) => Equals( other as ValueDefAttribute );
    }


    public class MemSizeAttribute : IMemoryAttribute, IEquatable<MemSizeAttribute>
    {
        public uint NumBytes { get; }

        internal MemSizeAttribute( uint numBytes ) => NumBytes = numBytes;

        /// <summary>
        /// Only the low 16 bits of NumBytes are kept, in the same bits 0–15 that MaxLen uses, e.g.
        /// 0x12345 ORs in 0x2345.
        /// </summary>
        public void ModifyMemoryExt( ref ulong memExt ) => memExt |= ( NumBytes & 0xffff );

        public IAttribute Clone() => new MemSizeAttribute( NumBytes );

        public bool Equals( MemSizeAttribute other )
        {
            if ( other == null ) {
                return false;
            }
            return NumBytes == other.NumBytes;
        }

        bool IEquatable<IAttribute>.Equals( IAttribute other ) => Equals( other as MemSizeAttribute );
        bool IEquatable<IMemoryAttribute>.Equals( IMemoryAttribute other ) => Equals( other as MemSizeAttribute );
    }


    public class BitfieldAttribute : IMemoryAttribute, IEquatable<BitfieldAttribute>
    {
        public uint FirstBitPos { get; }
        public uint NumBits { get; }

        internal BitfieldAttribute( uint firstBitPos, uint numBits )
        {
            FirstBitPos = firstBitPos;
            NumBits = numBits;
        }

        public void ModifyMemoryExt( ref ulong memExt )
        {
            // FirstBitPos goes to bits 0–7 and NumBits to bits 8–15, because the shift binds
            // tighter than & and |, e.g. first bit 3 with 5 bits gives 0x0503.
            memExt |= FirstBitPos & 0xffu | ( NumBits & 0xffu ) << 8;
        }

        public IAttribute Clone() => new BitfieldAttribute( FirstBitPos, NumBits );

        public bool Equals( BitfieldAttribute other )
        {
            if ( other == null ) {
                return false;
            }
            return FirstBitPos == other.FirstBitPos && NumBits == other.NumBits;
        }

        bool IEquatable<IAttribute>.Equals( IAttribute other ) => Equals( other as BitfieldAttribute );
        bool IEquatable<IMemoryAttribute>.Equals( IMemoryAttribute other ) => Equals( other as BitfieldAttribute );
    }


    public class LEDAttribute : IValueAttribute, IEquatable<LEDAttribute>
    {
        public byte RedOn { get; }
        public byte GreenOn { get; }
        public byte BlueOn { get; }
        public byte RedOff { get; }
        public byte GreenOff { get; }
        public byte BlueOff { get; }
        public byte Blur { get; }

        public LEDAttribute( byte redOn, byte greenOn, byte blueOn, byte redOff, byte greenOff, byte blueOff, byte blur )
        {
            RedOn = redOn;
            GreenOn = greenOn;
            BlueOn = blueOn;
            RedOff = redOff;
            GreenOff = greenOff;
            BlueOff = blueOff;
            Blur = blur;
        }

        public void ModifyValueExt( ref ulong valExt )
        {
            // Each color keeps its low four bits. RedOn, GreenOn and BlueOn fill bits 8–11, 4–7
            // and 0–3, RedOff, GreenOff and BlueOff fill bits 20–23, 16–19 and 12–15, and Blur
            // fills bits 24–31, e.g. RedOn 15 alone gives 0xF00.
            valExt |= ( uint )( ( RedOn & 0xf ) << 8 | ( GreenOn & 0xf ) << 4 | BlueOn & 0xf | ( RedOff & 0xf ) << 20 | ( GreenOff & 0xf ) << 16 | ( BlueOff & 0xf ) << 12 | ( Blur & 0xff ) << 24 );
        }

        public IAttribute Clone() => new LEDAttribute( RedOn, GreenOn, BlueOn, RedOff, GreenOff, BlueOff, Blur );

        public bool Equals( LEDAttribute other )
        {
            if ( other == null ) {
                return false;
            }
            return RedOn == other.RedOn &&
                GreenOn == other.GreenOn &&
                BlueOn == other.BlueOn &&
                RedOff == other.RedOff &&
                GreenOff == other.GreenOff &&
                BlueOff == other.BlueOff &&
                Blur == other.Blur;
        }

        bool IEquatable<IAttribute>.Equals( IAttribute other ) => Equals( other as LEDAttribute );
        bool IEquatable<IValueAttribute>.Equals( IValueAttribute other ) => Equals( other as LEDAttribute );
    }
}
