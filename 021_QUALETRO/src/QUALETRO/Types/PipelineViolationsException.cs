/*
 * Carries a set of pipeline violations with the standard exception message and inner exception.
 * Each constructor that takes violations copies them into a new array; the others set an empty
 * array. Violations is therefore never null after construction and can only be changed from inside
 * the class.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    [DataContract]
    public class PipelineViolationsException : Exception
    {
        public PipelineViolationsException()
        {
            // An empty array instead of null lets callers enumerate Violations without a null
            // check.
            Violations = new PipelineViolation[0];
        }

        public PipelineViolationsException(string message)
            : base(message)
        {
            Violations = new PipelineViolation[0];
        }

        public PipelineViolationsException(string message, Exception innerException)
            : base(message, innerException)
        {
            Violations = new PipelineViolation[0];
        }

        public PipelineViolationsException(IEnumerable<PipelineViolation> violations)
        {
            // Copying through List into an array takes a snapshot, so later changes to the
            // caller's collection do not show up here. A null argument throws
            // ArgumentNullException from the List constructor.
            Violations = new List<PipelineViolation>(violations).ToArray();
        }

        public PipelineViolationsException(string message, IEnumerable<PipelineViolation> violations)
            : base(message)
        {
            Violations = new List<PipelineViolation>(violations).ToArray();
        }

        public PipelineViolationsException(string message, Exception innerException, IEnumerable<PipelineViolation> violations)
            : base(message, innerException)
        {
            Violations = new List<PipelineViolation>(violations).ToArray();
        }

        #region Properties
        [DataMember]
        public IEnumerable<PipelineViolation> Violations { get; private set; }
        #endregion
    }
}
