/*
 * Models one device parameter: its type, edit and display settings, flags, access level and value,
 * and converts that value to and from the raw bytes exchanged with the device.
 * SetValueFromByteArray decodes bytes into ValueUnformatted and Value, and for Float views scales
 * the result by Multiplier, Divisor and Format. GetByteArrayFromValue reverses that step for
 * writing. Every assignment to Value runs Validation, which records IsInvalid, and then
 * CheckChanged, which re-encodes the value and compares it with RawValue to set IsChanged.
 * PropertyList holds the properties of a Setting, gives that parent to items it adds, and merges
 * an incoming list into itself by matching Handle values.
 */
using ZALLELOR.Extensions;
using ZALLELOR.Map;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Controls;
using Strings = RalleRex.Strings;

namespace RalleRex.Data
{
    /// <summary>Describes each parameter</summary>
    [Serializable]
    [DebuggerDisplay("{Title,nq}: {Value,nq}", Type = "{GetType().Name,nq}")]
    public sealed class Property : IClone<Property>
    {
        #region Enumeration

        /// <summary>Data types</summary>
        public enum DataTypes : byte
        {
            /// <summary>
            /// None has no stored value: MemorySize returns 0, SetValueFromByteArray decodes it to
            /// null, and CheckChanged never reports it as changed.
            /// </summary>
            None = (byte)0,
            /// <summary>8 bit integer-MSB</summary>
            Int8 = (byte)1,
            /// <summary>16 bit integer-MSB</summary>
            Int16 = (byte)2,
            /// <summary>32 bit integer-MSB</summary>
            Int32 = (byte)3,
            /// <summary>64 bit integer-MSB</summary>
            Int64 = (byte)4,
            /// <summary>8 bit unsigned integer-MSB</summary>
            UInt8 = (byte)5,
            /// <summary>16 bit unsigned integer-MSB</summary>
            UInt16 = (byte)6,
            /// <summary>32 bit unsigned integer-MSB</summary>
            UInt32 = (byte)7,
            /// <summary>64 bit unsigned integer-MSB</summary>
            UInt64 = (byte)8,
            /// <summary>Array</summary>
            Array = (byte)9,
            /// <summary>Unsigned 64bit</summary>
            BitField = (byte)10,
            /// <summary>UTF8 single character</summary>
            Char = (byte)11,
            /// <summary>ASCII characters</summary>
            Ascii = (byte)12,
            /// <summary>UTF8 characters</summary>
            Utf8 = (byte)13,
            /// <summary>Version code</summary>
            Version = (byte)14,
            /// <summary>GPS Point</summary>
            GpsPoint = (byte)15,
        }

        /// <summary>Editing format type</summary>
        public enum EditTypes : byte
        {
            /// <summary>Not editable</summary>
            TextBlock = (byte)0,
            /// <summary>TextBox</summary>
            TextBox = (byte)1,
            /// <summary>TextBox that will automatically written.</summary>
            WatchBox = (byte)2,
            /// <summary>ComboBox</summary>
            ComboBox = (byte)3,
            /// <summary>CheckBox</summary>
            CheckBox = (byte)4,
            /// <summary>Button</summary>(Not use)
            Button = (byte)5,
            /// <summary>Select time and date (Use only "Utf8Byte")</summary>
            Time = (byte)6,
            /// <summary>Title(Use only "Length of display name")</summary>
            Title = (byte)7,
            /// <summary>Information Text(Use only "Length of display text")</summary>
            InfoText = (byte)8,
            /// <summary>Not editable</summary>
            LEDColor = (byte)9,
            /// <summary>Password text box</summary>
            Password = (byte)10,
            /// <summary>GPS map</summary>
            GpsMap = (byte)11,
        }

        /// <summary>Display format type</summary>
        public enum ViewTypes : byte
        {
            /// <summary>Binary</summary>
            Binary = (byte)0,
            /// <summary>Octal</summary>
            Octal = (byte)1,
            /// <summary>Decimal</summary>
            Decimal = (byte)2,
            /// <summary>Hexadecimal</summary>
            Hexadecimal = (byte)3,
            /// <summary>float (Not use)</summary>
            Float = (byte)4,
            /// <summary>UTF8 character string</summary>
            Utf8 = (byte)5,
            /// <summary>Time [SS:mm:HH]</summary>
            Time = (byte)6,
            /// <summary>Date [dd:MM:YYYY]</summary>
            Date = (byte)7,
            /// <summary>Clock Time [SS:mm:HH dd/MM/YYYY]</summary>
            Clock = (byte)8,
            /// <summary>Software version</summary>
            Version = (byte)9,
            /// <summary>Longitude(degrees°, minutes′, seconds″)</summary>
            GpsDmsX = (byte)10,
            /// <summary>Latitude(degrees°, minutes′, seconds″)</summary>
            GpsDmsY = (byte)11,
            /// <summary>Longitude(degrees°, minutes.minutes)</summary>
            GpsDmmX = (byte)12,
            /// <summary>Latitude(degrees°, minutes.minutes)</summary>
            GpsDmmY = (byte)13,
            /// <summary>Longitude(degrees.degrees)</summary>
            GpsDddX = (byte)14,
            /// <summary>Latitude(degrees.degrees)</summary>
            GpsDddY = (byte)15,
        }

