/*
 * Plays a sequence of contents one after another, holding up to three at once: the last content
 * switched away from, the current one and a pre-created next one. Start runs the current content,
 * arms a timed switch after its clamped duration, destroys the last content and creates the next.
 * ExecuteSwitch runs from that timer or from an end-of-stream or failure on the current source
 * module. It disconnects media, connects the next content, rotates the three slots through
 * MoveNext and starts again. Subclasses choose the initial and following contents and may override
 * the start and switch delays.
 */
using System;
using ValvoRo.Device.QUALETRO.Native;
using ServiceStack.Configuration;
using Device.QUALETRO;
using RenvoNix.Utils;
using static ValvoRo.Driver.LcdProxy;

namespace RenvoNix.Device.QUALETRO.Pipeline
{
    public abstract class XStreamSwitcher : XStream
    {
        /// <summary>
        /// Kept alive across a switch until the following Start has the new content running, then
        /// released by DestroyLastContent.
        /// </summary>
        private XMediaContent xLastContent = null; // for finalizing stream when switching.
        private bool disposedValue;

        protected abstract XMediaContent GetInitialContent();
        protected abstract XMediaContent GetNextContent();


        public XStreamSwitcher(IResolver resolver) : base(resolver)
        {
        }

        ~XStreamSwitcher()
        {
            Dispose(false);
        }

        public override XMediaContent CurrContent { get; protected set; }
        protected XMediaContent NextContent { get; set; }

        #region Override of XStream
        /// <summary>
        /// Only the initial content is built here; the next one is created at the end of a
        /// successful Start.
        /// </summary>
        public override void Create()
        {
            CurrContent = GetInitialContent();
            CurrContent.Create();
        }

        /// <summary>
        /// Requires Create to have produced a source module first, and does nothing when already
        /// started.
        /// </summary>
        public override void Start()
        {
            if (CurrContent == null || CurrContent.SrcModule == null)
                throw new Exception("Invalid Source Module on Start");

            if (Started == false)
            {
                // A start ends the switch still pending from the previous content (one that ended
                // before its time), which would hold this start and then switch it too early.
                Cts.Cancel();
                // The old token is cancelled before it is replaced, so the timed switch it guarded
                // cannot fire for this new start.
                Cts = new System.Threading.CancellationTokenSource();

                // When the delay is positive, the start is handed to ExecuteStart after that
                // interval, and this call returns with Started still false.
                var startDelay = GetCurrentStartDelay();
                if (startDelay.TotalMilliseconds > 0)
                {
                    ScheduleExecution(startDelay, ExecuteStart, this);
                    return;
                }

                // The order matters: the new content starts and the switch is armed before the
                // previous content is destroyed, and only then is the next one pre-created.
                CurrContent.Start();
                Started = true;

                // For example, a 30 s content schedules its switch 30 s after starting.
                var switchDelay = GetCurrentSwitchDelay();
                ScheduleExecution(switchDelay, ExecuteSwitch, this);

                DestroyLastContent();
                CreateNextContent();
            }
        }

        public override void Stop()
        {
            // Ends a pending timed switch; Start takes a new token and arms the next one.
            Cts.Cancel();
            // There is no null check here, so Stop needs a current content.
            CurrContent.Stop();
            Started = false;
        }

        public override void Destroy()
        {
            // Pending timed work is ended first so a switch cannot run while the contents are
            // being destroyed.
            EndPendingTask();

            xLastContent?.Destroy();
            xLastContent?.Dispose();
            CurrContent?.Destroy();
            CurrContent?.Dispose();
            NextContent?.Destroy();
            NextContent?.Dispose();
        }

        /// <summary>
        /// Only the current and next source modules count; a handle belonging to the last content
        /// is not recognised.
        /// </summary>
        public override bool IsXmslHandleOwner(ulong xmslHandle)
        {
            if (CurrContent?.SrcModule?.Handle == (nint)xmslHandle)
                return true;
            if (NextContent?.SrcModule?.Handle == (nint)xmslHandle)
                return true;
            return false;
        }

        /// <summary>
        /// Only the current content's end-of-stream triggers a switch; Started is cleared so the
        /// Start inside ExecuteSwitch runs.
        /// </summary>
        public override void OnStoppedOnEos(ulong xmslHandle)
        {
            if (CurrContent?.SrcModule?.Handle == (nint)xmslHandle)
            {
                Log.Info($"EOS event received: ModuleHandle: {xmslHandle}. Try switch to next content.");
                Started = false;
                ExecuteSwitch(this);
            }
            else
            {
                Log.Error($"Un-expected EOS event received: ModuleHandle: {xmslHandle}, NextXModuleHanlde: {NextContent?.SrcModule?.Handle}");
            }
        }

