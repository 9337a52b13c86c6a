/*
 * Describes problems found in a pipeline, each as a message plus the IDs of the modules involved,
 * and gathers a set of them into an ArgumentException. The exception message is a "Pipeline
 * violations:" header followed by one JSON line per violation. ToResponseStatus turns the
 * exception into a ServiceStack ResponseStatus with one error entry per violation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Text;
using ServiceStack;
using ServiceStack.Model;

namespace QUALETRO.Types.Decoder
{
    /// <summary>
    /// The violation issue, e.g.:
    /// "TextLineToVideoPanel1": "Only a VideoPanel module can be linked to a TextLine module." 
    /// </summary>
    [DataContract]
    [Api(Description = "Pipeline violation")]
    public class PipelineViolation
    {
        [DataMember(IsRequired = true)]
        [ApiMember(Name = nameof(Message), Description = "The violation message", IsRequired = true)]
        public string Message { get; set; }

        /// <summary>
        /// It starts as an empty list, so ToString prints "{}" when no IDs were added.
        /// </summary>
        [DataMember(IsRequired = true)]
        [ApiMember(Name = nameof(ModuleIDs), Description = "The collection of the modules linked to the violation", IsRequired = true)]
        public IEnumerable<Guid> ModuleIDs { get; set; } = new List<Guid>();

        /// <inheritdoc/>
        public override string ToString()
        {
            // For example, message "M" with two IDs gives "M: modules = {id1, id2}".
            return this.Message + ": " + "modules = {" + string.Join(", ", ModuleIDs) + "}";
        }
    }

    /// <summary>
    /// Pipeline violation exception.
    /// </summary>
    [Serializable]
    public class PipelineViolationsException : ArgumentException, IResponseStatusConvertible
    {
        /// <summary>
        /// The sequence is enumerated here to build the message and stored, and ToResponseStatus
        /// enumerates it again.
        /// </summary>
        public PipelineViolationsException(IEnumerable<PipelineViolation> violations) : base(string.Join(Environment.NewLine,
            new [] {"Pipeline violations:"}.Concat(violations.Select(p => p.ToSafeJson()))))
        {
            this.violations = violations;
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected PipelineViolationsException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// The serialization constructor does not assign this field, so an instance built that way
        /// keeps the empty list and reports no errors.
        /// </summary>
        private IEnumerable<PipelineViolation> violations = new List<PipelineViolation>();

        public ResponseStatus ToResponseStatus()
        {
            // ErrorCode is the exception's class name. Each violation becomes an error whose code
            // is its message and whose text is its ToString form.
            return new ResponseStatus
            {
                ErrorCode = GetType().Name,
                Message = Message,
                Errors = violations.Select(p => new ResponseError {ErrorCode = p.Message, Message = p.ToString()}).ToList()
            };
        }
    }

}
