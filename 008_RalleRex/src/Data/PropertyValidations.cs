/*
 * Checks values entered for a Property against its data type, its memory width and the Min/Max
 * range stored on the property. Each validator receives the Property in its constructor and
 * derives its limits there once. Validate then answers with a ValidationResult whose message is
 * either a resource string or a caught exception's text, so each Validate reports failures rather
 * than throwing. NumericValidation parses integer text in the property's view base and checks bit
 * width and range. FloatValidation compares decimals against limits scaled by Multiplier and
 * Divisor, Utf8Validation limits the encoded byte length, and TimeValidation accepts only a boxed
 * uint.
 */
#region Using Directives

using ZALLELOR.Extensions;

using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;

#endregion

namespace RalleRex.Data
{
	#region Class "NumericValidation"

	/// <summary>
	/// Signed types keep their limits in SMinValue/SMaxValue, while unsigned types and bit fields
	/// use UMinValue/UMaxValue. BitCount counts value bits without the sign: 7 for Int8, 8 for
	/// UInt8.
	/// </summary>
	internal class NumericValidation : PropertyValidation
	{
		#region Fields

		/// <summary>
		/// The radix used to parse string input and to format limits in messages. Convert.ToInt64
		/// and Convert.ToUInt64 accept only 2, 8, 10 or 16; with any other base, string input fails
		/// with the exception's message.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int mBaseNumber;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		long msMaxValue = long.MaxValue;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		long msMinValue = long.MinValue;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ulong muMaxValue = ulong.MaxValue;
		/// <summary>
		/// Stays at 64 for data types the constructor's switch does not list.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		int mBitCount = 64;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ulong muMinValue;

		#endregion

		#region Propertys

		public int BaseNumber
		{
			get { return this.mBaseNumber; }
			internal set { this.mBaseNumber = value; }
		}

		public int BitCount
		{
			get { return this.mBitCount; }
			internal set { this.mBitCount = value; }
		}

		public long SMaxValue
		{
			get { return this.msMaxValue; }
			internal set { this.msMaxValue = value; }
		}

		public long SMinValue
		{
			get { return this.msMinValue; }
			internal set { this.msMinValue = value; }
		}

		public ulong UMaxValue
		{
			get { return this.muMaxValue; }
			internal set { this.muMaxValue = value; }
		}

		public ulong UMinValue
		{
			get { return this.muMinValue; }
			internal set { this.muMinValue = value; }
		}

		#endregion

		#region Constructors [1]

