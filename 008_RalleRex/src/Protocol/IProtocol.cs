/*
 * Describes one device protocol as a codec that never talks to the device itself. Request methods
 * build the byte frames to send. Answer methods take the device's reply frame and turn it into
 * objects or raw payload. Is methods sort received frames into events, debug output, errors or
 * replies, and Get methods decode the first three. A caller sends a Request frame, matches the
 * reply with IsAnswer against that same frame, and passes the reply to the Answer method of the
 * same command.
 */
using System;
using System.Globalization;
using RalleRex.Data;
using RalleRex.Data.Setup;

namespace RalleRex.Protocol
{
    /// <summary>
    /// Callback shapes for handing decoded unsolicited device frames (events, debug output) and
    /// failures to listeners.
    /// </summary>
    delegate void IncommingEventDelegate(UdsEvent oEvent);
    delegate void IncommingDebugDelegate(UdsDebug oDebug);
    delegate void IncommingErrorDelegate(Exception oException);

    interface IProtocol : IDisposable
    {
        ZALLELOR.Version Version { get; }

        /// <summary>
        /// Lets a caller check whether a device's reported version can be handled by this protocol
        /// before using it.
        /// </summary>
        bool VerifyVersion(ZALLELOR.Version oVersion);
        CultureInfo GetCulture();

        string TraceInterpretData(byte[] aData);
        string Translate(UdsString oOrginal);

        bool IsEvent(byte[] aRxData);
        bool IsDebug(byte[] aRxData);
        bool IsError(byte[] aRxData);
        bool IsEventError(byte[] aRxData);
        /// <summary>
        /// Takes both the sent and the received frame, so a reply can be matched to the request
        /// that caused it.
        /// </summary>
        bool IsAnswer(byte[] aTxData, byte[] aRxData);
        bool IsProcessEvent(byte[] aTxData, byte[] aRxData);

        UdsEvent GetDeviceEvent(byte[] aRxData);
        UdsDebug GetDeviceDebug(byte[] aRxData);
        UdsError GetDeviceError(byte[] aRxData);

        /// <summary>
        /// The start index is passed by ref, so the implementation can move the caller's read
        /// position through a buffer holding several values.
        /// </summary>
        ValueInfo GetValueInfo(byte[] aRxData, ref int nStartIndex);


        /// <summary>
        /// SYS group: device info, operating mode, info groups, dongle ID and raw control commands.
        /// </summary>
        byte[] RequestSYSGetInfo();
        byte[] RequestSYSSetMode(UdsDevice.Modes eMode);
        UdsDevice.Modes AnswerSYSSetMode(byte[] aAnswer);

        byte[] RequestSYSSetBoloMode();

        byte[] RequestSYSGetInfoGroups();
        string[] AnswerSYSGetInfoGroups(byte[] aAnswer);
        byte[] RequestSYSGetInfoData(UInt16 wGroupIndex);
        string[][] AnswerSYSGetInfoData(byte[] aAnswer);
        byte[] RequestSYSSetDongleID(UInt32 nDongleID);

        byte[] RequestSYSWriteControlCommand(byte[] aCtrlCommand);
        byte[] AnswerSYSWriteControlCommand(byte[] aAnswer);


        /// <summary>
        /// CFG group: settings, directories, properties and their values, addressed by 32-bit
        /// handles or 16-bit indices.
        /// </summary>
        byte[] RequestCFGGetInfo();
        SettingInfo AnswerCFGGetInfo(byte[] aAnswer);

        byte[] RequestCFGGetCrc(UInt32 nHandle);
        UInt32 AnswerCFGGetCrc(byte[] aAnswer);

        byte[] RequestCFGToStatic();

        byte[] RequestCFGFromStatic();

        byte[] RequestCFGFromDefault();

        byte[] RequestCFGGetDirectGroup(ushort wIndex);
        DirectGroup AnswerCFGGetDirectGroup(byte[] aAnswer);

        byte[] RequestCFGGetSetting(UInt32 hSetting);

