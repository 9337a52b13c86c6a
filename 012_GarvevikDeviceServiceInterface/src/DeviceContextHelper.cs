using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;

using Garvevik.Device.Types;
using Garvevik.Types;


namespace Garvevik.Device.ServiceInterface
{
  using WebServiceUtils = Garvevik.WebServiceUtils.WebServiceUtils;

  /// <summary>
  /// The device's context as the web services give it: its info, settings, last statistics and
  /// boot partition, read from the remote device at Init and kept up to date by the device's
  /// remoted events and by the services' own changes. Each part has a mark that changes with it,
  /// so a client that sends back the marks it got is given only what changed ("nothing new" is a
  /// null part and no statistics). The boot mark is new at each Init, so marks of an earlier run
  /// never match.
  /// </summary>
  public sealed class DeviceContextHelper : MarshalByRefObject
  {
    private static readonly DeviceContextHelper instance = new DeviceContextHelper();

    private readonly object syncLock = new object();

    private bool callbackChannelRegistered;

    private DeviceInfoData info;
    private DeviceSettingsData settings;
    private DeviceSettingsData defaultSettings;
    private DeviceStatistics statistics;
    private PartitionSelect bootPartition;

    private long infoMark;
    private long settingsMark;
    private long statisticsMark;
    private long generalMark;
    private long userAccountMark;

    private DeviceContextHelper()
    {
      InitResult = ResultValue.WebServiceNotReady;
    }

    public static DeviceContextHelper Instance
    {
      get { return instance; }
    }

    public long BootMark { get; private set; }

    public long UserAccountMark
    {
      get { lock (syncLock) { return userAccountMark; } }
    }

    /// <summary>
    /// Success once Init has read the device, else why it could not.
    /// </summary>
    public ResultValue InitResult { get; private set; }

    public DeviceSettingsData DefaultSettings
    {
      get { lock (syncLock) { return defaultSettings; } }
    }

    /// <summary>
    /// Reads the device's info, settings, default settings and boot partition, and subscribes to
    /// its events. All marks start over under a new boot mark.
    /// </summary>
    public void Init()
    {
      lock (syncLock)
      {
        BootMark = DateTime.UtcNow.Ticks;
        infoMark = settingsMark = statisticsMark = generalMark = userAccountMark = 1;
      }

      try
      {
        if (!WebServiceUtils.EnsureInitDone())
        {
          InitResult = ResultValue.WebServiceNotReady;
          return;
        }

        IRemoteDeviceServer device = WebServiceUtils.RemoteBaseDevice;
        lock (syncLock)
        {
          info = device.GetInfoData();
          settings = device.GetSettingsData();
          defaultSettings = device.GetDefaultSettings();
          bootPartition = device.GetPartitionSelect();
        }

        // The device calls the handlers back through a server channel of this process.
        RegisterCallbackChannel();
        device.InfoChanged += OnInfoChanged;
        device.StaticticsCreated += OnStatisticsCreated;
        device.SettingsChangedAutonomously += OnSettingsChangedAutonomously;

        InitResult = ResultValue.Success;
      }
      catch (RemotingException)
      {
        WebServiceUtils.ResetRemoting();
        InitResult = ResultValue.RemotingServicesFailure;
      }
    }

    /// <summary>
    /// Starts the device's own processing thread.
    /// </summary>
    public void StartDeviceProcessingThread()
    {
      try
      {
        if (WebServiceUtils.EnsureInitDone())
        {
          WebServiceUtils.RemoteBaseDevice.StartDeviceThread();
        }
      }
      catch (RemotingException)
      {
        WebServiceUtils.ResetRemoting();
      }
    }

    public DeviceInfoData GetInfoData()
    {
      lock (syncLock)
      {
        return info;
      }
    }

