using System.Threading;

namespace ValvoRo.JalriTia
{
    /// <summary>
    /// A source module that is started and stopped (see XStartableExtensions).
    /// </summary>
    public interface IXStartable : IXModule
    {
        /// <summary>
        /// Blocks until the module has produced video data or cancelToken is cancelled.
        /// </summary>
        void WaitForData(CancellationToken cancelToken);

        bool CheckForData();

        void WaitForAudioData(CancellationToken cancelToken);

        bool CheckForAudioData();
    }
}