        /// <summary>
        /// Overload on index. A literal such as RequestCFGGetSetting(5) picks this UInt16 version,
        /// since ushort converts to uint and not back. An int variable matches neither overload
        /// without a cast.
        /// </summary>
        byte[] RequestCFGGetSetting(UInt16 wIndex);
        Setting AnswerCFGGetSetting(byte[] aAnswer);

        byte[] RequestCFGGetSettings();
        SettingList AnswerCFGGetSettings(byte[] aAnswer);

        byte[] RequestCFGGetProperty(UInt32 nHandle);

        byte[] RequestCFGGetProperty(UInt32 hDirectory, UInt16 wIndex);
        Property AnswerCFGGetProperty(byte[] aAnswer);

        byte[] RequestCFGGetProperties(UInt32 hDirectory);
        PropertyList AnswerCFGGetProperties(byte[] aAnswer);

        byte[] RequestCFGGetValueList(UInt32 hProperty);
        ValueList AnswerCFGGetValueList(byte[] aAnswer);

        byte[] RequestCFGGetValue(UInt32 hProperty);
        byte[] AnswerCFGGetValue(byte[] aAnswer);

        /// <summary>
        /// The flags go into the frame alongside the property handle and the raw value bytes.
        /// </summary>
        byte[] RequestCFGSetValue(UInt32 hProperty, byte[] aValue, UdsDevice.SetValueFlags eFlags);
        byte[] AnswerCFGSetValue(byte[] aAnswer);

        byte[] RequestCFGBtnClick(uint hProperty);

        byte[] RequestCFGGetDirectoryValues(uint hDirectory);
        byte[] AnswerCFGGetDirectoryValues(byte[] aAnswer);

        byte[] RequestCFGGetAllValues();
        byte[] AnswerCFGGetAllValues(byte[] aAnswer);

        /// <summary>
        /// Takes property handles and builds one request for all of them. The matching setter below
        /// takes an already-packed value buffer instead.
        /// </summary>
        byte[] RequestCFGGetListValues(UInt32[] aProperties);
        byte[] AnswerCFGGetListValues(byte[] aAnswer);

        byte[] RequestCFGSetListValues(byte[] aValues);



        /// <summary>
        /// MEM group: memory info, erase of one content type guarded by a password string, and
        /// format.
        /// </summary>
        byte[] RequestMEMGetMemoryInfo();
        MemoryInfo AnswerMEMGetMemoryInfo(byte[] aAnswer);

        byte[] RequestMEMErase(Memory.ContentTypes eContentType, string szPassword);

        byte[] RequestMEMFormat();


        /// <summary>
        /// REC group: records are addressed by memory index plus record index; statistics and
        /// long-term logs by a single index.
        /// </summary>
        byte[] RequestRECGetRecordInfo(byte byMemoryIndex, UInt16 wRecordIndex);
        Record AnswerRECGetRecordInfo(byte[] aAnswer);
        byte[] RequestRECGetRecordData(byte byMemoryIndex, UInt16 wRecordIndex);

        byte[] RequestRECSetRecordsNotified();

        byte[] RequestRECSetRecordsDown();


        byte[] RequestRECGetStatisticInfo(UInt16 wIndex);
        Statistic AnswerRECGetStatisticInfo(byte[] aAnswer);
        byte[] RequestRECGetStatisticData(UInt16 wIndex);


        byte[] RequestRECGetLongTermLogInfo(UInt16 wIndex);
        LongTermLog AnswerRECGetLongTermLogInfo(byte[] aAnswer);
        byte[] RequestRECGetLongTermLogData(UInt16 wIndex);


        /// <summary>
        /// BIN group: file info is fetched by index, while fetching and deleting use the handle.
        /// </summary>
        byte[] RequestBINGetFileInfo(UInt16 wFileIndex);
        BinFile AnswerBINGetFileInfo(byte[] aAnswer);
        byte[] RequestBINGetFile(UInt32 nHandle);

        byte[] RequestBINAddFile(int nLength, byte[] aFileInfo);
        byte[] RequestBINDelFile(UInt32 nHandle);

        /// <summary>
        /// Builds only the header frame for extended data of the given length.
        /// </summary>
        byte[] RequestEXTWriteExtendedData(Int32 nLength, byte[] aHeader);
    }
}
