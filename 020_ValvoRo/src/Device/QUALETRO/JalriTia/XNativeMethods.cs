/*
 * Forwards module requests to native Xmsl_ functions and turns failing return codes into
 * exceptions. The getters and the volume calls pass a handle straight through. The lifecycle
 * methods check the module's state first. They skip the native call when the session is stubbed,
 * except when stopping. They update the module's internal started or paused flag only after the
 * call succeeds or is skipped. The wait methods poll module statistics every 2 ms until a buffer
 * shows up, and the check methods take a single snapshot. The expected order is start, then wait,
 * check or pause, then stop; stopping also clears any pause before clearing the started flag.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using log4net;
using ValvoRo.Device.QUALETRO.Native;
using static ValvoRo.Device.QUALETRO.Native.NativeMethods;
using ValvoRo.Device.QUALETRO.JalriTia.Extensions;
using ValvoRo.Utils;
using ValvoRo.JalriTia;
using ValvoRo.JalriTia.Modules;

namespace ValvoRo.Device.QUALETRO.JalriTia
{
    /// <summary>
    /// Implements the JalriTia's platform-dependent interface.
    /// </summary>
    internal sealed class XNativeMethods : INativeMethods
    {
        /// <summary>
        /// One logger shared by every instance, named after the declaring type found through
        /// reflection, so log lines carry this class's name.
        /// </summary>
        private static readonly Log4NetExt Log = new Log4NetExt(LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType));

        /// <summary>
        /// These one-line getters pass the module handle to the matching native function and throw
        /// on a non-success return code, so the out values should be used only when no exception
        /// was thrown.
        /// </summary>
        public void GetDisplayVideoParameters(IXDisplayInformable module, out Xmsl_VideoParameters videoParameters) =>
            Xmsl_GetDisplayVideoParameters(module.Handle, out videoParameters).ThrowJalriTiaExceptionIfFailed();

        public void GetVideoFrameInfo(IXVideoFrameInformable module, out Xmsl_Size frameSize, out Xmsl_FrameRate frameRate, out Xmsl_PixelFormat pixelFormat) =>
            Xmsl_GetVideoFrameInfo(module.Handle, out frameSize, out frameRate, out pixelFormat).ThrowJalriTiaExceptionIfFailed();

        public void GetAudioParameters(IXAudioInformable module, out Xmsl_AudioParameters audioParameters) =>
            Xmsl_GetAudioParameters(module.Handle, out audioParameters).ThrowJalriTiaExceptionIfFailed();

        /// <summary>
        /// The caller allocates the array and the native call receives it directly; no length is
        /// passed alongside it.
        /// </summary>
        public void GetAudioDecoderHistogram(IXAudioDecoder module, byte[] audioData) =>
            Xmsl_GetAudioDecoderHistogram(module.Handle, audioData).ThrowJalriTiaExceptionIfFailed();

        public void PauseModule(IXPausable module, bool enable)
        {
            // The internal interface is needed to read the stub flag and to set the paused flag,
            // so any other implementation is rejected before timing starts.
            if (!(module is IXModuleBaseInternal xModuleBaseInternal))
                throw new InvalidOperationException($"{module} isn't a {nameof(JalriTia)} module.");

            Stopwatch stopwatch = null;
            // The stopwatch stays null unless timing is enabled, and the finally block uses that
            // null check to decide whether to log a duration.
            if (XSession.EnableTimingLogging)
            {
                stopwatch = new Stopwatch();
                Log.Debug($"[Timing] {nameof(module)}.Pause({module}) | Begins...");
                stopwatch.Start();
            }

            try
            {
                // A module that no longer exists is ignored silently: no native call, no error,
                // and the paused flag keeps its old value, though timing is still logged.
                if (!module.Exists)
                    return;
                // Only startable modules must be started first; a pausable module that is not
                // startable can be paused in any state.
                if (module is IXStartable && !module.IsStarted)
                {
                    string text = $"[JalriTia] Module {module.GetType().Name} {module.Name ?? XSession.DefaultModuleName} #{module.ID} " +
                                  $"h{module.Handle} is not started - pausing is not allowed";
                    Log.Error(text);
                    throw new InvalidOperationException(text);
                }

                // With a stubbed session no native call is made, but the success log and the flag
                // update below still run, so the module still reads as paused or resumed.
                if (!xModuleBaseInternal.IsSessionStubbed)
                {
                    LowLevelReturnCode ret = Xmsl_PauseModule(module.Handle, enable);

                    ret.ThrowJalriTiaExceptionIfFailed(
                        $"[JalriTia] {module.GetType().Name} {module.Name ?? XSession.DefaultModuleName} #{module.ID}: " +
                        $"Xmsl_PauseModule(h{module.Handle}) failed with return code {ret}"
                        );
                }

                Log.Info($"[JalriTia] {module.GetType().Name} {module.Name ?? XSession.DefaultModuleName} #{module.ID}: Xmsl_PauseModule(h{module.Handle}) succeeded");
                // Reached only after success or when stubbed; enable true marks the module paused,
                // false marks it resumed.
                xModuleBaseInternal.IsPausedInternal = enable;
            }
            finally
            {
                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Log.Debug($"[Timing] {nameof(module)}.Pause({module}) | " +
                              $"Ends in {(stopwatch.ElapsedTicks / (double)TimeSpan.TicksPerMillisecond):N3}ms");
                }
            }
        }

        public void StartModule(IXStartable module, bool waitForData, CancellationToken cancelToken)
        {
            // This reports a non-JalriTia module with an JalriTiaException, whereas PauseModule and
            // StopModule throw InvalidOperationException for the same case.
            if (!(module is IXModuleBaseInternal xModuleBaseInternal))
                throw new JalriTiaException($"{module} isn't a {nameof(JalriTia)} module.");

            Stopwatch stopwatch = null;
            if (JalriTiaConfig.EnableTimingLogging)
            {
                stopwatch = new Stopwatch();
                Log.Debug($"[Timing] {nameof(module)}.Start({module}) | Begins...");
                stopwatch.Start();
            }

            try
            {
                ((IXModule)module).ThrowIfModuleNotCreated(nameof(StartModule));

                // A stubbed session skips Xmsl_StartSource but still marks the module started, so
                // later waits and pauses treat it as running.
                if (!xModuleBaseInternal.IsSessionStubbed)
                {
                    LowLevelReturnCode ret = Xmsl_StartSource(module.Handle);

                    ret.ThrowJalriTiaExceptionIfFailed(
                        $"[JalriTia] {module.GetType().Name} {module.Name ?? XSession.DefaultModuleName} #{module.ID}: " +
                        $"Xmsl_StartSource(h{module.Handle}) failed with return code {ret}"
                    );
                }

                Log.Info($"[JalriTia] {module.GetType().Name} {module.Name ?? XSession.DefaultModuleName} #{module.ID}: " + $"Xmsl_StartSource(h{module.Handle}) succeeded");
                // Set before the optional wait because WaitForStartableModuleData rejects modules
                // that are not marked started.
                xModuleBaseInternal.IsStartedInternal = true;

                // The wait runs inside the try, so the logged time includes it, and a cancellation
                // leaves the module marked started.
                if (waitForData)
                    WaitForStartableModuleData(module, cancelToken);
            }
            finally
            {
                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Log.Debug($"[Timing] {nameof(module)}.Start({module}) | " +
                              $"Ends in {(stopwatch.ElapsedTicks / (double)TimeSpan.TicksPerMillisecond):N3}ms");
                }
            }
        }

        public void WaitForStartableModuleData(IXStartable module, CancellationToken cancelToken)
        {
            Stopwatch stopwatch = null;
            if (JalriTiaConfig.EnableTimingLogging)
            {
                stopwatch = new Stopwatch();
                Log.Debug($"[Timing] {nameof(module)}.module.{nameof(module.WaitForData)}({module}) | Begins...");
                stopwatch.Start();
            }

            try
            {
                // A module that was never started cannot produce data, so waiting on it is an
                // error, whereas the check methods just return false.
                if (!module.IsStarted)
                {
                    string text = $"[JalriTia] Module {module.GetType().Name} {module.Name ?? JalriTiaConfig.DefaultModuleName} #{module.ID} " +
                                  $"h{module.Handle} is not started - waiting is not allowed";
                    Log.Error(text);
                    throw new JalriTiaException(text);
                }

                // A paused module is still waited on; the warning only flags that buffers may be
                // slow to arrive.
                if (module.IsPaused)
                {
                    Log.Warn($"[JalriTia] Module {module.GetType().Name} {module.Name ?? JalriTiaConfig.DefaultModuleName} #{module.ID} " +
                             $"h{module.Handle} is paused - waiting might take a long time");
                }

                // Polls until the buffer count is non-zero. The loop also ends without an
                // exception when the stats call returns anything other than Ok, so a normal return
                // does not prove that data arrived.
                while ((Xmsl_GetModuleStats(module.Handle, out var stats) == LowLevelReturnCode.Ok) && stats.m_uiBufferCount == 0)
                {
                    // WaitOne(2) blocks for up to 2 ms and returns true as soon as the token is
                    // cancelled, which then throws OperationCanceledException; with a token that
                    // is never cancelled, only data or a failed stats call ends the loop.
                    if (cancelToken.WaitHandle.WaitOne(2))
                        cancelToken.ThrowIfCancellationRequested();
                }
            }
            finally
            {
                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Log.Debug($"[Timing] {nameof(module)}.module.{nameof(module.WaitForData)}({module}) | " +
                              $"Ends in {(stopwatch.ElapsedTicks / (double)TimeSpan.TicksPerMillisecond):N3}ms");
                }
            }
        }

        public bool CheckForStartableModuleData(IXStartable module)
        {
            Stopwatch stopwatch = null;
            if (JalriTiaConfig.EnableTimingLogging)
            {
                stopwatch = new Stopwatch();
                Log.Debug($"[Timing] {nameof(module)}.{nameof(module.CheckForData)}({module}) | Begins...");
                stopwatch.Start();
            }

            try
            {
                // Returns false rather than throwing, so callers can poll without checking the
                // state first.
                if (!module.IsStarted)
                {
                    Log.Warn($"[JalriTia] Module {module.GetType().Name} {module.Name ?? JalriTiaConfig.DefaultModuleName} #{module.ID} " +
                             $"h{module.Handle} is not started - no data can come out");
                    return false;
                }

                // A paused module is still queried, so buffers already present can still make this
                // return true.
                if (module.IsPaused)
                {
                    Log.Warn($"[JalriTia] Module {module.GetType().Name} {module.Name ?? JalriTiaConfig.DefaultModuleName} #{module.ID} " +
                             $"h{module.Handle} is paused - no data can come out");
                }

                // Takes a single snapshot: true only when the stats call returns Ok and at least
                // one buffer is counted, while a failed call reads as no data.
                return (Xmsl_GetModuleStats(module.Handle, out var stats) == LowLevelReturnCode.Ok) && (stats.m_uiBufferCount > 0);
            }
            finally
            {
                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Log.Debug($"[Timing] {nameof(module)}.{nameof(module.CheckForData)}({module}) | " +
                              $"Ends in {(stopwatch.ElapsedTicks / (double)TimeSpan.TicksPerMillisecond):N3}ms");
                }
            }
        }

        /// <summary>
        /// Same pattern as the general wait, but only the audio half of the extended statistics
        /// decides when waiting ends.
        /// </summary>
        public void WaitStartableModuleForAudioData(IXStartable module, CancellationToken cancelToken)
        {
            Stopwatch stopwatch = null;
            if (JalriTiaConfig.EnableTimingLogging)
            {
                stopwatch = new Stopwatch();
                Log.Debug($"[Timing] {nameof(module)}.{nameof(module.WaitForAudioData)}({module}) | Begins...");
                stopwatch.Start();
            }

            try
            {
                if (!module.IsStarted)
                {
                    string text = $"[JalriTia] Module {module.GetType().Name} {module.Name ?? JalriTiaConfig.DefaultModuleName} #{module.ID} " +
                                  $"h{module.Handle} is not started - waiting is not allowed";
                    Log.Error(text);
                    throw new JalriTiaException(text);
                }

                if (module.IsPaused)
                {
                    Log.Warn($"[JalriTia] Module {module.GetType().Name} {module.Name ?? JalriTiaConfig.DefaultModuleName} #{module.ID} " +
                             $"h{module.Handle} is paused - waiting might take a long time");
                }

                // The first out value holds video statistics and is discarded; for example, video
                // buffers present with an audio count of 0 keep the loop running.
                while ((Xmsl_GetModuleStatsEx(module.Handle, out _, out var audioStats) == LowLevelReturnCode.Ok) && audioStats.m_uiBufferCount == 0)
                {
                    if (cancelToken.WaitHandle.WaitOne(2))
                        cancelToken.ThrowIfCancellationRequested();
                }
            }
            finally
            {
                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Log.Debug($"[Timing] {nameof(module)}.{nameof(module.WaitForAudioData)}({module}) | " +
                              $"Ends in {(stopwatch.ElapsedTicks / (double)TimeSpan.TicksPerMillisecond):N3}ms");
                }
            }
        }

        public bool CheckForStartableModuleAudioData(IXStartable module)
        {
            Stopwatch stopwatch = null;
            if (JalriTiaConfig.EnableTimingLogging)
            {
                stopwatch = new Stopwatch();
                Log.Debug($"[Timing] {nameof(module)}.{nameof(module.CheckForAudioData)}({module}) | Begins...");
                stopwatch.Start();
            }

            try
            {
                if (!module.IsStarted)
                {
                    Log.Warn($"[JalriTia] Module {module.GetType().Name} {module.Name ?? JalriTiaConfig.DefaultModuleName} #{module.ID} " +
                             $"h{module.Handle} is not started - no data can come out");
                    return false;
                }

                if (module.IsPaused)
                {
                    Log.Warn($"[JalriTia] Module {module.GetType().Name} {module.Name ?? JalriTiaConfig.DefaultModuleName} #{module.ID} " +
                             $"h{module.Handle} is paused - no data can come out");
                }

                // Audio counterpart of the data check: true needs an Ok return and an audio buffer
                // count above zero, whatever the video count is.
                return (Xmsl_GetModuleStatsEx(module.Handle, out _, out var audioStats) == LowLevelReturnCode.Ok) && (audioStats.m_uiBufferCount > 0);
            }
            finally
            {
                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Log.Debug($"[Timing] {nameof(module)}.{nameof(module.CheckForAudioData)}({module}) | " +
                              $"Ends in {(stopwatch.ElapsedTicks / (double)TimeSpan.TicksPerMillisecond):N3}ms");
                }
            }
        }

        public void StopModule(IXStartable module)
        {
            if (!(module is IXModuleBaseInternal xModuleBaseInternal))
                throw new InvalidOperationException($"{module} isn't a {nameof(JalriTia)} module.");

            Stopwatch stopwatch = null;
            if (JalriTiaConfig.EnableTimingLogging)
            {
                stopwatch = new Stopwatch();
                Log.Debug($"[Timing] {nameof(module)}.Stop({module}) | Begins...");
                stopwatch.Start();
            }

            try
            {
                // A module that does not exist is left alone, so its started flag is not cleared.
                if (!module.Exists)
                    return;

                // Unlike start and pause, this native call is made even when the session is
                // stubbed.
                LowLevelReturnCode ret = Xmsl_StopSource(module.Handle);
                if (ret == LowLevelReturnCode.Ok)
                {
                    Log.Info($"[JalriTia] {module.GetType().Name} {module.Name ?? JalriTiaConfig.DefaultModuleName} #{module.ID}: " +
                             $"Xmsl_StopSource(h{module.Handle}) succeeded");
                    // Clearing the pause after stopping means a later start does not begin in the
                    // paused state. If the module is not IXPausable, the cast yields null.
                    // PauseModule refuses startable modules that are not started, so the started
                    // flag is cleared after the unpause call.
                    if (module.IsPaused)
                        PauseModule(module as IXPausable, false);

                    xModuleBaseInternal.IsStartedInternal = false;
                }
                else
                {
                    string text = $"[JalriTia] {module.GetType().Name} {module.Name ?? JalriTiaConfig.DefaultModuleName} #{module.ID}: " +
                                  $"Xmsl_StopSource(h{module.Handle}) failed with return code {ret}";
                    Log.Error(text);
                    // Failure raises ReturnCodeException carrying the raw code, and the started
                    // and paused flags stay as they were.
                    throw new ReturnCodeException(text, ret);
                }
            }
            finally
            {
                if (stopwatch != null)
                {
                    stopwatch.Stop();
                    Log.Debug($"[Timing] {nameof(module)}.Stop({module}) | " +
                              $"Ends in {(stopwatch.ElapsedTicks / (double)TimeSpan.TicksPerMillisecond):N3}ms");
                }
            }
        }

        /// <summary>
        /// Volume and mute calls address audio through the session handle, a capture flag (true
        /// when the module is an IXAudioCapture) and the module's port index, not through the
        /// module's own handle.
        /// </summary>
        public void GetAudioModuleVolume(IXVolumeControl module, out Xmsl_AudioVolumeInfo audioVolume) =>
            Xmsl_GetAudioVolume(module.Session.Handle, module is IXAudioCapture, module.PortIndex, out audioVolume).ThrowJalriTiaExceptionIfFailed();

        public void SetAudioModuleVolume(IXVolumeControl module, int gain) =>
            Xmsl_SetAudioVolume(module.Session.Handle, module is IXAudioCapture, module.PortIndex, (uint)gain).ThrowJalriTiaExceptionIfFailed();

        public void MuteAudioModule(IXVolumeControl module, bool muteState) =>
            Xmsl_MuteAudio(module.Session.Handle, module is IXAudioCapture, module.PortIndex, muteState).ThrowJalriTiaExceptionIfFailed();

        public void GetModuleStatsEx(IXModule module, out Xmsl_ModuleStatsEx videoModuleStats, out Xmsl_ModuleStatsEx audioModuleStats) =>
            Xmsl_GetModuleStatsEx(module.Handle, out videoModuleStats, out audioModuleStats).ThrowJalriTiaExceptionIfFailed();

        public void GetNetClientContentInfo(IXModule module, out Xmsl_VideoContentInfo videoInformation, out Xmsl_AudioContentInfo audioInformation)
        {
            // Both structs go in by ref, so the preset all-parameters flags reach the native call
            // as input.
            videoInformation = new Xmsl_VideoContentInfo {m_uiActiveParams = VideoContentInfoActiveParams.m_bAll};
            audioInformation = new Xmsl_AudioContentInfo {m_uiActiveParams = AudioContentInfoActiveParams.m_bAll};
            Xmsl_GetNetClientContentInfo(module.Handle, ref videoInformation, ref audioInformation).ThrowJalriTiaExceptionIfFailed();
        }

        /// <summary>
        /// Sends the typed extended parameters to the native module, then keeps them on the
        /// module. The native side applies them when the module starts.
        /// </summary>
        public void SetExtendedParametersBeforeStart<TParamEx>(IXHasExtendedParams<TParamEx> module, TParamEx paramEx) where TParamEx : struct
        {
            if (!(module is IXModuleBaseInternal xModuleBaseInternal))
                throw new InvalidOperationException($"{module} isn't a {nameof(JalriTia)} module.");

            if (!xModuleBaseInternal.IsSessionStubbed)
            {
                // The unmanaged buffer is sized to the struct's marshalled layout, which can
                // differ from its managed size.
                IntPtr paramExPointer = Marshal.AllocHGlobal(Marshal.SizeOf<TParamEx>());
                try
                {
                    // false because the buffer is freshly allocated and holds no earlier structure
                    // whose contents would need freeing.
                    Marshal.StructureToPtr(paramEx, paramExPointer, false);
                    LowLevelReturnCode ret = Xmsl_SetModuleParamEx(module.Handle, paramExPointer);

                    ret.ThrowJalriTiaExceptionIfFailed(
                        $"[JalriTia] {module.GetType().Name} {module.Name ?? JalriTiaConfig.DefaultModuleName} #{module.ID}: " +
                        $"Xmsl_SetModuleParamEx(h{module.Handle}) failed with return code {ret}"
                    );
                }
                finally
                {
                    // Freed whether the native call succeeds or throws, so the buffer exists only
                    // for the duration of that call.
                    Marshal.FreeHGlobal(paramExPointer);
                }
            }

            // Stored after the native call succeeds, or directly when the session is stubbed; a
            // failed call throws first, so the previous value remains.
            module.ExtendedParameters = paramEx;
        }
    }
}
