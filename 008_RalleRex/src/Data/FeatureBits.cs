/*
 * Names each device feature by a bit position from 0 to 5, and ties it through EnumDisplayName to
 * a key in Strings.FeatureTitles for its shown title.
 */
namespace RalleRex.Data
{
	using System;

	using ZALLELOR.Extensions;

	/// <summary>
	/// Bitpositionen der freigeschalteten Gerätefunktionen
	/// </summary>
	public enum FeatureBits : Int32
	{
		[EnumDisplayName("FeatureBitsIButton", typeof(RalleRex.Strings.FeatureTitles))]
		IButton = 0,

		[EnumDisplayName("FeatureBitsVehicleAssistant", typeof(RalleRex.Strings.FeatureTitles))]
		VehicleAssistant = 1,

		[EnumDisplayName("FeatureBitsLongTermLog", typeof(RalleRex.Strings.FeatureTitles))]
		LongTermLog = 2,

		[EnumDisplayName("FeatureBitsGPS", typeof(RalleRex.Strings.FeatureTitles))]
		GpsMouse = 3,

		/// <summary>
		/// As a position, 4 means mask 1 &lt;&lt; 4 = 0x10.
		/// </summary>
		[EnumDisplayName("FeatureBitsCAN", typeof(RalleRex.Strings.FeatureTitles))]
		CanInterface = 4,

		[EnumDisplayName("FeatureBitsCiA447", typeof(RalleRex.Strings.FeatureTitles))]
		CiA447Interface = 5,
	}
}
