/*
 * Emulates a device's command channel from a configuration file. Open loads a setting list from
 * the file, plus a setup description for .UdsSetup files. WriteCommand unwraps a DLE/STX frame and
 * answers the request from that loaded data, and ReadCommand hands the answers back as framed
 * messages in the order they were queued. Requests and reads therefore share the answer queue, so
 * a caller collects a request's answer by calling ReadCommand after WriteCommand. One Mutex guards
 * the file name, the loaded lists and that queue, and protocol-level failures such as unknown
 * handles are queued as error records rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using ZALLELOR;
using ZALLELOR.Extensions;
using ZALLELOR.IO;
using ZALLELOR.IO.DataManipulation;
using ZALLELOR.IO.Frame;

using RalleRex.Data;
using RalleRex.Data.Setup;
using RalleRex.IO;
using RalleRex.Protocol.Versions;
using CarrierError = RalleRex.Strings.CarrierError;
using DataError = RalleRex.Strings.DataError;

namespace RalleRex.Carrier
{
  /// <summary>
  /// The first byte of an unsolicited answer (SYSError or SYSEvent with the AnswerMask bit), and
  /// WaitCmd, the event id of a command still in process.
  /// </summary>
  internal enum Events : uint
  {
    WaitCmd = 0x02,
    Event = 0x8E,
    Error = 0x8F,
  }


  /// <summary>
  /// Each request that ProcessRequest completes without an exception queues exactly one entry,
  /// either an answer that starts with the command byte ORed with CommandAck, or an error record.
  /// </summary>
  internal class FileCarrier : ICarrier
  {
    /// <summary>
    /// Open() without arguments reopens this path. Open(String) overwrites it before the file is
    /// opened, so it changes even when opening then fails.
    /// </summary>
    private String mFileName = CarrierError.FileInvalidFile;
    /// <summary>
    /// Taken by Open, WriteCommand, ReadCommand and ProcessRequest. A Mutex can be acquired again
    /// by the thread that owns it, which ProcessRequest relies on because WriteCommand calls it
    /// while already holding the mutex.
    /// </summary>
    private Mutex mMutexCommand = new Mutex();

    /// <summary>
    /// Unframed answers in arrival order; ReadCommand always takes index 0 and frames it.
    /// </summary>
    private List<byte[]> mAnswerList = new List<byte[]>();
    /// <summary>
    /// Replaced by the list read in Open. Every handle and index lookup of the CFG requests
    /// searches this list in its stored order.
    /// </summary>
    private SettingList mFolderList = new SettingList(null);

    /// <summary>
    /// Supplies the version bytes for empty requests, the command codes, CommandAck and the enum
    /// conversion used in property answers.
    /// </summary>
    private ProtocolVer01 mProtocol = new ProtocolVer01(null);

    /// <summary>
    /// Replaced only when the opened file has the .UdsSetup extension; otherwise it keeps this
    /// default instance.
    /// </summary>
    internal Setup Setup = new Setup();

    /*--- Init ------------------------------------------------------------------------*/

    public FileCarrier(String szFileName)
    {
      // An exception from opening or reading the file propagates out of the constructor.
      Open(szFileName);
    }

    public override string ToString()
    {
      return Path.GetFileNameWithoutExtension(mFileName);
    }

    /// <summary>
    /// Only another FileCarrier can match, and the stored paths are compared with stricmp.
    /// </summary>
    public bool Equally(ICarrier iCarrier)
    {
      if (!(iCarrier is FileCarrier)) { return false; }

      FileCarrier lFileCarrier = iCarrier as FileCarrier;
      return mFileName.stricmp(lFileCarrier.mFileName);
    }

    /*--- Operationen -----------------------------------------------------------------*/

    public bool IsOpen { get; private set; }

    public string FileName => Path.GetFileName(mFileName);

    public string FileExtension => Path.GetExtension(mFileName);

    /// <summary>
    /// Close does not reset IsOpen, so once an Open has succeeded, later calls return true without
    /// rereading the file.
    /// </summary>
    public bool Open()
    {
      return Open(mFileName);
    }

    public bool Open(String szFileName)
    {
      if (mMutexCommand.WaitOne())
      {
        try
        {
          // An already open carrier keeps its first file and data. A call with a different name is
          // ignored and still returns true.
          if (!IsOpen)
          {
            mFileName = szFileName;
            using (FileStream lFileStream = new FileStream(mFileName, FileMode.Open, FileAccess.Read))
            {
              mFolderList = new ConfigReader(lFileStream).ReadSettingList();
              // SetupReader is given the same stream that ConfigReader has already read from.
              if (FileExtension.stricmp(".UdsSetup")) { Setup = new SetupReader(lFileStream).ReadSetup(); }
            }
          }
          // Not reached when reading throws: finally releases the mutex, the exception propagates,
          // and IsOpen keeps its previous value.
          IsOpen = true;
        }
        finally { mMutexCommand.ReleaseMutex(); }
      }
      return IsOpen;
    }

    public void Close()
    {

    }

    /*--- Commander-Management --------------------------------------------------------*/

    public bool WriteCommand(byte[] abyCommand)
    {
      // Becomes true once the frame is extracted and ProcessRequest returns. ProcessRequest
      // swallows its own exceptions, so only a failing extraction makes this false.
      Boolean lbWriteCmd = false;

      if (mMutexCommand.WaitOne())
      {
        try
        {
          // Strips the DLE/STX framing and checks the CCITT CRC that the Courier frames with, before
          // the message is processed.
          Byte[] lbyMsg = DleStxOpt.ExtractMsg(abyCommand, CrcTypes.CCITT);
          ProcessRequest(lbyMsg);
          lbWriteCmd = true;
        }
        catch
        {
          // An unexpected Exception are to be discarded because the answer is requested while .ReadCommander() using API !
        }

        // The release sits outside the try, but the empty catch swallows every exception, so it is
        // always reached after a successful WaitOne.
        mMutexCommand.ReleaseMutex();
      }
      return (lbWriteCmd);
    }

    public byte[] ReadCommand()
    {
      // Returned unchanged when nothing is queued, so an empty array means no pending answer.
      Byte[] lbyMsg = new Byte[0];

      if (mMutexCommand.WaitOne())
      {
        try
        {
          if (mAnswerList.Count != 0)
          {
            lbyMsg = DleStxOpt.MakeFrame(mAnswerList[0], RleTypes.None, CryptTypes.None, CrcTypes.CCITT);
            // The entry is removed only after MakeFrame succeeds, so an answer stays at the head
            // if framing throws.
            mAnswerList.RemoveAt(0);
          }
        }
        catch
        {
          // An unexpected Exception are to be discarded because the answer is requested while .ReadCommander() using API !		
        }

        mMutexCommand.ReleaseMutex();
      }
      return (lbyMsg);
    }

    /*--- Data-Management -------------------------------------------------------------*/

    public void WriteFromStreamRun(Stream oStream, bool bRewindFile, bool bStreamAutoClose)
    {
      throw new NotImplementedException(CarrierError.FileWriteDataChannel);
    }

    public void WriteFromStreamEnd()
    {

    }

    public void ReadToStreamRun(Stream oStream, bool bCancelByIdle, bool bStreamAutoClose)
    {
      throw new NotImplementedException(CarrierError.FileReadDataChannel);
    }

    public void ReadToStreamEnd()
    {
    }

    /*--- Hilfs-Operationen -----------------------------------------------------------*/

    private void WriteVersion()
    {
      // Answer to an empty request: the protocol's version bytes, without an ack byte.
      mAnswerList.Add(mProtocol.Version.Binary);
    }

    private void WriteError(UInt32 nError, String szMessage)
    {
      // Layout: 0x8F, the 4-byte code in BitConverter byte order, four 0xFF bytes, then the
      // message from ToUtf8ByteArray(true). For example, WriteError(2, msg) queues 0x8F, the 4
      // bytes of 2, FF FF FF FF, then the message bytes.
      mAnswerList.Add(new Byte[] { (Byte)Events.Error }
        .AddArray(BitConverter.GetBytes(nError)).AddArray(BitConverter.GetBytes(UInt32.MaxValue)).AddArray(szMessage.ToUtf8ByteArray(true)));
    }

    private void WriteEvent(UInt32 nEvent, Byte[] aData)
    {
      // Layout: 0x8E, the 4-byte event id, then aData unchanged.
      mAnswerList.Add(new Byte[] { (Byte)Events.Event }.AddArray(BitConverter.GetBytes(nEvent)).AddArray(aData));
    }

    private void WriteWaitEvent(Byte byCommand)
    {
      // Same 0x8E record with the WaitCmd id followed by the single command byte.
      mAnswerList.Add(new Byte[] { (Byte)Events.Event }.AddArray(BitConverter.GetBytes((UInt32)Events.WaitCmd)).Add(byCommand));
    }

    private SetupOptions GetSetupConfig() { return Setup.Options; }
    private SetupDescription GetSetupDescription() { return Setup.Description; }

    /// <summary>
    /// Linear search that returns the first page with the handle, or null.
    /// </summary>
    private SetupPage GetSetupPage(UInt32 hHandle)
    {
      foreach (SetupPage lPage in Setup.Pages)
      {
        if (hHandle == lPage.Handle) { return lPage; }
      }
      return null;
    }

    /// <summary>
    /// nIndex counts only pages of the given category. With pages of categories A, B, A, a call
    /// with A and index 1 skips B and returns the third page; an index past the last match returns
    /// null.
    /// </summary>
    private SetupPage GetSetupPage(SetupPage.Categorys eCategory, Int32 nIndex)
    {
      Int32 lnPageIndex = 0;

      foreach (SetupPage lPage in Setup.Pages)
      {
        if (lPage.Category == eCategory)
        {
          if (lnPageIndex == nIndex) { return lPage; }
          lnPageIndex++;
        }
      }
      return null;
    }

    private Setting GetFolder(UInt32 hHandle)
    {
      foreach (Setting lFolder in mFolderList)
      {
        if (hHandle == lFolder.Handle) { return lFolder; }
      }
      return null;
    }

    /// <summary>
    /// Searches folders in list order and their properties in order, returning the first property
    /// with the handle, or null.
    /// </summary>
    private Property GetProperty(UInt32 hHandle)
    {
      foreach (Setting lFolder in mFolderList)
      {
        foreach (Property lProperty in lFolder.Properties)
        {
          if (hHandle == lProperty.Handle) { return lProperty; }
        }
      }
      return null;
    }

    /// <summary>
    /// The first byte selects the command and the following bytes are read at fixed offsets with
    /// BitConverter, so the multi-byte fields use BitConverter's byte order.
    /// </summary>
    private void ProcessRequest(Byte[] aRequest)
    {
      if (mMutexCommand.WaitOne())
      {
        try
        {
          if (aRequest.Length == 0) { WriteVersion(); }
          else switch ((ProtocolVer01.Commands)aRequest[0])
          {
            case ProtocolVer01.Commands.CFGGetInfo:
              // The answer is the ack byte alone.
              mAnswerList.Add(new Byte[] { (Byte)(aRequest[0] | ProtocolVer01.CommandAck) });
              break;

            case ProtocolVer01.Commands.CFGGetCrc:
              {
                // A handle is tried as a folder first and only then as a property, so a folder
                // wins when both share a handle. A null CRC on either gives error 0xFFFFFFFF
                // naming its title.
                UInt32 lhHandle = BitConverter.ToUInt32(aRequest, 1);
                Setting lFolder = GetFolder(lhHandle);
                if (lFolder != null)
                {
                  if (lFolder.CRC != null)
                  {
                    UInt32 lnFolderCRC = (UInt32)lFolder.CRC;
                    mAnswerList.Add(new Byte[] { (Byte)(aRequest[0] | ProtocolVer01.CommandAck) }
                      .AddArray(BitConverter.GetBytes(lnFolderCRC)));
                  }
                  else { WriteError(0xFFFFFFFF, String.Format(DataError.SettCrcNotPossible, lFolder.Title)); }
                }
                else
                {
                  Property lProperty = GetProperty(lhHandle);
                  if (lProperty != null)
                  {
                    if (lProperty.CRC != null)
                    {
                      UInt32 lnPropertyCRC = (UInt32)lProperty.CRC;
                      mAnswerList.Add(new Byte[] { (Byte)(aRequest[0] | ProtocolVer01.CommandAck) }
                        .AddArray(BitConverter.GetBytes(lnPropertyCRC)));
                    }
                    else { WriteError(0xFFFFFFFF, String.Format(DataError.PropCrcNotPossible, lProperty.Title)); }
                  }
                  else { WriteError(0xFFFFFFFF, CarrierError.FileInvalidHandle); }
                }
              }
              break;

            case ProtocolVer01.Commands.CFGGetSetting:
              {
                // Read as an unsigned 16-bit value, so the index cannot be negative and only the
                // upper bound needs checking.
                Int32 lnIndex = BitConverter.ToUInt16(aRequest, 1);
                if (lnIndex < mFolderList.Count)
                {
                  Setting lFolder = mFolderList[lnIndex];
                  // Always sent as four zero bytes after the folder's Extension.
                  UInt32 lnDirExt = 0;
                  mAnswerList.Add(new Byte[] { (Byte)(aRequest[0] | ProtocolVer01.CommandAck) }
                    .AddArray(BitConverter.GetBytes(lFolder.Handle)).Add(lFolder.Level)
                    .AddArray(BitConverter.GetBytes(lFolder.Right)).Add((Byte)lFolder.Flags)
                    .AddArray(BitConverter.GetBytes(lFolder.Extension)).AddArray(BitConverter.GetBytes(lnDirExt))
                    .AddArray(lFolder.Title.ToUtf8ByteArray(true)));
                }
                else { WriteError(0x00000001, CarrierError.FileIndexOutOfRange); }
              }
              break;

            case ProtocolVer01.Commands.CFGGetProperty:
              {
                // Request layout: the property handle at offset 1, or a folder handle at offset 1
                // and the property index at offset 5.
                Setting lFolder = aRequest.Length == 5 ? null : GetFolder(BitConverter.ToUInt32(aRequest, 1));
                Property lByHandle = aRequest.Length == 5 ? GetProperty(BitConverter.ToUInt32(aRequest, 1)) : null;
                // When neither lookup finds anything, the answer is error 2 with the
                // directory-handle message, also for the 5-byte handle form.
                if (lFolder != null || lByHandle != null)
                {
                  // In the handle form, Properties[lnIndex] is never read, and the index check is
                  // short-circuited by lByHandle.
                  Int32 lnIndex = lByHandle != null ? 0 : BitConverter.ToUInt16(aRequest, 5);
                  if (lByHandle != null || lnIndex < lFolder.Properties.Count)
                  {
                    Property lProperty = lByHandle ?? lFolder.Properties[lnIndex];
                    // Layout after the ack: handle, Right, three converted enum bytes (data, edit,
                    // view), Flags, Multiplier, Divisor, Format, one zero byte, both extension
                    // DataBase arrays, then the title and the unit, each preceded by four 0xFF
                    // bytes.
                    mAnswerList.Add(new Byte[] { (Byte)(aRequest[0] | ProtocolVer01.CommandAck) }
                      .AddArray(BitConverter.GetBytes(lProperty.Handle)).AddArray(BitConverter.GetBytes(lProperty.Right))
                      .AddArray(new Byte[] { (Byte)mProtocol.ConvertEnum(lProperty.DataType) })
                      .AddArray(new Byte[] { (Byte)mProtocol.ConvertEnum(lProperty.EditType) })
                      .AddArray(new Byte[] { (Byte)mProtocol.ConvertEnum(lProperty.ViewType) }).Add((Byte)lProperty.Flags)
                      .AddArray(BitConverter.GetBytes(lProperty.Multiplier)).AddArray(BitConverter.GetBytes(lProperty.Divisor))
                      .Add(lProperty.Format).Add((Byte)0).AddArray(lProperty.MemoryExtension.DataBase)
                      .AddArray(lProperty.ValueExtension.DataBase).AddArray(BitConverter.GetBytes(UInt32.MaxValue))
                      .AddArray(lProperty.Title.ToUtf8ByteArray(true)).AddArray(BitConverter.GetBytes(UInt32.MaxValue))
                      .AddArray(lProperty.Unit.ToUtf8ByteArray(true)));
                  }
                  else { WriteError(0x00000001, CarrierError.FileIndexOutOfRange); }
                }
                else { WriteError(0x00000002, CarrierError.FileInvalidDirectoryHandle); }
              }
              break;

            case ProtocolVer01.Commands.CFGGetValueList:
              {
                Property lProperty = GetProperty(BitConverter.ToUInt32(aRequest, 1));
                if (lProperty != null)
                {
                  // A property with no values answers with the ack byte alone.
                  Byte[] lbyAns = new Byte[] { (Byte)(aRequest[0] | ProtocolVer01.CommandAck) };

                  foreach (String lzValue in lProperty.Values)
                  {
                    // Each value is sent as four 0xFF bytes followed by its encoded string.
                    lbyAns = lbyAns.AddArray(BitConverter.GetBytes(UInt32.MaxValue).AddArray(lzValue.ToUtf8ByteArray(true)));
                  }
                  mAnswerList.Add(lbyAns);
                }
                else { WriteError(0x00000002, CarrierError.FileInvalidPropertyHandle); }
              }
              break;

            case ProtocolVer01.Commands.CFGGetValue:
              {
                Property lProperty = GetProperty(BitConverter.ToUInt32(aRequest, 1));
                if (lProperty != null)
                {
                  Byte[] lbyAns = new Byte[] { (Byte)(aRequest[0] | ProtocolVer01.CommandAck) };
                  // Read-only properties answer zero bytes instead of their stored value.
                  // MemorySize sets the count, but array and text types always send 2 zero bytes.
                  // A read-only property with MemorySize 4 answers the ack plus 00 00 00 00.
                  if (lProperty.IsReadOnly)
                  {
                    Int32 lnSize = lProperty.MemorySize;
                    switch (lProperty.DataType)
                    {
                      case Property.DataTypes.Array:
                      case Property.DataTypes.Ascii:
                      case Property.DataTypes.Utf8:
                        lnSize = 2;
                        break;
                    }
                    lbyAns = lbyAns.AddArray(new Byte[lnSize]);
                  }
                  else { lbyAns = lbyAns.AddArray(lProperty.GetByteArrayFromValue()); }
                  mAnswerList.Add(lbyAns);
                }
                else { WriteError(0x00000002, CarrierError.FileInvalidPropertyHandle); }
              }
              break;

            case ProtocolVer01.Commands.CFGSetValue:
              {
                // The handle is read at offset 2, not 1, and the new value is everything from
                // offset 6 to the end of the request.
                Property lProperty = GetProperty(BitConverter.ToUInt32(aRequest, 2));
                if (lProperty != null)
                {
                  lProperty.SetValueFromByteArray(aRequest.SubArray(6));
                  // The answer echoes the value as the property holds it after the write.
                  mAnswerList.Add(new Byte[] { (Byte)(aRequest[0] | ProtocolVer01.CommandAck) }
                    .AddArray(lProperty.GetByteArrayFromValue()));
                }
                else { WriteError(0x00000002, CarrierError.FileInvalidPropertyHandle); }
              }
              break;

            case ProtocolVer01.Commands.CFGBtnClick:
              // Button clicks are always answered with error 2.
              WriteError(0x00000002, CarrierError.FileButtonClick);
              break;

            case ProtocolVer01.Commands.CFGGetDirValues:
              {
                UInt32 lhHandle = BitConverter.ToUInt32(aRequest, 1);
                Setting lFolder = GetFolder(lhHandle);
                if (lFolder != null)
                {
                  Byte[] lbyAns = new Byte[] { (Byte)(aRequest[0] | ProtocolVer01.CommandAck) };
                  // break leaves the switch, so the ack array built above is dropped and only the
                  // error is queued.
                  if (lFolder.CRC == null) { WriteError(0xFFFFFFFF, String.Format(DataError.SettCrcNotPossible, lFolder.Title)); break; }
                  // The answer holds the folder CRC, then for each of its properties the handle
                  // followed by the current value bytes.
                  lbyAns = lbyAns.AddArray(BitConverter.GetBytes(lFolder.CRC.Value));
                  foreach (Property lProperty in lFolder.Properties)
                  {
                    lbyAns = lbyAns.AddArray(BitConverter.GetBytes(lProperty.Handle))
                      .AddArray(lProperty.GetByteArrayFromValue());
                  }
                  mAnswerList.Add(lbyAns);
                }
                else { WriteError(0x00000002, CarrierError.FileInvalidPropertyHandle); }
              }
              break;

            case ProtocolVer01.Commands.CFGGetAllValues:
              {
                // Only the first folder's CRC is checked, and it stands for the whole
                // configuration; with no folders the CRC sent is 0.
                if ((mFolderList.Count > 0) && (mFolderList[0].CRC == null)) { WriteError(0xFFFFFFFF, String.Format(DataError.SettCrcNotPossible, mFolderList[0].Title)); break; }
                UInt32 lnCfgCRC = (UInt32)((mFolderList.Count > 0) ? mFolderList[0].CRC.Value : 0);
                Byte[] lbyAns = new Byte[] { (Byte)(aRequest[0] | ProtocolVer01.CommandAck) }
                  .AddArray(BitConverter.GetBytes(lnCfgCRC));
                // Values of every folder are appended in list order, each as a handle followed by
                // its value bytes.
                foreach (Setting lFolder in mFolderList)
                {
                  foreach (Property lProperty in lFolder.Properties)
                  {
                    lbyAns = lbyAns.AddArray(BitConverter.GetBytes(lProperty.Handle))
                    .AddArray(lProperty.GetByteArrayFromValue());
                  }
                }
                mAnswerList.Add(lbyAns);
              }
              break;

            case ProtocolVer01.Commands.CFGGetListValues:
              {
                Boolean lbInvalidList = false;
                if ((mFolderList.Count > 0) && (mFolderList[0].CRC == null)) { WriteError(0xFFFFFFFF, String.Format(DataError.SettCrcNotPossible, mFolderList[0].Title)); break; }
                UInt32 lnCfgCRC = (UInt32)((mFolderList.Count > 0) ? mFolderList[0].CRC.Value : 0);
                Byte[] lbyAns = new Byte[] { (Byte)(aRequest[0] | ProtocolVer01.CommandAck) }
                  .AddArray(BitConverter.GetBytes(lnCfgCRC));
                // One handle slot per 4 bytes of request length, read at 1, 5, 9 and so on. A
                // 9-byte request (command plus two handles) gives 9 >> 2 = 2 and reads handles at
                // offsets 1 and 5.
                Int32 lnE = aRequest.Length >> 2;
                for (Int32 lnI = 0; (lnI < lnE) && (!lbInvalidList); lnI++)
                {
                  // The first unknown handle stops the loop.
                  Property lProperty = GetProperty(BitConverter.ToUInt32(aRequest, (lnI << 2) + 1));
                  if (lProperty != null)
                  {
                    lbyAns = lbyAns.AddArray(BitConverter.GetBytes(lProperty.Handle))
                    .AddArray(lProperty.GetByteArrayFromValue());
                  }
                  else { lbInvalidList = true; }
                }
                // Any unknown handle discards the whole answer, so no partial value list is ever
                // sent.
                if (lbInvalidList)
                {
                  WriteError(0x00000002, CarrierError.FileInvalidPropertyHandle);
                  break;
                }
                mAnswerList.Add(lbyAns);
              }
              break;

            case ProtocolVer01.Commands.CFGSetListValues:
              {
                Boolean lbSetValues = true;
                String lzError = "";
                UInt32 lnCfgCRC = BitConverter.ToUInt32(aRequest, 1);
                // Parsing runs to the end of the request, and value pairs start at offset 5
                // after the CRC. For example, a 13-byte request gives lnO = 13. A handle at bytes
                // 5 to 8 followed by a 4-byte value at 9 to 12 brings lnI to 13. Then 13 + 4 < 13
                // fails and the loop ends.
                Int32 lnO = aRequest.Length;
                Int32 lnI = 5;
                // A pair needs its 4-byte handle plus at least one more byte, so a trailing handle
                // with nothing after it is not read.
                while (lnI + 4 < lnO)
                {
                  Property lProperty = GetProperty(BitConverter.ToUInt32(aRequest, lnI));
                  // The offset moves past the handle even when the handle is unknown.
                  lnI += 4;
                  if (lProperty != null)
                  {
                    // For example, a 4-byte value at offset 9 of a 13-byte request passes because
                    // 9 + 4 <= 13, and the value is written.
                    if (lnI + lProperty.MemorySize <= lnO)
                    {
                      lProperty.SetValueFromByteArray(aRequest.SubArray(lnI, lProperty.MemorySize));
                      lnI += lProperty.MemorySize;
                    }
                    else
                    {
                      lbSetValues = false;
                      lzError = CarrierError.FileDataLengthTooShort;
                    }
                  }
                  else
                  {
                    lbSetValues = false;
                    lzError = CarrierError.FileInvalidPropertyHandle;
                  }
                }
                // Values already written by earlier pairs stay written. lzError holds the message
                // of the last failing pair.
                if (!lbSetValues)
                {
                  WriteError(0x00000002, lzError);
                  break;
                }
                // Success is acknowledged with the ack byte alone, without echoing the values.
                mAnswerList.Add(new Byte[] { (Byte)(aRequest[0] | ProtocolVer01.CommandAck) });
              }
              break;

            case ProtocolVer01.Commands.MEMGetInfo:
              // The answer after the ack is a zero UInt32, a zero Int32 and one zero byte, 9 bytes
              // in all.
              mAnswerList.Add(new Byte[] { (Byte)(aRequest[0] | ProtocolVer01.CommandAck) }
                .AddArray(BitConverter.GetBytes((UInt32)0)).AddArray(BitConverter.GetBytes((Int32)0)).Add((Byte)0));
              break;

            case ProtocolVer01.Commands.MEMGetRecordInfo:
            case ProtocolVer01.Commands.MEMGetStatisticInfo:
              // Record and statistic queries are always answered with error 1 and the
              // index-out-of-range message.
              WriteError(0x00000001, CarrierError.FileIndexOutOfRange);
              break;

            default:
              // Unknown command bytes give error 0.
              WriteError(0x00000000, CarrierError.FileInvalidCommand);
              break;
          }
        }
        catch
        {
        }
        // Reached after any exception, because the empty catch swallows it; a request that throws,
        // for example one too short for a BitConverter read at the offsets used, queues nothing.
        mMutexCommand.ReleaseMutex();
      }
    }
  }
}
