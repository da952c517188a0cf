using ZALLELOR.Extensions;
using ZALLELOR.Globalization;
using System;
using System.Collections.Generic;
using System.Globalization;

using ED = RalleRex.Data.Property;

namespace RalleRex.Protocol.Versions
{
    /// <summary>
    /// Stellt die Protokollversion 1 zur Verfügung.
    /// </summary>
    internal sealed class ProtocolVer01 : IProtocol, IDisposable
    {
        #region Konstanten, Strukturen, Enumerationen und Klassen

        /// <summary>the bit an answer sets in the command byte it answers</summary>
        public const byte CommandAck = (byte)Commands.AnswerMask;

        [Flags]
        public enum Commands : byte
        {
            // Systembefehle ... 0x00 bis 0x0f
            SYSGetInfo = 0x00,          //!< F/TORRERO-Device/Automatic/Translations/SYSGetInfo
            SYSSetMode = 0x01,          //!< F/TORRERO-Device/Automatic/Translations/SYSSetMode
            SYSGetInfoGroups = 0x02,    //!< F/TORRERO-Device/Automatic/Translations/SYSGetInfoGroups
            SYSGetInfoData = 0x03,      //!< F/TORRERO-Device/Automatic/Translations/SYSGetInfoData
            SYSSetDongleID = 0x04,      //!< F/TORRERO-Device/Automatic/Translations/SYSSetDongleID
            SYSBolo = 0x0B,             //!< F/TORRERO-Device/Automatic/Translations/SYSBolo
            SYSUCtrl = 0x0C,            //!< F/TORRERO-Device/Automatic/Translations/SYSUCtrl
            SYSDebug = 0x0D,            //!< F/TORRERO-Device/Automatic/Translations/SYSDebug
            SYSEvent = 0x0E,            //!< F/TORRERO-Device/Automatic/Translations/SYSEvent
            SYSError = 0x0F,            //!< F/TORRERO-Device/Automatic/Translations/SYSError

            // Firmwarebefehle
            FWGetInfo = 0x10,           //!< F/TORRERO-Device/Automatic/Translations/FWGetInfo

            // erweiterte Befehle
            EXTWriteExtendedData = 0x15, //!< F/TORRERO-Device/Automatic/Translations/EXTWriteExtendedData

            // Konfigurationsbefehle ... 0x20 bis 0x3f
            CFGGetInfo = 0x20,          //!< F/TORRERO-Device/Automatic/Translations/CFGGetInfo
            CFGGetCrc = 0x21,           //!< F/TORRERO-Device/Automatic/Translations/CFGGetCrc
            CFGToStatic = 0x22,         //!< F/TORRERO-Device/Automatic/Translations/CFGToStatic
            CFGFromStatic = 0x23,       //!< F/TORRERO-Device/Automatic/Translations/CFGFromStatic
            CFGFromDefault = 0x24,      //!< F/TORRERO-Device/Automatic/Translations/CFGFromDefault
            CFGGetDirectGroup = 0x28,   //!< F/TORRERO-Device/Automatic/Translations/CFGGetDirectGroup
            CFGGetSetting = 0x30,       //!< F/TORRERO-Device/Automatic/Translations/CFGGetSetting
            CFGGetProperty = 0x31,      //!< F/TORRERO-Device/Automatic/Translations/CFGGetProperty
            CFGGetValueList = 0x32,     //!< F/TORRERO-Device/Automatic/Translations/CFGGetValueList
            CFGGetValue = 0x33,         //!< F/TORRERO-Device/Automatic/Translations/CFGGetValue
            CFGSetValue = 0x34,         //!< F/TORRERO-Device/Automatic/Translations/CFGSetValue
            CFGBtnClick = 0x35,         //!< F/TORRERO-Device/Automatic/Translations/CFGBtnClick
            CFGGetDirValues = 0x36,     //!< F/TORRERO-Device/Automatic/Translations/CFGGetDirValues
            CFGGetAllValues = 0x37,     //!< F/TORRERO-Device/Automatic/Translations/CFGGetAllValues
            CFGGetListValues = 0x38,    //!< F/TORRERO-Device/Automatic/Translations/CFGGetListValues
            CFGSetListValues = 0x39,    //!< F/TORRERO-Device/Automatic/Translations/CFGSetListValues
            CFGGetSettings = 0x3A,      //!< F/TORRERO-Device/Automatic/Translations/CFGGetSettings
            CFGGetProperties = 0x3B,    //!< F/TORRERO-Device/Automatic/Translations/CFGGetProperties

            // Speicherbefehle ... 0x40 bis 0x53
            MEMGetInfo = 0x40,          //!< F/TORRERO-Device/Automatic/Translations/MEMGetInfo
            MEMGetRecordInfo = 0x41,    //!< F/TORRERO-Device/Automatic/Translations/MEMGetRecordInfo
            MEMGetRecordData = 0x42,    //!< F/TORRERO-Device/Automatic/Translations/MEMGetRecordData
            MEMSetRecordsNotified = 0x43,   //!< F/TORRERO-Device/Automatic/Translations/MEMSetRecordsNotified
            MEMSetRecordsDown = 0x44,   //!< F/TORRERO-Device/Automatic/Translations/MEMSetRecordsDown
            MEMGetStatisticInfo = 0x45, //!< F/TORRERO-Device/Automatic/Translations/MEMGetStatisticInfo
            MEMGetStatisticData = 0x46, //!< F/TORRERO-Device/Automatic/Translations/MEMGetStatisticData
            MEMGetLTLogInfo = 0x49,     //!< F/TORRERO-Device/Automatic/Translations/MEMGetLTLogInfo
            MEMGetLTLogData = 0x4A,     //!< F/TORRERO-Device/Automatic/Translations/MEMGetLTLogData
            MEMErase = 0x4E,            //!< F/TORRERO-Device/Automatic/Translations/MEMErase
            MEMFormat = 0x4F,           //!< F/TORRERO-Device/Automatic/Translations/MEMFormat
            MEMGetFileInfo = 0x50,      //!< F/TORRERO-Device/Automatic/Translations/MEMGetFileInfo
            MEMGetFile = 0x51,          //!< F/TORRERO-Device/Automatic/Translations/MEMGetFile
            MEMAddFile = 0x52,          //!< F/TORRERO-Device/Automatic/Translations/MEMAddFile
            MEMDelFile = 0x53,          //!< F/TORRERO-Device/Automatic/Translations/MEMDelFile

            // allgemein
            AnswerMask = 0x80,          //!< F/TORRERO-Device/Automatic/Translations/AnswerMask
        }

        /// <summary>
        /// grundlegende Statuswerte
        /// </summary>
        public enum DevModes : byte
        {
            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/DevModes_Config -->
            /// </summary>
            [EnumExtendedValue(UdsDevice.Modes.Config)]
            Config = 0x00,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/DevModes_Upload -->
            /// </summary>
            [EnumExtendedValue(UdsDevice.Modes.Upload)]
            Upload = 0x01,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/DevModes_Record -->
            /// </summary>
            [EnumExtendedValue(UdsDevice.Modes.Record)]
            Record = 0x02,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/DevModes_Bolo -->
            /// </summary>
            [EnumExtendedValue(UdsDevice.Modes.Bolo)]
            Bolo = 0x03,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/DevModes_Control -->
            /// </summary>
            [EnumExtendedValue(UdsDevice.Modes.Control)]
            Control = 0x04,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/DevModes_ProgTest -->
            /// </summary>
            [EnumExtendedValue(UdsDevice.Modes.ProgTest)]
            ProgTest = 0x05,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/DevModes_Service -->
            /// </summary>
            [EnumExtendedValue(UdsDevice.Modes.Service)]
            Service = 0xFF,
        }

        /// <summary>
        /// Ereignisse, die vom UDS-AT kommen können
        /// </summary>
        public enum EventIds : uint
        {
            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/EventIds_ChangeServiceMode -->
            /// </summary>
            [EnumExtendedValue(UdsEvent.EventIds.ChangeServiceMode)]
            ChangeServiceMode = 0x00000001,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/EventIds_InProcess -->
            /// </summary>
            [EnumExtendedValue(UdsEvent.EventIds.InProcess)]
            InProcess = 0x00000002,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/EventIds_GlobalError -->
            /// </summary>
            [EnumExtendedValue(UdsEvent.EventIds.GlobalError)]
            GlobalError = 0x00000003,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/EventIds_ValueChange -->
            /// </summary>
            [EnumExtendedValue(UdsEvent.EventIds.ValueChange)]
            ValueChange = 0x00000004,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/EventIds_PropertyChange -->
            /// </summary>
            [EnumExtendedValue(UdsEvent.EventIds.PropertyChange)]
            PropertyChange = 0x00000005,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/EventIds_DirectoryChange -->
            /// </summary>
            [EnumExtendedValue(UdsEvent.EventIds.DirectoryChange)]
            DirectoryChange = 0x00000006,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/EventIds_ConfigStatusChange -->
            /// </summary>
            [EnumExtendedValue(UdsEvent.EventIds.ConfigStatusChange)]
            ConfigStatusChange = 0x00000007,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/EventIds_StatusChange -->
            /// </summary>
            [EnumExtendedValue(UdsEvent.EventIds.ContentChange)]
            ContentChange = 0x00000008,
        }

        /// <summary>
        /// Fehlermeldungen, die vom UDS-AT kommen können
        /// </summary>
        public enum ErrorIds : uint
        {
            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ErrorIds_EndOfElements -->
            /// </summary>
            [EnumExtendedValue(UdsError.ErrorIds.EndOfElements)]
            EndOfElements = 0x00000001,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ErrorIds_InvalidMemoryAccess -->
            /// </summary>
            [EnumExtendedValue(UdsError.ErrorIds.InvalidMemoryAccess)]
            InvalidMemoryAccess = 0x00000002,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ErrorIds_ImpossibleToRead -->
            /// </summary>
            [EnumExtendedValue(UdsError.ErrorIds.ImpossibleToRead)]
            ImpossibleToRead = 0x00000003,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ErrorIds_InvalidError -->
            /// </summary>
            [EnumExtendedValue(UdsError.ErrorIds.DefinedDeviceError)]
            InvalidError = 0x20010000,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ErrorIds_InternalErrorNotInit -->
            /// </summary>
            [EnumExtendedValue(UdsError.ErrorIds.DefinedDeviceError)]
            InternalErrorNotInit = 0x20010001,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ErrorIds_InvalidHandle -->
            /// </summary>
            [EnumExtendedValue(UdsError.ErrorIds.DefinedDeviceError)]
            InvalidHandle = 0x20010002,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ErrorIds_InvalidDataSize -->
            /// </summary>
            [EnumExtendedValue(UdsError.ErrorIds.DefinedDeviceError)]
            InvalidDataSize = 0x20010003,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ErrorIds_InvalidStrSize -->
            /// </summary>
            [EnumExtendedValue(UdsError.ErrorIds.DefinedDeviceError)]
            InvalidStrSize = 0x20010004,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ErrorIds_NameNotFound -->
            /// </summary>
            [EnumExtendedValue(UdsError.ErrorIds.DefinedDeviceError)]
            NameNotFound = 0x20010005,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ErrorIds_UnitNotFound -->
            /// </summary>
            [EnumExtendedValue(UdsError.ErrorIds.DefinedDeviceError)]
            UnitNotFound = 0x20010006,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ErrorIds_ListElementStrNotFound -->
            /// </summary>
            [EnumExtendedValue(UdsError.ErrorIds.DefinedDeviceError)]
            ListElementStrNotFound = 0x20010007,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ErrorIds_InvalidElement -->
            /// </summary>
            [EnumExtendedValue(UdsError.ErrorIds.DefinedDeviceError)]
            InvalidElement = 0x20010008,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ErrorIds_HookError -->
            /// </summary>
            [EnumExtendedValue(UdsError.ErrorIds.DefinedDeviceError)]
            HookError = 0x20010009,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ErrorIds_Unexpected -->
            /// </summary>
            [EnumExtendedValue(UdsError.ErrorIds.DefinedDeviceError)]
            Unexpected = 0x2001000A,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ErrorIds_FailedModInit -->
            /// </summary>
            [EnumExtendedValue(UdsError.ErrorIds.DefinedDeviceError)]
            FailedModInit = 0x2001000B,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ErrorIds_FailedModToStatic -->
            /// </summary>
            [EnumExtendedValue(UdsError.ErrorIds.DefinedDeviceError)]
            FailedModToStatic = 0x2001000C,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ErrorIds_FailedModSetDefault -->
            /// </summary>
            [EnumExtendedValue(UdsError.ErrorIds.DefinedDeviceError)]
            FailedModSetDefault = 0x2001000D,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ErrorIds_FailedModFromStatic -->
            /// </summary>
            [EnumExtendedValue(UdsError.ErrorIds.DefinedDeviceError)]
            FailedModFromStatic = 0x2001000E,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ErrorIds_DataIncompatibility -->
            /// </summary>
            MaskToDetectDataInc = 0xFFFF0000,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ErrorIds_DataIncompatibility -->
            /// </summary>
            FlagToDetectDataInc = ErrorIds.InvalidError,
        }

