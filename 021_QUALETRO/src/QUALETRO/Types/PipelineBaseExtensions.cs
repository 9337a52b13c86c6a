using System;
using System.Collections.Generic;
using System.Linq;
using QUALETRO.Types.Extensions;

namespace QUALETRO.Types
{
  public static class PipelineBaseExtensions
  {
    /// <summary>
    /// Maps ModuleID to module, skipping null entries. A duplicate ModuleID throws.
    /// </summary>
    public static Dictionary<Guid, IModule> Index(this IEnumerable<IModule> modules)
    {
      var uuids = new Dictionary<Guid, IModule>();
      foreach (var m in modules)
      {
        if (m != null)
        {
          uuids.Add(m.ModuleID, m);
        }
      }

      return uuids;
    }
    
    #region Referential data marking/linking

    /// <summary>
    /// Copies the input and output links of a reference module onto a module of the same type.
    /// </summary>
    /// <param name="module">The module that receives the links.</param>
    /// <param name="moduleRef">The module whose links are copied.</param>
    /// <returns>The module that received the links.</returns>
    public static IModule CopyLinksRef(this IModule module, IModule moduleRef)
    {
      // Links are copied by assigning the same references, including the list objects themselves.
      // Afterwards both modules share the same Ins/Outs lists until those are replaced.
      if (module.GetType() != moduleRef.GetType())
      {
        throw new InvalidOperationException();
      }

      if (module is IInModule inModule)
      {
        inModule.In = (moduleRef as IInModule).In;
      }
      else if (module is IInModules inModules)
      {
        inModules.Ins = (moduleRef as IInModules).Ins;
      }

      if (module is IOutModule outModule)
      {
        outModule.Out = (moduleRef as IOutModule).Out;
      }
      else if (module is IOutModules outModules)
      {
        outModules.Outs = (moduleRef as IOutModules).Outs;
      }

      return module;
    }

    /// <summary>
    /// Returns a collection of cloned modules that don't include direct references between modules (links).
    /// </summary>
    /// <param name="modules">Source module collection</param>
    /// <returns>Collection of <see cref="IModule"/> objects that have had inputs and outputs replaced with marker objects,
    /// with link information available in the marker objects.
    /// </returns>
    public static IEnumerable<IModule> FreezeForSerialization(this IEnumerable<IModule> modules)
    {
      IModule ProcessModule(IModule module)
      {
        // For every module, replace source and/or destination modules with "markers"
        // so that links can be restored after the collection has been passed through
        // serialization/deserialization. This keeps links free from pointers and
        // allows all links to be fully represented in serialized data.

        var clonedModule = module?.DeepCloneInferred();
        // Clone first, then move the links across and replace them on the clone. The shared lists
        // from CopyLinksRef are swapped for new lists, so the source modules keep their real
        // links.
        if (module != null)
        {
          clonedModule.CopyLinksRef(module);
          ProcessFreezingModuleIns(clonedModule);
          ProcessFreezingModuleOuts(clonedModule);
        }
        return clonedModule;
      }
      return modules.Select(ProcessModule);
    }

    /// <summary>
    /// Replaces the links of every module in the pipeline with <see cref="ModuleMarker"/> objects
    /// holding the ModuleIDs and ModuleTypes of the linked modules.
    /// </summary>
    /// <param name="pipeline">The collection of modules which will have direct references replaced with markers.</param>
    public static void FreezeForSerialization(this PipelineBase pipeline)
    {
      // Freezes in place. Unlike the collection overload, this rewrites the pipeline's own
      // modules.
      if (pipeline.IsFrozen)
      {
        return;
      }

      foreach (var m in pipeline.Modules)
      {
        ProcessFreezingModuleIns(m);
        ProcessFreezingModuleOuts(m);
      }

      pipeline.IsFrozen = true;
    }