        #endregion //Enumeration

        #region Member variables

        /// <summary>Own version</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Setting mParent;
        /// <summary>Index on which to retrieve.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ushort mRequestIndex;
        /// <summary>Handle value</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint mHandle;
        /// <summary>CRC value</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint? mCRC;
        /// <summary>Data type</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DataTypes mDataType;
        /// <summary>Editing format type</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private EditTypes mEditType;
        /// <summary>Display format type</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ViewTypes mViewType = ViewTypes.Decimal;
        /// <summary>Flag</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PropertyFlags mFlags;
        /// <summary>Access Rights</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ushort mRight;
        /// <summary>Name</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mTitle = "";
        /// <summary>Unit if any</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mUnit = "";
        /// <summary>Memory lenght extension</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private MemoryExtensions mMemoryExtension = new MemoryExtensions();
        /// <summary>Min max value extension</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ValueExtensions mValueExtension = new ValueExtensions();
        /// <summary>Status/[Invalid][Changed][Process][NotRead]</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PropertyFits mStatus = PropertyFits.NotRead;
        /// <summary>Value</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object mValueUnformatted;       //Raw value
                                                /// <summary>current value</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object mValue;
        /// <summary>Multiplier</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ushort mMultiplier = 1;
        /// <summary>Divisor</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ushort mDivisor = 1;
        /// <summary>Decimal place</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte mFormat;
        /// <summary>Validation result</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ValidationResult mValidationResult = new ValidationResult(true, null);
        /// <summary>raw value</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte[] mRawValue;
        /// <summary>Select value list</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ValueList mValues = new ValueList();

        #endregion //Member variables

        #region Clone

        /// <summary>Shallow copy</summary>
        /// <returns>Copied property</returns>
        public Property ShallowCopy()
        {
            // MemberwiseClone copies field references, so the copy shares reference fields such as
            // RawValue and Value with this instance until DeepCopy replaces them.
            return (Property)MemberwiseClone();
        }

        /// <summary>Deep copy</summary>
        /// <returns>Copied property</returns>
        public Property DeepCopy()
        {
            // Starts from a shallow copy, then gives the copy its own extensions, validation
            // result, Values and Value; RawValue stays shared with the source.
            var oCopy = ShallowCopy();
            oCopy.MemoryExtension = new MemoryExtensions(MemoryExtension);
            oCopy.ValueExtension = new ValueExtensions(ValueExtension);
            oCopy.ValidationResult = new ValidationResult(ValidationResult.IsValid, ValidationResult.ErrorContent);
            using (var oStream = new MemoryStream())
            {
                var oFormatter = new BinaryFormatter();
                // Values is round-tripped through BinaryFormatter to get an independent copy of
                // the whole object graph, which requires ValueList and everything it holds to be
                // serializable.
                oFormatter.Serialize(oStream, Values);
                oStream.Position = 0;
                // The internal Values setter only swaps the field, so no validation or change
                // check runs here.
                oCopy.Values = (ValueList)oFormatter.Deserialize(oStream);
            }
            // A null Value is skipped because BinaryFormatter.Serialize throws on a null graph;
            // the copy then keeps the null it received from ShallowCopy.
            if (Value != null)
            {
                using (var oStream = new MemoryStream())
                {
                    var oFormatter = new BinaryFormatter();
                    oFormatter.Serialize(oStream, Value);
                    oStream.Position = 0;
                    // Assigning through the Value setter runs Validation and CheckChanged on the
                    // copy, so its IsInvalid and IsChanged are recomputed against the shared
                    // RawValue rather than copied.
                    oCopy.Value = oFormatter.Deserialize(oStream);
                }
            }
            return oCopy;
        }

        #endregion //Clone

        #region Property

        #region Basic setting

        /// <summary>Own version</summary>
        public Setting Parent
        {
            get { return mParent; }
            // PropertyList.Add and Insert assign this when the list was built with a parent.
            internal set { mParent = value; }
        }