        /// <summary>
        /// Datentypen der Eigenschaften
        /// </summary>
        /// <remarks>
        /// Für die Entwicklung einer vom UDS-AT unabhängigen Anwendung, ist der Enumerationswert entscheidend.
        /// Der Index hat zurzeit keinerlei Bedeutung, kann sich aber in der nächste Protokollversion ändern.
        /// </remarks>
        public enum DataTypes : byte
        {
            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/DataTypes_Empty -->
            /// </summary>
            [EnumExtendedValue(ED.DataTypes.None)]
            DAT_NONE = 0x00,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/DataTypes_Int8 -->
            /// </summary>
            [EnumExtendedValue(ED.DataTypes.Int8)]
            DAT_INT8 = 0x01,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/DataTypes_Int16 -->
            /// </summary>
            [EnumExtendedValue(ED.DataTypes.Int16)]
            DAT_INT16 = 0x02,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/DataTypes_Int32 -->
            /// </summary>
            [EnumExtendedValue(ED.DataTypes.Int32)]
            DAT_INT32 = 0x03,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/DataTypes_Int64 -->
            /// </summary>
            [EnumExtendedValue(ED.DataTypes.Int64)]
            DAT_INT64 = 0x04,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/DataTypes_UInt8 -->
            /// </summary>
            [EnumExtendedValue(ED.DataTypes.UInt8)]
            DAT_UINT8 = 0x05,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/DataTypes_UInt16 -->
            /// </summary>
            [EnumExtendedValue(ED.DataTypes.UInt16)]
            DAT_UINT16 = 0x06,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/DataTypes_UInt32 -->
            /// </summary>
            [EnumExtendedValue(ED.DataTypes.UInt32)]
            DAT_UINT32 = 0x07,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/DataTypes_UInt64 -->
            /// </summary>
            [EnumExtendedValue(ED.DataTypes.UInt64)]
            DAT_UINT64 = 0x08,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/DataTypes_Array -->
            /// </summary>
            [EnumExtendedValue(ED.DataTypes.Array)]
            DAT_ARRAY = 0x0A,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/DataTypes_BitField -->
            /// </summary>
            [EnumExtendedValue(ED.DataTypes.BitField)]
            DAT_BITFIELD = 0x0B,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/DataTypes_String -->
            /// </summary>
            [EnumExtendedValue(ED.DataTypes.Utf8)]
            DAT_STRING = 0x0C,

            /// <summary>
            /// zweimal uint8_t, zweimal uint16_t und viermal uint8_t
            /// </summary>
            [EnumExtendedValue(ED.DataTypes.Version)]
            DAT_VERSION = 0x0D,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/DataTypes_Char -->
            /// </summary>
            [EnumExtendedValue(ED.DataTypes.Char)]
            DAT_CHAR = 0x0E,

            /// <summary>
            /// zweimal uint8_t
            /// </summary>
            [EnumExtendedValue(ED.DataTypes.GpsPoint)]
            DAT_WGS84 = 0x0F
        }

        /// <summary>
        /// Anzeige- und Editiermöglichkeiten der Eigenschaften
        /// </summary>
        /// <remarks>
        /// Einige Eigenschaften sind ausschließlich für die Anwendung des UDS-AT mit dem PC spezifiziert.
        /// Die Anwendung für mobile Geräte wird diese Eigenschaften nicht unterstützen.
        /// Um das Abarbeiten der Konfigurationsstruktur auf mobilen Geräten zu vereinfachen, werden solche
        /// Eigenschaften, trotzdem im Protokoll übertragen und als "solche" bezeichnet.
        /// Eigenschaften, die nicht auf dem mobilen Gerät sichtbar sind, können nicht vom Anwender geändert bzw. bedient werden.
        /// Um eine Nutzung dieser Eigenschaften durch eine mobile Applikation zu verwirklichen müssen diese vom Hersteller,
        /// nachdem Prüfen der Identifier, implementiert werden.
        /// </remarks>
        public enum EditTypes : byte
        {
            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/EditTypes_TextBlock -->
            /// </summary>
            [EnumExtendedValue(ED.EditTypes.TextBlock)]
            EDIT_TEXTBLOCK = 0x00,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/EditTypes_TextBox -->
            /// </summary>
            [EnumExtendedValue(ED.EditTypes.TextBox)]
            EDIT_TEXTBOX = 0x01,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/EditTypes_ComboBox -->
            /// </summary>
            [EnumExtendedValue(ED.EditTypes.ComboBox)]
            EDIT_COMBOBOX = 0x02,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/EditTypes_CheckBox -->
            /// </summary>
            [EnumExtendedValue(ED.EditTypes.CheckBox)]
            EDIT_CHECKBOX = 0x03,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/EditTypes_WatchBox
            /// </summary>
            [EnumExtendedValue(ED.EditTypes.WatchBox)]
            EDIT_WATCHBOX = 0x04,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/EditTypes_Button
            /// </summary>
            [EnumExtendedValue(ED.EditTypes.Button)]
            EDIT_BUTTON = 0x05,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ViewTypes_VIEW_CLOCK -->
            /// </summary>
            [EnumExtendedValue(ED.EditTypes.Time)]
            EDIT_TIME = 0x06,

            /// <summary>
            /// Eigenschaften dieses Typs beginnen eine neue Eigenschaftsgruppe unter einem Konfigurationsordner, der gesamt Titel kann angezeigt werden.
            /// F/TORRERO-Device/Automatic/Translations/EditTypes_Title -->
            /// </summary>
            [EnumExtendedValue(ED.EditTypes.Title)]
            EDIT_TITLE = 0x07,

            /// <summary>
            /// Der Inhalt dieser Eigenschaft wird als Info-Text angezeigt.
            /// Zum Zeitpunkt der Implementation des Protokolls in Programm ist diese Information nur für die PC-Anwendung verwendet und die Eigenschaft
            /// wird auf den folgenden Geräten nicht dargestellt.
            /// F/TORRERO-Device/Automatic/Translations/EditTypes_InfoText -->
            /// </summary>
            [EnumExtendedValue(ED.EditTypes.InfoText)]
            EDIT_INFOTEXT = 0x08,

            /// <summary>
            /// fest im PC-Programm implementiert
            /// F/TORRERO-Device/Automatic/Translations/EditTypes_LEDColor -->
            /// </summary>
            [EnumExtendedValue(ED.EditTypes.LEDColor)]
            EDIT_LEDCOLOR = 0x09,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/EditTypes_Password -->
            /// </summary>
            [EnumExtendedValue(ED.EditTypes.Password)]
            EDIT_PASSWORD = 0x0A,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/EditTypes_GpsMap -->
            /// </summary>
            [EnumExtendedValue(ED.EditTypes.GpsMap)]
            EDIT_GPSMAP = 0x0B,
        }

        /// <summary>
        /// Anzeige- und Editiermöglichkeiten der Eigenschaften
        /// </summary>
        public enum ViewTypes : byte
        {
            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ViewTypes_VIEW_BINARY -->
            /// </summary>
            [EnumExtendedValue(ED.ViewTypes.Binary)]
            VIEW_BINARY = 0x00,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ViewTypes_VIEW_OCTAL -->
            /// </summary>
            [EnumExtendedValue(ED.ViewTypes.Octal)]
            VIEW_OCTAL = 0x01,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ViewTypes_VIEW_DECIMAL -->
            /// </summary>
            [EnumExtendedValue(ED.ViewTypes.Decimal)]
            VIEW_DECIMAL = 0x02,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ViewTypes_VIEW_HEXADEC -->
            /// </summary>
            [EnumExtendedValue(ED.ViewTypes.Hexadecimal)]
            VIEW_HEXADEC = 0x03,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ViewTypes_VIEW_ASCII -->
            /// </summary>
            [EnumExtendedValue(ED.ViewTypes.Utf8)]
            VIEW_ASCII = 0x04,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ViewTypes_VIEW_TIME -->
            /// </summary>
            [EnumExtendedValue(ED.ViewTypes.Time)]
            VIEW_TIME = 0x05,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ViewTypes_VIEW_DATE -->
            /// </summary>
            [EnumExtendedValue(ED.ViewTypes.Date)]
            VIEW_DATE = 0x06,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ViewTypes_VIEW_CLOCK -->
            /// </summary>
            [EnumExtendedValue(ED.ViewTypes.Clock)]
            VIEW_CLOCK = 0x07,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ViewTypes_VIEW_VERSION -->
            /// </summary>
            [EnumExtendedValue(ED.ViewTypes.Version)]
            VIEW_VERSION = 0x08,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ViewTypes_VIEW_FLOAT -->
            /// </summary>
            [EnumExtendedValue(ED.ViewTypes.Float)]
            VIEW_FLOAT = 0x09,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ViewTypes_VIEW_GPSDMSX -->
            /// </summary>
            [EnumExtendedValue(ED.ViewTypes.GpsDmsX)]
            VIEW_GPSDMSX = 0x11,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ViewTypes_VIEW_GPSDMSY -->
            /// </summary>
            [EnumExtendedValue(ED.ViewTypes.GpsDmsY)]
            VIEW_GPSDMSY = 0x12,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ViewTypes_VIEW_GPSDMMX -->
            /// </summary>
            [EnumExtendedValue(ED.ViewTypes.GpsDmmX)]
            VIEW_GPSDMMX = 0x13,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ViewTypes_VIEW_GPSDMMY -->
            /// </summary>
            [EnumExtendedValue(ED.ViewTypes.GpsDmmY)]
            VIEW_GPSDMMY = 0x14,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ViewTypes_VIEW_GPSDDDX -->
            /// </summary>
            [EnumExtendedValue(ED.ViewTypes.GpsDddX)]
            VIEW_GPSDDDX = 0x15,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ViewTypes_VIEW_GPSDDDY -->
            /// </summary>
            [EnumExtendedValue(ED.ViewTypes.GpsDddY)]
            VIEW_GPSDDDY = 0x16,
        }

