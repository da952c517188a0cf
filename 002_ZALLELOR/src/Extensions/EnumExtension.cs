/*
 * Provides a XAML markup extension and static reflection helpers for enum constants. ProvideValue
 * walks every value of the configured enum type. For each value it gathers display name,
 * description, extended text, extended value, serialisation value and position into an EnumInfo,
 * giving a bindable array. The static getters read the first matching attribute from the
 * constant's field and fall back to the constant name or -1. The two From methods do the reverse
 * mapping with a linear search over the constants.
 */
using System;
using System.Collections.Generic;
using System.Windows.Markup;


namespace ZALLELOR.Extensions {
	/// <summary>
	/// Enum-Erweiterung (zum mapen auf Property's)
	/// </summary>
	public class EnumExtension : MarkupExtension {
		private Type	mEnumType;
		public Type EnumType {
			get { return mEnumType; }
			// The setter is private, so the type is fixed by the constructor. Nullable enum types
			// are accepted, and the unwrapped type is only used for the enum check.
			private set {
				if (mEnumType == value) {
					return;
				}
				var t = Nullable.GetUnderlyingType( value ) ?? value;
				if (!t.IsEnum) {
					throw new ArgumentException( "Type must be an Enum." );
				}
				// The original type, possibly Nullable<T>, is stored; readers unwrap it again when
				// needed.
				mEnumType = value;
			}
		}//public Type EnumType
		

		/// <summary>
		/// The null check runs here so callers get ArgumentNullException instead of a failure
		/// inside the setter.
		/// </summary>
		public EnumExtension( Type oEnumType ) {
			if (oEnumType==null) {
				throw new ArgumentNullException( "oEnumType" );
			}
			EnumType		= oEnumType;
		}//public EnumExtension( Type oEnumType )
		
		
		/// <summary>
		/// The service provider is not used. The result depends only on EnumType.
		/// </summary>
		public override object ProvideValue( IServiceProvider oServiceProvider ) {
			// Enum.GetValues needs the plain enum type, so Nullable<T> is unwrapped first.
			var oEnumValue	= Enum.GetValues( Nullable.GetUnderlyingType( EnumType ) ?? EnumType );
			var oEnumList	= new List<EnumInfo>( );
			foreach (var eValue in oEnumValue) {
				var oInfo	= new EnumInfo{
					EnumValue			= eValue,
					DisplayName			= GetDisplayName( eValue ),
					Description			= GetDescription( eValue ),
					ExtendedText		= GetExtendedText( eValue ),
					ExtendedValue		= GetExtendedValue( eValue ),
					SerialisationValue	= GetSerialisationValue( eValue ),
					EnumPosition		= GetEnumPosition( eValue )
				};
				oEnumList.Add( oInfo );
			}
			return oEnumList.ToArray( );
		}//public override Object ProvideValue( IServiceProvider oServiceProvider )


		/// <summary>
		/// The field is found by the name that ToString returns. Without an EnumDisplayName
		/// attribute, that name itself is returned.
		/// </summary>
		public static String GetDisplayName( Object oEnumValue ) {
			var oDescriptions	= (EnumDisplayName[]) oEnumValue.GetType( ).GetField( oEnumValue.ToString( ) ).GetCustomAttributes( typeof( EnumDisplayName ), false );
			if ((oDescriptions==null) || (oDescriptions.Length==0)) {
				return oEnumValue.ToString( );
			}
			return oDescriptions[0].DisplayName;
		}//public static String GetDisplayName( Object oEnumValue )


		public static String GetDescription( Object oEnumValue ) {
			var oDescriptions	= (EnumDescription[]) oEnumValue.GetType( ).GetField( oEnumValue.ToString( ) ).GetCustomAttributes( typeof( EnumDescription ), false );
			if ((oDescriptions==null) || (oDescriptions.Length==0)) {
				return oEnumValue.ToString( );
			}
			return oDescriptions[0].Description;
		}//public static String GetDescription( Object oEnumValue )


