using System;
using Matrox.Utilities;
using ProtoBuf;

namespace Garvevik.Types
{
    /// <summary>
    /// Result of executing a method invocation on device.
    /// </summary>
    [Serializable]
    [ProtoContract]
    [ProtoInclude(1, typeof(DeviceResult))]
    public class Result : IDeepCloneable
    {
        #region Fields

        /// <summary>
        /// This is the backing field for Value; it is kept separate because the setter also
        /// rewrites Details. Fields 2 to 5 sit beside ProtoInclude tag 1, which carries
        /// DeviceResult, so a new member needs a number other than 1 to 5.
        /// </summary>
        ResultValue resultValue;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value">Function result value</param>
        /// <param name="source">Result source</param>
        public Result(ResultValue value, ResultSource source)
        {
            // Setting Value here also sets Details to the enum's name. Constructors that take
            // details overwrite that text afterwards.
            this.Value = value;
            this.Source = source;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value">Function result value</param>
        /// <param name="source">Result source</param>
        /// <param name="innerResult">The <see cref="Result"/> that is encapsulated in this object.</param>
        public Result(ResultValue value, ResultSource source, Result innerResult)
            : this(value, source)
        {
            // InnerResult may be null, in which case ToString ends the cause chain at this result.
            this.InnerResult = innerResult;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value">Function result value</param>
        /// <param name="source">Result source</param>
        /// <param name="details">Other error Details</param>
        public Result(ResultValue value, ResultSource source, string details)
            : this(value, source)
        {
            // Details must be non-null and non-empty. Null throws ArgumentNullException and ""
            // throws ArgumentException. Callers with no text should use the two-argument
            // constructor, which keeps the enum name as Details.
            if (details == null)
            {
                throw new ArgumentNullException("message");
            }

            if (string.IsNullOrEmpty(details))
            {
                throw new ArgumentException("String can't be empty; supply messsage or use other constructor", "message");
            }

            // This must run after the chained constructor, whose Value assignment has already
            // written the enum name into Details.
            this.Details = details;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value">Function result value</param>
        /// <param name="source">Result source</param>
        /// <param name="details">Other error Details</param>
        /// <param name="innerResult">The <see cref="Result"/> that is encapsulated in this object.</param>
        public Result(ResultValue value, ResultSource source, string details, Result innerResult)
            : this(value, source, details)
        {
            this.InnerResult = innerResult;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Returns true if result is Success
        /// </summary>
        public bool IsSuccess
        {
            get
            {
                // Only this result's Value counts; a failing InnerResult does not make it false.
                return this.Value == ResultValue.Success;
            }
        }

        /// <summary>
        /// Function result value
        /// </summary>
        [ProtoMember(2)]
        public ResultValue Value
        {
            get
            {
                return this.resultValue;
            }

            set
            {
                // Every assignment of Value replaces Details with the enum's name, so wherever
                // both are assigned Details must come after Value. Example: after Value =
                // ResultValue.Success, Details reads "Success". protobuf-net writes Details (field
                // 5) after Value (field 2), so a deserialized Details replaces the setter's text.
                this.resultValue = value;
                this.Details = value.ToString();
            }
        }

        /// <summary>
        /// SDK or device that caused the problem
        /// </summary>
        [ProtoMember(3)]
        public ResultSource Source
        {
            get;
            set;
        }

        /// <summary>
        /// The <see cref="Result"/> that is encapsulated in this object.
        /// </summary>
        [ProtoMember(4)]
        public Result InnerResult
        {
            get;
            set;
        }

        /// <summary>
        /// Other error Details
        /// </summary>
        [ProtoMember(5)]
        public string Details
        {
            get;
            set;
        }

        #endregion Properties

        #region Operator Methods

        /// <summary>
        /// Converts result to bool
        /// </summary>
        /// <param name="result"></param>
        /// <returns>True if the value equals to ResultValue.Success</returns>
        public static implicit operator Boolean(Result result)
        {
            // result must not be null. IsSuccess is read directly, so a null throws instead of
            // converting to false. This conversion lets a Result stand as an if condition.
            return result.IsSuccess;
        }

        /// <summary>
        /// Converts result to ResultValue
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static implicit operator ResultValue(Result result)
        {
            // As with the bool conversion, a null result throws.
            return result.Value;
        }

        #endregion Operator Methods

        #region Methods

        /// <summary>
        /// Returns a <see cref="String"/> that contains information about the <see cref="Result"/> properties.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Subclasses add their text through AppendToString, so this method is the same at
            // every level.
            AppendToString(sb);
            if (InnerResult != null)
            {
                // This recurses down the InnerResult chain, adding one " => caused by" section per
                // level.
                sb.Append(Environment.NewLine).Append(" => caused by ").Append(InnerResult.ToString());
            }

            return sb.ToString();
        }

        #endregion Methods

        #region IDeepCloneable Members
        /// <summary>
        /// Make sure all the nested objects are cloned instead of simply copied.
        /// </summary>
        /// <returns></returns>
        public virtual object DeepClone()
        {
            // The two-argument constructor is used because Result has no parameterless one; the
            // protected overload then copies the fields.
            return this.DeepClone(new Result(this.Value, this.Source));
        }

        /// <summary>
        /// Make sure all nested objects are 'deep cloned' for a type.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected Result DeepClone(Result obj)
        {
            if (obj == null)
            { return null; }

            // Value is copied first because its setter rewrites Details. Details is copied after
            // it to restore the source text.
            obj.Value = this.Value;
            obj.Details = this.Details;
            obj.Source = this.Source;
            obj.InnerResult = this.InnerResult == null ? null : (Result)this.InnerResult.DeepClone();

            return obj;
        }
        #endregion IDeepCloneable Members

        #region Private methods

        /// <summary>
        /// This method is called by ToString to append dervied classes' stuffs.
        /// </summary>
        /// <param name="builder"></param>
        protected virtual void AppendToString(System.Text.StringBuilder builder)
        {
            // resultValue always holds the same value as Value. Example:
            // Result(ResultValue.Success, ResultSource.Uninitialized) prints "Success (from
            // Uninitialized): Success".
            builder.AppendFormat("{0} (from {1}): {2}", this.resultValue, Source, Details);
        }

        #endregion Private methods
    }

    /// <summary>
    /// Functions return status or error codes of type DeviceResult are
    /// composed of a return value that indicates the source of the exception (<see cref="DeviceResult"/>),
    /// and the <see cref="ResultSource"/>.In the case of a <see cref="ResultValue.ExceptionRaised"/>, the source of the exception is also returned.
    /// </summary>
    [Serializable]
    [ProtoContract]
    [ProtoInclude(1, typeof(LowLevelResult))]
    public class DeviceResult : Result
    {
        #region Constructors
        /// <summary>
        /// New instance
        /// </summary>
        public DeviceResult()
            : base(
                ResultValue.Success,
                ResultSource.Uninitialized)
        {
            // This constructor skips ValidateSerial, so it is the only DeviceResult constructor
            // that leaves SerialNumber empty. Value starts as Success and Source as Uninitialized.
            // DeepClone relies on it and then overwrites the serial.
            this.SerialNumber = string.Empty;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceSerialNumber">Device Serial Number</param>
        /// <param name="value">Function result value</param>
        /// <param name="source">Indicator for the where the returned value came from</param>
        public DeviceResult(string deviceSerialNumber, ResultValue value, ResultSource source)
            : base(value, source)
        {
            // The serial is checked in every constructor that takes one: it must be non-null and
            // non-empty.
            ValidateSerial(deviceSerialNumber);
            this.SerialNumber = deviceSerialNumber;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceSerialNumber">Device Serial Number</param>
        /// <param name="value">Function result value</param>
        /// <param name="source">SDK or device that caused the problem</param>
        /// <param name="innerResult">The <see cref="Result"/> that is encapsulated in this object.</param>
        public DeviceResult(string deviceSerialNumber, ResultValue value, ResultSource source, Result innerResult)
            : base(value, source, innerResult)
        {
            ValidateSerial(deviceSerialNumber);
            this.SerialNumber = deviceSerialNumber;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceSerialNumber">Device Serial Number</param>
        /// <param name="value">Function result value</param>
        /// <param name="source">SDK or device that caused the problem</param>
        /// <param name="details">Error Details</param>
        public DeviceResult(string deviceSerialNumber, ResultValue value, ResultSource source, string details)
            : base(value, source, details)
        {
            ValidateSerial(deviceSerialNumber);
            this.SerialNumber = deviceSerialNumber;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceSerialNumber">Device Serial Number</param>
        /// <param name="value">Function result value</param>
        /// <param name="source">SDK or device that caused the problem</param>
        /// <param name="details">Error Details</param>
        /// <param name="innerResult">The <see cref="Result"/> that is encapsulated in this object.</param>
        public DeviceResult(string deviceSerialNumber, ResultValue value, ResultSource source, string details, Result innerResult)
            : base(value, source, details, innerResult)
        {
            ValidateSerial(deviceSerialNumber);
            this.SerialNumber = deviceSerialNumber;
        }
        #endregion Constructors

        /// <summary>
        /// Device related
        /// </summary>
        [ProtoMember(2)]
        public string SerialNumber
        {
            get;
            set;
        }


        #region IDeepCloneable Members
        /// <summary>
        /// Make sure all the nested objects are cloned instead of simply copied.
        /// </summary>
        /// <returns></returns>
        public override object DeepClone()
        {
            return this.DeepClone(new DeviceResult());
        }

        /// <summary>
        /// Make sure all nested objects are 'deep cloned' for a type.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected DeviceResult DeepClone(DeviceResult obj)
        {
            if (obj == null)
            { return null; }

            // This resolves to Result's overload, which copies Value, Details and Source before
            // the serial is added.
            base.DeepClone(obj);
            obj.SerialNumber = this.SerialNumber;

            return obj;
        }
        #endregion IDeepCloneable Members

        #region Private methods
        protected override void AppendToString(System.Text.StringBuilder builder)
        {
            // The serial goes in front of the base text. Example: serial "S1" with Success and
            // Uninitialized prints "S1: Success (from Uninitialized): Success".
            builder.AppendFormat("{0}: ", this.SerialNumber);
            base.AppendToString(builder);
        }

        private static void ValidateSerial(string serialNumber)
        {
            // Null is tested first so that it gets ArgumentNullException. The IsNullOrEmpty test
            // below then only catches "".
            if (serialNumber == null)
            {
                throw new ArgumentNullException("serialNumber");
            }

            if (string.IsNullOrEmpty(serialNumber))
            {
                throw new ArgumentException("String can't be empty", "serialNumber");
            }
        }
        #endregion Private methods
    }

    /// <summary>
    /// Functions return status or error codes of type DeviceResult are
    /// composed of a return value that indicates the source of the exception (<see cref="DeviceResult"/>),
    /// and the <see cref="ResultSource"/>.In the case of a <see cref="ResultValue.ExceptionRaised"/>, the source of the exception is also returned.
    /// </summary>
    [Serializable]
    [ProtoContract]
    [ProtoInclude(1, typeof(LowLevelStreamResult))]
    public class LowLevelResult : DeviceResult
    {
        #region Constructors
        /// <summary>
        /// Default Constructor
        /// </summary>
        public LowLevelResult()
        {
            // This chains to the parameterless DeviceResult constructor, so Value is Success and
            // the serial is empty. DeepClone uses this constructor.
            this.Error = LowLevelErrorCode.Success;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceSerialNumber">Device Serial Number</param>
        /// <param name="errorCode">Low-level error code</param>
        /// <param name="source">SDK or device that caused the problem</param>
        public LowLevelResult(string deviceSerialNumber, LowLevelErrorCode errorCode, ResultSource source)
            : base(deviceSerialNumber, errorCode == LowLevelErrorCode.Success ? ResultValue.Success : ResultValue.LowLevelError, source)
        {
            // The base call derives Value from errorCode. LowLevelErrorCode.Success maps to
            // ResultValue.Success; any other code maps to ResultValue.LowLevelError.
            this.Error = errorCode;
            // Details becomes "Value: Error" in place of the enum name. Example:
            // LowLevelErrorCode.Success gives "Success: Success". Invariant culture keeps the text
            // the same whatever the thread culture.
            this.Details = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}: {1}", this.Value, this.Error);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceSerialNumber">Device Serial Number</param>
        /// <param name="errorCode">Low-level error code</param>
        /// <param name="source">SDK or device that caused the problem</param>
        /// <param name="innerResult">The <see cref="Result"/> that is encapsulated in this object.</param>
        public LowLevelResult(string deviceSerialNumber, LowLevelErrorCode errorCode, ResultSource source, Result innerResult)
            : base(deviceSerialNumber, errorCode == LowLevelErrorCode.Success ? ResultValue.Success : ResultValue.LowLevelError, source, innerResult)
        {
            // Value is derived the same way, and Details is rebuilt as "Value: Error".
            this.Error = errorCode;
            this.Details = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}: {1}", this.Value, this.Error);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceSerialNumber">Device Serial Number</param>
        /// <param name="errorCode">Low-level error code</param>
        /// <param name="source">SDK or device that caused the problem</param>
        /// <param name="details">Error Details</param>
        public LowLevelResult(string deviceSerialNumber, LowLevelErrorCode errorCode, ResultSource source, string details)
            : base(deviceSerialNumber, errorCode == LowLevelErrorCode.Success ? ResultValue.Success : ResultValue.LowLevelError, source, details)
        {
            // Here the caller's details are kept, and only the error code is stored.
            this.Error = errorCode;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceSerialNumber">Device Serial Number</param>
        /// <param name="errorCode">Low-level error code</param>
        /// <param name="source">SDK or device that caused the problem</param>
        /// <param name="details">Error Details</param>
        /// <param name="innerResult">The <see cref="Result"/> that is encapsulated in this object.</param>
        public LowLevelResult(string deviceSerialNumber, LowLevelErrorCode errorCode, ResultSource source, string details, Result innerResult)
            : base(deviceSerialNumber, errorCode == LowLevelErrorCode.Success ? ResultValue.Success : ResultValue.LowLevelError, source, details, innerResult)
        {
            this.Error = errorCode;
        }

        #endregion Constructors

        /// <summary>
        /// Low-level error code (contains only a valid value when Value equals "LowLevel").
        /// </summary>
        [ProtoMember(2)]
        public LowLevelErrorCode Error
        {
            get;
            set;
        }

        #region IDeepCloneable Members
        /// <summary>
        /// Make sure all the nested objects are cloned instead of simply copied.
        /// </summary>
        /// <returns></returns>
        public override object DeepClone()
        {
            return this.DeepClone(new LowLevelResult());
        }

        /// <summary>
        /// Make sure all nested objects are 'deep cloned' for a type.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected LowLevelResult DeepClone(LowLevelResult obj)
        {
            if (obj == null)
            { return null; }

            // The DeviceResult and Result copies run first, so Value, Details, Source and the
            // serial are in place before Error.
            base.DeepClone(obj);

            obj.Error = this.Error;

            return obj;
        }
        #endregion IDeepCloneable Members

        #region Private methods
        protected override void AppendToString(System.Text.StringBuilder builder)
        {
            base.AppendToString(builder);
            // The code goes after the base text, as in "S1: LowLevelError (from <source>):
            // <details> (LowLevelErrorCode: <code>)".
            builder.AppendFormat(" (LowLevelErrorCode: {0})", this.Error);
        }
        #endregion Private methods
    }

    /// <summary>
    /// Functions return status or error codes of type DeviceResult are
    /// composed of a return value that indicates the source of the exception (<see cref="DeviceResult"/>),
    /// and the <see cref="ResultSource"/>.In the case of a <see cref="ResultValue.ExceptionRaised"/>, the source of the exception is also returned.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class LowLevelStreamResult : LowLevelResult
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public LowLevelStreamResult()
        {
            // Stream1 is the default. DeepClone uses this constructor and then copies the real
            // StreamId. Tag 1 is free at this level because no ProtoInclude is declared here.
            this.StreamId = DecodeStreamId.Stream1;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceSerialNumber">Device Serial Number</param>
        /// <param name="errorCode">Decoder's function low-level error code</param>
        /// <param name="source">SDK or device that caused the problem</param>
        /// <param name="streamId">StreamId that the low-level errorCode applies to</param>
        public LowLevelStreamResult(string deviceSerialNumber, LowLevelErrorCode errorCode, ResultSource source, DecodeStreamId streamId)
            : base(deviceSerialNumber, errorCode, source)
        {
            // streamId is stored as given. The base constructors have already derived Value and
            // Details from errorCode.
            this.StreamId = streamId;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceSerialNumber">Device Serial Number</param>
        /// <param name="errorCode">Decoder's function low-level error code</param>
        /// <param name="source">SDK or device that caused the problem</param>
        /// <param name="streamId">StreamId that the low-level errorCode applies to</param>
        /// <param name="innerResult">The <see cref="Result"/> that is encapsulated in this object.</param>
        public LowLevelStreamResult(string deviceSerialNumber, LowLevelErrorCode errorCode, ResultSource source, DecodeStreamId streamId, Result innerResult)
            : base(deviceSerialNumber, errorCode, source, innerResult)
        {
            this.StreamId = streamId;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceSerialNumber">Device Serial Number</param>
        /// <param name="errorCode">Decoder's function low-level error code</param>
        /// <param name="source">SDK or device that caused the problem</param>
        /// <param name="streamId">StreamId that the low-level errorCode applies to</param>
        /// <param name="details">Error Details</param>
        public LowLevelStreamResult(string deviceSerialNumber, LowLevelErrorCode errorCode, ResultSource source, DecodeStreamId streamId, string details)
            : base(deviceSerialNumber, errorCode, source, details)
        {
            this.StreamId = streamId;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceSerialNumber">Device Serial Number</param>
        /// <param name="errorCode">Decoder's function low-level error code</param>
        /// <param name="source">SDK or device that caused the problem</param>
        /// <param name="streamId">StreamId that the low-level errorCode applies to</param>
        /// <param name="details">Error Details</param>
        /// <param name="innerResult">The <see cref="Result"/> that is encapsulated in this object.</param>
        public LowLevelStreamResult(string deviceSerialNumber, LowLevelErrorCode errorCode, ResultSource source, DecodeStreamId streamId, string details, Result innerResult)
            : base(deviceSerialNumber, errorCode, source, details, innerResult)
        {
            this.StreamId = streamId;
        }

        #endregion Constructors

        /// <summary>
        /// StreamId that the Error applies to (contains only a valid value when Value state "LowLevel")
        /// </summary>
        [ProtoMember(1)]
        public DecodeStreamId StreamId
        {
            get;
            set;
        }

        #region IDeepCloneable Members
        /// <summary>
        /// Make sure all the nested objects are cloned instead of simply copied.
        /// </summary>
        /// <returns></returns>
        public override object DeepClone()
        {
            return this.DeepClone(new LowLevelStreamResult());
        }

        /// <summary>
        /// Make sure all nested objects are 'deep cloned' for a type.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected LowLevelStreamResult DeepClone(LowLevelStreamResult obj)
        {
            if (obj == null)
            { return null; }

            // The base chain copies Result, DeviceResult and LowLevelResult fields before
            // StreamId.
            base.DeepClone(obj);

            obj.StreamId = this.StreamId;

            return obj;
        }
        #endregion IDeepCloneable Members

        #region Private methods
        protected override void AppendToString(System.Text.StringBuilder builder)
        {
            base.AppendToString(builder);
            // This ends the text, as in "... (LowLevelErrorCode: <code>) for Stream1".
            builder.AppendFormat(" for {0}", this.StreamId);
        }
        #endregion Private methods
    }
}
