/*
 * Answers which modules feed a given module and which modules it feeds, by filtering the video and
 * audio link sequences handed to the constructor. Links match a module by reference, because == on
 * interface types compares references. The link queries are deferred LINQ filters that run against
 * the stored sequences each time they are enumerated. GetSources and GetDestinations merge both
 * link kinds into a new set at call time.
 */
using System.Collections.Generic;
using System.Linq;
using ValvoRo.JalriTia;

namespace ValvoRo.Device.QUALETRO.JalriTia
{
    /// <summary>
    /// Resolves the sources and destinations of modules from the session's video and audio links.
    /// </summary>
    internal class ModuleInterconnectHelper : IModuleInterconnectHelper
    {
        private readonly IEnumerable<IXModule> modules;
        /// <summary>
        /// Stored as passed in, so each query sees the sequence's contents at the moment it is
        /// enumerated.
        /// </summary>
        private readonly IEnumerable<IXVideoLink> videoLinks;
        private readonly IEnumerable<IXAudioLink> audioLinks;

        public ModuleInterconnectHelper(IEnumerable<IXModule> modules, IEnumerable<IXVideoLink> videoLinks, IEnumerable<IXAudioLink> audioLinks)
        {
            this.modules = modules;
            this.videoLinks = videoLinks;
            this.audioLinks = audioLinks;
        }

        public IEnumerable<IXModule> GetSources(IXModule module)
        {
            // The set keeps a module that is reached over both a video and an audio link only
            // once; equality follows the module type's Equals.
            return new HashSet<IXModule>(GetSourceVideoLinks(module)
                                             .Select(p => p.Source)
                                             .Concat(GetSourceAudioLinks(module)
                                                    .Select(p => p.Source)));
        }

        public IEnumerable<IXVideoLink> GetSourceVideoLinks(IXModule module, bool includeDisconnectedLinks = false)
        {
            // Disconnected links are skipped unless includeDisconnectedLinks is true.
            return this.videoLinks.Where(p => (includeDisconnectedLinks || p.IsConnected) && p.Destination == module);
        }

        public IEnumerable<IXAudioLink> GetSourceAudioLinks(IXModule module, bool includeDisconnectedLinks = false)
        {
            return this.audioLinks.Where(p => (includeDisconnectedLinks || p.IsConnected) && p.Destination == module);
        }

        public IEnumerable<IXModule> GetDestinations(IXModule module)
        {
            return new HashSet<IXModule>(GetDestinationVideoLinks(module)
                                             .Select(p => p.Destination)
                                             .Concat(GetDestinationAudioLinks(module)
                                                    .Select(p => p.Destination)));
        }

        public IEnumerable<IXVideoLink> GetDestinationVideoLinks(IXModule module)
        {
            // This query has no IsConnected filter, so disconnected outgoing links are included as
            // well.
            return this.videoLinks.Where(p => p.Source == module);
        }

        public IEnumerable<IXAudioLink> GetDestinationAudioLinks(IXModule module)
        {
            return this.audioLinks.Where(p => p.Source == module);
        }
    }
}
