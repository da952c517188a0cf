/*
 * Writes a device's data to a stream as a series of sectors, after a 16-byte version header. The
 * device-level Write locks the device interface and swaps the device culture for the writer's. It
 * then runs fixed steps in order: extended info, value infos, string groups, settings, records,
 * statistics and optional long-term logs. Each step returns the exceptions it caught, and with
 * SkipErrorAndContinue true the failures are gathered and writing goes on. Progress goes to an
 * optional Status shared by all steps, and the single-record and single-statistic overloads write
 * a header plus one sector with no device.
 */
using ZALLELOR;
using ZALLELOR.GUI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Data = RalleRex.Data;
using Strings = RalleRex.Strings;

namespace RalleRex.IO
{
	public sealed class PriWriter : SectorWriter
	{
		/// <summary>
		/// Passed unchanged to the device's SetCulture during Write, so a null from the constructor
		/// default is forwarded as null.
		/// </summary>
		public CultureInfo Culture { get; private set; }

		public WaitStatus Status { get; set; }
		public bool ReadInToDeviceCache { get; set; } = false;
		public bool SkipErrorAndContinue { get; set; } = true;

		/// <summary>
		/// Only the settings tree is written with OptionInternal; every other sector uses
		/// OptionPublic.
		/// </summary>
		public SectorOption OptionInternal = SectorOption.DefaultInternal;
		public SectorOption OptionPublic = SectorOption.DefaultPublic;

		public PriWriter(Stream oStream, CultureInfo oCulture = null)
			: base(oStream)
		{
			Culture = oCulture;
		}

		/// <summary>
		/// Also resets Index to 0, so each counted step reports from a fresh start; the steps call
		/// it with 0 in their finally blocks to clear progress.
		/// </summary>
		private void SetStatusCount(int nCount)
		{
			if (Status != null)
			{
				Status.Index = 0;
				Status.Count = nCount;
			}
		}

		private void SetStatusIndex(int nIndex)
		{
			if (Status != null)
				Status.Index = nIndex;
		}

		private void IncStatusIndex()
		{
			if (Status != null)
				Status.Index = Status.Index + 1;
		}

		private void SetStatusStepName(string szStepName)
		{
			if (Status != null)
				Status.StepName = szStepName;
		}


		/// <summary>
		/// If the device is null or LockInterface(-1) returns false, nothing is written, not even
		/// the header, and an empty array is returned.
		/// </summary>
		public Exception[] Write(UdsDevice oDevice, PriExtendedInfo oInfoExt)
		{
			var oExceptions = new List<Exception>();
			if ((oDevice != null) && (oDevice.LockInterface(-1) == true))
			{
				System.Globalization.CultureInfo oOldInterfaceCultureInfo = null;
				try
				{
					var oVersion = new ZALLELOR.Version("PSTUDSAT 1.0.0 PRI");
					// The header must precede every sector, so it is written before any device
					// read can fail.
					BaseStream.Write(oVersion.Binary, 0, 16);

					// The previous culture is kept so the finally block can restore it; a failing
					// restore is swallowed so ReleaseInterface still runs.
					oOldInterfaceCultureInfo = oDevice.GetCulture();
					oDevice.SetCulture(Culture);

					SetStatusStepName(Strings.Global.PriCreateFirstStatus);
					oExceptions.AddRange(WritePriInformation(oInfoExt));
					oExceptions.AddRange(WriteGlobalByTypeization(oDevice));
					oExceptions.AddRange(WriteGlobalByText(oDevice));
					oExceptions.AddRange(WriteConfiguration(oDevice));
					oExceptions.AddRange(WriteRecords(oDevice));
					oExceptions.AddRange(WriteStatistics(oDevice));
					oExceptions.AddRange(WriteLongTermLog(oDevice, oInfoExt));
				}
				finally
				{
					try
					{
						oDevice?.SetCulture(oOldInterfaceCultureInfo);
					}
					catch
					{
					}

					oDevice?.ReleaseInterface();
				}
			}
			var oRet = oExceptions.ToArray();
			// When any step failed, the collected exceptions are appended as one last public
			// content sector, after the device has been released.
			if(oRet.Length>0)
				WriteSector( Sector.CreateContentSector(oExceptions.ToArray(), OptionPublic) );
			return oRet;
		}

