/*
 * Describes a protocol error either by a numeric ErrorIds code or by a free-text message, plus
 * flags for where it came from and whether a consumer has handled it. Internal code builds it
 * through one of two constructors and sets the origin flags through internal setters, while
 * outside code can read everything but change only IsHandled. ToString prefers the message and
 * otherwise builds a localized default text from the code.
 */
using System.Diagnostics;

using ZALLELOR;
using ZALLELOR.Extensions;

namespace RalleRex.Protocol
{
  public sealed class UdsError
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    ErrorIds mErrorID = 0;
    public ErrorIds ErrorID
    {
      get { return mErrorID; }
      internal set { mErrorID = value; }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string mMessage= "";
    public string Message
    {
      get { return mMessage; }
      internal set { mMessage = value; }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string mTXMessage= "";
    public string TXMessage
    {
      get { return mTXMessage; }
      internal set { mTXMessage = value; }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    bool mIsHandled = false;
    public bool IsHandled
    {
      get { return mIsHandled; }
      set { mIsHandled = value; }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    bool mIsFromCourier= false;
    public bool IsFromCourier
    {
      get { return mIsFromCourier; }
      internal set { mIsFromCourier = value; }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    bool mIsFromDevice= false;
    public bool IsFromDevice
    {
      get { return mIsFromDevice; }
      internal set { mIsFromDevice= value; }
    }

    #region Construct
    /// <summary> internal use only</summary>
    internal UdsError(ErrorIds eErrorID) 
    {
      // Message stays empty here, so ToString falls back to the formatted default text.
      ErrorID= eErrorID;
    }
    /// <summary> internal use only</summary>
    internal UdsError(string szMessage)
    {
      // ErrorID stays at 0, Undefined, when an error is built from text alone.
      Message = szMessage;
    }
    #endregion
    public override string ToString()
    {
      // Example: an error built from ImpossibleToRead has an empty Message, so the result is the
      // ErrorDefaultText format filled with the enum name and its EnumDescription text.
      if (Message.Length != 0)
        return Message;
      else
        return string.Format(Strings.ProtocolError.ErrorDefaultText, ErrorID, ErrorID.Description());
    }

    public enum ErrorIds : uint
    {
      [EnumDescription("Der µC hat einen Fehler gemeldet der der Applikation nicht bekannt ist.")]
      Undefined = 0x00000000,
      [EnumDescription("Das Ende der Elementelist ist erreicht.")]
      EndOfElements = 0x00000001,
      [EnumDescription("Es wurde Versuch auf ungültige Speicherbereiche oder Daten zuzugreifen.")]
      InvalidMemoryAccess = 0x00000002,
      [EnumDescription("Das Lesen des Werts ist nicht möglich.")]
      ImpossibleToRead = 0x00000003,
      [EnumDescription("Ein vom UDS-AT gemeldeter .")]
      DefinedDeviceError = 0x02010000,
    }

  }


}
