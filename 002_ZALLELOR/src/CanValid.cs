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
  /// Two-byte validity descriptor. NotifyDispatcher is not serialized, so a deserialized instance
  /// raises its notifications on the caller's thread until a dispatcher is set again.
  /// </summary>
  [Serializable()]
  public class CanValid : INotifyPropertyChanged {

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
      // Also the case during construction, when no handler can be attached yet.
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
      // A value-type property such as a byte is boxed to Object, which wraps the lambda body in a
      // Convert node; unwrapping it reaches the member. Reference-type properties like Binary
      // arrive as a plain MemberExpression.
      oMemberExpression = ((oMemberExpression != null) ? oMemberExpression : ((oUnaryExpression != null) ? oUnaryExpression.Operand as MemberExpression : null) );

      if (oMemberExpression != null)
      {
        PropertyInfo oPropertyInfo = oMemberExpression.Member as PropertyInfo;
        // A member that is not a property, such as a field, raises nothing.
        if (oPropertyInfo != null)
          NotifyPropertyChanged(oPropertyInfo.Name);
      }
    }


    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte mPosition;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte mLength;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte mMask;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte mValue;


    /// <summary>
    /// Initialisierung eines leeren Objekts
    /// </summary>
    public static readonly CanValid Empty = new CanValid();


    /// <summary>
    /// Länge der repräsentierten Binärdaten
    /// </summary>
    public static readonly int BinaryLength = sizeof(UInt16);

    /// <summary>
    /// Binärdaten des Bestimmungsobjekts
    /// </summary>
    public Byte[] Binary
    {
      get
      {
        // Packs into 16 bits: bits 0-5 Position (0..63), bits 6-7 Length-1, bits 8-11 Mask, bits
        // 12-15 Value; higher bits of each field are dropped silently. Example: Position 5, Length
        // 2, Mask 3, Value 1 gives 5 + 64 + 768 + 4096 = 4933 (0x1345).
        UInt16 uiBinary = (UInt16)( (mPosition & 0x3F)
                                  + (((mLength-1) & 0x03) << 6)
                                  + ((mMask & 0x0F) << 8)
                                  + ((mValue & 0x0F) << 12));

        // BitConverter uses the platform byte order; on a little-endian host 0x1345 is written as
        // 0x45, 0x13.
        return BitConverter.GetBytes(uiBinary);
      }
      set
      {
        // Only the first two bytes are read; BitConverter throws on a null or shorter array.
        UInt16 uiBinary = BitConverter.ToUInt16(value, 0);
        Position = (byte)((uiBinary & 0x3F));
        // Adding the one back makes a decoded Length always 1..4.
        Length = (byte)(((uiBinary >> 6) & 0x03) + 1);
        Mask = (byte)((uiBinary >> 8) & 0x0F);
        Value = (byte)((uiBinary >> 12) & 0x0F);
        // Raised on every assignment, while the individual setters above notify only on an actual
        // change.
        NotifyPropertyChanged(() => Binary);
      }
    }

    
    /// <summary>
    /// Startwert der zu tauschenden Bytes im Datenstring (0=Position 1; 5=Position 6)
    /// </summary>
    public byte Position
    {
      set
      {
        Boolean bChanged = (mPosition != value);
        mPosition = value;
        if (bChanged) NotifyPropertyChanged(() => Position);
      }
      get
      {
        return mPosition;
      }
    }

    /// <summary>
    /// Anzahl der zu tauschenden Bytes im Datenstring (1=Aktive Position; 5=5 Bytes werden übertragen)
    /// </summary>
    public byte Length
    {
      set
      {
        Boolean bChanged = (mLength != value);
        mLength = value;
        if (bChanged) NotifyPropertyChanged(() => Length);
      }
      get
      {
        return mLength;
      }
    }

    /// <summary>
    /// Bit 0 - Bit 3 der Maske
    /// </summary>
    public byte Mask
    {
      set
      {
        Boolean bChanged = (mMask != value);
        mMask = value;
        if (bChanged) NotifyPropertyChanged(() => Mask);
      }
      get
      {
        return mMask;
      }
    }

    /// <summary>
    /// Wert für Optionsüberprüfungen
    /// </summary>
    public byte Value
    {
      set
      {
        Boolean bChanged = (mValue != value);
        mValue = value;
        if (bChanged) NotifyPropertyChanged(() => Value);
      }
      get
      {
        return mValue;
      }
    }



    /// <summary>
    /// Initialisierung eines CanValid-Objekts
    /// </summary>
    public CanValid()
    {
    }

    /// <summary>
    /// Erzeugung eines CanValid-Objekts aus dem übergebene Bytearray
    /// </summary>
    /// <param name="aData">Die im Objekt abgebildeten Daten</param>
    public CanValid(Byte[] aData) : this(aData, 0) 
    {
    }

    /// <summary>
    /// Erzeugung eines CanValid-Objekts aus dem übergebenen Bytearray
    /// an der angegebenen Position.
    /// </summary>
    /// <param name="aData">Bytearray der Daten</param>
    /// <param name="nStartIndex">Position aus der die Daten entnommen werden sollen.</param>
    public CanValid(Byte[] aData, int nStartIndex)
    {
      Binary = aData.SubArray(nStartIndex, BinaryLength);
    }
    
    /// <summary>
    /// Erzeugung eines CanValid-Objekts aus an der aktuellen Position befindlichen
    /// Bytes des übergebenen Streams.
    /// </summary>
    /// <param name="oStream">Stream aus dem entnommen werden soll.</param>
    public CanValid(Stream oStream) : this(ReadCanValid(oStream))
    {
    }

    /// <summary>
    /// Liest BinaryLength-Bytes aus dem übergebenen Stream.
    /// </summary>
    /// <param name="oStream">Der zu lesende Stream.</param>
    /// <returns>Array der gelesenen Bytes.</returns>
    private static Byte[] ReadCanValid(Stream oStream)
    {
      Byte[] aData = new Byte[BinaryLength];
      // Read may deliver fewer bytes than requested; unfilled bytes stay zero and decode as
      // Position 0, Length 1, Mask 0, Value 0.
      oStream.Read(aData, 0, aData.Length);

      return aData;
    }

    /// <summary>
    /// Erzeugung eines initialisierten CanValid-Objekt
    /// </summary>
    /// <param name="nPosition">Position (6 Bit)</param>
    /// <param name="nLength">Länge (2 Bit)</param>
    /// <param name="byMask">Bit-Maske (4 Bit)</param>
    /// <param name="byValue">Last-Value (4 Bit)</param>
    public CanValid(int nPosition, int nLength, byte byMask, byte byValue)
    {
      // The casts keep the low 8 bits; Binary later keeps only 6 bits of Position and 2 bits of
      // Length-1.
      this.Position   = (byte)nPosition;
      this.Length     = (byte)nLength;
      this.Mask       = byMask;
      this.Value      = byValue;
    }
  }
}