        /// <summary>
        /// Oberflächendesign
        /// </summary>
        public enum CategoryTypes : byte
        {
            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/CategoryTypes_Install -->
            /// </summary>
            [EnumExtendedValue(RalleRex.Data.Setup.SetupPage.Categorys.Install)]
            Install = 0,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/CategoryTypes_Config -->
            /// </summary>
            [EnumExtendedValue(RalleRex.Data.Setup.SetupPage.Categorys.Config)]
            Config = 1,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/CategoryTypes_Test -->
            /// </summary>
            [EnumExtendedValue(RalleRex.Data.Setup.SetupPage.Categorys.Test)]
            Test = 2,
        }

        public enum HandleIds : byte
        {
            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/HandleIds_Serial-Nummer -->
            /// </summary>
            [EnumExtendedValue(RalleRex.Data.Handles.IDs.SerialNo)]
            SerialNo = 0x01,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/HandleIds_Geräteart -->
            /// </summary>
            [EnumExtendedValue(RalleRex.Data.Handles.IDs.DeviceType)]
            GeräteType = 0x02,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/HandleIds_Hardware-Version -->
            /// </summary>
            [EnumExtendedValue(RalleRex.Data.Handles.IDs.HWVersion)]
            HWVersion = 0x03,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/HandleIds_Firmware-Version -->
            /// </summary>
            [EnumExtendedValue(RalleRex.Data.Handles.IDs.FWVersion)]
            FWVersion = 0x04,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/HandleIds_Firmware-Datum -->
            /// </summary>
            [EnumExtendedValue(RalleRex.Data.Handles.IDs.SetupStatus)]
            SetupStatus = 0x05,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/HandleIds_Datum -->
            /// </summary>
            [EnumExtendedValue(RalleRex.Data.Handles.IDs.CurrentDate)]
            CurrentDate = 0x06,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/HandleIds_Uhrzeit -->
            /// </summary>
            [EnumExtendedValue(RalleRex.Data.Handles.IDs.CurrentTime)]
            CurrentTime = 0x07,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/HandleIds_Km-Stand -->
            /// </summary>
            [EnumExtendedValue(RalleRex.Data.Handles.IDs.Mileage)]
            Mileage = 0x08,

            [EnumExtendedValue(RalleRex.Data.Handles.IDs.FWDate)]
            FWDate = 0x09,

            [EnumExtendedValue(RalleRex.Data.Handles.IDs.FWTime)]
            FWTime = 0x0A,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/HandleIds_Kfz-Kennzeichen -->
            /// </summary>
            [EnumExtendedValue(RalleRex.Data.Handles.IDs.LicensePlate)]
            LicensePlate = 0x0B,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/HandleIds_Fahrgestell-Nummer -->
            /// </summary>
            [EnumExtendedValue(RalleRex.Data.Handles.IDs.VehicleIdentNumber)]
            VehicleIdentNumber = 0x0C,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/HandleIds_Aktive8Bit-Signalmaske -->
            /// </summary>
            [EnumExtendedValue(RalleRex.Data.Handles.IDs.FactoryDate)]
            FactoryDate = 0x0D,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/HandleIds_Aktive16Bit-Signalmaske -->
            /// </summary>
            [EnumExtendedValue(RalleRex.Data.Handles.IDs.FeatureMask)]
            FeatureMask = 0x0E,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/HandleIds_derzeit_f16dig_Dongle_ID -->
            /// </summary>
            [EnumExtendedValue(RalleRex.Data.Handles.IDs.CurrentDongleID)]
            CurrentDongleID = 0x0F,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/HandleIds_Personendaten-Dongle-ID -->
            /// </summary>
            [EnumExtendedValue(RalleRex.Data.Handles.IDs.PersonalDataID)]
            PersonalDataID = 0x10,
        }

        /// <summary>
        /// Schreibmodi
        /// </summary>
        [Flags]
        public enum SetValueFlags : byte
        {
            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/SetValueFlags_Empty -->
            /// </summary>
            [EnumExtendedValue(UdsDevice.SetValueFlags.Empty)]
            Empty = 0x00,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/SetValueFlags_Silent -->
            /// </summary>
            [EnumExtendedValue(UdsDevice.SetValueFlags.Silent)]
            Silent = 0x01,
        }

        /// <summary>
        /// speicherbares Ereignisprotokoll
        /// </summary>
        public enum ContentTypes : byte
        {
            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ContentTypes_All -->
            /// </summary>
            [EnumExtendedValue(RalleRex.Data.Memory.ContentTypes.All)]
            All = 0x00,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ContentTypes_Record -->
            /// </summary>
            [EnumExtendedValue(RalleRex.Data.Memory.ContentTypes.Record)]
            Record = 0x01,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ContentTypes_Statistic -->
            /// </summary>
            [EnumExtendedValue(RalleRex.Data.Memory.ContentTypes.Statistic)]
            Statistic = 0x02,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ContentTypes_LongTermLog -->
            /// </summary>
            [EnumExtendedValue(RalleRex.Data.Memory.ContentTypes.LongTermLog)]
            LongTermLog = 0x03,

            /// <summary>
            /// F/TORRERO-Device/Automatic/Translations/ContentTypes_Files -->
            /// </summary>
            [EnumExtendedValue(RalleRex.Data.Memory.ContentTypes.Files)]
            Files = 0x04,
        }

        #endregion

        #region Variablen

        /// <summary>
        /// die Versionsinfo des Protokolls
        /// </summary>
        private readonly ZALLELOR.Version mVersion = new ZALLELOR.Version("PSTUDSAT 1.0.0"); // 1.0.x

        /// <summary>
        /// Sprachumsetzung
        /// </summary>
        private XmlTranslation Translations = null;

        #endregion

        #region Eigenschaften

        /// <summary>
        /// gibt die unterstützte Protokollversion
        /// </summary>
        public ZALLELOR.Version Version //!< F/TORRERO-Device/Automatic/Translations/IProtocolVersion.Version
        { get => mVersion; }

        #endregion

        #region Methoden (private)

        /// <summary>
        /// A null culture leaves Translations at null. Device strings are then passed through
        /// untranslated, and GetCulture returns null.
        /// </summary>
        public ProtocolVer01(CultureInfo oCulture)
        {
            if (oCulture != null)
            {
                Translations = new XmlTranslation("TORRERO-Device.Strings.01.xml", oCulture);
            }
        }

        /// <summary>
        /// gibt die Sprachumsetzung frei
        /// </summary>
        public void Dispose()
        {
            Translations?.Dispose();
        }

        /// <summary>
        /// prüft, ob die Geräteversion von diesem Protokoll unterstützt wird
        /// </summary>
        /// <param name="oVersion">die zu prüfende Version</param>
        public bool VerifyVersion(ZALLELOR.Version oVersion) => oVersion.Major == 0 || oVersion.Major == 1;

        /// <summary>
        /// Returns null when the instance was created without a culture.
        /// </summary>
        public System.Globalization.CultureInfo GetCulture() => Translations?.Culture;

        /// <summary>
        /// prüft die Antwort des UDS-AT auf Fehler, Länge und stellt sicher, dass die dem gesendeten Befehl entspricht
        /// </summary>
        /// <param name="eCommand">letzter gesendeter Befehl</param>
        /// <param name="aAnswer">empfangene Daten</param>
        /// <param name="nSollLength">erwartete Mindestlänge</param>
        private void CheckAnswer(Commands eCommand, byte[] aAnswer, int nSollLength, bool bLengthExplicit = true)
        {
            // A null or empty answer always throws before any length check, so aAnswer[0] below is
            // safe to read.
            if (aAnswer == null || aAnswer.Length == 0) { throw new AnswerNullException((byte)eCommand); }

            // When bLengthExplicit is set, nSollLength is the exact length. Otherwise it is only a
            // lower bound, for answers with strings or lists of variable length.
            if (bLengthExplicit) { if (aAnswer.Length != nSollLength) { throw new AnswerLengthException(aAnswer[0], aAnswer.Length, nSollLength); } }
            else { if (aAnswer.Length < nSollLength) { throw new AnswerLengthException(aAnswer[0], aAnswer.Length, nSollLength); } }

            // The device answers with the command byte plus the answer bit 0x80. For example,
            // SYSSetMode 0x01 must come back as 0x81.
            if (((byte)eCommand | (byte)Commands.AnswerMask) != aAnswer[0]) { throw new InvalidCommandException((byte)((byte)eCommand | (byte)Commands.AnswerMask), aAnswer[0]); }
        }

        #endregion

        #region Systembefehle (System Commands - SYS)

        /// <summary>
        /// erzeugt den Kommandotext für die Anfrage der Geräteinformationen
        /// </summary>
        /// <returns></returns>
        public byte[] RequestSYSGetInfo() => new byte[] { (byte)Commands.SYSGetInfo };

        /// <summary>
        /// erzeugt den Kommandotext um die grundlegenden Betriebsmodi zu setzen
        /// </summary>
        /// <param name="eMode">Die gewünschte Betriebsart.</param>
        public byte[] RequestSYSSetMode(UdsDevice.Modes eMode) => new byte[] { (byte)Commands.SYSSetMode }.Add((byte)ConvertEnum(eMode));

        /// <summary>
        /// wertet die Antwort des Befehls aus
        /// </summary>
        /// <param name="aAnswer">Kommandoantwort</param>
        public UdsDevice.Modes AnswerSYSSetMode(byte[] aAnswer)
        {
            CheckAnswer(Commands.SYSSetMode, aAnswer, 2);

            // The mode the device reports back is returned as it was confirmed, not as it was
            // requested.
            return ConvertEnum((DevModes)aAnswer[1]);
        }

        /// <summary>
        /// erzeugt den Kommandotext um den Erfassungsbereich temporär zu wechseln
        /// </summary>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestSYSSetBoloMode() => new byte[] { (byte)Commands.SYSBolo, 1, 1 };

        /// <summary>
        /// erzeugt den Kommandotext für die Anfrage der Informationsgruppen
        /// </summary>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestSYSGetInfoGroups() => new byte[] { (byte)Commands.SYSGetInfoGroups };

        /// <summary>
        /// wertet die Antwort der Kommandoanfrage aus
        /// </summary>
        /// <param name="aAnswer">Kommandoantwort</param>
        public string[] AnswerSYSGetInfoGroups(byte[] aAnswer)
        {
            int nPos = 0;
            List<String> cGroups = new List<string>();
            // There is no CheckAnswer here, and parsing starts at index 0. The loop stops when at
            // most one byte remains, for example a single trailing terminator.
            while (nPos + 1 < aAnswer.Length) { cGroups.Add(UdsStringHelper.GetFrom(Translations, aAnswer, ref nPos)); }
            return cGroups.ToArray();
        }

        /// <summary>
        /// erzeugt den Kommandotext für die Anfrage der Informationen einer Gruppe
        /// </summary>
        /// <param name="wGroupIndex">ID der Gruppe</param>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestSYSGetInfoData(UInt16 wGroupIndex) => new byte[] { (byte)Commands.SYSGetInfoData }.AddArray(BitConverter.GetBytes(wGroupIndex));

        /// <summary>
        /// wertet die Antwort der Kommandoanfrage aus
        /// </summary>
        /// <param name="aAnswer">Kommandoantwort</param>
        public string[][] AnswerSYSGetInfoData(byte[] aAnswer)
        {
            int nPos = 0;
            List<string[]> aInfoText = new List<string[]>();
            // Each line is a device string followed by a UTF-8 info text. Both move nPos forward,
            // and the loop stops once at most one byte remains.
            while (nPos + 1 < aAnswer.Length) // bis das Array endet
            {
                string szValue = UdsStringHelper.GetFrom(Translations, aAnswer, ref nPos);
                string szInfoTxt = ArrayExtension.ToUtf8String(aAnswer, ref nPos, true);
                string[] aLine = new string[] { szValue, szInfoTxt };

                aInfoText.Add(aLine);

            }

            return aInfoText.ToArray();
        }

