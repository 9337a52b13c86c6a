/*
 * Wraps a native media device library for one device index. The constructor validates the index,
 * loads the library, opens the device and caches its fixed information. StartSession then creates
 * the native session, registers the event callback and fills the per-port audio, passthrough and
 * connector caches. Native events arrive in LowLevelEventCallback on the library's thread: each
 * payload is copied into a managed tuple tagged with a running counter, the cached input-signal
 * parameters are updated under lowLevelDataAsyncLock, and the tuple is added to a blocking queue.
 * A background thread started by StartEventsMonitoring takes tuples off that queue in order, pairs
 * audio and video mode changes that share an ID, and raises the matching .NET events. The expected
 * call order is constructor, then StartSession, then StartEventsMonitoring; the board-level power,
 * Wake on LAN and recovery calls use only the device handle.
 */
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Nito.AsyncEx;
using QUALETRO.Types;
using log4net;
using ValvoRo.Utils;
namespace Device.QUALETRO
{
    /// <summary>
    /// Exposes low-level Liberatus QUALETRO library functions and types in a more .NET/C# friendly and safe way.
    /// </summary>
    /// <remarks>
    /// This class can also be seen as a high-level implementation of XMSL/Liberatus/NDiL Versions 2.0.0+.
    /// </remarks>
    internal partial class LowLevelFrontEnd : IDisposable
    {
        private static readonly ValvoRo.Utils.Log4NetExt Log = new ValvoRo.Utils.Log4NetExt(LogManager.GetLogger(typeof(LowLevelFrontEnd)));
        /// <summary>
        /// TimeSpan.TicksPerMillisecond is 10000, so this is 10.0 ticks per microsecond.
        /// GetMonotonicTime multiplies a microsecond count by it: for example, 1500 µs becomes
        /// 15000 ticks, which is 1.5 ms.
        /// </summary>
        private static readonly double TicksPerMicrosecond = TimeSpan.TicksPerMillisecond/1000.0;

        /// <summary>
        /// Guards the video and audio parameter dictionaries and the copy of thermometer info. The
        /// native callback takes it synchronously with Lock() because it runs on a plain native
        /// thread. The async getters await LockAsync instead. An AsyncLock is not reentrant, so
        /// code already holding it must not try to take it again.
        /// </summary>
        private readonly AsyncLock lowLevelDataAsyncLock = new AsyncLock();
        /// <summary>
        /// Holds the last known video parameters per input port, written by LowLevelEventCallback
        /// on each video mode change. A port whose latest event reported no valid signal maps to
        /// null. A port never reported has no entry, which the getter also turns into null.
        /// </summary>
        private readonly Dictionary<int, VideoParameters> videoParametersByInputPortIndex = new Dictionary<int, VideoParameters>();
        private readonly Dictionary<int, AudioParameters> audioParametersByInputPortIndex = new Dictionary<int, AudioParameters>();
        /// <summary>
        /// These two dictionaries hold the first half of an audio/video mode-change pair, keyed by
        /// the event pair ID, until the other half with the same ID is dequeued. Only the event
        /// processing thread reads or writes them, so they are not guarded by the lock.
        /// </summary>
        private readonly Dictionary<uint, ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_VideoInModeChangedEvent> videoEventByEventPairID = new Dictionary<uint, ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_VideoInModeChangedEvent>();
        private readonly Dictionary<uint, ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AudioInModeChangedEvent> audioEventByEventPairID = new Dictionary<uint, ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AudioInModeChangedEvent>();
        /// <summary>
        /// Maps each video input index to the video output it passes through to. InitSessionData
        /// fills it from the passthrough info; an input whose passthrough query failed has no
        /// entry.
        /// </summary>
        private readonly Dictionary<uint, ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_VoutId> videoOutIdByInputPortIndex = new Dictionary<uint, ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_VoutId>();
        /// <summary>
        /// These four are per-port audio tables, rebuilt by InitSessionData on each StartSession.
        /// Gain values are the native figures divided by 100. A port whose volume query failed
        /// still gets an entry of zeros, unmuted, so every listed port has a key.
        /// </summary>
        private readonly Dictionary<int, (int minVolume, int maxVolume, double minVolumeGainDb, double maxVolumeGainDb)> gainRangesByInputPortIndex = new Dictionary<int, (int minVolume, int maxVolume, double minVolumeGainDb, double maxVolumeGainDb)>();
        private readonly Dictionary<int, (int volume, double volumeGainDb, bool muted)> defaultGainByInputPortIndex = new Dictionary<int, (int volume, double volumeGainDb, bool muted)>();
        private readonly Dictionary<int, (int minVolume, int maxVolume, double minVolumeGainDb, double maxVolumeGainDb)> volumeRangesByOutputPortIndex = new Dictionary<int, (int minVolume, int maxVolume, double minVolumeGainDb, double maxVolumeGainDb)>();
        private readonly Dictionary<int, (int volume, double volumeGainDb, bool muted)> defaultVolumeByOutputPortIndex = new Dictionary<int, (int volume, double volumeGainDb, bool muted)>();

        private bool disposed;
        /// <summary>
        /// Its token is handed to the event processing thread. Cancelling it ends the loop at its
        /// next check and interrupts a blocking Take.
        /// </summary>
        private CancellationTokenSource cancelSource = new CancellationTokenSource();
        /// <summary>
        /// Held in a field so the delegate passed to Xmsl_CreateSession stays reachable for as long
        /// as this object does. If only native code referenced it, the garbage collector could
        /// reclaim it while the library still calls through its pointer.
        /// </summary>
        private ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_EventNotifyCb lowLevelCallbackDelegate;
        /// <summary>
        /// Hands converted events from the native callback thread to the processing thread in
        /// arrival order. Each item is a Tuple whose first element is either the native payload or
        /// ready-made event args, and whose second element is the callback counter.
        /// </summary>
        private BlockingCollection<object> lowLevelEventQueue = new BlockingCollection<object>();
        /// <summary>
        /// Filled once by Xmsl_GetDeviceInfo in the constructor, with m_uiVinCount possibly lowered
        /// to maxNbVin. InitSessionData derives every port index range from the counts in this
        /// struct.
        /// </summary>
        private ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_DeviceInfo fixedDeviceInformation;
        private bool hasAnalogAudioInputs = false;
        private bool hasAnalogAudioOutputs = false;
        /// <summary>
        /// Both arrays stay empty until InitSessionData finds more audio ports than video ports on
        /// the matching side.
        /// </summary>
        private int[] analogAudioInputPortIndices = new int[] { };
        private int[] analogAudioOutputPortIndices = new int[] { };
        /// <summary>
        /// One slot per video output index, filled by CacheVOutConnectorInfo; it stays empty until
        /// the first successful StartSession.
        /// </summary>
        private ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_ConnectorInfo[] vOutConnectorInfoArray = new ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_ConnectorInfo[] { };
        /// <summary>
        /// HDMI revision strings parallel to vOutConnectorInfoArray, by video output index;
        /// GetVoutConnectorRev reads them.
        /// </summary>
        private string[] vOutConnectorRev = new string[] { };
        /// <summary>
        /// Stays 0 until InitSessionData finds at least one supported format on the first analog
        /// input.
        /// </summary>
        private ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AudioFormat preferredAnalogInputCaptureFormat = 0;
        private bool hasMicrophoneInput = false;
        /// <summary>
        /// Stays -1 until InitSessionData runs with more audio inputs than video inputs; it then
        /// holds the last audio input index.
        /// </summary>
        private int microphoneInputPortIndex = -1;
        private ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AudioFormat[] supportedMicrophoneCaptureFormats = new ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AudioFormat[] { };
        /// <summary>
        /// Stays -1 unless a port in the audio output range reports a digital audio type. When
        /// several do, the last one found wins.
        /// </summary>
        private int displayPortAudioPortIndex = -1;
        private Thread thread;
        /// <summary>
        /// Starts at -1 so that the first Interlocked increment in ToXMSLEventArgs yields 0. Every
        /// converted event takes the next number, whether or not it is queued.
        /// </summary>
        private int lowLevelEventCallbackCounter = -1;
        /// <summary>
        /// Objects registered through AddPreDisposeItem, kept in registration order with no
        /// duplicates.
        /// </summary>
        private List<IDisposable> preDisposeList = new List<IDisposable>();
        private bool preDisposeInProgress;
        /// <summary>
        /// Null when the UEFI PNP database reports itself invalid, in which case the EDID parser is
        /// given null.
        /// </summary>
        private EdidParserLite.EdidParser.UEFIParserInformationDataBase uefiEdidInfoDb;

