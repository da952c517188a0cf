/*
 * Drives a device's boot-loader protocol through a courier object. Constructing a UdsBolo switches
 * the device into boot-loader mode, checks the protocol version, reads the flash layout and starts
 * two background read loops. Dispose or Release sends a jump command back to the application.
 * Every request goes through HandShake, which frames the payload with CRC, writes it, and polls
 * for a reply whose first byte is the request command with AnswerMask set. HandShake makes up to
 * three tries. A single Mutex serialises port access between HandShake and the scan threads, which
 * only read when they get the mutex within one millisecond.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using ZALLELOR;
using ZALLELOR.Extensions;
using ZALLELOR.IO;
using ZALLELOR.IO.DataManipulation;
using ZALLELOR.IO.Frame;

using Version = ZALLELOR.Version;

namespace RalleRex.Bolo
{
  public sealed class UdsBolo : IDisposable
  {

    #region Bolo UDS-Version

    /// <summary>
    /// VerifyVersion compares product and customer against this value, and JumpToBolo requires the
    /// device's protocol version to compare exactly equal to it.
    /// </summary>
    public static Version Version => new Version("ZALLELOR-BOLO 1.0.0");

    #endregion

    /// <summary>
    /// Delegates to Release, so disposing sends the device back to its application and throws if
    /// the boot loader can no longer be detected.
    /// </summary>
    public void Dispose()
    {
      Release();
    }

    #region Bolo Data

    #region Enumerations

    /// <summary>
    /// Reply codes are built by OR-ing a command with AnswerMask, so GetFlashInfo 0x04 is answered
    /// with 0x84, an event arrives as 0x8E and an error as 0x8F.
    /// </summary>
    [Flags]
    internal enum Commands : byte
    {
      JumpTo = 0x01,

      GetBoloStatus = 0x02,
      GetBoloVersion = 0x03,
      GetFlashInfo = 0x04,
      GetDeviceInfo = 0x05,

      Event = 0x0E,
      Error = 0x0F,

      GetAppVersion = 0x11,
      GetAppSignature = 0x12,
      SetAppSignature = 0x13,
      DelAppSignature = 0x14,

      GetFlashPage = 0x21,
      SetFlashPage = 0x22,
      DelFlashPage = 0x23,
      RefreshPage = 0x24,

      AnswerMask = 0x80,
    }

    /// <summary>
    /// Sent as the second byte of a JumpTo request; JumpToApplikation uses Applikation.
    /// </summary>
    internal enum DeviceModus : byte { Bolo = 0x01, Applikation = 0x02 }

    public enum EventIds : byte
    {
      /// <summary>
      /// Sent while the device is still working on a request; HandShake restarts its reply deadline
      /// when it sees one for the pending command.
      /// </summary>
      InProcess = 0x01,
    }
    #endregion

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool EnableEventScan
    {
      get { return mEnableEventScan; }
      // Each true assignment starts another thread running MainEventScan, with the caller's
      // cultures copied; false only clears the flag, and the running loop leaves at its next
      // check.
      set
      {
        mEnableEventScan = value;
        if (!value) { return; }
        new Thread(new ThreadStart(MainEventScan)) { Name = "bolo event scan", CurrentCulture = Thread.CurrentThread.CurrentCulture, CurrentUICulture = Thread.CurrentThread.CurrentUICulture }.Start();
      }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool mEnableEventScan;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal bool EnableAliveScan
    {
      get { return mEnableAliveScan; }
      // Same pattern as EnableEventScan, starting MainAliveScan on every true assignment.
      set
      {
        mEnableAliveScan = value;
        if (!value) { return; }
        new Thread(new ThreadStart(MainAliveScan)) { Name = "bolo alive scan", CurrentCulture = Thread.CurrentThread.CurrentCulture, CurrentUICulture = Thread.CurrentThread.CurrentUICulture }.Start();
      }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool mEnableAliveScan;

    /// <summary>
    /// PageSize through ApplicationRun are filled from the GetFlashInfo reply during construction.
    /// </summary>
    public ushort PageSize { get => mPageSize; set => mPageSize = value; }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] ushort mPageSize;

    public ushort PageCount { get => mPageCount; set => mPageCount = value; }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] ushort mPageCount;

    public ushort ConfigIndex { get => mConfigIndex; set => mConfigIndex = value; }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] ushort mConfigIndex;

    public ushort ConfigCount { get => mConfigCount; set => mConfigCount = value; }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] ushort mConfigCount;

    public ushort ApplicationIndex { get => mApplicationIndex; set => mApplicationIndex = value; }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] ushort mApplicationIndex;

    public ushort ApplicationCount { get => mApplicationCount; set => mApplicationCount = value; }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] ushort mApplicationCount;

    public uint ApplicationRun { get => mApplicationRun; set => mApplicationRun = value; }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] uint mApplicationRun;

    #endregion

    IUdsBolo Courier;
    /// <summary>
    /// The explicit cast throws InvalidCastException if the device's courier does not implement
    /// IUdsBolo.
    /// </summary>
    public UdsBolo(UdsDevice oDevice) : this((IUdsBolo)oDevice.Courier) { }
    /// <summary>
    /// Guards the courier so a HandShake exchange and a scan-thread read never interleave on the
    /// port.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] Mutex PortMutex = new Mutex();

    /// <summary>
    /// HandShake waits this long for the port before throwing a TimeoutException.
    /// </summary>
    readonly TimeSpan PortMutexTimeOut = TimeSpan.FromMilliseconds(2000);
    /// <summary>
    /// The reply window for one HandShake try, restarted by each matching InProcess event.
    /// </summary>
    readonly TimeSpan HandShakeTimeOut = TimeSpan.FromMilliseconds(100);
    readonly TimeSpan ALiveScanTimeHop = TimeSpan.FromMilliseconds(500);
    readonly TimeSpan EventScanTimeHop = TimeSpan.FromMilliseconds(200);
    internal static TimeSpan DevRebootTimeOut = TimeSpan.FromMilliseconds(2000);
    /// <summary>
    /// Pause after the jump-to-application command before the courier is switched back.
    /// </summary>
    internal static TimeSpan ShutDownTimeOut = TimeSpan.FromMilliseconds(1000);

    /// <summary>
    /// Runs JumpToBolo immediately. A constructed instance therefore has the port open, the flash
    /// info loaded and the scans started, and any failure propagates out of the constructor.
    /// </summary>
    internal UdsBolo(IUdsBolo iUdsBolo)
    {
      // init
      Courier = iUdsBolo;

      // start bolo communication
      JumpToBolo();
    }

    /// <summary>
    /// Major 0 accepts any minor version, major 1 only minor 0, and any other major is rejected;
    /// for example 1.0.5 passes, while 1.1.0 and 2.0.0 fail.
    /// </summary>
    public static bool VerifyVersion(Version oVersion)
    {
      // The comparison is true when the identifications are equal.
      if (!Version.Product.stricmp(oVersion.Product)) { return false; } // product identification invalid
      if (!Version.Customer.stricmp(oVersion.Customer)) { return false; } // customer identification invalid
      switch (oVersion.Major) // version compare
      {
        case 0x00:
          return true;

        case 0x01:
          return (oVersion.Minor == 0x00);

        default:
          return false;
      }
    }

    public static readonly int SignSource = 0x0110;
    public static readonly int SignTarget = 0x0100;
    public static readonly int SignSize = 0x10;

    /// <summary>
    /// These helpers read index 0 without a length check, so an empty array throws
    /// IndexOutOfRangeException; HandShake only calls them with non-empty replies.
    /// </summary>
    public static bool IsEvent(byte[] aData) => (aData[0] == (byte)(Commands.Event | Commands.AnswerMask));
    public static bool IsError(byte[] aData) => (aData[0] == (byte)(Commands.Error | Commands.AnswerMask));
    /// <summary>
    /// For example, a request starting 0x21 is matched by a reply starting 0xA1.
    /// </summary>
    public static bool IsAnswer(byte[] aTxData, byte[] aRxData) => ((aTxData[0] | (byte)Commands.AnswerMask) == aRxData[0]);
    /// <summary>
    /// Needs at least three bytes: 0x8E, then InProcess, then the answer code of the pending
    /// command. For example, request 0x22 matches event bytes 8E 01 A2, because 0x22 XOR 0xA2 is
    /// 0x80.
    /// </summary>
    public bool IsProcessEvent(byte[] aTxData, byte[] aRxData)
    {
      if (aRxData.Length < 3) { return false; }
      if (!IsEvent(aRxData)) { return false; }
      if (aRxData[1] != (byte)EventIds.InProcess) { return false; }
      return ((aTxData[0] ^ aRxData[2]) == (byte)Commands.AnswerMask);
    }

    /// <summary>
    /// Checks in order: null or empty throws AnswerNullException, length is exact or a minimum
    /// depending on bLengthExplicit, and the first byte must equal the command OR AnswerMask.
    /// </summary>
    void CheckAnswer(Commands eCommand, byte[] aAnswer, int nSollLength, bool bLengthExplicit = true)
    {
      // init
      if ((aAnswer == null) || (aAnswer.Length == 0)) { throw new AnswerNullException((byte)eCommand); }

      // length
      if (bLengthExplicit) { if (aAnswer.Length != nSollLength) { throw new AnswerLengthException(aAnswer[0], aAnswer.Length, nSollLength); } }
      else { if (aAnswer.Length < nSollLength) { throw new AnswerLengthException(aAnswer[0], aAnswer.Length, nSollLength); } }

      // command
      if ((((byte)eCommand) | (byte)Commands.AnswerMask) != aAnswer[0]) { throw new InvalidCommandException((byte)(((byte)eCommand) | (byte)Commands.AnswerMask), aAnswer[0]); }
    }

    #region Port access

    /// <summary>
    /// Frames with CRC and with RLE and encryption off; IsDetectBolo builds its request with the
    /// same settings.
    /// </summary>
    void WriteCommand(byte[] aRequest)
    {
      // make frame
      byte[] aFrame = DleStxOpt.MakeFrame(aRequest, RleTypes.Off, CryptTypes.Off, CrcTypes.Crc);

      // send it
      Courier.WriteCommand(aFrame);
    }

    /// <summary>
    /// Returns an empty array when the courier yields no complete frame, and callers treat that as
    /// nothing received yet.
    /// </summary>
    byte[] ReadCommand()
    {
      byte[] aMsg = new byte[0];

      // read frame
      List<byte> aFrame = DleStxOpt.ExtractFrame(new List<byte>(Courier.ReadCommand()), CrcTypes.Crc, true);
      if (aFrame.Count == 0) { return aMsg; }

      // extraxt msg
      return DleStxOpt.ExtractMsg(aFrame.ToArray(), CrcTypes.Crc);
    }

    /// <summary>
    /// The mutex is held across all three tries and released in finally, so the scan threads stay
    /// off the port for the whole exchange.
    /// </summary>
    byte[] HandShake(byte[] aRequest)
    {
      // init
      if (!PortMutex.WaitOne(PortMutexTimeOut)) { throw new TimeoutException(string.Format(Strings.BoloError.HandShakeMutexTimeOut, PortMutexTimeOut)); }
      // After three failed tries nTry ends at 4, so the timeout message decrements it to report 3.
      int nTry = 0;
      try
      {
        // scan
        while (++nTry <= 3)
        {
          // send request
          WriteCommand(aRequest);

          // wait for answer
          DateTime oTimeOut = (DateTime.Now + HandShakeTimeOut);
          do
          {
            // read answer
            byte[] aAnswer = ReadCommand();
            // In a do-while, continue jumps to the deadline check, so an empty read still counts
            // against HandShakeTimeOut.
            if (aAnswer.Length == 0) { Thread.Sleep(10); continue; }

            // empty request
            if (aRequest.Length == 0)
            {
              // An empty request is the protocol version query: the first 16-byte reply is
              // accepted without checking its first byte.
              if (aAnswer.Length != 0x10) { continue; }
              return aAnswer;
            }

            // event handling
            if (IsError(aAnswer)) { throw new BoloException(aAnswer.ToString(0x10)); }
            if (IsEvent(aAnswer))
            {
              if (!IsProcessEvent(aRequest, aAnswer)) { continue; }
              // Each InProcess event for this command restarts the window, so a long flash
              // operation may exceed 100 ms as long as events keep arriving.
              oTimeOut = (DateTime.Now + HandShakeTimeOut);
              continue;
            }

            // normal request
            if (!IsAnswer(aRequest, aAnswer)) { continue; }
            return aAnswer;
          }
          while (DateTime.Now < oTimeOut);
        }
      }
      finally { PortMutex.ReleaseMutex(); }

      // answer timeout
      throw new TimeoutException(string.Format(Strings.BoloError.HandShakeTryCountOut, --nTry, HandShakeTimeOut, aRequest.ToString(0x10)));
    }

    /// <summary>
    /// Reads whatever arrives while no HandShake holds the port and discards it. After an empty
    /// read it sleeps in 10 ms steps before trying again, and any exception except
    /// ThreadAbortException is swallowed so the loop keeps running.
    /// </summary>
    void MainEventScan()
    {
      // init
      mEnableEventScan = true;
      try
      {
        // scan loop
        while (mEnableEventScan)
        {
          try
          {
            // read port, if free
            byte[] aFrame = null;
            if (PortMutex.WaitOne(1))
            {
              try { aFrame = ReadCommand(); }
              finally { PortMutex.ReleaseMutex(); }
            }

            // no answer
            if ((aFrame == null) || (aFrame.Length == 0)) { DateTime oTimeOut = DateTime.Now; while (mEnableAliveScan && (DateTime.Now - oTimeOut < EventScanTimeHop)) { Thread.Sleep(10); } continue; }

            // error
            if (IsError(aFrame)) { continue; }

            // event
            if (IsEvent(aFrame)) { continue; }
          }
          catch (ThreadAbortException) { break; }
          catch { }
        }
      }
      catch { }
      mEnableEventScan = true;
    }

    /// <summary>
    /// Same read-and-discard loop as MainEventScan, with the longer ALiveScanTimeHop pause after an
    /// empty read.
    /// </summary>
    void MainAliveScan()
    {
      // init
      mEnableAliveScan = true;
      try
      {
        // scan loop
        while (mEnableAliveScan)
        {
          try
          {
            // read port, if free
            byte[] aFrame = null;
            if (PortMutex.WaitOne(1))
            {
              try { aFrame = ReadCommand(); }
              finally { PortMutex.ReleaseMutex(); }
            }

            // no answer
            if ((aFrame == null) || (aFrame.Length == 0)) { DateTime oTimeOut = DateTime.Now; while (mEnableAliveScan && (DateTime.Now - oTimeOut < ALiveScanTimeHop)) { Thread.Sleep(10); } continue; }

            // error
            if (IsError(aFrame)) { continue; }
          }
          catch (ThreadAbortException) { break; }
          catch { }
        }
      }
      catch { }
      mEnableAliveScan = true;
    }
    #endregion

    #region Bolo communication

    /// <summary>
    /// A null device yields false instead of an exception.
    /// </summary>
    public static bool IsDetectBolo(UdsDevice oDevice) => ((oDevice != null) && IsDetectBolo((IUdsBolo)oDevice.Courier));
    /// <summary>
    /// A BoloDetected flag short-circuits without port traffic. Otherwise this makes up to three
    /// 100 ms windows, each sending an empty-payload frame and accepting a 16-byte reply whose
    /// product matches. It throws ProtocolException if the port cannot be opened.
    /// </summary>
    internal static bool IsDetectBolo(IUdsBolo iUdsBolo)
    {
      // verify courier
      if (iUdsBolo == null) { throw new ArgumentNullException(); }

      // check if already detected
      if (iUdsBolo.BoloStatus.IsFlag(BoloStates.BoloDetected)) { return true; }

      // scan
      int nTry = 0;
      bool bOpen = false;
      try
      {
        // detect command
        iUdsBolo.BoloStatus |= BoloStates.BoloDetecting;
        while (++nTry <= 3)
        {
          // connect
          if (!iUdsBolo.IsOpen) { bOpen = iUdsBolo.Open(); if (!bOpen) { throw new ProtocolException(Strings.BoloError.ProtocolDetectVersion); } }

          // send request
          byte[] aRequest = DleStxOpt.MakeFrame(new byte[0], RleTypes.Off, CryptTypes.Off, CrcTypes.Crc);
          iUdsBolo.WriteCommand(aRequest);

          // wait for answer
          DateTime oTimeOut = (DateTime.Now + TimeSpan.FromMilliseconds(100));
          do
          {
            // read answer
            List<byte> aFrame = DleStxOpt.ExtractFrame(new List<byte>(iUdsBolo.ReadCommand()), CrcTypes.Crc, true);
            if (aFrame.Count == 0) { continue; }
            byte[] aAnswer = DleStxOpt.ExtractMsg(aFrame.ToArray(), CrcTypes.Crc);
            // Replies of any length other than 16 bytes wait 10 ms and are skipped.
            if (aAnswer.Length != 0x10) { Thread.Sleep(10); continue; }

            // check version
            Version oVersion = new Version(aAnswer);
            // Only the product identification is compared here, not the customer or the version
            // numbers.
            if (!Version.Product.strnicmp(oVersion.Product)) { continue; }

            // save state
            iUdsBolo.BoloStatus |= BoloStates.BoloDetected;

            // got it
            return true;
          }
          while (DateTime.Now < oTimeOut);
        }
      }
      finally
      {
        // restore port
        if (bOpen) { iUdsBolo.Close(); }

        // restore status 
        iUdsBolo.BoloStatus &= ~BoloStates.BoloDetecting;
      }
      return false;
    }
    #endregion

    #region Protocol handling

    /// <summary>
    /// If no boot loader answers, the device is commanded into boot-loader mode with DeviceHallowed
    /// set, and detection runs again. The second detection's result is not checked, so a silent
    /// device surfaces as a HandShake timeout.
    /// </summary>
    void JumpToBolo()
    {
      try
      {
        // in progress
        Courier.BoloStatus |= BoloStates.SwitchingToBolo;

        // init
        if (!IsDetectBolo(Courier))
        {
          try
          {
            // detect failed, command to bolo mode
            Courier.BoloStatus |= BoloStates.DeviceHallowed;
            Courier.SetToBoloMode();
            IsDetectBolo(Courier);
          }
          finally { Courier.BoloStatus &= ~BoloStates.DeviceHallowed; }
        }
        // IsDetectBolo closes a port it opened itself, so the port is opened again before
        // HandShake uses it.
        Courier.Open();

        // protocol check
        Version oVersion = GetProtocolVersion();
        // Stricter than VerifyVersion: any difference from UdsBolo.Version aborts the switch.
        if (oVersion.Compare(UdsBolo.Version) != 0) { throw new BoloException(string.Format(Strings.BoloError.ProtocolNotSupported, oVersion)); }

        // BOLO Info
        GetFlashInfo();
        // Flash info must come before the scans start, because its properties are only filled
        // here.
        GetDeviceInfo();

        // start scans
        EnableEventScan = true;
        EnableAliveScan = true;
      }
      finally { Courier.BoloStatus &= ~BoloStates.SwitchingToBolo; }
    }

    /// <summary>
    /// The port is closed in finally even if the jump command fails. Clearing the scan flags only
    /// asks the threads to stop, and they may still try the mutex while HandShake runs.
    /// </summary>
    void JumpToApplikation()
    {
      // detect BOLO
      if (!IsDetectBolo(Courier)) { throw new BoloException(Strings.BoloError.SwitchToApplikation); }

      // stop communication threads
      try
      {
        // in progress
        Courier.BoloStatus |= BoloStates.SwitchingToApp;
        // DeviceHallowed stays set until BoloStatus is reset to Init at the end.
        Courier.BoloStatus |= BoloStates.DeviceHallowed;
        EnableEventScan = false;
        EnableAliveScan = false;

        // send command
        byte[] aRequest = { (byte)Commands.JumpTo, (byte)DeviceModus.Applikation };
        HandShake(aRequest);
      }
      finally { Courier.Close(); }

      // wait for command active
      Thread.Sleep(ShutDownTimeOut);

      // restore communication
      try { Courier.SetToApplication(); }
      finally { Courier.BoloStatus = BoloStates.Init; }
    }

    /// <summary>
    /// After a successful call the status is Init, so a second call must detect the boot loader
    /// again and throws BoloException if it cannot.
    /// </summary>
    public void Release()
    {
      JumpToApplikation();
    }

    /// <summary>
    /// The whole 16-byte reply is parsed as a Version, with no answer code to strip.
    /// </summary>
    public Version GetProtocolVersion() => new Version(HandShake(new byte[] { }));
    /// <summary>
    /// SubArray(1) drops the echoed answer code before the rest is parsed as a Version.
    /// </summary>
    public Version GetBoloVersion() { byte[] aRequest = { (byte)Commands.GetBoloVersion }; return new Version(HandShake(aRequest).SubArray(1)); }
    public Version GetAppVersion(byte byAppIndex) { byte[] aRequest = { (byte)Commands.GetAppVersion, byAppIndex }; return new Version(HandShake(aRequest).SubArray(1)); }
    public byte[] GetAppSignature(byte byAppIndex) { byte[] aRequest = { (byte)Commands.GetAppSignature, byAppIndex }; return HandShake(aRequest).SubArray(1); }
    /// <summary>
    /// The request is the command, the index and then the signature bytes; the reply is not used
    /// beyond HandShake's matching.
    /// </summary>
    public void SetAppSignature(byte byAppIndex, byte[] aSignature) { byte[] aRequest = { (byte)Commands.SetAppSignature, byAppIndex }; HandShake(aRequest.AddArray(aSignature)); }
    public void DelAppSignature(byte byAppIndex) { byte[] aRequest = { (byte)Commands.DelAppSignature, byAppIndex }; HandShake(aRequest); }
    /// <summary>
    /// Returns the byte after the answer code, so a one-byte reply throws IndexOutOfRangeException.
    /// </summary>
    public byte GetBoloStatus() { byte[] aRequest = { (byte)Commands.GetBoloStatus }; return HandShake(aRequest)[1]; }

    /// <summary>
    /// The reply needs at least 17 bytes: the code, six ushort fields and one uint. BitConverter
    /// uses host byte order, so on a little-endian host bytes 00 01 at offset 1 give PageSize 256.
    /// </summary>
    public void GetFlashInfo()
    {
      // answer
      byte[] aRequest = { (byte)Commands.GetFlashInfo };
      byte[] aAnswer = HandShake(aRequest);
      CheckAnswer(Commands.GetFlashInfo, aAnswer, 17, false);

      // flash info
      PageSize = BitConverter.ToUInt16(aAnswer, 1);
      PageCount = BitConverter.ToUInt16(aAnswer, 3);
      ConfigIndex = BitConverter.ToUInt16(aAnswer, 5);
      ConfigCount = BitConverter.ToUInt16(aAnswer, 7);
      ApplicationIndex = BitConverter.ToUInt16(aAnswer, 9);
      ApplicationCount = BitConverter.ToUInt16(aAnswer, 11);
      ApplicationRun = BitConverter.ToUInt32(aAnswer, 13);
    }

    /// <summary>
    /// The reply is not parsed; a timeout or error reply still throws.
    /// </summary>
    public void GetDeviceInfo()
    {
      byte[] aRequest = { (byte)Commands.GetDeviceInfo };
      HandShake(aRequest);
    }

    /// <summary>
    /// The request is the command byte followed by ToByteArray of the page index, and the reply is
    /// returned without its answer code.
    /// </summary>
    public byte[] ReadPage(ushort wPageIndex) { byte[] aRequest = { (byte)Commands.GetFlashPage }; return HandShake(aRequest.AddArray(wPageIndex.ToByteArray())).SubArray(1); }
    public void WritePage(ushort wPageIndex, byte[] aData) { byte[] aRequest = { (byte)Commands.SetFlashPage }; HandShake(aRequest.AddArray(wPageIndex.ToByteArray()).AddArray(aData)); }
    public void DeletePage(ushort wPageIndex) { byte[] aRequest = { (byte)Commands.DelFlashPage }; HandShake(aRequest.AddArray(wPageIndex.ToByteArray())); }
    public void RefreshPage(ushort wPageIndex) { byte[] aRequest = { (byte)Commands.RefreshPage }; HandShake(aRequest.AddArray(wPageIndex.ToByteArray())); }
    /// <summary>
    /// Reads the page back through ReadPage and returns the result of CompareArray against aData.
    /// </summary>
    public bool ComparePage(ushort wPageIndex, byte[] aData)
    {
      // compare pages
      byte[] aPage = ReadPage(wPageIndex);
      return aData.CompareArray(aPage);
    }

    #endregion
  }

  /// <summary>
  /// Thrown for device error replies, an unsupported protocol version and a failed switch to the
  /// application.
  /// </summary>
  public class BoloException : AsyncException
  {
    public BoloException(string szMessage) : base(szMessage) { }
  }
}