        /// <summary>
        /// erzeugt den Kommandotext, um den Basiscode festzulegen
        /// </summary>
        /// <param name="nDongleID">die Dongle-ID</param>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestSYSSetDongleID(UInt32 nDongleID) => new byte[] { (byte)Commands.SYSSetDongleID }.AddArray(BitConverter.GetBytes(nDongleID));

        public byte[] RequestSYSWriteControlCommand(byte[] aCtrlCommand)
        {
            return new byte[] { (byte)Commands.SYSUCtrl }.AddArray(aCtrlCommand);
        }

        /// <summary>
        /// wertet die Antwort der Kommandoanfrage aus
        /// </summary>
        /// <param name="aAnswer">Kommandoantwort</param>
        public byte[] AnswerSYSWriteControlCommand(byte[] aAnswer)
        {
            CheckAnswer(Commands.SYSUCtrl, aAnswer, 0, false);

            // The control answer is returned without the leading answer code. A zero minimum means
            // only the answer code must be present.
            return aAnswer.SubArray(1);
        }

        #endregion

        #region Konfigurationsbefehle (Config-Commands - CFG)

        /// <summary>
        /// erzeugt den Kommandotext für die Anfrage der Informationen
        /// </summary>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestCFGGetInfo() => new byte[] { (byte)Commands.CFGGetInfo };

        /// <summary>
        /// wertet die Antwort aus
        /// </summary>
        /// <param name="aAnswer">Antwort</param>
        public Data.SettingInfo AnswerCFGGetInfo(byte[] aAnswer)
        {
            CheckAnswer(Commands.CFGGetInfo, aAnswer, 1, false);

            Data.SettingInfo oInfo = new Data.SettingInfo();
            // Each handle entry is 5 bytes: a 1-byte handle ID and a 32-bit value. A trailing part
            // shorter than 5 bytes is ignored.
            for (int n = 1, len = aAnswer.Length, cHandle; n + 5 <= len; n += 5)
            {
                cHandle = aAnswer[n];
                try
                {
                    // An unknown handle ID makes the conversion throw. That entry is skipped and
                    // the loop goes on with the next one.
                    RalleRex.Data.Handles.IDs eHandle = ((HandleIds)cHandle).ToExtEnum<RalleRex.Data.Handles.IDs>();
                    UInt32 nValue = BitConverter.ToUInt32(aAnswer, n + 1);
                    oInfo.Handles[eHandle] = nValue;
                }
                catch
                {
                    // ignorieren, unbekanter Handle
                }
            }
            return oInfo;
        }

        /// <summary>
        /// erzeugt den Kommandotext für die Anfrage der Prüfsumme
        /// </summary>
        /// <param name="nHandle">Handle</param>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestCFGGetCrc(UInt32 nHandle) => new byte[] { (byte)Commands.CFGGetCrc }.AddArray(BitConverter.GetBytes(nHandle));

        /// <summary>
        /// wertet die Antwort aus
        /// </summary>
        /// <param name="aAnswer">Antwort</param>
        public UInt32 AnswerCFGGetCrc(byte[] aAnswer)
        {
            CheckAnswer(Commands.CFGGetCrc, aAnswer, 5, true);
            return BitConverter.ToUInt32(aAnswer, 1);
        }

        /// <summary>
        /// erzeugt den Kommandotext für "Übernehme als Fahrzeugstandard"
        /// </summary>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestCFGToStatic() => new byte[] { (byte)Commands.CFGToStatic };

        /// <summary>
        /// erzeugt den Kommandotext "Lade Fahrzeugstandard"
        /// </summary>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestCFGFromStatic() => new byte[] { (byte)Commands.CFGFromStatic };

        /// <summary>
        /// erzeugt den Kommandotext "Stelle Werkseinstellung her"
        /// </summary>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestCFGFromDefault() => new byte[] { (byte)Commands.CFGFromDefault };

        /// <summary>
        /// erzeugt den Kommandotext für die Anfrage einer Direktzugriffsgruppe
        /// </summary>
        /// <param name="wIndex">IE_2</param>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestCFGGetDirectGroup(UInt16 wIndex) => new byte[] { (byte)Commands.CFGGetDirectGroup }.AddArray(BitConverter.GetBytes(wIndex));

        /// <summary>
        /// wertet die Antwort aus
        /// </summary>
        /// <param name="aAnswer">Antwort</param>
        public Data.DirectGroup AnswerCFGGetDirectGroup(byte[] aAnswer)
        {
            // die folgende Mindestlänge ergibt sich so: <0><H><H><H>'\0'<i><i><i>'\0'
            if (aAnswer.Length < 8) { return null; }

            int nPos = 0;

            Data.DirectGroup oGroup = new Data.DirectGroup();
            oGroup.Title = UdsStringHelper.GetFrom(Translations, aAnswer, ref nPos);
            oGroup.Right = aAnswer.ToUI16(ref nPos);

            // A page needs at least a 4-byte handle plus its string. Any tail of 10 bytes or fewer
            // is dropped without being read.
            while (nPos + 10 < aAnswer.Length)
            {
                Data.DirectPage oPage = new Data.DirectPage();
                oPage.Handle = BitConverter.ToUInt32(aAnswer, nPos);
                nPos += 4;
                oPage.Title = UdsStringHelper.GetFrom(Translations, aAnswer, ref nPos);

                oGroup.Pages.Add(oPage);
            }

            return oGroup;
        }

        /// <summary>
        /// erzeugt den Kommandotext für die Anfrage der Beschreibung von einem Konfigurationsordner
        /// </summary>
        /// <param name="hSetting">Das Handle des Konfigurationsordners</param>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestCFGGetSetting(UInt32 hSetting) => new byte[] { (byte)Commands.CFGGetSetting }.AddArray(BitConverter.GetBytes(hSetting));

        /// <summary>
        /// erzeugt den Kommandotext für die Anfrage der Beschreibung von einem Konfigurationsordner
        /// </summary>
        /// <param name="wIndex">Der Index des Konfigurationsordners</param>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestCFGGetSetting(UInt16 wIndex) => new byte[] { (byte)Commands.CFGGetSetting }.AddArray(BitConverter.GetBytes(wIndex));

        /// <summary>
        /// wertet die Antwort der Kommandoabfrage aus
        /// </summary>
        /// <param name="aAnswer">Antwort</param>
        private Data.Setting ExtractSetting(byte[] aAnswer, ref int nPos)
        {
            Data.Setting oSetting = new Data.Setting();
            oSetting.Handle = BitConverter.ToUInt32(aAnswer, nPos); nPos += 4;
            oSetting.Level = aAnswer[nPos]; nPos += 1;
            oSetting.Right = BitConverter.ToUInt16(aAnswer, nPos); nPos += 2;
            oSetting.Flags = (Data.SettingFlags)aAnswer[nPos]; nPos += 1;
            oSetting.Extension = BitConverter.ToUInt64(aAnswer, nPos); nPos += 8;
            oSetting.Title = UdsStringHelper.GetFrom(Translations, aAnswer, ref nPos);

            return oSetting;
        }

        /// <summary>
        /// wertet die Antwort der Kommandoanfrage aus
        /// </summary>
        /// <param name="aAnswer">Antwort</param>
        public Data.Setting AnswerCFGGetSetting(byte[] aAnswer)
        {
            // 23 = the answer code plus the 22-byte minimum of one setting record.
            CheckAnswer(Commands.CFGGetSetting, aAnswer, 23, false);

            // Parsing starts after the answer code.
            int nPos = 1;
            return ExtractSetting(aAnswer, ref nPos);
        }

        /// <summary>
        /// erzeugt den Kommandotext für die Anfrage der Beschreibung von den Konfigurationsordnern
        /// </summary>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestCFGGetSettings() => new byte[] { (byte)Commands.CFGGetSettings };

        /// <summary>
        /// wertet die Antwort der Kommandoabfrage aus
        /// </summary>
        /// <param name="aAnswer">Antwort</param>
        public Data.SettingList AnswerCFGGetSettings(byte[] aAnswer)
        {
            int nPos = 0;
            Data.SettingList oList = new Data.SettingList(null);

            // 22 bytes is the fixed head of one setting (4+1+2+1+8) plus room for its string. The
            // loop ends when fewer bytes remain, and any leftover bytes are ignored. The loop
            // starts at index 0, so no command byte is skipped.
            while (nPos + 22 <= aAnswer.Length)
            {
                oList.Add(ExtractSetting(aAnswer, ref nPos));
            }

            return oList;
        }

        /// <summary>
        /// erzeugt den Kommandotext für die Anfrage der Beschreibung von einer Eigenschaft
        /// </summary>
        /// <param name="nHandle">Das Handle der Eigenschaft</param>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestCFGGetProperty(UInt32 nHandle) => new byte[] { (byte)Commands.CFGGetProperty }.AddArray(BitConverter.GetBytes(nHandle));

        /// <summary>
        /// erzeugt den Kommandotext für die Anfrage der Beschreibung von einer Eigenschaft
        /// </summary>
        /// <param name="hDirectory">Das Handle des Konfigurationsordners in dem die Eigenschaft steht</param>
        /// <param name="wIndex">Der Index der Eigenschaft im Konfigurationsordner</param>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestCFGGetProperty(UInt32 hDirectory, UInt16 wIndex) =>
            new byte[] { (byte)Commands.CFGGetProperty }.AddArray(BitConverter.GetBytes(hDirectory)).AddArray(BitConverter.GetBytes(wIndex));

        /// <summary>
        /// wertet die Antwort der Kommandoabfrage aus
        /// </summary>
        /// <param name="aAnswer">Antwort</param>
        private Data.Property ExtractProperty(byte[] aAnswer, ref int nPos)
        {
            Data.Property oProp = new Data.Property();

            oProp.Handle = BitConverter.ToUInt32(aAnswer, nPos); nPos += 4;
            oProp.Right = BitConverter.ToUInt16(aAnswer, nPos); nPos += 2;
            oProp.DataType = ConvertEnum((DataTypes)aAnswer[nPos]); nPos += 1;
            oProp.EditType = ConvertEnum((EditTypes)aAnswer[nPos]); nPos += 1;
            oProp.ViewType = ConvertEnum((ViewTypes)aAnswer[nPos]); nPos += 1;
            oProp.Flags = (Data.PropertyFlags)aAnswer[nPos]; nPos += 1;

            oProp.Multiplier = BitConverter.ToUInt16(aAnswer, nPos); nPos += 2;
            oProp.Divisor = BitConverter.ToUInt16(aAnswer, nPos); nPos += 2;

            oProp.Format = aAnswer[nPos]; nPos += 1;
            // This byte is skipped. The fixed part must stay 28 bytes.
            nPos += 1; // reserverd

            oProp.MemoryExtension = new Data.MemoryExtensions() { DataBase = aAnswer.SubArray(nPos, 8) }; nPos += 8;
            oProp.ValueExtension = new Data.ValueExtensions() { DataBase = aAnswer.SubArray(nPos, 8) }; nPos += 8;

            oProp.Title = UdsStringHelper.GetFrom(Translations, aAnswer, ref nPos);
            oProp.Unit = UdsStringHelper.GetFrom(Translations, aAnswer, ref nPos);

            // Only these edit types can be written. Every other type, including an unknown one
            // that maps through, is marked read-only.
            switch (oProp.EditType)
            {
                case ED.EditTypes.TextBox:
                case ED.EditTypes.ComboBox:
                case ED.EditTypes.CheckBox:
                case ED.EditTypes.Time:
                case ED.EditTypes.Password:
                    break;

                default:
                    oProp.IsReadOnly = true;
                    break;
            }

            // Data type 0 (None) has no value. It is marked both read-only and write-only, so it
            // is never read or written.
            if ((byte)oProp.DataType == 0)
            {
                oProp.IsReadOnly = oProp.IsWriteOnly = true;
            }

            return oProp;
        }

