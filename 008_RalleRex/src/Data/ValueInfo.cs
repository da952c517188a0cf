using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Diagnostics;

using ZALLELOR;


namespace RalleRex.Data
{
  /// <summary>Describes a value stored in data memory</summary>
  [DebuggerDisplay(@"{Name,nq}: {DataType.ToString(),nq}[{Count}]", Type = @"{GetType().Name,nq}")]
  public sealed class ValueInfo : INotifyPropertyChanged
  {
    /// <summary>
    /// Each setter raises PropertyChanged on every assignment, even when the new value equals the
    /// old one.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] uint mID = 0;
    /// <summary>Get the <see cref="ValueInfo"/> ID</summary>
    public uint ID
    {
      get { return mID; }
      // The name string must match the property name exactly, or bindings listening for it stop
      // updating.
      internal set { mID = value; NotifyPropertyChanged(@"ID"); }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] Property.DataTypes mDataType;
    /// <summary>Get the <see cref="ValueInfo"/> DataType</summary>
    public Property.DataTypes DataType
    {
      get { return mDataType; }
      internal set { mDataType = value; NotifyPropertyChanged(@"DataType"); }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] byte mCount = 0;
    /// <summary>Get the <see cref="ValueInfo"/> size count</summary>
    public byte Count
    {
      get { return mCount; }
      internal set { mCount = value; NotifyPropertyChanged(@"Count"); }
    }

    /// <summary>
    /// Starts as an empty array rather than null, so readers can take Length before Memory is
    /// assigned.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] byte[] mMemory = new byte[0];
    /// <summary>Get the <see cref="ValueInfo"/> Memory block</summary>
    public byte[] Memory
    {
      get { return mMemory; }
      internal set { mMemory = value; NotifyPropertyChanged(@"Memory"); }
    }

    /// <summary>
    /// Empty by default, so Name is never null before it is first assigned here.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] string mName = @"";
    /// <summary>Get the <see cref="ValueInfo"/> Name</summary>
    public string Name
    {
      get { return mName; }
      internal set { mName = value; NotifyPropertyChanged(@"Name"); }
    }

    /// <summary>
    /// Empty by default like Memory; only this assembly can read or set it.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] byte[] mRowData = new byte[0];
    /// <summary>Get the <see cref="ValueInfo"/> row data</summary>
    internal byte[] RowData
    {
      get { return mRowData; }
      set { mRowData = value; NotifyPropertyChanged(@"RowData"); }
    }

    /// <summary>Create an <see cref="ValueInfo"/> instance</summary>
    internal ValueInfo()
    {
    }

    /// <summary>Occurs when property is added, changes or deleted from the <see cref="ObservableCollection{T}"/></summary>
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>Raise <see cref="PropertyChanged"/> event</summary>
    /// <param name="szPropertyName">The property name</param>
    public void NotifyPropertyChanged(string szPropertyName)
    {
      // With no subscribers the event is null and the null-conditional call raises nothing.
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(szPropertyName));
    }
  }

  /// <summary>Describes a memory info</summary>
  public sealed class MemoryInfo : INotifyPropertyChanged
  {
    /// <summary>
    /// Defaults to one memory rather than zero.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] int mMemoryCount = 1;
    /// <summary>Get the <see cref="MemoryInfo"/> memory count</summary>
    public int MemoryCount
    {
      get { return mMemoryCount; }
      internal set { mMemoryCount = value; NotifyPropertyChanged(@"MemoryCount"); }
    }

    /// <summary>Create an <see cref="MemoryInfo"/> instance</summary>
    internal MemoryInfo()
    {
    }

    /// <summary>Occurs when property is added, changes or deleted from the <see cref="ObservableCollection{T}"/></summary>
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>Raise <see cref="PropertyChanged"/> event</summary>
    /// <param name="szPropertyName">The property name</param>
    public void NotifyPropertyChanged(string szPropertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(szPropertyName));
    }
  }
}
