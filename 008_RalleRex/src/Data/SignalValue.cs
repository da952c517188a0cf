using System;
using System.Diagnostics;

namespace RalleRex.Data
{
  /// <summary>One value of a signal: its time, its raw bytes and where it was recorded.</summary>
  [Serializable, DebuggerDisplay(@"{TimeStamp.ToString(""dd.MM.yyyy hh:mm:ss,ffff""),nq} {Type} ({Source})", Type = @"{GetType().Name,nq}")]
  public sealed class SignalValue
  {
    /// <summary>The time the value was measured</summary>
    public DateTime TimeStamp { get; set; }

    /// <summary>The value type</summary>
    public SignalTypes Type { get; set; }

    /// <summary>The value size in bytes</summary>
    public int Size { get; set; }

    /// <summary>False for a value filled in between measurements</summary>
    public bool IsMeasured { get; set; } = true;

    /// <summary>The raw value, little endian</summary>
    public byte[] Value { get; set; } = new byte[0];

    /// <summary>The record part the value comes from</summary>
    public SignalSources Source { get; set; }

    /// <summary>A copy with its own value bytes</summary>
    public SignalValue Clone()
    {
      SignalValue oClone = (SignalValue)MemberwiseClone();
      oClone.Value = (byte[])Value.Clone();
      return oClone;
    }
  }
}
