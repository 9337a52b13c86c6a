/*
 * Gives any module direct calls for statistics, node kind and link queries. Statistics go through
 * the module's NM interface and fall back to default structs when it has none. The link queries
 * reach the session's interconnect helper through module.Session and pass the module itself as the
 * subject.
 */
using System.Collections.Generic;
using ValvoRo.Device.QUALETRO.Native;
using ValvoRo.Device.QUALETRO.JalriTia.Extensions;

namespace ValvoRo.JalriTia.Extensions
{
    public static class XModuleExtensions
    {
        public static void GetModuleStatsEx(this IXModule module, out NativeMethods.Xmsl_ModuleStatsEx videoModuleStats, out NativeMethods.Xmsl_ModuleStatsEx audioModuleStats)
        {
            var nm = module.GetNMInterface();

            // Both outputs must be assigned before returning, so each one gets its default when
            // there is no NM interface.
            if (nm == null)
            {
                videoModuleStats = default(NativeMethods.Xmsl_ModuleStatsEx);
                audioModuleStats = default(NativeMethods.Xmsl_ModuleStatsEx);
                return;
            }

            nm.GetModuleStatsEx(module, out videoModuleStats, out audioModuleStats);
        }

        public static bool IsSourceNode(this IXModule module)
        {
            // The kind is decided by interface implementation alone, so one module type can be
            // both a source node and a sink node.
            return module is IXSourceNode;
        }

        public static bool IsSinkNode(this IXModule module)
        {
            return module is IXSinkNode;
        }

        /// <summary>
        /// Accessor to the interconnect helper of the module's session
        /// </summary>
        public static IModuleInterconnectHelper GetModulesInterconnect(this IXModule module)
        {
            return module.Session.ModulesInterconnect;
        }

        public static IEnumerable<IXModule> GetSources(this IXModule module)
        {
            return module.GetModulesInterconnect().GetSources(module);
        }

        public static IEnumerable<IXVideoLink> GetSourceVideoLinks(this IXModule module)
        {
            // Uses the helper's default, so only connected incoming links are returned.
            return module.GetModulesInterconnect().GetSourceVideoLinks(module);
        }

        public static IEnumerable<IXAudioLink> GetSourceAudioLinks(this IXModule module)
        {
            return module.GetModulesInterconnect().GetSourceAudioLinks(module);
        }

        public static IEnumerable<IXModule> GetDestinations(this IXModule module)
        {
            return module.GetModulesInterconnect().GetDestinations(module);
        }

        public static IEnumerable<IXVideoLink> GetDestinationVideoLinks(this IXModule module)
        {
            // The helper applies no connection filter to outgoing links.
            return module.GetModulesInterconnect().GetDestinationVideoLinks(module);
        }

        public static IEnumerable<IXAudioLink> GetDestinationAudioLinks(this IXModule module)
        {
            return module.GetModulesInterconnect().GetDestinationAudioLinks(module);
        }
    }
}
