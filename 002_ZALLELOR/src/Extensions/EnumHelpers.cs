using System;
using System.Diagnostics;


namespace ZALLELOR.Extensions
{	///<summary>Hilfsklasse zur Bereitstellung von Erweiterungsmethoden für <see cref="Enum"/> Typen</summary>
	public static class EnumHelpers
	{
		#region Attribute direkt abfragen
		/// <summary>Liefert den <see cref="EnumDisplayName"/> Typ Wert für die übergebene Enum.</summary>
		/// <param name="eValue">Die Enum Konstante</param>
		/// <returns>Den Wert des <see cref="EnumDisplayName.DisplayName"/> Typ Attributes bzw. wenn kein Attribute den Namen der Konstante.</returns>
		[DebuggerStepperBoundaryAttribute()]
		public static String DisplayName( this Enum eValue ) {
			// Falls back to the constant's name when no EnumDisplayName is attached. eValue must
			// be a single named constant, as GetDisplayName requires.
			return EnumExtension.GetDisplayName( eValue );
		}//public static String DisplayName( this Enum eValue )


		/// <summary>Liefert den <see cref="EnumDescription"/> Typ Wert für die übergebene Enum.</summary>
		/// <param name="eValue">Die Enum Konstante</param>
		/// <returns>Den Wert des <see cref="EnumDescription.Description"/> Typ Attributes bzw. wenn kein Attribute den Namen der Konstante.</returns>
		[DebuggerStepperBoundaryAttribute()]
		public static String Description( this Enum eValue ) {
			// Falls back to the constant's name when no EnumDescription is attached, with the same
			// single-constant requirement.
			return EnumExtension.GetDescription( eValue );
		}//public static String Description( this Enum eValue )


		/// <summary>Liefert den <see cref="EnumExtendedText"/> Typ Wert für die übergebene Enum.</summary>
		/// <param name="eValue">Die Enum Konstante</param>
		/// <returns>Den Wert des <see cref="EnumExtendedText.ExtendedText"/> Typ Attributes bzw. wenn kein Attribute den Namen der Konstante.</returns>
		[DebuggerStepperBoundaryAttribute()]
		public static String ExtendedText( this Enum eValue ) {
			return EnumExtension.GetExtendedText( eValue );
		}//public static String ExtendedText( this Enum eValue )


		/// <summary>Liefert den <see cref="EnumExtendedValue"/> Typ Wert für die übergebene Enum.</summary>
		/// <param name="eValue">Die Enum Konstante</param>
		/// <returns>Den Wert des <see cref="EnumExtendedValue.ExtendedValue"/> Typ Attributes bzw. wenn kein Attribute -1.</returns>
		[DebuggerStepperBoundaryAttribute()]
		public static Int32 ExtendedValue( this Enum eValue ) {
			return EnumExtension.GetExtendedValue( eValue );
		}//public static Int32 ExtendedValue( this Enum eValue )


		/// <summary>Liefert den <see cref="EnumSerialisationValue"/> Typ Wert für die übergebene Enum.</summary>
		/// <param name="eValue">Die Enum Konstante</param>
		/// <returns>Den Wert des <see cref="EnumSerialisationValue.SerialisationValue"/> Typ Attributes bzw. wenn kein Attribute -1.</returns>
		[DebuggerStepperBoundaryAttribute()]
		public static Int32 SerialisationValue( this Enum eValue ) {
			return EnumExtension.GetSerialisationValue( eValue );
		}//public static Int32 SerialisationValue( this Enum eValue )


		/// <summary>Liefert den Wert der Konstante.</summary>
		/// <param name="eValue">Die Enum Konstante</param>
		/// <returns>Den Wert der Konstante als <see cref="System.Int32"/> Typ</returns>
		[DebuggerStepperBoundaryAttribute()]
		public static Int32 Value( this Enum eValue ) {
			// Convert.ToInt32 throws OverflowException for constants outside the Int32 range, such
			// as a UInt32-based constant 0x80000000. Negative constants keep their sign.
			return Convert.ToInt32( eValue );
		}//public static Int32 Value( this Enum eValue )


