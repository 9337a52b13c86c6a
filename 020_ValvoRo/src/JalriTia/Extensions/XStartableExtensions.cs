/*
 * Starts, stops and waits on a module through its NM interface, and polls whether video or audio
 * data has arrived. Every call does nothing when the module has no interface, and in that case
 * both checks report false.
 */
using System.Reflection;
using System.Threading;
using ValvoRo.Utils;
using ValvoRo.Device.QUALETRO.JalriTia.Extensions;

namespace ValvoRo.JalriTia.Extensions
{
    public static class XStartableExtensions
    {
        #region Private Fields

        private static readonly Log4NetExt Log = new Log4NetExt(log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType));

        #endregion

        #region Public Methods

        /// <summary>
        /// waitForData defaults to false and cancelToken to a token that is never cancelled; both
        /// are passed straight to the interface.
        /// </summary>
        public static void Start(this IXStartable module, bool waitForData = false, CancellationToken cancelToken = default(CancellationToken))
        {
            module.GetNMInterface()?.StartModule(module, waitForData, cancelToken);
        }

        public static void WaitForVideoData(this IXStartable module, CancellationToken cancelToken)
        {
            module.GetNMInterface()?.WaitForStartableModuleData(module, cancelToken);
        }

        public static bool CheckForVideoData(this IXStartable module)
        {
            var nm = module.GetNMInterface();

            // The && short-circuits, so a missing interface yields false without any call.
            return nm != null && nm.CheckForStartableModuleData(module);
        }

        public static void WaitForAudioData(this IXStartable module, CancellationToken cancelToken)
        {
            module.GetNMInterface()?.WaitStartableModuleForAudioData(module, cancelToken);
        }

        public static bool CheckForAudioData(this IXStartable module)
        {
            var nm = module.GetNMInterface();

            return nm != null && nm.CheckForStartableModuleAudioData(module);
        }

        public static void Stop(this IXStartable module)
        {
            module.GetNMInterface()?.StopModule(module);
        }

        #endregion
    }
}
