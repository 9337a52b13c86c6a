/*
 * Reports pipeline violations as a Result. Every constructor that accepts violations passes
 * PipelineRuleViolationFailure to the base class, along with the optional source and details. The
 * violations are copied into an array, and the parameterless constructor sets an empty array, so
 * Violations is never null after construction.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    [DataContract]
    public class PipelineViolationsResult : Result
    {
        public PipelineViolationsResult()
        {
            // The parameterless constructor uses the base class's default constructor rather than
            // PipelineRuleViolationFailure. Violations is set to an empty array so it is non-null.
            Violations = new PipelineViolation[0];
        }

        public PipelineViolationsResult(IEnumerable<PipelineViolation> violations)
            : base(ResultValue.PipelineRuleViolationFailure)
        {
            // Snapshots the sequence into a new array. A null argument throws
            // ArgumentNullException from the List constructor.
            Violations = new List<PipelineViolation>(violations).ToArray();
        }

        public PipelineViolationsResult(IEnumerable<PipelineViolation> violations, string source)
            : base(ResultValue.PipelineRuleViolationFailure, source)
        {
            Violations = new List<PipelineViolation>(violations).ToArray();
        }

        public PipelineViolationsResult(IEnumerable<PipelineViolation> violations, string source, string details)
            : base(ResultValue.PipelineRuleViolationFailure, source, details)
        {
            Violations = new List<PipelineViolation>(violations).ToArray();
        }

        #region Properties
        [DataMember]
        public IEnumerable<PipelineViolation> Violations { get; private set; }
        #endregion
    }
}
