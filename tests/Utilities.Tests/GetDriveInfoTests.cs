using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Utilities.Tests
{
	public class GetDriveInfoTests
	{
		private static (string Output, string Error) Run(string args)
		{
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GetDriveInfo.exe");
			var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + args)
			{
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
				WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
			};
			using (Process process = Process.Start(info))
			{
				string output = process.StandardOutput.ReadToEnd();
				string error = process.StandardError.ReadToEnd();
				process.WaitForExit();
				return (output.Trim(), error.Trim());
			}
		}

		[Fact]
		public void PrintsTheSizesThatDfReports()
		{
			string folder = AppDomain.CurrentDomain.BaseDirectory;
			string[] sizes = Run("\"" + folder + "\"").Output.Split(' ');

			var df = new ProcessStartInfo("df", "-B1 --output=size,avail \"" + folder + "\"") { RedirectStandardOutput = true, UseShellExecute = false };
			string[] dfSizes;
			using (Process process = Process.Start(df))
			{
				process.StandardOutput.ReadLine();
				dfSizes = process.StandardOutput.ReadLine().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				process.WaitForExit();
			}

			Assert.Equal(3, sizes.Length);
			Assert.Equal(dfSizes[0], sizes[0]);
			// The free space moves while the tests write: allow a few megabytes between the two reads.
			Assert.InRange(long.Parse(sizes[1]), long.Parse(dfSizes[1]) - (16 << 20), long.Parse(dfSizes[1]) + (16 << 20));
			Assert.True(long.Parse(sizes[2]) >= long.Parse(sizes[1]));
		}

		[Fact]
		public void ReportsAMissingPathAndAnUnknownOne()
		{
			Assert.Equal("FAIL: No path given.", Run(string.Empty).Error);
			Assert.Equal("FAIL: errno 2", Run("/no/such/folder").Error);
		}
	}
}
