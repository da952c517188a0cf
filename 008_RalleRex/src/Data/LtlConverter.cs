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
    /// ValueTypes.Undefined, and ToValueList then drops that signal.
    /// </summary>
    public static ValueTypes ToValueTypes(SourceIDs eSourceID, SignalIDs eSignalID)
      {
      ValueTypes eValueType = ValueTypes.Undefined;
      switch (eSourceID)
        {
        case SourceIDs.Ramp:
          switch (eSignalID)
            {
            // Only Ramp0 and Ramp1 are mapped for this source. Every other signal from it falls
            // through to Undefined.
            case SignalIDs.Ramp0:
              return ValueTypes.Ramp16;
            case SignalIDs.Ramp1:
              return ValueTypes.Ramp32;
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
              return ValueTypes.DInIgnition;
            case SignalIDs.Brake:
              return ValueTypes.DInBrake;
            case SignalIDs.LeftBlinker:
              return ValueTypes.DInLeftBlinker;
            case SignalIDs.RightBlinker:
              return ValueTypes.DInRightBlinker;
            case SignalIDs.DimmedHeadlights:
              return ValueTypes.DInLowBeam;
            case SignalIDs.Sidelights:
              return ValueTypes.DInSidelights;
            case SignalIDs.HighBeam:
              return ValueTypes.DInHighBeam;
                        case SignalIDs.Horn:
              return ValueTypes.DInHorn;
            case SignalIDs.ReverseGear:
              return ValueTypes.DInReverseGear;
            case SignalIDs.User1:
              return ValueTypes.DInUser1;
            case SignalIDs.User2:
              return ValueTypes.DInUser2;
            case SignalIDs.User3:
              return ValueTypes.DInUser3;
            case SignalIDs.BlueLight:
              return ValueTypes.DInBlueLight;
            case SignalIDs.Sirene:
              return ValueTypes.DInSirene;
            }
          break;

        case SourceIDs.CAN:
          switch (eSignalID)
            {
            // The same Speed signal ID maps to a different value type for each source, so the
            // source must be checked before the signal.
            case SignalIDs.Speed:
              return ValueTypes.CanSpeed;
            }
          break;

        case SourceIDs.CIA447:
          switch (eSignalID)
            {
            case SignalIDs.Speed:
              return ValueTypes.CiaSpeed;
            }
          break;

        // Internal and external GPS map to the same value types, so the archive cannot tell them
        // apart.
        case SourceIDs.GpsIntern:
        case SourceIDs.GpsExtern:
          switch (eSignalID)
            {
            case SignalIDs.Speed:
              return ValueTypes.GpsSpeed;
            case SignalIDs.GpsPosition:
              return ValueTypes.GpsPosition;
            case SignalIDs.Direction:
              return ValueTypes.GpsDirection;
            case SignalIDs.TimeStamp:
              return ValueTypes.GpsTimeStamp;
            case SignalIDs.HeightAbove0:
              return ValueTypes.GpsHeightAbove0;
            }
          break;

        case SourceIDs.Trigger:
          switch (eSignalID)
            {
            // Both trigger kinds end up as Trigger.
            case SignalIDs.ImpactTrigger:
            case SignalIDs.LimitTrigger:
              return ValueTypes.Trigger;
            }
          break;

        case SourceIDs.Distance:
          switch (eSignalID)
            {
            case SignalIDs.Speed:
              return ValueTypes.CalcSpeed;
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
    /// the same order as the signals. Signals with an Undefined value type are skipped, so the result
    /// can be shorter than the signal list.
    /// </summary>
    public static ValueList ToValueList(LtlSignalList oSignals, LtlDataSet oDataSet)
      {
      ValueList oValues = new ValueList();
      object[] aValues = oSignals.ValueListFromDataSet(oDataSet);
      for (int i = 0; i < oSignals.Count; i++)
        {
        ValueTypes eValueType = oSignals[i].ValueType;
        if(eValueType != ValueTypes.Undefined)
          {
          Value oValue = new Value(eValueType);
          oValue.ValueObject = aValues[i];
          oValues.Add(oValue.ToString());
          }
        }
      return oValues;
      }
    }
  }