		public NumericValidation(Property oProperty)
			: base(oProperty)
		{
			this.BaseNumber = this.Property.GetViewTypeBaseNumber();

			// Equal signed limits are taken as "no range set". The shared Property's MinMax is
			// then overwritten with the int range for signed types and with 0..uint.MaxValue for
			// unsigned types and bit fields. This constructor therefore changes the property
			// itself, and Int64 or UInt64 values end up within 32-bit bounds.
			if (this.Property.ValueExtension.MinMax.SMinValue == this.Property.ValueExtension.MinMax.SMaxValue)
			{
				switch (this.Property.DataType)
				{
					case Property.DataTypes.Int8:
					case Property.DataTypes.Int16:
					case Property.DataTypes.Int32:
					case Property.DataTypes.Int64:
						this.Property.ValueExtension.MinMax.SMinValue = int.MinValue;
						this.Property.ValueExtension.MinMax.SMaxValue = int.MaxValue;
						break;
					case Property.DataTypes.UInt8:
					case Property.DataTypes.UInt16:
					case Property.DataTypes.UInt32:
					case Property.DataTypes.UInt64:
					case Property.DataTypes.BitField:
						this.Property.ValueExtension.MinMax.UMinValue = 0;
						this.Property.ValueExtension.MinMax.UMaxValue = uint.MaxValue;
						break;
				}
			}

			// Intersects the type's natural range with the stored MinMax. For example, Int8 with
			// MinMax −1000..50 gives SMinValue −128 and SMaxValue 50.
			switch (this.Property.DataType)
			{
				case Property.DataTypes.Int8:
					this.BitCount = 7;
					this.SMinValue = Math.Max((int)sbyte.MinValue, this.Property.ValueExtension.MinMax.SMinValue);
					this.SMaxValue = Math.Min((int)sbyte.MaxValue, this.Property.ValueExtension.MinMax.SMaxValue);
					break;
				case Property.DataTypes.Int16:
					this.BitCount = 15;
					this.SMinValue = Math.Max((int)short.MinValue, this.Property.ValueExtension.MinMax.SMinValue);
					this.SMaxValue = Math.Min((int)short.MaxValue, this.Property.ValueExtension.MinMax.SMaxValue);
					break;
				case Property.DataTypes.Int32:
					this.BitCount = 31;
					this.SMinValue = Math.Max(int.MinValue, this.Property.ValueExtension.MinMax.SMinValue);
					this.SMaxValue = Math.Min(int.MaxValue, this.Property.ValueExtension.MinMax.SMaxValue);
					break;
				case Property.DataTypes.Int64:
					this.BitCount = 63;
					this.SMinValue = Math.Max(long.MinValue, this.Property.ValueExtension.MinMax.SMinValue);
					this.SMaxValue = Math.Min(long.MaxValue, this.Property.ValueExtension.MinMax.SMaxValue);
					break;
				case Property.DataTypes.UInt8:
					this.BitCount = 8;
					this.UMinValue = Math.Max((ulong)byte.MinValue, this.Property.ValueExtension.MinMax.UMinValue);
					this.UMaxValue = Math.Min((ulong)byte.MaxValue, this.Property.ValueExtension.MinMax.UMaxValue);
					break;
				case Property.DataTypes.UInt16:
					this.BitCount = 16;
					this.UMinValue = Math.Max((ulong)ushort.MinValue, this.Property.ValueExtension.MinMax.UMinValue);
					this.UMaxValue = Math.Min((ulong)ushort.MaxValue, this.Property.ValueExtension.MinMax.UMaxValue);
					break;
				case Property.DataTypes.UInt32:
					this.BitCount = 32;
					this.UMinValue = Math.Max((ulong)uint.MinValue, this.Property.ValueExtension.MinMax.UMinValue);
					this.UMaxValue = Math.Min((ulong)uint.MaxValue, this.Property.ValueExtension.MinMax.UMaxValue);
					break;
				case Property.DataTypes.UInt64:
					this.BitCount = 64;
					this.UMinValue = Math.Max(ulong.MinValue, this.Property.ValueExtension.MinMax.UMinValue);
					this.UMaxValue = Math.Min(ulong.MaxValue, this.Property.ValueExtension.MinMax.UMaxValue);
					break;
				case Property.DataTypes.BitField:
					// Bit fields take their width from the memory description, so a 3-bit field
					// gets BitCount 3 and the width check in uValidate allows 0..7.
					this.BitCount = this.Property.MemoryExtension.BitValue.BitCount;
					this.UMinValue = Math.Max(ulong.MinValue, this.Property.ValueExtension.MinMax.UMinValue);
					this.UMaxValue = Math.Min(ulong.MaxValue, this.Property.ValueExtension.MinMax.UMaxValue);
					break;
			}
		}

		#endregion

		#region Methods

		public ValidationResult Validate(object oValue, CultureInfo oCultureInfo)
		{
			try
			{
				if (oValue == null)
				{
					return new ValidationResult(false, Strings.DataError.PropValidateNull);
				}

				// Only strings go through the empty and character checks; boxed numbers go
				// straight to the typed check.
				if (oValue is string asValue)
				{
					if (asValue.Length == 0)
					{
						return new ValidationResult(false, Strings.DataError.PropValidateEmpty);
					}

					// Text is checked against the view base before any conversion, so a character
					// outside that radix is reported as invalid here and not as a conversion
					// error.
					if (!asValue.IsNumberStyle(this.BaseNumber))
					{
						return new ValidationResult(false, Strings.DataError.PropValidateInvalidChar);
					}
				}

				// Data types other than these leave the switch and get PropValidateInvalidType
				// below.
				switch (this.Property.DataType)
				{
					case Property.DataTypes.Int8:
					case Property.DataTypes.Int16:
					case Property.DataTypes.Int32:
					case Property.DataTypes.Int64:
						return this.sValidate(oValue, oCultureInfo);
					case Property.DataTypes.UInt8:
					case Property.DataTypes.UInt16:
					case Property.DataTypes.UInt32:
					case Property.DataTypes.UInt64:
					case Property.DataTypes.BitField:
						return this.uValidate(oValue, oCultureInfo);
				}
			}
			catch (Exception eException)
			{
				return new ValidationResult(false, eException.Message);
			}

			return new ValidationResult(false, Strings.DataError.PropValidateInvalidType);
		}