    /// <summary>
    /// The info, or null when the client's boot and info marks are the current ones.
    /// </summary>
    public DeviceInfoData GetInfoData(long clientBootMark, long clientInfoMark, out long currentInfoMark)
    {
      lock (syncLock)
      {
        currentInfoMark = infoMark;
        return IsKnown(clientBootMark, clientInfoMark, infoMark) ? null : info;
      }
    }

    public DeviceSettingsData GetSettingsData()
    {
      lock (syncLock)
      {
        return settings;
      }
    }

    /// <summary>
    /// The settings, or null when the client's boot and settings marks are the current ones.
    /// </summary>
    public DeviceSettingsData GetSettingsData(long clientBootMark, long clientSettingsMark, out long currentSettingsMark)
    {
      lock (syncLock)
      {
        currentSettingsMark = settingsMark;
        return IsKnown(clientBootMark, clientSettingsMark, settingsMark) ? null : settings;
      }
    }

    /// <summary>
    /// The last statistics, unless the client has them (same boot and statistics mark); each
    /// statistics carries the mark it was received under.
    /// </summary>
    public DeviceStatistics[] GetStatistics(long clientBootMark, long clientStatisticsMark, out long currentStatisticsMark)
    {
      lock (syncLock)
      {
        currentStatisticsMark = statisticsMark;
        if (statistics == null || IsKnown(clientBootMark, clientStatisticsMark, statisticsMark))
        {
          return new DeviceStatistics[0];
        }
        return new[] { statistics };
      }
    }

    public PartitionSelect GetSelectedBootPartition()
    {
      lock (syncLock)
      {
        return bootPartition;
      }
    }

    /// <summary>
    /// The boot partition, always given; the general mark tells whether it changed.
    /// </summary>
    public PartitionSelect GetSelectedBootPartition(long clientBootMark, long clientGeneralMark, out long currentGeneralMark)
    {
      lock (syncLock)
      {
        currentGeneralMark = generalMark;
        return bootPartition;
      }
    }

    public void UpdateSettingsData(DeviceSettingsData newSettings)
    {
      lock (syncLock)
      {
        // Compared as objects, so a derived type's own members count too.
        if (!Equals(settings, newSettings))
        {
          settings = newSettings;
          settingsMark++;
        }
      }
    }

    public void UpdateSelectedBootPartition(PartitionSelect partition)
    {
      lock (syncLock)
      {
        if (bootPartition != partition)
        {
          bootPartition = partition;
          generalMark++;
        }
      }
    }

    /// <summary>
    /// Tells the clients that the user accounts changed.
    /// </summary>
    public void UpdateUserAccountMark()
    {
      lock (syncLock)
      {
        userAccountMark++;
      }
    }

    public void OnInfoChanged(object sender, InfoChangedEventArgs e)
    {
      lock (syncLock)
      {
        if (!Equals(info, e.Info))
        {
          info = e.Info;
          infoMark++;
        }
      }
    }

    public void OnStatisticsCreated(object sender, StatisticsCreatedEventArgs e)
    {
      lock (syncLock)
      {
        statisticsMark++;
        statistics = e.Statistics;
        statistics.Mark = statisticsMark;
      }
    }

    public void OnSettingsChangedAutonomously(object sender, SettingsChangedEventArgs e)
    {
      UpdateSettingsData(e.Settings);
    }

    /// <summary>
    /// Kept for as long as the process runs, so the device can always call the handlers back.
    /// </summary>
    public override object InitializeLifetimeService()
    {
      return null;
    }

    private bool IsKnown(long clientBootMark, long clientMark, long currentMark)
    {
      return clientBootMark == BootMark && clientMark == currentMark;
    }

    private void RegisterCallbackChannel()
    {
      if (callbackChannelRegistered)
      {
        return;
      }

      string name = "GarvevikWebServiceCallbacks." + Process.GetCurrentProcess().Id;
      var properties = new Hashtable { { "name", name }, { "portName", name } };
      var provider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
      ChannelServices.RegisterChannel(new IpcServerChannel(properties, provider), false);
      callbackChannelRegistered = true;
    }
  }
}