        /// <summary>
        /// Handles failure the same way as end-of-stream: the current content's failure moves to
        /// the next one, and any other handle is only logged.
        /// </summary>
        public override void OnStoppedOnFailure(XMSLModuleReturnCodeEventArgs eventArgs)
        {
            ulong xmslHandle = eventArgs.ModuleHandle;
            if (CurrContent?.SrcModule?.Handle == (nint)xmslHandle)
            {
                Log.Info($"Failure event received: ModuleHandle: {xmslHandle}. Default behavior: Switch to next content.");
                Started = false;
                ExecuteSwitch(this);
            }
            else
            {
                Log.Error($"Un-expected Failure event received: ModuleHandle: {xmslHandle}, NextXModuleHanlde: {NextContent?.SrcModule?.Handle}");
            }
        }

        #endregion

        /// <summary>
        /// If the next content has no StreamContent, media stays disconnected, MoveNext still
        /// rotates, and nothing is started. For example, when GetNextContent returned null,
        /// CurrContent becomes null and the stream stays stopped.
        /// </summary>
        protected static void ExecuteSwitch(XStream stream)
        {
            var streamSwtcher = stream as XStreamSwitcher;
            var nextContent = streamSwtcher.NextContent;
            Log.Info($"ExecuteSwitch: Next={nextContent?.StreamContent}");

            // Be independent from base Start/Stop which handles stream.ScheduleExecution(switchInterval, ExecuteSwitch, this);
            streamSwtcher.Media.DisconnectAll();
            bool isNextConnect = nextContent?.StreamContent != null;
            if (isNextConnect)
            {
                streamSwtcher.Media.ConnectAll(nextContent);
            }
            streamSwtcher.MoveNext();

            streamSwtcher.Started = false;
            if (isNextConnect)
            {
                streamSwtcher.Start();
            }
        }

        /// <summary>
        /// disposedValue makes repeated calls harmless, and the finalizer path, with disposing
        /// false, releases nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // dispose managed state (managed objects)
                    Cts.Dispose();

                    xLastContent?.Dispose();
                    xLastContent = null;
                    CurrContent?.Dispose();
                    CurrContent = null;
                    NextContent?.Dispose();
                    NextContent = null;
                }

                disposedValue = true;
            }
        }

        protected virtual TimeSpan GetCurrentStartDelay()
        {
            return TimeSpan.Zero;
        }

        /// <summary>
        /// Clamps the content duration to between 5 seconds and 7 days: a 2 s or zero duration
        /// gives 5 s, 10 days gives 7 days and 30 s stays 30 s.
        /// </summary>
        protected virtual TimeSpan GetCurrentSwitchDelay()
        {
            var initialDur = CurrContent.Duration;
            var minDur = TimeSpan.FromSeconds(5);
            var maxDur = TimeSpan.FromDays(7);
            if (initialDur < minDur) initialDur = minDur;
            else if (initialDur > maxDur) initialDur = maxDur;
            return initialDur;
        }

        /// <summary>
        /// Rotates the slots: current becomes last and next becomes current, leaving next empty
        /// until CreateNextContent refills it at the following Start. It always returns Ok.
        /// </summary>
        protected virtual LowLevelReturnCode MoveNext()
        {
            xLastContent = CurrContent;
            CurrContent = NextContent;
            NextContent = null;
            return LowLevelReturnCode.Ok;
        }

        /// <summary>
        /// The next content is only created when it has StreamContent, and the return code is
        /// always Ok.
        /// </summary>
        protected LowLevelReturnCode CreateNextContent()
        {
            LowLevelReturnCode rc = LowLevelReturnCode.Ok;
            NextContent = GetNextContent();
            if (NextContent?.StreamContent != null)
            {
                NextContent.Create();
            }

            return rc;
        }

        /// <summary>
        /// The field is cleared after disposal, so a second call does nothing.
        /// </summary>
        protected void DestroyLastContent()
        {
            if (xLastContent != null)
            {
                xLastContent.Destroy();
                xLastContent.Dispose();
                xLastContent = null;
            }
        }
    }
}