        /// <summary>Index on which to retrieve.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal ushort RequestIndex
        {
            get { return mRequestIndex; }
            set { mRequestIndex = value; }
        }

        /// <summary>Handle value</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public uint Handle
        {
            // Handle is the identity key: IsSameProperty and PropertyList.Merge match properties
            // by this value alone.
            get { return mHandle; }
            internal set { mHandle = value; }
        }

        /// <summary>CRC value</summary>
        public uint? CRC
        {
            // Null means no CRC value has been assigned; Merge copies the source's CRC even when
            // it is null.
            get { return mCRC; }
            internal set { mCRC = value; }
        }

        /// <summary>Data type</summary>
        public DataTypes DataType
        {
            get { return mDataType; }
            // DataType selects the byte layout used by SetValueFromByteArray,
            // GetByteArrayFromValue and MemorySize.
            internal set { mDataType = value; }
        }

        /// <summary>Editing format type</summary>
        public EditTypes EditType
        {
            get { return mEditType; }
            internal set { mEditType = value; }
        }

        /// <summary>Display format type</summary>
        public ViewTypes ViewType
        {
            get { return mViewType; }
            // A Float view turns on scaling by Multiplier, Divisor and Format in both conversion
            // directions, and ViewType also picks the validator used in Validation.
            internal set { mViewType = value; }
        }

        /// <summary>Sign extended possible/impossible</summary>
        public bool IsSignableValue
        {
            get
            {
                // Only the four signed integer types qualify, and only when shown as Decimal or
                // Float. For example, Int16 with a Hexadecimal view gives false, and UInt32 with a
                // Decimal view also gives false.
                return DataType == DataTypes.Int8 || DataType == DataTypes.Int16
                    || DataType == DataTypes.Int32 || DataType == DataTypes.Int64
                    ? ViewType == ViewTypes.Decimal || ViewType == ViewTypes.Float
                    : false;
            }
        }

        #endregion //Basic setting

        #region Flags

        /// <summary>Flag</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal PropertyFlags Flags
        {
            get { return mFlags; }
            set { mFlags = value; }
        }

        /// <summary>Hidden property</summary>
        public bool IsHidden
        {
            // Each flag property maps to one PropertyFlags member through the IsFlag and SetFlag
            // extensions; the setter assigns SetFlag's result back to Flags.
            get { return Flags.IsFlag(PropertyFlags.Hidden); }
            internal set { Flags = Flags.SetFlag(PropertyFlags.Hidden, value); }
        }

        /// <summary>Treated when writing the Auto(*save) setup</summary>
        public bool IsAutoSave
        {
            get { return Flags.IsFlag(PropertyFlags.AutoSave); }
            internal set { Flags = Flags.SetFlag(PropertyFlags.AutoSave, value); }
        }

        /// <summary>Read only</summary>
        public bool IsReadOnly
        {
            get { return Flags.IsFlag(PropertyFlags.ReadOnly); }
            internal set { Flags = Flags.SetFlag(PropertyFlags.ReadOnly, value); }
        }

        /// <summary>Write only</summary>
        public bool IsWriteOnly
        {
            get { return Flags.IsFlag(PropertyFlags.WriteOnly); }
            // IsWriteOnly also affects the Status and IsNotRead getters: a write-only property
            // never reports NotRead.
            internal set { Flags = Flags.SetFlag(PropertyFlags.WriteOnly, value); }
        }

        /// <summary>If there is a memory CRC</summary>
        public bool IsCrcPossible
        {
            get { return Flags.IsFlag(PropertyFlags.CrcPossible); }
            internal set { Flags = Flags.SetFlag(PropertyFlags.CrcPossible, value); }
        }

        /// <summary>An error condition of the property</summary>
        public bool HasError
        {
            get { return Flags.IsFlag(PropertyFlags.HasError); }
            internal set { Flags = Flags.SetFlag(PropertyFlags.HasError, value); }
        }

        #endregion //Flags

        #region Access Rights

        /// <summary>Access Rights</summary>
        public ushort Right
        {
            get { return mRight; }
            internal set
            {
                // The high byte is taken as the clear level and ORed into the low-byte write
                // level, so the stored write level always contains the clear level's bits.
                // Example: 0x0302 gives clear 0x03 and write 0x02 | 0x03 = 0x03, stored as 0x0303;
                // 0x0005 is stored unchanged.
                var nClearLevel = (byte)((value >> 8) & 0xff);
                var nWriteLevel = (byte)((value & 0xff) | nClearLevel);
                // The addition cannot carry into the high byte because nWriteLevel is a byte and
                // is at most 0xFF.
                mRight = (ushort)((nClearLevel << 8) + nWriteLevel);
            }
        }

