using System;

namespace Matrox.Utilities
{
    /// <summary>
    /// These are flags, so one result can combine bits, e.g. Success | InaccessibleDevicesExist =
    /// 0x0041. Test single bits with a mask.
    /// </summary>
    [Flags]
    public enum PasswordChangeResults
    {
        /// <summary>
        /// None has no bits set, so HasFlag(None) is true for every value.
        /// </summary>
        None = 0,

        // The password change was a success
        Success = 0x0001,
        // The old password was not valid
        OldPasswordInvalid = 0x0002,
        // The new password does not satisfy password combination requirements
        NewPasswordInvalid = 0x0004,
        // The new password was missing
        NewPasswordMissing = 0x0008,
        // Some failures on the PC side
        FailedPCSide = 0x0010,
        // Some failures on the device side
        FailedDeviceSide = 0x0020,
        // Some devices inside the group may not be accessible by this PC anymore
        InaccessibleDevicesExist = 0x0040,
        // An attempt to access a not reachable device outside the group has succeeded
        DeviceAlreadyAccessible = 0x0080,
        // An attempt to access nonexistent device outside the group was made
        DeviceAddressUnknown = 0x0100,
        // The attempt to access a device outside the group was as administrator was made but was not authorized
        DeviceAccessDenied = 0x0200
    }
}