		/// <summary>Liefert die Position der Konstante innerhalb des Enum's.</summary>
		/// <param name="eValue">Die Enum Konstante</param>
		/// <returns>Die Position der Konstante als <see cref="System.Int32"/> Typ</returns>
		[DebuggerStepperBoundaryAttribute()]
		public static Int32 Position( this Enum eValue ) {
			// The position follows value order, not declaration order.
			return EnumExtension.GetEnumPosition( eValue );
		}//public static Int32 Position( this Enum eValue )
		
		
		
		/// <summary>Liefert alle Enum Typen des Enum's</summary>
		/// <typeparam name="T">Der abzufragenden Enumerations Typ</typeparam>
		/// <returns>Ein Konstanten Array</returns>
		public static T[] GetValues<T>( ) { return (T[]) Enum.GetValues( typeof( T ) ); }
		#endregion

		#region Vernkünge für ExtentedValue Konvertierungen
		/// <summary>
		/// Konvertiert den Übergebene ExtendedValue in den korrespondierenden Enumerations-Typen.
		/// </summary>
		/// <typeparam name="T">Der zu verwendende Enumerations-Typ.</typeparam>
		/// <param name="byExtendedValue">Der zu prüfende ExtendedValue.</param>
		/// <returns>Der Enumerations-Typ des als <see cref="EnumExtendedValue.ExtendedValue"/> definierten Werte der Konstanten.</returns>
		/// <exception cref="EnumConvertException">, wenn der übergebene ExtendedValue nicht im Enumerations-Typen vorhanden ist.</exception>
		[DebuggerStepperBoundaryAttribute()]
		public static T AsExtValue<T>( this Byte byExtendedValue ) {
			// Byte and UInt16 widen without change. SByte and Int16 keep their sign, so (SByte)-1
			// arrives as -1.
			return AsExtValue<T>( unchecked( (Int32) byExtendedValue ) );
		}//public static T AsExtValue<T>( this Byte byExtendedValue )


		/// <summary>
		/// Konvertiert den Übergebene ExtendedValue in den korrespondierenden Enumerations-Typen.
		/// </summary>
		/// <typeparam name="T">Der zu verwendende Enumerations-Typ.</typeparam>
		/// <param name="cExtendedValue">Der zu prüfende ExtendedValue.</param>
		/// <returns>Der Enumerations-Typ des als <see cref="EnumExtendedValue.ExtendedValue"/> definierten Werte der Konstanten.</returns>
		/// <exception cref="EnumConvertException">, wenn der übergebene ExtendedValue nicht im Enumerations-Typen vorhanden ist.</exception>
		[DebuggerStepperBoundaryAttribute()]
		public static T AsExtValue<T>( this SByte cExtendedValue ) {
			return AsExtValue<T>( unchecked( (Int32) cExtendedValue ) );
		}//public static T AsExtValue<T>( this SByte cExtendedValue )


		/// <summary>
		/// Konvertiert den Übergebene ExtendedValue in den korrespondierenden Enumerations-Typen.
		/// </summary>
		/// <typeparam name="T">Der zu verwendende Enumerations-Typ.</typeparam>
		/// <param name="wExtendedValue">Der zu prüfende ExtendedValue.</param>
		/// <returns>Der Enumerations-Typ des als <see cref="EnumExtendedValue.ExtendedValue"/> definierten Wert der Konstanten.</returns>
		/// <exception cref="EnumConvertException">, wenn der übergebene ExtendedValue nicht im Enumerations-Typen vorhanden ist.</exception>
		[DebuggerStepperBoundaryAttribute()]
		public static T AsExtValue<T>( this UInt16 wExtendedValue ) {
			return AsExtValue<T>( unchecked( (Int32) wExtendedValue ) );
		}//public static T AsExtValue<T>( this UInt16 wExtendedValue )


