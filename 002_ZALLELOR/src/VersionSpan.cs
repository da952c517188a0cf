namespace ZALLELOR {
  using System;
  using System.Linq;
  using System.IO;

  using System.ComponentModel;
  using System.Diagnostics;
  using System.Linq.Expressions;
  using System.Reflection;

  using System.Windows.Threading;

  using ZALLELOR.Extensions;

  /// <summary>
  /// Version range from MinVersion to MaxVersion; binary form is 32 bytes, minimum first at offset
  /// 0, maximum at 16. Notifications follow the same dispatcher rules as the CAN models.
  /// </summary>
  [Serializable()]
  public class VersionSpan : INotifyPropertyChanged {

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
      // A value-type property would arrive wrapped in a Convert node; unwrapping it reaches the
      // member.
      oMemberExpression = ((oMemberExpression != null) ? oMemberExpression : ((oUnaryExpression != null) ? oUnaryExpression.Operand as MemberExpression : null) );

      if (oMemberExpression != null)
      {
        PropertyInfo oPropertyInfo = oMemberExpression.Member as PropertyInfo;
        if (oPropertyInfo != null)
          NotifyPropertyChanged(oPropertyInfo.Name);
      }
    }

    /// <summary>
    /// Initialisierung Versionswerte als ungültige Versionsspanne
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Version mMinVersion = Version.Empty;

    /// <summary>
    /// Initialisierung Versionswerte als ungültige Versionsspanne
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Version mMaxVersion = Version.Empty;


    /// <summary>
    /// Positions- und Längenwerte des VersionSpan-Cast
    /// </summary>
    public class BinaryPosition
    {
      /// <summary>Position des MinVersion-Werts im VersionSpan-Array</summary>
      public const int MinVersion = 0;
      /// <summary>Position des MaxVersion-Werts im VersionSpan-Array</summary>
      public const int MaxVersion = 16;
    }

    /// <summary>
    /// Positions- und Längenwerte des VersionSpan-Cast
    /// </summary>
    public class BinaryLength
    {
      /// <summary>Länge des MinVersion-Werts im VersionSpan-Array in Bytes</summary>
      public const int MinVersion = 16;
      /// <summary>Länge des MaxVersion-Werts im VersionSpan-Array in Bytes</summary>
      public const int MaxVersion = 16;
      /// <summary>Länge des VersionSpan-Arrays in Bytes</summary>
      public const int Completely = BinaryPosition.MaxVersion + MaxVersion;
    }
      
    /// <summary>
    /// Initialisierung eines leeren Versionsspannenobjekts
    /// </summary>
    public static VersionSpan Empty = new VersionSpan();

    /// <summary>
    /// Minimale gültige Versionsnummer
    /// </summary>
    public Version MinVersion
    {
      set
      {
        // Unlike the CAN models, this setter notifies on every assignment, even of an equal value.
        mMinVersion = value;
        NotifyPropertyChanged(() => MinVersion);
      }
      get
      {
        return mMinVersion;
      }
    }

    /// <summary>
    /// Maximale gültige Versionsnummer
    /// </summary>
    public Version MaxVersion
    {
      set
      {
        mMaxVersion = value;
        NotifyPropertyChanged(() => MaxVersion);
      }
      get
      {
        return mMaxVersion;
      }
    }

    /// <summary>
    /// Wahrheitswert, ob ein leeres Objekt repräsentiert wird.
    /// </summary>
    public Boolean IsEmpty
    {
      get
      {
        // True for a span from VersionSpan() or after Invalidate, since both hold Version.Empty
        // itself.
        return ((MinVersion == Version.Empty) && (MaxVersion == Version.Empty));
      }
    }



    /// <summary>
    /// Initialisierung der Versionsspanne ohne Versionsabhängigkeit. D.h. IsEmpty == true.
    /// </summary>
    public VersionSpan()
    {
    }

    /// <summary>
    /// Initialisierung einer punktförmigen Versionsspanne mit der im szAbsolutVersion angegebenen Versionsnummer.
    /// </summary>
    /// <param name="szAbsolutVersion">Zeichenketten-Codierte Versionsnummer.</param>
    public VersionSpan(string szAbsolutVersion)
    {
      // Both ends come from the same string, so the span covers a single version.
      this.MinVersion = new Version(szAbsolutVersion);
      this.MaxVersion = new Version(szAbsolutVersion);
    }

    /// <summary>
    /// Initialisierungen einer Versionsspanne.
    /// </summary>
    /// <param name="szMinVersion">Zeichenketten-Codierte Versionsnummer.</param>
    /// <param name="szMaxVersion">Zeichenketten-Codierte Versionsnummer.</param>
    public VersionSpan(string szMinVersion, string szMaxVersion)
    {
      this.MinVersion = new Version(szMinVersion);
      this.MaxVersion = new Version(szMaxVersion);
    }

    /// <summary>
    /// Initialisierung einer Versionsspanne für das angegebene Produkt.
    /// </summary>
    /// <param name="szProduct">Zu versionierendes Produkt</param>
    /// <param name="szMinVersion">Zeichenketten-Codierte untere Versionsnummer.</param>
    /// <param name="szMaxVersion">Zeichenketten-Codierte obere Versionsnummer.</param>
    public VersionSpan(string szProduct, string szMinVersion, string szMaxVersion)
    {
      // Product is set on both ends.
      this.MinVersion = new Version(szMinVersion) { Product = szProduct };
      this.MaxVersion = new Version(szMaxVersion) { Product = szProduct };
    }

    /// <summary>
    /// Initialisierung einer punktförmigen Versionsspanne.
    /// </summary>
    /// <param name="oAbsolutVersion">Zu speichernde Versionsnummer.</param>
    public VersionSpan(Version oAbsolutVersion)
    {
      MinVersion = new Version(oAbsolutVersion);
      MaxVersion = new Version(oAbsolutVersion);
    }

    /// <summary>
    /// Initialisierung einer Versionsspanne.
    /// </summary>
    /// <param name="oMinVersion">Zu speichernde untere Versionsnummer.</param>
    /// <param name="oMaxVersion">Zu speichernde obere Versionsnummer.</param>
    public VersionSpan(Version oMinVersion, Version oMaxVersion)
    {
      MinVersion = new Version(oMinVersion);
      MaxVersion = new Version(oMaxVersion);
    }


    /// <summary>
    /// Initialisierung einer VersionSpan aus dem übergebenen Array an der Position 0
    /// </summary>
    /// <param name="aVersion">Array aus dem die binären Daten entnommen werden sollen</param>
    public VersionSpan(Byte[] aVersion) : this(aVersion, 0) { }

    /// <summary>
    /// Initialisierung einer VersionSpan aus dem übergebenen Array an der angegebenen Position
    /// </summary>
    /// <param name="aVersionSpan">Array aus dem die binären Daten entnommen werden sollen</param>
    /// <param name="nStartIndex">Position im Array ab der die Informationen gelesen werden sollen</param>
    public VersionSpan(Byte[] aVersionSpan, Int32 nStartIndex)
    {
      FromArray(aVersionSpan, nStartIndex);
    }

    /// <summary>
    /// Initialisierung einer VersionSpan aus an der aktuellen Position befindlichen, manipulierbaren Bytes.
    /// </summary>
    /// <param name="oStream">Stream aus dem entnommen werden soll.</param>
    public VersionSpan(System.IO.Stream oStream)
    {
      Byte[] aData = new Byte[BinaryLength.Completely];
      // A stream that ends early leaves zeros in the 32-byte buffer; it still passes the length
      // check in FromArray and is decoded as zero bytes.
      Int32 nRead = 0, nCount;
      while ((nRead < aData.Length) && ((nCount = oStream.Read(aData, nRead, aData.Length - nRead)) > 0))
        nRead += nCount;
      FromArray(aData);
    }


    /// <summary>
    /// Setzt die VersionSpanne auf ihren Initialisierungszustand nach VersionSpan();
    /// </summary>
    public void Invalidate()
    {
      // Assigning Version.Empty itself makes IsEmpty true again.
      MinVersion = Version.Empty;
      MaxVersion = Version.Empty;
    }

    /// <summary>
    /// Übernahme der Werte aus dem übergebenenenObjekt.
    /// </summary>
    /// <param name="oVersionSpan">Objekt, dessen Werte übernommen werden sollen</param>
    public void TakeValue(VersionSpan oVersionSpan)
    {
      // Changes the current Version objects in place, after giving an empty span its own copies;
      // this class raises no MinVersion or MaxVersion notification here.
      if (Object.ReferenceEquals(mMinVersion, Version.Empty))
        mMinVersion = new Version(mMinVersion);
      if (Object.ReferenceEquals(mMaxVersion, Version.Empty) || Object.ReferenceEquals(mMaxVersion, mMinVersion))
        mMaxVersion = new Version(mMaxVersion);
      MinVersion.TakeValue(oVersionSpan.MinVersion);
      MaxVersion.TakeValue(oVersionSpan.MaxVersion);
    }

    /// <summary>
    /// Wandelt den VersionSpan in einen lesbare Zeichenkette.
    /// Die beiden Versionen werden durch ein Trennzeichen getrennt.
    /// Trennzeichen = " - ".
    /// Min "2-11-1" Max "2-13-24" werden zu "2-11-1 - 2-13-24".
    /// </summary>
    /// <returns>Lesbare Zeichenkette</returns>
    public override String ToString()
    {
      return MinVersion.ToString() + " - " + MaxVersion.ToString();
    }

    /// <summary>
    /// Gibt die Datenstruktur als Byte-Array aus.
    /// </summary>
    /// <returns>Das zu speichernde Byte-Array.</returns>
    public Byte[] ToArray()
    {
      // FromArray reads MaxVersion at offset 16, so this round-trips only while Version.ToArray
      // yields exactly 16 bytes per version.
      return MinVersion.ToArray().AddArray(MaxVersion.ToArray());
    }

    /// <summary>
    /// Fügt die Daten an der Position 0 des angegebenen Feldes in dieses Objekt ein.
    /// </summary>
    /// <param name="aData">Array aus dem die binären Daten entnommen werden sollen</param>
    public void FromArray(Byte[] aData)
    {
      FromArray(aData, 0);
    }
    /// <summary>
    /// Fügt die Daten an der angegebenen Position in dieses Objekt ein.
    /// </summary>
    public void FromArray(Byte[] aData, Int32 nStartIndex)
    {
      // Only the total length is checked: nStartIndex + 32 bytes must exist, e.g. start 4 needs at
      // least 36. Shorter input throws InvalidDataException before either version changes; a null
      // array throws from Count().
      if(aData.Count() < (nStartIndex + BinaryLength.Completely)) 
        throw new InvalidDataException();

      // The minimum is replaced first; if reading the maximum throws, the span holds the new
      // minimum with the old maximum.
      MinVersion = new Version(aData, nStartIndex);
      MaxVersion = new Version(aData, nStartIndex + BinaryPosition.MaxVersion);
    }

    /// <summary>
    /// Testet, ob die übergebene Versionsnummer 
    /// durch das Objekt abgedeckt wird mit Prüfung der Major-Versionen.
    /// </summary>
    /// <param name="oVersion">Zu testende Versionsnummer</param>
    /// <returns>Vergleichsergebnis</returns>
    public CompareResult IsInMajorRange(Version oVersion)
    {
      // Minor and Release are zeroed on new instances, leaving MinVersion and MaxVersion
      // untouched. Example: span 2-11-1 - 2-13-24 tested with 2-20-5 compares 2-0-0 against 2-0-0
      // - 2-0-0.
      Version oMin = new Version(MinVersion) { Minor = 0, Release = 0 };
      Version oMax = new Version(MaxVersion) { Minor = 0, Release = 0 };

      return (CompareResult)(new Version(oVersion) { Minor = 0, Release = 0 }.IsInRange(oMin, oMax));
    }

    /// <summary>
    /// Testet, ob die übergebene Versionsnummer 
    /// durch das Objekt abgedeckt wird mit Prüfung der Major- und Minor-Versionen.
    /// </summary>
    /// <param name="oVersion">Zu testende Versionsnummer</param>
    /// <returns>Vergleichsergebnis</returns>
    public CompareResult IsInMinorRange(Version oVersion)
    {
      // Only Release is zeroed: 2-12-7 is compared as 2-12-0 against 2-11-0 - 2-13-0.
      Version oMin = new Version(MinVersion) { Release = 0 };
      Version oMax = new Version(MaxVersion) { Release = 0 };

      return (CompareResult)(new Version(oVersion) { Release = 0 }.IsInRange(oMin, oMax));
    }

    /// <summary>
    /// Testet, ob die übergebene Versionsnummer vollständig
    /// durch das Objekt abgedeckt wird.
    /// </summary>
    /// <param name="oVersion">Zu testende Versionsnummer</param>
    /// <returns>Vergleichsergebnis</returns>
    public CompareResult IsInRange(Version oVersion)
    {
      return (CompareResult)oVersion.IsInRange(MinVersion, MaxVersion);
    }
  }
}
