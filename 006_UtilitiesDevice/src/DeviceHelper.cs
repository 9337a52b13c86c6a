using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using log4net;
using SystemObject = System.Object;

namespace Utilities.Device
{
	/// <summary>
	/// Device management class.
	/// Handles OS agnostic access to processes through a Process class interface.
	/// </summary>
	public static class DeviceHelper
	{
		// Helper variable for doing our logging
		private static readonly Log4netExt Log = new Log4netExt(LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType));
		private static object protectedFileSyncLock = new SystemObject();
		public const string ApacheCredentialsFilePath = "/rw/web/.htpasswd";

		private const string ProcessSearcherPath = "/bin/ps";
		private const string ProcessSearcherArguments = "-A -o pid,ppid,cmd";

		#region Process methods
		/// <summary>
		/// Executes the mentionned process with the possibility of choosing to wait for the end of the process or not.
		/// </summary>
		/// <returns>The process result</returns>
		/// <param name="startType">Tell if we want to wait for the end of the process or not.</param>
		/// <param name="processPath">Path to the executable to execute.</param>
		/// <param name="args">The executable arguments, to keep empty if non has to be specified.</param>
		public static int ExecuteProcess(string processPath, string args, ProcessStartType startType = ProcessStartType.Launch)
		{
			string standardOutput, standardError;

			return DeviceHelper.ExecuteProcess(processPath, args, startType, out standardOutput, false, out standardError);
		}

		/// <summary>
		/// Executes the mentionned process with the possibility of choosing to wait for the end of the process or not, and retreiving the process result.
		/// </summary>
		/// <returns>The process result</returns>
		/// <param name="startType">Tell if we want to wait for the end of the process or not.</param>
		/// <param name="standardOutput">Retreived standard output of the executable.</param>
		/// <param name="standardError">Retreived error output of the executable</param>
		/// <param name="redirectError">Use this parameter if you don't want to redirect the error stream</param>
		/// <param name="processPath">Path to the executable to execute.</param>
		/// <param name="args">The executable arguments, to keep empty if non has to be specified.</param>
		public static int ExecuteProcess(string processPath, string args, ProcessStartType startType, out string standardOutput, bool redirectError, out string standardError)
		{
			int exitCode;
			DeviceHelper.ExecuteProcess(processPath, args, startType, out standardOutput, redirectError, out standardError, string.Empty, TimeSpan.Zero, out exitCode);

			return exitCode;
		}

		/// <summary>
		/// Executes the mentionned process with the possibility of choosing to wait for the end of the process or not, and retreiving the process result.
		/// </summary>
		/// <returns>The process result</returns>
		/// <param name="startType">Tell if we want to wait for the end of the process or not.</param>
		/// <param name="standardOutput">Retreived standard output of the executable.</param>
		/// <param name="standardError">Retreived error output of the executable</param>
		/// <param name="redirectError">Use this parameter if you don't want to redirect the error stream</param>
		/// <param name="processPath">Path to the executable to execute.</param>
		/// <param name="args">The executable arguments, to keep empty if non has to be specified.</param>
		/// <param name="standardInput">Standard input to set to the executable when executing the process</param>
		public static int ExecuteProcess(string processPath, string args, ProcessStartType startType, out string standardOutput, bool redirectError, out string standardError, string standardInput)
		{
			int exitCode;
			DeviceHelper.ExecuteProcess(processPath, args, startType, out standardOutput, redirectError, out standardError, standardInput, TimeSpan.Zero, out exitCode);

			return exitCode;
		}

