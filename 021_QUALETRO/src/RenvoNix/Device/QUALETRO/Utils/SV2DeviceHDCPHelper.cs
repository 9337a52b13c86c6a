/*
 * Takes a board handle and reports whether HDCP is enabled and whether the board supports it, and
 * can turn HDCP on or off. Both flags come from a single native board-information query in the
 * constructor. Setting IsHDCPEnabled rewrites the module options file. It keeps the other lines in
 * order, rebuilds the qualetro options line with updated enable_hdcp and force_hdcp_output_mask
 * keys, and writes the result back over the same file.
 */
using log4net;
using ValvoRo.Device.QUALETRO.Native;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace RenvoNix.Device.QUALETRO.Utils
{
    /// <summary>
    /// Reads the HDCP flags once from the board at construction and switches HDCP by rewriting the
    /// qualetro line in the module options file.
    /// </summary>
    public class SV2DeviceHDCPHelper
    {
        private const string ConfigFilename = "/etc/modprobe.d/qualetro.conf";

        /// <summary>
        /// The match covers leading whitespace, the two words and the spaces after them, so for "
        /// options qualetro a=1 b=2" the Substring below leaves "a=1 b=2".
        /// </summary>
        private static readonly Regex ConfigFilePattern = new Regex(@"^\s*options\s*qualetro\s*");

        private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private IntPtr deviceHandle;
        private bool isHDCPEnabled;
        private bool isHDCPCapable;

        public SV2DeviceHDCPHelper(IntPtr deviceHandle)
        {
            this.deviceHandle = deviceHandle;

            var deviceInformation = new NativeMethods.LBoard_Info()
            {
                uiSize = (uint)Marshal.SizeOf<NativeMethods.LBoard_Info>()
            };

            // If the query does not return OK, both flags stay false and no error is raised.
            if (NativeMethods.LBoard_GetBoardInformation(this.deviceHandle, ref deviceInformation) ==
                NativeMethods.LStatus.OK)
            {
                Log.Debug(
                    $"LBoard_GetBoardInformation({this.deviceHandle}) -> {deviceInformation.szProductName}, {deviceInformation.boardInfoFlags} ({(uint)deviceInformation.boardInfoFlags}), PINs: {(DateTime)deviceInformation.oPInSReleaseDate}");
                this.isHDCPEnabled =
                    deviceInformation.boardInfoFlags.HasFlag(NativeMethods.LBoardInfoFlags.bIsHdcpEnabled);
                this.isHDCPCapable =
                    deviceInformation.boardInfoFlags.HasFlag(NativeMethods.LBoardInfoFlags.bIsHdcpCapable);
            }
        }

        public bool IsHDCPEnabled
        {
            get => this.isHDCPEnabled;
            // The setter only rewrites the options file and leaves isHDCPEnabled unchanged, so the
            // getter still returns the value read in the constructor.
            set => this.ActivateHDCP(value);
        }

        public bool IsHDCPCapable => this.isHDCPCapable;

        private void ActivateHDCP(bool activate)
        {
            using (var fileStream = File.Open(ConfigFilename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                fileStream.Position = 0;
                // The whole file is read with one Read call, and only the returned byte count is
                // decoded.
                var buffer = new byte[fileStream.Length];
                var length = fileStream.Read(buffer, 0, buffer.Length);
                var allLines = Encoding.Default.GetString(buffer, 0, length);
                // Splitting on both CR and LF with empty entries removed handles CRLF files and
                // drops blank lines, so the rewritten file has no blank lines.
                var allLinesArray = allLines.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);

                List<string> cleanedLines = new List<string>();
                IDictionary<string, string> optionsLine = null;
                foreach (var line in allLinesArray)
                {
                    var optionsLineMatch = ConfigFilePattern.Match(line);
                    // When several qualetro options lines exist, only the last one's options survive,
                    // and all of them are removed from the output.
                    if (optionsLineMatch.Success)
                    {
                        var optionLine = line.Substring(optionsLineMatch.Length);
                        // Each space-separated token is split around '=': "a=1" gives a→1, "a=b=c"
                        // gives a→c, and a token without '=' uses itself as both key and value; a
                        // key repeated on one line makes ToDictionary throw.
                        optionsLine = optionLine.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                            .ToDictionary(p => p.Split('=').First(), p => p.Split('=').Last());
                    }
                    else
                    {
                        cleanedLines.Add(line);
                    }
                }

                if (optionsLine == null)
                {
                    optionsLine = new Dictionary<string, string>();
                }

                // For activate=true and an existing line "a=1", the rebuilt line holds a=1,
                // enable_hdcp=1 and force_hdcp_output_mask=15.
                optionsLine["enable_hdcp"] = activate ? "1" : "0";
                if (activate)
                {
                    optionsLine["force_hdcp_output_mask"] = "15";
                }
                else
                {
                    optionsLine.Remove("force_hdcp_output_mask");
                }

                string optionsLineString =
                    string.Join(' ', optionsLine.Select(kvp => $"{kvp.Key}={kvp.Value}"));
                var optionConfigLine = $"options qualetro {optionsLineString}";

                // The qualetro options line is always moved to the end of the file, after the other
                // kept lines.
                cleanedLines.Add(optionConfigLine);
                // This empty last entry makes Join end the text with a newline.
                cleanedLines.Add(string.Empty);
                var newLines = string.Join(Environment.NewLine, cleanedLines);
                var newTextBuffer = Encoding.Default.GetBytes(newLines);
                // Writing restarts at offset 0 over the old content, and SetLength below cuts off
                // any old bytes past the new end.
                fileStream.Position = 0;
                fileStream.Write(newTextBuffer);
                // Trim file after last write
                fileStream.SetLength(fileStream.Position);
            }
        }
    }
}