		/// <summary>
		/// Checks memory width first, then the maximum, then the minimum, and returns the first
		/// failure.
		/// </summary>
		ValidationResult sValidate(object oValue, CultureInfo oCultureInfo)
		{
			if (oValue is string asValue)
			{
				try
				{
					// String input is parsed in the view base. The result replaces oValue, so the
					// common Convert.ToInt64 below handles both string and numeric input.
					oValue = Convert.ToInt64(asValue, this.BaseNumber);
				}
				catch (Exception eException)
				{
					return new ValidationResult(false, eException.Message);
				}
			}

			long sValue = 0;
			try
			{
				sValue = Convert.ToInt64(oValue);
			}
			catch (Exception eException)
			{
				return new ValidationResult(false, eException.Message);
			}

			// Two's-complement limits from BitCount: for 7 bits, 2^7 − 1 = 127 and ~127 = −128,
			// which is the sbyte range.
			long sMaxValue = (long)Math.Pow(2, this.BitCount) - 1;
			long sMinValue = ~sMaxValue;

			if (sValue > sMaxValue || sValue < sMinValue)
			{
				string sError = string.Format(Strings.DataError.PropValidateValueMemory, sMaxValue.ToString("X"));
				return new ValidationResult(false, sError);
			}

			// Narrows the width limit to the configured range. With SMaxValue 50, the bound 127
			// becomes 50, and the value 60 fails with PropValidateValueMax showing 50 in the view
			// base.
			if (sMaxValue > this.SMaxValue)
			{
				sMaxValue = this.SMaxValue;
			}

			if (sValue > sMaxValue)
			{
				string sError = string.Format(Strings.DataError.PropValidateValueMax, Convert.ToString(sMaxValue, this.BaseNumber));
				return new ValidationResult(false, sError);
			}

			if (sMinValue < this.SMinValue)
			{
				sMinValue = this.SMinValue;
			}

			if (sValue < sMinValue)
			{
				string sError = string.Format(Strings.DataError.PropValidateValueMin, Convert.ToString(this.SMinValue, this.BaseNumber));
				return new ValidationResult(false, sError);
			}

			return new ValidationResult(true, null);
		}

		/// <summary>
		/// Same check order as sValidate, for unsigned types and bit fields. The lower bound is
		/// UMinValue alone, because unsigned widths start at 0.
		/// </summary>
		ValidationResult uValidate(object oValue, CultureInfo oCultureInfo)
		{
			if (oValue is string asValue)
			{
				try
				{
					oValue = Convert.ToUInt64(asValue, this.BaseNumber);
				}
				catch (Exception eException)
				{
					return new ValidationResult(false, eException.Message);
				}
			}

			ulong uValue = 0;
			try
			{
				uValue = Convert.ToUInt64(oValue);
			}
			catch (Exception eException)
			{
				return new ValidationResult(false, eException.Message);
			}

			// BitCount 64 is handled separately because 2^64 lies outside ulong. Otherwise the
			// mask is the BitCount low bits, for example 3 bits gives 7.
			ulong uMaxValue = this.BitCount >= 64 ? ulong.MaxValue : (ulong)Math.Pow(2, this.BitCount) - 1;
			// Any bit set above the field width fails. With mask 7, the value 9 (binary 1001)
			// leaves 8 after masking and is rejected, while 5 passes.
			if ((uValue & ~uMaxValue) != 0)
			{
				string sError = string.Format(Strings.DataError.PropValidateValueMemory, uMaxValue.ToString("X"));
				return new ValidationResult(false, sError);
			}

			// The width mask is narrowed to the configured maximum, so the smaller of the two
			// bounds applies.
			if (uMaxValue > this.UMaxValue)
			{
				uMaxValue = this.UMaxValue;
			}

			if (uValue > uMaxValue)
			{
				string sError = string.Format(Strings.DataError.PropValidateValueMax, uMaxValue.ToString(this.BaseNumber));
				return new ValidationResult(false, sError);
			}

			if (uValue < this.UMinValue)
			{
				string sError = string.Format(Strings.DataError.PropValidateValueMin, this.UMinValue.ToString(this.BaseNumber));
				return new ValidationResult(false, sError);
			}

			return new ValidationResult(true, null);
		}

		#endregion
	}

	#endregion

	#region Class "FloatValidation"

	/// <summary>
	/// Limits are kept as decimal values in the scaled unit the user sees, not in raw stored units.
	/// </summary>
	internal class FloatValidation : PropertyValidation
	{
		#region Fields

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		decimal mMaxValue = long.MaxValue;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		decimal mMinValue = long.MinValue;

