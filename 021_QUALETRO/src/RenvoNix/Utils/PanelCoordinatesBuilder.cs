using System.Collections.Generic;
using QUALETRO.Types;
using QUALETRO.Types.Decoder;
using QUALETRO.Types.Extensions;
using ScalingType = QUALETRO.Types.Decoder.ScalingType;

namespace RenvoNix.Utils
{
    /// <summary>
    /// Implements the calculation of pixel coordinates necessary for transferring surfaces on a video wall to the LCD screens
    /// Input is the description of a source surface (i.e. a panel in our currect user interface model) and list of VideoOutputs it intersects;
    /// the output is the set of VideoOutput-relative surface coordinates that the player should use to get the source surface
    /// transferred to LCD
    /// </summary>
    /// <remarks>
    /// Source surface and destination rectangle are defined as relative, fractional coordinates in the layout space:
    /// sourceRect = (0.1, 0.2, 0.5, 0.6) - defines a rectangle with top left edge at (X=0.1, Y=0.2) and bottom right
    /// at (X=0.5, Y=0.6)
    /// 
    /// scalingType is defined as:
    /// ScaleToFit = mep source rectangle scaled and mapped into destination rectangle
    /// </remarks>
    public class PanelCoordinatesBuilder
    {
        public class OutputCoordinates
        {
            /// <summary>
            /// The output this applies to; the output does not have to have an overlapping surface
            /// </summary>
            public int OutputId { get; set; }

            /// <summary>
            /// The panel coordinates relative surface coordinates that need to be transferred to this output
            /// </summary>
            public RectangleDouble SourceRegion { get; set; }

            /// <summary>
            /// Where should that result show up on this video panel
            /// </summary>
            public RectangleDouble DestinationRegion { get; set; }

            // internal fields to implement the recalculation

            /// <summary>
            /// Just an internal record of where the source panel was requested to be placed on the video wall (computed); relative surface
            /// </summary>
            internal RectangleDouble LayoutPlacement { get; set; }

            public override string ToString()
            {
                return $"OutputId={OutputId}, SourceRegion={SourceRegion}, DestinationRegion={DestinationRegion}, LayoutPlacement={LayoutPlacement}";
            }

            /// <summary>
            /// Clips the panel's placed rectangle first to this output, then to the requested
            /// destination area; when either step has no overlap, both regions come out null.
            /// </summary>
            internal void ResolveCoordinates(RectangleDouble panelDestinationRectangle, RectangleDouble destinationClipRect)
            {
                var isetrect = LayoutPlacement.Intersect(panelDestinationRectangle)?.Intersect(destinationClipRect);
                // Destination is made relative to the output's own top-left, so (0.3,0.2) on an
                // output starting at (0.25,0) becomes (0.05,0.2).
                DestinationRegion = isetrect?.Offset(-LayoutPlacement.Position);
                // Source is the clipped area expressed as a fraction of the placed panel, so the
                // player can crop the source picture with it.
                SourceRegion = isetrect?.Offset(-panelDestinationRectangle.Position)?.Normalize(panelDestinationRectangle);
            }
        }

        public PanelCoordinatesBuilder(RectangleDouble sourceRect, RectangleDouble destRect,
                                       RectangleDouble coordinateSpace)
        {
            // Everything is normalized against the same coordinate space, so later offsets and
            // intersections compare like units.
            this.sourceRect = sourceRect.Normalize(coordinateSpace);
            this.destinationRectangle = destRect.Normalize(coordinateSpace);
            this.coordinateSpace = coordinateSpace.DeepCloneInferred();
        }

        public void AddOutput(int outputId, RectangleDouble outputRectangle)
        {
            this.outputCoordinates.Add(new OutputCoordinates
            {
                OutputId = outputId,
                LayoutPlacement = outputRectangle.Normalize(this.coordinateSpace)
            });
        }

        /// <summary>
        /// Each scaling mode first builds the panel rectangle relative to the destination's
        /// top-left, then moves it into layout space.
        /// </summary>
        public IEnumerable<OutputCoordinates> GetOutputCoordinates(ScalingType scalingType)
        {
            // Stays null for a scaling type not handled below, and the offset that follows assumes
            // it was set.
            RectangleDouble destRect = null;

            var newSourceRect = sourceRect.DeepCloneInferred();
            switch (scalingType)
            {
            // The source keeps its size and is centred; if it is larger than the destination the
            // displacement is negative, and the clip in ResolveCoordinates crops the overhang.
            case ScalingType.NoScale:
                var displacement = new PositionDouble
                {
                    X = (destinationRectangle.Width - newSourceRect.Width) / 2,
                    Y = (destinationRectangle.Height - newSourceRect.Height) / 2
                };

                destRect = newSourceRect.Offset(displacement);
                break;
            // The destination is covered exactly, without regard to aspect ratio.
            case ScalingType.ScaleToFill:
                destRect = new RectangleDouble
                {
                    Right = destinationRectangle.Width,
                    Bottom = destinationRectangle.Height
                };
                break;
            case ScalingType.ScaleToFit:
                // A zero-width or zero-height source gives an infinite or NaN scale here.
                var scaleX = destinationRectangle.Width / newSourceRect.Width;
                var scaleY = destinationRectangle.Height / newSourceRect.Height;

                // The smaller factor keeps the whole source inside; e.g. a 0.4x0.2 source into
                // 0.8x0.8 gives scaleX 2, scaleY 4, so the result is 0.8x0.4 centred vertically by
                // 0.2.
                if (scaleX <= scaleY)
                {
                    destRect = newSourceRect.Scale(scaleX, scaleX);
                    var hdispl = new PositionDouble
                    {
                        Y = (destinationRectangle.Height - destRect.Height) / 2
                    };
                    destRect = destRect.Offset(hdispl);
                }
                else
                {
                    destRect = newSourceRect.Scale(scaleY, scaleY);
                    var vdispl = new PositionDouble
                    {
                        X = (destinationRectangle.Width - destRect.Width) / 2
                    };
                    destRect = destRect.Offset(vdispl);
                }
                break;
            }

            // Moves the panel from destination-relative coordinates into layout coordinates.
            destRect = destRect.Offset(destinationRectangle);

            // The same OutputCoordinates objects are changed and yielded on every call, so results
            // from an earlier call are overwritten.
            foreach (var output in this.outputCoordinates)
            {
                output.ResolveCoordinates(destRect, destinationRectangle);
                yield return output;
            }
        }

        private readonly RectangleDouble sourceRect;
        private readonly RectangleDouble destinationRectangle;
        private readonly RectangleDouble coordinateSpace;
        private List<OutputCoordinates> outputCoordinates = new List<OutputCoordinates>();
    }
}