        /// <summary>
        /// Initializes a new instance of the <see cref="LowLevelFrontEnd"/> class for the given device.
        /// </summary>
        /// <param name="deviceIndex">The index of the device.</param>
        /// <param name="maxNbVin">The maximum number of video inputs to expose.</param>
        public LowLevelFrontEnd(int deviceIndex, uint maxNbVin = uint.MaxValue)
        {
            // Both bounds are checked before any native handle is acquired, so a bad index leaves
            // nothing to release. Example: with 2 devices, index 2 passes the first check and
            // fails the second.
            if (deviceIndex < 0)
            {
                ArgumentOutOfRangeException exception = new ArgumentOutOfRangeException(nameof(deviceIndex), deviceIndex, "deviceIndex < 0");
                Log.Error(exception.Message, exception);
                throw exception;
            }

            // DeviceCount queries the library only on first use and then caches the count, so a
            // device attached later is not counted in this process.
            if (deviceIndex >= DeviceCount)
            {
                ArgumentOutOfRangeException exception = new ArgumentOutOfRangeException(nameof(deviceIndex), deviceIndex, string.Format("deviceIndex out of range - {0} devices detected", DeviceCount));
                Log.Error(exception.Message, exception);
                throw exception;
            }

            DeviceIndex = deviceIndex;

            Log.Debug(EdidParserLite.EdidParser.UEFIParserInformationDataBase.Valid ? "UEFI EDID PNP registry is enabled" : "Using internal internal PNP EDID registry.");
            uefiEdidInfoDb = EdidParserLite.EdidParser.UEFIParserInformationDataBase.Valid ? new EdidParserLite.EdidParser.UEFIParserInformationDataBase() : null;

            // The library must be loaded before a device handle or device info can be obtained. A
            // zero handle from Liberatus_GetDevice is treated as fatal for this instance.
            ValvoRo.Device.QUALETRO.Native.NativeMethods.Liberatus_Load();
            DeviceHandle = ValvoRo.Device.QUALETRO.Native.NativeMethods.Liberatus_GetDevice((uint)deviceIndex);

            if (DeviceHandle == IntPtr.Zero)
            {
                string message = string.Format("Liberatus_GetDevice for device {0} returned {1}", deviceIndex, DeviceHandle);
                Log.Error(message);
                throw new ValvoRo.Device.QUALETRO.Native.LowLevelException(message, ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode.Fail);
            }

            // The device info is read by device index, not through the handle just obtained.
            ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode apiStatus = ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_GetDeviceInfo((uint)deviceIndex, ref this.fixedDeviceInformation);

            // The clamp runs before the status check and changes the cached info itself, so every
            // later port computation sees the reduced count. Example: a device reporting 4 video
            // inputs with maxNbVin 2 is treated as having 2, and analog audio input indices then
            // start at 2. The default uint.MaxValue never clamps.
            if (this.fixedDeviceInformation.m_uiVinCount > maxNbVin)
            {
                this.fixedDeviceInformation.m_uiVinCount = maxNbVin;
            }

            // CPUConfiguration is set only after a successful read. On failure the constructor
            // throws, and the instance is never handed to the caller.
            if (apiStatus == ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode.Ok)
            {
                CPUConfiguration = CPUConfigurationFromDeviceInfo(ref this.fixedDeviceInformation);
            }
            else
            {
                string message = string.Format("Xmsl_GetDeviceInfo for device {0} returned {1}", deviceIndex, apiStatus);
                Log.Error(message);
                throw new ValvoRo.Device.QUALETRO.Native.LowLevelException(message, apiStatus);
            }
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="LowLevelFrontEnd"/> class.
        /// </summary>
        ~LowLevelFrontEnd()
        {
            // Passes false, the finalizer-path flag of the standard dispose pattern. Dispose()
            // passes true and suppresses this finalizer.
            Dispose(false);
        }

        /// <summary>
        /// Called when a low level instance has been stopped on a failure.
        /// </summary>
        public event EventHandler<XMSLModuleReturnCodeEventArgs> StoppedOnFailure;

        /// <summary>
        /// Called when a low level instance has stopped on end of stream.
        /// </summary>
        public event EventHandler<XMSLModuleEventArgs> StoppedOnEndOfStream;

        /// <summary>
        /// Called when a net server is ready.
        /// </summary>
        public event EventHandler<XMSLNetServerEventArgs> NetServerIsReady;

        /// <summary>
        /// Called when a file is opened/closed
        /// </summary>
        public event EventHandler<XMSLFileOpenClosedEventArgs> FileWriteOpenClosed;

        /// <summary>
        /// Called when an input signal is detected/unplugged.
        /// </summary>
        public event EventHandler<InputSignalChangedEventArgs> InputSignalChanged;

        /// <summary>
        /// Called when a display is detected/unplugged.
        /// </summary>
        public event EventHandler<XMSLMonitorHotPlugDetectedEventArgs> MonitorHotPlugDetected;

        /// <summary>
        /// Called when a button is pressed or released.
        /// </summary>
        public event EventHandler<ButtonStateChangedEventArgs> ButtonStateChanged;

        /// <summary>
        /// Called when the scrolling position of the LCD screen looped to start the scroll again.
        /// </summary>
        public event EventHandler<LCDScrollLoopedEventArgs> LCDScrollLooped;

        /// <summary>
        /// Called when the FXEngine has performed the transition to another component.
        /// </summary>
        public event EventHandler<XMSLEndTransitEventArgs> EndTransitEvent;

        /// <summary>
        /// Called when a frame has been skipped because of too low video throughput
        /// </summary>
        public event EventHandler<XMSLFrameSkippedEventArgs> FrameSkippedEvent;

        /// <summary>
        /// Called when a headphone cable is (un)plugged
        /// </summary>
        public event EventHandler<XMSLAnalogAoutCableDetectedEventArgs> HeadphoneCableDetected;

        /// <summary>
        /// Called when the first frame of the modules video output is ready.
        /// </summary>
        public event EventHandler<XMSLFirstFrameReadyEventArgs> FirstFrameReadyEvent;

        /// <summary>
        /// Called when a latency value is reported
        /// </summary>
        public event EventHandler<XmslLatencyStatEventArgs> LatencyStatEvent;

        /// <summary>
        /// Gets the total count of devices on the machines.
        /// </summary>
        public static int DeviceCount
        {
            get
            {
                // The native count is read once per process and kept in the static field; later
                // calls do not query the library again.
                if (!deviceCount.HasValue)
                {
                    deviceCount = (int)ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_GetDeviceCount();
                }
                return deviceCount.GetValueOrDefault();
            }
        }

        /// <summary> Caches the device count </summary>
        private static int? deviceCount = new int?();

        /// <summary>
        /// Gets the fixed device information.
        /// </summary>
        public ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_DeviceInfo DeviceInformation
        {
            get
            {
                return this.fixedDeviceInformation;
            }
        }

        /// <summary>
        /// Gets various information about available CPUs.
        /// </summary>
        public global::QUALETRO.Types.CPUConfiguration CPUConfiguration
        {
            get; private set;
        }

        /// <summary>
        /// Gets the device index.
        /// </summary>
        public int DeviceIndex
        {
            get; private set;
        }

        /// <summary>
        /// Gets the session handle.
        /// </summary>
        public IntPtr SessionHandle { get; private set; } = IntPtr.Zero;

        /// <summary>
        /// Gets the device handle.
        /// </summary>
        public IntPtr DeviceHandle { get; private set; } = IntPtr.Zero;

        /// <summary>
        /// Gets a value indicating whether the device has analog audio inputs.
        /// </summary>
        /// <remarks>
        /// Requires a session context. Otherwise throws <see cref="InvalidOperationException"/>;
        /// </remarks>
        public bool HasAnalogAudioInputs
        {
            get
            {
                // ThrowIfNoSessioninProgress receives the property name through CallerMemberName.
                // The message then reads, for example, "HasAnalogAudioInputs must not be called
                // before StartSession()".
                ThrowIfNoSessioninProgress();
                return this.hasAnalogAudioInputs;
            }
            private set
            {
                this.hasAnalogAudioInputs = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the device has analog audio outputs.
        /// </summary>
        /// <remarks>
        /// Requires a session context. Otherwise throws <see cref="InvalidOperationException"/>;
        /// </remarks>
        public bool HasAnalogAudioOutputs
        {
            get
            {
                ThrowIfNoSessioninProgress();
                return this.hasAnalogAudioOutputs;
            }
            private set
            {
                this.hasAnalogAudioOutputs = value;
            }
        }

        /// <summary>
        /// Gets port indices of analog audio input devices.
        /// </summary>
        /// <remarks>
        /// Requires a session context. Otherwise throws <see cref="InvalidOperationException"/>;
        /// </remarks>
        public int[] AnalogAudioInputPortIndices
        {
            get
            {
                ThrowIfNoSessioninProgress();
                // Returns the stored array itself, not a copy, so a caller writing into it changes
                // what later readers see.
                return analogAudioInputPortIndices;
            }
            private set
            {
                this.analogAudioInputPortIndices = value;
            }
        }

        /// <summary>
        /// Gets port indices of analog audio output devices.
        /// </summary>
        /// <remarks>
        /// Requires a session context. Otherwise throws <see cref="InvalidOperationException"/>;
        /// </remarks>
        public int[] AnalogAudioOutputPortIndices
        {
            get
            {
                ThrowIfNoSessioninProgress();
                return analogAudioOutputPortIndices;
            }
            private set
            {
                this.analogAudioOutputPortIndices = value;
            }
        }

        /// <summary>
        /// Gets port index of DisplayPort Audio output.
        /// </summary>
        /// <remarks>
        /// Requires a session context. Otherwise throws <see cref="InvalidOperationException"/>;
        /// </remarks>
        public int DisplayPortAudioPortIndex
        {
            get
            {
                ThrowIfNoSessioninProgress();
                return displayPortAudioPortIndex;
            }
            private set
            {
                displayPortAudioPortIndex = value;
            }
        }

        /// <summary>
        /// Gets the preferred analog input capture format.
        /// </summary>
        /// <remarks>
        /// Requires a session context. Otherwise throws <see cref="InvalidOperationException"/>;
        /// </remarks>
        public ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AudioFormat PreferredAnalogInputCaptureFormat
        {
            get
            {
                ThrowIfNoSessioninProgress();
                return preferredAnalogInputCaptureFormat;
            }
            private set
            {
                this.preferredAnalogInputCaptureFormat = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the device has microphone inputs.
        /// </summary>
        /// <remarks>
        /// Requires a session context. Otherwise throws <see cref="InvalidOperationException"/>;
        /// </remarks>
        public bool HasMicrophoneInput
        {
            get
            {
                ThrowIfNoSessioninProgress();
                return this.hasMicrophoneInput;
            }
            private set
            {
                this.hasMicrophoneInput = value;
            }
        }

        /// <summary>
        /// Gets port index of the microphone input.
        /// </summary>
        /// <remarks>
        /// Requires a session context. Otherwise throws <see cref="InvalidOperationException"/>;
        /// </remarks>
        public int MicrophoneInputPortIndex
        {
            get
            {
                ThrowIfNoSessioninProgress();
                return microphoneInputPortIndex;
            }
            private set
            {
                microphoneInputPortIndex = value;
            }
        }

        /// <summary>
        /// Gets formats supported by microphone input.
        /// </summary>
        /// <remarks>
        /// Requires a session context. Otherwise throws <see cref="InvalidOperationException"/>;
        /// </remarks>
        public ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AudioFormat[] SupportedMicrophoneCaptureFormats
        {
            get
            {
                ThrowIfNoSessioninProgress();
                return supportedMicrophoneCaptureFormats;
            }
            private set
            {
                supportedMicrophoneCaptureFormats = value;
            }
        }

        /// <summary>
        /// Gets all gain ranges (minimum volume, maximum volume, minimum gain, maximum gain) by audio input port index.
        /// </summary>
        /// <remarks>
        /// Requires a session context. Otherwise throws <see cref="InvalidOperationException"/>;
        /// </remarks>
        public Dictionary<int, (int minVolume, int maxVolume, double minVolumeGainDb, double maxVolumeGainDb)> GainRangesByInputPortIndex
        {
            get
            {
                ThrowIfNoSessioninProgress();
                // Returns the live dictionary that InitSessionData clears and refills, not a
                // snapshot. Keys are audio input port indices: the analog inputs plus the
                // microphone.
                return gainRangesByInputPortIndex;
            }
        }

        /// <summary>
        /// Gets all default gain values (volume, volume gain, muted) by audio input port index.
        /// </summary>
        /// <remarks>
        /// Requires a session context. Otherwise throws <see cref="InvalidOperationException"/>;
        /// </remarks>
        public Dictionary<int, (int volume, double volumeGainDb, bool muted)> DefaultGainByInputPortIndex
        {
            get
            {
                ThrowIfNoSessioninProgress();
                return defaultGainByInputPortIndex;
            }
        }

        /// <summary>
        /// Gets all volume ranges (minimum volume, maximum volume, minimum gain, maximum gain) by audio output port index.
        /// </summary>
        /// <remarks>
        /// Requires a session context. Otherwise throws <see cref="InvalidOperationException"/>;
        /// </remarks>
        public Dictionary<int, (int minVolume, int maxVolume, double minVolumeGainDb, double maxVolumeGainDb)> VolumeRangesByOutputPortIndex
        {
            get
            {
                ThrowIfNoSessioninProgress();
                // Keys cover every port in the audio output range, analog or digital, because
                // InitSessionData queries the volume of each.
                return volumeRangesByOutputPortIndex;
            }
        }

        /// <summary>
        /// Gets all default volume values (volume, volume gain, muted) by audio output port index.
        /// </summary>
        /// <remarks>
        /// Requires a session context. Otherwise throws <see cref="InvalidOperationException"/>;
        /// </remarks>
        public Dictionary<int, (int volume, double volumeGainDb, bool muted)> DefaultVolumeByOutputPortIndex
        {
            get
            {
                ThrowIfNoSessioninProgress();
                return defaultVolumeByOutputPortIndex;
            }
        }
        
        /// <summary>
        /// Gets value of monotonic timer in units of 100ns
        /// </summary>
        public static TimeSpan GetMonotonicTime()
        {
            // The native timer reports microseconds. Scaling by 10 ticks each and truncating to
            // long gives 100 ns ticks; for example, 2,000,001 µs becomes 20,000,010 ticks.
            return TimeSpan.FromTicks((long)( ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_GetMonotonicTimeUsec() * TicksPerMicrosecond));
        }

        /// <summary>
        /// Creates a session instance for the device given.
        /// </summary>
        public void StartSession()
        {
            // Starts as Fail. Only a successful create call or the existing-session branch changes
            // it.
            ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode apiStatus = ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode.Fail; 
            IntPtr sessionHandle = IntPtr.Zero;

            // A second call with a session already open skips creation. It still reruns
            // InitSessionData and CacheVOutConnectorInfo, so it refreshes the port caches for the
            // same session.
            if (this.SessionHandle == IntPtr.Zero)
            {
                // The delegate is created and stored before the call, so the pointer handed to the
                // library refers to an object this instance keeps alive.
                lowLevelCallbackDelegate = new ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_EventNotifyCb(LowLevelEventCallback);
                apiStatus = ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_CreateSession(out sessionHandle,       // [out] Liberatus SessionContext handle, set to non-zero upon successful execution
                    (uint)DeviceIndex,                          // [in] Hardware device index used for all subsequent API call, must be between 0 and Xmsl_GetDeviceCount() - 1. 
                    lowLevelCallbackDelegate,                               // [in] Optional Liberatus API calls notification callback pointer, copied from input parameter.
                    IntPtr.Zero);                                           // [in] Ptr to context, passed as is as argument to callback pointer above, may be NULL.
            }
            else
            {
                apiStatus = ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode.Ok;
            }

            if (apiStatus == ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode.Ok)
            {
                // The handle is stored before InitSessionData because every native query there
                // passes SessionHandle.
                if (this.SessionHandle == IntPtr.Zero)
                {
                    this.SessionHandle = sessionHandle;
                }
                // If CacheVOutConnectorInfo throws, the exception leaves StartSession with the
                // session handle already stored. A later call then takes the existing-session
                // branch.
                InitSessionData();
                CacheVOutConnectorInfo();
            }
            else
            {
                string message = string.Format("Xmsl_CreateSession on device {0} returned {1}. Low-level library is unusable!", DeviceIndex, apiStatus);
                Log.Fatal(message);
                throw new ValvoRo.Device.QUALETRO.Native.LowLevelException(message, apiStatus);
            }
        }

        /// <summary>
        /// Starts listening for Liberatus events and processing them.
        /// </summary>
        public void StartEventsMonitoring()
        {
            // Each call starts a new thread on the same token. The thread runs until cancelSource
            // is cancelled.
            StartProcessLowLevelEventsThread(cancelSource.Token);
        }

        /// <summary>
        /// Registers an <see cref="IDisposable"/> object to be disposed of early.
        /// </summary>
        /// <param name="disposable">An object to be disposed of.</param>
        /// <remarks>
        /// This is needed for objects that depend on a low-level instance that will be destroyed when this .NET object
        /// is finalized.
        /// </remarks>
        public void AddPreDisposeItem(IDisposable disposable)
        {
            // List.Contains compares with Equals, so registering the same object twice keeps a
            // single entry.
            if (!preDisposeList.Contains(disposable))
            {
                preDisposeList.Add(disposable);
            }
        }

        /// <summary>
        /// Registers an <see cref="IDisposable"/> object to be disposed of early.
        /// </summary>
        /// <param name="disposable">An object to be disposed of.</param>
        public void RemovePreDisposeItem(IDisposable disposable)
        {
            // Removes the first matching entry; an object that was never registered is ignored.
            preDisposeList.Remove(disposable);
        }

        /// <summary>
        /// Gets information about all thermometers present in this device.
        /// </summary>
        /// <returns>An asynchronous task object that includes a list of <see cref="Thermometer"/> objects.</returns>
        public async Task<Tuple<Result, List<Thermometer>>> RetrieveThermometersAsync()
        {
            Stack<Result> resultStack = new Stack<Result>();

            ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_ThermometerInfo[] thermometerInfoArray;
            List<Thermometer> thermometers = new List<Thermometer>();

            // Only the copy of the thermometer descriptors is made under the lock. The native
            // temperature reads below run outside it, so they do not hold up the event callback,
            // which takes the same lock.
            using (await lowLevelDataAsyncLock.LockAsync().ConfigureAwait(false))
            {
                // m_uiThermometerCount must not exceed the length of m_aoThermoInfo, or this copy
                // throws IndexOutOfRangeException.
                thermometerInfoArray = new ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_ThermometerInfo[this.fixedDeviceInformation.m_uiThermometerCount];
                for (int dataIndex = 0; dataIndex < this.fixedDeviceInformation.m_uiThermometerCount; dataIndex++)
                {
                    thermometerInfoArray[dataIndex] = this.fixedDeviceInformation.m_aoThermoInfo[dataIndex];
                }
            }

            foreach (ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_ThermometerInfo thermoInfo in thermometerInfoArray)
            {
                ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode temperatureApiStatus = ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_GetDeviceTemperature((uint)DeviceIndex, thermoInfo.m_uiThermometerId, out uint temperature);

                // A failed read leaves that thermometer out of the list, but its status is still
                // pushed, so the aggregate result reflects every sensor. The raw temperature is
                // divided by 10; for example, 452 becomes 45.2.
                if (temperatureApiStatus == ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode.Ok)
                {
                    Thermometer thermometer = new Thermometer
                    {
                        Id = (int)thermoInfo.m_uiThermometerId,
                        Name = thermoInfo.m_szName,
                        Type = thermoInfo.m_eSubDeviceType.ToManaged(),
                        Temperature = temperature/10.0
                    };

                    thermometers.Add(thermometer);
                }
                resultStack.Push(new LowLevelResult(temperatureApiStatus));
            }

            // The stack yields statuses in reverse read order when enumerated. The thermometer
            // list may be shorter than the thermometer count when reads fail.
            Result result = new AggregateResult(resultStack);
            return new Tuple<Result, List<Thermometer>>(result, thermometers);
        }

        /// <summary>
        /// Gets information about the video input signal at the given port index.
        /// </summary>
        /// <param name="inputPortIndex">The index of the signal port on the device.</param>
        /// <returns>The retrieved information.</returns>
        public async Task<VideoParameters> GetVideoInputSignalParametersAsync(int inputPortIndex)
        {
            using (await lowLevelDataAsyncLock.LockAsync().ConfigureAwait(false))
            {
                // TryGetValue leaves null for a port with no entry. As a result, an unknown port
                // and a port without a valid signal both return null.
                this.videoParametersByInputPortIndex.TryGetValue(inputPortIndex, out VideoParameters videoParameters);

                return videoParameters;
            }
        }

        /// <summary>
        /// Gets information about the audio input signal at the given port index.
        /// </summary>
        /// <param name="inputPortIndex">The index of the signal port on the device.</param>
        /// <returns>The retrieved information.</returns>
        public async Task<AudioParameters> GetAudioInputSignalParametersAsync(int inputPortIndex)
        {
            using (await lowLevelDataAsyncLock.LockAsync().ConfigureAwait(false))
            {
                // Same null rules as the video getter: an unknown port and a port whose last audio
                // event had no valid signal both give null.
                this.audioParametersByInputPortIndex.TryGetValue(inputPortIndex, out AudioParameters audioParameters);

                return audioParameters;
            }
        }

        /// <summary>
        /// Gets information about the given output port.
        /// </summary>
        /// <param name="videoOutId">The output port identifier.</param>
        /// <param name="connected">The connectivity status.</param>
        /// <param name="modelName">The device's model name.</param>
        /// <param name="manufacturerName">The device's manufacturer's name.</param>
        /// <param name="serialNumber">The device's serial number.</param>
        /// <param name="edidSize">The size of the device's extended display identification data.</param>
        /// <param name="edidArray">The device's extended display identification data.</param>
        /// <param name="isHDCPCapable">Whether or not the device is HD copyright protection compatible.</param>
        public void GetVideoOutputInformation(
            ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_VoutId videoOutId, out bool connected, out string modelName, out string manufacturerName, out string serialNumber, out uint edidSize, out byte[] edidArray, out bool isHDCPCapable)
        {
            // All outputs start at empty values. If the first Xmsl_GetMonitorInfoEx call fails,
            // they are returned unchanged and nothing is logged.
            connected = false;
            modelName = String.Empty;
            manufacturerName = String.Empty;
            serialNumber = String.Empty;
            edidSize = 0;
            edidArray = null;
            isHDCPCapable = false;

            ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode apiStatus = ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_GetMonitorInfoEx(SessionHandle, ref videoOutId, out ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_MonitorInfoEx monitorInfo);

            if (apiStatus == ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode.Ok)
            {
                connected = monitorInfo.m_bIsConnected;
                // The buffer is sized from m_uiEdidSize as first reported; a size of 0 gives an
                // empty array.
                byte[] edidArrayLocal = new byte[monitorInfo.m_uiEdidSize]; // Display extended display identification data
                if (edidArrayLocal != null)
                {
                    // The first read passes false for the override flag. On failure, the info is
                    // queried again and the buffer is reallocated only if the size differs. The
                    // second read passes m_bEdidOverrideSupported instead, so a saved override can
                    // be returned.
                    ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode apiStatusEdid = ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_GetMonitorEdid(SessionHandle, ref videoOutId, false, monitorInfo.m_uiEdidSize, edidArrayLocal);
                    if (apiStatusEdid != ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode.Ok)
                    {
                        // If an EDID override is saved, then the EDID size might have changed.
                        apiStatus = ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_GetMonitorInfoEx(SessionHandle, ref videoOutId, out monitorInfo);
                        if (apiStatus == ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode.Ok)
                        {
                            if (edidArrayLocal.Length != monitorInfo.m_uiEdidSize)
                            {
                                edidArrayLocal = new byte[monitorInfo.m_uiEdidSize]; // Display extended display identification data
                            }
                            apiStatusEdid = ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_GetMonitorEdid(SessionHandle, ref videoOutId, monitorInfo.m_bEdidOverrideSupported, monitorInfo.m_uiEdidSize, edidArrayLocal);
                        }
                        else
                        {
                            String error = String.Format("Xmsl_GetMonitorInfo for output port {0} returned {1}", videoOutId.m_uiVoutIndex, apiStatus);
                            Log.Error(error);
                        }
                    }

                    // connected is set as soon as the first info call succeeds. The other outputs
                    // are set only when one of the EDID reads succeeded.
                    if (apiStatusEdid == ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode.Ok)
                    {
                        // The lowest bit of m_uiFlags, taken from the most recent info query,
                        // decides isHDCPCapable.
                        isHDCPCapable = ((monitorInfo.m_uiFlags & (ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_MonitorInfoEx.Flags)1) == (ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_MonitorInfoEx.Flags)1);

                        // Model, manufacturer and serial number come from parsing the EDID bytes.
                        // uefiEdidInfoDb may be null when the UEFI registry is not valid.
                        var parser = new EdidParserLite.EdidParser.Parser(edidArrayLocal, uefiEdidInfoDb);
                        modelName = parser.Model;
                        manufacturerName = parser.Manufacturer;
                        serialNumber = parser.SerialNumber;
                        // edidSize comes from the latest info query, which matches the buffer
                        // length when the retry reallocated it.
                        edidSize = monitorInfo.m_uiEdidSize;
                        edidArray = edidArrayLocal;
                    }
                    else
                    {
                        string error = string.Format("Xmsl_GetMonitorEdid for output port {0} returned {1}", videoOutId.m_uiVoutIndex, apiStatusEdid);
                        Log.Error(error);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the HDMI revision of an HDMI connector.
        /// </summary>
        /// <param name="videoOutId">The index of this connector.</param>
        /// <returns>The revision of the given connector.</returns>
        public string GetVoutConnectorRev(ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_VoutId videoOutId)
        {
            // Indexes the array cached by CacheVOutConnectorInfo. Before StartSession that array
            // is empty, so any index throws IndexOutOfRangeException, as does any index not below
            // m_uiVoutCount.
            return vOutConnectorRev[(int)videoOutId.m_uiVoutIndex];
        }

        public virtual void Dispose()
        {
            // Passes true for the disposing path, then suppresses the finalizer, which would
            // otherwise call Dispose(false) later.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Sets the front panel power button state
        /// </summary>
        /// <param name="enable">Whether or not the button responds to user interactions.</param>
        public bool SetPowerButtonState(bool enable)
        {
            // The board custom call takes an input struct with its marshalled size and no output
            // buffer. Any non-negative LStatus counts as success.
            ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_CustomCall_PowerDownButtonEnableState state = new ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_CustomCall_PowerDownButtonEnableState()
            {
                m_bPowerDownButtonEnable = enable
            };

            ValvoRo.Device.QUALETRO.Native.NativeMethods.LStatus apiStatus = ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_CustomCall_SetPowerDownButtonEnableState(DeviceHandle,
                ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoardCustomCallID.SetPowerDownButtonEnableState, ref state, (UInt32)Marshal.SizeOf(state), IntPtr.Zero, 0);
            if ((Int32)apiStatus >= 0)
            {
                return true;
            }
            else
            {
                Log.Error(string.Format("LBoard_CustomCall_SetPowerDownButtonEnableState returned {0}.", apiStatus));
                return false;
            }
        }

        /// <summary>
        /// Gets the front panel power button state
        /// </summary>
        public bool IsPowerButtonEnabled()
        {
            // Defaults to true, so a failed read reports the button as enabled.
            bool enable = true;
            ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_CustomCall_PowerDownButtonEnableState state = new ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_CustomCall_PowerDownButtonEnableState()
            {
                m_bPowerDownButtonEnable = false
            };

            // In the get calls the roles swap: there is no input buffer, and the state struct
            // receives the output with its marshalled size.
            ValvoRo.Device.QUALETRO.Native.NativeMethods.LStatus apiStatusPowerButton = ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_CustomCall_GetPowerDownButtonEnableState(DeviceHandle,
                ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoardCustomCallID.GetPowerDownButtonEnableState,
                IntPtr.Zero,
                0,
                ref state,
                (uint)Marshal.SizeOf(state));

            if ((Int32)apiStatusPowerButton >= 0)
            {
                enable = state.m_bPowerDownButtonEnable;
            }
            else
            {
                Log.Error(string.Format("LBoard_CustomCall_GetPowerDownButtonEnableState returned {0}.", apiStatusPowerButton));
            }

            return enable;
        }

        /// <summary>
        /// Sets the "Wake on LAN" state
        /// </summary>
        /// <param name="enable">Whether or not the API can initiate a wake up routine over LAN.</param>
        public bool SetWakeOnLanState(bool enable)
        {
            ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_CustomCall_WakeOnLanEnableState state = new ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_CustomCall_WakeOnLanEnableState() { bWakeOnLanEnable = enable };

            ValvoRo.Device.QUALETRO.Native.NativeMethods.LStatus apiStatus = ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_CustomCall_SetWakeOnLanEnableState(DeviceHandle,
                    ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoardCustomCallID.SetWakeOnLanEnableState, ref state, (uint)Marshal.SizeOf(state), IntPtr.Zero, 0);
            if ((Int32)apiStatus >= 0)
            {
                return true;
            }
            else
            {
                Log.Error(string.Format("LBoard_CustomCall_SetWakeOnLanEnableState({0}) returned {1}.", enable, apiStatus));
                return false;
            }
        }

        /// <summary>
        /// Gets the "Wake on LAN" state
        /// </summary>
        public bool IsWakeOnLanEnabled()
        {
            // Unlike IsPowerButtonEnabled, a failed read here reports false.
            bool enable = false;
            ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_CustomCall_WakeOnLanEnableState state = new ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_CustomCall_WakeOnLanEnableState() { bWakeOnLanEnable = false };

            ValvoRo.Device.QUALETRO.Native.NativeMethods.LStatus apiStatus = ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_CustomCall_GetWakeOnLanEnableState(DeviceHandle,
                ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoardCustomCallID.GetWakeOnLanEnableState,
                IntPtr.Zero,
                0,
                ref state,
                (uint)Marshal.SizeOf(state));

            if ((Int32)apiStatus >= 0)
            {
                enable = state.bWakeOnLanEnable;
            }
            else
            {
                Log.Error(string.Format("LBoard_CustomCall_GetWakeOnLanEnableState returned {0}.", apiStatus));
            }

            return enable;
        }

        public bool SetPowerRecoveryPolicy(PowerRecoveryPolicy policy)
        {
            // Unknown has no native equivalent, so it is rejected without a native call.
            if (policy == PowerRecoveryPolicy.Unknown)
            {
                return false;
            }

            ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_CustomCall_AutoRestartBehaviorState state = new ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_CustomCall_AutoRestartBehaviorState() { m_eAutoRestartBehavior = policy.ToNative() };

            ValvoRo.Device.QUALETRO.Native.NativeMethods.LStatus apiStatus = ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_CustomCall_SetAutoRestartBehaviorState(DeviceHandle,
                    ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoardCustomCallID.SetAutoRestartBehaviorState, ref state, (uint)Marshal.SizeOf(state), IntPtr.Zero, 0);

            if ((Int32)apiStatus >= 0)
            {
                return true;
            }
            else
            {
                Log.Error(string.Format("{0} returned {1}.", nameof(SetPowerRecoveryPolicy), apiStatus));
                return false;
            }
        }

        public PowerRecoveryPolicy GetPowerRecoveryPolicy()
        {
            PowerRecoveryPolicy policy = PowerRecoveryPolicy.Unknown;
            // The initial StayInS5 only fills the output struct. On a failed read the method
            // returns Unknown, not this value.
            ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_CustomCall_AutoRestartBehaviorState state = new ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_CustomCall_AutoRestartBehaviorState() { m_eAutoRestartBehavior = ValvoRo.Device.QUALETRO.Native.NativeMethods.AutoRestartBehavior.StayInS5 };

            ValvoRo.Device.QUALETRO.Native.NativeMethods.LStatus apiStatus = ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_CustomCall_GetAutoRestartBehaviorState(DeviceHandle,
                ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoardCustomCallID.GetAutoRestartBehaviorState,
                IntPtr.Zero,
                0,
                ref state,
                (uint)Marshal.SizeOf(state));

            if ((Int32)apiStatus >= 0)
            {
                policy = state.m_eAutoRestartBehavior.ToManaged();
            }
            else
            {
                Log.Error(string.Format("{0} returned {1}.", nameof(GetPowerRecoveryPolicy), apiStatus));
            }

            return policy;
        }

        /// <summary>
        /// Handler for LowLevel events. This will queue the events for later handling in another thread.
        /// </summary>
        /// <param name="sessionHandle">The session handle.</param>
        /// <param name="eventId">The event ID.</param>
        /// <param name="eventData">The event data.</param>
        /// <param name="userData">The user data.</param>
        private void LowLevelEventCallback(IntPtr sessionHandle, ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_Event eventId, IntPtr eventData, IntPtr userData)
        {
            // Runs on the thread the native library uses for notifications. Each case only
            // converts and queues the payload; the .NET events are raised later on the processing
            // thread. Marshal.PtrToStructure copies the payload during the call, so the queued
            // value does not depend on eventData staying valid afterwards.
            try
            {
                switch (eventId)
                {
                    case ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_Event.XmslEvent_StoppedOnFailure:
                        lowLevelEventQueue.Add(ToXMSLEventArgs<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_StoppedOnFailureEvent>(eventData));
                        break;

                    case ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_Event.XmslEvent_StoppedOnEos:
                        lowLevelEventQueue.Add(ToXMSLEventArgs<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_StoppedOnEosEvent>(eventData));
                        break;

                    case ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_Event.XmslEvent_NetServerReady:
                        lowLevelEventQueue.Add(ToXMSLEventArgs<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_NetServerReadyEvent>(eventData));
                        break;

                    case ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_Event.XmslEvent_FirstFrameReady:
                        // First-frame, file and latency events are converted to event args here.
                        // The queue then holds Tuple<args, int>, and the processing thread matches
                        // on the args type instead of the native struct.
                        lowLevelEventQueue.Add(ToXMSLEventArgs<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_FirstFrameReadyEvent, XMSLFirstFrameReadyEventArgs>(eventData, p => { return new XMSLFirstFrameReadyEventArgs(p.m_hModule, p.m_uiInputIndex, p.m_uiTimestampUsec); }));
                        break;

                    case ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_Event.XmslEvent_WrFileOpened:
                        lowLevelEventQueue.Add(ToXMSLEventArgs<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_WrFileOpenCloseEvent,
                            XMSLFileOpenClosedEventArgs>(eventData, p => new XMSLFileOpenClosedEventArgs(p.m_hWrFileModule, false, p.m_szFilePath, TimeSpan.FromMilliseconds(p.m_uiFileDurationMsec))));
                        break;

                    case ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_Event.XmslEvent_WrFileClosed:
                        lowLevelEventQueue.Add(ToXMSLEventArgs<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_WrFileOpenCloseEvent,
                            XMSLFileOpenClosedEventArgs>(eventData, p => new XMSLFileOpenClosedEventArgs(p.m_hWrFileModule, true, p.m_szFilePath, TimeSpan.Zero)));
                        break;

                    case ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_Event.XmslEvent_VideoInModeChanged:
                        {
                            Tuple<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_VideoInModeChangedEvent, int> ev = ToXMSLEventArgs<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_VideoInModeChangedEvent>(eventData);
                            ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_VideoInModeChangedEvent videoEvent = ev.Item1;

                            // The parameter cache is updated before the event is queued, and under
                            // the same lock as the async getters. A handler reacting to
                            // InputSignalChanged therefore already reads the new parameters. A
                            // lost signal stores null rather than removing the key.
                            using (lowLevelDataAsyncLock.Lock())
                            {
                                if (videoEvent.m_bValidSignal)
                                {
                                    this.videoParametersByInputPortIndex[(int)videoEvent.m_uiPortIndex] = videoEvent.m_oVideoParams.ToManaged();
                                }
                                else
                                {
                                    this.videoParametersByInputPortIndex[(int)videoEvent.m_uiPortIndex] = null;
                                }
                            };

                            lowLevelEventQueue.Add(ev);
                        }
                        break;

                    case ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_Event.XmslEvent_AudioInModeChanged:
                        {
                            Tuple<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AudioInModeChangedEvent, int> ev = ToXMSLEventArgs<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AudioInModeChangedEvent>(eventData);
                            ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AudioInModeChangedEvent audioEvent = ev.Item1;

                            // Same cache rule as the video case, applied to the audio parameters
                            // for this port.
                            using (lowLevelDataAsyncLock.Lock())
                            {
                                if (audioEvent.m_bValidSignal)
                                {
                                    this.audioParametersByInputPortIndex[(int)audioEvent.m_uiPortIndex] = audioEvent.m_oAudioParams.ToManaged();
                                }
                                else
                                {
                                    this.audioParametersByInputPortIndex[(int)audioEvent.m_uiPortIndex] = null;
                                }
                            };

                            lowLevelEventQueue.Add(ev);        
                        }
                        break;

                    case ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_Event.XmslEvent_NetClientSkipFrame:
                        lowLevelEventQueue.Add(ToXMSLEventArgs<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_NetClientSkipFrameEvent>(eventData));
                        break;

                    case ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_Event.XmslEvent_ButtonStateChanged:
                        lowLevelEventQueue.Add(ToXMSLEventArgs<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_ButtonStateChangedEvent>(eventData));
                        break;

                    case ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_Event.XmslEvent_LcdScrollLooped:
                        lowLevelEventQueue.Add(ToXMSLEventArgs<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_LcdScrollLoopedEvent>(eventData));
                        break;

                    case ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_Event.XmslEvent_MonitorHotPlugDetected:
                        lowLevelEventQueue.Add(ToXMSLEventArgs<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_MonitorHotPlugDetectedEvent>(eventData));
                        break;

                    case ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_Event.XmslEvent_LatencyStat:
                        lowLevelEventQueue.Add(ToXMSLEventArgs<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_LatencyStatEvent, XmslLatencyStatEventArgs>(eventData, p => new XmslLatencyStatEventArgs(p.m_hModule, p.m_uiLatencyUsec, p.m_bOptimalPipeline)));
                        break;

                    case ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_Event.XmslEvent_AudioGlitch:
                        // Audio glitches are converted, which logs them and consumes a counter
                        // number, but they are not queued, so no .NET event is raised for them.
                        ToXMSLEventArgs<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AudioGlitchEvent>(eventData);
                        break;

                    case ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_Event.XmslEvent_EndTransitIn:
                        lowLevelEventQueue.Add(ToXMSLEventArgs<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_EndTransitEvent>(eventData));
                        break;

                    case ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_Event.XmslEvent_FrameSkipped:
                        lowLevelEventQueue.Add(ToXMSLEventArgs<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_FrameSkippedEvent>(eventData));
                        break;

                    case ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_Event.XmslEvent_AnalogAoutCableDetected:
                        lowLevelEventQueue.Add(ToXMSLEventArgs<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AnalogAoutCableDetectedEvent>(eventData));
                        break;

                    // Frame-rate moderation and blank/unblank events are only logged. They also
                    // take a counter number, so the dequeued numbers show gaps.
                    case ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_Event.XmslEvent_FrameRateModeration:
                        {
                            Tuple<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_FrameRateModerationEvent, int> ev = ToXMSLEventArgs<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_FrameRateModerationEvent>(eventData);
                            ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_FrameRateModerationEvent moderationEvent = ev.Item1;
                            string message = String.Format("FrameRateModerationEvent: hModule:{0}, FpsDiv={1}", moderationEvent.m_hModule, moderationEvent.m_uiFpsDivisor);
                            Log.Warn(message);
                        }
                        break;

                    case ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_Event.XmslEvent_VoutBlanked:
                        {
                            Tuple<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_VoutBlankUnblankEvent, int> ev = ToXMSLEventArgs<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_VoutBlankUnblankEvent>(eventData);
                            ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_VoutBlankUnblankEvent blankEvent = ev.Item1;
                            string message = String.Format("VoutBlankEvent: hModule:{0}", blankEvent.m_hModule);
                            Log.Info(message);
                        }
                        break;

                    case ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_Event.XmslEvent_VoutUnblanked:
                        {
                            Tuple<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_VoutBlankUnblankEvent, int> ev = ToXMSLEventArgs<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_VoutBlankUnblankEvent>(eventData);
                            ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_VoutBlankUnblankEvent unblankEvent = ev.Item1;
                            string message = String.Format("VoutUnblankEvent: hModule:{0}", unblankEvent.m_hModule);
                            Log.Info(message);
                        }
                        break;

                    // Unknown IDs are logged by their numeric value and otherwise ignored.
                    default:
                        Log.Warn(string.Format("[XmslEvent] Low-level callback received unhandled event ID: {0}", (int)eventId));
                        break;
                }
            }
            catch (InvalidOperationException) // This most likely indicates a call after the event has been disabled (stopped).
            {
                // do nothing
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("[XmslEvent] LowLevelFrontEnd: low-level callback handler crashed while handling event ID {0}: propagating back to unmanaged code!", eventId), ex);
                throw;
            }
        }

        /// <summary>
        /// Identity form of the converter below: the queued tuple carries the native struct itself.
        /// </summary>
        private Tuple<T, int> ToXMSLEventArgs<T>(IntPtr eventData)
        {
            return ToXMSLEventArgs<T, T>(eventData, p => p);
        }

        private Tuple<TOut, int> ToXMSLEventArgs<T, TOut>(IntPtr eventData, Func<T, TOut> typeGenerator)
        {
            // Marshal.PtrToStructure copies the native payload into a managed T, so eventData is
            // not needed after this line.
            T p = (T)Marshal.PtrToStructure(eventData, typeof(T));
            // Interlocked.Add returns the incremented value, so concurrent callbacks each get a
            // distinct number. Starting from the initial -1, the first number is 0.
            int counter = Interlocked.Add(ref lowLevelEventCallbackCounter, 1);
            TOut xmslEvent = typeGenerator(p);
            Log.Debug($"[XmslEvent] Enqueuing Event {lowLevelEventCallbackCounter}: {xmslEvent.GetType().Name}: {xmslEvent}");
            return Tuple.Create(xmslEvent, counter);
        }

        private CPUConfiguration CPUConfigurationFromDeviceInfo(ref ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_DeviceInfo deviceInformation)
        {
            // Example: an on-board processor without an available external one gives LocalCPUOnly,
            // and with one gives LocalCPUWithExternalCPU. Without an on-board processor, the
            // external flag is not consulted and the result is ExternalCPUOnly.
            if (deviceInformation.m_bSysProcessorOnBoard)
            {
                if (!deviceInformation.m_bExtProcessorAvailable)
                {
                    return CPUConfiguration.LocalCPUOnly;
                }
                else
                {
                    return CPUConfiguration.LocalCPUWithExternalCPU;
                }
            }
            else
            {
                return CPUConfiguration.ExternalCPUOnly;
            }
        }

        /// <summary>
        /// The thread is a background thread, so it does not keep the process alive. Handlers run
        /// on it one at a time, so a slow handler delays every later event. An exception from a
        /// handler is caught by the outer catch and logged, and the loop continues with the next
        /// item.
        /// </summary>
        private void StartProcessLowLevelEventsThread(CancellationToken cancelToken)
        {

            thread =  new Thread(() =>
            {
            // The token is checked between items. Cancellation during Take surfaces as
            // OperationCanceledException, which is swallowed; lowLevelEvent stays null, and the
            // loop re-checks the token and exits.
            while (!cancelToken.IsCancellationRequested)
            {
                try
                {
                    object lowLevelEvent = null;
                    try
                    {
                        // Take blocks until an item arrives or the token is cancelled.
                        // InvalidOperationException here means the collection was marked complete
                        // and is empty.
                        lowLevelEvent = lowLevelEventQueue.Take(cancelToken);
                    }
                    catch (InvalidOperationException) // Ignore - this exception is expected if the add event thread completes before this thread wakes up after blocking.
                    {                        
                    }
                    catch (OperationCanceledException) // Ignore - this exception is expected if cancel is called.
                    {
                        // do nothing
                    }

                    // Each block below tests the item against one tuple type with 'as'. Every
                    // queued item is exactly one Tuple<T, int>, so at most one block matches, and
                    // its continue skips the rest. An item no block matches is dropped without
                    // raising anything.
                    if (lowLevelEvent != null)
                    {
                        {
                            var ev = lowLevelEvent as Tuple<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_StoppedOnFailureEvent, int>;
                            if (ev != null)
                            {
                                (ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_StoppedOnFailureEvent failure, int counter) = ev;
                                Log.Debug($"[XmslEvent] Dequeued Event {counter}: {nameof(ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_StoppedOnFailureEvent)}: {failure}");
                                StoppedOnFailure?.Invoke(this, new XMSLModuleReturnCodeEventArgs(failure.m_hModule, failure.m_eErrorCode));
                                continue;
                            }
                        }

                        {
                            var ev = lowLevelEvent as Tuple<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_StoppedOnEosEvent, int>;
                            if (ev != null)
                            {
                                (ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_StoppedOnEosEvent eos, int counter) = ev;
                                Log.Debug($"[XmslEvent] Dequeued Event {counter}: {nameof(ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_StoppedOnEosEvent)}: {eos}");
                                StoppedOnEndOfStream?.Invoke(this, new XMSLModuleEventArgs(eos.m_hModule));
                                continue;
                            }
                        }

                        {
                            var ev = lowLevelEvent as Tuple<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_NetServerReadyEvent, int>;
                            if (ev != null)
                            {
                                (ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_NetServerReadyEvent isReady, int counter) = ev;
                                Log.Debug($"[XmslEvent] Dequeued Event {counter}: {nameof(ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_NetServerReadyEvent)}: {isReady}");
                                NetServerIsReady?.Invoke(this, new XMSLNetServerEventArgs(isReady.m_hNetServerModule, isReady.m_bIsReady, isReady.m_szUrl, isReady.m_szSdp));
                                continue;
                            }
                        }

                        {
                            var ev = lowLevelEvent as Tuple<XMSLFirstFrameReadyEventArgs, int>;
                            if (ev != null)
                            {
                                (XMSLFirstFrameReadyEventArgs frameReady, int counter) = ev;
                                Log.Debug($"[XmslEvent] Dequeued Event {counter}: {nameof(XMSLFirstFrameReadyEventArgs)}: {frameReady}");
                                FirstFrameReadyEvent?.Invoke(this, frameReady);
                                continue;
                            }
                        }

                        {
                            var ev = lowLevelEvent as Tuple<XMSLFileOpenClosedEventArgs, int>;
                            if (ev != null)
                            {
                                (XMSLFileOpenClosedEventArgs fileOpenClosed, int counter) = ev;
                                Log.Debug($"[XmslEvent] Dequeued Event {counter}: {nameof(XMSLFileOpenClosedEventArgs)}: {fileOpenClosed}");
                                FileWriteOpenClosed?.Invoke(this, fileOpenClosed);
                                continue;
                            }
                        }

                        {
                            var ev = lowLevelEvent as Tuple<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_VideoInModeChangedEvent, int>;
                            if (ev != null)
                            {
                                (ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_VideoInModeChangedEvent signalChanged, int counter) = ev;
                                // Pair ID 0 means the change stands alone, so it is raised at once
                                // as a video-only InputSignalChanged. For an invalid signal, null
                                // is passed as the parameters.
                                if (signalChanged.m_uiEventPairUid == 0)
                                {
                                    Log.Debug($"[XmslEvent] Dequeued Event {counter}: {nameof(ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_VideoInModeChangedEvent)}: {signalChanged} (no pair)");
                                    InputSignalChanged?.Invoke(this, new InputSignalChangedEventArgs((int)signalChanged.m_uiPortIndex, signalChanged.m_bValidSignal, signalChanged.m_bValidSignal ? signalChanged.m_oVideoParams.ToManaged() : null));
                                }
                                else
                                {
                                    // With a non-zero ID, the first half to arrive waits in its
                                    // dictionary, and the second half removes it and raises one
                                    // AudioAndVideo event. Example: a video event with ID 7 is
                                    // stored, then an audio event with ID 7 arrives and completes
                                    // the pair. A second video event with the same ID arriving
                                    // before the audio replaces the stored one.
                                    if (audioEventByEventPairID.TryGetValue(signalChanged.m_uiEventPairUid, out ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AudioInModeChangedEvent pairEvent))
                                    {
                                        audioEventByEventPairID.Remove(signalChanged.m_uiEventPairUid);
                                        Log.Debug($"[XmslEvent] Dequeued Event {counter}: {nameof(ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_VideoInModeChangedEvent)}: {signalChanged} (pair ##{signalChanged.m_uiEventPairUid} completed)");
                                        InputSignalChanged?.Invoke(this, new InputSignalChangedEventArgs((int)signalChanged.m_uiPortIndex, AVCombination.AudioAndVideo,
                                            signalChanged.m_bValidSignal, signalChanged.m_bValidSignal ? signalChanged.m_oVideoParams.ToManaged() : null,
                                            pairEvent.m_bValidSignal, pairEvent.m_bValidSignal ? pairEvent.m_oAudioParams.ToManaged() : null));
                                    }
                                    else
                                    {
                                        Log.Debug($"[XmslEvent] Dequeued Event {counter}: {nameof(ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_VideoInModeChangedEvent)}: {signalChanged} (waiting for pair ##{signalChanged.m_uiEventPairUid})");
                                        videoEventByEventPairID[signalChanged.m_uiEventPairUid] = signalChanged;
                                    }
                                }
                                continue;
                            }
                        }

                        {
                            var ev = lowLevelEvent as Tuple<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AudioInModeChangedEvent, int>;
                            if (ev != null)
                            {
                                (ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AudioInModeChangedEvent signalChanged, int counter) = ev;
                                // Mirror of the video case: ID 0 raises an audio-only event at
                                // once, and a non-zero ID either completes a stored video half or
                                // waits for one.
                                if (signalChanged.m_uiEventPairUid == 0)
                                {
                                    Log.Debug($"[XmslEvent] Dequeued Event {counter}: {nameof(ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AudioInModeChangedEvent)}: {signalChanged} (no pair)");
                                    InputSignalChanged?.Invoke(this, new InputSignalChangedEventArgs((int)signalChanged.m_uiPortIndex, signalChanged.m_bValidSignal, signalChanged.m_bValidSignal ? signalChanged.m_oAudioParams.ToManaged() : null));
                                }
                                else
                                {
                                    if (videoEventByEventPairID.TryGetValue(signalChanged.m_uiEventPairUid, out ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_VideoInModeChangedEvent pairEvent))
                                    {
                                        videoEventByEventPairID.Remove(signalChanged.m_uiEventPairUid);
                                        Log.Debug($"[XmslEvent] Dequeuing Event {counter}: {nameof(ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AudioInModeChangedEvent)}: {signalChanged} (pair ##{signalChanged.m_uiEventPairUid} completed)");
                                        // When audio completes the pair, the port index comes from
                                        // the stored video event. Both completion orders therefore
                                        // report the video event's port.
                                        InputSignalChanged?.Invoke(this, new InputSignalChangedEventArgs((int)pairEvent.m_uiPortIndex, AVCombination.AudioAndVideo,
                                            pairEvent.m_bValidSignal, pairEvent.m_bValidSignal ? pairEvent.m_oVideoParams.ToManaged() : null,
                                            signalChanged.m_bValidSignal, signalChanged.m_bValidSignal ? signalChanged.m_oAudioParams.ToManaged() : null));
                                    }
                                    else
                                    {
                                        Log.Debug($"[XmslEvent] Dequeued Event {counter}: {nameof(ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AudioInModeChangedEvent)}: {signalChanged} (waiting for pair ##{signalChanged.m_uiEventPairUid})");
                                        audioEventByEventPairID[signalChanged.m_uiEventPairUid] = signalChanged;
                                    }
                                }
                                continue;
                            }
                        }

                        {
                            var ev = lowLevelEvent as Tuple<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_ButtonStateChangedEvent, int>;
                            if (ev != null)
                            {
                                (ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_ButtonStateChangedEvent changedEvent, int counter) = ev;
                                Log.Debug($"[XmslEvent] Dequeued Event {counter}: {nameof(ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_ButtonStateChangedEvent)}: {changedEvent}");
                                // m_uiOldStateTimeMsec is turned into a TimeSpan in milliseconds.
                                // The user IO ID is mapped to its managed form.
                                ButtonStateChanged?.Invoke(this, new ButtonStateChangedEventArgs(changedEvent.m_eUserIoId.ToManaged(), changedEvent.m_bNewState, TimeSpan.FromMilliseconds(changedEvent.m_uiOldStateTimeMsec)));
                                continue;
                            }
                        }

                        {
                            var ev = lowLevelEvent as Tuple<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_LcdScrollLoopedEvent, int>;
                            if (ev != null)
                            {
                                (ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_LcdScrollLoopedEvent loopedEvent, int counter) = ev;
                                Log.Debug($"[XmslEvent] Dequeued Event {counter}: {nameof(ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_LcdScrollLoopedEvent)}: {loopedEvent}");
                                LCDScrollLooped?.Invoke(this, new LCDScrollLoopedEventArgs(loopedEvent.m_eUserIoId.ToManaged(), loopedEvent.m_uiLinePos));
                                continue;
                            }
                        }

                        {
                            var ev = lowLevelEvent as Tuple<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_MonitorHotPlugDetectedEvent, int>;
                            if (ev != null)
                            {
                                (ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_MonitorHotPlugDetectedEvent hotPlug, int counter) = ev;
                                Log.Debug($"[XmslEvent] Dequeued Event {counter}: {nameof(ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_MonitorHotPlugDetectedEvent)}: {hotPlug}");
                                // The last argument is true only when the output ID's type is
                                // Display.
                                MonitorHotPlugDetected?.Invoke(this, new XMSLMonitorHotPlugDetectedEventArgs(hotPlug.m_bPlugged,
                                    hotPlug.m_oVoutId.m_uiVoutIndex, hotPlug.m_oVoutId.m_eVoutType == ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_VoutType.XmslVoutType_Display));
                                continue;
                            }
                        }

                        {
                            var ev = lowLevelEvent as Tuple<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_EndTransitEvent, int>;
                            if (ev != null)
                            {
                                (ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_EndTransitEvent transit, int counter) = ev;
                                Log.Debug($"Dequeuing Event {transit}: {nameof(ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_EndTransitEvent)}: {counter}");
                                EndTransitEvent?.Invoke(this, new XMSLEndTransitEventArgs(transit.m_hCompModule, transit.m_uiInputIndex));
                                continue;
                            }
                        }

                        {
                            var ev = lowLevelEvent as Tuple<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_FrameSkippedEvent, int>;
                            if (ev != null)
                            {
                                (ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_FrameSkippedEvent frameSkipped, int counter) = ev;
                                Log.Debug($"Dequeuing Event {frameSkipped}: {nameof(ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_FrameSkippedEvent)}: {counter}");
                                FrameSkippedEvent?.Invoke(this, new XMSLFrameSkippedEventArgs(frameSkipped.m_hModule, frameSkipped.m_uiSkipCount));
                                continue;
                            }
                        }

                        {
                            var ev = lowLevelEvent as Tuple<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AnalogAoutCableDetectedEvent, int>;
                            if (ev != null)
                            {
                                (ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AnalogAoutCableDetectedEvent args, int counter) = ev;
                                Log.Debug($"Dequeuing Event {counter}: AnalogAoutCableDetectedEvent: {args}");
                                HeadphoneCableDetected?.Invoke(this, new XMSLAnalogAoutCableDetectedEventArgs(args.m_bPlugged, args.m_uiPortIndex));
                                continue;
                            }
                        }

                        {
                            var ev = lowLevelEvent as Tuple<XmslLatencyStatEventArgs, int>;
                            if (ev != null)
                            {
                                (XmslLatencyStatEventArgs latencyStat, int counter) = ev;
                                Log.Debug($"[XmslEvent] Dequeued Event {counter}: Xmsl_LatencyStatEventArgs: {latencyStat}");
                                LatencyStatEvent?.Invoke(this, latencyStat);
                                continue;
                            }
                        }
                    }
                }
                catch (OperationCanceledException) // Ignore - this exception is expected if cancel is called.
                {
                    // do nothing
                }
                catch (Exception ex)
                {
                    string message = "[XmslEvent] Exception occurred in XMSL event processing";
                    Log.Error(message, ex);
                }
            }
        })
            {
                Name = "LowLev/ProcEvnt",
                IsBackground = true
            };
            thread.Start();
        }

        /// <summary>
        /// Rebuilds the per-port audio caches and the passthrough map from fixedDeviceInformation
        /// and native queries. The tables are cleared first because StartSession can run this again
        /// on an open session, and Dictionary.Add would throw ArgumentException on a key left from
        /// the previous run.
        /// </summary>
        private void InitSessionData()
        {
            this.gainRangesByInputPortIndex.Clear();
            this.defaultGainByInputPortIndex.Clear();
            this.volumeRangesByOutputPortIndex.Clear();
            this.defaultVolumeByOutputPortIndex.Clear();
            this.videoOutIdByInputPortIndex.Clear();
            // Audio input ports are numbered after the video inputs: indices from m_uiVinCount up
            // to m_uiAinCount - 2 are analog inputs, and m_uiAinCount - 1 is the microphone.
            // Example: 4 video inputs and 7 audio inputs give analog inputs 4 and 5 and microphone
            // 6. When there are no more audio inputs than video inputs, this block is skipped and
            // the input properties keep their previous values.
            if (this.fixedDeviceInformation.m_uiAinCount > this.fixedDeviceInformation.m_uiVinCount)
            {
                // Input data initialization
                this.AnalogAudioInputPortIndices = new int[this.fixedDeviceInformation.m_uiAinCount - this.fixedDeviceInformation.m_uiVinCount - 1];
                this.HasAnalogAudioInputs = (this.AnalogAudioInputPortIndices.Length != 0);

                for (int i = 0; i < this.AnalogAudioInputPortIndices.Length; ++i)
                {
                    this.AnalogAudioInputPortIndices[i] = i + (int)this.fixedDeviceInformation.m_uiVinCount;

                    ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode apiStatus = ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_GetAudioVolume(this.SessionHandle, true, (uint)this.AnalogAudioInputPortIndices[i], out ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AudioVolumeInfo audioVolumeInfo);

                    // Native gain figures are divided by 100; for example, -6000 becomes -60.0.
                    // The zero checks give 0.0 either way.
                    if (apiStatus == ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode.Ok)
                    {
                        var gains = ((int)audioVolumeInfo.m_uiMinVolume, (int)audioVolumeInfo.m_uiMaxVolume,
                                     audioVolumeInfo.m_iMinVolumeGainDb != 0 ? audioVolumeInfo.m_iMinVolumeGainDb / 100.0 : 0.0, audioVolumeInfo.m_iMaxVolumeGainDb != 0 ? audioVolumeInfo.m_iMaxVolumeGainDb / 100.0 : 0.0);
                        this.gainRangesByInputPortIndex.Add(i + (int)this.fixedDeviceInformation.m_uiVinCount, gains);

                        var defaults = ((int)audioVolumeInfo.m_uiCurVolume,
                                        audioVolumeInfo.m_iCurVolumeGainDb != 0 ? audioVolumeInfo.m_iCurVolumeGainDb / 100.0 : 0.0, audioVolumeInfo.m_bMuted);
                        this.defaultGainByInputPortIndex.Add(i + (int)this.fixedDeviceInformation.m_uiVinCount, defaults);
                    }
                    else
                    {
                        this.gainRangesByInputPortIndex.Add(i + (int)this.fixedDeviceInformation.m_uiVinCount, (0, 0, 0.0, 0.0));
                        this.defaultGainByInputPortIndex.Add(i + (int)this.fixedDeviceInformation.m_uiVinCount, (0, 0.0, false));
                    }
                }

                // HasMicrophoneInput is set whenever this block runs, whether or not the volume
                // query below succeeds.
                this.HasMicrophoneInput = true;
                this.MicrophoneInputPortIndex = (int)this.fixedDeviceInformation.m_uiAinCount - 1;

                ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode apiStatus2 = ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_GetAudioVolume(this.SessionHandle, true, (uint)this.MicrophoneInputPortIndex, out ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AudioVolumeInfo microphoneVolumeInfo);
                
                if (apiStatus2 == ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode.Ok)
                {
                    var gains = ((int)microphoneVolumeInfo.m_uiMinVolume, (int)microphoneVolumeInfo.m_uiMaxVolume,
                                 microphoneVolumeInfo.m_iMinVolumeGainDb / 100.0, microphoneVolumeInfo.m_iMaxVolumeGainDb / 100.0);
                    this.gainRangesByInputPortIndex.Add(this.MicrophoneInputPortIndex, gains);

                    var defaults = ((int)microphoneVolumeInfo.m_uiCurVolume,
                                    microphoneVolumeInfo.m_iCurVolumeGainDb != 0 ? microphoneVolumeInfo.m_iCurVolumeGainDb / 100.0 : 0.0, microphoneVolumeInfo.m_bMuted);
                    this.defaultGainByInputPortIndex.Add(this.MicrophoneInputPortIndex, defaults);
                }
                else
                {
                    this.gainRangesByInputPortIndex.Add(this.MicrophoneInputPortIndex, (0, 0, 0.0, 0.0));
                    this.defaultGainByInputPortIndex.Add(this.MicrophoneInputPortIndex, (0, 0.0, false));
                }

                // Get preferred analog input capture format:
                // We select the highest supported bit depth (which is equal to the highest XMSL_AUDIO_FORMAT enum value).
                var ioInfo = new ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_IoInfo() { m_eType = ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_IoInfoType.XmslIoInfoType_AudioIn };
                // Only the first analog input is inspected, and only when one exists. Scanning
                // bits from 31 downwards picks the highest set bit: if bits 1 and 3 are supported,
                // 1 << 3 is chosen. 1 << 31 is int.MinValue, and the cast keeps its bit pattern.
                if (this.HasAnalogAudioInputs && (ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_GetIoInfo(this.SessionHandle, (uint)this.AnalogAudioInputPortIndices[0], ref ioInfo) == ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode.Ok))
                {
                    for (int format = 31; format >= 0; --format)
                    {
                        var formatFlags = (ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AudioFormat)(1 << format);
                        if (ioInfo.m_oAudio.m_flSupportedFormats.HasFlag(formatFlags))
                        {
                            this.PreferredAnalogInputCaptureFormat = formatFlags;
                            break;
                        }
                    }
                }

                // Query formats supported by microphone input:
                if (ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_GetIoInfo(
                    SessionHandle,
                    (uint)this.MicrophoneInputPortIndex,
                    ref ioInfo) == ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode.Ok)
                {
                    // The microphone query reuses ioInfo from the analog query, still typed
                    // AudioIn. Bits are collected from lowest to highest, skipping the None value.
                    // If the query fails, SupportedMicrophoneCaptureFormats keeps its earlier
                    // value.
                    var formats = new List<ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AudioFormat>();

                    for (int format = 0; format < 32; format++)
                    {
                        var formatFlags = (ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AudioFormat)(1 << format);
                        if (ioInfo.m_oAudio.m_flSupportedFormats.HasFlag(formatFlags) &&
                            formatFlags != ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AudioFormat.XmslAudioFormat_None)
                        {
                            formats.Add(formatFlags);
                        }
                    }

                    SupportedMicrophoneCaptureFormats = formats.ToArray();
                }
            }

            // Audio output ports likewise follow the video outputs, at indices from m_uiVoutCount
            // to m_uiAoutCount - 1. Example: 2 video outputs and 5 audio outputs give ports 2, 3
            // and 4.
            if (this.fixedDeviceInformation.m_uiAoutCount > this.fixedDeviceInformation.m_uiVoutCount)
            {
                // Output data initialization
                this.AnalogAudioOutputPortIndices = new int[Math.Max(0, (int)(this.fixedDeviceInformation.m_uiAoutCount - this.fixedDeviceInformation.m_uiVoutCount))];
                this.HasAnalogAudioOutputs = (this.AnalogAudioOutputPortIndices.Length != 0);

                // Output data detection
                if (this.HasAnalogAudioOutputs)
                {
                    List<int> analogAudioOutputPorts = new List<int>();

                    ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_IoInfo ioInfo = new ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_IoInfo() { m_eType = ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_IoInfoType.XmslIoInfoType_AudioOut };

                    for (uint i = 0; i < this.AnalogAudioOutputPortIndices.Length; ++i)
                    {
                        // Each port is classed by its audio type: analog ports are collected, and
                        // a digital port becomes DisplayPortAudioPortIndex. The volume query runs
                        // for every port, whatever its type and whether or not the type query
                        // succeeded.
                        uint ctlPortIndex = i + this.fixedDeviceInformation.m_uiVoutCount;

                        if (ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_GetIoInfo(this.SessionHandle, ctlPortIndex, ref ioInfo) == ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode.Ok)
                        {
                            if (ioInfo.m_oAudio.m_eType == ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AudioIoType.XmslAudioIoType_Analog)
                            {
                                analogAudioOutputPorts.Add((int)ctlPortIndex);
                            }
                            else if (ioInfo.m_oAudio.m_eType == ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AudioIoType.XmslAudioIoType_Digital)
                            {
                                DisplayPortAudioPortIndex = (int)ctlPortIndex;
                            }
                        }

                        ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode apiStatus = ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_GetAudioVolume(this.SessionHandle, false, ctlPortIndex, out ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_AudioVolumeInfo audioVolumeInfo);

                        if (apiStatus == ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode.Ok)
                        {
                            var ranges = ((int)audioVolumeInfo.m_uiMinVolume, (int)audioVolumeInfo.m_uiMaxVolume,
                                          audioVolumeInfo.m_iMinVolumeGainDb != 0 ? audioVolumeInfo.m_iMinVolumeGainDb / 100.0 : 0.0, audioVolumeInfo.m_iMaxVolumeGainDb != 0 ? audioVolumeInfo.m_iMaxVolumeGainDb / 100.0 : 0.0);
                            this.volumeRangesByOutputPortIndex.Add((int)ctlPortIndex, ranges);

                            var defaults = ((int)audioVolumeInfo.m_uiCurVolume,
                                            audioVolumeInfo.m_iCurVolumeGainDb != 0 ? audioVolumeInfo.m_iCurVolumeGainDb / 100.0 : 0.0, audioVolumeInfo.m_bMuted);
                            this.defaultVolumeByOutputPortIndex.Add((int)ctlPortIndex, defaults);
                        }
                        else
                        {
                            this.volumeRangesByOutputPortIndex.Add((int)ctlPortIndex, (0, 0, 0.0, 0.0));
                            this.defaultVolumeByOutputPortIndex.Add((int)ctlPortIndex, (0, 0.0, false));
                        }
                    }

                    // The list replaces the array sized above only when at least one analog port
                    // was found. AnalogAudioOutputPortIndices then holds just the analog ports.
                    if (analogAudioOutputPorts.Count > 0)
                    {
                        analogAudioOutputPortIndices = analogAudioOutputPorts.ToArray();
                    }
                }
            }

            // Video source passthrough start:
            for (uint i = 0; i < this.fixedDeviceInformation.m_uiVinPassthroughCount; i++)
            {
                // Only passthrough entries whose query succeeds are recorded. Two entries with the
                // same input index would make Dictionary.Add throw and abort InitSessionData.
                ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_VinPassthroughInfo passthroughInfo = default(ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_VinPassthroughInfo);
                ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode apiStatus = ValvoRo.Device.QUALETRO.Native.NativeMethods.Xmsl_GetVinPassthroughInfo(this.SessionHandle, i, ref passthroughInfo);
                if (apiStatus == ValvoRo.Device.QUALETRO.Native.LowLevelReturnCode.Ok)
                {
                    this.videoOutIdByInputPortIndex.Add(passthroughInfo.m_uiVinIndex, passthroughInfo.m_oVoutId);
                }
            }
        }

        /// <summary>
        /// Builds, per video output index, the board connector describing that output and its HDMI
        /// revision string for GetVoutConnectorRev. A device reporting no video outputs throws
        /// here, which also makes StartSession throw.
        /// </summary>
        private void CacheVOutConnectorInfo()
        {
            if (this.fixedDeviceInformation.m_uiVoutCount == 0)
            {
                throw new Exception("VoutCount is 0!");
            }

            this.vOutConnectorInfoArray = new ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_ConnectorInfo[this.fixedDeviceInformation.m_uiVoutCount];
            this.vOutConnectorRev = new string[this.fixedDeviceInformation.m_uiVoutCount];

            uint connectorCount = 0;
            ValvoRo.Device.QUALETRO.Native.NativeMethods.LStatus lApiStatus = ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_GetConnectorCount(this.DeviceHandle, out connectorCount);
            if (((Int32)lApiStatus >= 0) && (connectorCount > 0))
            {
                // Connectors that are not video outputs, or whose index is not below
                // m_uiVoutCount, are skipped. When two connectors share an output index, the later
                // one stays in the slot.
                for (uint connectorId = 0; connectorId < connectorCount; connectorId++)
                {
                    ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_ConnectorInfo connectorInfo = ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_ConnectorInfo.Create();
                    lApiStatus = ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_GetConnectorInfo(this.DeviceHandle, connectorId, ref connectorInfo);
                    if (((Int32)lApiStatus >= 0) && (connectorInfo.VideoOutput) && (connectorInfo.uiVideoOutIndex < this.fixedDeviceInformation.m_uiVoutCount))
                    {
                        this.vOutConnectorInfoArray[connectorInfo.uiVideoOutIndex] = connectorInfo;
                    }
                }
            }
            else
            {
                Log.Error(string.Format("LBoard_GetConnectorCount returned: Status={0} ConnectorCnt={1}.", lApiStatus, connectorCount));
            }
            // Every slot must now hold a video-output connector. A slot the loop never wrote keeps
            // a default LBoard_ConnectorInfo, and any slot whose VideoOutput reads false makes the
            // method throw. The revision is stored at the connector's own output index, which
            // matches its slot.
            foreach (var connectorInfo in this.vOutConnectorInfoArray)
            {
                if (!connectorInfo.VideoOutput)
                {
                    throw new Exception("VOut connector cache not filled properly!");
                }
                this.vOutConnectorRev[connectorInfo.uiVideoOutIndex] = ToHdmiRevString(connectorInfo.eType);
            }
        }

        private void ThrowIfNoSessioninProgress([System.Runtime.CompilerServices.CallerMemberName] string callerName = "")
        {
            // Session presence is judged only by a non-zero SessionHandle.
            if (SessionHandle == IntPtr.Zero)
            {
                throw new System.InvalidOperationException($"{callerName} must not be called before {nameof(this.StartSession)}()");
            }
        }

        private string ToHdmiRevString(ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_ConnectorType connector)
        {
            // A plain HDMI connector with no revision gives "Unknown". Any connector type not
            // listed, including non-HDMI ones, gives "N/A".
            switch (connector)
            {
                case ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_ConnectorType.HDMI: return "Unknown";
                case ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_ConnectorType.HDMI_10: return "1.0";
                case ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_ConnectorType.HDMI_11: return "1.1";
                case ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_ConnectorType.HDMI_12: return "1.2";
                case ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_ConnectorType.HDMI_12A: return "1.2a";
                case ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_ConnectorType.HDMI_13: return "1.3";
                case ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_ConnectorType.HDMI_13A: return "1.3a";
                case ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_ConnectorType.HDMI_13B: return "1.3b";
                case ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_ConnectorType.HDMI_13B1: return "1.3b1";
                case ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_ConnectorType.HDMI_13C: return "1.3c";
                case ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_ConnectorType.HDMI_14: return "1.4";
                case ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_ConnectorType.HDMI_14A: return "1.4a";
                case ValvoRo.Device.QUALETRO.Native.NativeMethods.LBoard_ConnectorType.HDMI_20: return "2.0";
                default:
                    return "N/A";
            }
        }
    }
}