        #endregion //Access Rights

        #region Name and Unit

        /// <summary>Name</summary>
        public string Title
        {
            get { return mTitle; }
            internal set { mTitle = value; }
        }

        /// <summary>Unit if any</summary>
        public string Unit
        {
            get { return mUnit; }
            internal set { mUnit = value; }
        }

        #endregion //Name and Unit

        #region Extensions

        /// <summary>Memory lenght extension</summary>
        public MemoryExtensions MemoryExtension
        {
            get { return mMemoryExtension; }
            internal set { mMemoryExtension = value; }
        }

        /// <summary>Min max value extension</summary>
        public ValueExtensions ValueExtension
        {
            get { return mValueExtension; }
            internal set { mValueExtension = value; }
        }

        #endregion //Extensions

        #region Status

        /// <summary>Status/[Invalid][Changed][Process][NotRead]</summary>
        public PropertyFits Status
        {
            get
            {
                //For write only property, "NotRead" flag is deleted
                return IsWriteOnly ? mStatus & ~PropertyFits.NotRead : mStatus;
            }
            // The stored mStatus keeps its NotRead bit and only the getter masks it, so clearing
            // IsWriteOnly later exposes the stored bit again.
            internal set { mStatus = value; }
        }

        /// <summary>Value outside of valid range in relation to the device</summary>
        public bool IsInvalid
        {
            get { return Status.IsFlag(PropertyFits.Invalid); }
            // These status setters start from the Status getter's value, so for a write-only
            // property the value given to SetFlag already has NotRead masked out before it is
            // stored back.
            internal set { Status = Status.SetFlag(PropertyFits.Invalid, value); }
        }

        /// <summary>Change setting value</summary>
        public bool IsChanged
        {
            get { return Status.IsFlag(PropertyFits.Changed); }
            internal set { Status = Status.SetFlag(PropertyFits.Changed, value); }
        }

        /// <summary>Writing setting value to device</summary>
        public bool IsProcess
        {
            get { return Status.IsFlag(PropertyFits.Process); }
            internal set { Status = Status.SetFlag(PropertyFits.Process, value); }
        }

        /// <summary>Uninterpreted value</summary>
        public bool IsNotRead
        {
            // Returns false for write-only properties whatever the stored bit is, matching the
            // Status getter.
            get { return IsWriteOnly ? false : Status.IsFlag(PropertyFits.NotRead); }
            internal set { Status = Status.SetFlag(PropertyFits.NotRead, value); }
        }

        #endregion //Status

        #region Value

        /// <summary>Raw value</summary>
        public object ValueUnformatted
        {
            get { return mValueUnformatted; }
            // The private setter is used only by SetValueFromByteArray, so this holds the decoded
            // device value before Float scaling, and edits to Value do not change it.
            private set { mValueUnformatted = value; }
        }

        /// <summary>current value</summary>
        public object Value
        {
            get { return mValue; }
            set
            {
                mValue = value;
                // Parsing uses the current thread's culture. ValidationResult must be assigned
                // before CheckChanged, because GetByteArrayFromValue returns RawValue unchanged
                // while IsInvalid is set.
                ValidationResult = Validation(mValue, System.Threading.Thread.CurrentThread.CurrentCulture);
                // Re-encodes the new value and compares it with RawValue to set IsChanged; while
                // the value is invalid, the encoder's output is RawValue itself.
                CheckChanged();
            }
        }

        /// <summary>Multiplier of the read value</summary>
        public ushort Multiplier
        {
            get { return mMultiplier; }
            set
            {
                mMultiplier = value;
                // Zero is replaced with 1 because GetByteArrayFromValue divides by Multiplier for
                // Float views; a setter call or Merge that passes 0 ends up storing 1.
                if (mMultiplier == 0)
                {
                    mMultiplier = 1;
                }
            }
        }

        /// <summary>Divisor of the read value</summary>
        public ushort Divisor
        {
            get { return mDivisor; }
            set
            {
                mDivisor = value;
                // Zero is replaced with 1 because SetValueFromByteArray divides by Divisor for
                // Float views.
                if (mDivisor == 0)
                {
                    mDivisor = 1;
                }
            }
        }

        /// <summary>Decimal place of real value</summary>
        public byte Format
        {
            get { return mFormat; }
            // Number of decimal places passed to Math.Round when a Float value is decoded. For
            // example, Format 2 turns 12.345 into 12.34, because Math.Round on a decimal rounds a
            // midpoint to even by default.
            set { mFormat = value; }
        }

