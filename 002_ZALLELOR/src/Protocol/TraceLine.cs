using System;
using ZALLELOR.Extensions;

namespace ZALLELOR.Protocol
{
    /// <summary>
    /// One entry of a trace log: its type, the time it was made, a text (errors, information),
    /// the bytes sent or received, or a customer object. Indent and Handle are set by the log that
    /// takes the line.
    /// </summary>
    public class TraceLine
    {
        public TraceLine(TraceTypes eType, byte[] aData)
        {
            Type = eType;
            Data = aData;
            TimeStamp = DateTime.Now;
        }

        private TraceLine(TraceTypes eType, string szText) : this(eType, (byte[])null)
        {
            Text = szText;
        }

        public static TraceLine ErrorCritical(string szError) { return new TraceLine(TraceTypes.ErrorCritical, szError); }
        public static TraceLine ErrorHandled(string szError) { return new TraceLine(TraceTypes.ErrorHandled, szError); }
        public static TraceLine Information(string szInformation) { return new TraceLine(TraceTypes.Information, szInformation); }
        public static TraceLine ReceivedData(byte[] aData) { return new TraceLine(TraceTypes.ReceivedData, aData); }
        public static TraceLine TransmitData(byte[] aData) { return new TraceLine(TraceTypes.TransmitData, aData); }
        public static TraceLine Customer(object oObject) { return new TraceLine(TraceTypes.Customer, (byte[])null) { CustomerObject = oObject }; }

        public TraceTypes Type { get; private set; }
        public DateTime TimeStamp { get; private set; }
        public int Indent { get; set; }
        public uint Handle { get; set; }
        public string Text { get; private set; }
        public object CustomerObject { get; private set; }

        /// <summary>The bytes of a data line, as they were transmitted; null for other lines.</summary>
        public byte[] Data { get; private set; }
        public byte[] Transmitted { get { return Data; } }

        public event InterpretTraceUnframedDelegate OnInterpretUnframed;
        public event InterpretTraceUncryptDelegate OnInterpretUncrypt;
        public event InterpretTraceUncompressDelegate OnInterpretUncompress;
        public event InterpretTraceInterpretedDelegate OnInterpretInterpreted;

        /// <summary>
        /// The text of the line at the given level, from the handler of that level; null when no
        /// handler is set.
        /// </summary>
        public string Interpret(TraceLevels eLevel)
        {
            switch (eLevel)
            {
                case TraceLevels.Unframed: return OnInterpretUnframed?.Invoke(this);
                case TraceLevels.Uncrypt: return OnInterpretUncrypt?.Invoke(this);
                case TraceLevels.Uncompress: return OnInterpretUncompress?.Invoke(this);
                case TraceLevels.Interpreted: return OnInterpretInterpreted?.Invoke(this);
                default: return Data == null ? null : Converter.DataConverter.ByteArrayToString(Data, 16);
            }
        }

        /// <summary>
        /// One line of the trace file: time, the type's three-letter code (NUL, EHI, ELO, INF,
        /// OBJ, RXD, TXD), the indent, then the text, the object or the bytes in hex followed by
        /// their interpretation where a handler gives one.
        /// </summary>
        public string ToFileString()
        {
            string szContent;
            switch (Type)
            {
                case TraceTypes.ReceivedData:
                case TraceTypes.TransmitData:
                    szContent = Interpret(TraceLevels.Transmitted) ?? string.Empty;
                    string szInterpreted = Interpret(TraceLevels.Interpreted);
                    if (!string.IsNullOrEmpty(szInterpreted))
                        szContent += " | " + szInterpreted;
                    break;
                case TraceTypes.Customer:
                    szContent = CustomerObject?.ToString() ?? string.Empty;
                    break;
                default:
                    szContent = Text ?? string.Empty;
                    break;
            }
            return TimeStamp.ToString("HH:mm:ss,fff") + " " + Type.ExtendedText() + " " + new string(' ', Math.Max(0, Indent) * 2) + szContent;
        }
    }
}
