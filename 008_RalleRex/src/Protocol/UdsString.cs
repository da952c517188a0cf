/*
 * Parses one length-prefixed string record from a byte buffer: a packed header with a 32-bit id
 * and a 16-bit byte count, followed by that many UTF-8 bytes. The ref overloads advance the
 * caller's index past the record so consecutive records can be read in sequence, while the plain
 * overloads leave the caller's index unchanged. UdsStringHelper turns a parsed record into display
 * text through an XmlTranslation and registers ids it has not seen before.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using ZALLELOR;
using ZALLELOR.Extensions;

namespace RalleRex.Protocol
{
  [DebuggerDisplay("0x{StringID.ToString(\"X8\"),nq} {Original,nq}", Type = "{GetType().Name,nq}")]
  public sealed class UdsString
  {
    internal byte[] RowData { get { return mRowData; } private set { mRowData = value; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    uint mStringID;
    public uint StringID
    {
      get { return mStringID; }
      private set { mStringID = value; }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    byte[] mRowData= new byte[0];

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string mOriginal = "";
    public string Original { get { return mOriginal; } private set { mOriginal = value; } }
    
    #region Construct
    private UdsString() { }
    /// <summary> internal use only</summary>
    internal UdsString(byte[] aRowData, int nStartIndex = 0)
    {
      FromRowData(aRowData, nStartIndex);
    }
    /// <summary> internal use only</summary>
    internal UdsString(byte[] aRowData, ref int nStartIndex)
    {
      FromRowData(aRowData, ref nStartIndex);
    }
    #endregion
    public override string ToString()
    {
      return mOriginal;
    }
    /// <summary>
    /// Pack = 1 removes padding, so Marshal.SizeOf reports 6 bytes: 4 for the id and 2 for the
    /// length.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct Header
    {
      public uint StringID;
      public ushort Length;
    };

    /// <summary>
    /// Built with the private constructor, so StringID is 0, Original is empty and RowData is an
    /// empty array.
    /// </summary>
    public static readonly UdsString Empty= new UdsString();

    internal void FromRowData(byte[] aRowData, int nStartIndex = 0)
    {
      FromRowData(aRowData, ref nStartIndex);
    }
    internal void FromRowData(byte[] aRowData, ref int nStartIndex) 
    {
      var nHdrSize = Marshal.SizeOf(typeof(Header));

      var oHeader = aRowData.ByteArrayToStruct<Header>(nStartIndex);
      // Example: a header at index 10 with Length 5 gives an 11-byte RowData covering indexes 10
      // to 20, and nStartIndex becomes 21.
      RowData = aRowData.SubArray(nStartIndex, nHdrSize + oHeader.Length);
      nStartIndex += RowData.Length;

      StringID = oHeader.StringID;
      Original = RowData.SubArray(nHdrSize).ToUtf8String();
    }
  }

  static class UdsStringHelper
  {
    #region from XmlTranslation
    static public string GetFrom(this ZALLELOR.Globalization.XmlTranslation oTranslation, byte[] aRowData, int nStartIndex = 0) 
    {
      return GetFrom(oTranslation, aRowData, ref nStartIndex);
    }
    static public string GetFrom(this ZALLELOR.Globalization.XmlTranslation oTranslation, byte[] aRowData, ref int nStartIndex) 
    {
      var oUds= new UdsString(aRowData, ref nStartIndex);
      // Without a translation table the decoded text is returned as is and nothing is recorded.
      if (oTranslation == null)
        return oUds.Original;
      var oString= oTranslation[oUds.StringID];
      if (oString == null)
        oString = oTranslation.AddNewString(oUds.StringID, oUds.Original);
      else 
      {
        oString= oTranslation.CheckDefaultString(oString, oUds.Original);
      }
      return oString.Translation;
    }
    #endregion
  }
}
