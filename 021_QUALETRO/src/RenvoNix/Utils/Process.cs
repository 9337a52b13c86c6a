using System;
using System.Linq;
using ServiceStack.Logging;

namespace RenvoNix.Utils
{
    public static class Process
    {
        static readonly ILog Log = LogManager.GetLogger(typeof(Process));

        /// <summary>
        /// Execute a process using the specified command string.  The stderr and stdout will be redirected to log4net
        /// </summary>
        /// <param name="cmdStr">The command pathname to be executed</param>
        public static bool ExecuteProcess(string cmdStr)
        {
            return ExecuteProcess(cmdStr, String.Empty);
        }
        /// <summary>
        /// Execute a process using the specified command string.  The stderr and stdout will be redirected to log4net
        /// </summary>
        /// <param name="cmdStr">The command pathname to be executed</param>
        /// <param name="argStr">A string containing the arguments to be passed to the command pathname executed</param>
        public static bool ExecuteProcess(string cmdStr, string argStr)
        {
            var success = false;
            System.Diagnostics.ProcessStartInfo startInfo =
                new System.Diagnostics.ProcessStartInfo(cmdStr, argStr)
                {
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

            // Only the last 10 characters of the command path are logged, to keep the line short.
            Log.Debug("starting process: " + cmdStr.Substring(Math.Max(cmdStr.Count() - 10, 0)) + " " + argStr);

            using (var process = System.Diagnostics.Process.Start(startInfo))
            {
                // The handlers are attached before BeginOutputReadLine and BeginErrorReadLine;
                // events raised before that would be missed.
                process.OutputDataReceived += (sender, e) =>
               {
                   // Empty lines are dropped; stdout goes to Info and stderr to Error.
                   if (e?.Data != null && e.Data.Count() > 0)
                   {
                       Log.Info($"{cmdStr}: {e.Data}");
                   }
               };

                process.ErrorDataReceived += (sender, e) =>
               {
                   if (e?.Data != null && e.Data.Count() > 0)
                   {
                       Log.Error($"{cmdStr}: {e.Data}");
                   }
               };

                // Both streams are read asynchronously, so a child that fills one pipe cannot
                // stall while the other is waited on.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                // Waits without a timeout, so a hung child blocks the caller.
                process.WaitForExit();

                // Any nonzero exit code counts as failure, whatever the child printed.
                success = process.ExitCode == 0;
            }

            return success;
        }

        /// <summary>
        /// Execute a process using the specified command string.  The stdout of the subprocess is also returned as a string output
        /// </summary>
        /// <param name="cmdStr">The command pathname to be executed</param>
        public static bool ExecuteProcess(string cmdStr, string argStr, out string standardOutput, bool silent = false)
        {
            string error;
            return ExecuteProcess(cmdStr, argStr, out standardOutput, out error, silent);
        }

        /// <summary>
        /// Execute a process using the specified command string.  The stdout of the subprocess is also returned as a string output
        /// </summary>
        /// <param name="cmdStr">The command pathname to be executed</param>
        public static bool ExecuteProcess(string cmdStr, string argStr, out string standardOutput, out string errorOuput, bool silent = false)
        {
            bool success = false;
            System.Diagnostics.ProcessStartInfo startInfo =
                new System.Diagnostics.ProcessStartInfo(cmdStr, argStr)
                {
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

            var stdOutput = string.Empty;
            var stdError = string.Empty;
            var gotErrors = false;

            // silent only suppresses the start message; stderr lines are still logged.
            if (!silent)
            {
                Log.Debug("starting process: " + cmdStr + " " + argStr);
            }

            using (var process = System.Diagnostics.Process.Start(startInfo))
            {
                process.OutputDataReceived += (sender, e) =>
               {
                   if (e.Data != null)
                   {
                       // Lines are joined without line breaks, so the returned text loses the line
                       // boundaries.
                       stdOutput += e.Data;
                   }
               };

                process.ErrorDataReceived += (sender, e) =>
               {
                   if (e.Data != null)
                   {
                       var error = e.Data;
                       stdError += error;
                       // The warning naming the command is logged once, before the first stderr
                       // line.
                       if (!gotErrors)
                       {
                           Log.Error("Application " + cmdStr + " is emitting errors!");
                       }
                       gotErrors = true;
                       Log.Error(error);
                   }
               };

                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                process.WaitForExit();

                // The out values are set only after WaitForExit, so both streams are read to the
                // end before the process object is disposed.
                standardOutput = stdOutput;
                errorOuput = stdError;

                success = process.ExitCode == 0;
            }

            return success;
        }
    }
}
