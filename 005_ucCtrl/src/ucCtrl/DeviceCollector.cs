using SEE.USBFakeDongle;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using ucCtrl.ucCtrl.Carriers;
using ucCtrl.control;

namespace ucCtrl.ucCtrl
{
  /// <summary>Platform independent pool of composable devices.</summary>
  public class DeviceCollector : ICarrierCollectorHandler
  {
    /// <summary>
    /// Kept in a static field so the named mutex stays open while the process runs. Any later
    /// construction with the same name gets createdNew false and fails.
    /// </summary>
    private static Mutex _mutex;
    private Task workTask;
    private CancellationTokenSource workTaskCancellation;
    /// <summary>
    /// Plug events waiting for the worker. Item2 true means a removal carrying an ICarrierHandle;
    /// false means an addition carrying a Carrier.
    /// </summary>
    private BufferBlock<Tuple<object, bool>> _actionsIn;

    /// <summary>The handle to the singleton instance.</summary>
    public static DeviceCollector Instance => _instance.Value;

    /// <summary>
    /// Count of one, so the startup scan and the worker's add and remove handlers never touch the
    /// device list at the same time. Every wait gives up after 500 ms.
    /// </summary>
    private readonly SemaphoreSlim __accessSem = new SemaphoreSlim(1);

    private Task<bool> AccessGetAsync() => AccessGetAsync(500);
    private async Task<bool> AccessGetAsync(int millisecondsTimeout)
    {
      return await __accessSem.WaitAsync(millisecondsTimeout);
    }

    private bool AccessGet() => AccessGet(500);
    private bool AccessGet(int millisecondsTimeout)
    {
      return __accessSem.Wait(millisecondsTimeout);
    }
    private void AccessRelease()
    {
      __accessSem.Release();
    }

    private bool AccessLocked => __accessSem.CurrentCount == 0;

    /// <summary>Actual list of managed devices.</summary>
    private readonly List<ucCtrlDevice> _lDevices = new List<ucCtrlDevice>();

    /// <summary>List of collector.</summary>
    private readonly List<CarrierCollector> _CarrierCollectors = new List<CarrierCollector>();

    /// <summary>Private constructor, singleton instance can be accessed with <see cref="Instance"/>.</summary>
    private DeviceCollector()
    {
      // The mutex is named after the type's full name and owned from creation.
      _mutex = new Mutex(true, typeof(DeviceCollector).FullName, out bool createdNew);
      if (!createdNew) throw new ucCtrlSetupException("Only one instance of Device Collector already allowed on the System");
      
      if (!FakeDongle.CheckRights()) throw new InvalidFakeRightsException();
    }

    #region Properties
    /// <summary>List of managed <see cref="ucCtrlDevice"/> on the system.</summary>
    public IReadOnlyList<ucCtrlDevice> Devices => _lDevices;

    /// <summary>Sets the callback delegate that is called when a device is added or removed to/from the system.</summary>
    public IDeviceCollectionHandler DeviceHandler { get; set; }

    /// <summary>Is the <see cref="DeviceCollector"/> started (ie. picking up USB devices on connect/disconnect).</summary>
    public bool _IsStarted { get; private set; }

    /// <summary>Is the <see cref="Instance"/> started (ie. picking up USB devices on connect/disconnect).</summary>
    public static bool IsStarted => Instance._IsStarted;
    #endregion

    #region Static Methods
    public static void Add(CarrierCollector collector) => Instance._Add(collector);
    public static void Add(IEnumerable<CarrierCollector> collectors) => Instance._Add(collectors);
    #endregion

    #region Instance Methods
    #region Init Instance
    private void _Add(CarrierCollector collector)
    {
      // Collectors can only be added before the start, because StartAsync starts each collector
      // once.
      if (_IsStarted) throw new Exception("Carrier Collector already started");
      _CarrierCollectors.Add(collector);
    }
    private void _Add(IEnumerable<CarrierCollector> collectors)
    {
      if (_IsStarted) throw new Exception("Carrier Collector already started");
      _CarrierCollectors.AddRange(collectors);
    }
    #endregion
    #region Gather Devices
    /// <summary>Collect all managed USB device over all collector in the managed <see cref="Devices"/> list.
    /// <remarks>List of devices can also be accessed with the <see cref="Devices"/> anytime.</remarks>
    /// </summary>
    /// <returns></returns>
    /// <exception cref="TimeoutException">Access to the device collector timed out</exception>
    public static Task<IReadOnlyList<ucCtrlDevice>> GatherDevicesAsync() => Instance._GatherDevicesAsync();
    private async Task<IReadOnlyList<ucCtrlDevice>> _GatherDevicesAsync()
    {
      // Once started, the worker keeps the list current, so no scan is run and the list is
      // returned as it is.
      if (!_IsStarted)
      {
        if (await AccessGetAsync())
        {
          try
          {
            await UpdateDeviceListAsync();
          }
          finally
          {
            AccessRelease();
          }
        }
        else
          throw new TimeoutException("Failed to get device collector mutex");
      }
      // This is the live list, so later adds and removes show through it.
      return Devices;
    }