        /// <summary>The validation result for the current rule</summary>
        public ValidationResult ValidationResult
        {
            get { return mValidationResult; }
            internal set
            {
                mValidationResult = value;
                // IsInvalid follows the result: a null result leaves it false, and only a result
                // whose IsValid is false sets it.
                IsInvalid = mValidationResult != null && !mValidationResult.IsValid;
            }
        }

        /// <summary>The validation error message for the current rule (ErrorContent)</summary>
        public string ValidationErrorText
        {
            // The valid results created in this class carry null as ErrorContent.
            get { return ValidationResult.ErrorContent.ToString(); }
        }

        /// <summary>The validation condition message for the current rule</summary>
        public string ValidationConditionText
        {
            get { return null; }
        }

        /// <summary>raw value</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal byte[] RawValue
        {
            get { return mRawValue; }
            // Holds the bytes given to SetValueFromByteArray (an empty array when it received
            // null) or copied by Merge; CheckChanged compares the encoded Value against them.
            set { mRawValue = value; }
        }

        /// <summary>Select value list</summary>
        public ValueList Values
        {
            get { return mValues; }
            internal set { mValues = value; }
        }

        #endregion //Value

        #endregion //Property

        #region Method

        /// <summary>Textualization of name</summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Only the title is included, not the value or the type.
            return string.Format("Property: {0}", Title);
        }

        /// <summary>Returns radix during value conversion</summary>
        public int GetViewTypeBaseNumber()
        {
            // Maps the numeric views to a radix. Float counts as base 10, and every text, time,
            // version or GPS view returns 0.
            switch (ViewType)
            {
                case ViewTypes.Binary:
                    return 2;
                case ViewTypes.Octal:
                    return 8;
                case ViewTypes.Decimal:
                case ViewTypes.Float:
                    return 10;
                case ViewTypes.Hexadecimal:
                    return 16;
                default:
                    return 0;
            }
        }

        /// <summary>Get a value from a byte array</summary>
        /// <param name="abyData">Array of read values</param>
        public void SetValueFromByteArray(byte[] abyData)
        {
            //Read flag
            IsNotRead = false;
            //Conversion process
            object oValue = null;
            // A null buffer clears both values and stores an empty RawValue; Value is still
            // assigned through its setter, so validation and change detection run again.
            if (abyData == null)
            {
                RawValue = new byte[0];
                ValueUnformatted = oValue;
                Value = oValue;
                return;
            }
            // The buffer is kept as it is for later change comparison. Each case below reads from
            // offset 0, so fixed-size types need at least MemorySize bytes or BitConverter throws.
            RawValue = abyData;
            switch (DataType)
            {
                // None and Char fall through to here and decode to null.
                default:
                    oValue = null;
                    break;
                case DataTypes.Int8:
                    // The (sbyte) cast reinterprets the byte, so 0xFF becomes -1.
                    oValue = (sbyte)abyData[0];
                    break;
                case DataTypes.Int16:
                    // BitConverter reads in the platform's byte order
                    // (BitConverter.IsLittleEndian), the same order GetBytes uses in
                    // GetByteArrayFromValue, so a value round-trips unchanged on one machine.
                    oValue = BitConverter.ToInt16(abyData, 0);
                    break;
                case DataTypes.Int32:
                    oValue = BitConverter.ToInt32(abyData, 0);
                    break;
                case DataTypes.Int64:
                    oValue = BitConverter.ToInt64(abyData, 0);
                    break;
                case DataTypes.UInt8:
                    oValue = abyData[0];
                    break;
                case DataTypes.UInt16:
                    oValue = BitConverter.ToUInt16(abyData, 0);
                    break;
                case DataTypes.UInt32:
                    oValue = BitConverter.ToUInt32(abyData, 0);
                    break;
                case DataTypes.UInt64:
                // BitField is held as a plain 64-bit unsigned value, just like UInt64.
                case DataTypes.BitField:
                    oValue = BitConverter.ToUInt64(abyData, 0);
                    break;
                case DataTypes.Ascii:
                case DataTypes.Utf8:
                    // Ascii data goes through the same ToUtf8String conversion as Utf8 when read.
                    oValue = abyData.ToUtf8String(true);
                    break;
                case DataTypes.Array:
                    // The first two bytes are skipped; GetByteArrayFromValue writes a ushort
                    // length at that position, so the stored value is the payload alone.
                    oValue = abyData.SubArray(2);
                    break;
                case DataTypes.Version:
                    oValue = new global::ZALLELOR.Version(abyData);
                    break;
                case DataTypes.GpsPoint:
                    oValue = new GeoPoint(abyData);
                    break;
            }
            ValueUnformatted = oValue;
            // Only the Float view scales the value: Value = round(raw × Multiplier ÷ Divisor,
            // Format). Example: raw 1234 with Multiplier 1, Divisor 10 and Format 1 gives 123.4,
            // while ValueUnformatted keeps 1234.
            if (ViewType == ViewTypes.Float)
            {
                Value = Math.Round(Convert.ToDecimal(oValue) * Multiplier / Divisor, Format);
            }
            else
            {
                // Every other view stores the decoded object unchanged, so Value and
                // ValueUnformatted refer to the same object.
                Value = oValue;
            }
        }