        /// <summary>
        /// wertet die Antwort der Kommandoabfrage aus
        /// </summary>
        /// <param name="aAnswer">Antwort</param>
        public Data.Property AnswerCFGGetProperty(byte[] aAnswer)
        {
            // 45 = the answer code plus the 44-byte minimum of one property record.
            CheckAnswer(Commands.CFGGetProperty, aAnswer, 45, false);

            int nPos = 1;
            return ExtractProperty(aAnswer, ref nPos);
        }

        /// <summary>
        /// erzeugt den Kommandotext für die Anfrage die Eigenschaftenliste eines Konfigurationsordners
        /// </summary>
        /// <param name="hDirectory">Das Handle des Konfigurationsordners</param>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestCFGGetProperties(UInt32 hDirectory) => new byte[] { (byte)Commands.CFGGetProperties }.AddArray(BitConverter.GetBytes(hDirectory));

        /// <summary>
        /// wertet die Antwort der Kommandoabfrage aus
        /// </summary>
        /// <param name="aAnswer">Antwort</param>
        public Data.PropertyList AnswerCFGGetProperties(byte[] aAnswer)
        {
            int nPos = 0;
            Data.PropertyList oList = new Data.PropertyList();

            // 44 bytes is the minimum for one property: a 28-byte fixed head
            // (4+2+1+1+1+1+2+2+1+1+8+8) plus room for the title and unit strings. The loop starts
            // at index 0.
            while (nPos + 44 <= aAnswer.Length)
            {
                oList.Add(ExtractProperty(aAnswer, ref nPos));
            }

            return oList;
        }

        /// <summary>
        /// erzeugt den Kommandotext für die Anfrage der Wertliste einer Eigenschaft
        /// </summary>
        /// <param name="hProperty">Das Handle der Eigenschaft</param>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestCFGGetValueList(UInt32 hProperty) => new byte[] { (byte)Commands.CFGGetValueList }.AddArray(BitConverter.GetBytes(hProperty));

        /// <summary>
        /// wertet die Antwort der Kommandoabfrage aus
        /// </summary>
        /// <param name="aAnswer">Antwort</param>
        public Data.ValueList AnswerCFGGetValueList(byte[] aAnswer)
        {
            CheckAnswer(Commands.CFGGetValueList, aAnswer, 1, false);

            Data.ValueList oList = new Data.ValueList();
            int nPos = 1; // nach dem Kommando-ID
            // The loop stops when at most one byte remains, so a lone trailing byte is not read as
            // an empty entry.
            while (nPos + 1 < aAnswer.Length)
            {
                oList.Add(UdsStringHelper.GetFrom(Translations, aAnswer, ref nPos));
            }

            return oList;
        }

        /// <summary>
        /// erzeugt den Kommandotext für die Anfrage der Werte einer Eigenschaft
        /// </summary>
        /// <param name="hProperty">Das Handle der Eigenschaft</param>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestCFGGetValue(UInt32 hProperty) => new byte[] { (byte)Commands.CFGGetValue }.AddArray(BitConverter.GetBytes(hProperty));

        /// <summary>
        /// wertet die Antwort der Kommandoabfrage aus
        /// </summary>
        /// <param name="aAnswer">Antwort</param>
        public byte[] AnswerCFGGetValue(byte[] aAnswer)
        {
            CheckAnswer(Commands.CFGGetValue, aAnswer, 1, false);

            // The value bytes are returned as they arrive. Interpreting them is left to the
            // caller.
            return aAnswer.SubArray(1); // der Kommando-ID weg
        }

        /// <summary>
        /// erzeugt den Kommandotext, um einer Eigenschaft einen Wert zuzuweisen
        /// </summary>
        /// <param name="hProperty">das zu ändernde Handle</param>
        /// <param name="aValue">der zuzuweisende Wert</param>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestCFGSetValue(UInt32 hProperty, byte[] aValue, UdsDevice.SetValueFlags eFlags) =>
            new byte[] { (byte)Commands.CFGSetValue }.Add((byte)ConvertEnum(eFlags)).AddArray(BitConverter.GetBytes(hProperty)).AddArray(aValue);

        /// <summary>
        /// wertet die Antwort der Kommandoabfrage aus
        /// </summary>
        /// <param name="aAnswer">Antwort</param>
        public byte[] AnswerCFGSetValue(byte[] aAnswer)
        {
            CheckAnswer(Commands.CFGSetValue, aAnswer, 1, false);

            return aAnswer.SubArray(1);
        }

        public byte[] RequestCFGBtnClick(uint hProperty)
        {
            return new byte[] { (byte)Commands.CFGBtnClick }.AddArray(BitConverter.GetBytes(hProperty));
        }

        public byte[] RequestCFGGetDirectoryValues(uint hDirectory)
        {
            return new byte[] { (byte)Commands.CFGGetDirValues }.AddArray(BitConverter.GetBytes(hDirectory));
        }

        public byte[] AnswerCFGGetDirectoryValues(byte[] aAnswer)
        {
            CheckAnswer(Commands.CFGGetDirValues, aAnswer, 1, false);

            return aAnswer.SubArray(1);
        }

        public byte[] RequestCFGGetAllValues()
        {
            return new byte[] { (byte)Commands.CFGGetAllValues };
        }

        public byte[] AnswerCFGGetAllValues(byte[] aAnswer)
        {
            CheckAnswer(Commands.CFGGetAllValues, aAnswer, 1, false);

            return aAnswer.SubArray(1);
        }

        public byte[] RequestCFGGetListValues(UInt32[] aProperties)
        {
            byte[] aData = new byte[] { (byte)Commands.CFGGetListValues };
            // The handles are sent one after another, 4 bytes each, with no count prefix. An empty
            // array sends just the command byte.
            foreach (uint nProperty in aProperties)
            {
                aData = aData.AddArray(BitConverter.GetBytes(nProperty));
            }

            return aData;
        }

        public byte[] AnswerCFGGetListValues(byte[] aAnswer)
        {
            CheckAnswer(Commands.CFGGetListValues, aAnswer, 1, false);

            return aAnswer.SubArray(1);
        }

        public byte[] RequestCFGSetListValues(byte[] aValues)
        {
            return new byte[] { (byte)Commands.CFGSetListValues }.AddArray(aValues);
        }

        #endregion

        #region Speicherbefehle (Memory Commands - MEM)

        /// <summary>
        /// erzeugt den Kommandotext, um Informationen über den internen Speicher anzufragen
        /// </summary>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestMEMGetMemoryInfo() => new byte[] { (byte)Commands.MEMGetInfo };

        /// <summary>
        /// wertet die Antwort der Kommandoanfrage aus
        /// </summary>
        /// <param name="aAnswer">Kommandoantwort</param>
        public Data.MemoryInfo AnswerMEMGetMemoryInfo(byte[] aAnswer)
        {
            CheckAnswer(Commands.MEMGetInfo, aAnswer, 10);

            // Only byte 9 is used. The answer must still be exactly 10 bytes long.
            return new RalleRex.Data.MemoryInfo() { MemoryCount = aAnswer[9] };
        }

        /// <summary>
        /// erzeugt den Kommandotext, um einen Inhalt des internen Speichers zu löschen
        /// </summary>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestMEMErase(RalleRex.Data.Memory.ContentTypes eContentType, string szPassword)
        {
            byte[] aPayload = new byte[] { (byte)Commands.MEMErase }.Add((byte)ConvertEnum(eContentType));

            // The password is sent only when it is not null, as a UTF-8 byte array built with the
            // flag set to true. Without a password, the payload is just the command and the
            // content type.
            if (szPassword != null) { aPayload = aPayload.AddArray(szPassword.ToUtf8ByteArray(true)); }

            return aPayload;
        }

        /// <summary>
        /// erzeugt den Kommandotext um den Speicher zu formatiern
        /// </summary>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestMEMFormat() => new byte[] { (byte)Commands.MEMFormat };

        /// <summary>
        /// erzeugt den Kommandotext, um einen Datensatz anzufragen
        /// </summary>
        /// <param name="byMemoryIndex">die Information, aus welchem Speicher die Daten kommen</param>
        /// <param name="wRecordIndex">die Information, aus welcher Stelle des Speichers die Daten kommen</param>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestRECGetRecordInfo(byte byMemoryIndex, UInt16 wRecordIndex) => new byte[] { (byte)Commands.MEMGetRecordInfo }.Add(byMemoryIndex).AddArray(BitConverter.GetBytes(wRecordIndex));

        /// <summary>
        /// wertet die Antwort der Kommandoanfrage aus
        /// </summary>
        /// <param name="aAnswer">Kommandoantwort</param>
        public Data.Record AnswerRECGetRecordInfo(byte[] aAnswer)
        {
            CheckAnswer(Commands.MEMGetRecordInfo, aAnswer, 11, false);

            int nPos = 1;
            Data.Record oRecord = new Data.Record();
            // The event time comes in seconds since 2000-01-01. For example, 86400 gives
            // 2000-01-02.
            oRecord.EventTime = new DateTime(2000, 1, 1) + TimeSpan.FromSeconds(aAnswer.ToUI32(ref nPos));
            oRecord.CrashDistance = aAnswer.ToUI32(ref nPos);
            oRecord.CrashForceOriginal = aAnswer.ToUI8(ref nPos);
            oRecord.CrashForceActual = aAnswer.ToUI8(ref nPos);
            oRecord.GroupName = UdsStringHelper.GetFrom(Translations, aAnswer, ref nPos);

            // The revaluation flag is read only if there are bytes after the group name. A shorter
            // answer leaves the default value.
            if (nPos < aAnswer.Length) // am Ende hinzugefügt
            {
                oRecord.IsRevaluated = aAnswer.ToBool(ref nPos);
            }

            return oRecord;
        }

        /// <summary>
        /// erzeugt den Kommandotext, um einen Datensatz anzufragen
        /// </summary>
        /// <param name="byMemoryIndex">die Information, aus welchem Speicher die Daten kommen</param>
        /// <param name="wRecordIndex">die Information, aus welcher Stelle des Speichers die Daten kommen</param>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestRECGetRecordData(byte byMemoryIndex, UInt16 wRecordIndex) => new byte[] { (byte)Commands.MEMGetRecordData }.Add(byMemoryIndex).AddArray(BitConverter.GetBytes(wRecordIndex));

        /// <summary>
        /// erzeugt den Kommandotext um den Status der Datensätze zu setzen
        /// </summary>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestRECSetRecordsNotified() => new byte[] { (byte)Commands.MEMSetRecordsNotified };

        /// <summary>
        /// erzeugt den Kommandotext um den Datendownload Status der Datensätze zu setzen
        /// </summary>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestRECSetRecordsDown() => new byte[] { (byte)Commands.MEMSetRecordsDown };

        /// <summary>
        /// erzeugt den Kommandotext, um Informationen über eine Statistik anzufragen
        /// </summary>
        /// <param name="wIndex">der Index der Statistik</param>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestRECGetStatisticInfo(UInt16 wIndex) => new byte[] { (byte)Commands.MEMGetStatisticInfo }.AddArray(BitConverter.GetBytes(wIndex));

