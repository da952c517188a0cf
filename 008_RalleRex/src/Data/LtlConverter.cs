using System;
using LanmeNix;


namespace RalleRex.Data
  {
  /// <summary>
  /// Bildet die SourceIDs und SignalIDs eines Langzeitprotokolls auf ValueTypes ab.
  /// </summary>
  public sealed class LtlConverter
    {
    /// <summary>
    /// Maps a signal's source and kind to an archive value type. Any pair not listed here yields
    /// ValueTypes.Unknown, and ToValueList then drops that signal.
    /// </summary>
    public static ValueTypes ToValueTypes(SourceIDs eSourceID, SignalIDs eSignalID)
      {
      ValueTypes eValueType = ValueTypes.Unknown;
      switch (eSourceID)
        {
        case SourceIDs.Ramp:
          switch (eSignalID)
            {
            // Only Ramp0 and Ramp1 are mapped for this source. Every other signal from it falls
            // through to Unknown.
            case SignalIDs.Ramp0:
              return ValueTypes.Acceleration0;
            case SignalIDs.Ramp1:
              return ValueTypes.Acceleration1;
            }
          break;

        case SourceIDs.Mag:
          switch (eSignalID)
            {
            case SignalIDs.MagneticField:
              return ValueTypes.MagneticField;
            case SignalIDs.MagneticFieldCorrections:
              return ValueTypes.MagneticFieldCorrections;
            }
          break;

        case SourceIDs.DigitalIn:
          switch (eSignalID)
            {
            case SignalIDs.Ignition:
              return ValueTypes.Ignition;
            case SignalIDs.Brake:
              return ValueTypes.Brake;
            case SignalIDs.LeftBlinker:
              return ValueTypes.LeftBlinker;
            case SignalIDs.RightBlinker:
              return ValueTypes.RightBlinker;
            case SignalIDs.DimmedHeadlights:
              return ValueTypes.DimmedHeadlights;
            case SignalIDs.Sidelights:
              return ValueTypes.Sidelights;
            case SignalIDs.HighBeam:
              return ValueTypes.HighBeam;
            // The horn input is stored as the Alarm value type, not as a type of its own.
            case SignalIDs.Horn:
              return ValueTypes.Alarm;
            case SignalIDs.ReverseGear:
              return ValueTypes.ReverseGear;
            case SignalIDs.User1:
              return ValueTypes.User1;
            case SignalIDs.User2:
              return ValueTypes.User2;
            case SignalIDs.User3:
              return ValueTypes.User3;
            case SignalIDs.BlueLight:
              return ValueTypes.BlueLight;
            case SignalIDs.Sirene:
              return ValueTypes.Sirene;
            }
          break;

        case SourceIDs.CAN:
          switch (eSignalID)
            {
            // The same Speed signal ID maps to a different value type for each source, so the
            // source must be checked before the signal.
            case SignalIDs.Speed:
              return ValueTypes.SpeedCAN;
            }
          break;

        case SourceIDs.CIA447:
          switch (eSignalID)
            {
            case SignalIDs.Speed:
              return ValueTypes.SpeedCIA;
            }
          break;

        // Internal and external GPS map to the same value types, so the archive cannot tell them
        // apart.
        case SourceIDs.GpsIntern:
        case SourceIDs.GpsExtern:
          switch (eSignalID)
            {
            case SignalIDs.Speed:
              return ValueTypes.SpeedGPS;
            case SignalIDs.GpsPosition:
              return ValueTypes.PositionGPS;
            case SignalIDs.Direction:
              return ValueTypes.Heading;
            case SignalIDs.TimeStamp:
              return ValueTypes.TimeStampGPS;
            case SignalIDs.HeightAbove0:
              return ValueTypes.Height;
            }
          break;

        case SourceIDs.Trigger:
          switch (eSignalID)
            {
            // Both trigger kinds end up as PostData.
            case SignalIDs.ImpactTrigger:
            case SignalIDs.LimitTrigger:
              return ValueTypes.PostData;
            }
          break;

        case SourceIDs.Distance:
          switch (eSignalID)
            {
            case SignalIDs.Speed:
              return ValueTypes.SpeedDistance;
            case SignalIDs.DistanceSince:
              return ValueTypes.DistanceSince;
            case SignalIDs.DistanceAbsolute:
              return ValueTypes.DistanceAbsolute;
            }
          break;
        }

      return eValueType;
      }

    /// <summary>
    /// aValues is indexed by signal position, so it must hold at least oSignals.Count entries in
    /// the same order as the signals. Signals with an Unknown value type are skipped, so the result
    /// can be shorter than the signal list.
    /// </summary>
    public static ValueList ToValueList(LtlSignalList oSignals, LtlDataSet oDataSet)
      {
      ValueList oValues = new ValueList();
      object[] aValues = oSignals.ValueListFromDataSet(oDataSet);
      for (int i = 0; i < oSignals.Count; i++)
        {
        ValueTypes eValueType = oSignals[i].ValueType;
        if(eValueType != ValueTypes.Unknown)
          {
          Value oValue = new Value(eValueType);
          oValue.ValueObject = aValues[i];
          oValues.Add(oValue);
          }
        }
      return oValues;
      }
    }
  }