		#endregion

		#region Propertys

		public decimal MaxValue
		{
			get { return this.mMaxValue; }
			internal set { this.mMaxValue = value; }
		}

		public decimal MinValue
		{
			get { return this.mMinValue; }
			internal set { this.mMinValue = value; }
		}

		#endregion

		#region Constructors [1]

		public FloatValidation(Property oProperty)
			: base(oProperty)
		{
			// The same defaulting of an unset range as in NumericValidation, again written back to
			// the shared Property.
			if (this.Property.ValueExtension.MinMax.SMinValue == this.Property.ValueExtension.MinMax.SMaxValue)
			{
				switch (this.Property.DataType)
				{
					case Property.DataTypes.Int8:
					case Property.DataTypes.Int16:
					case Property.DataTypes.Int32:
					case Property.DataTypes.Int64:
						this.Property.ValueExtension.MinMax.SMinValue = int.MinValue;
						this.Property.ValueExtension.MinMax.SMaxValue = int.MaxValue;
						break;
					case Property.DataTypes.UInt8:
					case Property.DataTypes.UInt16:
					case Property.DataTypes.UInt32:
					case Property.DataTypes.UInt64:
					case Property.DataTypes.BitField:
						this.Property.ValueExtension.MinMax.UMinValue = 0;
						this.Property.ValueExtension.MinMax.UMaxValue = uint.MaxValue;
						break;
				}
			}

			switch (this.Property.DataType)
			{
				case Property.DataTypes.Int8:
					this.MinValue = Math.Max(sbyte.MinValue, this.Property.ValueExtension.MinMax.SMinValue);
					this.MaxValue = Math.Min(sbyte.MaxValue, this.Property.ValueExtension.MinMax.SMaxValue);
					break;
				case Property.DataTypes.Int16:
					this.MinValue = Math.Max(short.MinValue, this.Property.ValueExtension.MinMax.SMinValue);
					this.MaxValue = Math.Min(short.MaxValue, this.Property.ValueExtension.MinMax.SMaxValue);
					break;
				case Property.DataTypes.Int32:
					this.MinValue = Math.Max(int.MinValue, this.Property.ValueExtension.MinMax.SMinValue);
					this.MaxValue = Math.Min(int.MaxValue, this.Property.ValueExtension.MinMax.SMaxValue);
					break;
				case Property.DataTypes.Int64:
					this.MinValue = Math.Max(long.MinValue, this.Property.ValueExtension.MinMax.SMinValue);
					this.MaxValue = Math.Min(long.MaxValue, this.Property.ValueExtension.MinMax.SMaxValue);
					break;
				case Property.DataTypes.UInt8:
					this.MinValue = Math.Max((ulong)byte.MinValue, this.Property.ValueExtension.MinMax.UMinValue);
					this.MaxValue = Math.Min((ulong)byte.MaxValue, this.Property.ValueExtension.MinMax.UMaxValue);
					break;
				case Property.DataTypes.UInt16:
					this.MinValue = Math.Max((ulong)ushort.MinValue, this.Property.ValueExtension.MinMax.UMinValue);
					this.MaxValue = Math.Min((ulong)ushort.MaxValue, this.Property.ValueExtension.MinMax.UMaxValue);
					break;
				case Property.DataTypes.UInt32:
					this.MinValue = Math.Max((ulong)uint.MinValue, this.Property.ValueExtension.MinMax.UMinValue);
					this.MaxValue = Math.Min((ulong)uint.MaxValue, this.Property.ValueExtension.MinMax.UMaxValue);
					break;
				case Property.DataTypes.UInt64:
					this.MinValue = Math.Max(ulong.MinValue, this.Property.ValueExtension.MinMax.UMinValue);
					this.MaxValue = Math.Min(ulong.MaxValue, this.Property.ValueExtension.MinMax.UMaxValue);
					break;
				case Property.DataTypes.BitField:
					// A bit field's raw range is 0..2^BitCount − 1, with 64 or more bits mapped to
					// ulong.MaxValue. For example, 4 bits gives 0..15 before intersecting with
					// MinMax.
					ulong uBitMaxValue = this.Property.MemoryExtension.BitValue.BitCount >= 64 ? ulong.MaxValue : (ulong)Math.Pow(2, this.Property.MemoryExtension.BitValue.BitCount) - 1;
					ulong uBitMinValue = ulong.MinValue;

					this.MinValue = Math.Max(uBitMinValue, this.Property.ValueExtension.MinMax.UMinValue);
					this.MaxValue = Math.Min(uBitMaxValue, this.Property.ValueExtension.MinMax.UMaxValue);
					break;
			}

			// Converts the raw limits to display units. A UInt8 range 0..255 with Multiplier 1 and
			// Divisor 10 becomes 0..25.5, and entered values are compared against that scaled
			// range.
			this.MinValue = this.MinValue * this.Property.Multiplier / this.Property.Divisor;
			this.MaxValue = this.MaxValue * this.Property.Multiplier / this.Property.Divisor;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Has no width or character check; only the scaled MinValue..MaxValue range applies.
		/// </summary>
		public ValidationResult Validate(object oValue, CultureInfo oCultureInfo)
		{
			try
			{
				if (oValue == null)
				{
					return new ValidationResult(false, Strings.DataError.PropValidateNull);
				}

				if (oValue is string asValue && asValue.Length == 0)
				{
					return new ValidationResult(false, Strings.DataError.PropValidateEmpty);
				}

				// Convert.ToDecimal parses strings with oCultureInfo;
				// unparsable text ends in the catch with the exception message.
				decimal dValue = Convert.ToDecimal(oValue, oCultureInfo);
				if (dValue > this.MaxValue)
				{
					// Limits in messages are formatted with Property.Format decimal places, so
					// Format 2 shows 25.5 as 25.50.
					string sError = string.Format(Strings.DataError.PropValidateFloatValueMax, this.MaxValue.ToString(string.Format("F{0}", this.Property.Format)));
					return new ValidationResult(false, sError);
				}

				if (dValue < this.MinValue)
				{
					string sError = string.Format(Strings.DataError.PropValidateFloatValueMin, this.MinValue.ToString(string.Format("F{0}", this.Property.Format)));
					return new ValidationResult(false, sError);
				}

				return new ValidationResult(true, null);
			}
			catch (Exception eException)
			{
				return new ValidationResult(false, eException.Message);
			}
		}

		#endregion
	}