        /// <summary>
        /// wertet die Antwort der Kommandoanfrage aus
        /// </summary>
        /// <param name="aAnswer">Kommandoantwort</param>
        public Data.Statistic AnswerRECGetStatisticInfo(byte[] aAnswer)
        {
            CheckAnswer(Commands.MEMGetStatisticInfo, aAnswer, 2, false);

            // The item count is read from bytes 1..4, and the name starts at index 5. The minimum
            // length check of 2 does not cover these reads.
            return new RalleRex.Data.Statistic() { ItemCount = BitConverter.ToInt32(aAnswer, 1), Name = UdsStringHelper.GetFrom(Translations, aAnswer, 5) };
        }

        /// <summary>
        /// erzeugt den Kommandotext, um Statistik anzufragen
        /// </summary>
        /// <param name="wIndex">der Index der Statistik</param>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestRECGetStatisticData(UInt16 wIndex) => new byte[] { (byte)Commands.MEMGetStatisticData }.AddArray(BitConverter.GetBytes(wIndex));

        /// <summary>
        /// erzeugt den Kommandotext, um den Inhalt des Langzeitlogs anzufragen
        /// </summary>
        /// <param name="wIndex">der Index des Logs</param>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestRECGetLongTermLogInfo(UInt16 wIndex) => new byte[] { (byte)Commands.MEMGetLTLogInfo }.AddArray(BitConverter.GetBytes(wIndex));

        /// <summary>
        /// wert die Antwort der Kommandoabfrage aus
        /// </summary>
        /// <param name="aAnswer">die Antwort</param>
        public Data.LongTermLog AnswerRECGetLongTermLogInfo(byte[] aAnswer)
        {
            CheckAnswer(Commands.MEMGetLTLogInfo, aAnswer, 1, false);

            return new RalleRex.Data.LongTermLog();
        }

        /// <summary>
        /// erzeugt den Kommandotext, um die Daten des Langzeitlogs anzufragen
        /// </summary>
        /// <param name="wIndex">der Index der Log-Datei</param>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestRECGetLongTermLogData(UInt16 wIndex) => new byte[] { (byte)Commands.MEMGetLTLogData }.AddArray(BitConverter.GetBytes(wIndex));

        /// <summary>
        /// erzeugt den Kommandotext, um Informationen über eine Datei anzufragen
        /// </summary>
        /// <param name="wFileIndex">der Index der Datei</param>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestBINGetFileInfo(UInt16 wFileIndex) => new byte[] { (byte)Commands.MEMGetFileInfo }.AddArray(BitConverter.GetBytes(wFileIndex));

        /// <summary>
        /// wertet die Antwort der Kommandoanfrage aus
        /// </summary>
        /// <param name="aAnswer">Kommandoantwort</param>
        public Data.BinFile AnswerBINGetFileInfo(byte[] aAnswer)
        {
            // Only the handle at bytes 1..4 is used. The minimum of 4 does not cover a full 5-byte
            // read.
            CheckAnswer(Commands.MEMGetFileInfo, aAnswer, 4, false);

            return new RalleRex.Data.BinFile() { Handle = BitConverter.ToUInt32(aAnswer, 1) };
        }

        /// <summary>
        /// erzeugt den Kommandotext, um eine Datei anzufragen
        /// </summary>
        /// <param name="nHandle">das Handle der bereits angefragten Datei</param>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestBINGetFile(UInt32 nHandle) => new byte[] { (byte)Commands.MEMGetFile }.AddArray(BitConverter.GetBytes(nHandle));

        /// <summary>
        /// erzeugt den Kommandotext, um eine Datei zum Gerät hinzufügen
        /// </summary>
        /// <param name="nLength">die Länge der Datei</param>
        /// <param name="aFileInfo">die Info-Struktur der Datei</param>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestBINAddFile(Int32 nLength, byte[] aFileInfo) => new byte[] { (byte)Commands.MEMAddFile }.AddArray(BitConverter.GetBytes(nLength)).AddArray(aFileInfo);

        /// <summary>
        /// erzeugt den Kommandotext, um eine Datei zu löschen
        /// </summary>
        /// <param name="nHandle">das Handle der Datei</param>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestBINDelFile(UInt32 nHandle) => new byte[] { (byte)Commands.MEMDelFile }.AddArray(BitConverter.GetBytes(nHandle));

        #endregion

        #region Geräteerweiterungen (Device Extensions - SYS)

        /// <summary>
        /// erzeugt den Kommandotext, um erweiterte Daten zum Gerät hinzufügen
        /// </summary>
        /// <param name="nLength">die gesamte Länge der erweiterten Daten</param>
        /// <param name="aHeader">der Header der erweiterten Daten</param>
        /// <returns>erzeugte Daten</returns>
        public byte[] RequestEXTWriteExtendedData(Int32 nLength, byte[] aHeader) => new byte[] { (byte)Commands.EXTWriteExtendedData }.AddArray(BitConverter.GetBytes(nLength)).AddArray(aHeader);

        #endregion

        #region Hilfsmethoden, Konvertierungsmethoden usw.

        /// <summary>
        /// prüft, ob eine Nachricht ein Event ist (SYSEvent)
        /// </summary>
        /// <param name="aRxData">die zu prüfende Nachricht</param>
        public bool IsEvent(byte[] aRxData) => (aRxData[0] == (byte)(Commands.SYSEvent | Commands.AnswerMask));

        /// <summary>
        /// prüft, ob eine Nachricht eine Debug-Nachricht ist (SYSDebug)
        /// </summary>
        /// <param name="aRxData">die zu prüfende Nachricht</param>
        public bool IsDebug(byte[] aRxData) => (aRxData[0] == (byte)(Commands.SYSDebug | Commands.AnswerMask));

        /// <summary>
        /// prüft, ob eine Nachricht ein Error ist (SYSError)
        /// </summary>
        /// <param name="aRxData">die zu prüfende Nachricht</param>
        public bool IsError(byte[] aRxData) => (aRxData[0] == (byte)(Commands.SYSError | Commands.AnswerMask));

        /// <summary>
        /// prüft, ob eine Nachricht ein Event ist (SYSEvent) und dabei ein Fehler gemeldet wird (ErrorIds.GlobalError)
        /// </summary>
        /// <param name="aRxData">die zu prüfende Nachricht</param>
        public bool IsEventError(byte[] aRxData) => IsEvent(aRxData) && GetDeviceEvent(aRxData).EventID == UdsEvent.EventIds.GlobalError;

        /// <summary>
        /// prüft, ob die Antwort auf einen speziellen Befehl ist (Antwort-Bit)
        /// </summary>
        /// <param name="aTxData">die gesendete Nachricht</param>
        /// <param name="aRxData">die empfangene Antwort</param>
        public bool IsAnswer(byte[] aTxData, byte[] aRxData) => ((aTxData[0] | (byte)Commands.AnswerMask) == aRxData[0]);

        /// <summary>
        /// prüft, ob eine Nachricht ein Wartezustandsereignis ist
        /// </summary>
        /// <param name="aTxData">die zu prüfende Nachricht</param>
        public bool IsProcessEvent(byte[] aTxData, byte[] aRxData) // Zustand
        {
            // A wait event belongs to a command only if it is an InProcess event whose first data
            // byte, with the answer bit 0x80 cleared, equals the command byte that was sent. An
            // event with no data never matches.
            if (!IsEvent(aRxData)) { return false; }
            UdsEvent oEvent = GetDeviceEvent(aRxData);
            if (oEvent.EventID != UdsEvent.EventIds.InProcess) { return false; }
            if (oEvent.EventData.Length < 1) { return false; }
            // Bit 0x80 is masked off, so both a request byte and its answer form match the sent
            // command.
            return aTxData[0] == (oEvent.EventData[0] & (byte)0x7F);
        }

        /// <summary>
        /// wertet eine empfangene Ereignis-Nachricht aus (ohne es zu behandeln).
        /// </summary>
        /// <param name="aRxData">die zu wertende Nachricht</param>
        /// <returns>gibt das von der Nachricht gemeldete Ereignis</returns>
        /// <exception cref="AnswerLengthException">tritt auf, wenn die Länge des Datenarrays zu kurz ist.</exception>
        /// <exception cref="InvalidCommandException">tritt auf, wenn die Eventdaten nicht von einem Ereignis kommen.</exception>
        public UdsEvent GetDeviceEvent(byte[] aRxData)
        {
            // Five bytes is the minimum: the answer code plus a 32-bit event ID. Any further bytes
            // are passed on unparsed as EventData. Without them, EventData is left as the UdsEvent
            // constructor set it.
            CheckAnswer(Commands.SYSEvent, aRxData, 5, false);

            EventIds eEventId = (EventIds)BitConverter.ToUInt32(aRxData, 1);

            UdsEvent oEvent = new UdsEvent(ConvertEnum(eEventId));
            if (aRxData.Length >= 6) { oEvent.EventData = aRxData.SubArray(5); }

            return oEvent;
        }
        /// <summary>
        /// wertet eine empfangene Debug-Nachricht aus (ohne es zu behandeln).
        /// </summary>
        /// <param name="aRxData">die zu wertende Nachricht</param>
        /// <returns>gibt die von der Nachricht gemeldeten Debug-Informationen</returns>
        /// <exception cref="AnswerLengthException">tritt auf, wenn die Länge des Datenarrays zu kurz ist.</exception>
        /// <exception cref="InvalidCommandException">tritt auf, wenn die Nachricht nicht von einem Debug-Ereignis kommt.</exception>
        public UdsDebug GetDeviceDebug(byte[] aRxData) => new UdsDebug(aRxData);

