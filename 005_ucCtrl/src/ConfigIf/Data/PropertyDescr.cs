/*
 * Turns a raw property description into an element descriptor. The raw description is a handle,
 * flags, type codes and two packed 64-bit words, memExt and valueExt. The constructor hands the
 * shared fields to ElementDescr and stores the type codes and unit name. It then runs independent
 * checks on edit, data and view type, and each matching check unpacks bit ranges from memExt or
 * valueExt into one attribute. The collected list is wrapped once in a PropertyAttributes, which
 * is set only here.
 */
using SEE;
using System;
using System.Collections.Generic;
using ucCtrl.ConfigIf.Data.Extensions;
using ucCtrl.ConfigIf.Internal.Data;

namespace ucCtrl.ConfigIf.Data {
    public class PropertyDescr : ElementDescr {
        public PropertyAttributes Attributes { get; }
        public eDataType DataType { get; }
        public eEditType EditType { get; }
        public eViewType ViewType { get; }
        public IDString UnitName { get; }

        public PropertyDescr(UInt32Handle handle, ushort accessFlags,
            eDataType dataType, eEditType editType, eViewType viewType,
            eElementFlags flags, ushort mul, ushort div, byte precision,
            UInt64 memExt, UInt64 valueExt,
            IDString name, IDString unitName
            ) : base(handle, accessFlags, flags, name) {
            this.DataType = dataType;
            this.EditType = editType;
            this.ViewType = viewType;
            this.UnitName = unitName;

            var attr = new List<IAttribute>();
            if ((editType == eEditType.WatchBox) || (eEditType.LEDColor == editType)) {
                // For watch boxes and LED colours the upper 32 bits of valueExt hold the poll
                // value, and zero adds no PollAttribute.
                UInt32 poll = (UInt32)((valueExt >> 32) & 0xFFFFFFFF);
                if (0 != poll) {
                    attr.Add(new PollAttribute(poll));
                }
            }
            // A zero multiplier or divisor becomes 1 before any ValueDefAttribute is built, so
            // neither is ever passed as zero.
            if (0 == mul) { mul = 1; }
            if (0 == div) { div = 1; }
            if((editType != eEditType.ComboBox)
                && (editType != eEditType.WatchBox)
                && (editType != eEditType.Time)) {
                if ((eDataType.Int8 == dataType)
                    || (eDataType.Int16 == dataType)
                    || (eDataType.Int32 == dataType)
                    || (eDataType.Int64 == dataType)
                    || (eDataType.UInt8 == dataType)
                    || (eDataType.UInt16 == dataType)
                    || (eDataType.UInt32 == dataType)
                    || (eDataType.UInt64 == dataType)) {
                    // Integer types get a range when valueExt is nonzero or editType is not its
                    // zero value. The low 32 bits are the first argument and the high 32 bits the
                    // second; for signed types 0x00000064FFFFFF9C gives -100 and 100.
                    if ((0 != valueExt) || (0 != editType)) {
                        if ((eDataType.Int8 == dataType)
                            || (eDataType.Int16 == dataType)
                            || (eDataType.Int32 == dataType)
                            || (eDataType.Int64 == dataType)) {
                            attr.Add(new SMinMaxAttribute(
                                (int)(valueExt & 0xFFFFFFFF),
                                (int)((valueExt >> 32) & 0xFFFFFFFF)));
                        } else {
                            attr.Add(new UMinMaxAttribute(
                                (UInt32)(valueExt & 0xFFFFFFFF),
                                (UInt32)((valueExt >> 32) & 0xFFFFFFFF)));
                        }
                    }
                    if (eViewType.Float == viewType) {
                        // A float view with mul and div both 1 (zeros included, after the
                        // replacement above) and precision 0 falls back to 1/1000 with three
                        // decimals.
                        if (1 == mul && 1 == div && 0 == precision) {
                            attr.Add(new ValueDefAttribute(1, 1000, 3));
                        } else {
                            attr.Add(new ValueDefAttribute(mul, div, precision));
                        }
                    }
                } else if (eViewType.Float == viewType) {
                    attr.Add(new ValueDefAttribute(mul, div, precision));
                }
            } else if (eViewType.Float == viewType) {
                attr.Add(new ValueDefAttribute(mul, div, precision));
            }
            if ((eDataType.Utf8 == dataType)
                || (eDataType.Ascii == dataType)
                || (eDataType.Char == dataType)
                || (eDataType.Array == dataType)) {
                // The low 16 bits of memExt give the length limit for text, char and array types.
                attr.Add(new MaxLenAttribute(
                    (UInt16)(memExt & 0xFFFF)
                ));
            }
            if (eDataType.Array == dataType) {
                // The array element type is read from bits 16–23 of memExt.
                attr.Add(new ArrayDefAttribute((eDataType)((byte)(memExt >> 16) & 0xFF)));
            }
            if (eDataType.BitField == dataType) {
                // A bit field edited as a selection list takes a memory size from the low 16 bits
                // of memExt. Otherwise bits 0–7 and 8–15 become the two bitfield arguments.
                if (eEditType.SelectionList == editType) {
                    attr.Add(new MemSizeAttribute(
                        (UInt32)(memExt & 0xFFFF)
                    ));
                } else {
                    attr.Add(new BitfieldAttribute(
                        (byte)(memExt & 0xFF),
                        (byte)((memExt >> 8) & 0xFF)
                    ));
                }
            }
            if ((eEditType.LEDColor == editType)) {
                // Seven values are packed into valueExt: nibbles at bits 8, 4 and 0, then nibbles
                // at bits 20, 16 and 12, then the byte at bits 24–31.
                attr.Add(new LEDAttribute(
                    (byte)((valueExt >> 8) & 0xF),
                    (byte)((valueExt >> 4) & 0xF),
                    (byte)((valueExt >> 0) & 0xF),
                    (byte)((valueExt >> 20) & 0xF),
                    (byte)((valueExt >> 16) & 0xF),
                    (byte)((valueExt >> 12) & 0xF),
                    (byte)((valueExt >> 24) & 0xFF)));
            }
            this.Attributes = new PropertyAttributes(attr);
        }
    }
}