    /// <summary>Collect the carriers of all registered collectors.</summary>
    /// <returns></returns>
    private IEnumerable<Carrier> GatherCarriers()
    {
      List<Carrier> carriers = new List<Carrier>();
      foreach (CarrierCollector collector in _CarrierCollectors)
      {
        foreach (Carrier carrier in collector.GatherHandles())
        {
          carriers.Add(carrier);
        }
      }
      return carriers;
    }
    /// <summary>
    /// Update the instance <see cref="_lDevices"/> list based on the list of gathered carriers.<br/>
    /// All device, which instances are already in the list are left over.<br/>
    /// Devices in the instance <see cref="_lDevices"/> which are not physically connected anymore are disconnected
    /// (see <see cref="ucCtrlDevice.DisconnectedAsync"/>).
    /// </summary>
    /// <returns></returns>
    private async Task UpdateDeviceListAsync()
    {
      if (!_IsStarted)
      {
        IEnumerable<Carrier> lCarriers = GatherCarriers();

        // 1 Save a copy of the devices list.
        List<ucCtrlDevice> unmatchedDevices = new List<ucCtrlDevice>(_lDevices);

        foreach (Carrier carrier in lCarriers)
        {
          // 2 Look into the existing list and check if the device is ever in the device instance <see cref="_lDevices"/> list
          //   then update the touch state.
          var matchedDevice = await CarrierMatchDeviceAsync(carrier, unmatchedDevices);

          // 3 Create and init or reconnect the touch.
          if (matchedDevice == null)
          {
            // New devices go into _lDevices but not into the copy, so they are never disconnected
            // in step 4.
            await CreateNewDeviceAsync(carrier);
          }
          else
          {
            unmatchedDevices.Remove(matchedDevice);
          }
        }
        // 4 Disconenct the unmatched devices.
        foreach (var device in unmatchedDevices)
        {
          // Unmatched devices stay in _lDevices, so a later scan or plug event can match and
          // reconnect them.
          await device.DisconnectedAsync();
        }
      }
    }
    #endregion

    #region Work Loop
    public static Task StartAsync() => Instance._StartAsync();
    private async Task _StartAsync()
    {
      if (!_IsStarted)
      {
        // Both are created before any collector starts, because a collector may report carriers
        // while it is starting. _StopAsync clears them.
        _actionsIn = new BufferBlock<Tuple<object, bool>>();
        workTaskCancellation = new CancellationTokenSource();

        foreach (var collector in _CarrierCollectors)
        {
          await collector.StartAsync(this);
        }
        _IsStarted = true;
        // Not awaited here. The task is stored so _StopAsync can wait for it.
        workTask = Work();
      }
    }
    private async Task Work()
    {
      try
      {
        while (!workTaskCancellation.IsCancellationRequested)
        {
          try
          {
            var tuple = await _actionsIn.ReceiveAsync(workTaskCancellation.Token);
            // Events are handled one at a time in arrival order. An exception from one event only
            // drops that event.
            if (tuple.Item2)
            {
              await _CarrierRemovedAsync(tuple.Item1 as ICarrierHandle);
            }
            else
            {
              await _CarrierAddedAsync(tuple.Item1 as Carrier);
            }
          }
          catch (TaskCanceledException) { return; }
          catch (Exception) { }
        }
      }
      catch (Exception) { throw; }
    }
    #endregion
    #region Static n Async
    public static Task StopAsync() => Instance._StopAsync();

    /// <summary>Disables the picking up of new devices, closes all actually open devices and puts the collected handle to a waiting state.</summary>
    public async Task _StopAsync()
    {
      if (_IsStarted)
      {
        // Collectors are stopped before the worker, so no new events are queued while it shuts
        // down.
        foreach (var collector in _CarrierCollectors)
        {
          await collector.StopAsync();
        }

        // Stop the worker thread.
        workTaskCancellation.Cancel();
        try
        {
          await workTask;
        }
        catch (TaskCanceledException) { }
        workTaskCancellation = null;
        _actionsIn = null;

        // Disconnect all devices.
        foreach (ucCtrlDevice oDevice in _lDevices)
        {
          // Each device is closed before it is deinitialized, and its removal is reported.
          await oDevice.ThreadSafeCloseAsync();
          await oDevice.DeInitAsync(false);
          DeviceHandler?.DeviceRemoved(oDevice);
        }
        _lDevices.Clear();

        _IsStarted = false;
      }
    }
    #endregion
    #endregion