        /// <summary>
        /// wertet eine empfangene Fehler-Nachricht aus (ohne es zu behandeln).
        /// </summary>
        /// <param name="aRxData">die zu wertende Nachricht</param>
        /// <returns>gibt die von der Nachricht gemeldeten Fehler</returns>
        /// <exception cref="AnswerLengthException">tritt auf, wenn die Länge des Datenarrays zu kurz ist.</exception>
        /// <exception cref="InvalidCommandException">tritt auf, wenn die Nachricht nicht von einem Fehler-Ereignis kommt.</exception>
        public UdsError GetDeviceError(byte[] aRxData)
        {
            // An error can also arrive as a SYSEvent carrying GlobalError. Its 4-byte event ID is
            // cut off, and byte 0 is rewritten to the SYSError answer code, so the SYSError layout
            // and the check below work on it. Example: [0x8E, 03 00 00 00, ids...] becomes [0x8F,
            // ids...]. Byte 0 of the new array is the last byte of the event ID and is
            // overwritten.
            if (IsEventError(aRxData))
            {
                // SubArray(4) keeps the last byte of the event ID as the new byte 0, which is then
                // replaced by the answer code.
                aRxData = aRxData.SubArray(4);
                aRxData[0] = (byte)(Commands.SYSError | Commands.AnswerMask);
            }

            // Five bytes is the minimum: the answer code plus a 4-byte error ID. Detail bytes for
            // the device-defined errors start at index 5. The reads below are not checked against
            // the length, so a short message throws out of BitConverter or the indexer.
            CheckAnswer(Commands.SYSError, aRxData, 5, false);

            string szTip = "";
            ErrorIds eErrorId = (ErrorIds)BitConverter.ToUInt32(aRxData, 1);
            UdsError.ErrorIds eErrorEx = UdsError.ErrorIds.Undefined;
            // An error ID with no mapping makes the conversion throw. The error then stays
            // Undefined, and the tip text with the raw ID is put in front of any message the
            // device sent.
            try { eErrorEx = ConvertEnum(eErrorId); }
            catch { szTip = String.Format(Strings.ProtocolError.ProtocolUndefinedError, (uint)eErrorId); }
            UdsError oError = new UdsError(eErrorEx) { IsFromDevice = true };

            // Every ErrorIds value in the 0x2001xxxx range maps to DefinedDeviceError. The real ID
            // is taken from eErrorId, and each case reads its own fixed layout of detail bytes
            // after index 5.
            if (eErrorEx == UdsError.ErrorIds.DefinedDeviceError)
            {
                switch (eErrorId)
                {
                    case ErrorIds.InvalidError: oError.Message = String.Format(Strings.DeviceError.InvalidError, aRxData[5], BitConverter.ToUInt16(aRxData, 6)); break;
                    case ErrorIds.InternalErrorNotInit: oError.Message = String.Format(Strings.DeviceError.InternalErrorNotInit, aRxData[5], aRxData[6]); break;
                    case ErrorIds.InvalidHandle: oError.Message = String.Format(Strings.DeviceError.InvalidHandle, aRxData[5], BitConverter.ToUInt32(aRxData, 6)); break;
                    case ErrorIds.InvalidDataSize: oError.Message = String.Format(Strings.DeviceError.InvalidDataSize, aRxData[5], BitConverter.ToUInt32(aRxData, 6), BitConverter.ToUInt16(aRxData, 10)); break;
                    case ErrorIds.InvalidStrSize: oError.Message = String.Format(Strings.DeviceError.InvalidStrSize, aRxData[5], BitConverter.ToUInt32(aRxData, 6), BitConverter.ToUInt32(aRxData, 10), BitConverter.ToUInt16(aRxData, 14)); break;
                    case ErrorIds.NameNotFound: oError.Message = String.Format(Strings.DeviceError.NameNotFound, aRxData[5], BitConverter.ToUInt32(aRxData, 6), BitConverter.ToUInt32(aRxData, 10)); break;
                    case ErrorIds.UnitNotFound: oError.Message = String.Format(Strings.DeviceError.UnitNotFound, aRxData[5], BitConverter.ToUInt32(aRxData, 6), BitConverter.ToUInt32(aRxData, 10)); break;
                    case ErrorIds.ListElementStrNotFound: oError.Message = String.Format(Strings.DeviceError.ListElementStrNotFound, aRxData[5], BitConverter.ToUInt32(aRxData, 6), BitConverter.ToUInt32(aRxData, 10)); break;
                    case ErrorIds.InvalidElement: oError.Message = String.Format(Strings.DeviceError.InvalidElement, aRxData[5], BitConverter.ToUInt32(aRxData, 6), aRxData[10]); break;
                    case ErrorIds.HookError: oError.Message = String.Format(Strings.DeviceError.HookError, BitConverter.ToUInt32(aRxData, 5)); break;
                    // This layout differs from the others: the 32-bit value is at index 5 and the
                    // single byte follows at index 9.
                    case ErrorIds.Unexpected: oError.Message = String.Format(Strings.DeviceError.Unexpected, aRxData[9], BitConverter.ToUInt32(aRxData, 5)); break;
                    case ErrorIds.FailedModInit: oError.Message = String.Format(Strings.DeviceError.FailedModInit, aRxData[5], BitConverter.ToUInt32(aRxData, 6)); break;
                    case ErrorIds.FailedModToStatic: oError.Message = String.Format(Strings.DeviceError.FailedModToStatic, aRxData[5], BitConverter.ToUInt32(aRxData, 6)); break;
                    case ErrorIds.FailedModSetDefault: oError.Message = String.Format(Strings.DeviceError.FailedModSetDefault, aRxData[5], BitConverter.ToUInt32(aRxData, 6)); break;
                    case ErrorIds.FailedModFromStatic: oError.Message = String.Format(Strings.DeviceError.FailedModFromStatic, aRxData[5], BitConverter.ToUInt32(aRxData, 6)); break;

                    // For a device-defined ID without its own case, all bytes after the ID are
                    // shown as hex.
                    default: oError.Message = String.Format(Strings.DeviceError.DefaultDeviceError, (uint)eErrorId, aRxData.SubArray(5).ToString(16)); break;
                }
            }
            else
            {
                // Outside the device-defined range, any bytes after the ID are read as a device
                // string from index 5.
                if (aRxData.Length >= 6)
                {
                    oError.TXMessage = UdsStringHelper.GetFrom(Translations, aRxData, 5);
                    oError.Message = szTip + oError.TXMessage;
                }
            }

            return oError;
        }

        /// <summary>
        /// wert die Anwort des Gerätes auf die Kommandoanfrage aus
        /// </summary>
        /// <param name="aRxData">die empfangene Nachricht</param>
        /// <param name="nStartIndex">die Position, an der die Informationen extrahiert werden sollen</param>
        /// <returns>gibt die von der Nachricht gemeldete Eigenschaftsinformation</returns>
        /// <exception cref="ProtocolException">tritt auf, wenn der Typ der Eigenschaft nicht von dieser klasse interpretiert werden kann.</exception>
        public Data.ValueInfo GetValueInfo(byte[] aRxData, ref int nStartIndex)
        {
            // The caller passes the start offset, which is usually past the message header.
            int nPos = nStartIndex; // um den Nachrichtenanfang (<0> oder <15>) zu ignorieren.

            Data.ValueInfo oInfo = new RalleRex.Data.ValueInfo();

            oInfo.ID = BitConverter.ToUInt32(aRxData, nPos); nPos += 4;
            oInfo.DataType = ConvertEnum((DataTypes)aRxData[nPos]); nPos += 1;
            oInfo.Count = aRxData[nPos]; nPos += 1;

            // die Länge des Speicherblocks wird aus der Anzahl der Werte und deren Datentyp errechnet.
            int nLength = 0;
            switch (oInfo.DataType)
            {
                case ED.DataTypes.Int8:
                case ED.DataTypes.UInt8:
                    nLength = oInfo.Count;
                    break;

                case ED.DataTypes.Int16:
                case ED.DataTypes.UInt16:
                    nLength = oInfo.Count * 2;
                    break;

                case ED.DataTypes.Int32:
                case ED.DataTypes.UInt32:
                    nLength = oInfo.Count * 4;
                    break;

                case ED.DataTypes.Int64:
                case ED.DataTypes.UInt64:
                case ED.DataTypes.GpsPoint:
                    nLength = oInfo.Count * 8;
                    break;

                case ED.DataTypes.Ascii:
                case ED.DataTypes.Utf8:
                    for (int n = 0; n < oInfo.Count; n++)
                    {
                        // Each string's length prefix is read at the current offset inside the
                        // block. For two strings of 3 and 5 bytes, nLength = (3+2) + (5+2) = 12.
                        nLength += BitConverter.ToUInt16(aRxData, nPos + nLength) + 2;
                    }
                    break;

                case ED.DataTypes.Version:
                    nLength = oInfo.Count * 16;
                    break;

                // A data type with no known size cannot be skipped, so parsing stops with an
                // exception rather than misreading the rest.
                default:
                    {
                        string szMessage = String.Format(Strings.ProtocolError.ProtocolValueInfoType, oInfo.DataType.ToString());
                        throw new ProtocolException(szMessage);
                    }
            }

            // The value block is copied out, and nPos moves past it to the name string.
            oInfo.Memory = aRxData.SubArray(nPos, nLength); nPos += nLength;

            // es folgt die Benennung als String (ErrorString)
            oInfo.Name = UdsStringHelper.GetFrom(Translations, aRxData, ref nPos);

            // RowData keeps the raw bytes of this entry, from the start through the name.
            // nStartIndex moves past them so the caller can parse the next entry.
            oInfo.RowData = aRxData.SubArray(nStartIndex, nPos - nStartIndex);
            nStartIndex += oInfo.RowData.Length;

            return oInfo;
        }

        /// <summary>
        /// konvertiert den Datentyp aus einer Enumeration in eine Protokollabhängige Enumeration
        /// </summary>
        /// <param name="eSrcEnum"></param>
        /// <returns></returns>
        public RalleRex.Data.Property.DataTypes ConvertEnum(DataTypes eSrcEnum) => eSrcEnum.ToExtEnum<RalleRex.Data.Property.DataTypes>();

        /// <summary>
        /// konvertiert den Datentyp aus einer Enumeration in eine Protokollabhängige Enumeration
        /// </summary>
        /// <param name="eSrcEnum"></param>
        /// <returns></returns>
        public DataTypes ConvertEnum(RalleRex.Data.Property.DataTypes eSrcEnum) => eSrcEnum.AsExtValue<DataTypes>();

        /// <summary>
        /// convertiert eine Enumeration in eine Protokollabhängige Enumeration
        /// </summary>
        /// <param name="eSrcEnum"></param>
        /// <returns></returns>
        public UdsDevice.SetValueFlags ConvertEnum(SetValueFlags eSrcEnum) => eSrcEnum.ToExtEnum<UdsDevice.SetValueFlags>();

        /// <summary>
        /// convertiert eine Enumeration in eine Protokollabhängige Enumeration
        /// </summary>
        /// <param name="eSrcEnum"></param>
        /// <returns></returns>
        public SetValueFlags ConvertEnum(UdsDevice.SetValueFlags eSrcEnum) => eSrcEnum.AsExtValue<SetValueFlags>();

        /// <summary>
        /// konvertiert den Datentyp aus einer Enumeration in die Uebertragungsenumeration
        /// </summary>
        /// <param name="eSrcEnum"></param>
        /// <returns></returns>
        public RalleRex.Data.Property.EditTypes ConvertEnum(EditTypes eSrcEnum) => eSrcEnum.ToExtEnum<RalleRex.Data.Property.EditTypes>();

        /// <summary>
        /// konvertiert den Datentyp aus einer Enumeration in die Uebertragungsenumeration
        /// </summary>
        /// <param name="eSrcEnum"></param>
        /// <returns></returns>
        public EditTypes ConvertEnum(RalleRex.Data.Property.EditTypes eSrcEnum) => eSrcEnum.AsExtValue<EditTypes>();

        /// <summary>
        /// konvertiert den Datentyp aus einer Enumeration in die Uebertragungsenumeration
        /// </summary>
        /// <param name="eSrcEnum"></param>
        /// <returns></returns>
        public RalleRex.Data.Property.ViewTypes ConvertEnum(ViewTypes eSrcEnum) => eSrcEnum.ToExtEnum<RalleRex.Data.Property.ViewTypes>();

        /// <summary>
        /// konvertiert den Datentyp aus einer Enumeration in die Uebertragungsenumeration
        /// </summary>
        /// <param name="eSrcEnum"></param>
        /// <returns></returns>
        public ViewTypes ConvertEnum(RalleRex.Data.Property.ViewTypes eSrcEnum) => eSrcEnum.AsExtValue<ViewTypes>();

        /// <summary>
        /// konvertiert den Statuswert aus einer Enumeration in die Uebertragungsenumeration
        /// </summary>
        /// <param name="eSrcEnum"></param>
        /// <returns></returns>
        public UdsDevice.Modes ConvertEnum(DevModes eSrcEnum) => eSrcEnum.ToExtEnum<UdsDevice.Modes>();

        /// <summary>
        /// konvertiert den Statuswert aus einer Enumeration in die Uebertragungsenumeration
        /// </summary>
        /// <param name="eSrcEnum"></param>
        /// <returns></returns>
        public DevModes ConvertEnum(UdsDevice.Modes eSrcEnum) => eSrcEnum.AsExtValue<DevModes>();

