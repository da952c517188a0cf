namespace ZALLELOR {
  using System;
  using System.IO;

  using System.ComponentModel;
  using System.Diagnostics;
  using System.Linq.Expressions;
  using System.Reflection;

  using System.Windows.Threading;

  using ZALLELOR.Extensions;

  /// <summary>
  /// One CAN value description: message ID, DLC, four byte parts and a validity descriptor, 15
  /// bytes in binary form.
  /// </summary>
  [Serializable()]
  public class CanValue : INotifyPropertyChanged {

    /// <summary>
    /// Objekt zur Durchführung der Aktualisierungsbenachrichtigungen im entsprechenden Threadkontext.
    /// </summary>
    [NonSerialized()]
    public Dispatcher NotifyDispatcher;

    /// <summary>
    /// Ereignis für Änderungen der Veröffentlichen Eigenschaften
    /// </summary>
    [field: NonSerialized()]
    public event PropertyChangedEventHandler PropertyChanged;
    
    /// <summary>
    /// Veröffentlicht die durch den Namen angegebene Eigenschaft als nicht
    /// mehr existierend.
    /// </summary>
    /// <param name="szPropertyName">Eigenschaftsname</param>
    public void NotifyPropertyChanged(String szPropertyName)
    {
      if (PropertyChanged == null)
        return;
      else if ((NotifyDispatcher != null) && !NotifyDispatcher.CheckAccess())
        NotifyDispatcher.Invoke(() => NotifyPropertyChanged(szPropertyName));
      else
        PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
    }

    /// <summary>
    /// Veröffentlicht die Änderung der durch den Eigenschaftsnamen
    /// angegebenen Eigenschaften
    /// </summary>
    /// <param name="aPropertyNames">Eigenschaftsnamen</param>
    public void NotifyPropertyChanged(String[] aPropertyNames)
    {
      if (PropertyChanged == null)
        return;
      else if ((NotifyDispatcher != null) && !NotifyDispatcher.CheckAccess())
        NotifyDispatcher.Invoke(() => NotifyPropertyChanged(aPropertyNames));
      else
        foreach (String szPropertyName in aPropertyNames)
          PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
    }

    /// <summary>
    /// Publiziert die angegebene Eigenschaft
    /// </summary>
    /// <param name="oExpression">Eigenschaftsausdruck</param>
    protected void NotifyPropertyChanged(Expression<Func<Object>> oExpression)
    {
      MemberExpression oMemberExpression = oExpression.Body as MemberExpression;
      UnaryExpression  oUnaryExpression  = oExpression.Body as UnaryExpression;
      oMemberExpression = ((oMemberExpression != null) ? oMemberExpression : ((oUnaryExpression != null) ? oUnaryExpression.Operand as MemberExpression : null) );

      if (oMemberExpression != null)
      {
        PropertyInfo oPropertyInfo = oMemberExpression.Member as PropertyInfo;
        if (oPropertyInfo != null)
          NotifyPropertyChanged(oPropertyInfo.Name);
      }
    }


    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool mCheckValid;
    
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool mIsExternId;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private UInt32 mCanMsgID = 0;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Byte mDlc;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private CanValid mValidation = new CanValid();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private CanPart[] mValueParts = new CanPart[] { new CanPart(), new CanPart(), new CanPart(), new CanPart() };

    /// <summary>
    /// Carries changes of Validation and ValueParts, with the child object as sender.
    /// </summary>
    [field: NonSerialized()]
    public event PropertyChangedEventHandler SubPropertyChanged;

    
    /// <summary>
    /// Initialisierung eines leeren Objekts
    /// </summary>
    public static readonly CanValue Empty = new CanValue();

    /// <summary>
    /// Länge der repräsentierten Binärdaten
    /// </summary>
    public static readonly int BinaryLength = sizeof(Int32) + sizeof(byte) + (4 *  CanPart.BinaryLength) + CanValid.BinaryLength;

    /// <summary>
    /// Binärdaten des Bestimmungsobjekts
    /// </summary>
    public Byte[] Binary
    {
      get
      {
        // Header as UInt32: bit 0 CheckValid, bit 1 IsExternId, bits 2-30 CanMsgID; bit 31 stays 0
        // because the ID is at most 29 bits. Then Dlc at offset 4, parts at 5, 7, 9 and 11,
        // Validation at 13. Example: CheckValid set with standard ID 0x123 gives 1 + 0 + 0x48C =
        // 0x48D.
        return BitConverter.GetBytes((UInt32)( (mCheckValid ? 0x01 : 0x00)
                                             + ((mIsExternId ? 0x01 : 0x00)<< 1)
                                             + (CanMsgID << 2)))
                                  .Add(Dlc)
                                  .AddArray(ValueParts[0].Binary)
                                  .AddArray(ValueParts[1].Binary)
                                  .AddArray(ValueParts[2].Binary)
                                  .AddArray(ValueParts[3].Binary)
                                  .AddArray(Validation.Binary);
      }
      set
      {
        int nStartIndex = 0;

        // value is read at offsets 0 to 14; ToUInt32 throws on fewer than four bytes.
        UInt32 uiCheckValid = BitConverter.ToUInt32(value, nStartIndex);
        nStartIndex += sizeof(UInt32);
        CheckValid  = (((uiCheckValid >> 0) & 0x01) ==  0x01);
        IsExternId  = (((uiCheckValid >> 1) & 0x01) ==  0x01);
        // All 29 bits are stored; what CanMsgID returns depends on IsExternId at the time of
        // reading.
        CanMsgID   = ((uiCheckValid >>  2) & 0x1FFFFFFF);

        Dlc = value[nStartIndex];
        nStartIndex ++;
        // Writes into the existing part objects, so the handlers attached in the constructor stay
        // connected.
        ValueParts[0].Binary = value.SubArray(nStartIndex, CanPart.BinaryLength);
        nStartIndex += CanPart.BinaryLength;
        ValueParts[1].Binary = value.SubArray(nStartIndex, CanPart.BinaryLength);
        nStartIndex += CanPart.BinaryLength;
        ValueParts[2].Binary = value.SubArray(nStartIndex, CanPart.BinaryLength);
        nStartIndex += CanPart.BinaryLength;
        ValueParts[3].Binary = value.SubArray(nStartIndex, CanPart.BinaryLength);
        nStartIndex += CanPart.BinaryLength;
        Validation.Binary = value.SubArray(nStartIndex, CanValid.BinaryLength);
        nStartIndex += CanValid.BinaryLength;

        // Raised on this object on every assignment; changes inside the parts and Validation go
        // out through SubPropertyChanged instead.
        NotifyPropertyChanged(() => Binary);
      }
    }
    
    /// <summary>
    /// Prüfung der Gültigkeit
    /// </summary>
    public bool CheckValid
    {
      set
      {
        Boolean bChanged = (mCheckValid != value);
        mCheckValid = value;
        if (bChanged) NotifyPropertyChanged(() => CheckValid);
      }
      get
      {
        return mCheckValid;
      }
    }
    /// <summary>
    /// Kennzeichnung einer erweiterten CAN-ID (29-Bit)
    /// </summary>
    public bool IsExternId
    {
      set
      {
        Boolean bChanged = (mIsExternId != value);
        mIsExternId = value;
        if (bChanged) NotifyPropertyChanged(() => IsExternId);
      }
      get
      {
        return mIsExternId;
      }
    }
    /// <summary>
    /// CAN-ID des Datenrahmens (max. 29-Bit)
    /// </summary>
    public UInt32 CanMsgID
    {
      set
      {
        Boolean bChanged = (mCanMsgID != value);
        mCanMsgID = value;
        if (bChanged)
        {
          NotifyPropertyChanged(() => CanMsgID);
        }
      }
      get
      {
        // The stored ID keeps every bit written; reads mask to 11 bits for a standard ID and 29
        // for an extended one. Example: stored 0x12345 reads as 0x345 while IsExternId is false.
        // The setter's change check compares the stored value, not the masked one.
        return mIsExternId ? mCanMsgID & 0x1FFFFFFF
                           : mCanMsgID & 0x000007FF;
              
      }
    }

    /// <summary>
    /// Data Length Code
    /// </summary>
    public byte Dlc
    {
      set
      {
        Boolean bChanged = (mDlc != value);
        mDlc = value;
        if (bChanged) NotifyPropertyChanged(() => Dlc);
      }
      get
      {
        // Only the low 4 bits (0..15) are returned; the stored byte keeps all bits.
        return (byte)(mDlc & 0x0F);
      }
    }

    /// <summary>
    /// Bestimmungscontainer für die Gültigkeit
    /// </summary>
    public CanValid Validation
    {
      get
      {
        return mValidation;
      }
    }

    /// <summary>
    /// Bestimmungscontainer für die Werte
    /// </summary>
    public CanPart[] ValueParts
    {
      get
      {
        return mValueParts;
      }
    }



    /// <summary>
    /// Initialisierung eines CanValue-Objekts
    /// </summary>
    public CanValue() 
    { 
      // Only the instances present now are subscribed; changes of a part put into the ValueParts
      // array later are not forwarded.
      Validation.PropertyChanged += new PropertyChangedEventHandler(OnSubPropertyChanged);

      foreach (var oPart in ValueParts)
        oPart.PropertyChanged += new PropertyChangedEventHandler(OnSubPropertyChanged);
    }

    /// <summary>
    /// Erzeugung eines CanValue-Objekts aus dem übergebene Bytearray
    /// </summary>
    /// <param name="aData">Die im Objekt abgebildeten Daten</param>
    public CanValue(Byte[] aData) : this(aData, 0) 
    { 
    }

    /// <summary>
    /// Erzeugung eines CanValue-Objekts aus dem übergebenen Bytearray
    /// an der angegebenen Position.
    /// </summary>
    /// <param name="aData">Bytearray der Daten</param>
    /// <param name="nStartIndex">Position aus der die Daten entnommen werden sollen.</param>
    public CanValue(Byte[] aData, int nStartIndex) : this()
    {
      // Chaining to this() attaches the child handlers before Binary is decoded.
      Binary = aData.SubArray(nStartIndex, BinaryLength);
    }
    
    /// <summary>
    /// Erzeugung eines CanValue-Objekts aus an der aktuellen Position befindlichen
    /// Bytes des übergebenen Streams.
    /// </summary>
    /// <param name="oStream">Stream aus dem entnommen werden soll.</param>
    public CanValue(Stream oStream) : this(ReadCanValue(oStream))
    {
    }

    /// <summary>
    /// Liest BinaryLength-Bytes aus dem übergebenen Stream.
    /// </summary>
    /// <param name="oStream">Der zu lesende Stream.</param>
    /// <returns>Array der gelesenen Bytes.</returns>
    private static Byte[] ReadCanValue(Stream oStream)
    {
      Byte[] aData = new Byte[BinaryLength];
      // A short read leaves zero bytes: flags off, ID 0, Dlc 0, parts and validation with Length
      // 1.
      oStream.Read(aData, 0, aData.Length);

      return aData;
    }


    /// <summary>
    /// Weiterleitung des entsprechenden Eventhandlers nach 
    /// Synchronisation des Kontexts.
    /// </summary>
    /// <param name="sender">Objekt der Kindobjektänderung (CanValid, CanPart)</param>
    /// <param name="e">Änderungsparameter</param>
    private void OnSubPropertyChanged(Object sender, PropertyChangedEventArgs e)
    { 
      // sender stays the child (CanValid or CanPart). Marshalling uses this object's
      // NotifyDispatcher, independent of the children's own dispatchers.
      if (SubPropertyChanged == null)
        return;
      else if ((NotifyDispatcher != null) && !NotifyDispatcher.CheckAccess())
        NotifyDispatcher.Invoke(() => OnSubPropertyChanged(sender, e));
      else
        SubPropertyChanged(sender, e);
    }
  }
}
