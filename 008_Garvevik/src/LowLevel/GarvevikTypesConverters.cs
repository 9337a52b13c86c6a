/*
 * Translates each GarvevikTypes.ReturnCode into the matching LowLevelErrorCode through one
 * extension method, called as code.ToLowLevelResultErrorCode(). Each case named in the switch maps
 * one to one, and any value it does not name collapses to the generic Fail code.
 */
using Garvevik.Types;

namespace Garvevik.LowLevel
{
    public static class GarvevikTypesConverters
    {
        /// <summary>
        /// The result depends only on the input value and no state is kept. A ReturnCode member
        /// added without a case here is silently reported as Fail.
        /// </summary>
        public static LowLevelErrorCode ToLowLevelResultErrorCode(this GarvevikTypes.ReturnCode code)
        {
            switch (code)
            {
                case GarvevikTypes.ReturnCode.Ok:
                    return LowLevelErrorCode.OK;
                case GarvevikTypes.ReturnCode.Fail:
                    return LowLevelErrorCode.Fail;
                case GarvevikTypes.ReturnCode.FailBadParameter:
                    return LowLevelErrorCode.FailBadParameter;
                case GarvevikTypes.ReturnCode.FailNotSupported:
                    return LowLevelErrorCode.FailNotSupported;
                case GarvevikTypes.ReturnCode.FailMissingResource:
                    return LowLevelErrorCode.FailMissingResource;
                case GarvevikTypes.ReturnCode.FailInvalidOperation:
                    return LowLevelErrorCode.FailInvalidOperation;
                case GarvevikTypes.ReturnCode.FailNotImplemented:
                    return LowLevelErrorCode.FailNotImplemented;
                case GarvevikTypes.ReturnCode.FailNotEnoughMemory:
                    return LowLevelErrorCode.FailNotEnoughMemory;
                // This target name and the three recording targets below drop the Fail prefix, so
                // matching the two enums by name would miss them. The switch pairs them
                // explicitly.
                case GarvevikTypes.ReturnCode.FailConnectionImpossible:
                    return LowLevelErrorCode.ConnectionImpossible;
                case GarvevikTypes.ReturnCode.GStreamerErrorOccurred:
                    return LowLevelErrorCode.GStreamerErrorOccurred;
                case GarvevikTypes.ReturnCode.FailAlreadyDecoding:
                    return LowLevelErrorCode.FailAlreadyDecoding;
                case GarvevikTypes.ReturnCode.FailInvalidCroppingParameters:
                    return LowLevelErrorCode.FailInvalidCroppingParameters;
                case GarvevikTypes.ReturnCode.FailOversizedVideoFrames:
                    return LowLevelErrorCode.FailOversizedVideoFrames;
                case GarvevikTypes.ReturnCode.FailExceedMaxFrameRate:
                    return LowLevelErrorCode.FailExceedMaxFrameRate;
                case GarvevikTypes.ReturnCode.FailExceedMaxPixelRate:
                    return LowLevelErrorCode.FailExceedMaxPixelRate;
                case GarvevikTypes.ReturnCode.FailRecordingPathInvalid:
                    return LowLevelErrorCode.RecordingPathInvalid;
                case GarvevikTypes.ReturnCode.FailRecordingCannotWrite:
                    // A write failure is always reported as a missing write permission, whatever
                    // its cause.
                    return LowLevelErrorCode.RecordingNoWritePermissions;
                case GarvevikTypes.ReturnCode.FailRecordingStorageFull:
                    return LowLevelErrorCode.RecordingStorageFull;
            }
            // Fallback for values with no case: for example, (GarvevikTypes.ReturnCode)999 returns
            // Fail rather than throwing.
            return LowLevelErrorCode.Fail;
        }
    }
}
