/*
 * Helpers for a Pipeline of modules linked through Ins and Outs. They find its settings module,
 * prune modules with rules for video panels and port-paired local audio outputs, and run
 * validation. Validate runs a fixed list of checks that each append PipelineViolation entries to
 * one shared list, so a single call reports every problem found instead of stopping at the first.
 * Most checks skip null modules, because the first check already reports them once. The layout
 * check uses AreVideoModesEqual, which compares frame sizes exactly and frame rates with the ppm
 * tolerance from DoubleExtensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUALETRO.Types.Extensions;

namespace QUALETRO.Types.Decoder.Extensions
{
    public static class PipelineExtensions
    {
        #region Fields

        /// <summary>
        /// LocalAudioOut modules with PortIndex up to this value are paired with the LocalVideoOut
        /// of the same index. Modules with a higher index are treated as standalone.
        /// </summary>
        public const int MaxPairedLocalAudioPortIndex = 3;

        #endregion

        #region Public Methods

        public static PipelineSettings Settings(this Pipeline pipeline)
        {
            // Returns null when the pipeline has no PipelineSettings module.
            return pipeline.Modules.FirstOrDefault(p => p is PipelineSettings) as PipelineSettings;
        }

        public static void Prune(this Pipeline pipeline, Action<IModule> danglingModuleAction = null)
        {
            bool Validation(IModule f, ModuleEndpoint endPoint)
            {
                // Returns false only for the In endpoint of a VideoPanel or of an unpaired
                // LocalAudioOut (PortIndex above 3). Every other module and endpoint gets true.
                if (!(f is VideoPanel) && !(f is LocalAudioOut p && p.PortIndex > MaxPairedLocalAudioPortIndex)) return true;

                return endPoint != ModuleEndpoint.In;
            }

            pipeline.Prune(danglingModuleAction, Validation);

            // These queries are lazy, so they read pipeline.Modules as it stands after the general
            // prune above.
            var localAudioOutList = pipeline.Modules.Select(m => m as LocalAudioOut)
                .Where(p => p != null)
                .Where(p => p.PortIndex <= MaxPairedLocalAudioPortIndex);

            var localVideoOutList = pipeline.Modules.Select(m => m as LocalVideoOut)
                .Where(p => p != null);

            // A paired audio out is lonely when no LocalVideoOut shares its PortIndex. Example: an
            // audio out on port 2 with video outs only on ports 1 and 3. ToList takes a snapshot
            // so the loop below does not enumerate Modules lazily while PruneModule runs.
            var lonelyLocalAudioOutList = localAudioOutList.Where(localAudio =>
                    !localVideoOutList.Any(localVideo => localVideo.PortIndex == localAudio.PortIndex))
                .ToList();

            foreach (var module in lonelyLocalAudioOutList)
                pipeline.PruneModule(module, danglingModuleAction,
                    Validation, (m, d, v) =>
                    {
                        // For the lonely module itself, the callback is invoked and true is
                        // returned. Every other module visited falls back to the default
                        // predicate.
                        var shouldKeep = true;
                        if (module == m)
                        {
                            d?.Invoke(m);
                        }
                        else
                        {
                            shouldKeep = PipelineBaseExtensions.DefaultPruneModulePredicate(m, d, v);
                        }
                        return shouldKeep;
                    });
        }

        public static IEnumerable<PipelineViolation> Validate(this Pipeline pipeline)
        {
            // The list may come back empty. Checks run in this order, and none stops the others.
            var retVal = new List<PipelineViolation>();

            pipeline.CheckNullModuleCollections(retVal);
            pipeline.CheckUniqueModuleIDs(retVal);
            pipeline.CheckAllModulesReferenced(retVal);
            pipeline.CheckConnectionIntegrity(retVal);
            pipeline.CheckConnectionConstraints(retVal);
            pipeline.CheckLayoutViolations(retVal);
            pipeline.CheckPixelFormatViolations(retVal);

            return retVal;
        }

        public static void CheckNullModuleCollections(this Pipeline pipeline, List<PipelineViolation> violations)
        {
            // Any number of null entries produces a single violation with no module IDs.
            var hasNullModule = pipeline.Modules.Any(p => p == null);
            if (hasNullModule)
            {
                violations.Add(new PipelineViolation
                {
                    Message = "Pipeline contains null reference module (may be a deserialisation issue)"
                });
            }

            foreach (var module in pipeline.Modules.Where(p => p != null))
            {
                if (module is IInModules moduleWithIns)
                {
                    if (moduleWithIns.Ins == null)
                    {
                        violations.Add(new PipelineViolation
                        {
                            Message = "Module's Ins collection cannot be null",
                            ModuleIDs = new List<Guid> {module.ModuleID}
                        });
                    }
                }

                if (module is IOutModules moduleWithOuts)
                {
                    if (moduleWithOuts.Outs == null)
                    {
                        violations.Add(new PipelineViolation
                        {
                            Message = "Module's Outs collection cannot be null",
                            ModuleIDs = new List<Guid> {module.ModuleID}
                        });
                    }
                }
            }
        }

        public static void CheckUniqueModuleIDs(this Pipeline pipeline, List<PipelineViolation> violations)
        {
            var violationMap = new Dictionary<Guid, PipelineViolation>();

            foreach (var module in pipeline.Modules.Where(p => p != null))
            {
                // The first sight of an ID stores a null placeholder. The second sight replaces it
                // with a violation. Later sights find a non-null value and add nothing. So three
                // modules sharing one ID give exactly one violation.
                var violationFlag = true;
                if (!violationMap.ContainsKey(module.ModuleID))
                {
                    violationMap.Add(module.ModuleID, null);
                    violationFlag = false;
                }

                if (violationFlag && violationMap[module.ModuleID] == null)
                {
                    violationMap[module.ModuleID] = new PipelineViolation {
                        Message = "All modules part of a pipeline must have unique ModuleID properties",
                        ModuleIDs = new List<Guid> {module.ModuleID}
                    };
                }
            }
                
            // Only IDs that were seen more than once have a non-null value here.
            foreach (var emittedViolation in violationMap.Values.Where(p => p != null))
            {
                violations.Add(emittedViolation);
            }
        }

        public static void CheckAllModulesReferenced(this Pipeline pipeline, List<PipelineViolation> violations)
        {
            void EmitBadReferenceToModule(IModule badModuleRef, IModule refOrigin)
            {
                violations.Add(new PipelineViolation
                {
                    Message = "All modules referenced in the pipeline modules are listed in the pipeline module list",
                    ModuleIDs = new List<Guid> {badModuleRef.ModuleID, refOrigin.ModuleID}
                });
            }

            foreach (var module in pipeline.Modules.Where(p => p != null))
            {
                // A neighbour counts as listed when some non-null module in the pipeline has the
                // same ModuleID. The check compares IDs, not object identity.
                foreach (var inModule in module.Ins())
                {
                    // Null entries in the module list are skipped here.
                    var inModuleExists = pipeline.Modules.Any(p => p != null && p.ModuleID == inModule.ModuleID);

                    if (!inModuleExists)
                    {
                        EmitBadReferenceToModule(inModule, module);
                    }
                }

                foreach (var outModule in module.Outs())
                {
                    var outModuleExists = pipeline.Modules.Any(p => p != null && p.ModuleID == outModule.ModuleID);

                    if (!outModuleExists)
                    {
                        EmitBadReferenceToModule(outModule, module);
                    }
                }
            }
        }

        public static void CheckConnectionIntegrity(this Pipeline pipeline, List<PipelineViolation> violations)
        {
            void EmitBadConnection(IModule badModuleRef, IModule refOrigin)
            {
                violations.Add(new PipelineViolation
                {
                    Message = "A module connections must be reciprocal (in both directions)",
                    ModuleIDs = new List<Guid> { badModuleRef.ModuleID, refOrigin.ModuleID }
                });
            }

            foreach (var module in pipeline.Modules.Where(p => p != null))
            {
                var inModules = module.Ins();
                foreach (var inModule in inModules)
                {
                    // An in-link from A is valid only if A's Outs name this module by ID. A link
                    // recorded on one side only is reported once, from the side that holds it,
                    // with the neighbour's ID first.
                    var hasBadReference = !inModule.Outs().Any(p => p.ModuleID == module.ModuleID);

                    if (hasBadReference)
                    {
                        EmitBadConnection(inModule, module);
                    }
                }

                var outModules = module.Outs();
                foreach (var outModule in outModules)
                {
                    // Mirror of the in-side test: each out neighbour must list this module among
                    // its Ins.
                    var hasBadReference = !outModule.Ins().Any(p => p.ModuleID == module.ModuleID);

                    if (hasBadReference)
                    {
                        EmitBadConnection(outModule, module);
                    }
                }
            }
        }

        public static void CheckConnectionConstraints(this Pipeline pipeline, List<PipelineViolation> violations)
        {
            void EmitBadConnection(IModule badModuleRef, IModule refOrigin)
            {
                violations.Add(new PipelineViolation
                {
                    Message = "A module connections must respect the CanConnect constrainst",
                    ModuleIDs = new List<Guid> { badModuleRef.ModuleID, refOrigin.ModuleID }
                });
            }

            foreach (var module in pipeline.Modules.Where(p => p != null))
            {
                var inModules = module.Ins();
                foreach (var inModule in inModules)
                {
                    // CanConnect is asked only of the module that holds the link, using the
                    // neighbour's runtime type. The neighbour's own view is checked when the loop
                    // reaches that neighbour.
                    var hasBadReference = !module.CanConnect(ModuleEndpoint.In, inModule.GetType());

                    if (hasBadReference)
                    {
                        EmitBadConnection(inModule, module);
                    }
                }

                var outModules = module.Outs();
                foreach (var outModule in outModules)
                {
                    var hasBadReference = !module.CanConnect(ModuleEndpoint.Out, outModule.GetType());
                    if (hasBadReference)
                    {
                        EmitBadConnection(outModule, module);
                    }
                }
            }
        }
        #endregion

        #region Private Methods
        private static void CheckLayoutViolations(this Pipeline pipeline, IList<PipelineViolation> violations)
        {
            foreach (var multiScreenLayout in pipeline.Modules.Select(p => p as VideoLayout).Where(p => p != null))
            {
                var localVideoOuts = multiScreenLayout.Outs.Select(p => p as LocalVideoOut).Where(p => p != null);
                // Layouts driving zero or one LocalVideoOut are skipped. Skip(1).Any() is true
                // only when there are at least two.
                if (!localVideoOuts.Skip(1).Any()) continue;

                var explicitTimingLocalVideoOuts = localVideoOuts.Where(p => p.Settings.ModeOperation == VideoOutModeOperation.UseExplicitVideoParameters);
                var bannedTimingLocalVideoOuts = localVideoOuts.Where(p => p.Settings.ModeOperation != VideoOutModeOperation.UseExplicitVideoParameters);
                // All outputs that do not use explicit video parameters are reported together, in
                // one violation that starts with the layout ID.
                if (bannedTimingLocalVideoOuts.Any())
                {
                    violations.Add(new PipelineViolation
                    {
                        Message = "Multi-screen layout cannot be linked to a LocalVideoOut with an non-explicit video mode",
                        ModuleIDs = new List<Guid>(new[] {multiScreenLayout.ModuleID}
                            .Concat(bannedTimingLocalVideoOuts.Select(p => p.ModuleID)))
                    });
                }

                // The first explicit output sets the reference mode. If there is none,
                // badLocalVideoOuts below is empty, so the default value is never compared.
                var videoMode = explicitTimingLocalVideoOuts
                    .Select(p => p.Settings.ForcedVideoOutMode.VideoMode).FirstOrDefault();

                var badLocalVideoOuts =
                    explicitTimingLocalVideoOuts.Where(
                        p => !AreVideoModesEqual(p.Settings.ForcedVideoOutMode.VideoMode,
                            videoMode));

                // The reference output always matches itself, so only outputs that disagree with
                // it are listed after the layout ID.
                if (badLocalVideoOuts.Any())
                {
                    violations.Add(new PipelineViolation
                    {
                        Message = "Multi-screen layout all LocalVideoOut must share the same video mode",
                        ModuleIDs = new List<Guid>(new[] {multiScreenLayout.ModuleID}
                            .Concat(badLocalVideoOuts.Select(p => p.ModuleID)))
                    });
                }
            }
        }
        private static void CheckPixelFormatViolations(this Pipeline pipeline, List<PipelineViolation> violations)
        {
            // Loop through the modules to find LocalVideoOut instances
            foreach (IModule module in pipeline.Modules.Where(p => p != null))
            {
                // Verify if the module is a LocalVideoOut, and in forced mode
                if (module is LocalVideoOut)
                {
                    var localVideoOut = (LocalVideoOut)module;
                    // Pixel formats are checked only when an explicit pixel format is requested.
                    if (localVideoOut.Settings.PixelFormatModeOperation == PixelFormatModeOperation.UseExplicitPixelFormat)
                    {
                        // Verify if the pixel format in within the supported pixel formats
                        if (!Enum.IsDefined(typeof(PixelFormat), localVideoOut.Settings.ForcedVideoOutMode.PixelFormat))
                        {
                            violations.Add(new PipelineViolation
                            {
                                Message = $"The pixel format in invalid.",
                                ModuleIDs = new List<Guid> { module.ModuleID }
                            });
                        }

                        // Verify if the pixel format in within the black and white pixel format subset
                        else if (localVideoOut.Settings.ForcedVideoOutMode.PixelFormat switch
                        {
                            PixelFormat.YUV400_8bits => true,
                            PixelFormat.YUV400_10bits => true,
                            _ => false,
                        })
                        {
                            violations.Add(new PipelineViolation
                            {
                                Message = $"The pixel format 4:0:0 is not supported with a LocalVideoOut.",
                                ModuleIDs = new List<Guid> { module.ModuleID }
                            });
                        }
                    }
                }
            }
        }

        internal static bool AreVideoModesEqual(VideoMode left, VideoMode right)
        {
            // Frame sizes must be equal, and frame rates may differ by less than 250 ppm of the
            // larger rate. Example: 60 and 59.94 differ by 0.06 / 60 = 0.001, so they are not
            // equal, while 59.94 and 59.9401 are.
            return left.FrameSize == right.FrameSize &&
                   left.FrameRate.AsDouble().PpmCompare(right.FrameRate.AsDouble(), 0.00025);
        }
        #endregion
    }
}
