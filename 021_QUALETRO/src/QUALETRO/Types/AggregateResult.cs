using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using ServiceStack;

namespace QUALETRO.Types
{
	/// <summary>
	/// A result status with related collection of detailed results. 
	/// This allows more information to be added about the operation.
	/// </summary>
	[DataContract]
	[Api(Description="A result status with related collection of detailed results. This allows more information to be added about the operation.")]
	public class AggregateResult : Result
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="Result"/> class.
        /// </summary>
        /// <param name="result">Result.</param>
        public AggregateResult(Result result)
        {
			// A single result becomes the only entry of the stack, and its Value and Details are
			// copied onto this aggregate.
			Results = new Stack<Result> ();

			Results.Push (result);

            // base members
			Value = result.Value;
            Details = result.Details;
			// With one entry this recomputes Value as Success or AggregatedFailure, so a specific
			// failure value from the wrapped result is replaced by AggregatedFailure.
			DetermineSuccess ();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Result"/> class.
        /// </summary>
		public AggregateResult(IEnumerable<Result> results)
        {
			// creates a deep copy of the results
			Results = new Stack<Result> (results);

			// short circuit
			if (Results.Count == 1)
			{
				// With exactly one result its Value is kept as it is and Details are not built;
				// with zero or several, Value becomes Success or AggregatedFailure. An empty
				// collection counts as all success.
				Value = Results.Peek ().Value;
				return;
			}

			// DetermineSuccess has to run before CreateDetails, which only writes Details when
			// some result has failed.
			DetermineSuccess ();
			CreateDetails ();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Result"/> class.
        /// </summary>
		public AggregateResult(Result result, IEnumerable<Result> results) : base(result)
        {
			// The Stack constructor pushes items in enumeration order, so the last item of results
			// is on top until result is pushed over it; enumeration then returns result first.
			Results = new Stack<Result>(results);
			Results.Push (result);
			// Value is recomputed from every entry, so it overrides the value copied by the base
			// constructor.
			DetermineSuccess ();
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="AggregateResult"/> class with a default result.
		/// </summary>
		public AggregateResult()
		{
			Results = new Stack<Result> ();
			// The default aggregate holds a single default Result, which makes Results non-empty
			// from the start.
			Results.Push (new Result());
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Result"/> class.
		/// </summary>
		/// <param name="value">A value denoting the success or failure result type.</param>
		public AggregateResult(ResultValue value) : base(value)
		{
			Results = new Stack<Result> ();
			Results.Push (new Result(value));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Result"/> class with a result value and information about the result.
		/// </summary>
		/// <param name="value">A value denoting the success or failure result type.</param>
		/// <param name="source">The source of the result.</param>
		public AggregateResult(ResultValue value, string source) : base(value, source)
		{
			Results = new Stack<Result> ();
			Results.Push (new Result(value, source));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Result"/> class with a result value and information about the result.
		/// </summary>
		/// <param name="value">A value denoting the success or failure result type.</param>
		/// <param name="source">The source of the result.</param>
		/// <param name="details">Details about the result.</param>
		public AggregateResult(ResultValue value, string source, string details) : base(value, source, details)
		{
			Results = new Stack<Result> ();
			Results.Push (new Result(value, source, details));
		}

		/// <summary>
		/// A list of results.
		/// </summary>
		[DataMember]
        [ApiMember(Name = "Results", Description = "Aggregate collection of results.")]
        public Stack<Result> Results { get; private set; }

        /// <summary>
        /// Checks that all results are success.
        /// </summary>
        /// <returns><c>true</c>, if all results are success, <c>false</c> otherwise.</returns>
		public static bool AreAllSuccess(IEnumerable<Result> results)
        {
            // Stops at the first failure. Every entry must be non-null, because a null entry
            // throws when IsSuccess is read.
            foreach (var r in results)
            {
				if (!r.IsSuccess)
                    return false;
            }
            return true;
        }

        #region Public Methods
        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="QUALETRO.Types.AggregateResult"/>.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="QUALETRO.Types.AggregateResult"/>.</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (var r in Results)
                sb.AppendLine(r?.ToString() ?? "null result!");
            // Entries are printed from the top of the stack down, and the trailing newline that
            // AppendLine leaves is trimmed.
            return sb.ToString().TrimEnd(Environment.NewLine.ToCharArray());
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Determines the success.
        /// </summary>
        private void DetermineSuccess()
        {
			if (AreAllSuccess (Results))
				Value = ResultValue.Success;
			else
				Value = ResultValue.AggregatedFailure;
        }

        /// <summary>
        /// Creates the details.
        /// </summary>
        private void CreateDetails()
        {
			if (!AreAllSuccess (Results)) 
			{
				var sb = new StringBuilder ();
				foreach (var r in Results) 
				{
					// Only failed results that have non-blank details are gathered, one per line
					// and from the top of the stack down.
					if (!r.IsSuccess && !string.IsNullOrWhiteSpace (r.Details))
						sb.AppendLine (r.Details);
				}

				// Replaces any Details value set earlier, and can be an empty string when no
				// failed result has details.
				Details = sb.ToString ();
			}
        }
        #endregion
    }
}