		private Exception[] WritePriInformation(PriExtendedInfo oInfoExt)
		{
			var oExceptions = new List<Exception>();

			try
			{
				SetStatusStepName(Strings.Global.PriCreateWriteInfos);

				WriteSector(Sector.CreateContentSector(oInfoExt,OptionPublic));
			}
			catch (Exception ex)
			{
				// With SkipErrorAndContinue false, the exception leaves Write, but Write's finally
				// still restores the culture and releases the interface.
				if (!SkipErrorAndContinue)
					throw;
				oExceptions.Add(ex);
			}

			return oExceptions.ToArray();
		}

		private Exception[] WriteGlobalByTypeization(UdsDevice oDevice)
		{
			var oExceptions = new List<Exception>();

			try
			{
				SetStatusStepName(Strings.Global.PriCreateReadDevPass);
				Data.ValueInfos oValueInfos = oDevice.ReadValueInfos(ReadInToDeviceCache);
				WriteSector(Sector.CreateLogicalSector(oValueInfos,OptionPublic));
			}
			catch (Exception ex)
			{
				if (!SkipErrorAndContinue)
					throw ex;
				oExceptions.Add(ex);
			}

			return oExceptions.ToArray();
		}

		private Exception[] WriteGlobalByText(UdsDevice oDevice)
		{
			var oExceptions = new List<Exception>();
			try
			{
				SetStatusStepName(Strings.Global.PriCreateReadDevInfo);

				var oGroups = oDevice.ReadStringGroups(ReadInToDeviceCache);
				WriteSector(Sector.CreateLogicalSector(oGroups, OptionPublic));
			}
			catch (Exception ex)
			{
				if (!SkipErrorAndContinue)
					throw ex;
				oExceptions.Add(ex);
			}

			return oExceptions.ToArray();
		}

		private Exception[] WriteConfiguration(UdsDevice oDevice)
		{
			var oExceptions = new List<Exception>();
			try
			{
				SetStatusStepName(Strings.Global.PriCreateReadDevConfig);
				var oSettingList = oDevice.ReadSettingList(ReadInToDeviceCache);
				// Setting the count makes IncStatusIndex report 1 through Count while the settings
				// are read.
				SetStatusCount(oSettingList.Count);

				foreach (Data.Setting oSetting in oSettingList)
				{
					IncStatusIndex();
					oDevice.ReadProperties(oSetting);
					oDevice.ReadValues(oSetting);
				}

				// All settings go into one sector built as a tree, written only after every
				// setting is read, so one failing read drops the whole sector.
				WriteSector(Sector.CreateLogicalSector(Data.Setting.ListToTree(oSettingList), OptionInternal));
			}
			catch (Exception ex)
			{
				if (!SkipErrorAndContinue)
					throw ex;
				oExceptions.Add(ex);
			}
			finally
			{
				SetStatusCount(0);
			}
			return oExceptions.ToArray();
		}

		private Exception[] WriteRecords(UdsDevice oDevice)
		{
			var oExceptions = new List<Exception>();
			try
			{
				SetStatusStepName(Strings.Global.PriCreateReadRecords);
				var oRecordList = oDevice.ReadRecordInfos(ReadInToDeviceCache);
				SetStatusCount(oRecordList.Count);
				// Each record has its own try, so a failing record is logged and the loop moves
				// on; with 5 records where the third fails, 4 sectors and one exception result.
				// The outer catch covers failure to read the record list itself.
				foreach (Data.Record oRecord in oRecordList)
				{
					try
					{
						IncStatusIndex();
						oDevice.ReadRecordData(oRecord);
						// Raw data is interpreted before the sector is built, so the sector holds
						// the interpreted record.
						oRecord.InterpretRawData(null, null);
						WriteSector(Sector.CreateLogicalSector(oRecord, OptionPublic));
					}
					catch (Exception ex)
					{
						if (!SkipErrorAndContinue)
							throw ex;
						oExceptions.Add(ex);
					}
				}
			}
			catch (Exception ex)
			{
				if (!SkipErrorAndContinue)
					throw ex;
				oExceptions.Add(ex);
			}
			finally
			{
				SetStatusCount(0);
			}
			return oExceptions.ToArray();
		}