	#endregion

	#region Class "Utf8Validation"

	/// <summary>
	/// Accepts only strings. The limit ValueInfo.Size is compared with the length of the array
	/// returned by ToUtf8ByteArray(false), so the check counts bytes, not characters.
	/// </summary>
	internal class Utf8Validation : PropertyValidation
	{
		#region Constructors [1]

		public Utf8Validation(Property oProperty)
			: base(oProperty)
		{
		}

		#endregion

		#region Methods

		public ValidationResult Validate(object oValue, CultureInfo oCultureInfo)
		{
			try
			{
				if (oValue == null)
				{
					return new ValidationResult(false, Strings.DataError.PropValidateNull);
				}

				if (!(oValue is string sValue))
				{
					return new ValidationResult(false, Strings.DataError.PropValidateStringType);
				}

				if (sValue.ToUtf8ByteArray(false).Length > this.Property.MemoryExtension.ValueInfo.Size)
				{
					string sError = string.Format(Strings.DataError.PropValidateStringLength, this.Property.MemoryExtension.ValueInfo.Size);
					return new ValidationResult(false, sError);
				}

				return new ValidationResult(true, null);
			}
			catch (Exception eException)
			{
				return new ValidationResult(false, eException.Message);
			}
		}

		#endregion
	}

	#endregion

	#region Class "TimeValidation"

	/// <summary>
	/// Accepts a uint, the seconds since the base time that a time view holds.
	/// </summary>
	internal class TimeValidation : PropertyValidation
	{
		#region Constructors [1]

		public TimeValidation(Property oProperty)
			: base(oProperty)
		{
		}

		#endregion

		#region Methods

		public ValidationResult Validate(object oValue, CultureInfo oCultureInfo)
		{
			try
			{
				if (oValue == null)
				{
					return new ValidationResult(false, Strings.DataError.PropValidateNull);
				}

				// The type test is exact: a boxed int, a ulong or a numeric string fails with
				// PropValidateDataType even when the number would fit.
				if (!(oValue is uint))
				{
					return new ValidationResult(false, Strings.DataError.PropValidateDataType);
				}

				return new ValidationResult(true, null);
			}
			catch (Exception eException)
			{
				return new ValidationResult(false, eException.Message);
			}
		}

		#endregion
	}

	#endregion
}
