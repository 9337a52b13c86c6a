using System.Collections.Generic;

namespace ValvoRo.JalriTia
{
    /// <summary>
    /// Answers which modules and links feed a module and which it feeds.
    /// </summary>
    public interface IModuleInterconnectHelper
    {
        IEnumerable<IXModule> GetSources(IXModule module);

        IEnumerable<IXVideoLink> GetSourceVideoLinks(IXModule module, bool includeDisconnectedLinks = false);

        IEnumerable<IXAudioLink> GetSourceAudioLinks(IXModule module, bool includeDisconnectedLinks = false);

        IEnumerable<IXModule> GetDestinations(IXModule module);

        IEnumerable<IXVideoLink> GetDestinationVideoLinks(IXModule module);

        IEnumerable<IXAudioLink> GetDestinationAudioLinks(IXModule module);
    }
}
