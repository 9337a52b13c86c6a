/*
 * Models a device audio/video pipeline as a list of linked modules and adds type tests, a
 * reduction step, a functional comparison, validation and deep cloning on top of PipelineBase.
 * ReducePipelineToMinimumFunctional follows each AVProcessor back through its processor sources to
 * their captures and forward through its encoders to their outputs. It keeps only modules on
 * complete paths, plus analog audio outputs that have an input, and prunes a deep clone down to
 * that set. IsFunctionnallyEquals reduces both pipelines this way, matches captures and analog
 * outputs by port index and settings, and then pairs processors through the private input, output
 * and encoder-output matchers. Validate runs the private Check methods in a fixed order, each
 * appending PipelineViolation entries to one shared list that is returned whole.
 */
namespace QUALETRO.Types
{
    using ServiceStack;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    /// Device Audio/Video processing pipeline configuration. See the Garvevik 6100 Series documentation (Garvevik 6100 Series.html), sections "Audio/video processing pipeline" and "Garvevik 6100 Series encoder devices pipeline".
    /// </summary>
    [DataContract]
    [ApiAttribute(Description = "Device Audio/Video processing pipeline configuration." +
                                " See the Garvevik 6100 Series documentation (Garvevik 6100 Series.html), sections \"Audio/video processing pipeline\"" +
                                " and \"Garvevik 6100 Series encoder devices pipeline\".")]
    public class Pipeline : PipelineBase, IDeepCloneable
    {
        #region Methods

        /// <summary>
        /// Determine whether the module is one of the types implementing IModuleCaptureType.
        /// </summary>
        ///
        /// <exception cref="ArgumentNullException">
        /// Thrown when one or more required arguments are null
        /// </exception>
        ///
        /// <param name="module">
        /// The module.
        /// </param>
        ///
        /// <returns>
        /// <b>true</b> if module is of type <see cref="VideoCapture"/>,
        /// <see cref="AudioCapture"/>,
        /// <see cref="AnalogAudioCapture"/>,
        /// <see cref="MicrophoneCapture"/> ;;
        /// otherwise <b>false</b>
        /// </returns>
        public static bool IsACaptureModule(IModule module)
        {
            // A null module is rejected up front; the is tests below would otherwise just return
            // false for it.
            if (module == null)
                throw new ArgumentNullException("module");

            // The is tests also accept subclasses of the listed types, so a module derived from
            // any of them counts as a capture too.
            return module is VideoCapture ||
                   module is AudioCapture ||
                   module is AnalogAudioCapture ||
                   module is MicrophoneCapture;
        }

        /// <summary>
        /// Determine whether the module is one of the types implementing IAudioCaptureStream.
        /// </summary>
        ///
        /// <exception cref="ArgumentNullException">
        /// Thrown when one or more required arguments are null
        /// </exception>
        ///
        /// <param name="module">
        /// The module.
        /// </param>
        ///
        /// <returns>
        /// <b>true</b> if module is of type <see cref="AudioCapture"/>,
        /// <see cref="AnalogAudioCapture"/> or <see cref="MicrophoneCapture"/>;
        /// otherwise <b>false</b>
        /// </returns>
        public static bool IsAnAudioCaptureModule(IModule module)
        {
            // Same null guard as the other type tests, thrown before any type test runs.
            if (module == null)
                throw new ArgumentNullException("module");

            // VideoCapture is the one capture type left out here, so a video capture yields false
            // while still passing IsACaptureModule.
            return module is AudioCapture ||
                   module is AnalogAudioCapture ||
                   module is MicrophoneCapture;
        }

        /// <summary>
        /// Determine whether the module is one of the types implementing IAnalogAudioCapture.
        /// </summary>
        ///
        /// <exception cref="ArgumentNullException">
        /// Thrown when one or more required arguments are null
        /// </exception>
        ///
        /// <param name="module">
        /// The module.
        /// </param>
        ///
        /// <returns>
        /// <b>true</b> if module is of type <see cref="AnalogAudioCapture"/> or <see cref="MicrophoneCapture"/>;
        /// otherwise <b>false</b>
        /// </returns>
        public static bool IsAnAnalogAudioCaptureModule(IModule module)
        {
            if (module == null)
                throw new ArgumentNullException("module");

            // Only the two analog kinds pass; a plain AudioCapture gives false here even though
            // IsAnAudioCaptureModule accepts it.
            return module is AnalogAudioCapture ||
                   module is MicrophoneCapture;
        }

        /// <summary>
        /// Determine whether the module is a Streamer.
        /// </summary>
        ///
        /// <exception cref="ArgumentNullException">
        /// Thrown when one or more required arguments are null
        /// </exception>
        ///
        /// <param name="module">
        /// The module.
        /// </param>
        ///
        /// <returns>
        /// <b>true</b> if module is a Streamer;
        /// otherwise <b>false</b>
        /// </returns>
        public static bool IsAStreamerModule(IModule module)
        {
            // Null is rejected before GetType is called on the module.
            if (module == null)
                throw new ArgumentNullException("module");

            var t = module.GetType();
            // Only a closed generic whose definition is exactly Streamer<> passes, such as
            // Streamer<RTPSettings>. A non-generic class deriving from some Streamer<T> is not a
            // constructed generic type and returns false, and the open definition itself fails
            // IsConstructedGenericType.
            return t.IsConstructedGenericType && t.GetGenericTypeDefinition() == typeof(Streamer<>);
        }

        /// <summary>
        /// Get the port index from the module.
        /// </summary>
        ///
        /// <exception cref="ArgumentException">
        /// Thrown when module is not a capture module
        /// </exception>
        ///
        /// <exception cref="ArgumentNullException">
        /// Thrown when one or more required arguments are null
        /// </exception>
        ///
        /// <param name="module">
        /// The module.
        /// </param>
        ///
        /// <returns>
        /// The capture port index (not Video Input Index) from the IModuleCaptureType interface.
        /// </returns>
        public static int GetCapturePortIndex(IModule module)
        {
            if (module == null)
                throw new ArgumentNullException("module");

            // Each as gives null when the module is not of that type; the chain below takes the
            // PortIndex of the first cast that succeeds, in the order video, audio, analog audio,
            // microphone.
            VideoCapture vidCapture = module as VideoCapture;
            AudioCapture audCapture = module as AudioCapture;
            AnalogAudioCapture analogAudCapture = module as AnalogAudioCapture;
            MicrophoneCapture micCapture = module as MicrophoneCapture;

            // The final -1 is the fallback when every cast failed, which the sign test below turns
            // into an exception.
            var index = (int)(vidCapture?.PortIndex ??
                              audCapture?.PortIndex ??
                              analogAudCapture?.PortIndex ??
                              micCapture?.PortIndex ??
                              -1);

            // Any negative result throws, which covers non-capture modules through the -1 fallback
            // and also a capture module whose own PortIndex is negative; the message names the
            // runtime type in both cases.
            if (index < 0)
                throw new ArgumentException(
                            string.Format("Passed-in module isn't a capture module but is of type {0}",
                                module.GetType().Name));

            // The value is the capture's own PortIndex, e.g. an AudioCapture with PortIndex 2
            // returns 2.
            return index;
        }

