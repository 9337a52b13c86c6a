/*
 * Feeds one on-screen-display drawing module into the compositors of local display outputs through
 * a list of video links. A subclass first calls InitializeDrawing with a frame size to create or
 * reuse the module and start it, then calls UpdateVideoLinkWith for each output to add or drop
 * that output's link depending on whether a monitor is plugged. Each link is keyed by the name
 * "<drawing name>Link<output index>", which keeps one link per output. Clear, also run by Dispose,
 * disposes the links before the module.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using ValvoRo;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.JalriTia;
using ValvoRo.JalriTia.Extensions;
using ValvoRo.JalriTia.Modules;
using RenvoNix.Device.QUALETRO.IO.LocalOutput;
using static ValvoRo.Device.QUALETRO.Native.NativeMethods;

namespace RenvoNix.Device.OSD
{
    public abstract class OSDBaseDrawing : IDisposable
    {
        #region FenrirelLogHelper

        /// <summary>
        /// Used as the class-name prefix of the debug messages below.
        /// </summary>
        protected static readonly Type DeclaringType = MethodBase.GetCurrentMethod().DeclaringType;
        // ReSharper disable once PossibleNullReferenceException
        protected static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion


        #region Private Variables

        private readonly Funq.Container container;
        private bool disposedValue;
        /// <summary>
        /// Input port on each output's compositor where the drawing's link lands.
        /// </summary>
        private readonly uint drawingOSDPortIndex;
        private readonly string drawingModuleName;

        #endregion

        #region Protected Variables

        protected IXSession XSession { get; private set; }
        protected IXDrawing Drawing { get; private set; }

        /// <summary>
        /// Read fresh on every AddVideoLinkWith call; a value that differs from an existing link's
        /// parameters makes that link be rebuilt.
        /// </summary>
        protected abstract Xmsl_ModLinkVideoParam LinkVideoParameters { get; }
        protected List<IXVideoLink> VideoLinkList { get; } = new List<IXVideoLink>();

        #endregion

        #region Constructor

        public OSDBaseDrawing(Funq.Container container, uint drawingOSDPortIndex, string drawingModuleName)
        {
            this.container = container;
            // TryResolve may leave this null, so methods that need it check it: InitializeDrawing
            // throws, while the link methods return without doing anything.
            this.XSession = container.TryResolve<XSession<ISV2Architecture>>();
            this.drawingOSDPortIndex = drawingOSDPortIndex;
            this.drawingModuleName = drawingModuleName;
        }

        /// <summary>
        /// Passes false, so only the disposed flag is set and no links or module are touched from
        /// the finalizer thread.
        /// </summary>
        ~OSDBaseDrawing()
        {
            Dispose(false);
        }

        #endregion

        #region Public Methods

        #region IDisposable

        public void Dispose() => Dispose(true);

        #endregion

        public void Clear()
        {
            VideoLinkList.ForEach(p => p.Dispose());
            VideoLinkList.Clear();
            
            Drawing?.Dispose();
            Drawing = null;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Cleanup runs at most once; repeated calls only find the flag already set.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!disposedValue) {
                if (disposing) {
                    Clear();
                }

                disposedValue = true;
            }
        }

        protected void InitializeDrawing(Xmsl_Size frameSize)
        {
            if (XSession == null) {
                throw new Exception("XSession is null!");
            }

            var param = new Xmsl_DrawingParam {
                m_oParamHdr = new Xmsl_ModuleParamHdr {
                    m_eType = Xmsl_ModuleType.Src_Drawing
                },
                m_oFrameRate = LocalDisplayOutput.GetDefaultDwgFrameRate(),
                m_oFrameSize = frameSize
            };

            // The module is recreated only when none exists or its parameters differ, for example
            // after a new frame size; otherwise the existing one is reused and just started again.
            if (Drawing == null || !Drawing.Parameters.Equals(param)) {
                Drawing?.Dispose();
                Drawing = null;

                Drawing = XSession.Create<IXDrawing, Xmsl_DrawingParam>(param, drawingModuleName);

                // Existing links are disconnected and pointed at the new module; they are
                // reconnected by a later AddVideoLinkWith call.
                foreach (var videoLink in VideoLinkList) {
                    if (videoLink.IsConnected) {
                        videoLink.Disconnect();
                    }

                    videoLink.Source = Drawing;
                }
            }

            // Guards against Create returning no module, so Start is never called on null.
            if (Drawing == null) {
                throw new Exception("Failed to initialize the Drawing module.");
            }

            Drawing.Start();
        }

        protected void UpdateVideoLinkWith(LocalDisplayOutput localDisplayOutput)
        {
            if (localDisplayOutput.MonitorPlugged) {
                AddVideoLinkWith(localDisplayOutput);
            }
            else {
                RemoveVideoLinkFrom(localDisplayOutput);
            }
        }

        protected void AddVideoLinkWith(LocalDisplayOutput localDisplayOutput)
        {
            if (XSession == null) {
                return;
            }

            if (Drawing == null) {
                return;
            }

            var linkVideoParameters = LinkVideoParameters;
            // For a drawing named "Osd" and output index 2 this gives "OsdLink2";
            // RemoveVideoLinkFrom builds the same name to find the link.
            var linkName = $"{Drawing.Name}Link{localDisplayOutput.OutputIdx}";
            var videoLink = VideoLinkList.FirstOrDefault(p => p.Name.Equals(linkName));

            // A link is rebuilt when missing or when its parameters no longer match, and the stale
            // one is disposed and dropped from the list first.
            if (videoLink == null ||
                !videoLink.Parameters.Equals(linkVideoParameters)) {
                if (videoLink != null) {
                    videoLink.Dispose();
                    VideoLinkList.Remove(videoLink);
                }

                videoLink = XSession.CreateVideoLink(linkVideoParameters);
                videoLink.Name = linkName;
                videoLink.Source = Drawing;
                videoLink.Destination = localDisplayOutput.Compositor;
                videoLink.DestinationPortIndex = drawingOSDPortIndex;

                VideoLinkList.Add(videoLink);
            }

            // Connects only when not yet connected and both ends have non-zero handles; otherwise
            // the link stays in the list unconnected until a later call.
            if (videoLink != null &&
                !videoLink.IsConnected &&
                videoLink.Source.Handle != 0 &&
                videoLink.Destination.Handle != 0) {
                Log.Debug($"{DeclaringType.Name}.AddVideoLinkWith(LocalDisplayOutput: {localDisplayOutput.OutputIdx}, name: {videoLink.Name})");
                videoLink.Connect();
            }
        }

        /// <summary>
        /// Disposes the link before removing it, so nothing stays connected after it leaves the
        /// list.
        /// </summary>
        protected void RemoveVideoLinkFrom(IXVideoLink videoLink)
        {
            Log.Debug($"{DeclaringType.Name}.RemoveVideoLinkFrom(videoLink: {videoLink.Name})");
            videoLink.Dispose();
            VideoLinkList.Remove(videoLink);
        }

        protected void RemoveVideoLinkFrom(LocalDisplayOutput localDisplayOutput)
        {
            if (XSession == null) {
                return;
            }

            // Without a drawing there is no name to match, so nothing is removed.
            if (Drawing == null) {
                return;
            }

            var linkName = $"{Drawing.Name}Link{localDisplayOutput.OutputIdx}";
            var videoLink = VideoLinkList.FirstOrDefault(p => p.Name.Equals(linkName));

            if (videoLink != null) {
                RemoveVideoLinkFrom(videoLink);
            }
        }

        #endregion
    }
}
