using System;
using System.IO;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using ZALLELOR.Extensions;

namespace RalleRex.Data
{
	/// <summary>
	/// Datei im Zusammenhang mit der TORRERO-Bridge.
	/// </summary>
	[Serializable]
	[System.Diagnostics.DebuggerDisplay("Datei: {Name,nq} (Count = {Entrys.Count})", Type = "{GetType().Name,nq}")]
	public sealed class BinFile : INotifyPropertyChanged
	{
		#region Methoden
		/// <summary>
		/// Löst das Component-Model Interface aus
		/// </summary>
		/// <param name="szPropertyName">Property welche geändert wurde</param>
		public void NotifyPropertyChanged(String szPropertyName)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(szPropertyName));
		}
		#endregion

		#region Properties / Felder
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private UInt16 mRequestIndex;
		/// <summary>
		/// Aktuelle Blockadresse beim Lesen einer Datei
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		internal UInt16 RequestIndex
		{
			get { return this.mRequestIndex; }
			set
			{
				this.mRequestIndex = value;
				// Raised on every assignment, including an unchanged index.
				this.NotifyPropertyChanged(nameof(RequestIndex));
			}
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private UInt32 mHandle;
		/// <summary>
		/// Referenz welche über den TorreRoRead Vorgang an den Anwendenden Thread zurückgegeben wird
		/// zur erkennung welche Information sich dahinter verbirgt.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public UInt32 Handle
		{
			get { return this.mHandle; }
			// Unlike RequestIndex and RawData, setting Handle raises no change notification.
			internal set { this.mHandle = value; }
		}

		/// <summary>
		/// Flag der angibt, ob überhaupt Daten gelesen wurden.
		/// </summary>
		public bool IsDataRead { get { return (this.RawData.Length != 0); } }

		/// <summary>
		/// Starts as an empty array, not null, so IsDataRead reports false until data is assigned.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private Byte[] mRawData = new Byte[0];
		/// <summary>
		/// Kopie der originalen Binärdaten
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public Byte[] RawData
		{
			get { return this.mRawData; }
			internal set
			{
				// Notifies on every assignment, even when the same array is set again.
				this.mRawData = value;
				this.NotifyPropertyChanged(nameof(RawData));
			}
		}
		#endregion
		#region Ereignisse
		/// <summary>
		/// Ein Property der Datei hat sich geändert
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

		#region Konstruktor
		/// <summary>
		/// Leaves RawData empty, so IsDataRead is false until data is assigned.
		/// </summary>
		internal BinFile()
		{

		}

		/// <summary>
		/// Erstellt einen Neuen Eintrag auf Basis eines Datenstromes
		/// </summary>
		/// <param name="oStream">Datenstrom</param>
		public BinFile(Stream oStream)
		{
			// Rewinds first so the whole stream is read wherever the caller left it. The stream
			// must be seekable, and disposing the reader also closes it, so the caller cannot
			// reuse it.
			oStream.Position = 0;
			using (var oBinary = new BinaryReader(oStream))
				this.RawData = oBinary.ReadBytes((Int32)oStream.Length);
		}
		#endregion

		/// <summary>
		/// Gibt die Datei-Informationen des Lesevorgangs zurück.
		/// </summary>
		/// <returns>Datei-Informationen</returns>
		public byte[] GetFileInfo()
		{
			return new byte[0];
		}

		#region Operatoren
		/// <summary>
		/// Prüft ob der aktuelle Block dem anderen Block entspricht
		/// falls aktuelle Block keine Daten enthält Exception.
		/// </summary>
		internal bool IsEqually(BinFile oReadFile)
		{
			// An empty file on either side throws instead of comparing, so two empty files are
			// never reported as equal.
			if (!this.IsDataRead || !oReadFile.IsDataRead)
				throw new System.IO.IOException("Die Datei enthält keine Daten für den Vergleich.");
			return this.RawData.CompareArray(oReadFile.RawData);
		}
		#endregion
	}
}
