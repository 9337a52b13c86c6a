/*
 * Plays a local test video in a loop when one is found on removable media, instead of decoding a
 * network stream. A singleton built on DeviceBase creates a low-level player in Init. The player
 * reports state changes through static callbacks, which update the shared decoder state under
 * SyncInfo and record the raw current and previous states. A background thread started by
 * StartPlayerThread walks AvailableMediaFiles in order, starts each track and polls those raw
 * states until the track ends. Init must run and AvailableMediaFiles must be set before the thread
 * starts, because the thread reads the list only once, when it begins.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Garvevik.Common.LowLevel;
using Garvevik.Device;
using Garvevik.LowLevel;
using static Garvevik.LowLevel.GarvevikTypes;
using Garvevik.Types;
using static Garvevik.Device.Converters;


namespace Garvevik.Decoder
{
    using System = global::System;

    public class PlayingControl : DeviceBase
    {
        #region Constants
        private const string SettingsFile = "/rw/config/Decoder.Player.Settings.bin";
        #endregion //Constants

        #region Constructor
        /// <summary>
        /// A private constructor to prevent other instances
        /// </summary>
        private PlayingControl() : base(SettingsFile)
        {
            // DeviceInfo holds a DecoderInfoData, and both the state callback and IsPlaying cast
            // it back to that type to write and read its State.
            this.DeviceInfo = new DecoderInfoData();
        }
        #endregion //Constructor

        #region Properties & Fields
        /// <summary>
        /// Singleton object
        /// </summary>
        public static PlayingControl Instance
        {
            [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "In Dispose method.")]
            get
            {
                // The first access builds the object and stores it in the shared BaseInstance, and
                // later accesses return that same object. If BaseInstance already holds an object
                // of another type, the as cast yields null.
                if (BaseInstance == null)
                    BaseInstance = new PlayingControl();

                return BaseInstance as PlayingControl;
            }
        }

        /// <summary>
        /// XmlIgnore keeps the list found at startup out of the XML form of this object.
        /// </summary>
        [XmlIgnore]
        public string[] AvailableMediaFiles { get; set; }

        /// <summary>
        /// Stays null until Init runs, and until then Start and Stop answer DRIVER_ERROR without
        /// calling the player.
        /// </summary>
        private LowLevelPlayer lowLevelPlayer = null;

        // The board calls back through these delegates from a thread of its own while the player
        // lives, so they are kept referenced here; delegates made on the fly could be collected
        // while still in use.
        private static readonly StateChangeCB stateChangedCallback = OnStateChanged;
        private static readonly TrackEosCB trackEosCallback = OnTrackEos;

        [XmlIgnore]
        private State CurrentState { get; set; }
        [XmlIgnore]
        private State PreviousState { get; set; }
        #endregion //Properties & Fields

        #region Public methods of class

        /// <summary>
        /// Search for Media files
        /// </summary>
        /// <returns></returns>
        public static string[] SearchForMediaFiles()
        {
            // filesFound collects the full paths of matching files, while mediaFiles holds every
            // file from every scanned directory.
            List<string> filesFound = new List<string>();

            List<string> mediaFiles = new List<string>();

            // Scans /media/mmcblk0/ through /media/mmcblk9/ and, for each of them, partitions p0
            // to p9, which makes 110 possible directories; missing ones are skipped.
            for (uint mmcblks = 0; mmcblks < 10; mmcblks++)
            {
                string mediaPath = String.Format(CultureInfo.InvariantCulture, @"/media/mmcblk{0}/", mmcblks);
                if (Directory.Exists(mediaPath))
                {
                    mediaFiles.AddRange(Directory.GetFiles(mediaPath));
                }

                for (uint mmcblkpart = 0; mmcblkpart < 10; mmcblkpart++)
                {
                    string mediaPart = String.Format(CultureInfo.InvariantCulture, @"/media/mmcblk{0}p{1}/", mmcblks, mmcblkpart);
                    if (Directory.Exists(mediaPart))
                    {
                        mediaFiles.AddRange(Directory.GetFiles(mediaPart));
                    }
                }
            }

            // Find the available mp4 file
            foreach (string file in mediaFiles)
            {
                string fileName = Path.GetFileName(file);

                // Only files named GarvevikTest.mp4 count, compared without regard to case, so
                // /media/mmcblk0p1/garvevikTest.MP4 also matches; there can be one match in each
                // directory.
                if (String.Compare(fileName, "GarvevikTest.mp4", StringComparison.OrdinalIgnoreCase) == 0)
                    filesFound.Add(file);
            }

            // Sorting by full path sets the play order, for example /media/mmcblk0p1/... before
            // /media/mmcblk1/.... An empty array makes Main choose decoding mode.
            if (filesFound.Count > 1)
                filesFound.Sort();

            return filesFound.ToArray();
        }

        /// <summary>
        /// Start player thread
        /// </summary>
        public static void StartPlayerThread()
        {
            // Each call creates a new thread running PlayerThreadProc; Start() also calls this
            // method, so every call adds another playback loop.
            Thread playerThread = new Thread(PlayerThreadProc);
            playerThread.IsBackground = true; // It loops for ever: it must not keep the process alive after cleanup
            playerThread.Start(); // At the end local player paylist playning will start
        }
        #endregion //Public methods of class

        #region LLP status callback
        /// <summary>
        /// Called when a state change occurs in the LLP
        /// </summary>
        /// <param name="streamIndex">Stream index</param>
        /// <param name="oldState">Old state</param>
        /// <param name="newState">New state</param>
        /// <param name="returnCode">Return code from the stream whose state changed</param>
        /// <param name="streamAddress">Address of the stream whose state has changed</param>
        /// <param name="data">extra data</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate argument.")]
        public static void OnStateChanged(uint streamIndex, State oldState, State newState, ReturnCode returnCode, [MarshalAs(UnmanagedType.LPStr)]string streamAddress, ref IntPtr data)
        {
            bool reportStateChange = false;

            // Both fields are set on every callback, even when the state did not change, so the
            // player thread always sees the latest pair.
            Instance.CurrentState = newState;
            Instance.PreviousState = oldState;

            DecoderState decoderState = DecoderState.Undefined;
            // Idle and any unlisted state give Undefined, EndOfStream gives Stopped, Buffering
            // gives Connecting, and Playing gives Started.
            switch (newState)
            {
                case State.Idle:
                    decoderState = DecoderState.Undefined;
                    break;
                case State.EndOfStream:
                    decoderState = DecoderState.Stopped;
                    break;
                case State.Buffering:
                    decoderState = DecoderState.Connecting;
                    break;
                case State.Playing:
                    decoderState = DecoderState.Started;
                    break;
                default:
                    break;
            }

            // The decoder state is written under the same lock that IsPlaying reads under. The
            // change is only flagged here, and DispatchInfoChanged runs after the lock is
            // released.
            Instance.SyncInfo.EnterWriteLock();
            try
            {
                ((DecoderInfoData)Instance.DeviceInfo).State = decoderState;
                // A callback whose old and new states are equal still stores the mapped state but
                // does not notify listeners.
                if (newState != oldState)
                    reportStateChange = true;

            }
            finally
            {
                Instance.SyncInfo.ExitWriteLock();
            }

            if (reportStateChange)
                Instance.DispatchInfoChanged();

            // An unsupported format stops the player on a pool task, so the callback returns
            // without waiting for SyncDeviceControl, which Stop takes.
            if (returnCode == ReturnCode.HTTP_FORMAT_UNSUPPORTED)
            {
                Task.Factory.StartNew(() => Instance.Stop());
            }
        }

        /// <summary>
        /// Registered with the player as its track-end callback; the end of a track is detected
        /// through state changes instead.
        /// </summary>
        public static void OnTrackEos(uint trackId, ref IntPtr data)
        {
        }
        #endregion //LLP status callback

        #region Inherited functions form DeviceBase
        #region Init
        /// <summary>
        /// Inherited function from IDeviceControl.
        /// </summary>
        public override void Init()
        {
            // Locks are taken in the order SyncDeviceControl, then SyncSettings. Initialized is
            // set only after the player exists and DeviceBase setup has finished.
            lock (this.SyncDeviceControl)
            {
                // Passes the static delegate fields rather than new delegates, so the references
                // the board calls back through stay alive.
                this.lowLevelPlayer = new LowLevelPlayer(stateChangedCallback, trackEosCallback);

                lock (this.SyncSettings)
                {
                    this.InitDeviceBase(this.lowLevelPlayer);
                }

                this.Initialized = true;
            }
        }
        #endregion //Init
        #endregion //Inherited functions form DeviceBase

        #region Garvevik API Commands
        /// <summary>
        /// Returns true if playing media files
        /// </summary>
        /// <returns>If playing, true</returns>
        public bool IsPlaying()
        {
            this.SyncInfo.EnterReadLock();
            try
            {
                DecoderState decoderState = ((DecoderInfoData)this.DeviceInfo).State;

                // Buffering counts as playing because it maps to Connecting, while Stopped and
                // Undefined do not.
                return decoderState == DecoderState.Started || 
                       decoderState == DecoderState.Connecting;
            }
            finally
            {
                this.SyncInfo.ExitReadLock();
            }
        }

        /// <summary>
        /// Starts decoding
        /// </summary>
        /// <returns>Return code of the low level player</returns>
        public ReturnCode Start(PlayerTrack track, bool skipCurrent, bool flushQueue)
        {
            // This is serialized with Stop and Init on SyncDeviceControl. The track is passed to
            // the player by reference.
            lock (this.SyncDeviceControl)
            {
                ReturnCode retCode = ReturnCode.DRIVER_ERROR;

                if (this.lowLevelPlayer != null)
                    retCode = this.lowLevelPlayer.Start(ref track, skipCurrent, flushQueue);

                return retCode;
            }
        }

        /// <summary>
        /// Starts decoding
        /// </summary>
        /// <returns>Success result</returns>
        public DeviceResult Start()
        {
            // Only starts another player thread and reports Success at once, whatever the player
            // later returns for each track.
            StartPlayerThread();

            return new DeviceResult(SerialNumber, ResultValue.Success, ResultSource.Track);
        }

        /// <summary>
        /// Stops decoding
        /// </summary>
        /// <returns>Result of the stop request</returns>
        public DeviceResult Stop()
        {
            lock (this.SyncDeviceControl)
            {
                ReturnCode llRetCode = ReturnCode.DRIVER_ERROR;

                if (this.lowLevelPlayer != null)
                    llRetCode = this.lowLevelPlayer.Stop();

                // The player's return code is converted to a LowLevelResult error code, with
                // Device as its source.
                return new LowLevelResult(SerialNumber, llRetCode.ToLowLevelResultErrorCode(), ResultSource.Device);
            }
        }

        /// <summary>
        /// This controller applies no settings: the result always holds one NOT_SUPPORTED entry
        /// whose source is Configuration.
        /// </summary>
        public override ResultCollection Apply(DeviceSettingsData settingsData, DeviceSettingsExtraData extraData, bool suppressRestart)
        {
            ResultCollection results = new ResultCollection();

            ReturnCode retCode = ReturnCode.NOT_SUPPORTED;
            results.Add(new LowLevelResult(SerialNumber, retCode.ToLowLevelResultErrorCode(), ResultSource.Configuration));

            return results;
        }
        #endregion

        #region Threading Methods
        public override void StartDeviceThread()
        {
        }
        #endregion //Threading Methods

        #region others
        /// <summary>
        /// Set the date and time of the device.
        /// The daylight savings status must be indicated for it to take effect.
        /// </summary>
        /// <param name="time">SystemTime</param>
        /// <returns>results</returns>
        public override DeviceResult SetTime(SystemTime time)
        {
            return base.SetTimeInternal(time);
        }
        #endregion /others

        #region Override/Implement base class functions
        protected override void RetrieveStatistics()
        {
        }


        protected override void DhcpSettingsUpdated()
        {
            // A DHCP settings update is passed on to listeners as a settings change that the
            // device made on its own.
            this.DispatchSettingsChangedAutonomously();
        }

        protected override void HandleDeviceStateChanged(StateChangeEntry stateChangedArgs)
        {
        }

        /// <summary>
        /// Dispose the object, deterministically called by Dispose, non-deterministically by the destructor.
        /// </summary>
        /// <param name="disposing">True if explicit call of dispose</param>
        protected override void Dispose(bool disposing)
        {
            // Only an explicit Dispose stops and destroys the player; on the finalizer path the
            // player is left alone, and base.Dispose runs in both cases.
            if (disposing && (lowLevelPlayer != null))
            {
                this.lowLevelPlayer.Stop();
                this.lowLevelPlayer.Destroy();
            }

            base.Dispose(disposing);
        }
        #endregion //Override/Implement base class functions

        #region Private Method


        /// <summary>
        /// Player Thread
        /// </summary>
        private static void PlayerThreadProc()
        {
            // The list is read once. With three files, trackId 4 gives mediaIndex 1, which is the
            // second file, and after the last file the playlist starts again from the first.
            string[] mediaFiles = Instance.AvailableMediaFiles;

            uint trackId = 0;
            while (true)
            {
                uint mediaIndex = trackId % (uint)mediaFiles.Length;

                PlayerTrack track = new PlayerTrack
                {
                    TrackType = unchecked((PlayerTrackType)(-1)),
                    FilePath = mediaFiles[mediaIndex],
                    TrackId = mediaIndex,
                    StartTime = 0,
                    Playtime = 0,
                    TransEffect = Garvevik.LowLevel.GarvevikTypes.TransEffect.NONE,
                    EnableViewport = false
                };

                // If Start does not return OK, the track is skipped at once and the next one is
                // tried with no delay.
                if (Instance.Start(track, false, false) == ReturnCode.OK)
                {
                    Thread.Sleep(1000);
                    // Waits, checking once a second, for a Buffering to EndOfStream transition
                    // before moving on. Until new callbacks arrive, the pair left from the
                    // previous track still matches, so the first sleep gives the new track's state
                    // changes time to replace it.
                    while (Instance.CurrentState != State.EndOfStream || Instance.PreviousState != State.Buffering)
                    {
                        Thread.Sleep(1000);
                    }
                }

                try
                {
                    // The counter only picks the file through the modulo above, so when it wraps
                    // back to 0 the playlist restarts at the first file.
                    ++trackId;
                }
                catch(OverflowException)
                {
                    trackId = 0;
                }
            }
        }
        #endregion
    }
}
