/*
 * Builds the device's identity settings from key=value files that the base class merges, and
 * exposes them as read-only properties used to form UPnP identifiers. The constructor calls
 * Initialize first, because every later lookup reads the merged dictionary it fills. If no serial
 * number is stored, a new Guid is appended to a writable file so later runs read it back as
 * FallbackSerialNumber. WriteEthernetPortPriority appends a line to the file that is merged last,
 * so a new instance sees that value.
 */
using System;
using System.IO;
using System.Collections.Generic;


namespace Utilities.Device
{
    public class DevicePersistentInfo : DevicePersistentInfoBase
    {
        public DevicePersistentInfo()
        {
            // Without this call CombinedPersistentInfo stays null, and the first
            // GetValueFromCombinedPersistentInfo call throws when TryGetValue runs on it.
            this.Initialize();

            this.DomainName = "schemas-upnp-org";

            // A missing key returns the default, but a key written with a blank value is stored as
            // null and overrides it. That gives a null prefix and a device type of "-device", and
            // with the default prefix the Urn becomes
            // "schemas-upnp-org:device:mono-upnp-qualetro-device:1".
            this.UPnPPrefix = this.GetValueFromCombinedPersistentInfo("UPnPDevicePrefix", "mono-upnp-qualetro");
            this.UPnPDeviceType = this.UPnPPrefix + "-device";

            this.Urn = $"{this.DomainName}:device:{this.UPnPDeviceType}:1";

            // Each ?? step moves on when a key is absent or blank, and only when both keys give
            // null is a Guid generated and written.
            this.SerialNumber = this.GetValueFromCombinedPersistentInfo("SerialNumber")
                ?? this.GetValueFromCombinedPersistentInfo("FallbackSerialNumber")
                ?? this.GenerateFallbackSerialNumber();

            // The ?? string.Empty takes effect only when the file lists the key with a blank
            // value, because a missing key returns the non-null default.
            this.Manufacturer = this.GetValueFromCombinedPersistentInfo("Manufacturer", "Matrox") ?? string.Empty;
            this.ManufacturerUrl = this.GetValueFromCombinedPersistentInfo("ManufacturerUrl", "http://www.matrox.com/") ?? string.Empty;
            this.ModelDescription = this.GetValueFromCombinedPersistentInfo("ModelDescription", "QUALETRO Device") ?? string.Empty;
            this.ProductName = this.GetValueFromCombinedPersistentInfo("ProductName", "Unknown model name") ?? string.Empty;
            this.PcbNumber = this.GetValueFromCombinedPersistentInfo("PcbNumber", "Unknown model number") ?? string.Empty;
            this.ModelUrl = this.GetValueFromCombinedPersistentInfo("ModelUrl", string.Empty) ?? string.Empty;
            // Udn reuses whichever serial was resolved, so a generated fallback gives "uuid:"
            // followed by the Guid text.
            this.Udn = "uuid:" + this.SerialNumber;
            this.Upc = this.GetValueFromCombinedPersistentInfo("Upc", "UPC values") ?? string.Empty;
            this.LiberatusDrivers = this.GetValueFromCombinedPersistentInfo("QUALETRO_Drivers", "Unknown") ?? string.Empty;

            // A blank value becomes the empty string, which TryParse rejects, so blank and
            // unparsable text both fall back to First. This TryParse overload matches member names
            // case-sensitively.
            var enumParse = Enum.TryParse(this.GetValueFromCombinedPersistentInfo("EthernetPortPriority", "First") ?? string.Empty, out EthernetPortPriority ethernetPortPriority);
            this.EthernetPortPriority = enumParse ? ethernetPortPriority : EthernetPortPriority.First;

            // bool.TryParse ignores case, and a blank or unparsable value leaves the property at
            // its initializer value.
            if (bool.TryParse(this.GetValueFromCombinedPersistentInfo("RecordingSupported", "True"), out bool isRecordingSupported))
            {
                this.IsRecordingSupported = isRecordingSupported;
            }
        }

        /// <summary>
        /// The initializer runs before the constructor body, so true remains whenever
        /// RecordingSupported cannot be parsed.
        /// </summary>
        public bool IsRecordingSupported { get; private set; } = true;

        public string DomainName { get; private set; }

        public string UPnPPrefix { get; private set; }

        public string UPnPDeviceType { get; private set; }

        public string Urn { get; private set; }

        public string SerialNumber { get; private set; }

        public string Manufacturer { get; private set; }

        public string ManufacturerUrl { get; private set; }

        public string ModelDescription { get; private set; }

        public string ProductName { get; private set; }

        public string PcbNumber { get; private set; }

        public string ModelUrl { get; private set; }

        public string Udn { get; private set; }

        public string Upc { get; private set; }

        public string LiberatusDrivers { get; private set; }

        public EthernetPortPriority EthernetPortPriority { get; private set; }

        /// <summary>
        /// Appends instead of rewriting, so the file can build up several EthernetPortPriority
        /// lines, and the reader keeps the last one. The current instance's property is not
        /// updated, and the value appears only in a newly built instance.
        /// </summary>
        public void WriteEthernetPortPriority(EthernetPortPriority ethernetPortPriority)
        {
            using (StreamWriter sw = new StreamWriter(Info4, true))
            {
                sw.WriteLine($"EthernetPortPriority={ethernetPortPriority}");
            }
        }

        /// <summary>
        /// Parses key=value lines and uppercases the keys, matching the uppercasing in lookups, so
        /// key case does not matter. Returns null when the file is missing or holds no usable line,
        /// which lets the base class try an alternate path.
        /// </summary>
        protected override Dictionary<string, string> GetPersistentInfoFromFile(string filePath)
        {
            Dictionary<string, string> rawPersistentInfo = new Dictionary<string, string>(40);

            if (File.Exists(filePath) == true)
            {
                using (StreamReader sr = new StreamReader(filePath))
                {
                    string line;

                    while ((line = sr.ReadLine()) != null)
                    {
                        if (line.IndexOf('=') != -1)
                        {
                            // Splitting into at most two parts keeps any later '=' in the value,
                            // so "ModelUrl=a=b" gives the key MODELURL and the value "a=b". Keys
                            // and values are not trimmed.
                            var parsedValues = line.Split(new[] { '=' }, 2);
                            if (string.IsNullOrWhiteSpace(parsedValues[0]) == false)
                            {
                                // A later line overwrites an earlier line with the same key. A
                                // blank value is stored as null, which callers' ?? chains then
                                // treat as unset.
                                rawPersistentInfo[parsedValues[0].ToUpperInvariant()] = string.IsNullOrWhiteSpace(parsedValues[1]) ? null : parsedValues[1];
                            }
                        }
                    }
                }
            }

            // An existing file with no line containing '=' and a non-blank key is treated like a
            // missing file.
            return (rawPersistentInfo.Count == 0) ? null : rawPersistentInfo;
        }

        private string GenerateFallbackSerialNumber()
        {
            string fallbackSerialNumber = Guid.NewGuid().ToString();

            // The Guid is persisted only if the target directory exists, and otherwise it lasts
            // only for this instance and a different one is made next time.
            if (Directory.Exists(Path.GetDirectoryName(Info3)))
            {
                using (StreamWriter sw = new StreamWriter(Info3, true))
                {
                    // The leading newline keeps the entry on its own line even if the file's last
                    // line lacks a line break. The blank line this can leave has no '=', so the
                    // reader skips it.
                    sw.WriteLine($"{Environment.NewLine}FallbackSerialNumber={fallbackSerialNumber}");
                }
            }

            return fallbackSerialNumber;
        }
    }
}
