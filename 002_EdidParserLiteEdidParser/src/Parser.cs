/*
 * Checks a raw EDID v1.x blob's fixed header and base-block checksum, slices the 128-byte base
 * block into fields and derives Manufacturer, Model and SerialNumber from them. Both constructors
 * end in Parse, so invalid data throws from the constructor. The private EdidData struct holds the
 * slices and decodes the packed vendor and product bytes. The manufacturer name comes from the
 * supplied lookup or the built-in table.
 */
using System;
using System.IO;
using System.Linq;

namespace EdidParserLite.EdidParser
{
    /// <summary>
    ///     EDID parser based on http://en.wikipedia.org/wiki/Extended_display_identification_data#EDID_1.3_data_format
    /// </summary>
    public class Parser
    {
        /// <summary>
        /// Fixed eight-byte pattern that starts an EDID 1.x base block; ValidateHeader compares the
        /// input's first eight bytes against it.
        /// </summary>
        private static readonly byte[] EdidV1Header = { 0x00, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00 };
        private EdidData edidData;

        public Parser(ReadOnlySpan<byte> bytes, IParserInformationDataBase parserInfoDb = null)
        {
            Parse(bytes, parserInfoDb);
        }

        /// <summary>
        /// Copies the stream from its current position to its end into memory and parses the copy;
        /// the caller's stream is left open.
        /// </summary>
        public Parser(Stream stream, IParserInformationDataBase parserInfoDb = null)
        {
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                Parse(ms.ToArray().AsSpan(), parserInfoDb);
            }
        }

        /// <summary>
        ///     Monitor manufacturer
        /// </summary>
        public string Manufacturer { get; private set; }

        /// <summary>
        ///     Monitor model name
        /// </summary>
        public string Model { get; private set; }

        /// <summary>
        ///     Monitor serial number in string representation
        /// </summary>
        public string SerialNumber { get; private set; }

        private void ValidateHeader(ReadOnlySpan<byte> bytes)
        {
            if (bytes.Length < EdidV1Header.Length ||
                !((Span<byte>)EdidV1Header).SequenceEqual(bytes.Slice(0, EdidV1Header.Length)))
            {
                throw new InvalidDataException("Data is not EDID v1.x compatible");
            }
        }

        private void ValidateCheckSum(ReadOnlySpan<byte> bytes)
        {
            var checkSum = (byte)0;
            // Byte addition wraps modulo 256 in the default unchecked context, so a valid block
            // sums to 0: the checksum byte at offset 127 is chosen to make that true.
            foreach (var b in bytes)
            {
                checkSum += b;
            }

            if (checkSum != 0)
            {
                throw new InvalidDataException("EDID checksum for first 128 bytes is invalid.");
            }
        }

        private void Parse(ReadOnlySpan<byte> bytes, IParserInformationDataBase parserInfoDb)
        {
            ValidateHeader(bytes);
            // Only the base block is summed, not any extension data. Input of 8 to 127 bytes
            // passes the header check but makes this slice throw ArgumentOutOfRangeException
            // rather than InvalidDataException.
            ValidateCheckSum(bytes.Slice(0, 128));

            // Base-block layout: vendor/product 8–17, version 18–19, basic info 20–24, colour
            // 25–34, timings 35–53, four descriptors 54–125, extension count 126, checksum 127.
            // Everything past byte 128 goes into AdditionalData, which is empty for a bare base
            // block.
            edidData.Header = bytes.Slice(0, 8).ToArray();
            edidData.VendProdID = bytes.Slice(8, 10).ToArray();
            edidData.EDIDVersion = bytes.Slice(18, 2).ToArray();
            edidData.BasicInfo = bytes.Slice(20, 5).ToArray();
            edidData.ColorCharact = bytes.Slice(25, 10).ToArray();
            edidData.EstabTiming = bytes.Slice(35, 3).ToArray();
            edidData.StdTiming = bytes.Slice(38, 16).ToArray();
            edidData.DetailedTiming = bytes.Slice(54, 72).ToArray();
            edidData.ExtensionCnt = bytes[126];
            edidData.Checksum = bytes[127];
            edidData.AdditionalData = bytes.Slice(128).ToArray();

            var db = parserInfoDb ?? new DefaultParserInformationDataBase();
            var manufacturerID = edidData.ManufacturerID;
            // A null from the lookup falls back to the raw ID, so an unknown vendor still yields a
            // name such as "XYZ".
            Manufacturer = db.GetManufacturerFromID(manufacturerID) ?? manufacturerID;

            var block = edidData.GetMonitorDescriptorBlock(EdidData.MonitorDescriptorBlockType.DisplayName);
            // Without a display-name descriptor the model is the ID plus the hex product code,
            // e.g. "DEL" and "A0B1" give "DELA0B1". Trim removes the descriptor's 0x0A terminator
            // and its space padding.
            Model = block.IsEmpty
                ? manufacturerID + edidData.ProductCode
                : EdidData.DecodeMonitorDescriptorBlockDataString(block).Trim();

            var serial = edidData.GetMonitorDescriptorBlock(EdidData.MonitorDescriptorBlockType.MonitorSerialNumber);
            SerialNumber = serial.IsEmpty
                ? edidData.SerialNumber
                : EdidData.DecodeMonitorDescriptorBlockDataString(serial).Trim();
        }

