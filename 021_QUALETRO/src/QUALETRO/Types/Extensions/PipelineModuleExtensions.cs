using System.Collections.Generic;

namespace QUALETRO.Types.Extensions
{
  public static class PipelineModuleExtensions
  {
    /// <summary>
    /// If the module is an IN-module or an IN-modules, returns its IN connections, otherwise returns an
    /// empty collection.
    /// </summary>
    public static IEnumerable<IModule> Ins(this IModule module)
    {
      // Lazily yields nothing when In is null, so callers never see null entries from this branch.
      if ((module is IInModule inModule) && inModule.In != null)
      {
        yield return inModule.In;
      }

      // Not an else: a module that is both an IN-module and an IN-modules yields its single In
      // first, then every item of Ins.
      if (module is IInModules multipleInModules && multipleInModules.Ins != null)
      {
        foreach (var moduleIn in multipleInModules.Ins)
        {
          yield return moduleIn;
        }
      }
    }

    /// <summary>
    /// If the module is an OUT-module or an OUT-modules, returns its OUT connections, otherwise returns an
    /// empty collection.
    /// </summary>
    public static IEnumerable<IModule> Outs(this IModule module)
    {
      // Same rule as Ins: a null Out is skipped, and a module with both Out and Outs yields Out
      // first.
      if (module is IOutModule outModule && outModule.Out != null)
      {
        yield return outModule.Out;
      }

      if (module is IOutModules multipleOutModules && multipleOutModules.Outs != null)
      {
        foreach (var moduleOut in multipleOutModules.Outs)
        {
          yield return moduleOut;
        }
      }
    }
  }
}
