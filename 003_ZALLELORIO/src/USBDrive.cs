/*
 * Looks up a drive letter through WMI and collects the physical disk's hardware data, the volume's
 * file-system data and the USB vendor and product IDs. The constructor checks the letter, then
 * GetDriveInfo follows Win32_LogicalDisk to Win32_DiskPartition to Win32_DiskDrive and rejects any
 * disk whose PNPDeviceID does not start with "USBSTOR". It then takes the serial segment of that
 * PNPDeviceID and scans Win32_USBHub for a device ID ending in that segment, parsing VID and PID
 * from it. GetDriveVidPid repeats the lookup without creating an instance and reports failure as
 * false instead of throwing.
 */
using System;
using System.Globalization;
using System.Management;

namespace ZALLELOR.IO
{
	/// <summary>
	/// All values are read once in the constructor; the setters are private, so an instance does
	/// not follow later changes to the drive.
	/// </summary>
	public class USBDrive
	{
		/// <summary>
		///  Laufwerksbuchstabe ohne folgenden Doppelpunkt.
		/// </summary>
		public char DriveLetter { get; private set; }

		/// <summary>
		///  Laufwerksname mit Doppelpunkt.
		/// </summary>
		public string DriveName
		{
			get { return DriveLetter.ToString() + ":"; }
			// Only the first character is kept, so "E", "E:" and "E:\\" all set the letter 'E'.
			set { DriveLetter = value[0]; }
		}

		/// <summary>
		///  Laufwerkspfad mit Doppelpunkt und Backslash.
		/// </summary>
		public string DrivePath
		{
			get { return DriveLetter.ToString() + ":\\"; }
			set { DriveLetter = value[0]; }
		}

		public string PhysicalPath { get; private set; }

		public string PNPDeviceID { get; private set; }

		/// <summary>
		///  Seriennummer des Geräts aus der PNPDeviceID.
		/// </summary>
		public string SerialNumberDevice
		{
			get
			{
				if (PNPDeviceID is null) return PNPDeviceID;
				string[] aszPNPDeviceID = PNPDeviceID.Split(new[] { '\\', '&' });
				// Splitting on both '\\' and '&' makes the second-to-last piece the serial, e.g.
				// "USBSTOR\\DISK&VEN_A&PROD_B&REV_1\\ABC123&0" gives ABC123.
				return aszPNPDeviceID[aszPNPDeviceID.Length - 2];
			}
		}

		public uint BytesPerSector { get; private set; }

		public string Caption { get; private set; }

		public string FirmwareRevision { get; private set; }

		public string InterfaceType { get; private set; }

		public bool MediaLoaded { get; private set; }

		public string MediaType { get; private set; }

		public string Model { get; private set; }

		public string SystemName { get; private set; }

		public ulong TotalCylinders { get; private set; }

		public uint TotalHeads { get; private set; }

		public ulong TotalSectors { get; private set; }

		public ulong TotalTracks { get; private set; }

		public uint TracksPerCylinder { get; private set; }

		public bool Compressed { get; private set; }

		public string Description { get; private set; }

		public string FileSystem { get; private set; }

		public ulong FreeSpace { get; private set; }

		public ulong Capacity { get; private set; }

		public string VolumeName { get; private set; }

		public string SerialNumberVolume { get; private set; }

		public ushort VID { get; private set; }

		public ushort PID { get; private set; }

		/// <summary>
		///  Initialisiert die Instanz einer <see cref="USBDrive" />-Klasse.
		/// </summary>
		/// <param name="cDriveLetter">Laufwerksbuchstabe ohne folgenden Doppelpunkt.</param>
		public USBDrive(char cDriveLetter)
		{
			// Rejects a non-letter before any WMI query is made.
			if (false == char.IsLetter(cDriveLetter)) throw new Exception($"'{cDriveLetter}' ist kein gültiger Laufwerksbuchstabe.");

			this.DriveLetter = cDriveLetter;
			// Fills every property; throws if the drive is not USBSTOR or no disk data is found.
			GetDriveInfo();
		}

		/// <summary>
		///  Initialisiert die Instanz einer <see cref="USBDrive" />-Klasse.
		/// </summary>
		/// <param name="szDriveName">Laufwerksname. Erster Buchstabe wird als Laufwerksbuchstabe benutzt.</param>
		public USBDrive(string szDriveName) : this(szDriveName[0]) { }


		/// <summary>
		/// Gibt einen leeren String zurück, falls oSource nicht initialisiert wurde.
		/// </summary>
		private string GetValueString(object oSource)
		{
			return null != oSource ? oSource.ToString() : "";
		}

