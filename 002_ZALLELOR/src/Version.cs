using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using ZALLELOR.Extensions;

namespace ZALLELOR
{
	/// <summary>
	/// This is a customer version.
	/// It contains the Product name (up to 8 characters), Major, Minor, Release and a additional
	/// 4 byte field for customer purposes. There are also methods to compare to version
	/// structures. 
	/// </summary>
	[Serializable]
	public class Version : INotifyPropertyChanged
	{
		#region Property Changed
		/// <summary>
		///  Occurring if set any property.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Notify all listeners (e.g. the GUI) about a changed property.
		/// </summary>
		private void NotifyPropertyChanged(string szPropertyName)
		{
			// only send the changed event if any event listener wants it
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(szPropertyName));
			}
		}
		#endregion // Property Changed

		public static Version Empty = new Version();

		#region Property

		private uint mnMajor;
		private uint mnMinor;
		private uint mnRelease;
		private string mszProduct = "";
		private string mszCustomer = "";

		public uint Major
		{
			get { return mnMajor; }
			set { mnMajor = value; NotifyPropertyChanged("Major"); }
		}
		public uint Minor
		{
			get { return mnMinor; }
			set { mnMinor = value; NotifyPropertyChanged("Minor"); }
		}
		public uint Release
		{
			get { return mnRelease; }
			set { mnRelease = value; NotifyPropertyChanged("Release"); }
		}
		public string Product
		{
			get { return mszProduct; }
			set { mszProduct = value; NotifyPropertyChanged("Product"); }
		}
		public string Customer
		{
			get { return mszCustomer; }
			set { mszCustomer = value; NotifyPropertyChanged("Customer"); }
		}
		public byte[] Binary
		{
			get { return ToArray(); }
			// FromArray raises its own notifications for each field in addition to "Binary".
			set { FromArray(value); NotifyPropertyChanged("Binary");  }
		}
		#endregion // Property

		#region Constructors/Destructors
		/// <summary>
		///  The structure constructor.
		///  Invalidates the version
		/// </summary>
		/// <return>none</return>
		public Version()
		{
			Invalidate();
		}

		public Version(string szVersion)
		{
			FromString(szVersion);
		}

		public Version(Version oVersion)
		{
			TakeValue(oVersion);
		}

		public Version(byte[] aVersion)
			: this(aVersion, 0)
		{
		}

		public Version(byte[] aVersion, int nStartIndex)
		{
			Binary = aVersion.SubArray(nStartIndex, BinaryLength.Completely);
		}

		public Version(System.IO.Stream oStream)
		{
			byte[] aVersion = new byte[BinaryLength.Completely];
			// Read may return fewer bytes than requested, so it is repeated until the record is
			// complete or the stream ends. Any bytes not read stay zero and decode as zero or empty.
			int nOffset = 0;
			int nRead;
			while (nOffset < aVersion.Length && (nRead = oStream.Read( aVersion, nOffset, aVersion.Length - nOffset)) > 0)
			{
				nOffset += nRead;
			}
			FromArray(aVersion);
		}

		public Version(uint nMajor, uint nMinor, uint nRelease, string szProduct, string szCustomer)
		{
			Invalidate();
			Major = nMajor;
			Minor = nMinor;
			Release = nRelease;
			Product = szProduct;
			Customer = szCustomer;
		}
		#endregion // Constructors/Destructors

		#region Methods
		/// <summary>
		/// Invalidates the version.
		/// </summary>
		public void Invalidate()
		{
			Major    = 0;
			Minor    = 0;
			Release  = 0;
			Product  = "";
			Customer = "";
		}

		#region TakeValue
		/// <summary>
		/// Takes Version over.
		/// </summary>
		public void TakeValue(Version oVersion)
		{
			Major     = oVersion.Major;
			Minor     = oVersion.Minor;
			Release   = oVersion.Release;
			Product   = oVersion.Product;
			Customer  = oVersion.Customer;
		}
