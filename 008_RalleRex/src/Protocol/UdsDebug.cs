/*
 * Carries one raw byte payload together with a flag that a consumer sets once it has dealt with
 * it.
 */
using System.Diagnostics;

namespace RalleRex.Protocol
{
  public sealed class UdsDebug
  {
    public byte[] RowData { get; private set; }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    bool mIsHandled = false;
    public bool IsHandled 
    {
      get { return mIsHandled; }
      set { mIsHandled = value; }
    }
    #region Construct
    /// <summary> internal use only</summary>
    internal UdsDebug(byte[] aRowData) 
    {
      // Keeps the caller's array reference, not a copy.
      RowData= aRowData;
    }
    #endregion

  }
}