		public static String GetExtendedText( Object oEnumValue ) {
			var oDescriptions	= (EnumExtendedText[]) oEnumValue.GetType( ).GetField( oEnumValue.ToString( ) ).GetCustomAttributes( typeof( EnumExtendedText ), false );
			if ((oDescriptions==null) || (oDescriptions.Length==0)) {
				return oEnumValue.ToString( );
			}
			return oDescriptions[0].ExtendedText;
		}//public static String GetExtendedText( Object oEnumValue )


		/// <summary>
		/// Without an EnumExtendedValue attribute the result is -1. GetSerialisationValue follows
		/// the same rule.
		/// </summary>
		public static int GetExtendedValue( Object oEnumValue ) {
			var oDescriptions	= (EnumExtendedValue[]) oEnumValue.GetType( ).GetField( oEnumValue.ToString( ) ).GetCustomAttributes( typeof( EnumExtendedValue ), false );
			if ((oDescriptions==null) || (oDescriptions.Length==0)) {
				return -1;
			}
			return oDescriptions[0].ExtendedValue;
		}//public static int GetExtendedValue( Object oEnumValue )


		public static int GetSerialisationValue( Object oEnumValue ) {
			var oDescriptions	= (EnumSerialisationValue[]) oEnumValue.GetType( ).GetField( oEnumValue.ToString( ) ).GetCustomAttributes( typeof( EnumSerialisationValue ), false );
			if ((oDescriptions==null) || (oDescriptions.Length==0)) {
				return -1;
			}
			return oDescriptions[0].SerialisationValue;
		}//public static int GetSerialisationValue( Object oEnumValue )


		/// <summary>
		/// The position is the index in Enum.GetNames, which is ordered by value, not by
		/// declaration. For example, with A = 5 declared before B = 1, the names are B, A, so A has
		/// position 1.
		/// </summary>
		public static int GetEnumPosition( Object oEnumValue ) {
			var oType			= oEnumValue.GetType( );
			return Array.IndexOf( Enum.GetNames( oType ), Enum.GetName( oType, oEnumValue ) );
		}//public static int GetEnumPosition( Object oEnumValue )


		/// <summary>
		/// The first constant whose extended value equals the argument wins. Because constants
		/// without the attribute report -1, an argument of -1 returns the first such constant.
		/// </summary>
		public object FromExtendedValue( int nExtendedValue ) {
			foreach (var oEnumValue in Enum.GetValues( EnumType )) {
				if (nExtendedValue!=GetExtendedValue( oEnumValue )) {
					continue;
				}
				return oEnumValue;
			}
			throw new ArgumentException( String.Format( "Im Enum {0} ist kein Element mit dem externen Wert 0x{1:X8} definiert.", EnumType.FullName, nExtendedValue ) );
		}//public object FromExtendedValue( int nExtendedValue )


		/// <summary>
		/// Same search as FromExtendedValue, but it compares serialisation values.
		/// </summary>
		public object FromSerialisationValue( int nSerialisationValue ) {
			foreach (var oEnumValue in Enum.GetValues( EnumType )) {
				if (nSerialisationValue!=GetSerialisationValue( oEnumValue )) {
					continue;
				}
				return oEnumValue;
			}
			throw new ArgumentException( String.Format( "Im Enum {0} ist kein Element mit dem Serialisierungswert 0x{1:X8} definiert.", EnumType.FullName, nSerialisationValue ) );
		}//public object FromSerialisationValue( int nSerialisationValue )
		/// <summary>
		/// Plain property holder, one per enum constant, filled by ProvideValue for data binding.
		/// </summary>
		public class EnumInfo
		{
			public String DisplayName {
				get;
				set;
			}//public String DisplayName


			public String Description {
				get;
				set;
			}//public String Description


			public String ExtendedText {
				get;
				set;
			}//public String ExtendedText


			public int ExtendedValue {
				get;
				set;
			}//public int ExtendedValue


			public int SerialisationValue {
				get;
				set;
			}//public int SerialisationValue


			public int EnumPosition {
				get;
				set;
			}//public int EnumPosition


			/// <summary>
			/// The boxed enum constant itself, kept so a binding can hand the real value back.
			/// </summary>
			public Object EnumValue {
				get;
				set;
			}//public Object EnumValue
		}//public class EnumInfo
	}//public class EnumExtension : MarkupExtension
}//namespace ZALLELOR.Extensions
