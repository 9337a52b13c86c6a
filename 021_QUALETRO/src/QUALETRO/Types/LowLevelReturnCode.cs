/*
 * Status codes from low-level calls, numbered 0 to 44 without gaps, so any int in that range casts
 * to a named member.
 */
namespace QUALETRO.Types
{
    public enum LowLevelReturnCode : int
    {
        /// <summary>
        /// Ok is the only success value; every other member starts with Fail, so a nonzero code
        /// always means failure.
        /// </summary>
        Ok = 0,
        Fail = 1,
        FailBadParameter = 2,
        FailNotSupported = 3,
        FailMissingResource = 4,
        FailInvalidOperation = 5,
        FailNotImplemented = 6,
        FailNotEnoughMemory = 7,
        FailConnectionImpossible = 8,
        FailRecordingPathInvalid = 9,
        FailRecordingCannotWrite = 10,
        FailRecordingStorageFull = 11,
        FailInputPortNotAvailable = 12,
        FailOutputPortNotAvailable = 13,
        FailVideoModeChanged = 14,
        FailConnectionLost = 15,
        FailDeviceNotPresent = 16,
        FailDeviceUsed = 17,
        FailModulesNotOnSameSession = 18,
        FailNoVideoSignal = 19,
        FailInvalidFilePath = 20,
        FailModuleInvalid = 21,
        /// <summary>
        /// FailEnumerationEnded is nonzero like every failure, so code that treats any nonzero
        /// result as an error also stops when it reaches this code.
        /// </summary>
        FailEnumerationEnded = 22,
        FailPictureSizeTooLarge = 23,
        FailInvalidFileFormat = 24,
        FailNetServerCannotStart = 25,
        FailVoutMissingBandwidth = 26,
        FailCannotEnableVout = 27,
        FailInvalidModuleConnection = 28,
        FailAudioModeChanged = 29,
        FailNoAudioSignal = 30,
        FailCannotEnableAout = 31,
        FailInvalidModuleState = 32,
        FailMultiProcessSession = 33,
        FailUnsupportedFormat = 34,
        FailInvalidUserIo = 35,
        FailOutputPortDisabled = 36,
        FailSecureLink = 37,
        FailSecureSession = 38,
        FailCriticalDecoderEos = 39,
        FailNetworkTooSlow = 40,
        FailModuleNotEnabled = 41,
        FailHdcpContentViolation = 42,
        FailVinMissingBandwidth = 43,
        FailUnrecoverableCodecError = 44
    }
}
