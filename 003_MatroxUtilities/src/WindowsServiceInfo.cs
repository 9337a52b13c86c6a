/*
 * Asks WMI whether a Windows service's start mode is Disabled, and returns false when the service
 * isn't found or any error occurs.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Management;

namespace Matrox.Utilities
{
    public static class WindowsServiceInfo
    {
        /// <summary>
        /// Returns true if specified Windows Service is disabled
        /// </summary>
        public static bool IsDisabled(string serviceName)
        {
            bool result = false;
            try
            {
                // Demanding an unrestricted permission set throws SecurityException unless the
                // caller has full trust, and that ends in false.
                PermissionSet required = new PermissionSet(PermissionState.Unrestricted);
                required.Demand();

                // Backslashes and single quotes are escaped so the name stays inside the quoted
                // WQL string; a null name becomes an empty one.
                string escapedName = (serviceName ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
                string query = "SELECT * FROM Win32_Service WHERE Name='" + escapedName + "'";
                ManagementObjectSearcher mos = new ManagementObjectSearcher(query);
                ManagementObjectCollection moc = mos.Get();
                foreach (ManagementObject m in moc)
                {
                    result = (m["StartMode"].ToString() == "Disabled");
                }
            }
            catch (SecurityException)
            { 
                // We don't have enough privileges...
            }
            catch (Exception)
            { 
                // Could be a problem with the service...
            }
            return result;
        }
    }
}