		private Exception[] WriteStatistics(UdsDevice oDevice)
		{
			var oExceptions = new List<Exception>();
			try
			{
				SetStatusStepName(Strings.Global.PriCreateReadStatistics);
				var oStatisticList = oDevice.ReadStatisticInfos(ReadInToDeviceCache);
				SetStatusCount(oStatisticList.Count);
				// Follows the same per-item pattern as records: one sector per statistic, and a
				// failure skips only that statistic.
				foreach (Data.Statistic oStatistic in oStatisticList)
				{
					try
					{
						IncStatusIndex();
						oDevice.ReadStatisticData(oStatistic);
						oStatistic.InterpretRawData();
						WriteSector(Sector.CreateLogicalSector(oStatistic,OptionPublic));
					}
					catch (Exception ex)
					{
						if (!SkipErrorAndContinue)
							throw ex;
						oExceptions.Add(ex);
					}
				}
			}
			catch (Exception ex)
			{
				if (!SkipErrorAndContinue)
					throw ex;
				oExceptions.Add(ex);
			}
			finally
			{
				SetStatusCount(0);
			}
			return oExceptions.ToArray();
		}

		private Exception[] WriteLongTermLog(UdsDevice oDevice, PriExtendedInfo oInfoExt)
		{
			var oExceptions = new List<Exception>();
			try
			{
				// When long-term logs are not included, this step writes nothing and leaves the
				// status untouched.
				if (oInfoExt.LtlIncluded)
				{
					SetStatusStepName(Strings.Global.PriCreateReadLtl);
					var oLtlList = oDevice.ReadLongTermLogInfos(ReadInToDeviceCache);
					SetStatusCount(oLtlList.Count);
					foreach (Data.LongTermLog oLtl in oLtlList)
					{
						try
						{
							IncStatusIndex();
							oDevice.ReadLongTermLogData(oLtl);
							// An empty read is turned into an error, so no empty log sector is
							// written and the failure is collected like any other.
							if (oLtl.RawData.Length == 0)
								throw new InvalidDataException(Strings.IOError.LTLReadLength0);
							// Logs are stored as content sectors, unlike the logical sectors used
							// for records and statistics.
							WriteSector(Sector.CreateContentSector(oLtl,OptionPublic));
						}
						catch (Exception ex)
						{
							if (!SkipErrorAndContinue)
								throw ex;
							oExceptions.Add(ex);
						}
					}
				}
			}
			catch (Exception ex)
			{
				if (!SkipErrorAndContinue)
					throw ex;
				oExceptions.Add(ex);
			}
			finally
			{
				SetStatusCount(0);
			}
			return oExceptions.ToArray();
		}

		/// <summary>
		/// Builds a complete standalone stream for one record; there is no error collection here,
		/// so exceptions reach the caller.
		/// </summary>
		public void Write(RalleRex.Data.Record oRecord)
		{
			var oVersion = new ZALLELOR.Version("PSTUDSAT 1.0.0 PRI");
			BaseStream.Write(oVersion.Binary, 0, 16);
			// Interpretation is skipped when already done, so a record interpreted earlier is not
			// processed twice.
			if (!oRecord.IsDataInterpreted)
				oRecord.InterpretRawData(null, null);
			WriteSector(Sector.CreateLogicalSector(oRecord, OptionPublic));
		}

		public void Write(RalleRex.Data.Statistic oStatistic)
		{
			var oVersion = new ZALLELOR.Version("PSTUDSAT 1.0.0 PRI");
			BaseStream.Write(oVersion.Binary, 0, 16);
			if (!oStatistic.IsDataInterpreted)
				oStatistic.InterpretRawData();
			WriteSector(Sector.CreateLogicalSector(oStatistic,OptionPublic));
		}
	}
}
