/*
 * Defines an attribute that attaches a description text to one enum constant. The text is either
 * given directly or read from a resource table on each read of Description.
 * EnumExtension.GetDescription finds the attribute by reflection on the constant's field and reads
 * this property.
 */
using System;
using System.Resources;
using System.ComponentModel;


namespace ZALLELOR.Extensions {/// <summary>Attribute, für die Enum Typen</summary>
	/// <summary>
	/// The attribute may only be placed on fields, at most once per field, and is not inherited.
	/// EnumExtension reads only the first match.
	/// </summary>
	[AttributeUsage( AttributeTargets.Field, Inherited = false, AllowMultiple = false )]
	public sealed class EnumDescription
		: DescriptionAttribute
	{
		#region private Felder
		/// <summary>
		/// Literal text from the one-argument constructor. It is used only while mResourceManager
		/// is null.
		/// </summary>
		private String			mDescription;
		private ResourceManager	mResourceManager;
		private String			mResourceKey;
		#endregion
		#region Konstruktoren

		/// <summary>
		/// Literal mode: the text is returned as given, and no resource lookup takes place.
		/// </summary>
		public EnumDescription( String szDescription ) {
			mDescription	= szDescription;
		}//public EnumDescription( String szDescription )
		
		
		/// <summary>
		/// Resource mode: a ResourceManager is built for the given resource type once. Only the key
		/// is stored, so the text is looked up on every read.
		/// </summary>
		public EnumDescription( String szResourceString, Type tResourceType ) {
			mResourceManager	= new ResourceManager( tResourceType );
			mResourceKey		= szResourceString;
		}//public EnumDescription( String szResourceString, Type tResourceType )
		#endregion

		#region public Felder
		/// <summary>
		/// The getter is found because EnumExtension reads it through the EnumDescription type, not
		/// through DescriptionAttribute.
		/// </summary>
		public String Description {
			get {
				if (mResourceManager!=null) {
					var szText	= mResourceManager.GetString( mResourceKey );
					// A key that is missing or maps to blank text yields the key in double
					// brackets. For example, the key "Mode_Off" becomes "[[Mode_Off]]", so a
					// missing entry is visible instead of empty.
					return !String.IsNullOrWhiteSpace( szText ) ? szText : String.Format( "[[{0}]]", mResourceKey );
				}
				return mDescription;
			}
		}
		#endregion
	}//public sealed class EnumDescription :  DescriptionAttribute
}//namespace ZALLELOR.Extensions
