using System;
using System.Windows;

namespace ZALLELOR.Extensions {
	/// <summary>Erweiterungen für alle Typen</summary>
	public static class Extension {
		#region Konvertierung in den hexadezimalen Zahlenwert

		/// <summary>Wandelt eine Integer Zahl in eine Zeichenkette um.</summary>
		/// <param name="cValue">Der zu wandelnde Wert.</param>
		/// <returns>Der gewandelte Wert</returns>
		public static String ToHexString(this SByte cValue) {
			// Negative values print as their two's complement in the type's own width, so -1 gives
			// "FF" and -128 gives "80". The width is always exactly two digits.
			return cValue.ToString("X2");
		}

		/// <summary>Wandelt eine Integer Zahl in eine Zeichenkette um.</summary>
		/// <param name="byValue">Der zu wandelnde Wert.</param>
		/// <returns>Der gewandelte Wert</returns>
		public static String ToHexString(this Byte byValue) {
			return byValue.ToString("X2");
		}

		/// <summary>Wandelt eine Integer Zahl in eine Zeichenkette um.</summary>
		/// <param name="sValue">Der zu wandelnde Wert.</param>
		/// <returns>Der gewandelte Wert</returns>
		public static String ToHexString(this Int16 sValue) {
			// The digit count is fixed by the type: Int16 -1 gives "FFFF", and 0x12 gives "0012".
			return sValue.ToString("X4");
		}

		/// <summary>Wandelt eine Integer Zahl in eine Zeichenkette um.</summary>
		/// <param name="wValue">Der zu wandelnde Wert.</param>
		/// <returns>Der gewandelte Wert</returns>
		public static String ToHexString(this UInt16 wValue) {
			return wValue.ToString("X4");
		}

		/// <summary>Wandelt eine Integer Zahl in eine Zeichenkette um.</summary>
		/// <param name="nValue">Der zu wandelnde Wert.</param>
		/// <returns>Der gewandelte Wert</returns>
		public static String ToHexString(this Int32 nValue) {
			// 32-bit types get eight digits, so Int32 -1 gives "FFFFFFFF". Digits are upper case
			// in every overload except the UInt64 one.
			return nValue.ToString("X8");
		}

		/// <summary>Wandelt eine Integer Zahl in eine Zeichenkette um.</summary>
		/// <param name="uValue">Der zu wandelnde Wert.</param>
		/// <returns>Der gewandelte Wert</returns>
		public static String ToHexString(this UInt32 uValue) {
			return uValue.ToString("X8");
		}

		/// <summary>Wandelt eine Integer Zahl in eine Zeichenkette um.</summary>
		/// <param name="lValue">Der zu wandelnde Wert.</param>
		/// <returns>Der gewandelte Wert</returns>
		public static String ToHexString(this Int64 lValue) {
			return lValue.ToString("X16");
		}

		/// <summary>Wandelt eine Integer Zahl in eine Zeichenkette um.</summary>
		/// <param name="qwValue">Der zu wandelnde Wert.</param>
		/// <returns>Der gewandelte Wert</returns>
		public static String ToHexString(this UInt64 qwValue) {
			// The value is printed as two 8-digit groups, bits 63..32 first, so the result always
			// has 16 digits. Convert.ToString with base 16 yields lower-case letters, so
			// 0x00000000ABCDEF01 gives "00000000abcdef01".
			UInt32 lo = unchecked((UInt32) ((qwValue >> 32) & 0xFFFFFFFF));
			// This part holds bits 31..0 and is appended after the part taken from bits 63..32.
			UInt32 hi = unchecked((UInt32) (qwValue & 0xFFFFFFFF));
			return Convert.ToString(lo, 16).PadLeft(8, '0') + Convert.ToString(hi, 16).PadLeft(8, '0');
		}

		#endregion

		#region Konvertierung in das Zahlenformat

		/// <summary>Wandelt die übergebene Zahl in eine zum Zahlensystem (Basis) passenden Zeichenkette.</summary>
		/// <param name="qwValue">Der zu wandelnden Zahl.</param>
		/// <param name="nBaseNumber">Das zu verwendende Zahlensystem (Basis) der Zeichenkette.</param>
		/// <returns>Der gewandelte Wert</returns>
		public static String ToString(this UInt64 qwValue, Int32 nBaseNumber) {
			// Convert.ToString only formats signed 64-bit values in a given base, so the top 4
			// bits are split off to keep the rest non-negative. 60 is a multiple of both 1 and 3,
			// so the 60 low bits form whole binary and octal digits and the two parts can simply
			// be joined.
			const UInt64 lower60bits = 0x0FFFFFFFFFFFFFFF;
			Int64 lo = unchecked((Int64) (qwValue & lower60bits));
			Byte hi = unchecked((Byte) (qwValue >> 60));
			// Convert.ToString accepts only bases 2, 8, 10 and 16. Any other base throws
			// ArgumentException here, before the switch is reached.
			String szText = Convert.ToString(lo, nBaseNumber);
			// When the top 4 bits are zero, the low part already is the whole number and needs no
			// padding.
			if (hi != 0) {
				switch (nBaseNumber) {
					case 2: {//  binär
						// 60 bits are 60 binary digits. Example: 0xF000000000000001 gives "1111",
						// then 59 zeros and a final "1", 64 digits in all.
						szText = Convert.ToString(hi, nBaseNumber) + szText.PadLeft(60, '0');
						break;
					}//case 2
					case 8: {//  oktal
						// 60 bits are exactly 20 octal digits. The top 4 bits add at most two more
						// digits (0xF is "17").
						szText = Convert.ToString(hi, nBaseNumber) + szText.PadLeft(20, '0');
						break;
					}//case 8
					case 10: {//  dezimal
						// Decimal digits do not line up with the 60-bit split, so the full value
						// is formatted directly.
						szText = qwValue.ToString();
						break;
					}//case 10
					case 16: {//  hexadezimal
						szText = qwValue.ToString("X");
						break;
					}//case 16
				}//switch ( nBaseNumber )
			}//if ( hi != 0 )
			return szText;
		}

		#endregion

		#region Anzahl der gesetzten Bit's liefern

		/// <summary>Ermittelt die Anzahl der gesetzten Bits der übergebenen Integer Zahl.</summary>
		/// <param name="cValue">Der zu prüfende Wert.</param>
		/// <returns>Die Anzahl der gesetzten Bits</returns>
		public static Int32 TrueBitCount(this SByte cValue) {
			return TrueBitCount(unchecked((Byte) cValue));
		}

		/// <summary>Ermittelt die Anzahl der gesetzten Bits der übergebenen Integer Zahl.</summary>
		/// <param name="sValue">Der zu prüfende Wert.</param>
		/// <returns>Die Anzahl der gesetzten Bits</returns>
		public static Int32 TrueBitCount(this Int16 sValue) {
			return TrueBitCount(unchecked((UInt16) sValue));
		}

		/// <summary>Ermittelt die Anzahl der gesetzten Bits der übergebenen Integer Zahl.</summary>
		/// <param name="nValue">Der zu prüfende Wert.</param>
		/// <returns>Die Anzahl der gesetzten Bits</returns>
		public static Int32 TrueBitCount(this Int32 nValue) {
			return TrueBitCount(unchecked((UInt32) nValue));
		}

		/// <summary>Ermittelt die Anzahl der gesetzten Bits der übergebenen Integer Zahl.</summary>
		/// <param name="lValue">Der zu prüfende Wert.</param>
		/// <returns>Die Anzahl der gesetzten Bits</returns>
		public static Int32 TrueBitCount(this Int64 lValue) {
			return TrueBitCount(unchecked((UInt64) lValue));
		}

