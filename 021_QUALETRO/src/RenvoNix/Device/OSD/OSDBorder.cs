/*
 * Draws OSD border lines on the local display outputs of the selected VideoLayout, or of the
 * layout a selected VideoPanel feeds. Redraw compares the public properties with the last-drawn
 * copies and does work only when they change. It keeps one OSDBorderPart per LocalDisplayOutput:
 * it creates missing parts, updates all of them, clears and drops those no longer targeted, then
 * draws the rest. Clear removes every part and resets the cache so the next Redraw rebuilds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Funq;
using RenvoNix.Device.QUALETRO.IO.LocalOutput;
using RenvoNix.Device.QUALETRO.Pipeline;
using QUALETRO.Types.Decoder;

namespace RenvoNix.Device.OSD
{
    public class OSDBorder : IOSDBorder
    {
        protected static readonly Type DeclaringType = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType;
        protected static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private readonly List<OSDBorderPart> osdBorderParts = new List<OSDBorderPart>();
        private readonly Container container;
        private readonly IOSDContext context;
        private readonly PipelineController pipelineController;
        /// <summary>
        /// The last-drawn selection, used to detect changes between calls.
        /// </summary>
        private VideoLayout currentVideoLayout;
        private VideoPanel currentVideoPanel;

        public OSDBorder(Container container)
        {
            this.container = container;
            context = container.Resolve<IOSDContext>();
            pipelineController = container.TryResolve<IPipelineController>() as PipelineController;
        }

        public VideoLayout VideoLayout { get; set; }

        public VideoPanel VideoPanel { get; set; }

        public void Redraw()
        {
            if (pipelineController == null)
            {
                return;
            }

            // Changes inside the same layout or panel object do not trigger a rebuild here.
            if ((currentVideoLayout == VideoLayout) && (currentVideoPanel == VideoPanel))
            {
                return;
            }

            currentVideoLayout = VideoLayout;
            currentVideoPanel = VideoPanel;

            // When both selections are removed, every border is cleared.
            if ((currentVideoLayout == null) && (currentVideoPanel == null))
            {
                Clear();
                return;
            }

            // A panel takes priority when its output is a VideoLayout. Otherwise the selected
            // layout is used.
            var videoLayout = currentVideoPanel?.Out as VideoLayout ?? currentVideoLayout;

            if (videoLayout == null)
            {
                return;
            }

            var localVideoOuts = videoLayout.Outs?.Where(p => p is LocalVideoOut).ToList();
            var localDisplayOutputs = pipelineController.LocalVideoOutputs.Where(p => localVideoOuts != null && localVideoOuts.Contains(p.VideoOut));

            foreach (var localDisplayOutput in localDisplayOutputs)
            {
                var borderPart = osdBorderParts.FirstOrDefault(p => p.LocalDisplayOutput == localDisplayOutput);

                if (borderPart == null)
                {
                    borderPart = new OSDBorderPart(container, localDisplayOutput);
                    osdBorderParts.Add(borderPart);
                }

                // Lines follow the panel when one is selected, and otherwise the whole layout.
                if (currentVideoPanel != null)
                {
                    borderPart.UpdateLines(currentVideoPanel);
                }
                else
                {
                    borderPart.UpdateLines(currentVideoLayout);
                }
            }

            var borderPartsToRemove = osdBorderParts.Where(p => !localDisplayOutputs.Contains(p.LocalDisplayOutput)).ToList();
            foreach (var borderPart in borderPartsToRemove)
            {
                borderPart.Clear();
                osdBorderParts.Remove(borderPart);
            }

            // Drawing comes after all additions and removals, so only current parts are drawn.
            osdBorderParts.ForEach(p => p.Draw());
        }

        public void Clear()
        {
            osdBorderParts.ForEach(p => p.Clear());
            osdBorderParts.Clear();
            // Resetting the cache makes the next Redraw with the same selection rebuild instead of
            // returning early.
            currentVideoLayout = null;
            currentVideoPanel = null;
        }
    }
}