		/// <summary>
		/// Konvertiert den Übergebene ExtendedValue in den korrespondierenden Enumerations-Typen.
		/// </summary>
		/// <typeparam name="T">Der zu verwendende Enumerations-Typ.</typeparam>
		/// <param name="sExtendedValue">Der zu prüfende ExtendedValue.</param>
		/// <returns>Der Enumerations-Typ des als <see cref="EnumExtendedValue.ExtendedValue"/> definierten Wert der Konstanten.</returns>
		/// <exception cref="EnumConvertException">, wenn der übergebene ExtendedValue nicht im Enumerations-Typen vorhanden ist.</exception>
		[DebuggerStepperBoundaryAttribute()]
		public static T AsExtValue<T>( this Int16 sExtendedValue ) {
			return AsExtValue<T>( unchecked( (Int32) sExtendedValue ) );
		}//public static T AsExtValue<T>( this Int16 sExtendedValue )


		/// <summary>
		/// Konvertiert den Übergebene ExtendedValue in den korrespondierenden Enumerations-Typen.
		/// </summary>
		/// <typeparam name="T">Der zu verwendende Enumerations-Typ.</typeparam>
		/// <param name="nExtendedValue">Der zu prüfende ExtendedValue.</param>
		/// <returns>Der Enumerations-Typ des als <see cref="EnumExtendedValue.ExtendedValue"/> definierten Wert der Konstanten.</returns>
		/// <exception cref="EnumConvertException">, wenn der übergebene ExtendedValue nicht im Enumerations-Typen vorhanden ist.</exception>
		[DebuggerStepperBoundaryAttribute()]
		public static T AsExtValue<T>( this UInt32 nExtendedValue ) {
			// Values above Int32.MaxValue wrap to negative numbers: 0xFFFFFFFF arrives as -1.
			return AsExtValue<T>( unchecked( (Int32) nExtendedValue ) );
		}//public static T AsExtValue<T>( this UInt32 nExtendedValue )


		/// <summary>
		/// Konvertiert den Übergebene ExtendedValue in den korrespondierenden Enumerations-Typen.
		/// </summary>
		/// <typeparam name="T">Der zu verwendende Enumerations-Typ.</typeparam>
		/// <param name="nExtendedValue">Der zu prüfende ExtendedValue.</param>
		/// <returns>Der Enumerations-Typ des als <see cref="EnumExtendedValue.ExtendedValue"/> definierten Wert der Konstanten.</returns>
		/// <exception cref="EnumConvertException">, wenn der übergebene ExtendedValue nicht im Enumerations-Typen vorhanden ist.</exception>
		[DebuggerStepperBoundaryAttribute()]
		public static T AsExtValue<T>( this Int32 nExtendedValue ) {
			// T must be an enum type. The lookup goes through the EnumExtendedValue attributes of
			// T and throws ArgumentException when no constant carries nExtendedValue.
			var oExtEnum	= (T) ( new EnumExtension( typeof( T ) ).FromExtendedValue( nExtendedValue ) );
			if (!Enum.IsDefined( typeof( T ), oExtEnum )) {
				throw new EnumConvertException( typeof( T ), nExtendedValue );
			}
			return oExtEnum;
		}//public static T AsExtValue<T>( this Int32 nExtendedValue )


