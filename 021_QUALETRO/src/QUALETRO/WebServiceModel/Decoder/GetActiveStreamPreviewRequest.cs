using System;
using ServiceStack;

namespace QUALETRO.WebServiceModel.Decoder
{
    /// <summary>
    /// Request the list of stream previews currently being broadcasted under the specified sub-path.
    /// </summary>
    [Tag("Decoder context")]
    [Route("/api/decoder/context/activeStreams/{StreamId}/preview", "GET", Summary = "Retrieves the list of active stream previews under the specified sub-path.")]
    public class GetActiveStreamPreviewRequest : IReturn<GetActiveStreamPreviewResponse>
    {
        /// <summary>
        /// Gets or sets the previous mark.
        /// This represents the client's last known mark for this <see cref="StreamId"/>.
        /// If the response's mark is the same as the request's previous mark,
        /// all preview fields (null) are omitted from the response.
        /// </summary>
        /// <value>The previous mark.</value>
        [ApiMember(
            Name = "LastKnownMark", 
            Description = "The client's last known mark for this StreamId. If the response's mark is the same as the request's last known mark, all preview fields are omitted (null) from the response."
        )]
        public ulong? LastKnownMark { get; set; }

        /// <summary>
        /// Gets or sets the stream identifier for which to get the preview information.
        /// </summary>
        /// <value>The stream identifier.</value>
        [ApiMember(
            Name = "StreamId", 
            Description = "The stream unique Id for which the client wants to grab the last available preview.", 
            IsRequired = true
        )]
        public Guid StreamId { get; set; }
    }
}
