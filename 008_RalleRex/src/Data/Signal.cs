using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace RalleRex.Data
{
  /// <summary>
  /// One signal of a record: its description and its values before and after the event (base,
  /// high and then record) and per 100 m (M100 record). Enumerating a signal gives all its values
  /// in that order.
  /// </summary>
  [Serializable, DebuggerDisplay(@"{Title,nq}", Type = @"{GetType().Name,nq}")]
  public sealed class Signal : IEnumerable<SignalValue>
  {
    public ushort SignalID { get; internal set; }
    public BaseUnitInfo BaseUnit { get; internal set; } = new BaseUnitInfo();
    public int AxisIndex { get; internal set; }
    public string SensorName { get; internal set; } = "";
    public string ChanelName { get; internal set; } = "";
    public string AxisName { get; internal set; } = "";

    public string Title
    {
      get { return string.Join(" ", new[] { SensorName, ChanelName, AxisName }.Where(s => !string.IsNullOrEmpty(s))); }
    }

    public SignalRelData BaseRecord { get; } = new SignalRelData { Source = SignalSources.BaseRecord };
    public SignalRelData HighRecord { get; } = new SignalRelData { Source = SignalSources.HighRecord };
    public SignalRelData ThenRecord { get; } = new SignalRelData { Source = SignalSources.ThenRecord };
    public SignalAbsData M100Record { get; } = new SignalAbsData();

    /// <summary>The time of the first value of all parts; MinValue without values</summary>
    public DateTime RunRecord
    {
      get { return this.Select(v => v.TimeStamp).DefaultIfEmpty(DateTime.MinValue).Min(); }
    }

    /// <summary>The time of the last value of all parts; MinValue without values</summary>
    public DateTime EndRecord
    {
      get { return this.Select(v => v.TimeStamp).DefaultIfEmpty(DateTime.MinValue).Max(); }
    }

    public IEnumerator<SignalValue> GetEnumerator()
    {
      return BaseRecord.Cast<SignalValue>()
        .Concat(HighRecord.Cast<SignalValue>())
        .Concat(ThenRecord.Cast<SignalValue>())
        .Concat(M100Record.Cast<SignalValue>())
        .GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