		/// <summary>
		/// Konvertiert den Übergebenen <see cref="EnumExtendedValue.ExtendedValue"/> in den korrespondierenden Enumerations-Typen.
		/// </summary>
		/// <typeparam name="T">Der zu verwendende Ziel-Enumerations-Typ.</typeparam>
		/// <param name="eSrcEnum">Der zu konvertierende Quell-Wert</param>
		/// <returns>Der Enumerations-Typ des als <see cref="EnumExtendedValue.ExtendedValue"/> definierten Wert der Konstanten.</returns>
		/// <exception cref="EnumConvertException">, wenn der übergebene ExtendedValue nicht im Enumerations-Typen vorhanden ist.</exception>
		[DebuggerStepperBoundaryAttribute()]
		public static T AsExtValue<T>( this Enum eSrcEnum ) {
			// Only a single defined constant of the source type is accepted. Combined flag values
			// are not defined and throw EnumConvertException.
			if (!Enum.IsDefined( eSrcEnum.GetType( ), eSrcEnum )) {
				throw new EnumConvertException( eSrcEnum.GetType( ), eSrcEnum );
			}
			// The key is the source constant's number, not its attribute. A source constant with
			// value 3 maps to the constant of T whose EnumExtendedValue is 3.
			return AsExtValue<T>( eSrcEnum.Value( ) );
		}//public static T AsExtValue<T>( this Enum eSrcEnum )


		/// <summary>
		/// Konvertiert den Übergebenen <see cref="Enum"/> in einen <see cref="EnumExtendedValue"/> Wert.
		/// </summary>
		/// <param name="eSrcEnum">Der zu konvertierende Quell-Wert</param>
		/// <returns>Der als <see cref="EnumExtendedValue.ExtendedValue"/> definierten Wert der Konstanten.</returns>
		/// <exception cref="EnumConvertException">, wenn der übergebene ExtendedValue nicht im Enumerations-Typen vorhanden ist.</exception>
		[DebuggerStepperBoundaryAttribute()]
		public static Int32 ToExtValue( this Enum eSrcEnum ) {
			if (!Enum.IsDefined( eSrcEnum.GetType( ), eSrcEnum )) {
				throw new EnumConvertException( eSrcEnum.GetType( ), eSrcEnum );
			}
			// Returns -1 when the constant has no EnumExtendedValue attribute.
			return eSrcEnum.ExtendedValue( );
		}//public static Int32 ToExtValue( this Enum eSrcEnum )


		/// <summary>
		/// Konvertiert den Übergebenen <see cref="Enum"/> in den korrespondierenden Enumerations-Typen.
		/// </summary>
		/// <typeparam name="T">Der zu verwendende Ziel-Enumerations-Typ.</typeparam>
		/// <param name="eSrcEnum">Der zu konvertierende Quell-Wert</param>
		/// <returns>Der Enumerations-Typ des <see cref="EnumExtendedValue"/></returns>
		/// <exception cref="EnumConvertException">, wenn der übergebene ExtendedValue nicht im Enumerations-Typen vorhanden ist.</exception>
		[DebuggerStepperBoundaryAttribute()]
		public static T ToExtEnum<T>( this Enum eSrcEnum ) {
			// This runs the other way from AsExtValue<T>(Enum): the source's EnumExtendedValue
			// becomes the plain number of T. Example: a source constant with attribute 3 yields
			// the constant of T whose value is 3. Without an attribute, the number -1 is used.
			var oDstEnum	= (T) Enum.ToObject( typeof( T ), eSrcEnum.ToExtValue( ) );
			// Fails with EnumConvertException when T has no constant with that number, which
			// includes the -1 case unless T defines -1.
			if (!Enum.IsDefined( typeof( T ), oDstEnum )) {
				throw new EnumConvertException( typeof( T ), eSrcEnum );
			}
			return oDstEnum;
		}//public static T ToExtEnum<T>( this Enum eSrcEnum )
		#endregion

		#region Vernkünge für SerialisationValue Konvertierungen
		/// <summary>
		/// Konvertiert den Übergebene SerialisationValue in den korrespondierenden Enumerations-Typen.
		/// </summary>
		/// <typeparam name="T">Der zu verwendende Enumerations-Typ.</typeparam>
		/// <param name="bySerialisationValue">Der zu prüfende SerialisationValue.</param>
		/// <returns>Der Enumerations-Typ des als <see cref="EnumSerialisationValue.SerialisationValue"/> definierten Werte der Konstanten.</returns>
		/// <exception cref="EnumConvertException">, wenn der übergebene SerialisationValue nicht im Enumerations-Typen vorhanden ist.</exception>
		[DebuggerStepperBoundaryAttribute()]
		public static T AsSerValue<T>( this Byte bySerialisationValue ) {
			// Same widening rules as AsExtValue<T>(Byte).
			return AsSerValue<T>( unchecked( (Int32) bySerialisationValue ) );
		}//public static T AsSerValue<T>( this Byte bySerialisationValue )


