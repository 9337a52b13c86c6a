/*
 * Submenu state holding device information as display strings: time, product name and serial
 * number, network addresses, HDCP, monitor lines, and per-stream groups of lines each tagged with
 * a BitVector32, plus the device context and activation flag.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace RenvoNix.Device.OSD.SubMenuStates
{
    public class DeviceInfoState : ISubMenuState
    {
        #region Properties
        public string Time { get; set; }
        public string ProductName { get; set; }
        public string ProductSerialNumber { get; set; }
        public string NetworkAddresses { get; set; }
        public string HDCPInformation { get; set; }
        public IEnumerable<string> MonitorsInformation { get; set; }
        public IEnumerable<(BitVector32, IEnumerable<string>)> StreamsInformations { get; set; }
        public IDeviceContext DeviceContext { get; set; }
        public bool OSDFunctionActivated { get; set; }
        #endregion
    }

}
