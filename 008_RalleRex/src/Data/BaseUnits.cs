namespace RalleRex.Data
{
	using ZALLELOR.Extensions;

	/// <summary>
	/// Stored as a byte, so values must stay in 0..255. Each numeric value equals its
	/// EnumExtendedValue, and the two must be kept in step when editing. Unknown sits at 255, the
	/// top of the range, so new units should take free numbers between 11 and 255. EnumExtendedText
	/// gives the German display text for each unit.
	/// </summary>
	public enum BaseUnits : byte
	{
		/// <summary>
		/// Es sind keine Einheiten 
		/// </summary>
		[EnumExtendedText("Keine Einheit")]
		[EnumExtendedValue(0)]
		None = 0,
		/// <summary>
		/// Die Einheit ist "Meter [m]"
		/// </summary>
		[EnumExtendedText("Meter [m]")]
		[EnumExtendedValue(1)]
		Meter = 1,
		/// <summary>
		/// Die Einheit ist "Kilometer pro Stunde [km/h]"
		/// </summary>
		[EnumExtendedText("Kilometer pro Stunde [km/h]")]
		[EnumExtendedValue(2)]
		KilometersPerHour = 2,
		/// <summary>
		/// Die Einheit ist "Meter pro Quadratsekunde [m/s²]"
		/// </summary>
		[EnumExtendedText("Meter pro Quadratsekunde [m/s²]")]
		[EnumExtendedValue(3)]
		MeterPerSecondSquared = 3,
		/// <summary>
		/// Die Einheit ist "Grad pro Sekunde [°/s]"
		/// </summary>
		[EnumExtendedText("Grad pro Sekunde [°/s]")]
		[EnumExtendedValue(4)]
		DegreesPerSecond = 4,
		/// <summary>
		/// Die Einheit ist "Milliteslas [mT]"
		/// </summary>
		[EnumExtendedText("Millitesla [mT]")]
		[EnumExtendedValue(5)]
		Milliteslas = 5,
		/// <summary>
		/// Die Einheit ist "Sekunde [s]"
		/// </summary>
		[EnumExtendedText("Sekunde [s]")]
		[EnumExtendedValue(6)]
		Second = 6,
		/// <summary>
		/// Die Einheit ist "Umdrehungen pro Minute [RpM]"
		/// </summary>
		[EnumExtendedText("Umdrehungen pro Minute [RPM]")]
		[EnumExtendedValue(7)]
		RevolutionsPerMinute = 7,
		/// <summary>
		/// Die Einheit ist "Pascal [Pa]"
		/// </summary>
		[EnumExtendedText("Pascal [Pa]")]
		[EnumExtendedValue(8)]
		Pascal = 8,
		/// <summary>
		/// Die Einheit ist "Grad [°]"
		/// </summary>
		[EnumExtendedText("Grad [°]")]
		[EnumExtendedValue(9)]
		Degree = 9,
		/// <summary>
		/// Die Einheit ist "Prozent [%]"
		/// </summary>
		[EnumExtendedText("Prozent [%]")]
		[EnumExtendedValue(10)]
		Percent = 10,
		/// <summary>
		/// Die Einheit ist "Kilometer [km]"
		/// </summary>
		[EnumExtendedText("Kilometer [km]")]
		[EnumExtendedValue(11)]
		Kilometre = 11,
		/// <summary>
		/// Die Einheit ist unbekannt
		/// </summary>
		[EnumExtendedText("Unbekannte Einheit")]
		[EnumExtendedValue(255)]
		Unknown = 255,
	}
}