		/// <summary>
		/// Executes the mentionned process with the possibility of choosing to wait for the end of the process or not, and retreiving the process result.
		/// </summary>
		/// <returns><c>true</c>, if the process chosen has ended before its timeout, <c>false</c> otherwise.</returns>
		/// <param name="startType">Tell if we want to wait for the end of the process or not.</param>
		/// <param name="timeout">Forces the process to end after this time (wait for end must be activated).</param>
		/// <param name="standardOutput">Retreived standard output of the executable.</param>
		/// <param name="standardError">Retreived error output of the executable</param>
		/// <param name="redirectError">Use this parameter if you don't want to redirect the error stream</param>
		/// <param name="processPath">Path to the executable to execute.</param>
		/// <param name="args">The executable arguments, to keep empty if non has to be specified.</param>
		/// <param name="exitCode">Exit code</param>
		public static bool ExecuteProcess(string processPath, string args, ProcessStartType startType, out string standardOutput, bool redirectError, out string standardError, TimeSpan timeout, out int exitCode)
		{
			return DeviceHelper.ExecuteProcess(processPath, args, startType, out standardOutput, redirectError, out standardError, string.Empty, timeout, out exitCode);
		}

		/// <summary>
		/// Executes the mentionned process with the possibility of choosing to wait for the end of the process or not, and retreiving the process result.
		/// </summary>
		/// <returns><c>true</c>, if the process chosen has ended before its timeout, <c>false</c> otherwise.</returns>
		/// <param name="startType">Tell if we want to wait for the end of the process or not.</param>
		/// <param name="timeout">Forces the process to end after this time (wait for end must be activated).</param>
		/// <param name="standardOutput">Retreived standard output of the executable.</param>
		/// <param name="standardError">Retreived error output of the executable</param>
		/// <param name="redirectError">Use this parameter if you don't want to redirect the error stream</param>
		/// <param name="processPath">Path to the executable to execute.</param>
		/// <param name="args">The executable arguments, to keep empty if non has to be specified.</param>
		/// <param name="standardInput">Standard input to set to the executable when executing the process.  Multiple inputs must be delived via a text file.  To indicate the start of a text file, use '<![CDATA[<<<]]>' as the start and '<![CDATA[>>>]]>' as the end</param>
		/// <param name="exitCode">Exit code</param>
		public static bool ExecuteProcess(string processPath, string args, ProcessStartType startType, out string standardOutput, bool redirectError, out string standardError, string standardInput, TimeSpan timeout, out int exitCode)
		{
			DeviceHelper.Log.Debug("[DeviceHelper/ExecuteProcess] Executing process \"" + processPath + " " + args + "\" " +
				string.Format("in mode={0}", startType) +
				string.Format(", redirect error={0} ", redirectError) +
				(string.IsNullOrWhiteSpace(standardInput) ? string.Empty : ", standard input provided") +
				(timeout.TotalMilliseconds <= 0 ? string.Empty : string.Format(", timeout={0}ms", timeout.TotalMilliseconds)), "ExecuteProcess", 183);

			exitCode = 1;
			bool hasEndedOnTime = true;
			StringBuilder outputBuilder = new StringBuilder();
			StringBuilder errorBuilder = new StringBuilder();
			standardOutput = string.Empty;
			standardError = string.Empty;

			using (AutoResetEvent outputWaitHandle = new AutoResetEvent(false))
			using (AutoResetEvent errorWaitHandle = new AutoResetEvent(false))
			using (Process process = new Process())
			{
				try
				{
					// Set the process attributes
					process.StartInfo.FileName = processPath;
					process.StartInfo.Arguments = args;
					process.StartInfo.RedirectStandardOutput = startType == ProcessStartType.Wait;
					process.StartInfo.RedirectStandardError = redirectError && startType == ProcessStartType.Wait;
					process.StartInfo.RedirectStandardInput = !string.IsNullOrWhiteSpace(standardInput);
					process.StartInfo.UseShellExecute = false;

					// Register delegate methods in case of error stream redirection
					if (startType == ProcessStartType.Wait)
					{
						// Register events
						process.OutputDataReceived += (object sender, DataReceivedEventArgs e) =>
							{
								if (string.IsNullOrEmpty(e.Data))
								{
									try
									{
										outputWaitHandle.Set();
									}
									catch (ObjectDisposedException ex)
									{
										DeviceHelper.Log.Debug("[DeviceHelper/ExecuteProcess] \"outputWaitHandle\" is already disposed.", ex, "ExecuteProcess", 224);
									}
								}
								else
								{
									try
									{
										outputBuilder.AppendLine(e.Data);
									}
									catch (ArgumentOutOfRangeException ex)
									{
										DeviceHelper.Log.Debug("[DeviceHelper/ExecuteProcess] \"outputBuilder.AppendLine()\" passed argument is out of range.", ex, "ExecuteProcess", 238);
									}
								}
							};

						// Register error event
						if (redirectError)
						{
							process.ErrorDataReceived += (object sender, DataReceivedEventArgs e) =>
							{
								if (string.IsNullOrEmpty(e.Data))
								{
									try
									{
										errorWaitHandle.Set();
									}
									catch (ObjectDisposedException ex)
									{
										DeviceHelper.Log.Debug("[DeviceHelper/ExecuteProcess] \"errorWaitHandle\" is already disposed.", ex, "ExecuteProcess", 258);
									}
								}
								else
								{
									try
									{
										errorBuilder.AppendLine(e.Data);
									}
									catch (ArgumentOutOfRangeException ex)
									{
										DeviceHelper.Log.Debug("[DeviceHelper/ExecuteProcess] \"errorBuilder.AppendLine()\" passed argument is out of range.", ex, "ExecuteProcess", 269);
									}
								}
							};
						}
						else
						{
							try
							{
								errorWaitHandle.Set();
							}
							catch (ObjectDisposedException ex)
							{
								DeviceHelper.Log.Debug("[DeviceHelper/ExecuteProcess] \"errorWaitHandle\" is already disposed.", ex, "ExecuteProcess", 285);
							}
						}
					}

					DeviceHelper.Log.Debug("[DeviceHelper/ExecuteProcess] Starting process \"" + processPath + " " + args + "\"", "ExecuteProcess", 292);

					// Start process
					process.Start();

					if (!string.IsNullOrWhiteSpace(standardInput))
					{
						process.StandardInput.WriteLine(standardInput);
						process.StandardInput.Close();
					}

					// Begin listening to standard streams if we are waiting for the process to exit
					if (startType == ProcessStartType.Wait)
					{
						process.BeginOutputReadLine();

						if (redirectError)
						{
							process.BeginErrorReadLine();
						}

						DeviceHelper.Log.Debug("[DeviceHelper/ExecuteProcess] Awaiting end of process \"" + processPath + " " + args + "\"", "ExecuteProcess", 309);

						if (timeout.TotalMilliseconds <= 0)
						{
							process.WaitForExit();
							exitCode = process.ExitCode;
							DeviceHelper.Log.Debug(string.Format("[{0}/{1}] End of process \"{2} {3}\" Result = {4}.", "DeviceHelper", "ExecuteProcess", processPath, args, exitCode), "ExecuteProcess", 316);
						}
						else
						{
							if (process.WaitForExit((int)Math.Truncate(timeout.TotalMilliseconds)))
							{
								// Let the redirected streams finish reading
								process.WaitForExit();
								exitCode = process.ExitCode;
								DeviceHelper.Log.Debug(string.Format("[{0}/{1}] End of process \"{2} {3}\" Result = {4}.", "DeviceHelper", "ExecuteProcess", processPath, args, exitCode), "ExecuteProcess", 322);
							}
							else
							{
								DeviceHelper.Log.Debug("[DeviceHelper/ExecuteProcess] Process \"" + processPath + " " + args + "\" timed out. Killing process...", "ExecuteProcess", 327);

								if (process.StartInfo.RedirectStandardOutput)
								{
									process.CancelOutputRead();
								}

								if (process.StartInfo.RedirectStandardError)
								{
									process.CancelErrorRead();
								}

								// HACK: This will be handled in the finally instruction
								outputWaitHandle.Set();
								errorWaitHandle.Set();

								process.Kill();
								process.WaitForExit();
								process.Dispose();

								hasEndedOnTime = false;
								DeviceHelper.Log.Debug("[DeviceHelper/ExecuteProcess] Process \"" + processPath + " " + args + "\" killed.", "ExecuteProcess", 349);
							}
						}
					}
					else
					{
						// Set the output and error readers to signaled mode
						outputWaitHandle.Set();
						errorWaitHandle.Set();
						exitCode = 0;
					}
				}
				catch (Exception e) when (e is Win32Exception || e is ObjectDisposedException || e is FileNotFoundException || e is InvalidOperationException)
				{
					DeviceHelper.Log.Error("[DeviceHelper/ExecuteProcess] Process \"" + processPath + " " + args + "\" failed with following exception:", e, "ExecuteProcess", 361);
				}
				finally
				{
					// Block until process exits
					if (exitCode == 0)
					{
						outputWaitHandle.WaitOne();
						errorWaitHandle.WaitOne();
					}
				}
			}

			// Get reading after process exited
			if (startType == ProcessStartType.Wait && hasEndedOnTime)
			{
				try
				{
					standardOutput = outputBuilder.ToString();
				}
				catch (ArgumentOutOfRangeException ex)
				{
					DeviceHelper.Log.Debug("[DeviceHelper/ExecuteProcess] \"outputBuilder.ToString()\" passed arguments were out of range.", ex, "ExecuteProcess", 381);
				}

				try
				{
					if (redirectError)
					{
						standardError = errorBuilder.ToString();
					}
				}
				catch (ArgumentOutOfRangeException ex)
				{
					DeviceHelper.Log.Debug("[DeviceHelper/ExecuteProcess] \"errorBuilder.ToString()\" passed arguments were out of range.", ex, "ExecuteProcess", 393);
				}

				if (!string.IsNullOrWhiteSpace(standardError))
				{
					DeviceHelper.Log.Debug("[DeviceHelper/ExecuteProcess] Process \"" + processPath + " " + args + "\" Error output = " + Environment.NewLine + standardError, "ExecuteProcess", 398);
				}
			}
			else if (!hasEndedOnTime)
			{
				DeviceHelper.Log.Debug("[DeviceHelper/ExecuteProcess] Process \"" + processPath + " " + args + "\" Ended in timeout", "ExecuteProcess", 403);
			}

			return hasEndedOnTime;
		}
		#endregion // Process methods

