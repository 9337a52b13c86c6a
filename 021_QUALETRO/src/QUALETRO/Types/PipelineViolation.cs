using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    /// <summary>
    /// Describes a violation of a pipeline rule and the modules involved
    /// </summary>
    [DataContract]
    public class PipelineViolation
    {
        /// <summary>
        /// Constructor for a violation with no relevant modules
        /// </summary>
        /// <param name="rule"></param>
        public PipelineViolation(PipelineRule rule)
        {
            Rule = rule;
            // ModuleIDs always starts as a list, even when empty, so ToString and callers never
            // meet null here.
            ModuleIDs = new List<Guid>();
        }

        /// <summary>
        /// Constructor for a violation and the module GUID that is relevant to it
        /// </summary>
        /// <param name="rule"></param>
        public PipelineViolation(PipelineRule rule, Guid moduleID)
        {
            Rule = rule;
            ModuleIDs = new List<Guid>();
            ModuleIDs.Add(moduleID);
        }

        /// <summary>
        /// Constructor for a violation and the module GUIDs that are relevant to it
        /// </summary>
        /// <param name="rule"></param>
        public PipelineViolation(PipelineRule rule, IEnumerable<Guid> modules)
        {
            Rule = rule;
            // Copies the sequence, so later changes to the caller's collection do not affect the
            // violation. A null sequence throws ArgumentNullException.
            ModuleIDs = new List<Guid>(modules);
        }

        /// <summary>
        /// Kind of rule in the pipeline that was violated
        /// </summary>
        [DataMember]
        public PipelineRule Rule { get; private set; }

        /// <summary>
        /// IDs of the modules relevant to the violation
        /// </summary>
        [DataMember]
        public List<Guid> ModuleIDs { get; private set; }

        /// <summary>
        /// Formats the Pipeline Violation
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // An empty list prints as an empty string after "ModuleIDs:".
            string moduleIDs = string.Join<Guid>(", ",ModuleIDs);

            // The doubled braces produce literal braces in the output.
            return string.Format("PipelineViolation: {{PipelineRule: {0} ModuleIDs: {1}}}", Rule, moduleIDs);
        }
    }
}
