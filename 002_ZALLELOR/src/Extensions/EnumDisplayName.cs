/*
 * Defines an attribute that attaches a display name to one enum constant. It is built from literal
 * text or from a resource key plus resource type, and EnumExtension.GetDisplayName reads it.
 */
using System;
using System.Resources;
using System.ComponentModel;


namespace ZALLELOR.Extensions {/// <summary>Attribute, für die Enum Typen</summary>
	/// <summary>
	/// The attribute is limited to fields, one per field, and is not inherited.
	/// </summary>
	[AttributeUsage( AttributeTargets.Field, Inherited = false, AllowMultiple = false )]
	public sealed class EnumDisplayName
		: DescriptionAttribute
	{
		#region private Felder
		private String			mDisplayName;
		private ResourceManager	mResourceManager;
		private String			mResourceKey;
		#endregion

		#region Konstruktoren
		/// <summary>
		/// Literal mode: DisplayName returns this text unchanged.
		/// </summary>
		public EnumDisplayName( String szDisplayName ) {
			mDisplayName		= szDisplayName;
		}//public EnumDisplayName( String szDisplayName )

		
		/// <summary>
		/// Resource mode: the resource lookup is deferred to each DisplayName read, which uses the
		/// key stored here.
		/// </summary>
		public EnumDisplayName( String szResourceString, Type tResourceType ) {
			mResourceManager	= new ResourceManager( tResourceType );
			mResourceKey		= szResourceString;
		}//public EnumDisplayName( String szResourceString, Type tResourceType )
		#endregion

		#region public Felder
		public String DisplayName {
			get {
				if (mResourceManager!=null) {
					var szText	= mResourceManager.GetString( mResourceKey );
					// A missing or whitespace-only resource text becomes "[[key]]" rather than an
					// empty name.
					return !String.IsNullOrWhiteSpace( szText ) ? szText : String.Format( "[[{0}]]", mResourceKey );
				}
				return mDisplayName;
			}
		}
		#endregion
	}//public sealed class EnumDisplayName :  DescriptionAttribute
}//namespace ZALLELOR.Extensions
