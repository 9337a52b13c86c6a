/*
 * Pauses or resumes a module through its NM interface, passing enable on unchanged; when the
 * module has no interface the call does nothing.
 */
using System.Reflection;
using ValvoRo.Device.QUALETRO.JalriTia.Extensions;
using ValvoRo.Utils;

namespace ValvoRo.JalriTia.Extensions
{
    public static class XPausableExtensions
    {
        #region Private Fields

        private static readonly Log4NetExt Log = new Log4NetExt(log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType));

        #endregion

        #region Public Methods

        public static void Pause(this IXPausable module, bool enable)
        {
            module.GetNMInterface()?.PauseModule(module, enable);
        }

        #endregion
    }
}