#endregion // TakeValue
		#region String Methodes
		/// <summary>
		/// Generates the version string for the version address.
		/// </summary>
		/// <return>the formated version string</return>
		public override string ToString()
		{
			// Example: Product "ABC", 1, 2, 3, Customer "XY" gives "ABC 1.2.3 XY". FromString
			// splits on spaces and dots, so this only parses back when Product and Customer
			// contain neither, and Product is not empty.
			string szVersion = Product + " " + Major.ToString() + "." + Minor.ToString() + '.' + Release.ToString();
			if (Customer.Length != 0)
			{
				szVersion = szVersion + ' ' + Customer;
			}
			return szVersion;
		}

		/// <summary>
		/// Convert a string to version.
		/// If the string don't have 4 or 5 token's (Product, Major, Minor, Release, Cuustomer) nothing changed.
		/// </summary>
		/// <return>none</return>
		/// <param name="szVersion">from this string</param>
		public void FromString(string szVersion)
		{
			// Empty tokens are dropped, so repeated separators count once. Any count other than 4
			// or 5 leaves every field as it was.
			var aszSplit = szVersion.Split(new[]{' ', '.'}, StringSplitOptions.RemoveEmptyEntries);
			if (aszSplit.Count() >= 4 && aszSplit.Count() <= 5)
			{
				try
				{
					Product  = aszSplit[0];
					Major    = uint.Parse(aszSplit[1]);
					Minor    = uint.Parse(aszSplit[2]);
					Release  = uint.Parse(aszSplit[3]);
					// With only 4 tokens, Customer keeps its previous value.
					if (aszSplit.Count() == 5)
					{
						Customer = aszSplit[4];
					}
				}
				catch (Exception)
				{
				}
			}
		}
		#endregion // String Methodes

		#region ByteArray Methodes

		/// <summary>
		/// The method set al uint value to the data array.
		/// </summary>
		/// <remarks>
		/// Minimum array size is nPosion + nLength
		/// </remarks>
		/// <return>none</return>
		/// <param name="nValue">copy this value to the data array.</param>
		/// <param name="aData">in this array the value are added. It is modified.</param>
		/// <param name="nPosition">to that position (if more data then array size, data ignored).</param>
		/// <param name="nLength">copy only this amount of bytes.</param>
		private void SetUIntValue(uint nValue, byte[] aData, int nPosition, int nLength)
		{
			if (aData.Count() >= nPosition + nLength)
			{
				// GetBytes follows the machine byte order. Only the first nLength bytes are
				// copied, and GetUIntValue reads them back as low byte first.
				byte[] abySource = BitConverter.GetBytes(nValue);

				for (int nIndex = 0 ; nIndex < nLength; nIndex++)
				{
					aData.SetValue(abySource[nIndex], (nPosition + nIndex));
				}
			}
		}

		/// <summary>
		/// The method get al uint value from the data array. The array index computed from nPosition and nLength.
		/// </summary>
		/// <remarks>
		/// If more length demanded than data are, only the available data receipt.
		/// </remarks>
		/// <return>the uint value from the array</return>
		/// <param name="aData">from and in this array the value using.</param>
		/// <param name="nPosition">the value start at this byte position in the data array.</param>
		/// <param name="nLength">the amount of bytes.</param>
		private UInt32 GetUIntValue(byte[] aData, int nPosition, int nLength)
		{
			UInt32 nValue = 0;

			// A request past the end is shortened to the bytes available instead of failing.
			if (aData.Count() < nPosition + nLength) { nLength = aData.Count() - nPosition; }

			if (aData.Count() >= nPosition + nLength)
			{
				// Walks from the last byte to the first, so bytes {0x34, 0x12} give 0x1234 = 4660.
				for (int nIndex = nLength; --nIndex >= 0; )
				{
					nValue <<= 8;
					nValue += aData[(nPosition + nIndex)];
				}
			}

			return nValue;
		}
		#endregion // ByteArray Methodes

		#region ToArray
		/// <summary>
		/// The method convert the binary info to a byte array.
		/// Create a array of the size BinaryLength.Completely.
		/// The conversion is a simply bit by bit copy from the data structure to the array.
		/// </summary>
		/// <return>the array with the version info (BinaryLength.Completely length)</return>
		public byte[] ToArray()
		{
			// Layout of the 16-byte record: product 0..7, major 8, minor 9, release 10..11,
			// customer 12..15. Bytes not written stay zero.
			byte[] aData = new byte[BinaryLength.Completely];
			var oEncoding = new System.Text.ASCIIEncoding();
			try
			{
				// Product is cut to 8 characters and Customer to 4. ASCIIEncoding replaces
				// non-ASCII characters with '?'.
				int nSize = Math.Min(BinaryLength.ProductName, Product.Length);
				oEncoding.GetBytes(Product, 0, nSize, aData, BinaryPosition.ProductName);
				
				nSize = Math.Min(BinaryLength.Customer, Customer.Length);
				oEncoding.GetBytes(Customer, 0, nSize, aData, BinaryPosition.Customer);
				
				// Only the low bytes of each number are kept. Major 300 (0x12C) is stored as 0x2C
				// = 44, and Release 70000 as 70000 - 65536 = 4464.
				SetUIntValue(Major  , aData, BinaryPosition.Major, BinaryLength.Major);
				SetUIntValue(Minor  , aData, BinaryPosition.Minor, BinaryLength.Minor);
				SetUIntValue(Release, aData, BinaryPosition.Release, BinaryLength.Release);
			}
			catch (Exception)
			{
			}
			return aData;
		}
		#endregion // ToArray

		#region FromArray
		/// <summary>
		/// The method bit copy all data from a array of the size BinaryLength.Completely to the data structure.
		/// </summary>
		/// <return>the result of data converted (all data copied to the structure)</return>
		public bool FromArray(byte[] aData)
		{
			// Shorter input returns false and leaves all fields unchanged. Bytes beyond 16 are
			// ignored.
			if (aData.Count() < BinaryLength.Completely)
			{
				return false;
			}

			var oEncoding = new System.Text.ASCIIEncoding();

			Major   = GetUIntValue(aData, BinaryPosition.Major  , BinaryLength.Major  );
			Minor   = GetUIntValue(aData, BinaryPosition.Minor  , BinaryLength.Minor  );
			Release = GetUIntValue(aData, BinaryPosition.Release, BinaryLength.Release);
			// Zero padding written by ToArray is trimmed, so "ABC" comes back as "ABC" and not as
			// 8 characters.
			Product = oEncoding.GetString(aData, BinaryPosition.ProductName, BinaryLength.ProductName).TrimEnd(new char[]{(char)0});
			Customer= oEncoding.GetString(aData, BinaryPosition.Customer   , BinaryLength.Customer   ).TrimEnd(new char[]{(char)0});
			return true;
		}

		#endregion // FromArray

		#endregion // Methods

		#region operator
		public static explicit operator string(Version oVersion)
		{
			return oVersion.ToString();
		}

		public static explicit operator byte[](Version oVersion)
		{
			return oVersion.ToArray();
		}

		public static explicit operator Version(string szVersion)
		{
			var oVersion = new Version(szVersion);
			return oVersion;
		}

		public bool IsEmpty()
		{
			// True only when all numbers are zero and both strings are empty.
			return Compare(Empty)==CompareResult.Equally;
		}

		/// <summary>
		/// Both bounds are inclusive. A bound string that does not parse leaves that bound at 0.0.0
		/// with an empty product.
		/// </summary>
		public bool IsInRange(string szMinVersion, string szMaxVersion)
		{
			var oMinVersion = new Version(szMinVersion);
			var oMaxVersion = new Version(szMaxVersion);

			return oMinVersion <= this && this <= oMaxVersion;
		}

		public bool IsInRange(Version oMinVersion, Version oMaxVersion)
		{
			return oMinVersion <= this && this <= oMaxVersion;
		}

		#region Compare
		/// <summary>
		/// Compare two versions only Product, Major.   
		/// </summary>
		/// <return>1 if this bigger oVersion 0 equally -1 if this lower oVersion</return>
		/// <param name="oVersion">to compare</param>
		public CompareResult MajorCompare(Version oVersion)
		{
			var eCompare = CompareResult.Equally;

			eCompare = (CompareResult)Product.CompareTo(oVersion.Product);
			if (CompareResult.Equally != eCompare) return eCompare;

			if      (Major > oVersion.Major) return CompareResult.Bigger;
			else if (Major < oVersion.Major) return CompareResult.Lower;

			return eCompare;
		}

		/// <summary>
		/// Compare two versions only Product, Major and Minor.   
		/// </summary>
		/// <return>1 if this bigger oVersion 0 equally -1 if this lower oVersion</return>
		/// <param name="oVersion">to compare</param>
		public CompareResult MinorCompare(Version oVersion)
		{
			var eCompare = MajorCompare(oVersion);
			if (CompareResult.Equally != eCompare) return eCompare;

			if      (Minor > oVersion.Minor) return CompareResult.Bigger;
			else if (Minor < oVersion.Minor) return CompareResult.Lower;

			return eCompare;
		}

		/// <summary>
		/// Compare two versions.   
		/// </summary>
		/// <return>1 if this bigger oVersion 0 equally -1 if this lower oVersion</return>
		/// <param name="oVersion">to compare</param>
		public CompareResult Compare(Version oVersion)
		{
			// Order of precedence: Product, Major, Minor, Release, Customer. Product and Customer
			// use string.CompareTo, which is culture-sensitive.
			var eCompare = MinorCompare(oVersion);
			if (CompareResult.Equally != eCompare) return eCompare;

			if      (Release > oVersion.Release) return CompareResult.Bigger;
			else if (Release < oVersion.Release) return CompareResult.Lower;

			return (CompareResult)Customer.CompareTo(oVersion.Customer);
		}

		/// <summary>
		/// Equals and GetHashCode keep reference identity. Value equality is available only through
		/// == and Compare.
		/// </summary>
		public override bool Equals(object o)
		{
			return base.Equals(o);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static bool operator ==(Version a, Version b)
		{
			if (System.Object.ReferenceEquals(a,null)) return System.Object.ReferenceEquals(b, null);
			else if(System.Object.ReferenceEquals(b,null)) return false;
			else return a.Compare(b) == 0; 
		}

		public static bool operator !=(Version a, Version b)
		{
			return !(a == b);
		}

		public static bool operator <(Version a, Version b)
		{
			// These operators test only the sign of Compare, so any negative or positive string
			// result counts.
			return 0 > a.Compare(b); 
		}

		public static bool operator >(Version a, Version b)
		{
			return 0 < a.Compare(b); 
		}

		public static bool operator <=(Version a, Version b)
		{
			return 0 >= a.Compare(b); 
		}

		public static bool operator >=(Version a, Version b)
		{
			return 0 <= a.Compare(b); 
		}

		#endregion Compare
		#endregion operator

		#region Additional classes
		///<summary> The class VersionBinaryLength only for code readable definitions a the size of binary data parts.</summary>
		public class BinaryLength
		{
			///<summary>The length of the product name in binary data the array .</summary>
			public const int ProductName = 8;
			///<summary>The length of the major version number in binary data.</summary>
			public const int Major = 1;
			///<summary>The length of the minor version number in binary data.</summary>
			public const int Minor = 1;
			///<summary>The length of the release version number in binary data.</summary>
			public const int Release = 2;
			///<summary>The length of the customer name in binary data.</summary>
			public const int Customer = 4;
			///<summary>The length of the version in binary data.</summary>
			public const int Completely = (ProductName + Major + Minor + Release + Customer);
		}
		public class BinaryPosition
		{
			///<summary>The postion of the product name in binary stream.</summary>
			public const int ProductName = 0;
			///<summary>The postion of the major version number in binary stream.</summary>
			public const int Major = ProductName + BinaryLength.ProductName;
			///<summary>The postion of the minor version number in binary stream.</summary>
			public const int Minor = Major + BinaryLength.Major;
			///<summary>The postion of the release version number in binary stream.</summary>
			public const int Release = Minor + BinaryLength.Minor;
			///<summary>The postion of the customer name in binary stream.</summary>
			public const int Customer = Release + BinaryLength.Release;
		}
	}
	#endregion Additional classes
}