		/// <summary>
		/// Gibt false zurück, falls oSource nicht initialisiert wurde.
		/// </summary>
		private bool GetValueBool(object oSource)
		{
			// A non-null value must be a boxed bool, otherwise the cast throws
			// InvalidCastException.
			return null != oSource && (bool)oSource;
		}

		/// <summary>
		/// Gibt 0 zurück, falls oSource nicht initialisiert wurde.
		/// </summary>
		private uint GetValueUInt(object oSource)
		{
			// Unboxing needs an exact uint; another numeric type throws InvalidCastException.
			return null != oSource ? (uint)oSource : 0;
		}

		/// <summary>
		/// Gibt 0 zurück, falls oSource nicht initialisiert wurde.
		/// </summary>
		private ulong GetValueULong(object oSource)
		{
			return null != oSource ? (ulong)oSource : 0;
		}


		/// <summary>
		///  Prüft und initialisiert das USB-Laufwerk.
		/// </summary>
		private void GetDriveInfo()
		{
			// The WMI key uses DriveName, so the letter 'E' queries DeviceID='E:'.
			var foManagementObject = new System.Management.ManagementObject($"Win32_LogicalDisk.DeviceID='{DriveName}'");
			foreach (System.Management.ManagementObject foManagementObject2 in foManagementObject.GetRelated("Win32_DiskPartition"))
			{
				foreach (System.Management.ManagementObject foManagementObject3 in foManagementObject2.GetRelated("Win32_DiskDrive"))
				{
					string szPNPDeviceID = foManagementObject3["PNPDeviceID"].ToString();
					// Throws on the first related disk that is not USBSTOR, even if other disks
					// were already read.
					if (false == szPNPDeviceID.StartsWith("USBSTOR")) throw new Exception($"{DriveName} ist kein USB-Laufwerk.");

					PNPDeviceID = szPNPDeviceID;

					// Each property has its own try so that a missing or differently typed WMI
					// value keeps its default and the remaining reads still run.
					try { PhysicalPath = foManagementObject3["DeviceID"]?.ToString(); }
					catch { }
					try { BytesPerSector = (uint)foManagementObject3["BytesPerSector"]; }
					catch { }
					try { Caption = foManagementObject3["Caption"]?.ToString(); }
					catch { }
					try { FirmwareRevision = foManagementObject3["FirmwareRevision"]?.ToString(); }
					catch { }
					try { InterfaceType = foManagementObject3["InterfaceType"]?.ToString(); }
					catch { }
					try { MediaLoaded = (bool)foManagementObject3["MediaLoaded"]; }
					catch { }
					try { MediaType = foManagementObject3["MediaType"]?.ToString(); }
					catch { }
					try { Model = foManagementObject3["Model"]?.ToString(); }
					catch { }
					try { SystemName = foManagementObject3["SystemName"]?.ToString(); }
					catch { }
					try { TotalCylinders = (ulong)foManagementObject3["TotalCylinders"]; }
					catch { }
					try { TotalHeads = (uint)foManagementObject3["TotalHeads"]; }
					catch { }
					try { TotalSectors = (ulong)foManagementObject3["TotalSectors"]; }
					catch { }
					try { TotalTracks = (ulong)foManagementObject3["TotalTracks"]; }
					catch { }
					try { TracksPerCylinder = (uint)foManagementObject3["TracksPerCylinder"]; }
					catch { }
					// Volume properties come from the logical disk object, not from the disk
					// drive, so every pass of the loop reads the same values.
					try { Compressed = (bool)foManagementObject["Compressed"]; }
					catch { }
					try { Description = foManagementObject["Description"]?.ToString(); }
					catch { }
					try { FileSystem = foManagementObject["FileSystem"]?.ToString(); }
					catch { }
					try { FreeSpace = (ulong)foManagementObject["FreeSpace"]; }
					catch { }
					try { Capacity = (ulong)foManagementObject["Size"]; }
					catch { }
					try { VolumeName = foManagementObject["VolumeName"]?.ToString(); }
					catch { }
					try { SerialNumberVolume = foManagementObject["VolumeSerialNumber"]?.ToString(); }
					catch { }
				}
			}

			// When no partition or disk drive was related, PNPDeviceID stays null,
			// SerialNumberDevice is null and construction fails here.
			if (SerialNumberDevice is null) throw new Exception($"Die Informationen zum Laufwerk {DriveName} konnten nicht erstellt werden.");

			var foManagementObjectSearcher = new System.Management.ManagementObjectSearcher("root\\CIMV2", "Select * from Win32_USBHub");
			foreach (ManagementObject foManagementObject2 in foManagementObjectSearcher.Get())
			{
				var oDeviceID = foManagementObject2["DeviceID"];
				if (oDeviceID is object)
				{
					string szDeviceID = oDeviceID.ToString();
					string[] aszSplit = szDeviceID.Split(new[] { '\\' });
					// Compares the serial with the last backslash segment, e.g.
					// "USB\\VID_1234&PID_5678\\ABC123" yields ABC123.
					if (SerialNumberDevice == aszSplit[aszSplit.Length - 1])
					{
						int iPos = szDeviceID.IndexOf("VID_");
						if (0 <= iPos)
						{
							iPos += 4;
							// The four hex digits after "VID_" are parsed, e.g. "1234" becomes
							// 0x1234 = 4660.
							VID = ushort.Parse(szDeviceID.Substring(iPos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
							iPos += 4;
							// PID is only searched after the VID digits, so it must follow the VID
							// in the ID.
							iPos = szDeviceID.IndexOf("PID_", iPos);
							if (0 <= iPos)
							{
								iPos += 4;
								PID = ushort.Parse(szDeviceID.Substring(iPos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
								// Stops only once a PID is parsed; a match without PID keeps
								// scanning, and a later match can overwrite VID.
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		///  Prüft und ermittelt VID, PID des USB-Laufwerks.
		/// </summary>
		/// <param name="szDriveName">Laufwerksname, ein folgender Backslash wird entfernt.</param>
		/// <param name="wVID">Ermittelte Hersteller-ID.</param>
		/// <param name="wPID">Ermittelte Produkt-ID.</param>
		/// <returns>true, wenn VID und PID ermittelt wurden, ansonsten false.</returns>
		public static bool GetDriveVidPid(string szDriveName, ref ushort wVID, ref ushort wPID)
		{
			// Returns false unless both IDs are found; the ref arguments keep their values on
			// early failure.
			bool bRet = false;
			string szSerialNumberDevice = null;

			// A trailing backslash is trimmed so that "E:\\" becomes the WMI key "E:".
			var foManagementObject = new ManagementObject($"Win32_LogicalDisk.DeviceID='{szDriveName.TrimEnd('\\')}'");
			foreach (ManagementObject foManagementObject2 in foManagementObject.GetRelated("Win32_DiskPartition"))
			{
				foreach (ManagementObject foManagementObject3 in foManagementObject2.GetRelated("Win32_DiskDrive"))
				{
					string szPNPDeviceID = foManagementObject3["PNPDeviceID"].ToString();
					// A non-USB disk ends the method with false instead of throwing, unlike the
					// constructor.
					if (false == szPNPDeviceID.StartsWith("USBSTOR")) return bRet;
					string[] aszPNPDeviceID = szPNPDeviceID.Split(new[] { '\\', '&' });
					// If several disks are related, the last one's serial is used.
					szSerialNumberDevice = aszPNPDeviceID[aszPNPDeviceID.Length - 2];
				}
			}

			// Without a serial there is nothing to match against the hubs, so false is returned.
			if (false == (szSerialNumberDevice is null))
			{
				var foManagementObjectSearcher = new ManagementObjectSearcher("root\\CIMV2", "Select * from Win32_USBHub");
				foreach (ManagementObject foManagementObject2 in foManagementObjectSearcher.Get())
				{
					var oDeviceID = foManagementObject2["DeviceID"];
					if (oDeviceID is object)
					{
						string szDeviceID = oDeviceID.ToString();
						string[] aszSplit = szDeviceID.Split(new char[] { '\\' });
						if (szSerialNumberDevice == aszSplit[aszSplit.Length - 1])
						{
							int iPos = szDeviceID.IndexOf("VID_");
							if (0 <= iPos)
							{
								iPos += 4;
								// wVID is written before the PID is found, so it can change even
								// when the method returns false.
								wVID = ushort.Parse(szDeviceID.Substring(iPos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
								iPos += 4;
								iPos = szDeviceID.IndexOf("PID_", iPos);
								if (0 <= iPos)
								{
									iPos += 4;
									wPID = ushort.Parse(szDeviceID.Substring(iPos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
									// Set only after both IDs were parsed from the same hub entry.
									bRet = true;
									break;
								}
							}
						}
					}
				}
			}
			return bRet;
		}
	}
}