        /// <summary>
        /// Reduces pipeline to minimum functional, for other encoders to translate into configuration
        /// </summary>
        /// <param name="initialPipeline">The pipeline to reduce.</param>
        /// <param name="reducedPipeline">The reduced copy of the pipeline.</param>
        /// <returns>True means changes occured during reduction of the pipeline to a reduced pipeline. False means reduced pipeline is functionally the same than the original pipeline.</returns>
        public static bool ReducePipelineToMinimumFunctional(Pipeline initialPipeline, out Pipeline reducedPipeline)
        {
            // ThrowIfFrozen is called on the input pipeline; the reduced pipeline is a fresh clone
            // made further down.
            initialPipeline.ThrowIfFrozen();

            // Stays false on the early-return path where nothing is pruned; it is set to true only
            // once the copy has gone through the pruning block.
            bool reducedModpresent = false;

            // retrieve all processors
            var processors = from module
                                    in initialPipeline.Modules
                             where (module is Types.AVProcessor)
                             select module;

            // Collects the IDs of every module found on a complete path; modules in the copy are
            // later kept or dropped by membership in this set, so IDs rather than object
            // references decide what survives.
            HashSet<Guid> functionnalModules = new HashSet<Guid>();

            // iterate through processors
            foreach (var processor in processors)
            {
                // Each processor is judged on its own: srcs and dsts are filled from its links and
                // only merged into the functional set when both are non-empty, so a processor with
                // captures but no usable encoder, or the reverse, contributes nothing.
                var avproc = processor as Types.AVProcessor;

                // Find all source endpoint on the way in.
                List<Guid> srcs = new List<Guid>();

                // Find all destination endpoint/capture on the way out.
                List<Guid> dsts = new List<Guid>();

                // iterate through in links, to find capture modules
                foreach (var m in avproc.Ins)
                {
                    var videoSrc = m as Types.VideoProcessorSource;
                    // A VideoProcessorSource counts only when its In is a VideoCapture; both the
                    // source and its capture are recorded so neither is pruned.
                    if ((videoSrc != null) && (videoSrc.In as VideoCapture) != null)
                    {
                        srcs.Add(videoSrc.ModuleID);
                        srcs.Add(videoSrc.In.ModuleID);
                    }

                    // An AudioProcessorSource counts when its In is any of the three audio capture
                    // kinds; a source with a null or other In is skipped and, not being in the
                    // set, is removed from the copy unless reached elsewhere.
                    var audSrc = m as Types.AudioProcessorSource;
                    if (audSrc != null)
                    {
                        if ((audSrc.In is AudioCapture) ||
                            (audSrc.In is AnalogAudioCapture) ||
                            (audSrc.In is MicrophoneCapture))
                        {
                            srcs.Add(audSrc.ModuleID);
                            srcs.Add(audSrc.In.ModuleID);
                        }
                    }
                }

                // iterate through processor out links to find the encoders connected somewhere that we want
                foreach (var m in avproc.Outs)
                {
                    // Only Encoder outputs are followed; any other module linked from the
                    // processor's Outs is ignored here.
                    var encoderComponent = m as Types.Encoder;
                    if (encoderComponent != null)
                    {
                        // Find all modules within encoders that are conected to it and add them
                        IEnumerable<Guid> lejson = from module in encoderComponent.Outs select module.ModuleID;

                        // An encoder with an empty Outs adds neither itself nor anything else,
                        // e.g. an encoder feeding one Recorder adds the Recorder's ID and its own,
                        // while an encoder feeding nothing adds no IDs at all.
                        if (lejson.Count() > 0)
                        {
                            dsts.AddRange(lejson);
                            dsts.Add(encoderComponent.ModuleID);
                        }
                    }
                }

                // Add the captures, the processors, and the encoders to the list of functional modules
                if ((srcs.Count > 0) && (dsts.Count > 0))
                {
                    // Example: a processor with one VideoProcessorSource on a VideoCapture and one
                    // Encoder feeding a Recorder adds five IDs: the source, the capture, the
                    // Recorder, the Encoder and the processor itself.
                    functionnalModules.UnionWith(srcs);
                    functionnalModules.UnionWith(dsts);
                    functionnalModules.Add(avproc.ModuleID);
                }
            }

            // iterate through audio output
            {
                // Analog audio outputs are kept independently of any processor: an output with a
                // non-null In keeps itself and the module feeding it, while an output with no In
                // is left out.
                IEnumerable<IModule> outputs = initialPipeline.Modules.Where(m => m is Types.AnalogAudioOutput);
                foreach (var m in outputs)
                {
                    var outModule = m as Types.AnalogAudioOutput;
                    if (outModule.In != null)
                    {
                        functionnalModules.Add(outModule.ModuleID);
                        // The upstream module is added by ID even if it failed the processor-based
                        // tests above, so it is kept for the output's sake.
                        functionnalModules.Add(outModule.In.ModuleID);
                    }
                }
            }

            // Simple returning if nothing yet is optimized
            if (initialPipeline.Modules.Count == functionnalModules.Count)
            {
                // Only the counts are compared here, not the ID sets themselves; when they match,
                // the caller gets a plain deep clone and false. Example: five modules whose five
                // IDs were all collected.
                reducedPipeline = initialPipeline.DeepClone() as Pipeline;
                return reducedModpresent;
            }

            // Minimal optimization is performed on a copy of the input pipeline.
            {
                // Pruning is applied to a deep clone, so the caller's pipeline keeps all of its
                // modules and links; lookups below use the IDs gathered from the original.
                reducedPipeline = initialPipeline.DeepClone() as Pipeline;

                // Removals are collected first and applied after the loop, so the Modules
                // collection is not changed while it is being enumerated.
                List<IModule> toRemove = new List<IModule>();

                foreach (var m in reducedPipeline.Modules)
                {
                    // A kept module keeps only those links whose targets are also in the
                    // functional set, so surviving modules are detached from modules about to be
                    // removed.
                    if (functionnalModules.Contains(m.ModuleID))
                    {
                        var inMod = m as IInModule;
                        // A single In link to a dropped module is cleared to null; the kept module
                        // itself stays.
                        if ((inMod?.In != null) && !functionnalModules.Contains((inMod.In.ModuleID)))
                        {
                            // Remove links to modules that will get removed at this step
                            inMod.In = null;
                        }

                        var inMods = m as IInModules;
                        // A module with an Ins collection passes it, together with the same
                        // functional ID set, to RemoveUnrequiredLinks; single links are cleared
                        // directly in this loop.
                        if (inMods?.Ins != null)
                        {
                            RemoveUnrequiredLinks(inMods.Ins, functionnalModules);
                        }

                        var outMod = m as IOutModule;
                        // A single Out link is treated like the single In link above.
                        if ((outMod?.Out != null) && !functionnalModules.Contains((outMod.Out.ModuleID)))
                        {
                            // Remove links to modules that will get removed at this step
                            outMod.Out = null;
                        }

                        var outMods = m as IOutModules;
                        if (outMods?.Outs != null)
                        {
                            RemoveUnrequiredLinks(outMods.Outs, functionnalModules);
                        }
                    }
                    else
                    {
                        // Any module whose ID is not in the set, for instance an unconnected
                        // capture or a processor without an encoder, is scheduled for removal.
                        toRemove.Add(m);
                    }
                }

                foreach (var m in toRemove)
                {
                    reducedPipeline.Modules.Remove(m);
                }

                // True is returned whenever the counts differed, even if toRemove ended up empty
                // and only links were touched.
                reducedModpresent = true;
            }

            return reducedModpresent;
        }

