using System;
using System.Runtime.Serialization;

using ServiceStack;

namespace QUALETRO.Types
{
  /// <summary>
  /// A result to store an operation status.
  /// </summary>
  [Serializable]
  [DataContract]
  [Api(Description="A result to store an operation status.")]
  public class Result
  {
    #region Constructors
    /// <summary>
    /// A parameterless constructor is kept for serializers. Value is left at the enum's zero value.
    /// </summary>
    public Result()
    {
    }

    /// <summary>
    /// Ctor that takes only the result value.
    /// </summary>
    public Result(ResultValue value)
    {
      this.Value = value;
    }

    /// <summary>
    /// Ctor that takes the result value and its source.
    /// </summary>
    public Result(ResultValue value, string source)
    {
      this.Value = value;
      this.Source = source;
    }


    /// <summary>
    /// Ctor that takes the result value, its source and additional information.
    /// </summary>
    public Result(ResultValue value, string source, string details)
      : this(value, source)
    {
      // A null argument and a blank argument raise different exceptions. Callers without details
      // should use the two-argument constructor.
      if (details == null)
      {
        throw new ArgumentNullException("details");
      }
      if (string.IsNullOrWhiteSpace(details))
      {
        throw new ArgumentException("String can't be empty; supply details or use other constructor", "details");
      }
      this.Details = details;
    }

    /// <summary>
    /// Ctor accepting another result as parameter.
    /// </summary>
    /// <param name="result"></param>
    public Result(Result result)
    {
      // Throws if result is null. The strings are shared, which is harmless because strings are
      // immutable.
      this.Value = result.Value;
      this.Source = result.Source;
      this.Details = result.Details;
    }

    #endregion

    #region Public members
    /// <summary>
    /// Gets a boolean value indicating whether or not the result is a success result.
    /// </summary>
    [DataMember]
    [ApiMember(Name="IsSuccess", Description="A boolean value indicating whether or not the operation was a success.")]
    public virtual bool IsSuccess
    {
      get 
      {
        // Success means a value of zero or below in the underlying integer. Any positive
        // ResultValue counts as a failure.
        return (int)this.Value <= 0;
      }
    }

    /// <summary>
    /// Gets or sets the name of the source that the result originates.
    /// </summary>
    [DataMember]
    [ApiMember(Name="Source", Description="The name of the source from which the result originates.")]
    public string Source { get; protected set; }

    /// <summary>
    /// Gets or sets the result value.
    /// </summary>
    [DataMember]
    [ApiMember(Name="Value", Description="The result value.")]
    [ApiAllowableValues("Value", typeof(ResultValue))]
    public ResultValue Value { get; protected set; }

    /// <summary>
    /// Gets or sets a detailed message describing the result.
    /// </summary>
    [DataMember]
    [ApiMember(Name="Details", Description = "A detailed message describing the result.")]
    public string Details { get; protected set; }

    #endregion

    #region Operators
    /// <summary>
    /// Convert a result to a boolean value.
    /// </summary>
    /// <param name="result"></param>
    /// <returns></returns>
    public static implicit operator bool(Result result)
    {
      // Lets a Result be tested directly in an if statement. A null Result throws
      // NullReferenceException here rather than converting to false.
      return result.IsSuccess;
    }

    /// <summary>
    /// Convert a Result to a ResultValue enum value.
    /// </summary>
    /// <param name="result"></param>
    /// <returns></returns>
    public static implicit operator ResultValue(Result result)   
    {
      return result.Value;
    }
    #endregion

    #region Overrides
    public override string ToString()
    {
      // Blank Source and Details are replaced with placeholder text, so the output always has all
      // three parts.
      return string.Format(
          "{0} (from {1}): {2}",
          this.Value,
          string.IsNullOrWhiteSpace(this.Source) ? "Unknown source" : this.Source,
          string.IsNullOrWhiteSpace(this.Details) ? "No details" : this.Details);
    }
    #endregion
  }
}
