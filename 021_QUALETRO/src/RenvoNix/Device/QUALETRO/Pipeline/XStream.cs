/*
 * Abstract base for a stream that wraps a current XMediaContent and forwards most state queries to
 * it. The static ExecuteStart and ExecuteRestart drive the create, connect and start sequence
 * through Media and the content. Delayed actions go through ScheduleExecution to the pipeline
 * controller's async manager, unless stopPendingTask has been set. EndPendingTask sets that flag,
 * cancels Cts and waits on ExecTask. Subclasses supply creation, start and stop, handle ownership,
 * reactions to end-of-stream and failure, and disposal.
 */
using System;
using ValvoRo.Device.QUALETRO.Native;
using ServiceStack.Configuration;
using Device.QUALETRO;
using System.Threading.Tasks;
using System.Threading;
using System.Reflection;
using static ValvoRo.Device.QUALETRO.Native.NativeMethods;
using RenvoNix.Utils;
using static ValvoRo.Driver.LcdProxy;
using System.Linq;

namespace RenvoNix.Device.QUALETRO.Pipeline
{
    public abstract class XStream : IDisposable
    {
        /// <summary>
        /// Static logger shared by every subclass; the method run here is XStream's static
        /// initializer, so the logger is named after XStream itself.
        /// </summary>
        protected static readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private IResolver resolver;

        /// <summary>Although in the base class, it should be set only in Dtor when the instance is fully constructed AND demolished.</summary>
        public CancellationTokenSource Cts { get; protected set; } = new CancellationTokenSource();

        /// <summary>Global shutdown signal from endpoint</summary>
        private volatile bool stopPendingTask = false;

        public abstract XMediaContent CurrContent { get; protected set; }

        /// <summary>
        /// The resolver is only stored and handed to subclasses through Resolver; the base class
        /// never calls it.
        /// </summary>
        public XStream(IResolver resolver)
        {
            this.resolver = resolver;
        }

        /// <summary>DON'T remove this unless you know what you are doing.</summary>
        ~XStream()
        {
            Dispose(false);
        }

        /// <summary>
        /// These accessors return null or false while CurrContent is null, so callers can query a
        /// stream that is not yet created.
        /// </summary>
        public virtual IActiveStream ActiveStream => CurrContent?.ActiveStream;
        public virtual string StreamDesc => CurrContent?.StreamDesc;
        public bool Started { get; protected set; } = false;
        public virtual bool IsLowLatency => CurrContent?.IsLowLatency ?? false;
        /// <summary>
        /// The setter is silently ignored when there is no content, and ExecuteStart reads this
        /// value to decide whether a running stream must be stopped first.
        /// </summary>
        public virtual bool RestartRequired
        {
            get { return CurrContent?.RestartRequired ?? false; }
            set { if (CurrContent != null) CurrContent.RestartRequired = value; }
        }
        public bool IsInError { get; protected set; } = false;
        public Task ExecTask { get; set; } = null;
        public abstract void Start();
        public abstract void Stop();
        public abstract void Create();
        public abstract void Destroy();
        /// <summary>
        /// Unlike the accessors above, this one has no null check and throws NullReferenceException
        /// when CurrContent is null.
        /// </summary>
        public NativeMethods.Xmsl_PixelFormat PixelFormat { get => CurrContent.XmslPixelFormat; }
        public abstract bool IsXmslHandleOwner(ulong xmslHandle);
        public abstract void OnStoppedOnEos(ulong xmslHandle);
        public abstract void OnStoppedOnFailure(XMSLModuleReturnCodeEventArgs eventArgs);

        protected XMediaSequence Media { get; set; }
        protected IResolver Resolver { get => resolver; }

        /// <summary>
        /// Runs a start in order: create when there is no content or source module, stop if a
        /// restart is required, connect media, then start if not running. It is also the callback
        /// scheduled by XStreamSwitcher.Start when a start delay applies.
        /// </summary>
        public static void ExecuteStart(XStream stream)
        {
            if ((stream.CurrContent == null) || (stream.CurrContent.SrcModule == null))
            {
                try
                {
                    stream.Create();
                }
                catch
                {
                    // The error flag is set before rethrowing, so callers can see the failed
                    // creation even if the exception is caught elsewhere.
                    stream.IsInError = true;
                    throw;
                }
            }

            if (stream.Started && stream.RestartRequired)
            {
                // Stopping clears Started, so the block below starts the stream again with the new
                // settings.
                stream.Stop();
            }

            // If stream has already started, the following will do nothing.
            stream.Media.ConnectAll(stream.CurrContent);

            if (stream.Started == false)
            {
                Log.Info($"Starting Stream:[{stream.StreamDesc}]");
                stream.Start(); // which will set stream.Started
                if (stream.Started)
                {
                    Log.Info($"Successfully Started Stream:[{stream.StreamDesc}]");
                }
            }
        }

        /// <summary>
        /// Works on the current content itself rather than the stream, rebuilding it completely:
        /// disconnect, destroy, create, connect and start.
        /// </summary>
        public static void ExecuteRestart(XStream stream)
        {
            var currContent = stream.CurrContent;
            if (currContent == null) return;
            // A content whose own token was cancelled is treated as stopped and keeps its state
            // untouched.
            if (currContent.Cts.IsCancellationRequested == true)
            {
                // This is a stopped content. No restart.
                // For LCD resolution changed while LCD has been disconnected, keep the CurrContent.
                return;
            }
            Log.Info($"Restarting Stream:[{currContent.StreamDesc}]");
            currContent.CheckRtspAutomaticScheme();

            currContent.Media.DisconnectAll();
            currContent.Destroy();
            currContent.Create();
            currContent.Media.ConnectAll(null);
            currContent.Start();

            if (currContent.Started)
            {
                Log.Info($"Successfully Restarted Stream:[{currContent.StreamDesc}]");
            }
        }

        /// <summary>
        /// Checks the flag on the stream that is passed in, not on this one; once the flag is set,
        /// new delayed actions are dropped without notice.
        /// </summary>
        public void ScheduleExecution(TimeSpan delayInterval, Action<XStream> action, XStream stream)
        {
            if (!stream.stopPendingTask)
                Media.PipelineController.StreamAsyncManager.ScheduleExecution(delayInterval, action, stream);
        }

        /// <summary>
        /// Only blocks future scheduling; unlike EndPendingTask it neither cancels nor waits.
        /// </summary>
        public void NotifyPendingDestruction()
        {
            stopPendingTask = true;
        }

        /// <summary>
        /// The flag is set before cancelling, so nothing new is scheduled while waiting; any
        /// exception from Wait, such as a cancelled task's AggregateException, is swallowed.
        /// </summary>
        public void EndPendingTask()
        {
            try
            {
                stopPendingTask = true;
                Cts.Cancel();
                ExecTask?.Wait();
            }
            catch { }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// With no content, returns a default video mode and Unknown pixel format instead of
        /// throwing.
        /// </summary>
        public virtual void GetStreamParameters(out Xmsl_VideoMode streamMode, out Xmsl_PixelFormat streamPixelFormat)
        {
            if (CurrContent == null)
            {
                streamMode = new Xmsl_VideoMode();
                streamPixelFormat = Xmsl_PixelFormat.Unknown;
            }
            else
            {
                CurrContent.GetStreamParameters(out streamMode, out streamPixelFormat);
            }
        }

        protected abstract void Dispose(bool disposing);
    }
}
