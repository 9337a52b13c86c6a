/*
 * Holds the identifiers of the on-screen menu entries. Each is a random Guid made once per process
 * when the type is first used, so the values differ between runs.
 */
using System;

namespace RenvoNix.Device.OSD
{
    public static class Constants
    {
        public static readonly Guid RootMenuId = Guid.NewGuid();

        public static readonly Guid DemoStreamsMenuId = Guid.NewGuid();

        public static readonly Guid DeviceInfoMenuId = Guid.NewGuid();

        public static readonly Guid CyclePlayListMenuId = Guid.NewGuid();

        public static readonly Guid CyclePanelMenuId = Guid.NewGuid();
    }
}