    #region internals
    private async Task CreateNewDeviceAsync(Carrier carrier)
    {
      ucCtrlDevice oDev = new ucCtrlDevice(carrier);
      // The device is initialized before it joins the list and before the listener hears of it. If
      // init fails, neither happens.
      await oDev.InitAsync();
      _lDevices.Add(oDev);
      oDev.Event += DeviceEventCallback;
      DeviceHandler?.DeviceAdded(oDev);
    }
    /// <summary>
    /// A failed constructor throws inside the Lazy factory. Lazy caches that exception, so every
    /// later access to Instance throws it again.
    /// </summary>
    private static Lazy<DeviceCollector> _instance = new Lazy<DeviceCollector>(() => new DeviceCollector());
    /// <summary>Find the device owning the carrier and reconnect it if it is disconnected.</summary>
    private async Task<ucCtrlDevice> CarrierMatchDeviceAsync(Carrier carrier, IEnumerable<ucCtrlDevice> devices = null)
    {
      // The carrier must be initialized before devices compare themselves against it.
      await carrier.InitAsync();
      if(devices == null)
      {
        // With no list given, the whole device list is searched.
        devices = _lDevices;
      }
      ucCtrlDevice matchedDevice = null;
      foreach(var device in devices)
      {
        if(await device.HasCarrierAsync(carrier))
        {
          matchedDevice = device;
          break;
        }
      }
      if(matchedDevice != null)
      {
        // Only a disconnected device is reconnected; a connected match is returned unchanged.
        if(!matchedDevice.IsConnected)
        {
          await matchedDevice.ReconnectedAsync(carrier);
        }
        return matchedDevice;
      }
      return null;
    }

    /// <summary>
    /// Handle the device events.
    /// </summary>
    /// <param name="control"></param>
    /// <param name="ev"></param>
    private void DeviceEventCallback(IControl control, IControlEvent ev)
    {
      if (control is ucCtrlDevice device)
      {
        if (ev is IucControlEvent usbEvt)
        {
          if (usbEvt.Type == ucCtrlDeviceEventType.ConnectionLost)
          {
            // A lost connection removes the device for good. A carrier removal only disconnects it
            // and keeps it for matching.
            _lDevices.Remove(device);
            DeviceHandler?.DeviceRemoved(device);
          }
        }
      }
    }
    #endregion

    #region ICarrierCollectorHandler
    /// <summary>Handle carrier "<b>Added</b>" event from collector.</summary>
    /// <param name="carrier"></param>
    /// <returns></returns>
    public Task CarrierAddedAsync(Carrier carrier)
    {
      // After cancellation, events are dropped and a completed task is returned.
      if (!workTaskCancellation.IsCancellationRequested)
        return _actionsIn.SendAsync(new Tuple<object, bool>(carrier, false), workTaskCancellation.Token);
      else
        return Task.CompletedTask;
    }
    private async Task _CarrierAddedAsync(Carrier carrier)
    {
      // This blocks the worker for up to 500 ms. A timeout ends this event only.
      if (!AccessGet())
        throw new TimeoutException("Failed to get device collector mutex");

      try
      {
        // Ckeck if device is already enumerated in list.
        var device = await CarrierMatchDeviceAsync(carrier);
        // Only carriers that no existing device claims create a new device.
        if(device == null)
        {
          await CreateNewDeviceAsync(carrier);
        }
      }
      catch (CarrierSetupException) { throw; }
      catch { throw; }
      finally 
      { 
        AccessRelease(); 
      }
    }

    /// <summary>Handle carrier "<b>Removed</b>" event from collector.</summary>
    /// <param name="handle"></param>
    /// <returns></returns>
    public Task CarrierRemovedAsync(ICarrierHandle handle)
    {
      if (!workTaskCancellation.IsCancellationRequested)
        return _actionsIn.SendAsync(new Tuple<object, bool>(handle, true), workTaskCancellation.Token);
      else
        return Task.CompletedTask;
    }
    private async Task _CarrierRemovedAsync(ICarrierHandle handle)
    {
      if (!AccessGet())
        throw new TimeoutException("Failed to get device collector mutex");
      try
      {
        ucCtrlDevice matched = null;
        foreach (ucCtrlDevice device in _lDevices)
        {
          if (await device.HasCarrierAsync(handle))
          {
            matched = device;
            break;
          }
        }
        // Disconnect the matched device.
        if (matched != null)
        {
          // The device stays in the list, so the same carrier plugged in again reconnects it
          // instead of creating a new one.
          await matched.DisconnectedAsync();
        }
      }
      catch { throw; }
      finally { AccessRelease(); }
    }
    #endregion
  }
}