		/// <summary>Ermittelt die Anzahl der gesetzten Bits der übergebenen Integer Zahl.</summary>
		/// <param name="byValue">Der zu prüfende Wert.</param>
		/// <returns>Die Anzahl der gesetzten Bits</returns>
		public static Int32 TrueBitCount(this Byte byValue) {
			// Widening an unsigned value adds only zero bits, so the count is unchanged.
			return TrueBitCount(unchecked((UInt64) byValue));
		}

		/// <summary>Ermittelt die Anzahl der gesetzten Bits der übergebenen Integer Zahl.</summary>
		/// <param name="wValue">Der zu prüfende Wert.</param>
		/// <returns>Die Anzahl der gesetzten Bits</returns>
		public static Int32 TrueBitCount(this UInt16 wValue) {
			return TrueBitCount(unchecked((UInt64) wValue));
		}

		/// <summary>Ermittelt die Anzahl der gesetzten Bits der übergebenen Integer Zahl.</summary>
		/// <param name="uValue">Der zu prüfende Wert.</param>
		/// <returns>Die Anzahl der gesetzten Bits</returns>
		public static Int32 TrueBitCount(this UInt32 uValue) {
			return TrueBitCount(unchecked((UInt64) uValue));
		}

		/// <summary>Ermittelt die Anzahl der gesetzten Bits der übergebenen Integer Zahl.</summary>
		/// <param name="qwValue">Der zu prüfende Wert.</param>
		/// <returns>Die Anzahl der gesetzten Bits</returns>
		public static Int32 TrueBitCount(this UInt64 qwValue) {
			// Tests the lowest bit and shifts until nothing is left, so the loop runs once per bit
			// up to the highest set bit. 0 gives 0 and 0b1011 gives 3.
			Int32 bits = 0;
			while (qwValue != 0) {
				bits += unchecked((Int32) (qwValue & 0x0000000000000001));
				qwValue >>= 1;
			}
			return bits;
		}

		#endregion

		#region Gesamtanzahl der benötigten Bit's liefern

		/// <summary>Liefert die zur darstellung der übergebenen Zahl benötigte Bit's (1..64).</summary>
		/// <param name="cValue">Der zu prüfende Wert.</param>
		/// <returns>
		/// Die Anzahl der Bits die Mindestens zur darstellung der übergebenen Zahl benötigt werden.<br />
		/// (1..64)
		/// </returns>
		public static Int32 NeededBitCount(this SByte cValue) {
			return NeededBitCount(unchecked((UInt64) cValue));
		}

		/// <summary>Liefert die zur darstellung der übergebenen Zahl benötigte Bit's (1..64).</summary>
		/// <param name="sValue">Der zu prüfende Wert.</param>
		/// <returns>
		/// Die Anzahl der Bits die Mindestens zur darstellung der übergebenen Zahl benötigt werden.<br />
		/// (1..64)
		/// </returns>
		public static Int32 NeededBitCount(this Int16 sValue) {
			return NeededBitCount(unchecked((UInt64) sValue));
		}

		/// <summary>Liefert die zur darstellung der übergebenen Zahl benötigte Bit's (1..64).</summary>
		/// <param name="nValue">Der zu prüfende Wert.</param>
		/// <returns>
		/// Die Anzahl der Bits die Mindestens zur darstellung der übergebenen Zahl benötigt werden.<br />
		/// (1..64)
		/// </returns>
		public static Int32 NeededBitCount(this Int32 nValue) {
			return NeededBitCount(unchecked((UInt64) nValue));
		}

		/// <summary>Liefert die zur darstellung der übergebenen Zahl benötigte Bit's (1..64).</summary>
		/// <param name="lValue">Der zu prüfende Wert.</param>
		/// <returns>
		/// Die Anzahl der Bits die Mindestens zur darstellung der übergebenen Zahl benötigt werden.<br />
		/// (1..64)
		/// </returns>
		public static Int32 NeededBitCount(this Int64 lValue) {
			return NeededBitCount(unchecked((UInt64) lValue));
		}

		/// <summary>Liefert die zur darstellung der übergebenen Zahl benötigte Bit's (1..64).</summary>
		/// <param name="byValue">Der zu prüfende Wert.</param>
		/// <returns>
		/// Die Anzahl der Bits die Mindestens zur darstellung der übergebenen Zahl benötigt werden.<br />
		/// (1..64)
		/// </returns>
		public static Int32 NeededBitCount(this Byte byValue) {
			return NeededBitCount(unchecked((UInt64) byValue));
		}

		/// <summary>Liefert die zur darstellung der übergebenen Zahl benötigte Bit's (1..64).</summary>
		/// <param name="wValue">Der zu prüfende Wert.</param>
		/// <returns>
		/// Die Anzahl der Bits die Mindestens zur darstellung der übergebenen Zahl benötigt werden.<br />
		/// (1..64)
		/// </returns>
		public static Int32 NeededBitCount(this UInt16 wValue) {
			return NeededBitCount(unchecked((UInt64) wValue));
		}

		/// <summary>Liefert die zur darstellung der übergebenen Zahl benötigte Bit's (1..64).</summary>
		/// <param name="uValue">Der zu prüfende Wert.</param>
		/// <returns>
		/// Die Anzahl der Bits die Mindestens zur darstellung der übergebenen Zahl benötigt werden.<br />
		/// (1..64)
		/// </returns>
		public static Int32 NeededBitCount(this UInt32 uValue) {
			return NeededBitCount(unchecked((UInt64) uValue));
		}

		/// <summary>Liefert die zur darstellung der übergebenen Zahl benötigte Bit's (1..64).</summary>
		/// <param name="qwValue">Der zu prüfende Wert.</param>
		/// <returns>
		/// Die Anzahl der Bits die Mindestens zur darstellung der übergebenen Zahl benötigt werden.<br />
		/// (1..64)
		/// </returns>
		public static Int32 NeededBitCount(this UInt64 qwValue) {
			// Counts shifts until the value is empty, which is the position of the highest set bit
			// plus one: 5 (0b101) gives 3 and 0x80 gives 8.
			Int32 nBitCount = 0;
			while (qwValue != 0) {
				++nBitCount;
				qwValue >>= 1;
			}
			// Zero has no set bit but still needs one digit to be written, so the result is 1
			// rather than 0. This keeps the range at 1..64.
			return (nBitCount != 0 ? nBitCount : 1);
		}

		#endregion

		#region Flags setzen und abfragen

		/// <summary>Prüft ob das gegebene Flag gesetzt ist.</summary>
		/// <param name="qwValue">Der zu prüfende Wert.</param>
		/// <param name="qwFlag">Das zu prüfende Flag.</param>
		/// <returns>
		/// <para><c>false</c> = Flag nicht gesetzt</para>
		/// <para><c>true</c> = Flag gesetzt</para>
		/// </returns>
		public static bool IsFlag(this UInt64 qwValue, UInt64 qwFlag) {
			// All bits of the flag must be present, not just one: value 0b0110 with flag 0b0011
			// gives false. A flag of 0 is always reported as set.
			return ((qwValue & qwFlag) == qwFlag);
		}

		/// <summary>Prüft ob das gegebene Flag gesetzt ist.</summary>
		/// <param name="qwValue">Der zu prüfende Wert.</param>
		/// <param name="eFlag">Das zu prüfende Flag.</param>
		/// <returns>
		/// <para><c>false</c> = Flag nicht gesetzt</para>
		/// <para><c>true</c> = Flag gesetzt</para>
		/// </returns>
		public static bool IsFlag(this UInt64 qwValue, Enum eFlag) {
			// The enum constant goes through Value(), which converts to Int32. Constants outside
			// the Int32 range throw OverflowException there.
			return IsFlag(qwValue, (UInt64) eFlag.Value());
		}