    private static void ProcessFreezingModuleIns(IModule module)
    {
      if (module is IInModule toModule
          && toModule.In != null)
      {
        toModule.In = new ModuleMarker
        {
          ModuleID = toModule.In.ModuleID,
          ModuleType = toModule.In.GetType().Name
        };
      }
      else if (module is IInModules toModuleList)
      {
        // A repeated ModuleID among the links throws here. Null links are dropped, and marker
        // order follows dictionary insertion.
        var ids = new Dictionary<Guid, string>();
        foreach (var m in toModuleList.Ins)
        {
          if (m != null)
          {
            ids.Add(m.ModuleID, m.GetType().Name);
          }
        }

        toModuleList.Ins = new List<IModule>();
        foreach (var kvp in ids)
        {
          toModuleList.Ins.Add(new ModuleMarker { ModuleID = kvp.Key, ModuleType = kvp.Value });
        }
      }
    }

    private static void ProcessFreezingModuleOuts(IModule module)
    {
      if (module is IOutModule fromModule
          && fromModule.Out != null)
      {
        fromModule.Out = new ModuleMarker
        {
          ModuleID = fromModule.Out.ModuleID,
          ModuleType = fromModule.Out.GetType().Name
        };
      }
      else if (module is IOutModules fromModuleList)
      {
        var ids = new Dictionary<Guid, string>();
        foreach (var m in fromModuleList.Outs)
        {
          if (m != null)
          {
            ids.Add(m.ModuleID, m.GetType().Name);
          }
        }

        fromModuleList.Outs = new List<IModule>();
        foreach (var kvp in ids)
        {
          fromModuleList.Outs.Add(new ModuleMarker { ModuleID = kvp.Key, ModuleType = kvp.Value });
        }
      }
    }

    /// <summary>
    /// Swaps markers back for the modules with matching IDs in this pipeline.
    /// </summary>
    public static void UnfreezeFromSerialization(this PipelineBase pipeline)
    {
      if (!pipeline.IsFrozen)
      {
        return;
      }

      var modulesByID = pipeline.Modules.Index();

      foreach (var m in pipeline.Modules)
      {
        ProcessUnfreezingModuleIns(modulesByID, m);
        ProcessUnfreezingModuleOuts(modulesByID, m);
      }

      pipeline.IsFrozen = false;
    }

    private static void ProcessUnfreezingModuleIns(Dictionary<Guid, IModule> modulesByID, IModule module)
    {
      if (module is IInModule toModule)
      {
        if (toModule.In != null)
        {
          // A marker whose ID isn't in the pipeline becomes null, which leaves the link empty.
          modulesByID.TryGetValue(toModule.In.ModuleID, out var module2);

          toModule.In = module2;
        }
      }
      else if (module is IInModules toModuleList)
      {
        if (toModuleList.Ins != null)
        {
          var moduleIDs = new List<Guid>();
          foreach (var m in toModuleList.Ins)
          {
            if (m != null)
            {
              moduleIDs.Add(m.ModuleID);
            }
          }

          toModuleList.Ins = new List<IModule>();
          foreach (var i in moduleIDs)
          {
            // List entries with unknown IDs are dropped silently.
            if (modulesByID.TryGetValue(i, out var module2))
            {
              toModuleList.Ins.Add(module2);
            }
          }
        }
      }
    }

    private static void ProcessUnfreezingModuleOuts(Dictionary<Guid, IModule> modulesByID, IModule module)
    {
      if (module is IOutModule fromModule)
      {
        if (fromModule.Out != null)
        {
          modulesByID.TryGetValue(fromModule.Out.ModuleID, out var module2);

          fromModule.Out = module2;
        }
      }
      else if (module is IOutModules fromModuleList)
      {
        if (fromModuleList.Outs != null)
        {
          var moduleIDs = new List<Guid>();
          foreach (var m in fromModuleList.Outs)
          {
            if (m != null)
            {
              moduleIDs.Add(m.ModuleID);
            }
          }

          fromModuleList.Outs = new List<IModule>();
          foreach (var i in moduleIDs)
          {
            if (modulesByID.TryGetValue(i, out var module2))
            {
              fromModuleList.Outs.Add(module2);
            }
          }
        }
      }
    }

    #endregion