        /// <inheritdoc />
        public List<PipelineViolation> Validate()
        {
            // Validation refuses to run on a frozen pipeline, before any check touches the
            // modules.
            ThrowIfFrozen();

            // All checks share this list and their bool results are ignored, so the list alone
            // reports the outcome; an empty list means no rule was broken.
            List<PipelineViolation> vRet = new List<PipelineViolation>();

            //
            // 1. Validate Pipeline Configuration
            //
            CheckUniqueModuleIDs(ref vRet);

            // Video captures and audio captures are checked in separate calls, so a VideoCapture
            // and an AudioCapture may share port 0, while an AudioCapture and a MicrophoneCapture
            // on the same port are reported.
            CheckUniqueCapturePorts(
                ref vRet,
                from m in Modules
                where (m is VideoCapture)
                select m);

            CheckUniqueCapturePorts(
                ref vRet,
                from m in Modules
                where ((m is AudioCapture) || (m is AnalogAudioCapture) || (m is MicrophoneCapture))
                select m);

            // Analog audio outputs form their own port group, separate from both capture groups.
            CheckUniqueOutputPorts(
                ref vRet,
                from m in Modules
                where (m is AnalogAudioOutput)
                select m);

            // Null module entries and null or null-containing Ins and Outs collections are
            // reported here; the later checks that walk these collections tolerate such cases
            // instead of failing on them.
            CheckNullModuleCollections(ref vRet);

            // Reports link targets that are not themselves listed in Modules.
            CheckAllModulesReferenced(ref vRet);

            // Reports links that the owning module's CanConnect refuses.
            CheckConnectionConstraints(ref vRet);

            // Processor checks follow: at least one input, at least one output, and inputs of the
            // right capture kinds.
            CheckProcessorsHaveSources(ref vRet);

            CheckProcessorsAreConnectedDownstream(ref vRet);

            CheckProcessorSourcesHaveInputs(ref vRet);

            // Encoders with no outputs are reported before the per-processor audio source limit is
            // checked.
            CheckEncodersHaveRecordersOrStreamers(ref vRet);

            // Skips a processor whose Ins is null, like the earlier checks;
            // NoNullModuleCollection is reported before this point.
            CheckProcessorsHaveNoMoreThanOneAudioProcessorSource(ref vRet);

            // Pixel format and recording option rules come last and look at settings rather than
            // links.
            CheckVideoCapturesUseValidPixelFormat(ref vRet);

            CheckRecordingOptionsConstraints(ref vRet);

            // Violations come back in the order the checks ran and, within a check, in module
            // order.
            return vRet;
        }

