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
  /// Two-byte descriptor of a byte range in the message data. NotifyDispatcher is not serialized,
  /// so a deserialized instance raises notifications on the caller's thread.
  /// </summary>
  [Serializable()]
  public class CanPart : INotifyPropertyChanged {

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
      // Boxing a bool or byte property into Object wraps the body in a Convert node; unwrapping it
      // reaches the member.
      oMemberExpression = ((oMemberExpression != null) ? oMemberExpression : ((oUnaryExpression != null) ? oUnaryExpression.Operand as MemberExpression : null) );

      if (oMemberExpression != null)
      {
        PropertyInfo oPropertyInfo = oMemberExpression.Member as PropertyInfo;
        // Members other than properties raise nothing.
        if (oPropertyInfo != null)
          NotifyPropertyChanged(oPropertyInfo.Name);
      }
    }


    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool mEnable;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool mMirror;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte mPosition;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte mLength;


    /// <summary>
    /// Initialisierung eines leeren Objekts
    /// </summary>
    public static readonly CanPart Empty = new CanPart();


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
        // Packs into 16 bits: bit 0 Enable, bit 1 Mirror, bits 2-7 Position (0..63), bits 8-13
        // Length-1; bits 14-15 are always 0. Example: enabled, not mirrored, Position 3, Length 4
        // gives 1 + 0 + 12 + 768 = 781 (0x030D).
        UInt16 uiBinary = (UInt16)(  (mEnable ? 0x01 : 0x00)
                                  + ((mMirror ? 0x01 : 0x00) << 1)
                                  + ((mPosition & 0x3F) << 2)
                                  + (((mLength-1) & 0x3F) << 8));

        // BitConverter uses the platform byte order; on a little-endian host 0x030D is written as
        // 0x0D, 0x03.
        return BitConverter.GetBytes(uiBinary);
      }
      set
      {
        // Only the first two bytes are read, and bits 14 and 15 are ignored; BitConverter throws
        // on a null or shorter array.
        UInt16 uiBinary = BitConverter.ToUInt16(value, 0);
        Enable = (((uiBinary >> 0) & 0x01) ==  0x01);
        Mirror = (((uiBinary >> 1) & 0x01) ==  0x01);
        Position = (byte)((uiBinary >>  2) & 0x003F);
        // Adding the one back makes a decoded Length always 1..64.
        Length = (byte)(((uiBinary >> 8) & 0x003F) + 1);
        // Raised on every assignment, while the individual setters notify only on an actual
        // change.
        NotifyPropertyChanged(() => Binary);
      }
    }
    /// <summary>
    /// CAN-Part aktiv
    /// </summary>
    public bool Enable
    {
      set
      {
        Boolean bChanged = (mEnable != value);
        mEnable = value;
        if (bChanged) NotifyPropertyChanged(() => Enable);
      }
      get
      {
        return mEnable;
      }
    }

    /// <summary>
    /// Spiegelung Ein
    /// </summary>
    public bool Mirror
    {
      set
      {
        Boolean bChanged = (mMirror != value);
        mMirror = value;
        if (bChanged) NotifyPropertyChanged(() => Mirror);
      }
      get
      {
        return mMirror;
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
    /// Initialisierung eines CanPart-Objekts
    /// </summary>
    public CanPart()
    {
    }

    /// <summary>
    /// Erzeugung eines CanPart-Objekts aus dem übergebene Bytearray
    /// </summary>
    /// <param name="aData">Die im Objekt abgebildeten Daten</param>
    public CanPart(Byte[] aData) : this(aData, 0) 
    {
    }

    /// <summary>
    /// Erzeugung eines CanPart-Objekts aus dem übergebenen Bytearray
    /// an der angegebenen Position.
    /// </summary>
    /// <param name="aData">Bytearray der Daten</param>
    /// <param name="nStartIndex">Position aus der die Daten entnommen werden sollen.</param>
    public CanPart(Byte[] aData, int nStartIndex)
    {
      Binary = aData.SubArray(nStartIndex, BinaryLength);
    }
    
    /// <summary>
    /// Erzeugung eines CanPart-Objekts aus an der aktuellen Position befindlichen
    /// Bytes des übergebenen Streams.
    /// </summary>
    /// <param name="oStream">Stream aus dem entnommen werden soll.</param>
    public CanPart(Stream oStream) : this(ReadCanPart(oStream))
    {
    }

    /// <summary>
    /// Liest BinaryLength-Bytes aus dem übergebenen Stream.
    /// </summary>
    /// <param name="oStream">Der zu lesende Stream.</param>
    /// <returns>Array der gelesenen Bytes.</returns>
    private static Byte[] ReadCanPart(Stream oStream)
    {
      Byte[] aData = new Byte[BinaryLength];
      // A short read leaves zero bytes, which decode as disabled, not mirrored, Position 0, Length
      // 1.
      oStream.Read(aData, 0, aData.Length);

      return aData;
    }

    /// <summary>
    /// Erzeugung eines initialisierten CanPart-Objekts
    /// </summary>
    /// <param name="bEnable">CAN-Part aktiv</param>
    /// <param name="bMirror">Spiegelung Ein</param>
    /// <param name="nPosition">Position (6 Bit)</param>
    /// <param name="nLength">Länge (6 Bit)</param>
    public CanPart(Boolean bEnable, Boolean bMirror, int nPosition, int nLength)
    {
      this.Enable     = bEnable;
      this.Mirror     = bMirror;
      // The casts keep the low 8 bits; Binary later keeps only 6 bits each of Position and
      // Length-1.
      this.Position   = (byte)nPosition;
      this.Length     = (byte)nLength;
    }
  }
}