        /// <summary>
        /// konvertiert den Event-Status aus einer Enumeration in die Uebertragungsenumeration
        /// </summary>
        /// <param name="eSrcEnum"></param>
        /// <returns></returns>
        public UdsEvent.EventIds ConvertEnum(EventIds eSrcEnum) => eSrcEnum.ToExtEnum<UdsEvent.EventIds>();


        /// <summary>
        /// konvertiert den Event-Status aus einer Enumeration in die Uebertragungsenumeration
        /// </summary>
        /// <param name="eSrcEnum"></param>
        /// <returns></returns>
        public EventIds ConvertEnum(UdsEvent.EventIds eSrcEnum) => eSrcEnum.AsExtValue<EventIds>();

        /// <summary>
        /// konvertiert den Error-ID aus einer Enumeration in die Uebertragungsenumeration
        /// </summary>
        /// <param name="eSrcEnum"></param>
        /// <returns></returns>
        public UdsError.ErrorIds ConvertEnum(ErrorIds eSrcEnum) => eSrcEnum.ToExtEnum<UdsError.ErrorIds>();

        /// <summary>
        /// konvertiert den Error-ID aus einer Enumeration in die Uebertragungsenumeration
        /// </summary>
        /// <param name="eSrcEnum"></param>
        /// <returns></returns>
        public ErrorIds ConvertEnum(UdsError.ErrorIds eSrcEnum) => eSrcEnum.AsExtValue<ErrorIds>();

        /// <summary>
        /// konvertiert den Inhaltstyp aus einer Enumeration in die Uebertragungsenumeration
        /// </summary>
        /// <param name="eSrcEnum"></param>
        /// <returns></returns>
        public RalleRex.Data.Memory.ContentTypes ConvertEnum(ContentTypes eSrcEnum) => eSrcEnum.ToExtEnum<RalleRex.Data.Memory.ContentTypes>();

        /// <summary>
        /// konvertiert den Inhaltstyp aus einer Enumeration in die Uebertragungsenumeration
        /// </summary>
        /// <param name="eSrcEnum"></param>
        /// <returns></returns>
        public ContentTypes ConvertEnum(RalleRex.Data.Memory.ContentTypes eSrcEnum) => eSrcEnum.AsExtValue<ContentTypes>();

        /// <summary>
        /// konvertiert den Setup-Typ aus einer Enumeration in die Uebertragungsenumeration
        /// </summary>
        /// <param name="eSrcEnum"></param>
        /// <returns></returns>
        public RalleRex.Data.Setup.SetupPage.Categorys ConvertEnum(CategoryTypes eSrcEnum) => eSrcEnum.ToExtEnum<RalleRex.Data.Setup.SetupPage.Categorys>();

        /// <summary>
        /// konvertiert den Setp-Typ aus einer Enumeration in die Uebertragungsenumeration
        /// </summary>
        /// <param name="eSrcEnum"></param>
        /// <returns></returns>
        public CategoryTypes ConvertEnum(RalleRex.Data.Setup.SetupPage.Categorys eSrcEnum) => eSrcEnum.AsExtValue<CategoryTypes>();

        #endregion

        public string TraceInterpretData(byte[] aData)
        {
            // An empty message gives a fixed text rather than throwing on byte 0.
            if (aData.Length == 0) { return "- empty -"; }
            // Byte 0 is the command, with or without the answer bit 0x80.
            Commands eCommand = (Commands)aData[0];

            // bei Answer-Befehl ist die errechnete Commando-ID die, die zu erwarten ist.
            // Da das die OrByte-Maske nicht bekannt ist, wird dass nie erkannt, außer Antwortbit anstatt OR-Maske!
            bool bAnswer = eCommand.IsFlag(Commands.AnswerMask) == false;
            // The answer bit is cleared so that requests and answers land in the same case.
            // bAnswer, as computed above, is true when the bit is not set.
            eCommand = eCommand.SetFlag(Commands.AnswerMask, false);

            string szText = eCommand.ToString() + " ";

            switch (eCommand)
            {
                default: break;

                // Systembefehle ... 0x00 bis 0x0f
                case Commands.SYSGetInfoGroups: szText += bAnswer ? "fragt alle Gruppennamen vom Gerätepass ab. Die Namen werden auf dem Datenkanal übertragen." : String.Format("wurde erfolgreich beendet. Auf dem Datenkanal wurden {0} Byte(s) übertragen.", BitConverter.ToInt32(aData, 1)); break;
                case Commands.SYSGetInfoData: szText += bAnswer ? String.Format("fragt alle Informationen von der Gerätepassgruppe 0x{0:X4} ab. Die Informationen werden auf dem Datenkanal übertragen.", BitConverter.ToUInt16(aData, 1)) : String.Format("wurde erfolgreich beendet. Auf dem Datenkanal wurden {0} Byte(s) übertragen.", BitConverter.ToInt32(aData, 1)); break;

                case Commands.SYSEvent:
                    {
                        UdsEvent oData = GetDeviceEvent(aData);
                        switch (oData.EventID)
                        {
                            // These texts replace szText entirely, so the command-name prefix is
                            // dropped.
                            case UdsEvent.EventIds.ChangeServiceMode: szText = String.Format("Der Gerätestatus hat sich verändert. Der UDS-AT befindet sich jetzt im Mode 0x{0:X2}. Ausgelöst wurde die Änderung durch die Quelle mit der Nummer 0x{1:X2}.", oData.EventData[0], oData.EventData[1]); break;
                            case UdsEvent.EventIds.InProcess: szText = String.Format("{0} ist in Bearbeitung. Bitte warten ...", (Commands)oData.EventData[0]); break;
                            case UdsEvent.EventIds.GlobalError:
                                {
                                    UdsError oError = GetDeviceError(aData);
                                    szText += String.Format("hat mitgeteilt, dass ein Fehler aufgetreten ist der sich keiner Funktion zuordnen lässt. Die Fehler-ID lautet 0x{0:X8} und der Fehlertext \"{1}\".", (uint)oError.ErrorID, oError.Message);
                                }
                                break;
                            case UdsEvent.EventIds.ConfigStatusChange:
                                {
                                    // The status is read from event byte 1, not byte 0.
                                    szText += String.Format("hat mitgeteilt, dass sich der Status der Konfiguration geändert hat. Der neue Status lautet 0x{0:X2}.", oData.EventData[1]);
                                }
                                break;
                            case UdsEvent.EventIds.ValueChange: szText += String.Format("hat mitgeteilt, dass sich der Wert von mindestens einer Eigenschaft geändert hat: 0x{0:X8}, ...", BitConverter.ToUInt32(oData.EventData, 0)); break;
                            case UdsEvent.EventIds.PropertyChange:
                                {
                                    szText += "hat mitgeteilt, dass sich die Beschreibung von den folgenden Eigenschaften geändert hat: ";
                                    // The event data is read as a list of 32-bit handles, and the
                                    // trailing comma is then trimmed.
                                    foreach (uint nID in oData.EventData.ToArray<uint>())
                                    {
                                        szText += String.Format(" 0x{0:X8},", nID);
                                    }
                                    szText = szText.TrimEnd(',');
                                }
                                break;
                            case UdsEvent.EventIds.DirectoryChange:
                                {
                                    szText += "hat mitgeteilt, dass sich die Beschreibung von den folgenden Konfigurationsordnern geändert hat: ";
                                    foreach (uint nID in oData.EventData.ToArray<uint>())
                                    {
                                        szText += String.Format(" 0x{0:X8},", nID);
                                    }
                                    szText = szText.TrimEnd(',');
                                }
                                break;
                            case UdsEvent.EventIds.ContentChange:
                                {
                                    szText += "hat mitgeteilt, dass sich der Inhalt von den folgenden Konfigurationsordnern geändert hat: ";
                                    foreach (uint nID in oData.EventData.ToArray<uint>())
                                    {
                                        szText += String.Format(" 0x{0:X8},", nID);
                                    }
                                    szText = szText.TrimEnd(',');
                                }
                                break;

                            default: szText = String.Format("Das empfangene Ereignis kann nicht zugeordnet werden. Die Ereignis-ID lautet 0x{0:X8}.", (uint)oData.EventID); break;
                        }

                    }
                    break;

                case Commands.SYSError:
                    {
                        UdsError oError = GetDeviceError(aData);
                        szText += String.Format("hat den Fehler \"{0}\" mitgeteilt. Der Fehlertext lautet: \"{1}\".", oError.ErrorID.ToString(), oError.TXMessage);
                    }
                    break;

                // Konfigurationsbefehle ... 0x30 bis 0x3f
                case Commands.CFGGetSetting:
                    {
                        if (bAnswer)
                        {
                            szText += String.Format("fragt die Beschreibung von einem Konfigurationsordner ab. Der Index des Ordners lautet 0x{0:X4}.", BitConverter.ToUInt16(aData, 1));
                            break;
                        }
                        Data.Setting oSetting = AnswerCFGGetSetting(aData);
                        szText += String.Format("wurde erfolgreich beendet. Der Name des Konfigurationsordner lautet \"{0}\".", oSetting.Title);
                    }
                    break;

                case Commands.CFGGetProperty:
                    {
                        if (bAnswer)
                        {
                            // The request holds the folder handle at offset 1 and the index at
                            // offset 5.
                            szText += String.Format("fragt die Beschreibung von einer Eigenschaft ab. Der Index der Eigenschaft lautet 0x{0:X4}.", BitConverter.ToUInt16(aData, 5));
                            break;
                        }
                        Data.Property oProp = AnswerCFGGetProperty(aData);
                        szText += String.Format("wurde erfolgreich beendet. Der Name der Eigenschaft lautet \"{0}\".", oProp.Title);
                    }
                    break;

                case Commands.CFGGetValueList:
                    {
                        if (bAnswer)
                        {
                            szText += String.Format("fragt die Liste der möglichen Werte von einer Eigenschaft ab. Der Handle der Eigenschaft lautet 0x{0:X8}.", BitConverter.ToUInt32(aData, 1));
                            break;
                        }
                        // An answer here is parsed with the value-list layout, so CheckAnswer
                        // expects the CFGGetValueList answer code.
                        Data.ValueList oList = AnswerCFGGetValueList(aData);
                        szText += "wurde erfolgreich beendet. Die folgenden Werte wurden ermittelt:";
                        foreach (string szValue in oList)
                        {
                            szText += " \"" + szValue + "\",";
                        }
                        szText.TrimEnd(',');
                    }
                    break;

                case Commands.CFGGetValue:
                    {
                        if (bAnswer)
                        {
                            szText += String.Format("fragt den Wert von einer Eigenschaft ab. Der Handle der Eigenschaft lautet 0x{0:X8}.", BitConverter.ToUInt32(aData, 1));
                            break;
                        }
                        // An answer here carries the raw value bytes, so CheckAnswer
                        // expects the CFGGetValue answer code.
                        byte[] aValue = AnswerCFGGetValue(aData);
                        szText += String.Format("wurde erfolgreich beendet. Der Wert von der Eigenschaft lautet \"{0}\".", aValue.ToString(16));
                    }
                    break;
            }

            return szText;
        }

        public string Translate(UdsString oOrginal)
        {
            // Without a culture there is no translation table, so the device's own text is
            // returned.
            if (Translations == null) { return oOrginal.Original; }

            XmlTransString oString = Translations[oOrginal.StringID];
            // An unknown string ID is added with the device text as its default. A known one has
            // its default checked against the current device text.
            if (oString == null) { oString = Translations.AddNewString(oOrginal.StringID, oOrginal.Original); }
            else { oString = Translations.CheckDefaultString(oString, oOrginal.Original); }

            return oString.Translation;
        }
    }
}