        /// <summary>
        /// Check whether two encoding pipelines are equivalent once both are reduced to their minimum functional form.
        /// </summary>
        /// <param name="other">The pipeline to compare with.</param>
        /// <returns><b>true</b> if both reduced pipelines are functionally equal; otherwise <b>false</b></returns>
        public bool IsFunctionnallyEquals(Pipeline other)
        {
            // ThrowIfFrozen is called on this pipeline before the null test; other reaches the
            // same call through the reduction below.
            ThrowIfFrozen();

            // Basic old-school check
            if (other == null)
            {
                // A null pipeline compares unequal rather than throwing.
                return false;
            }

            Pipeline reducedPipeOne, reducedPipeTwo;

            // Extract from both pipelines the minimal functional pipeline
            ReducePipelineToMinimumFunctional(this, out reducedPipeOne); // optimizes input comparison
            // Both sides are reduced first, so captures, processors and outputs that lie on no
            // complete path play no part; two pipelines that differ only by an unused capture do
            // not differ on that account.
            ReducePipelineToMinimumFunctional(other, out reducedPipeTwo); // optimizes reference comparison

            // Organize captures to compare them
            Dictionary<int, VideoCapture> reducedPipeVidCap1 = new Dictionary<int, VideoCapture>();
            // Captures of each kind are keyed by PortIndex so that pipeline one's capture on a
            // port is compared with pipeline two's capture on the same port, whatever their order
            // or IDs.
            Dictionary<int, VideoCapture> reducedPipeVidCap2 = new Dictionary<int, VideoCapture>();

            // These pairs are created just before the pass that fills them, one pass per capture
            // kind and one for analog outputs.
            Dictionary<int, AudioCapture> reducedPipeAudCap1, reducedPipeAudCap2;
            Dictionary<int, AnalogAudioCapture> reducedPipeAnalogAudCap1, reducedPipeAnalogAudCap2;
            Dictionary<int, MicrophoneCapture> reducedPipeMicAudCap1, reducedPipeMicAudCap2;

            Dictionary<int, AnalogAudioOutput> reducedPipeAudOut1, reducedPipeAudOut2;

            //
            // Get captures in reduced pipes
            //

            // Get all captures from the reduced pipeline one (VIDEO)
            var vidCaps = from module in reducedPipeOne.Modules
                          where module is VideoCapture
                          select module;

            // Dictionary.Add throws ArgumentException if a reduced pipeline holds two video
            // captures with the same PortIndex, so this comparison expects port uniqueness of the
            // kind Validate reports.
            foreach (var capture in vidCaps)
            {
                VideoCapture cap = capture as VideoCapture;

                // and stack away things we will compare to the ones from the reference pipe
                reducedPipeVidCap1.Add(cap.PortIndex, cap);
            }

            // Get all captures from the reduced pipeline two (VIDEO)
            vidCaps = from module in reducedPipeTwo.Modules
                      where module is VideoCapture
                      select module;

            foreach (var capture in vidCaps)
            {
                VideoCapture cap = capture as VideoCapture;

                // and stack away things we will compare to the ones from the reference pipe
                reducedPipeVidCap2.Add(cap.PortIndex, cap);
            }

            // Compare captures between both reduced pipelines
            foreach (var eachCapture in reducedPipeVidCap1)
            {
                var captureFromSinglePipeOne = eachCapture.Value;

                // Only ports from pipeline one are looked up; a port present only in pipeline two
                // does not fail this loop.
                if (!reducedPipeVidCap2.TryGetValue(eachCapture.Key, out VideoCapture captureFromSinglePipeTwo))
                {
                    return false;
                }
                else
                {
                    // Settings are compared with their type's != operator; a mismatch on any
                    // shared port ends the comparison at once.
                    if (captureFromSinglePipeTwo.Settings != captureFromSinglePipeOne.Settings)
                    {
                        return false;
                    }
                }
            }

            // The same port-keyed pass is repeated for AudioCapture, then AnalogAudioCapture, then
            // MicrophoneCapture, each kind with its own dictionary pair.
            reducedPipeAudCap1 = new Dictionary<int, AudioCapture>();
            reducedPipeAudCap2 = new Dictionary<int, AudioCapture>();

            // Get all captures from the reduced pipeline one (AUDIO)
            var audCaps = from module in reducedPipeOne.Modules
                          where module is AudioCapture
                          select module;

            foreach (var capture in audCaps)
            {
                AudioCapture cap = capture as AudioCapture;

                // and stack away things we will compare to the ones from the reference pipe
                reducedPipeAudCap1.Add(cap.PortIndex, cap);
            }

            // Get all captures from the reduced pipeline two (AUDIO)
            audCaps = from module in reducedPipeTwo.Modules
                      where module is AudioCapture
                      select module;

            foreach (var capture in audCaps)
            {
                AudioCapture cap = capture as AudioCapture;

                // and stack away things we will compare to the ones from the reference pipe
                reducedPipeAudCap2.Add(cap.PortIndex, cap);
            }

            // Compare captures between both reduced pipelines
            foreach (var eachCapture in reducedPipeAudCap1)
            {
                var captureFromSinglePipeOne = eachCapture.Value;

                if (!reducedPipeAudCap2.TryGetValue(eachCapture.Key, out AudioCapture captureFromSinglePipeTwo))
                {
                    return false;
                }
                else
                {
                    if (captureFromSinglePipeTwo.Settings != captureFromSinglePipeOne.Settings)
                    {
                        return false;
                    }
                }
            }

            reducedPipeAnalogAudCap1 = new Dictionary<int, AnalogAudioCapture>();
            reducedPipeAnalogAudCap2 = new Dictionary<int, AnalogAudioCapture>();

            // Get all captures from the reduced pipeline one (analog AUDIO)
            var analogaudCaps = from module in reducedPipeOne.Modules
                                where module is AnalogAudioCapture
                                select module;

            foreach (var capture in analogaudCaps)
            {
                AnalogAudioCapture cap = capture as AnalogAudioCapture;

                // and stack away things we will compare to the ones from the reference pipe
                reducedPipeAnalogAudCap1.Add(cap.PortIndex, cap);
            }

            // Get all captures from the reduced pipeline two (analog AUDIO)
            analogaudCaps = from module in reducedPipeTwo.Modules
                            where module is AnalogAudioCapture
                            select module;

            foreach (var capture in analogaudCaps)
            {
                AnalogAudioCapture cap = capture as AnalogAudioCapture;

                // and stack away things we will compare to the ones from the reference pipe
                reducedPipeAnalogAudCap2.Add(cap.PortIndex, cap);
            }

            // Compare captures between both reduced pipelines
            foreach (var eachCapture in reducedPipeAnalogAudCap1)
            {
                var captureFromSinglePipeOne = eachCapture.Value;

                if (!reducedPipeAnalogAudCap2.TryGetValue(eachCapture.Key, out AnalogAudioCapture captureFromSinglePipeTwo))
                {
                    return false;
                }
                else
                {
                    if (captureFromSinglePipeTwo.Settings != captureFromSinglePipeOne.Settings)
                    {
                        return false;
                    }
                }
            }

            reducedPipeMicAudCap1 = new Dictionary<int, MicrophoneCapture>();
            reducedPipeMicAudCap2 = new Dictionary<int, MicrophoneCapture>();

            // Get all captures from the reduced pipeline one (microphone AUDIO)
            var micaudCaps = from module in reducedPipeOne.Modules
                             where module is MicrophoneCapture
                             select module;

            foreach (var capture in micaudCaps)
            {
                MicrophoneCapture cap = capture as MicrophoneCapture;

                // and stack away things we will compare to the ones from the reference pipe
                reducedPipeMicAudCap1.Add(cap.PortIndex, cap);
            }

            // Get all captures from the reduced pipeline two (microphone AUDIO)
            micaudCaps = from module in reducedPipeTwo.Modules
                         where module is MicrophoneCapture
                         select module;

            foreach (var capture in micaudCaps)
            {
                MicrophoneCapture cap = capture as MicrophoneCapture;

                // and stack away things we will compare to the ones from the reference pipe
                reducedPipeMicAudCap2.Add(cap.PortIndex, cap);
            }

            // Compare captures between both reduced pipelines
            foreach (var eachCapture in reducedPipeMicAudCap1)
            {
                var captureFromSinglePipeOne = eachCapture.Value;

                if (!reducedPipeMicAudCap2.TryGetValue(eachCapture.Key, out MicrophoneCapture captureFromSinglePipeTwo))
                {
                    return false;
                }
                else
                {
                    if (captureFromSinglePipeTwo.Settings != captureFromSinglePipeOne.Settings)
                    {
                        return false;
                    }
                }
            }

            // Analog audio outputs are matched the same way, by PortIndex and then Settings.
            reducedPipeAudOut1 = new Dictionary<int, AnalogAudioOutput>();
            reducedPipeAudOut2 = new Dictionary<int, AnalogAudioOutput>();

            // Get all audio outputs from the reduced pipeline one (analog AUDIO)
            var audOuts = from module in reducedPipeOne.Modules
                          where module is AnalogAudioOutput
                          select module;

            foreach (var output in audOuts)
            {
                AnalogAudioOutput outu = output as AnalogAudioOutput;

                // and stack away things we will compare to the ones from the reference pipe
                reducedPipeAudOut1.Add(outu.PortIndex, outu);
            }

            // Get all audio outputs from the reduced pipeline two (analog AUDIO)
            audOuts = from module in reducedPipeTwo.Modules
                      where module is AnalogAudioOutput
                      select module;

            foreach (var capture in audOuts)
            {
                AnalogAudioOutput outu = capture as AnalogAudioOutput;

                // and stack away things we will compare to the ones from the reference pipe
                reducedPipeAudOut2.Add(outu.PortIndex, outu);
            }

            // Compare audio outputs between both reduced pipelines
            foreach (var eachOut in reducedPipeAudOut1)
            {
                var outFromSinglePipeOne = eachOut.Value;

                if (!reducedPipeAudOut2.TryGetValue(eachOut.Key, out AnalogAudioOutput outFromSinglePipeTwo))
                {
                    return false;
                }
                else
                {
                    if (outFromSinglePipeTwo.Settings != outFromSinglePipeOne.Settings)
                    {
                        return false;
                    }
                }
            }

            //
            // Analyse reduced pipes processors
            //
            // Get all AVprocessors from the reduced pipelines
            List<AVProcessor> reducedPipeOneProcessors = GetModulesOfType<AVProcessor>(reducedPipeOne.Modules);
            List<AVProcessor> reducedPipeTwoProcessors = GetModulesOfType<AVProcessor>(reducedPipeTwo.Modules);
            // IDs of pipeline-two processors already paired, so each can partner at most one
            // processor from pipeline one.
            HashSet<Guid> knownPairs = new HashSet<Guid>();

            //
            // An equal number of processors connected to the same modules with the same settings implies a match
            //
            foreach (var procSingle in reducedPipeOneProcessors)
            {
                // The first unpaired candidate with equal settings, matching outputs and matching
                // inputs is taken; the search does not backtrack to try another assignment.
                foreach (var procDouble in reducedPipeTwoProcessors)
                {
                    if (!knownPairs.Contains(procDouble.ModuleID) &&
                        procSingle.Settings == procDouble.Settings &&
                        AreProcessorOutputsFunctionallyEqual(procSingle.Outs, procDouble.Outs) &&
                        AreProcessorInputsFunctionallyEqual(procSingle.Ins, procDouble.Ins))
                    {
                        knownPairs.Add(procDouble.ModuleID); // can be found through non ordered progression in array
                        // break stops the search after the first partner, so one pipeline-one
                        // processor adds at most one ID.
                        break;
                    }
                }
            }

            // Checks that every processor in pipeline one found a partner and that pipeline two
            // has no extra processors left unmatched.
            return reducedPipeOneProcessors.Count == knownPairs.Count &&
                   reducedPipeTwoProcessors.Count == knownPairs.Count;
        }

