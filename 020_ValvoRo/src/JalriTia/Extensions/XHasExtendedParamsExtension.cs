/*
 * Passes a module's extended parameters to its NM interface for use before the module starts; the
 * call is skipped silently when the module has no interface.
 */
using System.Reflection;
using ValvoRo.Device.QUALETRO.JalriTia.Extensions;
using ValvoRo.Utils;

namespace ValvoRo.JalriTia.Extensions
{
    public static class XHasExtendedParamsExtension
    {
        #region Private Fields

        private static readonly Log4NetExt Log = new Log4NetExt(log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType));

        #endregion

        #region Public Methods

        public static void SetExtendedParametersBeforeStart<TParamEx>(this IXHasExtendedParams<TParamEx> module, TParamEx paramEx) where TParamEx : struct
        {
            module.GetNMInterface()?.SetExtendedParametersBeforeStart(module, paramEx);
        }

        #endregion
    }
}
