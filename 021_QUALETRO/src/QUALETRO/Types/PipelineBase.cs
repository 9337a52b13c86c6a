/*
 * Holds a pipeline's modules and the links between them, which live on the modules themselves as
 * single In/Out references or Ins/Outs lists. Connect, Disconnect and DisconnectAndRemove keep
 * both ends of a link in step, and they refuse to run while the pipeline is frozen. A pipeline is
 * frozen when its links are ModuleMarker placeholders instead of live modules. The freeze and
 * unfreeze extension methods switch it between the two states, and DeepClone uses them to copy a
 * pipeline. Equality and hashing match modules and link targets by ModuleID, so the order of
 * Modules does not matter. ToString walks links outward from processors and analog audio outputs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Linq;
using ServiceStack;
using QUALETRO.Types.Extensions;

namespace QUALETRO.Types
{
  [DataContract]
  public class PipelineBase : IEquatable<PipelineBase>
  {
    #region Member data

    /// <summary>
    /// Cached result for IsFrozen. Null means it has not been worked out yet. The freeze and
    /// unfreeze extensions overwrite it through the internal setter.
    /// </summary>
    private bool? isFrozen;

    /// <summary>
    /// A pipeline counts as frozen if any module has a ModuleMarker among its outputs or inputs.
    /// FrozenModulePredicate is declared below, but the lambda reads that field only when it is
    /// invoked, after both static fields are initialised. An empty pipeline is not frozen.
    /// </summary>
    public static readonly Func<PipelineBase, bool> FrozenPipelinePredicate =
      new Func<PipelineBase, bool>((pipeline) => pipeline.Modules.Any(_ => _.Outs().Any(FrozenModulePredicate) || _.Ins().Any(FrozenModulePredicate)));
    
    public static readonly Func<IModule, bool> FrozenModulePredicate =
      new Func<IModule, bool>((p) => p is ModuleMarker);

    #endregion
    
    #region Properties

    [DataMember]
    [ApiMember(Name = "Modules", Description = "Collection of modules in the audio/video processing pipeline.", AllowMultiple = true)]
    public List<IModule> Modules { get; set; }

    /// <summary>
    /// Indicates whether the pipeline uses the referential DataMember feature to re-link objects upon serialization.
    /// </summary>
    [IgnoreDataMember]
    public bool IsFrozen
    {
      // The predicate runs on the first read only, and the result is cached. Later edits to
      // Modules do not change IsFrozen unless the setter assigns it again.
      get => isFrozen ??= FrozenPipelinePredicate(this);
      internal set => isFrozen = value;
    }

    #endregion
    
    #region Contructor

    public PipelineBase()
    {
      // A new pipeline starts with an empty, non-null list, so the membership checks and loops
      // below can run at once.
      Modules = new List<IModule>();
    }

    #endregion

    #region Equality comparers

    public static bool operator ==(PipelineBase left, PipelineBase right)
    {
      // This also returns true when both sides are null, before Equals is reached.
      if (ReferenceEquals(left, right))
      {
        return true;
      }
      if (ReferenceEquals(left, null) || ReferenceEquals(right, null))
      {
        return false;
      }

      return left.Equals(right);
    }

    public static bool operator !=(PipelineBase left, PipelineBase right)
    {
      return !(left == right);
    }

    /// <summary>
    /// Keeps the input order and drops modules of any other type. Null entries fail the pattern
    /// match and are skipped.
    /// </summary>
    public static List<T> GetModulesOfType<T>(IEnumerable<IModule> modules)
      where T : class, IModule
    {
      var filteredModules = new List<T>();
      foreach (var m in modules)
      {
        if (m is T typedModule)
        {
          filteredModules.Add(typedModule);
        }
      }
      return filteredModules;
    }
    
    #endregion
    
    #region IEquatable members

    public override bool Equals(object obj) => Equals(obj as PipelineBase);
    /// <summary>
    /// Two pipelines are equal when they have the same runtime type, the same module count and the
    /// same frozen state. Each non-null module here must also have an Equals match with the same
    /// ModuleID in the other pipeline, with matching link targets. Link targets are compared only
    /// by ModuleID, so the comparison never recurses through the graph.
    /// </summary>
    public bool Equals(PipelineBase other)
    {
      if (other is null)
      {
        return false;
      }
      if (ReferenceEquals(this, other))
      {
        return true;
      }
      if (GetType() != other.GetType())
      {
        return false;
      }

      if (Modules.Count != other.Modules.Count)
      {
        return false;
      }

      if (IsFrozen != other.IsFrozen)
      {
        return false;
      }
      
      if (Modules.Count != other.Modules.Count)
      {
        return false;
      }

      // Looking modules up by ID makes the comparison independent of list order. Index uses
      // Dictionary.Add, so duplicate ModuleIDs in the other pipeline throw.
      var otherModulesByID = other.Modules.Index();
      foreach (var m in Modules.Where(p => p != null))
      {
        if (!otherModulesByID.TryGetValue(m.ModuleID, out var rhsModule))
        {
          return false;
        }

        if (m == null || !m.Equals(rhsModule))
        {
          return false;
        }

        // Both single inputs must be null, or both must point at modules with the same ID. The
        // link checks run only when both modules implement the same link interface.
        if (m is IInModule module
            && rhsModule is IInModule rhsInModule)
        {
          if (module.In is null != rhsInModule.In is null)
          {
            return false;
          }

          if (module.In != null && module.In.ModuleID != rhsInModule.In.ModuleID)
          {
            return false;
          }
        }

        if (m is IOutModule outModule
            && rhsModule is IOutModule rhsOutModule)
        {
          if (outModule.Out is null != rhsOutModule.Out is null)
          {
            return false;
          }

          if (outModule.Out != null && outModule.Out.ModuleID != rhsOutModule.Out.ModuleID)
          {
            return false;
          }
        }
        
        // Compares the input lists as sets of IDs. For example, {A,B} against {B,A} matches. {A,B}
        // against {A} leaves B in the set and fails. {A,B} against {A,C} fails when removing C
        // finds nothing.
        if (m is IInModules inModuleList
          && rhsModule is IInModules rhsInModuleList)
        {
          var uuids = new HashSet<Guid>();
          foreach (var i in inModuleList.Ins)
          {
            uuids.Add(i.ModuleID);
          }
          foreach (var i in rhsInModuleList.Ins)
          {
            if (!uuids.Remove(i.ModuleID))
            {
              return false;
            }
          }
          if (uuids.Count != 0)
          {
            return false;
          }
        }

        if (m is IOutModules outModuleList
            && rhsModule is IOutModules rhsOutModuleList)
        {
          var uuids = new HashSet<Guid>();
          foreach (var i in outModuleList.Outs)
          {
            uuids.Add(i.ModuleID);
          }
          foreach (var i in rhsOutModuleList.Outs)
          {
            if (!uuids.Remove(i.ModuleID))
            {
              return false;
            }
          }
          if (uuids.Count != 0)
          {
            return false;
          }
        }
      }

      return true;
    }

    #endregion
    
    #region Hashcode methods

    /// <summary>
    /// Sorting by Guid makes the hash independent of the order of Modules, which agrees with
    /// Equals. A duplicate ModuleID makes SortedDictionary.Add throw.
    /// </summary>
    public override int GetHashCode()
    {     
      // To ensure consistent hashes across platforms, create a sorted dictionary

      var moduleIDs = new SortedDictionary<Guid, IModule>();
      foreach (var m in Modules)
      {
        if (m != null)
        {
          moduleIDs.Add(m.ModuleID, m);
        }
      }

      // The seed is 0 for a pipeline that is not frozen and 1 for a frozen one. With one module of
      // hash h and no freezing, the result is 0 shifted, plus h, which is h.
      var result = IsFrozen.GetHashCode();
      foreach (var m in moduleIDs)
      {
        // Cascade rotation of resulting hash so that module ordering will be taken into account
        result = ((result << 2) | (result >> 30)) + m.Value.GetHashCode();
      }
      return result;
    }

    #endregion
    
    #region ToString override

    /// <summary>
    /// Only AVProcessor and AnalogAudioOutput modules start a line of output. Other modules appear
    /// only when they are reached through links. Processors show both upstream and downstream
    /// paths, while analog outputs show only upstream paths.
    /// </summary>
    public override string ToString()
    {
      var modulesByID = new Dictionary<Guid, IModule>();
      var processors = new List<AVProcessor>();
      var analogAudioOutputs = new List<AnalogAudioOutput>();
      foreach (var m in Modules)
      {
        modulesByID.Add(m.ModuleID, m);
        if (m is AVProcessor processor)
        {
          processors.Add(processor);
        }
        else if (m is AnalogAudioOutput analogAudioOutput)
        {
          analogAudioOutputs.Add(analogAudioOutput);
        }
      }

      var result = IsFrozen ? "Frozen pipeline" + Environment.NewLine : string.Empty;
      
      foreach (var processor in processors)
      {
        var desc = $"Processor #{processor.ModuleID}";
        // The heading length is passed as the indent so that extra branches start on a new line
        // beneath the first "<" or ">" segment.
        result += desc + GetInPathsDescription(processor, desc.Length) + GetOutPathsDescription(processor, desc.Length) + Environment.NewLine;
      }
        
      foreach (var analogAudioOutput in analogAudioOutputs)
      {
        var desc = $"Analog Audio Output #{analogAudioOutput.ModuleID}";
        result += desc + GetInPathsDescription(analogAudioOutput, desc.Length) + Environment.NewLine;
      }
        
      return result;
    }
    
    /// <summary>
    /// Walks upstream recursively. Each hop appends "&lt; TypeName #id " and recurses with the
    /// indent grown by that segment's length. With several Ins, the first branch stays on the
    /// current line, and each later branch starts a new line padded with indent spaces. For
    /// example, the heading "Processor #" plus a 36-character Guid gives an indent of 47 spaces.
    /// </summary>
    protected static string GetInPathsDescription(IModule module, int indent = 0)
    {
      var result = string.Empty;
        
      if (module != null)
      {
        if (module is IInModule ioModule)
        {
          if (ioModule.In != null)
          {
            var inDesc = $"< {ioModule.In.GetType().Name} #{ioModule.In.ModuleID} ";
            result += inDesc;
            result += GetInPathsDescription(ioModule.In, indent + inDesc.Length);
          }
        }
        else if (module is IInModules ioModuleList)
        {
          if (ioModuleList.Ins != null && ioModuleList.Ins.Count > 0)
          {
            for (var i = 0; i < ioModuleList.Ins.Count; i++)
            {
              if (i >= 1)
              {
                result += Environment.NewLine;
                for (var j = 0; j < indent; j++)
                {
                  result += " ";
                }
              }
            
              var moduleIn = ioModuleList.Ins[i];
              var inDesc = $"< {moduleIn.GetType().Name} #{moduleIn.ModuleID} ";
              result += inDesc;
              result += GetInPathsDescription(moduleIn, indent + inDesc.Length);
            }
          }
        }
      }

      return result;
    }
    
    /// <summary>
    /// Mirrors GetInPathsDescription, but follows Out/Outs downstream and marks each hop with
    /// "&gt;".
    /// </summary>
    protected static string GetOutPathsDescription(IModule module, int indent)
    {
      var result = string.Empty;
        
      if (module != null)
      {
        if (module is IOutModule ioModule)
        {
          if (ioModule.Out != null)
          {
            var outDesc = $"> {ioModule.Out.GetType().Name} #{ioModule.Out.ModuleID} ";
            result += outDesc;
            result += GetOutPathsDescription(ioModule.Out, indent + outDesc.Length);
          }
        }
        else if (module is IOutModules ioModuleList)
        {
          if (ioModuleList.Outs != null && ioModuleList.Outs.Count > 0)
          {
            for (var i = 0; i < ioModuleList.Outs.Count; i++)
            {
              if (i >= 1)
              {
                result += Environment.NewLine;
                for (var j = 0; j < indent; j++)
                {
                  result += " ";
                }
              }

              var moduleOut = ioModuleList.Outs[i];
              var outDesc = $"> {moduleOut.GetType().Name} #{moduleOut.ModuleID} ";
              result += outDesc;
              result += GetOutPathsDescription(moduleOut, indent + outDesc.Length);
            }
          }
        }
      }

      return result;
    }
    #endregion

    #region Module linking methods

    /// <summary>
    /// Runs its checks in this order: not frozen, then the shared validation, then a refusal if the
    /// downstream single input is occupied. Only then is the upstream side written, followed by the
    /// downstream side.
    /// </summary>
    public void Connect(IModule upstreamModule, IModule downstreamModule)
    {
      ThrowIfFrozen();
      
      ValidateConnectionModules(upstreamModule, downstreamModule);

      if (downstreamModule is IInModule occupiedInModule && occupiedInModule.In != null)
      {
        var err =
          $"Downstream {occupiedInModule.GetType().Name} #{occupiedInModule.ModuleID} already has {occupiedInModule.In.GetType().Name}" +
          $" #{occupiedInModule.In.ModuleID} connected to its input. Disconnect before attempting to connect {upstreamModule.GetType().Name}" +
          $" # {upstreamModule.ModuleID}.";
        throw new InvalidOperationException(err);
      }

      if (upstreamModule is IOutModule module)
      {
        if (module.Out != null)
        {
          var err =
            $"Upstream {module.GetType().Name} #{module.ModuleID} already has {module.Out.GetType().Name}" +
            $" #{module.Out.ModuleID} connected to its output. Disconnect before attempting to connect {downstreamModule.GetType().Name}" +
            $" # {downstreamModule.ModuleID}.";
          throw new InvalidOperationException(err);
        }
        // An occupied single downstream input is checked before this point. The upstream side is
        // written before the downstream list checks, so if one of those throws, the upstream link stays in place.
        module.Out = downstreamModule;
      }
      else if (upstreamModule is IOutModules outModuleList)
      {
        // A repeated output link is detected by ModuleID, not by reference, so a distinct object
        // with the same ID is refused as well.
        var existingLink = outModuleList.Outs.FirstOrDefault(m => m.ModuleID == downstreamModule.ModuleID);
        if (existingLink != null)
        {
          var err =
            $"Upstream {outModuleList.GetType().Name} #{outModuleList.ModuleID} already has {downstreamModule.GetType().Name}" +
            $" #{downstreamModule.ModuleID} connected to its output.";  
          throw new InvalidOperationException(err);
        }
        outModuleList.Outs.Add(downstreamModule);
      }

      if (downstreamModule is IInModule inModule)
      {
        // An occupied input was refused at the top, before the upstream side was written.
        inModule.In = upstreamModule;
      }
      else if (downstreamModule is IInModules inModuleList)
      {
        var existingLink = inModuleList.Ins.FirstOrDefault(m => m.ModuleID == downstreamModule.ModuleID);
        if (existingLink != null)
        {
          var err =
            $"Downstream {inModuleList.GetType().Name} #{inModuleList.ModuleID} already has {upstreamModule.GetType().Name}" +
            $" #{upstreamModule.ModuleID} connected to its input.";
          throw new InvalidOperationException(err);
        }

        if (downstreamModule is AVProcessor && upstreamModule is AudioProcessorSource)
        {
          // Don't allow more than one source for AVProcessor
          //
          var existingSource = inModuleList.Ins.FirstOrDefault(m => m is AudioProcessorSource);
          if (existingSource != null)
          {
            var err =
              $"Downstream {inModuleList.GetType().Name} #{inModuleList.ModuleID} already has AudioProcessorSource" +
              $" #{existingSource.ModuleID} connected to its input - ony one allowed.";
            throw new InvalidOperationException(err);
          }
        }
        
        inModuleList.Ins.Add(upstreamModule);
      }
    }

    /// <summary>
    /// The upstream side is cleared before the downstream side is checked. If the downstream check
    /// throws, the upstream link has already been removed. A single Out must be the very same
    /// object, while list removal uses the list's Remove on Outs/Ins.
    /// </summary>
    public void Disconnect(IModule upstreamModule, IModule downstreamModule)
    {
      ThrowIfFrozen();

      ValidateConnectionModules(upstreamModule, downstreamModule);

      if (upstreamModule is IOutModule module)
      {
        if (!ReferenceEquals(module.Out, downstreamModule))
        {
          throw new InvalidOperationException($"{downstreamModule.GetType().Name} #{downstreamModule.ModuleID} isn't connected to the output of {upstreamModule.GetType().Name} #{upstreamModule.ModuleID}");
        }
        module.Out = null;
      }
      else if (upstreamModule is IOutModules outModuleList)
      {
        if (!outModuleList.Outs.Remove(downstreamModule))
        {
          throw new InvalidOperationException($"{downstreamModule.GetType().Name} #{downstreamModule.ModuleID} isn't connected to the output of {upstreamModule.GetType().Name} #{upstreamModule.ModuleID}");
        }
      }

      if (downstreamModule is IInModule inModule)
      {
        if (!ReferenceEquals(inModule.In, upstreamModule))
        {
          throw new InvalidOperationException($"{upstreamModule.GetType().Name} #{upstreamModule.ModuleID} isn't connected to the input of {downstreamModule.GetType().Name} #{downstreamModule.ModuleID}");
        }
        inModule.In = null;
      }
      else if (downstreamModule is IInModules inModuleList)
      {
        if (!inModuleList.Ins.Remove(upstreamModule))
        {
          throw new InvalidOperationException($"{upstreamModule.GetType().Name} #{upstreamModule.ModuleID} isn't connected to the input of {downstreamModule.GetType().Name} #{downstreamModule.ModuleID}");
        }
      }
    }

    /// <summary>
    /// The module must be in Modules by reference. All of its links are removed through Disconnect,
    /// so each one is cleared on both ends before the module leaves the list.
    /// </summary>
    public void DisconnectAndRemove(IModule module)
    {
      ThrowIfFrozen();

      if (module == null) throw new ArgumentNullException(nameof(module));

      if (!IsModuleReferencedInModuleList(module))
      {
        throw new ArgumentException($"{module.GetType().Name} #{module.ModuleID} isn't part of the pipeline's module list");
      }
      
      if (module is IInModule tomodule && tomodule.In != null)
      {
        Disconnect(tomodule.In, module);
      }
      else if (module is IInModules ModuleList)
      {                
        // The links are copied first, because Disconnect removes entries from this same Ins list,
        // and changing a List during foreach throws.
        var links = new List<IModule>(ModuleList.Ins);
        foreach (var m in links)
        {
          Disconnect(m, module);
        }
      }

      if (module is IOutModule fromModule && fromModule.Out != null)
      {
        Disconnect(module, fromModule.Out);
      }
      else if (module is IOutModules fromModuleList)  // Check Next modules             
      {
        var links = new List<IModule>(fromModuleList.Outs);
        foreach (var m in links)
        {
          Disconnect(module, m);
        }
      }

      Modules.Remove(module);
    }
    
    /// <summary>
    /// Frozen pipelines hold marker links rather than live modules, so every editing method calls
    /// this first.
    /// </summary>
    protected void ThrowIfFrozen()
    {
      if (IsFrozen)
      {
        throw new Exception("Pipeline is frozen.");
      }
    }

    /// <summary>
    /// Checks run in order: arguments are not null, both modules belong to this pipeline by
    /// reference, upstream has some output interface, downstream has some input interface, and each
    /// end's CanConnect accepts the other end's runtime type.
    /// </summary>
    protected void ValidateConnectionModules(IModule upstreamModule, IModule downstreamModule)
    {
      if (upstreamModule == null) throw new ArgumentNullException(nameof(upstreamModule));
      if (downstreamModule == null) throw new ArgumentNullException(nameof(downstreamModule));

      if (!IsModuleReferencedInModuleList(upstreamModule))
      {
        throw new InvalidOperationException($"{upstreamModule.GetType().Name} #{upstreamModule.ModuleID} isn't part of the pipeline's module list");
      }

      if (!IsModuleReferencedInModuleList(downstreamModule))
      {
        throw new ArgumentException($"{downstreamModule.GetType().Name} #{downstreamModule.ModuleID} isn't part of the pipeline's module list");
      }
      
      if (!(upstreamModule is IOutModule) && !(upstreamModule is IOutModules))
      {
        throw new ArgumentException($"{upstreamModule.GetType().Name} #{upstreamModule.ModuleID} has no output" +
                                    $" - upstream modules must have at least one possible output connection", nameof(upstreamModule));
      }

      if (!(downstreamModule is IInModule) && !(downstreamModule is IInModules))
      {
        throw new ArgumentException($"{downstreamModule.GetType().Name} #{downstreamModule.ModuleID} has no input" +
                                    $" - downstream modules must have at least one possible input connection",  nameof(upstreamModule));
      }

      if (!downstreamModule.CanConnect(ModuleEndpoint.In, upstreamModule.GetType()))
      {
        throw new ArgumentException($"{downstreamModule.GetType().Name} #{downstreamModule.ModuleID}" +
                                    $" doesn't accept {upstreamModule.GetType().Name} #{upstreamModule.ModuleID} at its input", nameof(upstreamModule));  
      }

      if (!upstreamModule.CanConnect(ModuleEndpoint.Out, downstreamModule.GetType()))
      {
        throw new ArgumentException($"{upstreamModule.GetType().Name} #{upstreamModule.ModuleID}" +
                                    $" doesn't accept {downstreamModule.GetType().Name} #{downstreamModule.ModuleID} at its output", nameof(downstreamModule));    
      }
    }
    
    #endregion

    /// <summary>
    /// Uses reference identity rather than Equals, so an equal clone that is not in the list is
    /// reported as absent.
    /// </summary>
    public bool IsModuleReferencedInModuleList(IModule module)
    {
      foreach (var m in Modules)
      {
        if (ReferenceEquals(m, module))
        {
          return true;
        }
      }

      return false;
    }

    #region Deep cloning

    /// <summary>
    /// The clone's modules come from the enumerable FreezeForSerialization, which copies each
    /// source link onto its clone and then swaps it for a marker. The clone's own link lists are
    /// replaced by new lists, so the source's links stay as they were. dest.IsFrozen is set to true
    /// first because UnfreezeFromSerialization returns early otherwise. Unfreezing then resolves
    /// the markers by ID to dest's own cloned modules.
    /// </summary>
    protected static void DeepClone(PipelineBase src, PipelineBase dest)
    {
      dest.IsFrozen = true;
      dest.Modules = src.Modules.FreezeForSerialization().ToList();
      
      if (!src.IsFrozen)
      {
        dest.UnfreezeFromSerialization();
      }
    }
    
    #endregion

    #region Removal of unused modules

    /// <summary>
    /// Unneeded entries are gathered first and removed afterwards, because removing during foreach
    /// would throw. For example, links [A,B,C] with required IDs {A,C} end up as [A,C].
    /// </summary>
    protected static void RemoveUnrequiredLinks(List<IModule> linkCollection, HashSet<Guid> requiredModuleIDs)
    {
      var unneededLinks = new List<IModule>();
      foreach (var l in linkCollection)
      {
        if (!requiredModuleIDs.Contains(l.ModuleID))
        {
          unneededLinks.Add(l);
        }
      }

      foreach (var l in unneededLinks)
      {
        linkCollection.Remove(l);
      }
    }

    #endregion
  }
}
