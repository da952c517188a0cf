using System;
using System.Runtime.InteropServices;


namespace ZALLELOR.Extensions
{	///<summary>Ausnahmefehler, für das konvertieren der Enum-Werte</summary>
	/// <summary>
	/// Derives from InvalidCastException, so handlers for failed casts also catch failed enum
	/// conversions.
	/// </summary>
	internal sealed class EnumConvertException : InvalidCastException
	{
		#region private Felder
		///<summary>Ausnahmefelder, bei einer Konvertierung einer externen Enums in den internen</summary>
		private static string	ErrorMsg		= "Bei der Konvertierung der Daten wurde ein Fehler festgestellt. " +
												  "Die Verarbeitung für dem übergebenen Wert (0x{0}) ist, im Enum \"{1}\" noch nicht implementiert.";
		#endregion

		#region Konstruktor
		///<summary>Erstellt eine Instanz der Ausnahmebehandlung.</summary>
		///<param name="oType">Der Datentyp des Fehlers.</param>
		///<param name="eSoll">Der Wert des zu prüfende Lexem (Enum Typ)</param>
		public EnumConvertException( Type oType, Enum eSoll )
			: base( CreateMessage( oType, eSoll ) )
		{	//	keine weiteren Arbeiten
		}//public EnumConvertException( Type oType, Enum eSoll )


		///<summary>Erstellt eine Instanz der Ausnahmebehandlung.</summary>
		///<param name="oType">Der Datentyp des Fehlers.</param>
		///<param name="nSoll">Der Wert des zu prüfende Lexem (integer Typ)</param>
		public EnumConvertException( Type oType, Int32 nSoll )
			: base( CreateMessage( oType, nSoll ) )
		{	//	keine weiteren Arbeiten
		}//public EnumConvertException( Type oType, Int32 nSoll )
		#endregion

		#region private Methoden
		private static String CreateMessage( Type oType, Enum eSoll )
		{	//	Berechne die Anzahl der zur Verfügung stehenden Ziffern.
			// Allows two characters per byte of the underlying type, so an Int32-based enum pads
			// to 8 and a Byte-based one to 2. Enum.GetUnderlyingType throws ArgumentException when
			// oType is not an enum.
			var nDigitSize	= Marshal.SizeOf( Enum.GetUnderlyingType( oType ) )<<1;
			//	Erstelle einen mit voranstehenden Nullen aufgefüllten Zeichenkette
			var szSoll		= Convert.ToString( eSoll ).PadLeft( nDigitSize, '0' ).ToUpper( );
			//	Erstelle die eigentliche Meldung
			return String.Format( ErrorMsg, szSoll, oType.FullName );
		}//private static String CreateMessage( Type oType, Enum eSoll )


		private static String CreateMessage( Type oType, Int32 nSoll )
		{	//	Berechne die Anzahl der zur Verfügung stehenden Ziffern.
			// The width comes from the enum type, not from the Int32 value passed in.
			var nDigitSize	= Marshal.SizeOf( Enum.GetUnderlyingType( oType ) )<<1;
			//	Erstelle einen mit voranstehenden Nullen aufgefüllten Zeichenkette
			var szSoll		= Convert.ToString( nSoll ).PadLeft( nDigitSize, '0' ).ToUpper( );
			//	Erstelle die eigentliche Meldung
			return String.Format( ErrorMsg, szSoll, oType.FullName );
		}//private static String CreateMessage( Type oType, Int32 nSoll )
		#endregion
	}//internal sealed class EnumConvertException : InvalidCastException
}//namespace ZALLELOR.Extensions
