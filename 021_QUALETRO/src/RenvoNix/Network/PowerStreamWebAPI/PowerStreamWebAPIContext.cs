/*
 * Holds the shared state behind two kinds of web API reply: a context snapshot kept across calls,
 * and a short-lived cache of per-stream previews. FillContextRequest serializes calls on the
 * retained context. Each call fetches a new context, stamps the boot and user-account marks into
 * it, and merges the new context into the retained one against the caller's mark map.
 * StreamsPreviewsLookupAndFill gives each stream a counter that rises each time its cache entry is
 * rebuilt, and sends the payload only to callers whose known mark is older. Initialize must run
 * first, because both methods use the settings and cache it resolves.
 */
using ServiceStack;
using ServiceStack.Caching;
using QUALETRO.Types.Decoder;
using QUALETRO.Types.Decoder.Extensions;
using RenvoNix.Device.OSD;
using RenvoNix.Device.QUALETRO.Pipeline;
using RenvoNix.FileSystem.Settings;
using QUALETRO.WebServiceModel.Decoder;
using System;
using System.Collections.Generic;

namespace RenvoNix.Network.PowerStreamWebAPI
{
    public class PowerStreamWebAPIContext : IInitializableService
    {


        public delegate Context ContextFetcher();

        /// <summary>
        /// Kept for the object's lifetime and also used as the lock, so all FillContextRequest
        /// calls go through it one at a time.
        /// </summary>
        private readonly Context lastContext = new Context()
        {
            MarkMap = new QUALETRO.Types.Decoder.ContextDetails.MarkMap(),
            Info = new QUALETRO.Types.Decoder.ContextDetails.Information()
        };

        /// <summary>
        /// Last mark issued per stream id, guarded by locking the dictionary itself.
        /// </summary>
        private readonly Dictionary<Guid, ulong> streamsMarks = new();


        /// <summary>
        /// Once this elapses the cache entry expires, and the next lookup rebuilds the preview with
        /// a higher mark.
        /// </summary>
        public static readonly TimeSpan StreamPreviewCachingTimeSpan = TimeSpan.FromSeconds(5);

        public ISettingsContext SettingsContext { get; private set; }

        public ICacheClient StreamsPreviewCache { get; private set; }

        public Context FillContextRequest(ContextFetcher contextFetcher, ContextRequest request)
        {
            lock (this.lastContext)
            {
                // Fetching inside the lock keeps the fetch and the merge of one request from
                // interleaving with another's.
                var newContext = contextFetcher();

                // Written on every call, so the retained context always carries the current boot
                // count, which the host raises once per start.
                lastContext.MarkMap["General.BootKey"] = (ulong)this.SettingsContext.BootMark;
                lastContext.MarkMap["General.UserAccountKey"] = (ulong)SettingsContext.UserAccountMark;

                var filteredDelta = lastContext.UpdateFromAndFillResponse(newContext, request.MarkMap);

                return filteredDelta;
            }
        }

        public GetActiveStreamPreviewResponse StreamsPreviewsLookupAndFill(IActiveStream stream, ulong? lastKnownMark, System.Func<GetActiveStreamPreviewResponse?> newEntryFunction)
        {
            var cacheKey = stream.StreamId.ToString();

            // The cache is read before taking the lock, and the miss test below uses this result.
            var cachedResponse = this.StreamsPreviewCache.Get<GetActiveStreamPreviewResponse>(cacheKey);

            lock (streamsMarks)
            {
                // The first lookup of a stream starts at 0, so its first built entry gets mark 1.
                if (!this.streamsMarks.TryGetValue(stream.StreamId, out var currentMark))
                {
                    currentMark = 0;
                    this.streamsMarks.Add(stream.StreamId, currentMark);
                }

                if (cachedResponse == null)
                {
                    // Example: the stored mark is 3 and the entry has expired, so the preview is
                    // rebuilt with mark 4 and 4 is stored.
                    currentMark++;
                    cachedResponse = newEntryFunction();
                    cachedResponse!.Mark = currentMark;
                    this.StreamsPreviewCache.Set(cacheKey, cachedResponse, DateTime.UtcNow + StreamPreviewCachingTimeSpan);
                    // Remove then Add replaces the stored value for the stream.
                    this.streamsMarks.Remove(stream.StreamId);
                    this.streamsMarks.Add(stream.StreamId, currentMark);
                }


            }

            var returnedResponse = new GetActiveStreamPreviewResponse
            {
                Mark = cachedResponse!.Mark
            };

            // Example: the cached mark is 4; a caller with 4 gets only the mark, while a caller
            // with 3 or no mark gets the picture, histogram and status too.
            if (!lastKnownMark.HasValue || lastKnownMark.Value < cachedResponse.Mark)
            {
                returnedResponse.PreviewPicture = cachedResponse.PreviewPicture;
                returnedResponse.AudioHistogram = cachedResponse.AudioHistogram;
                returnedResponse.ResponseStatus = cachedResponse.ResponseStatus;
            }

            return returnedResponse;
        }

        /// <summary>
        /// Invoked through the container's initialization hook that Populate installs.
        /// </summary>
        public void Initialize(Funq.Container container)
        {
            this.SettingsContext = container.Resolve<ISettingsContext>();
            this.StreamsPreviewCache = container.Resolve<ICacheClient>();
        }


    }
}