		/// <summary>
		/// Konvertiert den Übergebene SerialisationValue in den korrespondierenden Enumerations-Typen.
		/// </summary>
		/// <typeparam name="T">Der zu verwendende Enumerations-Typ.</typeparam>
		/// <param name="cSerialisationValue">Der zu prüfende SerialisationValue.</param>
		/// <returns>Der Enumerations-Typ des als <see cref="EnumSerialisationValue.SerialisationValue"/> definierten Werte der Konstanten.</returns>
		/// <exception cref="EnumConvertException">, wenn der übergebene SerialisationValue nicht im Enumerations-Typen vorhanden ist.</exception>
		[DebuggerStepperBoundaryAttribute()]
		public static T AsSerValue<T>( this SByte cSerialisationValue ) {
			return AsSerValue<T>( unchecked( (Int32) cSerialisationValue ) );
		}//public static T AsSerValue<T>( this SByte cSerialisationValue )


		/// <summary>
		/// Konvertiert den Übergebene SerialisationValue in den korrespondierenden Enumerations-Typen.
		/// </summary>
		/// <typeparam name="T">Der zu verwendende Enumerations-Typ.</typeparam>
		/// <param name="wSerialisationalue">Der zu prüfende SerialisationValue.</param>
		/// <returns>Der Enumerations-Typ des als <see cref="EnumSerialisationValue.SerialisationValue"/> definierten Wert der Konstanten.</returns>
		/// <exception cref="EnumConvertException">, wenn der übergebene SerialisationValue nicht im Enumerations-Typen vorhanden ist.</exception>
		[DebuggerStepperBoundaryAttribute()]
		public static T AsSerValue<T>( this UInt16 wSerialisationalue ) {
			return AsSerValue<T>( unchecked( (Int32) wSerialisationalue ) );
		}//public static T AsSerValue<T>( this UInt16 wSerialisationalue )


		/// <summary>
		/// Konvertiert den Übergebene SerialisationValue in den korrespondierenden Enumerations-Typen.
		/// </summary>
		/// <typeparam name="T">Der zu verwendende Enumerations-Typ.</typeparam>
		/// <param name="sSerialisationValue">Der zu prüfende SerialisationValue.</param>
		/// <returns>Der Enumerations-Typ des als <see cref="EnumSerialisationValue.SerialisationValue"/> definierten Werte der Konstanten.</returns>
		/// <exception cref="EnumConvertException">, wenn der übergebene SerialisationValue nicht im Enumerations-Typen vorhanden ist.</exception>
		[DebuggerStepperBoundaryAttribute()]
		public static T AsSerValue<T>( this Int16 sSerialisationValue ) {
			return AsSerValue<T>( unchecked( (Int32) sSerialisationValue ) );
		}//public static T AsSerValue<T>( this Int16 sSerialisationValue )


		/// <summary>
		/// Konvertiert den Übergebene SerialisationValue in den korrespondierenden Enumerations-Typen.
		/// </summary>
		/// <typeparam name="T">Der zu verwendende Enumerations-Typ.</typeparam>
		/// <param name="nSerialisationValue">Der zu prüfende SerialisationValue.</param>
		/// <returns>Der Enumerations-Typ des als <see cref="EnumSerialisationValue.SerialisationValue"/> definierten Wert der Konstanten.</returns>
		/// <exception cref="EnumConvertException">, wenn der übergebene SerialisationValue nicht im Enumerations-Typen vorhanden ist.</exception>
		[DebuggerStepperBoundaryAttribute()]
		public static T AsSerValue<T>( this UInt32 nSerialisationValue ) {
			// Values above Int32.MaxValue wrap: 0xFFFFFFFF arrives as -1.
			return AsSerValue<T>( unchecked( (Int32) nSerialisationValue ) );
		}//public static T AsSerValue<T>( this UInt32 nSerialisationValue )