		/// <summary>Prüft ob das gegebene Flag gesetzt ist.</summary>
		/// <param name="nValue">Der zu prüfende Wert.</param>
		/// <param name="nFlag">Das zu prüfende Flag.</param>
		/// <returns>
		/// <para><c>false</c> = Flag nicht gesetzt</para>
		/// <para><c>true</c> = Flag gesetzt</para>
		/// </returns>
		public static bool IsFlag(this UInt32 nValue, UInt32 nFlag) {
			// nValue widens to UInt64 implicitly, so this call resolves to the UInt64 overload
			// rather than calling itself.
			return IsFlag(nValue, (UInt64) nFlag);
		}

		/// <summary>Prüft ob das gegebene Flag gesetzt ist.</summary>
		/// <param name="nValue">Der zu prüfende Wert.</param>
		/// <param name="eFlag">Das zu prüfende Flag.</param>
		/// <returns>
		/// <para><c>false</c> = Flag nicht gesetzt</para>
		/// <para><c>true</c> = Flag gesetzt</para>
		/// </returns>
		public static bool IsFlag(this UInt32 nValue, System.Enum eFlag) {
			return IsFlag(nValue, (UInt64) eFlag.Value());
		}

		/// <summary>Prüft ob das gegebene Flag gesetzt ist.</summary>
		/// <param name="wValue">Der zu prüfende Wert.</param>
		/// <param name="wFlag">Das zu prüfende Flag.</param>
		/// <returns>
		/// <para><c>false</c> = Flag nicht gesetzt</para>
		/// <para><c>true</c> = Flag gesetzt</para>
		/// </returns>
		public static bool IsFlag(this UInt16 wValue, UInt16 wFlag) {
			return IsFlag(wValue, (UInt64) wFlag);
		}

		/// <summary>Prüft ob das gegebene Flag gesetzt ist.</summary>
		/// <param name="wValue">Der zu prüfende Wert.</param>
		/// <param name="eFlag">Das zu prüfende Flag.</param>
		/// <returns>
		/// <para><c>false</c> = Flag nicht gesetzt</para>
		/// <para><c>true</c> = Flag gesetzt</para>
		/// </returns>
		public static bool IsFlag(this UInt16 wValue, System.Enum eFlag) {
			return IsFlag(wValue, (UInt64) eFlag.Value());
		}

		/// <summary>Prüft ob das gegebene Flag gesetzt ist.</summary>
		/// <param name="byValue">Der zu prüfende Wert.</param>
		/// <param name="byFlag">Das zu prüfende Flag.</param>
		/// <returns>
		/// <para><c>false</c> = Flag nicht gesetzt</para>
		/// <para><c>true</c> = Flag gesetzt</para>
		/// </returns>
		public static bool IsFlag(this Byte byValue, Byte byFlag) {
			return IsFlag(byValue, (UInt64) byFlag);
		}

		/// <summary>Prüft ob das gegebene Flag gesetzt ist.</summary>
		/// <param name="byValue">Der zu prüfende Wert.</param>
		/// <param name="eFlag">Das zu prüfende Flag.</param>
		/// <returns>
		/// <para><c>false</c> = Flag nicht gesetzt</para>
		/// <para><c>true</c> = Flag gesetzt</para>
		/// </returns>
		public static bool IsFlag(this Byte byValue, System.Enum eFlag) {
			return IsFlag(byValue, (UInt64) eFlag.Value());
		}

		/// <summary>Prüft ob das gegebene Flag gesetzt ist.</summary>
		/// <param name="eValue">Der zu prüfende Wert.</param>
		/// <param name="eFlag">Das zu prüfende Flag.</param>
		/// <returns>
		/// <para><c>false</c> = Flag nicht gesetzt</para>
		/// <para><c>true</c> = Flag gesetzt</para>
		/// </returns>
		public static bool IsFlag(this System.Enum eValue, System.Enum eFlag) {
			#region Parameterprüfung

			if (eFlag == null) {
				throw new ArgumentNullException("eFlag");
			}

			#endregion
			// Convert.ToUInt64 throws OverflowException for constants with a negative underlying
			// value. eValue and eFlag may be of different enum types, since only their numbers are
			// compared.
			UInt64 qwValue = Convert.ToUInt64(eValue);
			UInt64 qwFlag = Convert.ToUInt64(eFlag);
			return ((qwValue & qwFlag) == qwFlag);
		}//public static Boolean IsFlag( this Enum eValue, Enum eFlag )

