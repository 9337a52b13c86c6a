/*
 * Drives one local audio output port: it wraps a device audio playback object created for the port
 * index, tracks the media sequences that feed it, and maps a 0–100 volume setting onto the
 * device's volume range on a logarithmic scale. BeginApplyChanges does the connection work. If the
 * module is missing, has no audio source, or is disabled, it tears down every connection.
 * Otherwise it applies volume and mute and then re-links the pipeline. FinalizeApplyChanges calls
 * Enable only under the opposite condition. The volume info read at construction supplies the
 * min/max bounds both conversion methods use, and UpdateLowLatency disconnects the playback around
 * its extended-parameter change.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using log4net;

using Funq;

using Device.QUALETRO;
using QUALETRO.Types.Decoder;
using QUALETRO.Types.Decoder.Extensions;

using ValvoRo.JalriTia;
using ValvoRo.JalriTia.Extensions;
using ValvoRo.JalriTia.Modules;
using static ValvoRo.Device.QUALETRO.Native.NativeMethods;

using RenvoNix.Device.QUALETRO.Pipeline;

namespace RenvoNix.Device.QUALETRO.IO.LocalOutput
{
    public class LocalAudioOutput : IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The device context is optional and only used for log lines. The volume info is read at
        /// once so that CurrentVolumeLevel and the min/max bounds exist before any UpdateSettings
        /// call compares against them.
        /// </summary>
        public LocalAudioOutput(Container container, uint outputIdx)
        {
            var devCtx = container.TryResolve<IDeviceContext>();
            if (devCtx != null)
            {
                devCtx.AddLog($"LocalAudioOutput[{outputIdx}]: initialization begins");
            }

            this.XSession = container.TryResolve<XSession<ISV2Architecture>>();

            this.LowLevelFrontEnd = container.TryResolve<LowLevelFrontEnd>();

            this.OutputIdx = outputIdx;
            this.audioPlayback = XSession.Create<IXAudioPlayback, Xmsl_AudioPlaybackParam>(
                new Xmsl_AudioPlaybackParam { m_uiPortIndex = outputIdx },
                $"LocalAudioOutput[{outputIdx}].audioPlayback");

            GetCurrentVolumeInfo();

            if (devCtx != null)
            {
                devCtx.AddLog($"LocalAudioOutput[{outputIdx}]: initialization ends");
            }
        }

        /// <summary>
        /// Passes false so the finalizer never touches the managed playback object.
        /// </summary>
        ~LocalAudioOutput() => Dispose(false);

        public IXSession XSession { get; set; }
 
        public uint OutputIdx { get; private set; }

        /// <summary>
        /// Reflects whether any attached media sequence is actually connected to the playback, not
        /// the module's Enable setting.
        /// </summary>
        public bool IsEnabled => IsAudioConnected();

        public IXAudioPlayback AudioPlayback => audioPlayback;
        public LocalAudioOut AudioOut { get; private set; }
        public Xmsl_AudioVolumeInfo AudioInfo => audioVolume;
        public uint CurrentVolumeLevel { get; private set; }
        public bool AudioOutputCableConnected { get; private set; }

        /// <summary>
        /// Reset to null at the start of every BeginApplyChanges; this class never assigns it a
        /// value.
        /// </summary>
        public uint? AudioVideoSyncGroupIdx { get; set; }
        public bool IsLowLatencyEnabled { get; private set; }
        /// <summary>
        /// Latency and IsLatencyOptimal are only updated by UpdateLatencyStat, with Latency taken
        /// from the event's LatencyUSec.
        /// </summary>
        public uint Latency { get; private set; }
        public bool IsLatencyOptimal { get; private set; }

        internal LowLevelFrontEnd LowLevelFrontEnd { get; set; }

        /// <summary>
        /// Compares the XStream of each attached media sequence by reference.
        /// </summary>
        public bool UseStream(XStream xstream)
        {
            return curMediaItems.Any(p => p.Item2.XStream == xstream);
        }

        public void BeginApplyChanges(PipelineController pipelineCtrl, LocalAudioOut localAudOutModule)
        {
            // Low latency is forced off on every apply. If it was on, this disconnects, clears the
            // flag and reconnects the current items before anything else changes.
            UpdateLowLatency(false);
            var audSrc = localAudOutModule?.In as IAudioSource;
            AudioVideoSyncGroupIdx = null;

            if (audSrc == null ||
                localAudOutModule == null ||
                !localAudOutModule.Settings.Enable)
            {
                Disable();
                //
                // Detach/disconnect all...
                //
                foreach (var item in curMediaItems)
                {
                    var audSrcCuri = item.Item1;
                    var mediaSequenceCuri = item.Item2;
                    // Each media sequence drops its connection to this output; the list is cleared
                    // only after the loop so the enumeration is not modified mid-iteration.
                    mediaSequenceCuri.RemoveConnection(this, audSrcCuri);
                }
                curMediaItems.Clear();
            }
            else
            {
                // Volume and mute are applied before the pipeline is re-linked.
                UpdateSettings(localAudOutModule);
                UpdatePipeline(pipelineCtrl, audSrc);
            }

            // Stored even when the module is null or disabled, so AudioOut always mirrors the last
            // applied module.
            AudioOut = localAudOutModule;
        }

        public void FinalizeApplyChanges(PipelineController pipelineCtrl, LocalAudioOut localAudOutModule)
        {
            var audSrc = localAudOutModule?.In as IAudioSource;

            if (audSrc != null &&
                localAudOutModule != null &&
                localAudOutModule.Settings.Enable)
            {
                Enable();
            }
        }

        public bool IsAudioConnected()
        {
            bool connected = false;
            // No early exit; the result is true if at least one sequence is connected.
            foreach (var item in curMediaItems)
            {
                var mediaSequenceCuri = item.Item2;
                if (mediaSequenceCuri.IsConnected(this.AudioPlayback))
                {
                    connected = true;
                }
            }
            return connected;
        }

        public void HeadphoneCableDetected(bool plugged)
        {
            AudioOutputCableConnected = plugged;
        }

        public void Dispose() => Dispose(true);

        public void UpdateLatencyStat(XmslLatencyStatEventArgs args)
        {
            this.Latency = args.LatencyUSec;
            this.IsLatencyOptimal = args.OptimalPipeline;
        }

        internal void UpdateLowLatency(bool lowLatencyMode)
        {
            // XOR makes this act only when the requested mode differs from the current one;
            // repeating the same mode does nothing.
            if (this.IsLowLatencyEnabled ^ lowLatencyMode)
            {
                this.IsLowLatencyEnabled = lowLatencyMode;
                // The playback is disconnected first because the new parameters are applied
                // through SetExtendedParametersBeforeStart.
                Disable();

                var xAudPlaybackParamEx = audioPlayback.ExtendedParameters;

                if (lowLatencyMode)
                {
                    // Only the low-latency bit is set; the other active-parameter bits are left as
                    // they were.
                    xAudPlaybackParamEx.m_oAudioPlaybackParamEx.m_uiActiveParams |= AudioPlaybackExActiveParams.m_bLowLatency;
                }
                else
                {
                    xAudPlaybackParamEx.m_oAudioPlaybackParamEx.m_uiActiveParams &= ~AudioPlaybackExActiveParams.m_bLowLatency;
                }

                audioPlayback.SetExtendedParametersBeforeStart(xAudPlaybackParamEx);

                foreach (var item in curMediaItems)
                {
                    //
                    // Reconnect audio connections.
                    //
                    var mediaSequenceCuri = item.Item2;
                    // Only the audio connection whose destination is this playback is reconnected;
                    // sequences without one are skipped.
                    var audioConnCuri = mediaSequenceCuri.FindAudioConnection(p => p.Destination == audioPlayback);
                    if (audioConnCuri != null)
                    {
                        audioConnCuri.Reconnect();
                    }
                }

                Enable();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // The disposedValue guard makes a second Dispose call a no-op.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Dispose managed objects.
                    audioPlayback.Dispose();
                    audioPlayback = null;
                }

                disposedValue = true;
            }
        }

        private void Enable()
        {
        }

        private void Disable()
        {
            XSession.DisconnectFromAll(audioPlayback);
        }

        private void GetCurrentVolumeInfo()
        {
            // The out argument overwrites the whole cached struct, including the min/max bounds.
            audioPlayback.GetVolume(out this.audioVolume);
            Log.Debug($"AudioOutput[{OutputIdx}].audioInfo: Muted={this.audioVolume.m_bMuted}, Min={this.audioVolume.m_uiMinVolume} [GainDb={this.audioVolume.m_iMinVolumeGainDb}], Max={this.audioVolume.m_uiMaxVolume} [GainDb={this.audioVolume.m_iMaxVolumeGainDb}], Cur={this.audioVolume.m_uiCurVolume} [GainDb={this.audioVolume.m_iCurVolumeGainDb}]");

            CurrentVolumeLevel = VolumeDeviceToPercent(this.audioVolume.m_uiCurVolume);
        }

        /// <summary>
        /// At or below min gives 0 and at or above max gives 100. Between them, the position is
        /// scaled to an exponent 0–2 and raised as a power of ten. Example: min 0, max 100, device
        /// 50 gives 10^1 = 10%.
        /// </summary>
        private uint VolumeDeviceToPercent(uint deviceVolume)
        {
            uint volumePercent = 0u;
            if (deviceVolume <= this.audioVolume.m_uiMinVolume)
            {
                volumePercent = 0u;
            }
            else if (deviceVolume >= this.audioVolume.m_uiMaxVolume)
            {
                volumePercent = 100u;
            }
            else
            {
                double logV = ((double)(deviceVolume - this.audioVolume.m_uiMinVolume) * 2d) / (this.audioVolume.m_uiMaxVolume - this.audioVolume.m_uiMinVolume);
                // Convert.ToUInt32 rounds to the nearest integer. Device 75 in the example above
                // gives 10^1.5 ≈ 31.6, so 32. Values just above min map to about 1, not 0.
                volumePercent = Convert.ToUInt32(Math.Pow(10d, logV));
            }

            return volumePercent;
        }

        /// <summary>
        /// Inverse of VolumeDeviceToPercent: min + (max − min)/2 · log10(level). Example: min 0,
        /// max 100, level 10 gives 50, and level 50 gives about 84.9. Level 1 maps exactly to min.
        /// </summary>
        private double VolumePercentToDevice(uint level)
        {
            if (level < 0 || level > 100)
            {
                throw new Exception($"Invalid volume level: {level}");
            }

            if (level == 0)
            {
                return this.audioVolume.m_uiMinVolume;
            }
            else if (level == 100)
            {
                return this.audioVolume.m_uiMaxVolume;
            }
            else if (level > 0 && level < 100)
            {
                double minMaxDelta = (this.audioVolume.m_uiMaxVolume - this.audioVolume.m_uiMinVolume) / 2.0;
                var result = (minMaxDelta * Math.Log10(level)) + this.audioVolume.m_uiMinVolume;
                return result;
            }
            throw new Exception($"Invalid volume level: {level}");
        }

        private void UpdateSettings(LocalAudioOut localAudOutModule)
        {
            var volInfoChanged = false;

            // Compared against the cached percent, not a fresh device read.
            if (CurrentVolumeLevel != localAudOutModule.Settings.VolumeLevel)
            {
                // Caps the request at 100 before conversion.
                uint volumeLevel = Math.Max(Math.Min(localAudOutModule.Settings.VolumeLevel, 100), 0);
                double volDeviceLinear = VolumePercentToDevice(volumeLevel);

                Log.Debug($"AudioOutput[{OutputIdx}]: Setting VolumeLevel to {volumeLevel} (device level: {volDeviceLinear})");
                // The device value is rounded to the nearest integer before being sent.
                audioPlayback.SetVolume(Convert.ToInt32(volDeviceLinear));
                // Patches the cache so it matches what was sent until the re-read below.
                this.audioVolume.m_uiCurVolume = Convert.ToUInt32(volDeviceLinear);

                // Records the setting as given, so the next apply with the same setting skips this
                // branch.
                CurrentVolumeLevel = localAudOutModule.Settings.VolumeLevel;
                volInfoChanged = true;
            }

            // Compared against the cached mute flag, which may have been set locally on an earlier
            // apply.
            if (localAudOutModule.Settings.Mute != this.audioVolume.m_bMuted)
            {
                Log.Debug($"AudioOutput[{OutputIdx}]: Setting Mute state to {localAudOutModule.Settings.Mute}");
                audioPlayback.Mute(localAudOutModule.Settings.Mute);
                this.audioVolume.m_bMuted = localAudOutModule.Settings.Mute;

                volInfoChanged = true;
            }

            if (volInfoChanged)
            {
                // The re-read replaces the locally patched volume and mute values with what the
                // device reports.
                audioPlayback.GetVolume(out this.audioVolume);
                Log.Debug($"AudioOutput[{OutputIdx}].audioInfo: Muted={this.audioVolume.m_bMuted}, Min={this.audioVolume.m_uiMinVolume} [GainDb={this.audioVolume.m_iMinVolumeGainDb}], Max={this.audioVolume.m_uiMaxVolume} [GainDb={this.audioVolume.m_iMaxVolumeGainDb}], Cur={this.audioVolume.m_uiCurVolume} [GainDb={this.audioVolume.m_iCurVolumeGainDb}]");
            }
        }

        private void UpdatePipeline(PipelineController pipelineCtrl, IAudioSource audSrc)
        {
            // Collects the (source, media sequence) pairs for this apply; a null source leaves it
            // empty, so every current pair is removed below.
            List<(IAudioSource, XMediaSequence)> attachmentListNext = new List<(IAudioSource, XMediaSequence)>();
            //
            // Get module list...
            //
            if (audSrc != null)
            {
                var decoder = audSrc as Decoder;
                if (decoder != null)
                {
                    // Only a Decoder fed by an IStream is accepted. Any other source, or a decoder
                    // with another input, throws before a connection is added.
                    if (decoder.In is IStream)
                    {
                        XMediaSequence mediaList = null;
                        // RefMedia supplies the media sequence for the decoder's input through the
                        // ref argument. The connection is then added to it right away.
                        pipelineCtrl.RefMedia(decoder.In, ref mediaList);
                        mediaList.AddConnection(this, audSrc);
                        attachmentListNext.Add((decoder, mediaList));

                        // When the stream's current content is a file reader, the stream is
                        // flagged to restart.
                        if (mediaList.XStream?.CurrContent?.StreamContent.IsFileReader() == true)
                        {
                            mediaList.XStream.RestartRequired = true;
                        }
                    }
                    else
                    {
                        throw new Exception("Un-expected/Invalid Decoder Pipeline In module: " + decoder.ToString());
                    }
                }
                else
                {
                    throw new Exception("Un-expected/Invalid AudioSource Pipeline In module: " + audSrc.ToString());
                }
            }
            //
            // Check removals...
            //
            foreach (var item in curMediaItems)
            {
                var audSrcCuri = item.Item1;
                var mediaSequenceCuri = item.Item2;

                // An old pair is kept only if the same audio source appears in the new list with a
                // media sequence whose SourceModule is equal. Otherwise its connection is removed.
                if (!attachmentListNext.Exists(p => p.Item1 == audSrcCuri && p.Item2.SourceModule.Equals(mediaSequenceCuri.SourceModule)))
                {
                    mediaSequenceCuri.RemoveConnection(this, audSrcCuri);
                }
            }
            // The new list replaces the old one only after the stale connections are removed.
            curMediaItems = attachmentListNext;

            if (curMediaItems.Count > 1)
            {
                throw new Exception($"Audio mixing is not supported! MediaList Cout={curMediaItems.Count}");
            }
        }

        #region IDisposable Support

        private bool disposedValue = false;
        /// <summary>
        /// Cached device volume info; its min and max bounds drive both percent conversions.
        /// </summary>
        private Xmsl_AudioVolumeInfo audioVolume;

        /// <summary>
        /// Owned by this object and disposed in Dispose(true).
        /// </summary>
        private IXAudioPlayback audioPlayback;
        /// <summary>
        /// Pairs of (audio source, media sequence) currently attached to this output.
        /// </summary>
        private List<(IAudioSource, XMediaSequence)> curMediaItems = new List<(IAudioSource, XMediaSequence)>();
        #endregion
    }
}