		/// <summary>
		/// Gets the name of the existing apache user.
		/// </summary>
		/// <returns>The existing apache user name.</returns>
		public static string GetExistingApacheUserName()
		{
			if (File.Exists(DeviceHelper.ApacheCredentialsFilePath))
			{
				using (StreamReader reader = new StreamReader(DeviceHelper.ApacheCredentialsFilePath))
				{
					string currentLine = reader.ReadLine();
					if (currentLine != null)
					{
						string[] splitLine = currentLine.Split(':');
						if (splitLine.Length != 0)
						{
							string username = splitLine[0];
							if (username != null && username.Length > 0)
							{
								return username;
							}
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Gets the PID by searching for the process name in the list of running processes.
		/// </summary>
		/// <returns>The PID or null if it cannot be found in the current list of processes.</returns>
		/// <param name="processName">Process name.</param>
		public static int? GetProcessIdFromName(string processName)
		{
			int? pid = null;
			string line = string.Empty;
			List<string> processInfos = new List<string>();

			// Launch the process searcher to list the running processes
			using (Process process = new Process())
			{
				process.StartInfo.FileName = DeviceHelper.ProcessSearcherPath;
				process.StartInfo.Arguments = DeviceHelper.ProcessSearcherArguments;
				process.StartInfo.RedirectStandardOutput = true;
				process.StartInfo.UseShellExecute = false;

				StreamReader outputStream = null;

				try
				{
					process.Start();
					outputStream = process.StandardOutput;
				}
				catch (Win32Exception e)
				{
					DeviceHelper.Log.Error("Failed to execute ProcessSearcher script", e, "GetProcessIdFromName", 465);
					return pid;
				}
				catch (ObjectDisposedException e)
				{
					DeviceHelper.Log.Error("Failed to execute ProcessSearcher script", e, "GetProcessIdFromName", 470);
					return pid;
				}

				while ((line = outputStream.ReadLine()) != null)
				{
					if (line.Contains(processName))
					{
						// Remove any redundant spaces
						line = Regex.Replace(line, @"\s+", " ").Trim();
						processInfos.Add(line);
						continue;
					}
				}
			}

			// Parse process information
			if (processInfos.Count == 1)
			{
				pid = DeviceHelper.GetPidFromGrepResult(processInfos[0]);
			}
			else if (processInfos.Count > 1)
			{
				DeviceHelper.Log.Debug("[DeviceHelper/GetProcessIdFromName] Found more than one process with the name \"" + processName + "\". " +
					"List of process info found :" + Environment.NewLine + string.Join(Environment.NewLine, processInfos.ToArray()), "GetProcessIdFromName", 494);
				DeviceHelper.Log.Debug("[DeviceHelper/GetProcessIdFromName] Removing child processes...", "GetProcessIdFromName", 497);

				List<string> itemToRemove = new List<string>();
				int firstIdIndex = 0, parentIndex = 1;
				// Remove parent/child info from list
				for (int i = 0; i < processInfos.Count; i++)
				{
					for (int j = 0; j < processInfos.Count; j++)
					{
						if (i == j)
						{
							continue;
						}

						string[] currentPidParts = processInfos[i].Split(new[] { ' ' }, 3);
						string[] otherPidParts = processInfos[j].Split(new[] { ' ' }, 3);

						// Is the same line twice?
						if (processInfos[i] == processInfos[j])
						{
							if (!itemToRemove.Contains(processInfos[j]))
							{
								itemToRemove.Add(processInfos[j]);
							}

							continue;
						}

						// Do both lines hold a PID, a parent PID and a command?
						if (currentPidParts.Length != 3 || otherPidParts.Length != 3)
						{
							continue;
						}

						// Parent -> child
						if (currentPidParts[firstIdIndex] == otherPidParts[parentIndex])
						{
							if (!itemToRemove.Contains(processInfos[j]))
							{
								itemToRemove.Add(processInfos[j]);
							}

							continue;
						}
						else if (currentPidParts[parentIndex] == otherPidParts[firstIdIndex])
						{
							if (!itemToRemove.Contains(processInfos[i]))
							{
								itemToRemove.Add(processInfos[i]);
							}

							continue;
						}
					}
				}

				// Remove duplicates / child processes
				foreach (string itemInfo in itemToRemove)
				{
					processInfos.Remove(itemInfo);
				}

				// Either we have the only parent
				if (processInfos.Count == 1)
				{
					pid = DeviceHelper.GetPidFromGrepResult(processInfos[0]);
				}
				else
				{
					DeviceHelper.Log.Debug("[DeviceHelper/GetProcessIdFromName](FAIL) Still found more than one process with the name \"" + processName + "\". " +
						"List of process info found :" + Environment.NewLine + string.Join(Environment.NewLine, processInfos.ToArray()), "GetProcessIdFromName", 554);
					DeviceHelper.Log.Error("Found more than one process with the name \"" + processName + "\".", "GetProcessIdFromName", 557);
				}
			}

			return pid;
		}

		/// <summary>
		/// Verifies the if process is running.
		/// </summary>
		/// <returns><c>true</c>, if process running was verifyed, <c>false</c> otherwise.</returns>
		/// <param name="processNameToVerify">Process name to verify.</param>
		public static bool IsProcessRunning(string processNameToVerify)
		{
			bool isProcessRunning = false;

			// Get all existing processes
			Process[] currentProcessList = Process.GetProcesses();

			// Make sure there is some
			if (currentProcessList.Length != 0)
			{
				// For every running process
				foreach (Process process in currentProcessList)
				{
					try
					{
						// Get the process name
						if (string.Equals(process.ProcessName, processNameToVerify))
						{
							isProcessRunning = true;
						}
					}
					catch (System.InvalidOperationException)
					{
#if DEBUG
						DeviceHelper.Log.Debug("A known process ended while running the Progress List call", "IsProcessRunning", 622);
#endif
					}
					finally
					{
						process.Dispose();
					}
				}
			}

			return isProcessRunning;
		}

		/// <summary>
		/// Verifies the if process is running.
		/// </summary>
		/// <returns><c>true</c>, if process running was verifyed, <c>false</c> otherwise.</returns>
		/// <param name="pid">Process ID to verify.</param>
		public static bool IsProcessRunning(int pid)
		{
			bool isProcessRunning = false;

			try
			{
				Process.GetProcessById (pid).Dispose ();
				isProcessRunning = true;
			}
			catch (ArgumentException) {}
			catch (InvalidOperationException) {}

			return isProcessRunning;
		}

		/// <summary>
		/// Gets the process identifier.
		/// </summary>
		/// <returns>The process identifier.</returns>
		/// <param name="processNameToVerify">Process name to verify.</param>
		public static int GetProcessId(string processNameToVerify)
		{
			int processId = 0;

			// Get all existing processes
			Process[] currentProcessList = Process.GetProcesses();

			// Make sure there is some
			if (currentProcessList.Length != 0)
			{
				// For every running process
				foreach (Process process in currentProcessList)
				{
					try
					{
						// Get the process name
						if (string.Equals(process.ProcessName, processNameToVerify))
						{
							processId = process.Id;
						}
					}
					catch (System.InvalidOperationException)
					{
#if DEBUG
						DeviceHelper.Log.Debug("A known process ended while running the Progress List call", "GetProcessId", 686);
#endif
					}
					finally
					{
						process.Dispose();
					}
				}
			}

			return processId;
		}

		/// <summary>
		/// Kills the process by identifier.
		/// </summary>
		/// <param name="processId">Process identifier.</param>
		public static void KillProcessById(int processId)
		{
			// Get all existing processes
			Process[] currentProcessList = Process.GetProcesses();

			if (currentProcessList.Length != 0)
			{
				// For every running process
				foreach (Process process in currentProcessList)
				{
					try
					{
						// Kill it if we already find it
						if (process.Id == processId)
						{
							process.Kill();
							process.WaitForExit(2000);
						}
					}
					catch (System.InvalidOperationException)
					{
#if DEBUG
						DeviceHelper.Log.Debug("A know process ended while running the Progress List call", "KillProcessById", 728);
#endif
					}
					finally
					{
						process.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Kills the process by name.
		/// </summary>
		/// <param name="processName">Process name.</param>
		public static void KillProcessByName(string processName)
		{
			// Get all existing processes
			Process[] currentProcessList = Process.GetProcesses();

			if (currentProcessList.Length != 0)
			{
				// For every running process
				foreach (Process process in currentProcessList)
				{
					try
					{
						// Kill it if we already find it
						if (string.Equals(process.ProcessName, processName))
						{
							process.Kill();
							process.WaitForExit(2000);
						}
					}
					catch (System.InvalidOperationException)
					{
#if DEBUG
						DeviceHelper.Log.Debug("A know process ended while running the Progress List call", "KillProcessByName", 769);
#endif
					}
					finally
					{
						process.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Gets the PID from grep result.
		/// </summary>
		/// <returns>The PID from grep result.</returns>
		/// <param name="line">The line given by the GREP executable.</param>
		private static int? GetPidFromGrepResult(string line)
		{
			int pidIndex = 0;
			string[] values = line.Split(new[] { ' ', '\t' });
			int pid;
			if (!int.TryParse(values[pidIndex], out pid))
			{
				DeviceHelper.Log.Error("Unable to parse Grep result! Read " + values[pidIndex] + " as PID!", "GetPidFromGrepResult", 737);
				return null;
			}

			return pid;
		}
	}
}