        /// <summary>Size on memory</summary>
        internal int MemorySize
        {
            get
            {
                // Gives the byte count of the value in device memory; Char and any undefined type
                // reach the default case and throw.
                switch (DataType)
                {
                    default:
                        throw new Exception(Strings.DataError.PropInvalidDataType);
                    case DataTypes.None:
                        return 0;
                    case DataTypes.Int8:
                    case DataTypes.UInt8:
                        return 1;
                    case DataTypes.Int16:
                    case DataTypes.UInt16:
                        return 2;
                    case DataTypes.Int32:
                    case DataTypes.UInt32:
                        return 4;
                    case DataTypes.Int64:
                    case DataTypes.UInt64:
                    case DataTypes.BitField:
                    case DataTypes.GpsPoint:
                        return 8;
                    case DataTypes.Array:
                    case DataTypes.Ascii:
                    case DataTypes.Utf8:
                        // The variable-length types take their size from MemoryExtension instead
                        // of a fixed width.
                        return MemoryExtension.ValueInfo.Size;
                    case DataTypes.Version:
                        // Version occupies 16 bytes, while GpsPoint above is counted as 8.
                        return 16;
                }
            }
        }

        /// <summary>Get a byte array from a value</summary>
        public byte[] GetByteArrayFromValue()
        {
            byte[] abyData = new byte[0];
            // A null or invalid Value is never encoded. The last raw bytes are returned unchanged;
            // with no raw bytes, length-prefixed types get a two-byte zero buffer and every other
            // type gets an empty array.
            if (Value == null || IsInvalid)
            {
                if (RawValue != null)
                {
                    return RawValue;
                }
                if (DataType == DataTypes.Array || DataType == DataTypes.Ascii || DataType == DataTypes.Utf8)
                {
                    // Two zero bytes equal the zero-length ushort prefix that the Array case
                    // writes for an empty payload.
                    return new byte[2];
                }
                return abyData;
            }
            var oValue = Value;
            // Reverses the read scaling: 123.4 with Divisor 10 and Multiplier 1 becomes 1234. The
            // Convert calls below round a fractional decimal to the nearest integer, ties to even,
            // and throw OverflowException when the result does not fit the target type.
            if (ViewType == ViewTypes.Float)
            {
                oValue = Convert.ToDecimal(oValue) * Divisor / Multiplier;
            }
            switch (DataType)
            {
                case DataTypes.Int8:
                    // The value is converted as signed and then reinterpreted, so -1 is stored as
                    // 0xFF, matching the (sbyte) cast on read.
                    abyData = new byte[] { (byte)Convert.ToSByte(oValue) };
                    break;
                case DataTypes.Int16:
                    abyData = BitConverter.GetBytes(Convert.ToInt16(oValue));
                    break;
                case DataTypes.Int32:
                    abyData = BitConverter.GetBytes(Convert.ToInt32(oValue));
                    break;
                case DataTypes.Int64:
                    abyData = BitConverter.GetBytes(Convert.ToInt64(oValue));
                    break;
                case DataTypes.UInt8:
                    abyData = new byte[] { Convert.ToByte(oValue) };
                    break;
                case DataTypes.UInt16:
                    abyData = BitConverter.GetBytes(Convert.ToUInt16(oValue));
                    break;
                case DataTypes.UInt32:
                    abyData = BitConverter.GetBytes(Convert.ToUInt32(oValue));
                    break;
                case DataTypes.UInt64:
                case DataTypes.BitField:
                    abyData = BitConverter.GetBytes(Convert.ToUInt64(oValue));
                    break;
                case DataTypes.Ascii:
                    // Ascii and Utf8 use different encoders here, although both decode through
                    // ToUtf8String when read.
                    abyData = ((string)oValue).ToAsciiByteArray(true);
                    break;
                case DataTypes.Utf8:
                    abyData = ((string)oValue).ToUtf8ByteArray(true);
                    break;
                case DataTypes.Array:
                    abyData = (byte[])oValue;
                    // Prefixes the payload with its length as a ushort in platform byte order; on
                    // a little-endian machine, {1,2,3} becomes {3,0,1,2,3}. The cast keeps only
                    // the low 16 bits of a longer length.
                    abyData = BitConverter.GetBytes((ushort)abyData.Length).AddArray(abyData);
                    break;
                case DataTypes.Version:
                    abyData = ((global::ZALLELOR.Version)oValue).Binary;
                    break;
                case DataTypes.GpsPoint:
                    abyData = ((GeoPoint)oValue).GetBytes();
                    break;
            }
            // None and Char have no case and return the empty array.
            return abyData;
        }