		/// <summary>
		/// Prüft ob mindestens ein Bit sowohl im Wert als auch im gegebenen Flag gesetzt ist.
		/// </summary>
		/// <param name="eValue">Der zu prüfende Wert.</param>
		/// <param name="eFlag">Das zu prüfende Flag mit den zu prüfendenden Bits.</param>
		/// <returns>
		/// <para><c>false</c> = keine gemeinsamen Bits</para>
		/// <para><c>true</c> = mindestens ein gemeinsames Bit</para>
		/// </returns>
		public static bool IsIntersection<T>(this System.Enum eValue, System.Enum eFlag) {
			// Works only through constants defined in the type of eValue. A shared bit that no
			// named constant covers is not detected. A constant made of several bits counts only
			// when both values contain all of its bits.
			foreach (System.Enum eBit in System.Enum.GetValues(eValue.GetType())) {
				// A zero constant is skipped because HasFlag reports 0 as contained in every
				// value, which would make any pair intersect.
				if (eBit.Value() == 0) {
					continue;
				}
				if (!eValue.HasFlag(eBit)) {
					continue;
				}
				// Enum.HasFlag throws ArgumentException when eFlag is not of the same enum type as
				// eValue.
				if (!eFlag.HasFlag(eBit)) {
					continue;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Setzt alle Flags
		/// </summary>
		/// <param name="eValue">Der zu prüfende Wert</param>
		/// <returns>Das modifizierte Originalobjekt</returns>
		public static T SetAll<T>(this System.Enum eValue) {
			Object oValue = eValue;
			Type tValue = eValue.GetType();
			// ORs in the number of every named constant, so the bits of every constant end up set
			// and bits no constant covers keep their current state. Convert.ToUInt64 throws
			// OverflowException for negative constants.
			foreach (String szEnumName in Enum.GetNames(tValue)) {
				oValue = Enum.ToObject(tValue, Convert.ToUInt64(oValue) | Convert.ToUInt64(Enum.Parse(tValue, szEnumName)));
			}
			// The result is rebuilt as T, so T must be an enum type. eValue itself is not changed.
			return (T) Enum.ToObject(typeof(T), oValue);
		}

		/// <summary>
		/// Löscht alle Flags
		/// </summary>
		/// <param name="eValue">Der zu prüfende Wert</param>
		/// <returns>Das modifizierte Originalobjekt</returns>
		public static T ClearAll<T>(this System.Enum eValue) {
			// eValue is not read. The result is always the numeric zero of T, whether or not T
			// names a constant for 0.
			return (T) Enum.ToObject(typeof(T), 0);
		}

		/// <summary>Fügt ein Flag der Enum hinzu.</summary>
		/// <param name="eValue">Der zu ändernde Wert.</param>
		/// <param name="eFlag">Das hinzuzufügende Flag.</param>
		/// <returns>Das modifizierte Originalobjekt</returns>
		public static T AddFlag<T>(this System.Enum eValue, T eFlag) {
			#region Parameterprüfung

			if (eFlag == null) {
				throw new ArgumentNullException("eFlag");
			}

			#endregion
			// Enums are value types, so this builds and returns a new value. Callers must assign
			// the result; the variable passed as eValue keeps its old content.
			var qwNewValue = Convert.ToUInt64(eValue) | Convert.ToUInt64(eFlag);
			var oNewValue = Enum.ToObject(typeof(T), qwNewValue);
			return (T) oNewValue;
		}

		/// <summary>Löscht ein Flag aus der Enum</summary>
		/// <param name="eValue">Der zu ändernde Wert.</param>
		/// <param name="eFlag">Das zu löschende Flag.</param>
		/// <returns>Das modifizierte Originalobjekt</returns>
		public static T RemoveFlag<T>(this System.Enum eValue, T eFlag) {
			#region Parameterprüfung

			if (eFlag == null) {
				throw new ArgumentNullException("eFlag");
			}

			#endregion
			// Clears every bit of eFlag, including bits that were not set. Bits of eValue outside
			// eFlag stay as they are.
			var qwNewValue = Convert.ToUInt64(eValue) & ~Convert.ToUInt64(eFlag);
			var oNewValue = Enum.ToObject(typeof(T), qwNewValue);
			return (T) oNewValue;
		}

		public static T SetFlag<T>(this System.Enum eValue, T eFlag, Boolean bEnable = true) {
			#region Parameterprüfung

			if (eFlag == null) {
				throw new ArgumentNullException("eFlag");
			}

			#endregion

			UInt64 qwNewValue = 0;
			// true ORs the flag bits in and false masks them out. In both cases the result is
			// returned as a new T.
			if (bEnable) {
				qwNewValue = Convert.ToUInt64(eValue) | Convert.ToUInt64(eFlag);
			} else {
				qwNewValue = Convert.ToUInt64(eValue) & ~Convert.ToUInt64(eFlag);
			}
			var oNewValue = Enum.ToObject(typeof(T), qwNewValue);
			eValue = (Enum) oNewValue;
			return (T) oNewValue;
		}

		/// <summary>Setze ein Flag innerhalb des Wertes.</summary>
		/// <param name="qwValue">Der zu prüfende Wert.</param>
		/// <param name="qwFlag">Das zu setzende Flag.</param>
		/// <param name="bEnable">Das Flag setzen oder löschen.</param>
		/// <returns>Das modifizierte Originalobjekt</returns>
		public static UInt64 SetFlag(this UInt64 qwValue, UInt64 qwFlag, Boolean bEnable) {
			if (!bEnable) {
				return qwValue & ~qwFlag;
			}
			return qwValue | qwFlag;
		}

		/// <summary>Setze ein Flag innerhalb des Wertes.</summary>
		/// <param name="dwValue">Der zu prüfende Wert.</param>
		/// <param name="dwFlag">Das zu setzende Flag.</param>
		/// <param name="bEnable">Das Flag setzen oder löschen.</param>
		/// <returns>Das modifizierte Originalobjekt</returns>
		public static UInt32 SetFlag(this UInt32 dwValue, UInt32 dwFlag, Boolean bEnable) {
			if (!bEnable) {
				return dwValue & ~dwFlag;
			}
			return dwValue | dwFlag;
		}

		/// <summary>Setze ein Flag innerhalb des Wertes.</summary>
		/// <param name="wValue">Der zu prüfende Wert.</param>
		/// <param name="wFlag">Das zu setzende Flag.</param>
		/// <param name="bEnable">Das Flag setzen oder löschen.</param>
		/// <returns>Das modifizierte Originalobjekt</returns>
		public static UInt16 SetFlag(this UInt16 wValue, UInt16 wFlag, Boolean bEnable) {
			// The operators promote UInt16 to Int32, and ~wFlag is a negative Int32. The unchecked
			// cast keeps the low 16 bits, which are exactly the intended ones.
			return unchecked((UInt16) (bEnable ? wValue | wFlag : wValue & ~wFlag));
		}

		/// <summary>Setze ein Flag innerhalb des Wertes.</summary>
		/// <param name="byValue">Der zu prüfende Wert.</param>
		/// <param name="byFlag">Das zu setzende Flag.</param>
		/// <param name="bEnable">Das Flag setzen oder löschen.</param>
		/// <returns>Das modifizierte Originalobjekt</returns>
		public static Byte SetFlag(this Byte byValue, Byte byFlag, Boolean bEnable) {
			// Same promotion as for UInt16: the byte result is taken from the low 8 bits of the
			// Int32 expression.
			return unchecked((Byte) (bEnable ? byValue | byFlag : byValue & ~byFlag));
		}

		#endregion

		#region Bitmanipulation

		/// <summary>Liefert den Wert des in der Position <paramref name="nPos" /> liegendem Bits.</summary>
		/// <param name="cValue">Der zu prüfende Wert.</param>
		/// <param name="nPos">Die Position des zu prüfenden Bits.</param>
		/// <returns>
		/// <c>false</c> für gelöscht, <c>true</c> für gesetzt.
		/// </returns>
		public static Boolean IsBit(this SByte cValue, Int32 nPos) {
			// SByte is promoted to Int32 before shifting, and C# uses only the low 5 bits of the
			// shift count. nPos is therefore meaningful in 0..7: positions 8..31 read copies of
			// the sign bit, and 32 wraps to bit 0.
			return (((cValue >> nPos) & 0x01) != 0);
		}

		/// <summary>Liefert den Wert des in der Position <paramref name="nPos" /> liegendem Bits.</summary>
		/// <param name="sValue">Der zu prüfende Wert.</param>
		/// <param name="nPos">Die Position des zu prüfenden Bits.</param>
		/// <returns>
		/// <c>false</c> für gelöscht, <c>true</c> für gesetzt.
		/// </returns>
		public static Boolean IsBit(this Int16 sValue, Int32 nPos) {
			return (((sValue >> nPos) & 0x0001) != 0);
		}

		/// <summary>Liefert den Wert des in der Position <paramref name="nPos" /> liegendem Bits.</summary>
		/// <param name="nValue">Der zu prüfende Wert.</param>
		/// <param name="nPos">Die Position des zu prüfenden Bits.</param>
		/// <returns>
		/// <c>false</c> für gelöscht, <c>true</c> für gesetzt.
		/// </returns>
		public static Boolean IsBit(this Int32 nValue, Int32 nPos) {
			// Shift counts are taken modulo 32, so nPos 33 tests bit 1. Right shift of a negative
			// Int32 is arithmetic, which has no effect here because only the lowest bit is kept.
			return (((nValue >> nPos) & 0x00000001) != 0);
		}

		/// <summary>Liefert den Wert des in der Position <paramref name="nPos" /> liegendem Bits.</summary>
		/// <param name="lValue">Der zu prüfende Wert.</param>
		/// <param name="nPos">Die Position des zu prüfenden Bits.</param>
		/// <returns>
		/// <c>false</c> für gelöscht, <c>true</c> für gesetzt.
		/// </returns>
		public static Boolean IsBit(this Int64 lValue, Int32 nPos) {
			return (((lValue >> nPos) & 0x0000000000000001) != 0);
		}

		/// <summary>Liefert den Wert des in der Position <paramref name="nPos" /> liegendem Bits.</summary>
		/// <param name="byValue">Der zu prüfende Wert.</param>
		/// <param name="nPos">Die Position des zu prüfenden Bits.</param>
		/// <returns>
		/// <c>false</c> für gelöscht, <c>true</c> für gesetzt.
		/// </returns>
		public static Boolean IsBit(this Byte byValue, Int32 nPos) {
			// Positions 8..31 give false because the promoted value has no bits there. The count
			// wraps at 32.
			return (((byValue >> nPos) & 0x01) != 0);
		}

		/// <summary>Liefert den Wert des in der Position <paramref name="nPos" /> liegendem Bits.</summary>
		/// <param name="wValue">Der zu prüfende Wert.</param>
		/// <param name="nPos">Die Position des zu prüfenden Bits.</param>
		/// <returns>
		/// <c>false</c> für gelöscht, <c>true</c> für gesetzt.
		/// </returns>
		public static Boolean IsBit(this UInt16 wValue, Int32 nPos) {
			return (((wValue >> nPos) & 0x0001) != 0);
		}

		/// <summary>Liefert den Wert des in der Position <paramref name="nPos" /> liegendem Bits.</summary>
		/// <param name="iValue">Der zu prüfende Wert.</param>
		/// <param name="nPos">Die Position des zu prüfenden Bits.</param>
		/// <returns>
		/// <c>false</c> für gelöscht, <c>true</c> für gesetzt.
		/// </returns>
		public static Boolean IsBit(this UInt32 iValue, Int32 nPos) {
			return (((iValue >> nPos) & 0x00000001) != 0);
		}

		/// <summary>Liefert den Wert des in der Position <paramref name="nPos" /> liegendem Bits.</summary>
		/// <param name="qwValue">Der zu prüfende Wert.</param>
		/// <param name="nPos">Die Position des zu prüfenden Bits.</param>
		/// <returns>
		/// <c>false</c> für gelöscht, <c>true</c> für gesetzt.
		/// </returns>
		public static Boolean IsBit(this UInt64 qwValue, Int32 nPos) {
			return (((qwValue >> nPos) & 0x0000000000000001) != 0);
		}

		/// <summary>Setzt den Wert des Bits an der in <paramref name="nPos" /> angegebenen Position.</summary>
		/// <param name="cValue">Der zu prüfende Wert.</param>
		/// <param name="nPos">Die Position des zu prüfenden Bits.</param>
		/// <param name="bValue">Der Wert auf den das Bit gesetzt werden soll (<c>false</c> für gelöscht, <c>true</c> für gesetzt).</param>
		/// <returns>Der neue Wert</returns>
		public static SByte SetBit(this SByte cValue, Int32 nPos, Boolean bValue) {
			// The value goes through the unsigned type of the same width, so the sign bit can be
			// set or cleared without an overflow check: SetBit((SByte)0, 7, true) gives -128.
			return unchecked((SByte) SetBit(unchecked((Byte) cValue), nPos, bValue));
		}

		/// <summary>Setzt den Wert des Bits an der in <paramref name="nPos" /> angegebenen Position.</summary>
		/// <param name="sValue">Der zu prüfende Wert.</param>
		/// <param name="nPos">Die Position des zu prüfenden Bits.</param>
		/// <param name="bValue">Der Wert auf den das Bit gesetzt werden soll (<c>false</c> für gelöscht, <c>true</c> für gesetzt).</param>
		/// <returns>Der neue Wert</returns>
		public static Int16 SetBit(this Int16 sValue, Int32 nPos, Boolean bValue) {
			return unchecked((Int16) SetBit(unchecked((UInt16) sValue), nPos, bValue));
		}

		/// <summary>Setzt den Wert des Bits an der in <paramref name="nPos" /> angegebenen Position.</summary>
		/// <param name="nValue">Der zu prüfende Wert.</param>
		/// <param name="nPos">Die Position des zu prüfenden Bits.</param>
		/// <param name="bValue">Der Wert auf den das Bit gesetzt werden soll (<c>false</c> für gelöscht, <c>true</c> für gesetzt).</param>
		/// <returns>Der neue Wert</returns>
		public static Int32 SetBit(this Int32 nValue, Int32 nPos, Boolean bValue) {
			return unchecked((Int32) SetBit(unchecked((UInt32) nValue), nPos, bValue));
		}

		/// <summary>Setzt den Wert des Bits an der in <paramref name="nPos" /> angegebenen Position.</summary>
		/// <param name="lValue">Der zu prüfende Wert.</param>
		/// <param name="nPos">Die Position des zu prüfenden Bits.</param>
		/// <param name="bValue">Der Wert auf den das Bit gesetzt werden soll (<c>false</c> für gelöscht, <c>true</c> für gesetzt).</param>
		/// <returns>Der neue Wert</returns>
		public static Int64 SetBit(this Int64 lValue, Int32 nPos, Boolean bValue) {
			return unchecked((Int64) SetBit(unchecked((UInt64) lValue), nPos, bValue));
		}

		/// <summary>Setzt den Wert des Bits an der in <paramref name="nPos" /> angegebenen Position.</summary>
		/// <param name="byValue">Der zu prüfende Wert.</param>
		/// <param name="nPos">Die Position des zu prüfenden Bits.</param>
		/// <param name="bValue">Der Wert auf den das Bit gesetzt werden soll (<c>false</c> für gelöscht, <c>true</c> für gesetzt).</param>
		/// <returns>Der neue Wert</returns>
		public static Byte SetBit(this Byte byValue, Int32 nPos, Boolean bValue) {
			if (bValue) {
				// 1 << nPos is an Int32. For nPos 8..31 the bit falls outside the byte and the
				// cast cuts it off, so the byte stays unchanged.
				byValue = unchecked((Byte) (byValue | (1 << nPos)));
			} else {
				// For nPos 8..31 the complement keeps all lower 8 bits, so clearing such a
				// position also leaves the byte unchanged.
				byValue = unchecked((Byte) (byValue & ~(1 << nPos)));
			}
			return byValue;
		}

		/// <summary>Setzt den Wert des Bits an der in <paramref name="nPos" /> angegebenen Position.</summary>
		/// <param name="wValue">Der zu prüfende Wert.</param>
		/// <param name="nPos">Die Position des zu prüfenden Bits.</param>
		/// <param name="bValue">Der Wert auf den das Bit gesetzt werden soll (<c>false</c> für gelöscht, <c>true</c> für gesetzt).</param>
		/// <returns>Der neue Wert</returns>
		public static UInt16 SetBit(this UInt16 wValue, Int32 nPos, Boolean bValue) {
			if (bValue) {
				wValue = unchecked((UInt16) (wValue | (1 << nPos)));
			} else {
				wValue = unchecked((UInt16) (wValue & ~(1 << nPos)));
			}
			return wValue;
		}

		/// <summary>Setzt den Wert des Bits an der in <paramref name="nPos" /> angegebenen Position.</summary>
		/// <param name="iValue">Der zu prüfende Wert.</param>
		/// <param name="nPos">Die Position des zu prüfenden Bits.</param>
		/// <param name="bValue">Der Wert auf den das Bit gesetzt werden soll (<c>false</c> für gelöscht, <c>true</c> für gesetzt).</param>
		/// <returns>Der neue Wert</returns>
		public static UInt32 SetBit(this UInt32 iValue, Int32 nPos, Boolean bValue) {
			if (bValue) {
				// 1U keeps the shift unsigned so bit 31 can be set. The count is taken modulo 32.
				iValue |= 1U << nPos;
			} else {
				iValue &= ~(1U << nPos);
			}
			return iValue;
		}

		/// <summary>Setzt den Wert des Bits an der in <paramref name="nPos" /> angegebenen Position.</summary>
		/// <param name="qwValue">Der zu prüfende Wert.</param>
		/// <param name="nPos">Die Position des zu prüfenden Bits.</param>
		/// <param name="bValue">Der Wert auf den das Bit gesetzt werden soll (<c>false</c> für gelöscht, <c>true</c> für gesetzt).</param>
		/// <returns>Der neue Wert</returns>
		public static UInt64 SetBit(this UInt64 qwValue, Int32 nPos, Boolean bValue) {
			if (bValue) {
				// 1UL is needed for positions 32..63. An Int32 1 would be shifted modulo 32 and
				// hit the wrong bit.
				qwValue |= 1UL << nPos;
			} else {
				qwValue &= ~(1UL << nPos);
			}
			return qwValue;
		}

		#endregion

		#region Bits in dem Wert verdrehen

		/// <summary>Führt eine Linksrotation der Bits in einer 8-Bit-Ganzzahl um die angegebene Anzahl von Bits aus.</summary>
		/// <param name="cValue">Der zu rotierende Wert.</param>
		/// <param name="nCount">Anzahl der rotierenden Bits</param>
		/// <returns>
		/// Das um die in <paramref name="nCount" /> angegebenen Bits gedrehte Ergebnis.
		/// </returns>
		public static SByte RotateLeft(this SByte cValue, Int32 nCount) {
			return unchecked((SByte) RotateLeft(unchecked((Byte) cValue), nCount));
		}

		/// <summary>Führt eine Linksrotation der Bits in einer 8-Bit-Ganzzahl um die angegebene Anzahl von Bits aus.</summary>
		/// <param name="byValue">Der zu rotierende Wert.</param>
		/// <param name="nCount">Anzahl der rotierenden Bits</param>
		/// <returns>
		/// Das um die in <paramref name="nCount" /> angegebenen Bits gedrehte Ergebnis.
		/// </returns>
		public static Byte RotateLeft(this Byte byValue, Int32 nCount) {
			// Reducing the count keeps the complementary shift within 0..8. A count of 0 still
			// works: byValue >> 8 is 0, which leaves the value unchanged.
			nCount %= 8;
			// The value is promoted to Int32, so bits shifted past bit 7 survive until the cast
			// cuts them off. Example: 0x81 rotated by 1 gives 0x102 | 0x01, truncated to 0x03.
			return unchecked((Byte) ((byValue << nCount) | (byValue >> (8 - nCount))));
		}

		/// <summary>Führt eine Linksrotation der Bits in einer 16-Bit-Ganzzahl um die angegebene Anzahl von Bits aus.</summary>
		/// <param name="sValue">Der zu rotierende Wert.</param>
		/// <param name="nCount">Anzahl der rotierenden Bits</param>
		/// <returns>
		/// Das um die in <paramref name="nCount" /> angegebenen Bits gedrehte Ergebnis.
		/// </returns>
		public static Int16 RotateLeft(this Int16 sValue, Int32 nCount) {
			return unchecked((Int16) RotateLeft(unchecked((UInt16) sValue), nCount));
		}

		/// <summary>Führt eine Linksrotation der Bits in einer 16-Bit-Ganzzahl um die angegebene Anzahl von Bits aus.</summary>
		/// <param name="wValue">Der zu rotierende Wert.</param>
		/// <param name="nCount">Anzahl der rotierenden Bits</param>
		/// <returns>
		/// Das um die in <paramref name="nCount" /> angegebenen Bits gedrehte Ergebnis.
		/// </returns>
		public static UInt16 RotateLeft(this UInt16 wValue, Int32 nCount) {
			nCount %= 16;
			// Example: 0x8001 rotated by 4 gives 0x80010 | 0x8, truncated to 0x0018.
			return unchecked((UInt16) ((wValue << nCount) | (wValue >> (16 - nCount))));
		}

		/// <summary>Führt eine Linksrotation der Bits in einer 32-Bit-Ganzzahl um die angegebene Anzahl von Bits aus.</summary>
		/// <param name="nValue">Der zu rotierende Wert.</param>
		/// <param name="nCount">Anzahl der rotierenden Bits</param>
		/// <returns>
		/// Das um die in <paramref name="nCount" /> angegebenen Bits gedrehte Ergebnis.
		/// </returns>
		public static Int32 RotateLeft(this Int32 nValue, Int32 nCount) {
			return unchecked((Int32) RotateLeft(unchecked((UInt32) nValue), nCount));
		}

		/// <summary>Führt eine Linksrotation der Bits in einer 32-Bit-Ganzzahl um die angegebene Anzahl von Bits aus.</summary>
		/// <param name="uValue">Der zu rotierende Wert.</param>
		/// <param name="nCount">Anzahl der rotierenden Bits</param>
		/// <returns>
		/// Das um die in <paramref name="nCount" /> angegebenen Bits gedrehte Ergebnis.
		/// </returns>
		public static UInt32 RotateLeft(this UInt32 uValue, Int32 nCount) {
			nCount %= 32;
			// Here the operands are 32 bits wide. For a count of 0, the shift by 32 is taken
			// modulo 32 and becomes a shift by 0, and ORing the value with itself leaves it
			// unchanged.
			return unchecked((UInt32) ((uValue << nCount) | (uValue >> (32 - nCount))));
		}

		/// <summary>Führt eine Linksrotation der Bits in einer 64-Bit-Ganzzahl um die angegebene Anzahl von Bits aus.</summary>
		/// <param name="dlValue">Der zu rotierende Wert.</param>
		/// <param name="nCount">Anzahl der rotierenden Bits</param>
		/// <returns>
		/// Das um die in <paramref name="nCount" /> angegebenen Bits gedrehte Ergebnis.
		/// </returns>
		public static Int64 RotateLeft(this Int64 dlValue, Int32 nCount) {
			return unchecked((Int64) RotateLeft(unchecked((UInt64) dlValue), nCount));
		}

		/// <summary>Führt eine Linksrotation der Bits in einer 64-Bit-Ganzzahl um die angegebene Anzahl von Bits aus.</summary>
		/// <param name="qwValue">Der zu rotierende Wert.</param>
		/// <param name="nCount">Anzahl der rotierenden Bits</param>
		/// <returns>
		/// Das um die in <paramref name="nCount" /> angegebenen Bits gedrehte Ergebnis.
		/// </returns>
		public static UInt64 RotateLeft(this UInt64 qwValue, Int32 nCount) {
			nCount %= 64;
			// Same as the 32-bit case, with counts modulo 64. A count of 0 returns the value
			// unchanged.
			return unchecked((UInt64) ((qwValue << nCount) | (qwValue >> (64 - nCount))));
		}

		/// <summary>Führt eine Rechtsrotation der Bits in einer 8-Bit-Ganzzahl um die angegebene Anzahl von Bits aus.</summary>
		/// <param name="cValue">Der zu rotierende Wert.</param>
		/// <param name="nCount">Anzahl der rotierenden Bits</param>
		/// <returns>
		/// Das um die in <paramref name="nCount" /> angegebenen Bits gedrehte Ergebnis.
		/// </returns>
		public static SByte RotateRight(this SByte cValue, Int32 nCount) {
			return unchecked((SByte) RotateRight(unchecked((Byte) cValue), nCount));
		}

		/// <summary>Führt eine Rechtsrotation der Bits in einer 8-Bit-Ganzzahl um die angegebene Anzahl von Bits aus.</summary>
		/// <param name="byValue">Der zu rotierende Wert.</param>
		/// <param name="nCount">Anzahl der rotierenden Bits</param>
		/// <returns>
		/// Das um die in <paramref name="nCount" /> angegebenen Bits gedrehte Ergebnis.
		/// </returns>
		public static Byte RotateRight(this Byte byValue, Int32 nCount) {
			nCount %= 8;
			// Example: 0x81 rotated right by 1 gives 0x40 | 0x4080, truncated to 0xC0.
			return unchecked((Byte) ((byValue >> nCount) | (byValue << (8 - nCount))));
		}

		/// <summary>Führt eine Rechtsrotation der Bits in einer 16-Bit-Ganzzahl um die angegebene Anzahl von Bits aus.</summary>
		/// <param name="sValue">Der zu rotierende Wert.</param>
		/// <param name="nCount">Anzahl der rotierenden Bits</param>
		/// <returns>
		/// Das um die in <paramref name="nCount" /> angegebenen Bits gedrehte Ergebnis.
		/// </returns>
		public static Int16 RotateRight(this Int16 sValue, Int32 nCount) {
			return unchecked((Int16) RotateRight(unchecked((UInt16) sValue), nCount));
		}

		/// <summary>Führt eine Rechtsrotation der Bits in einer 16-Bit-Ganzzahl um die angegebene Anzahl von Bits aus.</summary>
		/// <param name="wValue">Der zu rotierende Wert.</param>
		/// <param name="nCount">Anzahl der rotierenden Bits</param>
		/// <returns>
		/// Das um die in <paramref name="nCount" /> angegebenen Bits gedrehte Ergebnis.
		/// </returns>
		public static UInt16 RotateRight(this UInt16 wValue, Int32 nCount) {
			nCount %= 16;
			return unchecked((UInt16) ((wValue >> nCount) | (wValue << (16 - nCount))));
		}

		/// <summary>Führt eine Rechtsrotation der Bits in einer 32-Bit-Ganzzahl um die angegebene Anzahl von Bits aus.</summary>
		/// <param name="nValue">Der zu rotierende Wert.</param>
		/// <param name="nCount">Anzahl der rotierenden Bits</param>
		/// <returns>
		/// Das um die in <paramref name="nCount" /> angegebenen Bits gedrehte Ergebnis.
		/// </returns>
		public static Int32 RotateRight(this Int32 nValue, Int32 nCount) {
			return unchecked((Int32) RotateRight(unchecked((UInt32) nValue), nCount));
		}

		/// <summary>Führt eine Rechtsrotation der Bits in einer 32-Bit-Ganzzahl um die angegebene Anzahl von Bits aus.</summary>
		/// <param name="uValue">Der zu rotierende Wert.</param>
		/// <param name="nCount">Anzahl der rotierenden Bits</param>
		/// <returns>
		/// Das um die in <paramref name="nCount" /> angegebenen Bits gedrehte Ergebnis.
		/// </returns>
		public static UInt32 RotateRight(this UInt32 uValue, Int32 nCount) {
			nCount %= 32;
			return unchecked((UInt32) ((uValue >> nCount) | (uValue << (32 - nCount))));
		}

		/// <summary>Führt eine Rechtsrotation der Bits in einer 64-Bit-Ganzzahl um die angegebene Anzahl von Bits aus.</summary>
		/// <param name="dlValue">Der zu rotierende Wert.</param>
		/// <param name="nCount">Anzahl der rotierenden Bits</param>
		/// <returns>
		/// Das um die in <paramref name="nCount" /> angegebenen Bits gedrehte Ergebnis.
		/// </returns>
		public static Int64 RotateRight(this Int64 dlValue, Int32 nCount) {
			return unchecked((Int64) RotateRight(unchecked((UInt64) dlValue), nCount));
		}

		/// <summary>Führt eine Rechtsrotation der Bits in einer 64-Bit-Ganzzahl um die angegebene Anzahl von Bits aus.</summary>
		/// <param name="qwValue">Der zu rotierende Wert.</param>
		/// <param name="nCount">Anzahl der rotierenden Bits</param>
		/// <returns>
		/// Das um die in <paramref name="nCount" /> angegebenen Bits gedrehte Ergebnis.
		/// </returns>
		public static UInt64 RotateRight(this UInt64 qwValue, Int32 nCount) {
			nCount %= 64;
			return unchecked((UInt64) ((qwValue >> nCount) | (qwValue << (64 - nCount))));
		}

		#endregion

		#region RefTime <-> Zeitkonvertierung

		/// <summary>Konvertiert einen .Net DateTime Zeit in eine Zeitreferenz (Sekunden seit dem 01. Januar 2000).</summary>
		/// <param name="oDateTime">Die .Net-Zeit</param>
		/// <returns>Die Zeitreferenz</returns>
		public static UInt32 RefTime(this DateTime oDateTime) {
			#region Parameterprüfung

			// The reference has DateTimeKind.Unspecified, and DateTime subtraction ignores Kind.
			// Local and UTC inputs are therefore both counted as plain wall-clock values, without
			// any time zone conversion.
			var oRefDate = new DateTime(2000, 1, 1, 0, 0, 0, 0);
			// The allowed range runs from the reference itself up to the reference plus
			// UInt32.MaxValue seconds (about 136 years), both ends included, so the cast below
			// never wraps.
			if ((oDateTime < oRefDate) || (oDateTime > oRefDate + TimeSpan.FromSeconds(UInt32.MaxValue))) {
				throw new ArgumentOutOfRangeException();
			}

			#endregion
			// The cast drops fractions of a second: 2000-01-01 00:01:30.7 gives 90.
			return unchecked((UInt32) (oDateTime - oRefDate).TotalSeconds);
		}

		/// <summary>Konvertiert eine Zeitreferenz (Sekunden seit dem 01. Januar 2000) in eine .Net DateTime Zeit.</summary>
		/// <param name="uRefTime">Die Zeitreferenz</param>
		/// <returns>Die .Net-Zeit</returns>
		public static DateTime AsTime(this UInt32 uRefTime) {
			// The result has DateTimeKind.Unspecified. Example: 86400 gives 2000-01-02 00:00:00.
			// Every UInt32 lies in the range RefTime accepts, so RefTime(AsTime(x)) returns x.
			return new DateTime(2000, 1, 1, 0, 0, 0, 0) + TimeSpan.FromSeconds(uRefTime);
		}

		#endregion

		#region Operationen auf ein Rectangle
		/// <summary>
		/// Rect is a struct, so these methods work on a copy and return a new value. The caller's
		/// rectangle never changes.
		/// </summary>
		public static Point Center(this Rect oRect) {
			return new Point(oRect.Left + (oRect.Width / 2), oRect.Top + (oRect.Height / 2));
		}//public static Point Center( this Rect oRect )

		public static Rect Inflate(this Rect oRect, Double dPercent) {
			return Inflate(oRect, dPercent, oRect.Center());
		}//public static Rect Inflate( this Rect oRect, Double dPercent )

		public static Rect Inflate(this Rect oRect, Double dPercent, Point oReferecePoint) {
			// dPercent is a percentage: 10 grows the size by a tenth.
			dPercent /= 100.0d;
			// The left edge moves away from the reference point by the same factor as the width,
			// so the reference point keeps its relative position. Example: X 0, Width 100,
			// reference X 50 and 10 percent give X -5, Width 110, so 0..100 becomes -5..105.
			oRect.X += ((oRect.X - oReferecePoint.X) * dPercent);
			oRect.Y += ((oRect.Y - oReferecePoint.Y) * dPercent);
			// Rect rejects a negative width or height with an ArgumentException, so deflating by
			// more than 100 percent throws.
			oRect.Width += (oRect.Width * dPercent);
			oRect.Height += (oRect.Height * dPercent);
			return oRect;
		}//public static Rect Inflate( this Rect oRect, Double dPercent, Point oReferecePoint )

		public static Rect Deflate(this Rect oRect, Double dPercent) {
			return Deflate(oRect, dPercent, oRect.Center());
		}//public static Rect Deflate( this Rect oRect, Double dPercent )

		public static Rect Deflate(this Rect oRect, Double dPercent, Point oReferecePoint) {
			// Deflating scales by 1 - p, which is not the inverse of inflating. Going 10 percent
			// up and then 10 percent down leaves 99 percent of the size.
			return oRect.Inflate(dPercent * -1, oReferecePoint);
		}//public static Rect Deflate( this Rect oRect, Double dPercent, Point oReferecePoint )
		#endregion

		#region Anzahl der Summe der gesetzten Stellen

		/// <summary>Liefert die Summe der Ziffern im angegebenen Zahlensystem.</summary>
		/// <param name="cValue">Der zu prüfende Wert.</param>
		/// <param name="nRadix">Das verwendete Zahlensystem.</param>
		/// <returns>
		/// Die Summe der Ziffern
		/// </returns>
		public static Int32 SumOfDigits(this SByte cValue, UInt32 nRadix = 10) {
			// Math.Abs throws OverflowException for SByte.MinValue, since +128 does not fit. The
			// same holds for the other signed overloads with their minimum value.
			return SumOfDigits(unchecked((UInt64) Math.Abs(cValue)), nRadix);
		}

		/// <summary>Liefert die Summe der Ziffern im angegebenen Zahlensystem.</summary>
		/// <param name="sValue">Der zu prüfende Wert.</param>
		/// <param name="nRadix">Das verwendete Zahlensystem.</param>
		/// <returns>
		/// Die Summe der Ziffern
		/// </returns>
		public static Int32 SumOfDigits(this Int16 sValue, UInt32 nRadix = 10) {
			return SumOfDigits(unchecked((UInt64) Math.Abs(sValue)), nRadix);
		}

		/// <summary>Liefert die Summe der Ziffern im angegebenen Zahlensystem.</summary>
		/// <param name="nValue">Der zu prüfende Wert.</param>
		/// <param name="nRadix">Das verwendete Zahlensystem.</param>
		/// <returns>
		/// Die Summe der Ziffern
		/// </returns>
		public static Int32 SumOfDigits(this Int32 nValue, UInt32 nRadix = 10) {
			return SumOfDigits(unchecked((UInt64) Math.Abs(nValue)), nRadix);
		}

		/// <summary>Liefert die Summe der Ziffern im angegebenen Zahlensystem.</summary>
		/// <param name="dlValue">Der zu prüfende Wert.</param>
		/// <param name="nRadix">Das verwendete Zahlensystem.</param>
		/// <returns>
		/// Die Summe der Ziffern
		/// </returns>
		public static Int32 SumOfDigits(this Int64 dlValue, UInt32 nRadix = 10) {
			return SumOfDigits(unchecked((UInt64) Math.Abs(dlValue)), nRadix);
		}

		/// <summary>Liefert die Summe der Ziffern im angegebenen Zahlensystem.</summary>
		/// <param name="byValue">Der zu prüfende Wert.</param>
		/// <param name="nRadix">Das verwendete Zahlensystem.</param>
		/// <returns>
		/// Die Summe der Ziffern
		/// </returns>
		public static Int32 SumOfDigits(this Byte byValue, UInt32 nRadix = 10) {
			return SumOfDigits(unchecked((UInt64) byValue), nRadix);
		}

		/// <summary>Liefert die Summe der Ziffern im angegebenen Zahlensystem.</summary>
		/// <param name="wValue">Der zu prüfende Wert.</param>
		/// <param name="nRadix">Das verwendete Zahlensystem.</param>
		/// <returns>
		/// Die Summe der Ziffern
		/// </returns>
		public static Int32 SumOfDigits(this UInt16 wValue, UInt32 nRadix = 10) {
			return SumOfDigits(unchecked((UInt64) wValue), nRadix);
		}

		/// <summary>Liefert die Summe der Ziffern im angegebenen Zahlensystem.</summary>
		/// <param name="uValue">Der zu prüfende Wert.</param>
		/// <param name="nRadix">Das verwendete Zahlensystem.</param>
		/// <returns>
		/// Die Summe der Ziffern
		/// </returns>
		public static Int32 SumOfDigits(this UInt32 uValue, UInt32 nRadix = 10) {
			return SumOfDigits(unchecked((UInt64) uValue), nRadix);
		}

		/// <summary>Liefert die Summe der Ziffern im angegebenen Zahlensystem.</summary>
		/// <param name="qwValue">Der zu prüfende Wert.</param>
		/// <param name="nRadix">Das verwendete Zahlensystem.</param>
		/// <returns>
		/// Die Summe der Ziffern
		/// </returns>
		public static Int32 SumOfDigits(this UInt64 qwValue, UInt32 nRadix = 10) {
			// nRadix must be at least 2: 0 divides by zero, and 1 never reduces qwValue. Example:
			// 255 in radix 16 gives 15 + 15 = 30, and 0 gives 0. With radix 2 the result equals
			// TrueBitCount.
			Int32 nBits = 0;
			while (qwValue > 0) {
				nBits += unchecked((Int32) (qwValue % nRadix));
				qwValue /= nRadix;
			}
			return nBits;
		}

		#endregion

		#region Vergleiche den Typen und den Inhalt eines Objektes

		/// <summary>
		/// Prüft den Inhalt des Originalobjektes mit dem übengebenen.
		/// </summary>
		/// <param name="oThis">Das zu vergleichende Originalobjekt.</param>
		/// <param name="oCompare">Die Vergleichenden Objektes.</param>
		/// <returns>
		/// <c>false</c> = Inhalte ungleich
		/// <c>true</c> = Inhalte gleich
		/// </returns>
		public static Boolean IsValueEqually(this Object oThis, Object oCompare) {
			if ((oThis == null) && (oCompare == null)) {
				return true;
			}
			if ((oThis == null) || (oCompare == null)) {
				return false;
			}
			// Arrays are compared element by element in enumeration order, recursing into nested
			// arrays. Only the total element count is checked, not rank or dimensions, so a 2x3
			// and a 3x2 array with the same sequence are equal.
			if ((oThis is Array) || (oCompare is Array)) {
				if (!(oThis is Array) || !(oCompare is Array)) {
					return false;
				}
				var oThisArray = oThis as Array;
				var oCompareArray = oCompare as Array;
				if (oThisArray.Length != oCompareArray.Length) {
					return false;
				}
				var oNext = oCompareArray.GetEnumerator();
				foreach (Object oValue in oThisArray) {
					if (!oNext.MoveNext()) {
						return false;
					}
					if (!IsValueEqually(oValue, oNext.Current)) {
						return false;
					}
				}
				return true;
			}
			// Anything that is not an array is compared by its ToString text using the
			// culture-sensitive String.CompareTo. So 1, 1L and "1" are all equal, and two objects
			// using the default ToString compare by type name only.
			return (oThis.ToString().CompareTo(oCompare.ToString()) == 0);
		}//public static Boolean IsValueEqually( this Object oThis, Object oCompare )

		/// <summary>
		/// Prüft Typ und Inhalt des Originalobjektes mit dem übengebenen.
		/// </summary>
		/// <param name="oThis">Das zu vergleichende Originalobjekt.</param>
		/// <param name="oCompare">Die Vergleichenden Objektes.</param>
		/// <returns>
		/// <c>false</c> = Typ oder Inhalt ungleich
		/// <c>true</c> = Typ und Inhalt gleich
		/// </returns>
		public static Boolean IsTypeAndValueEqually(this Object oThis, Object oCompare) {
			if ((oThis == null) && (oCompare == null)) {
				return true;
			}
			if ((oThis == null) || (oCompare == null)) {
				return false;
			}
			// Exact runtime types must match, both here and for every array element. Object arrays
			// {1} and {1L} are unequal, while {1} and {1} are equal.
			if (oThis.GetType() != oCompare.GetType()) {
				return false;
			}
			if ((oThis is Array) || (oCompare is Array)) {
				if (!(oThis is Array) || !(oCompare is Array)) {
					return false;
				}
				var oThisArray = oThis as Array;
				var oCompareArray = oCompare as Array;
				if (oThisArray.Length != oCompareArray.Length) {
					return false;
				}
				var oNext = oCompareArray.GetEnumerator();
				foreach (Object oValue in oThisArray) {
					if (!oNext.MoveNext()) {
						return false;
					}
					if (!IsTypeAndValueEqually(oValue, oNext.Current)) {
						return false;
					}
				}
				return true;
			}
			return (oThis.ToString().CompareTo(oCompare.ToString()) == 0);
		}//public static Boolean IsTypeAndValueEqually( this Object oThis, Object oCompare )
		#endregion
	}//public static class Extension
}//namespace ZALLELOR.Extensions