		/// <summary>
		/// Konvertiert den Übergebene SerialisationValue in den korrespondierenden Enumerations-Typen.
		/// </summary>
		/// <typeparam name="T">Der zu verwendende Enumerations-Typ.</typeparam>
		/// <param name="nSerialisationValue">Der zu prüfende SerialisationValue.</param>
		/// <returns>Der Enumerations-Typ des als <see cref="EnumSerialisationValue.SerialisationValue"/> definierten Wert der Konstanten.</returns>
		/// <exception cref="EnumConvertException">, wenn der übergebene SerialisationValue nicht im Enumerations-Typen vorhanden ist.</exception>
		[DebuggerStepperBoundaryAttribute()]
		public static T AsSerValue<T>( this Int32 nSerialisationValue ) {
			// Looks up the EnumSerialisationValue attributes of T and throws ArgumentException
			// when none matches.
			var oExtEnum	= (T) ( new EnumExtension( typeof( T ) ).FromSerialisationValue( nSerialisationValue ) );
			if (!Enum.IsDefined( typeof( T ), oExtEnum )) {
				throw new EnumConvertException( typeof( T ), nSerialisationValue );
			}
			return oExtEnum;
		}//public static T AsSerValue<T>( this Int32 nSerialisationValue )


		/// <summary>
		/// Konvertiert den Übergebenen <see cref="EnumSerialisationValue.SerialisationValue"/> in den korrespondierenden Enumerations-Typen.
		/// </summary>
		/// <typeparam name="T">Der zu verwendende Ziel-Enumerations-Typ.</typeparam>
		/// <param name="eSrcEnum">Der zu konvertierende Quell-Wert</param>
		/// <returns>Der Enumerations-Typ des als <see cref="EnumSerialisationValue.SerialisationValue"/> definierten Wert der Konstanten.</returns>
		/// <exception cref="EnumConvertException">, wenn der übergebene SerialisationValue nicht im Enumerations-Typen vorhanden ist.</exception>
		[DebuggerStepperBoundaryAttribute()]
		public static T AsSerValue<T>( this Enum eSrcEnum ) {
			// Combined flag values are not defined and are rejected here.
			if (!Enum.IsDefined( eSrcEnum.GetType( ), eSrcEnum )) {
				throw new EnumConvertException( eSrcEnum.GetType( ), eSrcEnum );
			}
			// The source constant's number is matched against the EnumSerialisationValue
			// attributes of T.
			return AsSerValue<T>( eSrcEnum.Value( ) );
		}//public static T AsSerValue<T>( this Enum eSrcEnum )


		/// <summary>
		/// Konvertiert den Übergebenen <see cref="Enum"/> in einen <see cref="EnumSerialisationValue"/> Wert.
		/// </summary>
		/// <param name="eSrcEnum">Der zu konvertierende Quell-Wert</param>
		/// <returns>Der als <see cref="EnumSerialisationValue.SerialisationValue"/> definierten Wert der Konstanten.</returns>
		/// <exception cref="EnumConvertException">, wenn der übergebene SerialisationValue nicht im Enumerations-Typen vorhanden ist.</exception>
		[DebuggerStepperBoundaryAttribute()]
		public static Int32 ToSerValue( this Enum eSrcEnum ) {
			if (!Enum.IsDefined( eSrcEnum.GetType( ), eSrcEnum )) {
				throw new EnumConvertException( eSrcEnum.GetType( ), eSrcEnum );
			}
			// Returns -1 when no EnumSerialisationValue attribute is attached.
			return eSrcEnum.SerialisationValue( );
		}//public static Int32 ToSerValue( this Enum eSrcEnum )
		#endregion
	}//public static class EnumHelpers
}//namespace ZALLELOR.Extensions
