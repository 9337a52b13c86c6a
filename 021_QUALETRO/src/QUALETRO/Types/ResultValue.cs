/*
 * Outcome codes: negative values are successes with a caveat, zero is plain success, and positive
 * values are failures.
 */
namespace QUALETRO.Types
{
    public enum ResultValue : int
    {
        /// <summary>
        /// Every negative member begins with Success, so a test for value &lt;= 0 treats each of
        /// them as success.
        /// </summary>
        SuccessSelectedNetworkInterfaceUnavailable = -6,
        SuccessInputDisabled = -5,
        SuccessAudioInputIncompatible = -4,
        SuccessNetworkShareUnavailable = -3,
        SuccessNoInput = -2,
        SuccessNoChange = -1,
        Success = 0,
        /// <summary>
        /// Values 1 to 15 are general failures numbered without gaps.
        /// </summary>
        AggregatedFailure = 1,
        InvalidParameters = 2,
        NullParameter = 3,
        LookupFailed = 4,
        InternalNullData = 5,
        SerializationError = 6,
        LowLevelFailed = 7,
        OperationFailed = 8,
        OperationInvalid = 9,
        NoInputSignal = 10,
        FormatNotSupported = 11,
        InternalDataIncorrect = 12,
        ResourceUnavailable = 13,
        LowLevelTimeout = 14,
        OperationCanceled = 15,
        /// <summary>
        /// Failures jump to 4000 for authentication and web service errors, then to 5000 for
        /// remoting, credentials, RS232 setup and pipeline rules.
        /// </summary>
        AuthenticationFailed = 4000,
        WebProtocolError = 4001,
        WebServiceCallFailed = 4002,
        WebServiceCallTimedOut = 4003,
        AuthenticationPermissionDenied = 4004,
        RecorderAuthenticationPermissionDenied = 4005,
        RecorderAuthenticationFailed = 4006,
        RecorderOperationFailed = 4007,
        ProxyAuthenticationFailed = 4008,
        WebServiceCallCanceled = 4009,
        RemotingInitFailed = 5000,
        RemotingFailed = 5001,
        Garvevik1CredentialsNotFound = 5002,
        SV2CredentialsNotFound = 5003,
        WebResponseEmpty = 5004,
        RS232ConfigFileOpenParseError = 5005,
        RS232ConfigFileInvalid = 5006,
        RS232NetworkSetupFailed = 5007,
        RS232SerialPortOpenFailure = 5008,
        RS232SerialPortConfigureFailure = 5009,
        PipelineRuleViolationFailure = 5010
    }
}