        private struct EdidData
        {
            public byte ExtensionCnt { get; set; }

            public byte Checksum { get; set; }

            public ReadOnlyMemory<byte> Header { get; set; }

            public ReadOnlyMemory<byte> VendProdID { get; set; }

            public ReadOnlyMemory<byte> EDIDVersion { get; set; }

            public ReadOnlyMemory<byte> BasicInfo { get; set; }

            public ReadOnlyMemory<byte> ColorCharact { get; set; }

            public ReadOnlyMemory<byte> EstabTiming { get; set; }

            public ReadOnlyMemory<byte> StdTiming { get; set; }

            public ReadOnlyMemory<byte> DetailedTiming { get; set; }

            public ReadOnlyMemory<byte> AdditionalData { get; set; }

            public string ManufacturerID
            {
                get
                {
                    // The ID is stored big-endian, so the bytes are reversed on little-endian
                    // hosts before BitConverter reads them.
                    var isLittleEndian = BitConverter.IsLittleEndian;
                    var bytes = VendProdID.Slice(0, 2).ToArray();
                    if (isLittleEndian)
                    {
                        bytes = bytes.Reverse().ToArray();
                    }

                    var id = BitConverter.ToUInt16(bytes, 0);
                    // Three 5-bit letter codes are packed from bit 14 down, and bit 15 is ignored.
                    // For example, 0x10AC gives 4, 5 and 12, which decode to "DEL".
                    var letters = new[]
                    {
                        (byte)((id >> 10) & 0x1F), (byte)((id >> 5) & 0x1F), (byte)(id & 0x1F)
                    };

                    return DecodeASCII5String(letters);
                }
            }

            public string ProductCode
            {
                get
                {
                    var isLittleEndian = BitConverter.IsLittleEndian;
                    var bytes = VendProdID.Slice(2, 2).ToArray();
                    // The product code is little-endian, so bytes are reversed only on big-endian
                    // hosts. For example, 0x34, 0x12 gives 0x1234, formatted as unpadded uppercase
                    // hex: "1234".
                    if (!isLittleEndian)
                    {
                        bytes = bytes.Reverse().ToArray();
                    }

                    return BitConverter.ToUInt16(bytes, 0).ToString("X");
                }
            }

            public string SerialNumber
            {
                get
                {
                    var isLittleEndian = BitConverter.IsLittleEndian;
                    var bytes = VendProdID.Slice(4, 4).ToArray();
                    if (!isLittleEndian)
                    {
                        bytes = bytes.Reverse().ToArray();
                    }

                    return BitConverter.ToUInt32(bytes, 0).ToString();
                }
            }

            public enum MonitorDescriptorBlockType : byte
            {
                MonitorSerialNumber = 0xFF,
                AnonymousString = 0XFE,
                DisplayName = 0xFC
            }

            public System.Collections.Generic.IEnumerable<ReadOnlyMemory<byte>> Descriptors
            {
                get
                {
                    yield return DetailedTiming.Slice(0, 18);
                    yield return DetailedTiming.Slice(18, 18);
                    yield return DetailedTiming.Slice(36, 18);
                    yield return DetailedTiming.Slice(54, 18);
                }
            }

            public static string DecodeMonitorDescriptorBlockDataString(ReadOnlySpan<byte> block)
            {
                // Text starts after the five-byte tag and runs to the end of the block, so an
                // 18-byte block gives 13 characters before trimming.
                return System.Text.Encoding.ASCII.GetString(block.Slice(5).ToArray());
            }

            public ReadOnlySpan<byte> GetMonitorDescriptorBlock(MonitorDescriptorBlockType type)
            {
                // A descriptor matches when bytes 0–2 and 4 are zero and byte 3 equals the type
                // tag, and the first match wins. With no match FirstOrDefault yields a default,
                // empty ReadOnlyMemory, so callers test IsEmpty.
                return Descriptors.FirstOrDefault(p =>
                {
                    var span = p.Span;
                    return span[0] == 0 &&
                           span[1] == 0 &&
                           span[2] == 0 &&
                           span[3] == (byte)type &&
                           span[4] == 0;
                }).Span;
            }

            private string DecodeASCII5String(params byte[] bytes)
            {
                // Maps 1 to 'A' through 26 to 'Z'; 0 becomes '@'.
                return string.Concat(bytes.Select(p => (char)(p + 'A' - 1)));
            }
        }
    }
}