    #region Module pruning
    /// <summary>
    /// Prunes any modules within a module collection which have no input or output connections (the exceptions being
    /// for modules that are designed to only contain connections to either inputs or outputs, as well as modules
    /// already contained in a module collection's module list.
    /// </summary>
    /// <param name="pipeline">The module collection for which pruning should occur.</param>
    /// <param name="danglingModuleAction">
    /// An optional action that can be used to perform further validation/error/warning events
    /// before a module is removed from a module list based upon validator, or other conditions within the module collection.
    /// </param>
    /// <param name="pruningValidator">
    /// An optional predicate used to specify whether a module should be removed from the module list based upon
    /// the state of the module (as indicated by its input/output connections), and/or other conditions within
    /// the module collection.  
    /// </param>
    public static void Prune(
      this PipelineBase pipeline,
      Action<IModule> danglingModuleAction = null,
      Func<IModule, ModuleEndpoint, bool> pruningValidator = null)
    {
      // The candidates are taken before any removal. PruneModule checks each one again, because
      // earlier removals may already have removed it or left it dangling.
      var modulesPendingDisconnection = pipeline.Modules
        .Where(p => DefaultPruneModulePredicate(p, pruningValidator: pruningValidator)).ToList();

      foreach (var m in modulesPendingDisconnection)
      {
        PruneModule(pipeline, m, danglingModuleAction, pruningValidator);
      }
    }

    internal delegate bool PruneModulePredicate(
      IModule module,
      Action<IModule> danglingModuleAction = null,
      Func<IModule, ModuleEndpoint, bool> pruningValidator = null);

    internal static void PruneModule(
      this PipelineBase pipeline,
      IModule module,
      Action<IModule> danglingModuleAction = null,
      Func<IModule, ModuleEndpoint, bool> pruningValidator = null,
      PruneModulePredicate pruneModulePredicate = null)
    {
      pruneModulePredicate = pruneModulePredicate
                             ?? (DefaultPruneModulePredicate);

      // Re-checks membership and the predicate, because recursion can reach a module that was
      // already removed or that still has links.
      if (pipeline.Modules.Contains(module)
          && pruneModulePredicate(module, danglingModuleAction, pruningValidator))
      {
        // Neighbours are captured before disconnecting. Once this module is removed they may have
        // become dangling, and they are pruned in turn.
        var inModules = module.Ins().ToList();
        var outModules = module.Outs().ToList();

        pipeline.DisconnectAndRemove(module);

        // Recurse
        foreach (var m in inModules)
        {
          PruneModule(pipeline, m, danglingModuleAction, pruningValidator);
        }
        foreach (var m in outModules)
        {
          PruneModule(pipeline, m, danglingModuleAction, pruningValidator);
        }
      }
    }

    internal static bool DefaultPruneModulePredicate(
      IModule module,
      Action<IModule> danglingModuleAction = null,
      Func<IModule, ModuleEndpoint, bool> pruningValidator = null)
    {
      // A module with an input side and no inputs is prunable, as is one with an output side and
      // no outputs. Without a validator, either case prunes. With one, the validator decides for
      // each endpoint.
      if (module is IInModule || module is IInModules)
      {
        // Prune modules that don't have mandatory inputs attached.
        //
        var inCount = module.Ins().Count();
        if (inCount == 0)
        {
          if (pruningValidator?.Invoke(module, ModuleEndpoint.In) ?? true)
          {
            // Allow callers a way to act upon dangling modules prior to pruning, if desired
            //
            danglingModuleAction?.Invoke(module);

            return true;
          }
        }
      }
      if (module is IOutModule || module is IOutModules)
      {
        // Prune modules that don't have mandatory outputs attached.
        //
        var outCount = module.Outs().Count();
        if (outCount == 0)
        {
          if (pruningValidator?.Invoke(module, ModuleEndpoint.Out) ?? true)
          {
            // Allow callers a way to act upon dangling modules prior to pruning, if desired
            //
            danglingModuleAction?.Invoke(module);

            return true;
          }
        }
      }

      return false;
    }
    #endregion
  }
}
