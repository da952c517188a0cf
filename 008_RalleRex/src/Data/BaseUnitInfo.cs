/*
 * Holds a base unit with an integer scaling factor, Multiplier/Divisor, and packs it into five
 * bytes. ConvertEnum maps a stored byte back to a BaseUnits value and rejects results that name no
 * member.
 */
#region Using Directives

using ZALLELOR.Extensions;

using System;
using System.Diagnostics;

#endregion

namespace RalleRex.Data
{
	#region Class "BaseUnitInfo"

	/// <summary>
	/// Both setters turn 0 into 1, so the factor Multiplier/Divisor never divides by zero. For
	/// example, setting Divisor to 0 and Multiplier to 3 gives a factor of 3.
	/// </summary>
	[Serializable]
	[DebuggerDisplay("{BaseUnit} - Faktor: {((double)Multiplier / Divisor).ToString(\"0.0000\"),nq}", Type = "{GetType().Name,nq}")]
	public sealed class BaseUnitInfo
	{
		#region Fields

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		BaseUnits mBaseUnit = BaseUnits.Unknown;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ushort mMultiplier = 1;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		ushort mDivisor = 1;

		#endregion

		#region Propertys

		/// <summary>
		/// Grundmaßeinheit
		/// </summary>
		[DebuggerDisplay("{BaseUnit}", Type = "{BaseUnit.GetType().Name,nq}")]
		public BaseUnits BaseUnit
		{
			get { return this.mBaseUnit; }
			internal set { this.mBaseUnit = value; }
		}

		/// <summary>
		/// Multiplikator
		/// </summary>
		public ushort Multiplier
		{
			get { return this.mMultiplier; }
			set
			{
				this.mMultiplier = value;
				if (this.mMultiplier == 0)
				{
					this.mMultiplier = 1;
				}
			}
		}

		/// <summary>
		/// Divisor
		/// </summary>
		public ushort Divisor
		{
			get { return this.mDivisor; }
			set
			{
				this.mDivisor = value;
				if (this.mDivisor == 0)
				{
					this.mDivisor = 1;
				}
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Umwandeln in Bytearray.
		/// </summary>
		/// <returns>Bytearray</returns>
		internal byte[] GetBytes()
		{
			// Byte 0 is the unit cast to byte, bytes 1–2 are the Divisor and bytes 3–4 the
			// Multiplier, each in BitConverter's platform byte order. Divisor comes before
			// Multiplier.
			return new byte[] { (byte)this.BaseUnit }
				.AddArray(BitConverter.GetBytes(this.Divisor))
				.AddArray(BitConverter.GetBytes(this.Multiplier));
		}

		public static BaseUnits ConvertEnum(byte bySrc)
		{
			BaseUnits enResult = (BaseUnits)new EnumExtension(typeof(BaseUnits)).FromExtendedValue(bySrc);

			// A mapped value outside the defined BaseUnits members throws EnumConvertException
			// instead of being returned.
			if (!Enum.IsDefined(typeof(BaseUnits), enResult))
			{
				throw new EnumConvertException(typeof(BaseUnits), bySrc);
			}

			return enResult;
		}

		#endregion
	}

	#endregion
}
