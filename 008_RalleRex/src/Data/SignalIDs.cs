namespace RalleRex.Data
{
	using System;

	using ZALLELOR.Extensions;

	/// <summary>
	/// Alle bekannte Signal-IDs
	/// </summary>
	[Serializable]
	public enum SignalIDs : byte
	{
		/// <summary>
		/// unbekannte SignalID
		/// </summary>
		[EnumExtendedValue((Int32)(0x00))]
		Undefined = 0x00,

		/// <summary>
		/// SignalID Stauchungstrigger
		/// </summary>
		[EnumExtendedValue((Int32)(0x02))]
		ImpactTrigger = 0x01,

		/// <summary>
		/// SignalID Belastungstrigger
		/// </summary>
		[EnumExtendedValue((Int32)(0x03))]
		LimitTrigger = 0x02,

		/// <summary>
		/// SignalID Juwel-Heading
		/// </summary>
		[EnumExtendedValue((Int32)(0x08))]
		Heading = 0x03,

		/// <summary>
		/// SignalID Kollisionstriggersignal 0 (Juwel 3.0)
		/// </summary>
		[EnumExtendedValue((Int32)(0x10))]
		Ramp0 = 0x04,

		/// <summary>
		/// SignalID Kollisionstriggersignal 1 (Juwel 3.0)
		/// </summary>
		[EnumExtendedValue((Int32)(0x11))]
		Ramp1 = 0x05,

		/// <summary>
		/// SignalID Längsbeschleunigung
		/// </summary>
		[EnumExtendedValue((Int32)(0x20))]
		SpeedingUpAxial = 0x06,

		/// <summary>
		/// SignalID Längsbeschleunigung Korrektursignal
		/// </summary>
		[EnumExtendedValue((Int32)(0x21))]
		SpeedingUpAxialCorrections = 0x07,

		/// <summary>
		/// SignalID Drehrate x-Achse
		/// </summary>
		[EnumExtendedValue((Int32)(0x24))]
		AngularVelocity = 0x08,

		/// <summary>
		/// SignalID Drehrate x-Achse Korrektursignal
		/// </summary>
		[EnumExtendedValue((Int32)(0x25))]
		AngularVelocityCorrections = 0x09,

		/// <summary>
		/// SignalID Magnetfeldsensor x-Achse
		/// </summary>
		[EnumExtendedValue((Int32)(0x28))]
		MagneticField = 0x0A,

		/// <summary>
		/// SignalID Magnetfeldsensor x-Achse Korrektursignal
		/// </summary>
		[EnumExtendedValue((Int32)(0x29))]
		MagneticFieldCorrections = 0x0B,

		/// <summary>
		/// SignalID Wegimpuls
		/// </summary>
		[EnumExtendedValue((Int32)(0x2C))]
		DistancePulse = 0x0C,

		/// <summary>
		/// SignalID Beschleunigungsstrecke
		/// </summary>
		[EnumExtendedValue((Int32)(0x30))]
		DistanceSince = 0x0D,

		/// <summary>
		/// SignalID Gesamtwegstrecke
		/// </summary>
		[EnumExtendedValue((Int32)(0x32))]
		DistanceAbsolute = 0x0E,

		/// <summary>
		/// SignalID Tachometer | OBD2
		/// </summary>
		[EnumExtendedValue((Int32)(0x33))]
		Odometer = 0x0F,

		/// <summary>
		/// SignalID Geschwindigkeit (Fahrzeuggeschwindigkeit)
		/// </summary>
		[EnumExtendedValue((Int32)(0x34))]
		Speed = 0x10,

		/// <summary>
		/// SignalID Geschwindigkeit (Motor)
		/// </summary>
		[EnumExtendedValue((Int32)(0x35))]
		GasPedalPosition = 0x11,

		/// <summary>
		/// SignalID Motordrehzahl
		/// </summary>
		[EnumExtendedValue((Int32)(0x36))]
		NumberOfRevolutions = 0x12,

		/// <summary>
		/// SignalID Fahrzeugverbrauch | OBD-2
		/// </summary>
		[EnumExtendedValue((Int32)(0x37))]
		AverageFuelConsumption = 0x13,

		/// <summary>
		/// SignalID Gang
		/// </summary>
		[EnumExtendedValue((Int32)(0x38))]
		GearLevel = 0x14,

		/// <summary>
		/// SignalID Steuerradwinkel
		/// </summary>
		[EnumExtendedValue((Int32)(0x39))]
		SteeringWheelAngle = 0x15,

		/// <summary>
		/// SignalID Zündung
		/// </summary>
		[EnumExtendedValue((Int32)(0x40))]
		Ignition = 0x16,

		/// <summary>
		/// SignalID Bremsen
		/// </summary>
		[EnumExtendedValue((Int32)(0x41))]
		Brake = 0x17,

		/// <summary>
		/// SignalID Blinker links
		/// </summary>
		[EnumExtendedValue((Int32)(0x42))]
		LeftBlinker = 0x18,

		/// <summary>
		/// SignalID Blinker rechts
		/// </summary>
		[EnumExtendedValue((Int32)(0x43))]
		RightBlinker = 0x19,

		/// <summary>
		/// SignalID Abblendlicht
		/// </summary>
		[EnumExtendedValue((Int32)(0x44))]
		DimmedHeadlights = 0x1A,

		/// <summary>
		/// SignalID Nebelscheinwerfer
		/// </summary>
		[EnumExtendedValue((Int32)(0x45))]
		Sidelights = 0x1B,

		/// <summary>
		/// SignalID Fernlicht
		/// </summary>
		[EnumExtendedValue((Int32)(0x46))]
		HighBeam = 0x1C,

		/// <summary>
		/// SignalID Hupe
		/// </summary>
		[EnumExtendedValue((Int32)(0x47))]
		Horn = 0x1D,

		/// <summary>
		/// SignalID Rückwärtsgang
		/// </summary>
		[EnumExtendedValue((Int32)(0x48))]
		ReverseGear = 0x1E,

		/// <summary>
		/// SignalID Warnblinker
		/// </summary>
		[EnumExtendedValue((Int32)(0x49))]
		EmergencyFlasher = 0x1F,

		/// <summary>
		/// SignalID Gurtschloß Fahrer
		/// </summary>
		[EnumExtendedValue((Int32)(0x4A))]
		BuckleSwitchDriver = 0x20,

		/// <summary>
		/// SignalID Gurtschloß Beifahrer
		/// </summary>
		[EnumExtendedValue((Int32)(0x4B))]
		BuckleSwitchFrontPassenger = 0x21,

		/// <summary>
		/// SignalID User 1
		/// </summary>
		[EnumExtendedValue((Int32)(0x4C))]
		User1 = 0x22,

		/// <summary>
		/// SignalID User 2
		/// </summary>
		[EnumExtendedValue((Int32)(0x4D))]
		User2 = 0x23,

		/// <summary>
		/// SignalID User 3
		/// </summary>
		[EnumExtendedValue((Int32)(0x4E))]
		User3 = 0x24,

		/// <summary>
		/// SignalID Blaulicht
		/// </summary>
		[EnumExtendedValue((Int32)(0x50))]
		BlueLight = 0x25,

		/// <summary>
		/// SignalID Sirene an | Juwel Tool 4.4.4
		/// </summary>
		[EnumExtendedValue((Int32)(0x51))]
		Sirene = 0x26,

		/// <summary>
		/// SignalID Unfall erkannt (Juwel 3.0)
		/// </summary>
		[EnumExtendedValue((Int32)(0x52))]
		AccidentDetection = 0x27,

		/// <summary>
		/// SignalID Insassenstatus Fahrer (Juwel 3.0)
		/// </summary>
		[EnumExtendedValue((Int32)(0x58))]
		DriverOccupantStatus = 0x28,

		/// <summary>
		/// SignalID Insassenstatus Beifahrer (Juwel 3.0)
		/// </summary>
		[EnumExtendedValue((Int32)(0x59))]
		FrontPassengerOccupantStatus = 0x29,

		/// <summary>
		/// SignalID GPS-Position
		/// </summary>
		[EnumExtendedValue((Int32)(0x60))]
		GpsPosition = 0x2A,

		/// <summary>
		/// SignalID GPS-Richtung
		/// </summary>
		[EnumExtendedValue((Int32)(0x61))]
		Direction = 0x2B,

		/// <summary>
		/// SignalID GPS-Zeit
		/// </summary>
		[EnumExtendedValue((Int32)(0x62))]
		TimeStamp = 0x2C,

		/// <summary>
		/// SignalID Höhe über NN
		/// </summary>
		[EnumExtendedValue((Int32)(0x63))]
		HeightAbove0 = 0x2D,
	}
}