        /// <summary>Check the value and return the validation result</summary>
        /// <param name="oValue">Value</param>
        /// <param name="oCultureInfo">CultureInfo</param>
        /// <returns>Validation result</returns>

        public ValidationResult Validation(object oValue, System.Globalization.CultureInfo oCultureInfo)
        {
            // Only the TextBox and Password edit types are checked; every other edit type, and
            // views such as Version or the GPS formats, are reported valid.
            switch (EditType)
            {
                case EditTypes.TextBox:
                case EditTypes.Password:
                    //Write only and password blank not checked
                    if (IsWriteOnly && (oValue is string) && (oValue as string).Length == 0)
                    {
                        // A blank string on a write-only field is accepted before any format check
                        // runs.
                        return new ValidationResult(true, null);
                    }
                    switch (ViewType)
                    {
                        case ViewTypes.Binary:
                        case ViewTypes.Octal:
                        case ViewTypes.Decimal:
                        case ViewTypes.Hexadecimal:
                            // Each checker receives this property and the caller's culture, and
                            // its result becomes the return value.
                            return new NumericValidation(this).Validate(oValue, oCultureInfo);
                        case ViewTypes.Float:
                            return new FloatValidation(this).Validate(oValue, oCultureInfo);
                        case ViewTypes.Utf8:
                            return new Utf8Validation(this).Validate(oValue, oCultureInfo);
                        case ViewTypes.Time:
                        case ViewTypes.Date:
                        case ViewTypes.Clock:
                            return new TimeValidation(this).Validate(oValue, oCultureInfo);
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
            return new ValidationResult(true, null);
        }

        /// <summary>Verify that the value is changed from the raw value</summary>
        public void CheckChanged()
        {
            // A None property has no encoding, so it is never reported as changed.
            if (DataType == DataTypes.None)
            {
                IsChanged = false;
                return;
            }
            byte[] raw = null;
            try
            {
                // Conversion errors from GetByteArrayFromValue are ignored and leave raw as null
                // for the comparison below.
                raw = GetByteArrayFromValue();
            }
            catch
            {
            }
            // IsChanged is the negation of CompareArray between the freshly encoded bytes and
            // RawValue, which are the last bytes read or merged.
            IsChanged = !raw.CompareArray(RawValue);
        }

        /// <summary>Check whether the specified properties, and the same</summary>
        /// <param name="oProperty">Check properties</param>
        /// <returns>Matches true</returns>
        public bool IsSameProperty(Property oProperty)
        {
            // Identity rests on Handle alone; titles, types and values are not compared.
            return Handle == oProperty.Handle;
        }

        /// <summary>
        /// Copies the other property's definition and state into this instance, keeping this
        /// instance's Parent, Handle, RequestIndex and ValueUnformatted. The MemoryExtension,
        /// ValueExtension and Values objects are taken from the source directly rather than copied
        /// as in DeepCopy.
        /// </summary>
        public void Merge(Property oProperty)
        {
            //カスタムプロパティーの CRC, MemoryExtension は省略しない
            CRC = oProperty.CRC;
            DataType = oProperty.DataType;
            EditType = oProperty.EditType;
            ViewType = oProperty.ViewType;
            // Flags is copied before Value, so IsWriteOnly is already current when validation runs
            // and when Status is read.
            Flags = oProperty.Flags;
            Right = oProperty.Right;
            Multiplier = oProperty.Multiplier;
            Divisor = oProperty.Divisor;
            Format = oProperty.Format;
            Title = oProperty.Title;
            Unit = oProperty.Unit;
            MemoryExtension = oProperty.MemoryExtension;
            ValueExtension = oProperty.ValueExtension;
            // Status is copied before Value, so the Value setter then recomputes IsInvalid and
            // IsChanged, replacing those copied bits. IsChanged is compared against this
            // instance's old RawValue, which the next line then replaces.
            Status = oProperty.Status;
            Value = oProperty.Value;
            RawValue = oProperty.RawValue;
            Values = oProperty.Values;
        }

        #endregion //Method
    }

    /// <summary>List of properties</summary>
    [Serializable]
    public sealed class PropertyList : System.Collections.ObjectModel.Collection<Property>
    {
        #region Member variables

        /// <summary>Own version</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Setting mParent;
        /// <summary>Property itself to the elements in the setting list</summary>
        private bool IsUseParent;

        #endregion //Member variables

        #region Property

        /// <summary>Own version</summary>
        public Setting Parent
        {
            get { return mParent; }
            private set { mParent = value; }
        }

        #endregion //Property

        #region Constructor

        /// <summary>Constructor</summary>
        public PropertyList() : base()
        {
        }

        /// <summary>Constructor</summary>
        /// <param name="oParent">Own version</param>
        public PropertyList(Setting oParent)
        {
            // Only this constructor turns on parent assignment; with the parameterless one, Parent
            // stays null and Add and Insert leave each item's Parent untouched.
            Parent = oParent;
            IsUseParent = true;
        }

        #endregion //Constructor

        #region Method

        /// <summary>Add to property list</summary>
        /// <param name="oProperty">Own property</param>
        public new void Add(Property oProperty)
        {
            // Add and Insert hide the Collection<Property> members with new, so calls made through
            // a Collection<Property> or IList reference skip the parent assignment.
            if (IsUseParent)
            {
                oProperty.Parent = Parent;
            }
            base.Add(oProperty);
        }

        /// <summary>Changing a property</summary>
        /// <param name="nIndex">Index of collection</param>
        /// <param name="oProperty">Own property</param>
        public void Set(int nIndex, Property oProperty)
        {
            //Replace object
            base.RemoveAt(nIndex);
            // The replacement goes through this class's Insert, so it receives the list's Parent
            // when parent assignment is on.
            Insert(nIndex, oProperty);
        }

        /// <summary>Changing a property</summary>
        /// <param name="oOldProperty">Own property</param>
        /// <param name="oNewProperty">Own property</param>
        public void Set(Property oOldProperty, Property oNewProperty)
        {
            //Get index
            int nIndex = IndexOf(oOldProperty);

            //Replace object
            Set(nIndex, oNewProperty);
        }

        public new void Insert(int nIndex, Property oProperty)
        {
            if (IsUseParent)
            {
                oProperty.Parent = Parent;
            }
            base.Insert(nIndex, oProperty);
        }

        /// <summary>Align property</summary>
        /// <param name="oProperties">Merger property</param>
        public void Merge(PropertyList oProperties)
        {
            //Compare and skip if the same instance
            if (Equals(oProperties))
            {
                // Merging a list into itself returns at once; Collection<T> does not override
                // Equals, so this is a reference comparison.
                return;
            }

            //Missing removal property
            for (int nIndex = this.Count - 1; 0 <= nIndex; --nIndex)
            {
                // Walks backwards so that removing an item does not shift the indexes still to be
                // visited; an item is kept only if some incoming property has the same Handle.
                // Example: this list holds handles 1,2,3 and the incoming one 2,4; this pass
                // removes 1 and 3, and the next replaces 2 in place and appends 4, giving 2,4.
                var oProperty = this[nIndex];
                bool isFind = false;
                foreach (var oNewProperty in oProperties)
                {
                    if (oProperty.IsSameProperty(oNewProperty))
                    {
                        isFind = true;
                        break;
                    }
                }
                //Remove missing
                if (!isFind)
                {
                    Remove(oProperty);
                }
            }
            //Missing add property
            foreach (var oNewProperty in oProperties)
            {
                // Each incoming property replaces the existing one with the same Handle at its
                // position, or is appended. The incoming instance itself is inserted rather than
                // merged into the old one with Property.Merge, so the old instance leaves this
                // list.
                bool isFind = false;
                foreach (var oProperty in this)
                {
                    if (oProperty.IsSameProperty(oNewProperty))
                    {
                        isFind = true;
                        // Set changes the collection being enumerated, so the break right after it
                        // must stop the loop before the enumerator advances again.
                        Set(oProperty, oNewProperty);
                        break;
                    }
                }
                //Add missing
                if (!isFind)
                {
                    // The new property is appended through Add, so it receives the list's parent.
                    Add(oNewProperty);
                }
            }
        }

        #endregion //Method
    }
}