        /// <inheritdoc />
        public object DeepClone()
        {
            // A new Pipeline is filled by PipelineBase.DeepClone and returned as object, which is
            // why the reduction casts the result with as.
            var returnedPipeline = new Pipeline();
            PipelineBase.DeepClone(this, returnedPipeline);
            return returnedPipeline;
        }

        /// <summary>
        /// Are two AV processor inputs equal
        /// </summary>
        /// <param name="inputGroup1">The input group1.</param>
        /// <param name="inputGroup2">The input group2.</param>
        /// <returns><b>true</b> if every input of the first group has a matching input in the second group.</returns>
        private static bool AreProcessorInputsFunctionallyEqual(IEnumerable<IModule> inputGroup1, IEnumerable<IModule> inputGroup2)
        {
            // IDs of group-two sources already matched, so one source in group two cannot satisfy
            // two in group one.
            HashSet<Guid> knownPairs = new HashSet<Guid>();
            // Counts group-one sources that passed the shape checks and needed a partner; the
            // result compares this count with the pairs found.
            int encamt = 0;
            foreach (var processorSrc in inputGroup1)
            {
                var inMod = processorSrc as IInModule;

                // null
                if (inMod?.In == null)
                {
                    // Any group-one entry that is not an IInModule or has no upstream link makes
                    // the whole comparison false at once.
                    return false;
                }

                // dualInCap, dualInAudCap, dualInAnaCap and dualInMicCap are all the same
                // reference as inMod; only the casts applied to their In differ.
                var dualProcSrc = inMod as VideoProcessorSource;
                var dualInCap = inMod as IInModule;
                var dualAudProcSrc = inMod as AudioProcessorSource;
                var dualInAudCap = inMod as IInModule;
                var dualInAnaCap = inMod as IInModule;
                var dualInMicCap = inMod as IInModule;
                if (dualProcSrc != null)
                {
                    VideoCapture dualVidCap1 = dualInCap.In as VideoCapture;

                    // null
                    if (dualVidCap1 == null)
                    {
                        // A VideoProcessorSource fed by anything other than a VideoCapture fails
                        // the comparison outright.
                        return false;
                    }
                    encamt++;

                    // try seek equivalent in input 2
                    foreach (var secondInput in inputGroup2)
                    {
                        var secInMod = secondInput as IInModule;
                        // Group-two entries with no In, or already paired, are passed over without
                        // failing.
                        if (!knownPairs.Contains(secondInput.ModuleID) && secInMod?.In != null)
                        {
                            var dualSecProcSrc = secInMod as VideoProcessorSource;
                            VideoCapture dualVidCap2 = secInMod.In as VideoCapture;

                            if ((dualSecProcSrc != null) && dualVidCap2 != null)
                            {
                                // A pair needs the same capture port, equal capture settings and
                                // equal source settings; e.g. two sources on port 1 with identical
                                // settings pair, while the same sources on ports 1 and 2 do not.
                                if ((dualVidCap1.PortIndex == dualVidCap2.PortIndex) && (dualVidCap1.Settings == dualVidCap2.Settings) && (dualProcSrc.Settings == dualSecProcSrc.Settings))
                                {
                                    knownPairs.Add(secondInput.ModuleID);
                                    break;
                                }
                            }
                        }
                    }
                }
                else if (dualAudProcSrc != null)
                {
                    AudioCapture aCapMod1 = dualInAudCap.In as AudioCapture;
                    AnalogAudioCapture aCapMod1Ana = dualInAnaCap.In as AnalogAudioCapture;
                    MicrophoneCapture aCapMod1Mic = dualInMicCap.In as MicrophoneCapture;

                    // null
                    if ((aCapMod1 == null) && (aCapMod1Ana == null) && (aCapMod1Mic == null))
                    {
                        // An AudioProcessorSource must be fed by one of the three audio capture
                        // kinds, otherwise the comparison fails.
                        return false;
                    }
                    encamt++;

                    // try seek equivalent in input 2
                    foreach (var secondInput in inputGroup2)
                    {
                        var secInMod = secondInput as IInModule;
                        if (!knownPairs.Contains(secondInput.ModuleID) && secInMod?.In != null)
                        {
                            var dualSecAudProcSrc = secInMod as AudioProcessorSource;
                            AudioCapture aCapMod2 = secInMod.In as AudioCapture;
                            AnalogAudioCapture aCapMod2Ana = secInMod.In as AnalogAudioCapture;
                            MicrophoneCapture aCapMod2Mic = secInMod.In as MicrophoneCapture;

                            // Source settings must be equal before the captures are compared; each
                            // branch then needs the same capture kind on both sides, with equal
                            // port and settings.
                            if ((dualSecAudProcSrc != null) && (dualAudProcSrc.Settings == dualSecAudProcSrc.Settings))
                            {
                                if ((aCapMod1 != null) && (aCapMod2 != null))
                                {
                                    if ((aCapMod1.PortIndex == aCapMod2.PortIndex) && (aCapMod1.Settings == aCapMod2.Settings))
                                    {
                                        knownPairs.Add(secondInput.ModuleID);
                                        break;
                                    }
                                }
                                else if ((aCapMod1Ana != null) && (aCapMod2Ana != null))
                                {
                                    if ((aCapMod1Ana.PortIndex == aCapMod2Ana.PortIndex) && (aCapMod1Ana.Settings == aCapMod2Ana.Settings))
                                    {
                                        knownPairs.Add(secondInput.ModuleID);
                                        break;
                                    }
                                }
                                else if ((aCapMod1Mic != null) && (aCapMod2Mic != null))
                                {
                                    if ((aCapMod1Mic.PortIndex == aCapMod2Mic.PortIndex) && (aCapMod1Mic.Settings == aCapMod2Mic.Settings))
                                    {
                                        knownPairs.Add(secondInput.ModuleID);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Any input that is neither a video nor an audio processor source ends the
                    // comparison with false.
                    return false;
                }
            }

            // Only group one drives the count. Example: group one has a video source and an audio
            // source, group two the same two plus one more; both group-one sources pair,
            // knownPairs holds 2, encamt is 2, and the result is true.
            return knownPairs.Count == encamt;
        }

        /// <summary>
        /// Are two AV processor outputs equal
        /// </summary>
        /// <param name="outputGroup1">The output group1.</param>
        /// <param name="outputGroup2">The output group2.</param>
        /// <returns><b>true</b> if the matched encoders of the second group count as many as the first group.</returns>
        private static bool AreProcessorOutputsFunctionallyEqual(IEnumerable<IModule> outputGroup1, IEnumerable<IModule> outputGroup2)
        {
            // Collects the IDs of group-two encoders that matched some group-one output.
            HashSet<Guid> knownPairs = new HashSet<Guid>();
            int encamt = 0;
            foreach (var encoder in outputGroup1)
            {
                // Every group-one output raises encamt, including outputs that are not Encoder and
                // so can never add a pair.
                encamt++;
                // try seek equivalent in input 2
                foreach (var secondOutput in outputGroup2)
                {
                    if (!knownPairs.Contains(secondOutput.ModuleID))
                    {
                        // Runtime types must match exactly, so a subclass and its base type never
                        // pair.
                        if (encoder.GetType() == secondOutput.GetType())
                        {
                            if (encoder is Encoder)
                            {
                                var enc1 = (Encoder)encoder;
                                var enc2 = (Encoder)secondOutput;

                                // An encoder pair needs equal Settings and encoder outputs that
                                // match through AreEncoderOutputsFunctionallyEqual.
                                if ((enc1.Settings == enc2.Settings) &&
                                    AreEncoderOutputsFunctionallyEqual(enc1.Outs, enc2.Outs))
                                {
                                    // The inner loop has no break after a match, so one group-one
                                    // encoder can add several group-two IDs. Example: group one
                                    // has encoder E, group two has identical encoders F and G;
                                    // both IDs are added, knownPairs holds 2, encamt is 1, and the
                                    // result is false.
                                    knownPairs.Add(secondOutput.ModuleID);
                                }
                            }
                        }
                    }
                }
            }

            return knownPairs.Count == encamt;
        }

        /// <summary>
        /// Are two encoder outputs equal
        /// </summary>
        /// <param name="outputGroup1">The output group1.</param>
        /// <param name="outputGroup2">The output group2.</param>
        /// <returns><b>true</b> if every output of the first group has a matching output in the second group.</returns>
        private static bool AreEncoderOutputsFunctionallyEqual(IEnumerable<IModule> outputGroup1, IEnumerable<IModule> outputGroup2)
        {
            HashSet<Guid> knownPairs = new HashSet<Guid>();
            int encamt = 0;
            // Each group-one output adds at most one pair because of the breaks below, so any
            // unmatched output makes the final counts differ.
            foreach (var encoderO in outputGroup1)
            {
                encamt++;
                // try seek equivalent in input 2
                foreach (var secondOutput in outputGroup2)
                {
                    if (!knownPairs.Contains(secondOutput.ModuleID))
                    {
                        // Exact runtime types must agree before settings are compared.
                        if (encoderO.GetType() == secondOutput.GetType())
                        {
                            // Each listed Streamer<T> closed type and Recorder is cast to its
                            // concrete type so its Settings can be compared; on unequal settings
                            // continue moves on to the next group-two candidate.
                            if (encoderO.GetType() == typeof(Streamer<RTPSettings>))
                            {
                                var enc1 = (Streamer<RTPSettings>)encoderO;
                                var enc2 = (Streamer<RTPSettings>)secondOutput;

                                if (enc1.Settings != enc2.Settings) continue;
                                // A match records the group-two ID and break leaves the inner
                                // loop, so each group-one output claims at most one partner.
                                knownPairs.Add(enc2.ModuleID);
                                break;
                            }
                            else if (encoderO.GetType() == typeof(Streamer<RTMPSettings>))
                            {
                                var enc1 = (Streamer<RTMPSettings>)encoderO;
                                var enc2 = (Streamer<RTMPSettings>)secondOutput;

                                if (enc1.Settings != enc2.Settings) continue;
                                knownPairs.Add(enc2.ModuleID);
                                break;
                            }
                            else if (encoderO.GetType() == typeof(Streamer<RTSPSettings>))
                            {
                                var enc1 = (Streamer<RTSPSettings>)encoderO;
                                var enc2 = (Streamer<RTSPSettings>)secondOutput;

                                if (enc1.Settings != enc2.Settings) continue;
                                knownPairs.Add(enc2.ModuleID);
                                break;
                            }
                            else if (encoderO.GetType() == typeof(Streamer<MPEG2TSSettings>))
                            {
                                var enc1 = (Streamer<MPEG2TSSettings>)encoderO;
                                var enc2 = (Streamer<MPEG2TSSettings>)secondOutput;

                                if (enc1.Settings != enc2.Settings) continue;
                                knownPairs.Add(enc2.ModuleID);
                                break;
                            }
                            else if (encoderO.GetType() == typeof(Streamer<SRTSettings>))
                            {
                                var enc1 = (Streamer<SRTSettings>)encoderO;
                                var enc2 = (Streamer<SRTSettings>)secondOutput;

                                if (enc1.Settings != enc2.Settings) continue;
                                knownPairs.Add(enc2.ModuleID);
                                break;
                            }
                            else if (encoderO.GetType() == typeof(Streamer<HLSSettings>))
                            {
                                var enc1 = (Streamer<HLSSettings>)encoderO;
                                var enc2 = (Streamer<HLSSettings>)secondOutput;

                                if (enc1.Settings != enc2.Settings) continue;
                                knownPairs.Add(enc2.ModuleID);
                                break;
                            }
                            else if (encoderO.GetType() == typeof(Recorder))
                            {
                                var enc1 = (Recorder)encoderO;
                                var enc2 = (Recorder)secondOutput;

                                // Recorder uses the positive test; on a mismatch the loop falls
                                // through to the next candidate, with the same effect as continue.
                                if (enc1.Settings == enc2.Settings)
                                {
                                    knownPairs.Add(enc2.ModuleID);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Example: group one holding an RTP streamer and a Recorder, group two holding a
            // Recorder and an RTP streamer with equal settings, pair regardless of order and give
            // 2 == 2. An output type not listed above is counted but never paired.
            return knownPairs.Count == encamt;
        }

        /// <summary>
        /// Reports every module ID that occurs more than once, one violation per ID; null entries
        /// are skipped here and reported by CheckNullModuleCollections.
        /// </summary>
        private bool CheckUniqueModuleIDs(ref List<PipelineViolation> violations)
        {
            bool rRet = true;
            var idToModule = new Dictionary<Guid, IModule>();
            var idToViolation = new Dictionary<Guid, PipelineViolation>();

            foreach (var m in from p in Modules where p != null select p)
            {
                IModule tmp;
                // The first module with an ID is stored; later modules with the same ID trigger
                // the violation.
                if (idToModule.TryGetValue(m.ModuleID, out tmp))
                {
                    // Violation condition detected ..
                    rRet = false;
                    PipelineViolation conditionalViolation;

                    // The violation for an ID is created on its second occurrence with the first
                    // module's ID, and every further duplicate appends its own. Example: three
                    // modules sharing ID G give one violation whose ModuleIDs are G, G, G.
                    if (!idToViolation.TryGetValue(m.ModuleID, out conditionalViolation)) // If we found the first occurence for this given ID ..
                    {
                        conditionalViolation = new PipelineViolation(PipelineRule.UniqueModuleID);
                        conditionalViolation.ModuleIDs.Add(tmp.ModuleID);
                        violations.Add(conditionalViolation);
                        idToViolation.Add(m.ModuleID, conditionalViolation);
                    }
                    conditionalViolation.ModuleIDs.Add(m.ModuleID);
                }
                else
                {
                    idToModule.Add(m.ModuleID, m);
                }
            }

            return rRet;
        }

        /// <summary>
        /// Every link target found through In, Ins, Out or Outs must be listed in Modules according
        /// to IsModuleReferencedInModuleList; each missing target is reported with its own ID once
        /// per link, so a target reached from two modules yields two violations.
        /// </summary>
        private bool CheckAllModulesReferenced(ref List<PipelineViolation> violations)
        {
            bool rRet = true;

            // Null entries pass through because each as yields null for them.
            foreach (IModule module in Modules)
            {
                {
                    var singInput = module as IInModule;
                    if (singInput != null)
                    {
                        if ((singInput.In != null) && !IsModuleReferencedInModuleList(singInput.In))
                        {
                            rRet = false;
                            violations.Add(new PipelineViolation(PipelineRule.AllModulesReferenced, singInput.In.ModuleID));
                        }
                    }
                }

                {
                    var mulInputs = module as IInModules;
                    if (mulInputs != null)
                    {
                        if (mulInputs.Ins != null)
                        {
                            foreach (IModule link in mulInputs.Ins)
                            {
                                if ((link != null) && !IsModuleReferencedInModuleList(link))
                                {
                                    rRet = false;
                                    violations.Add(new PipelineViolation(PipelineRule.AllModulesReferenced, link.ModuleID));
                                }
                            }
                        }
                    }
                }

                {
                    var singOutput = module as IOutModule;
                    if (singOutput != null)
                    {
                        if ((singOutput.Out != null) && !IsModuleReferencedInModuleList(singOutput.Out))
                        {
                            rRet = false;
                            violations.Add(new PipelineViolation(PipelineRule.AllModulesReferenced, singOutput.Out.ModuleID));
                        }
                    }
                }

                {
                    var mulOutputs = module as IOutModules;
                    if (mulOutputs != null)
                    {
                        if (mulOutputs.Outs != null)
                        {
                            foreach (IModule link in mulOutputs.Outs)
                            {
                                if ((link != null) && !IsModuleReferencedInModuleList(link))
                                {
                                    rRet = false;
                                    violations.Add(new PipelineViolation(PipelineRule.AllModulesReferenced, link.ModuleID));
                                }
                            }
                        }
                    }
                }
            }

            return rRet;
        }

        /// <summary>
        /// Checks port uniqueness within the single group of captures the caller passes in.
        /// </summary>
        private bool CheckUniqueCapturePorts(ref List<PipelineViolation> violations, IEnumerable<IModule> captureModules)
        {
            bool rRet = true;
            var idToViolation = new Dictionary<int, PipelineViolation>();
            var portToModule = new Dictionary<int, IModule>();

            foreach (var m in captureModules)
            {
                VideoCapture vcapture = m as VideoCapture;
                AudioCapture acapture = m as AudioCapture;
                AnalogAudioCapture analogACapture = m as AnalogAudioCapture;
                MicrophoneCapture micACapture = m as MicrophoneCapture;

                // The port comes from the first cast that succeeds; anything else gives -1 and is
                // skipped by the sign test, as is a capture with a negative port.
                var port = vcapture?.PortIndex ??
                          acapture?.PortIndex ??
                          analogACapture?.PortIndex ??
                          micACapture?.PortIndex ??
                          -1;

                if (port >= 0)
                {
                    IModule tmp;
                    if (portToModule.TryGetValue(port, out tmp))
                    {
                        rRet = false;
                        PipelineViolation v;
                        // Same per-key pattern as for module IDs, keyed on port: e.g. two audio
                        // captures on port 3 give one UniqueCapturePort violation listing both
                        // IDs.
                        if (!idToViolation.TryGetValue(port, out v))
                        {
                            v = new PipelineViolation(PipelineRule.UniqueCapturePort);
                            v.ModuleIDs.Add(tmp.ModuleID);
                            violations.Add(v);
                            idToViolation.Add(port, v);
                        }
                        v.ModuleIDs.Add(m.ModuleID);
                    }
                    else
                    {
                        portToModule.Add(port, m);
                    }
                }
            }

            return rRet;
        }

        /// <summary>
        /// Same logic for AnalogAudioOutput ports, with duplicates also reported under
        /// PipelineRule.UniqueCapturePort.
        /// </summary>
        private bool CheckUniqueOutputPorts(ref List<PipelineViolation> violations, IEnumerable<IModule> modules)
        {
            bool rRet = true;
            var idToViolation = new Dictionary<int, PipelineViolation>();
            var portToModule = new Dictionary<int, IModule>();

            foreach (var m in modules)
            {
                AnalogAudioOutput analogAOutput = m as AnalogAudioOutput;
                var port = analogAOutput?.PortIndex ?? -1;

                if (port >= 0)
                {
                    IModule tmp;
                    if (portToModule.TryGetValue(port, out tmp))
                    {
                        rRet = false;
                        PipelineViolation v;
                        if (!idToViolation.TryGetValue(port, out v))
                        {
                            v = new PipelineViolation(PipelineRule.UniqueCapturePort);
                            v.ModuleIDs.Add(tmp.ModuleID);
                            violations.Add(v);
                            idToViolation.Add(port, v);
                        }
                        v.ModuleIDs.Add(m.ModuleID);
                    }
                    else
                    {
                        portToModule.Add(port, m);
                    }
                }
            }

            return rRet;
        }

        /// <summary>
        /// Reports null module entries, null Ins or Outs collections, and null entries inside them.
        /// </summary>
        private bool CheckNullModuleCollections(ref List<PipelineViolation> violations)
        {
            bool rRet = true;

            foreach (var module in Modules)
            {
                // Checking nulls
                if (module == null)
                {
                    // A null entry is reported with Guid.Empty since it has no ID; this case does
                    // not set rRet to false.
                    violations.Add(new PipelineViolation(PipelineRule.NoNullReferenceInModuleCollection, Guid.Empty));
                }

                // For a null module as yields null, so the collection checks below are skipped for
                // it.
                var ioModules = module as IInModules;
                if (ioModules != null)
                {
                    // A null Ins collection is one violation carrying the owning module's ID; a
                    // non-null one gets one violation per null entry.
                    if (ioModules.Ins == null)
                    {
                        rRet = false;
                        violations.Add(new PipelineViolation(PipelineRule.NoNullModuleCollection, module.ModuleID));
                    }
                    else
                    {
                        foreach (var link in ioModules.Ins)
                        {
                            if (link == null)
                            {
                                rRet = false;
                                violations.Add(new PipelineViolation(PipelineRule.NoNullReferenceInModuleCollection, module.ModuleID));
                            }
                        }
                    }
                }

                // Outs is handled the same way on its own, so a module with both collections can
                // be reported twice.
                var oioModules = module as IOutModules;
                if (oioModules != null)
                {
                    if (oioModules.Outs == null)
                    {
                        rRet = false;
                        violations.Add(new PipelineViolation(PipelineRule.NoNullModuleCollection, module.ModuleID));
                    }
                    else
                    {
                        foreach (var link in oioModules.Outs)
                        {
                            if (link == null)
                            {
                                rRet = false;
                                violations.Add(new PipelineViolation(PipelineRule.NoNullReferenceInModuleCollection, module.ModuleID));
                            }
                        }
                    }
                }
            }

            return rRet;
        }

        /// <summary>
        /// Each link is checked from the owning module's side: CanConnect is asked whether the
        /// linked module's runtime type may sit at that endpoint, and a refusal is reported with
        /// the linked module's ID.
        /// </summary>
        private bool CheckConnectionConstraints(ref List<PipelineViolation> violations)
        {
            bool rRet = true;
            foreach (var module in Modules)
            {
                {
                    var singInput = module as IInModule;
                    if (singInput != null)
                    {
                        if ((singInput.In != null) && !singInput.CanConnect(ModuleEndpoint.In, singInput.In.GetType()))
                        {
                            rRet = false;
                            violations.Add(new PipelineViolation(PipelineRule.RespectsConnectionConstraints, singInput.In.ModuleID));
                        }
                    }
                }

                {
                    var mulInputs = module as IInModules;
                    if (mulInputs != null)
                    {
                        if (mulInputs.Ins != null)
                        {
                            foreach (IModule link in mulInputs.Ins)
                            {
                                if ((link != null) && !mulInputs.CanConnect(ModuleEndpoint.In, link.GetType()))
                                {
                                    rRet = false;
                                    violations.Add(new PipelineViolation(PipelineRule.RespectsConnectionConstraints, link.ModuleID));
                                }
                            }
                        }
                    }
                }

                {
                    var singOutput = module as IOutModule;
                    if (singOutput != null)
                    {
                        if ((singOutput.Out != null) && !singOutput.CanConnect(ModuleEndpoint.Out, singOutput.Out.GetType()))
                        {
                            rRet = false;
                            violations.Add(new PipelineViolation(PipelineRule.RespectsConnectionConstraints, singOutput.Out.ModuleID));
                        }
                    }
                }

                {
                    var mulOutputs = module as IOutModules;
                    if (mulOutputs != null)
                    {
                        if (mulOutputs.Outs != null)
                        {
                            foreach (IModule link in mulOutputs.Outs)
                            {
                                if ((link != null) && !mulOutputs.CanConnect(ModuleEndpoint.Out, link.GetType()))
                                {
                                    rRet = false;
                                    violations.Add(new PipelineViolation(PipelineRule.RespectsConnectionConstraints, link.ModuleID));
                                }
                            }
                        }
                    }
                }
            }

            return rRet;
        }

        /// <summary>
        /// A processor whose Ins is null or empty is reported under NeedsAtLeastOneProcessorSource;
        /// only the count is looked at, not the kind of source.
        /// </summary>
        private bool CheckProcessorsHaveSources(ref List<PipelineViolation> violations)
        {
            bool rRet = true;

            foreach (var processor in from module in Modules where module is AVProcessor select module)
            {
                var p = processor as AVProcessor;
                if ((p.Ins?.Count ?? 0) == 0)
                {
                    rRet = false;
                    violations.Add(new PipelineViolation(PipelineRule.NeedsAtLeastOneProcessorSource, processor.ModuleID));
                }
            }

            return rRet;
        }

        private bool CheckProcessorSourcesHaveInputs(ref List<PipelineViolation> violations)
        {
            bool rRet = true;

            foreach (var processorSrc in from module in Modules where module is AudioProcessorSource || module is VideoProcessorSource select module)
            {
                var inMod = processorSrc as IInModule;
                if (inMod is AudioProcessorSource)
                {
                    // The is tests are false for a null In, so a source with no input is reported
                    // just like one fed by the wrong kind of module.
                    if (!(inMod.In is AudioCapture) && !(inMod.In is AnalogAudioCapture) && !(inMod.In is MicrophoneCapture))
                    {
                        rRet = false;
                        violations.Add(new PipelineViolation(PipelineRule.AudioProcessorSourceNeedsCapture, inMod.ModuleID));
                    }
                }
                else if (inMod is VideoProcessorSource)
                {
                    // A VideoProcessorSource must be fed by a VideoCapture, under its own rule.
                    if (!(inMod.In is VideoCapture))
                    {
                        rRet = false;
                        violations.Add(new PipelineViolation(PipelineRule.VideoProcessorSourceNeedsCapture, inMod.ModuleID));
                    }
                }
            }

            return rRet;
        }

        /// <summary>
        /// A processor whose Outs is null or empty is reported under NeedsEncoder; the types of the
        /// outputs are not examined.
        /// </summary>
        private bool CheckProcessorsAreConnectedDownstream(ref List<PipelineViolation> violations)
        {
            bool rRet = true;

            foreach (var processor in from module in Modules where module is AVProcessor select module)
            {
                var p = processor as AVProcessor;
                if ((p.Outs?.Count ?? 0) == 0)
                {
                    rRet = false;
                    violations.Add(new PipelineViolation(PipelineRule.NeedsEncoder, processor.ModuleID));
                }
            }

            return rRet;
        }

        /// <summary>
        /// An encoder with a null or empty Outs is reported; only the count matters, not whether
        /// its outputs are recorders or streamers.
        /// </summary>
        private bool CheckEncodersHaveRecordersOrStreamers(ref List<PipelineViolation> violations)
        {
            bool rRet = true;

            foreach (var e in from module in Modules where module is Encoder select module)
            {
                var encoder = e as Encoder;
                if ((encoder.Outs?.Count ?? 0) == 0)
                {
                    rRet = false;
                    violations.Add(new PipelineViolation(PipelineRule.NeedsRecorderOrStreamer, e.ModuleID));
                }
            }

            return rRet;
        }

        private bool CheckProcessorsHaveNoMoreThanOneAudioProcessorSource(ref List<PipelineViolation> violations)
        {
            bool rRet = true;

            foreach (var processor in from module in Modules where module is AVProcessor select module)
            {
                var p = processor as AVProcessor;
                if (p.Ins == null)
                    continue;
                // Example: a processor with two AudioProcessorSource inputs and one
                // VideoProcessorSource gives a count of 2 and one violation, while one audio
                // source with any number of video sources passes.
                if (p.Ins.Where(m => (m is AudioProcessorSource)).Count() > 1)
                {
                    rRet = false;
                    violations.Add(new PipelineViolation(PipelineRule.NoMoreThanOneAudioProcessorSource, processor.ModuleID));
                }
            }

            return rRet;
        }

        /// <summary>
        /// Captures whose Settings.PixelFormat is YUV400_8bits or YUV400_10bits are reported; every
        /// other format passes.
        /// </summary>
        private bool CheckVideoCapturesUseValidPixelFormat(ref List<PipelineViolation> violations)
        {
            bool rRet = true;

            foreach (var v in from module in Modules where module is VideoCapture select module)
            {
                VideoCapture vidCapture = v as VideoCapture;
                if (vidCapture.Settings.PixelFormat == PixelFormat.YUV400_8bits || vidCapture.Settings.PixelFormat == PixelFormat.YUV400_10bits)
                {
                    rRet = false;
                    violations.Add(new PipelineViolation(PipelineRule.VideoCapturePixelFormatAllowed, v.ModuleID));
                }
            }

            return rRet;
        }

        /// <summary>
        /// Checks each encoder's recorders against the encoder's own GOP settings.
        /// </summary>
        private bool CheckRecordingOptionsConstraints(ref List<PipelineViolation> violations)
        {
            bool rRet = true;

            foreach (var encoderMod in from module in Modules where module is Encoder select module)
            {
                var encoder = encoderMod as Encoder;
                // An encoder whose Outs is null is skipped; the null-collection check reports that
                // condition.
                if (encoder.Outs == null)
                    continue;
                // Only Recorder outputs are examined; streamers on the same encoder are ignored.
                foreach (var recMod in from module in encoder.Outs where module is Recorder select module)
                {
                    var rec = recMod as Recorder;
                    // The limit is strict: with Fmp4Requested true an IFrameInterval of 180 passes
                    // and 181 is reported. Each such Recorder adds one violation carrying the
                    // encoder's ID, so an encoder with two of them is reported twice.
                    if ((rec.Settings.Fmp4Requested == true)
                       && (encoder.Settings.Video.GOP.IFrameInterval > 180))
                    {
                        rRet = false;
                        violations.Add(new PipelineViolation(PipelineRule.IFrameIntervalTooHighForFmp4Option, encoderMod.ModuleID));
                    }
                }
            }

            return rRet;
        }

        #endregion
    }
}
