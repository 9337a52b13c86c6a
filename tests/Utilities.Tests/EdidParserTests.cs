using System;
using System.IO;
using System.Text;
using EdidParserLite.EdidParser;
using Xunit;

namespace Utilities.Tests
{
	public class EdidParserTests
	{
		// A made-up base block: maker "DEL", product 0xA0B1, numeric serial 1234, a display name
		// descriptor and a serial number descriptor.
		private static byte[] MakeEdid(bool withDescriptors)
		{
			byte[] edid = new byte[128];
			new byte[] { 0x00, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00 }.CopyTo(edid, 0);
			edid[8] = 0x10;
			edid[9] = 0xAC;
			edid[10] = 0xB1;
			edid[11] = 0xA0;
			BitConverter.GetBytes(1234u).CopyTo(edid, 12);
			if (withDescriptors)
			{
				edid[54 + 3] = 0xFC;
				Encoding.ASCII.GetBytes("TEST MONITOR\n").CopyTo(edid, 54 + 5);
				edid[72 + 3] = 0xFF;
				Encoding.ASCII.GetBytes("SN-42\n       ").CopyTo(edid, 72 + 5);
			}

			byte sum = 0;
			for (int i = 0; i < 127; i++)
			{
				sum += edid[i];
			}

			edid[127] = (byte)(256 - sum);
			return edid;
		}

		[Fact]
		public void ReadsManufacturerModelAndSerial()
		{
			var parser = new Parser(new MemoryStream(MakeEdid(true)));
			Assert.Equal("TEST MONITOR", parser.Model);
			Assert.Equal("SN-42", parser.SerialNumber);
			Assert.Equal("Dell Computer Corp.", parser.Manufacturer);

			var plain = new Parser(MakeEdid(false));
			Assert.Equal("DELA0B1", plain.Model);
			Assert.Equal("1234", plain.SerialNumber);
		}

		[Fact]
		public void RefusesABrokenBlock()
		{
			byte[] badChecksum = MakeEdid(true);
			badChecksum[100] ^= 1;
			Assert.Throws<InvalidDataException>(() => new Parser(badChecksum));

			byte[] badHeader = MakeEdid(true);
			badHeader[1] = 0;
			Assert.Throws<InvalidDataException>(() => new Parser(badHeader));
		}
	}
}
