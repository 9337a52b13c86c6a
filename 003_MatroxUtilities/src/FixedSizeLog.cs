/*
 * Appends lines to one file and keeps a running size count in memory, seeded from the file's
 * length at construction. Before each write, Log checks whether the count plus the new text would
 * reach the limit. It then either deletes the file and restarts from zero or drops the new text,
 * as the chosen LogFullBehavior says. A lock keeps the check, the write and the count update
 * together for each call.
 */
using System;
using System.IO;
using System.Security.Permissions;
using System.Security;

namespace Matrox.Utilities
{
    public enum LogFullBehavior
    {
        FlushExistingContent,
        DiscardNewContent
    }

    public class FixedSizeLog//without any log rolling.
    {
        private string filePath;
        private long maxFileSize;
        private long currentFileSize;
        private LogFullBehavior behavior;
        private object syncLock = new object();
        public FixedSizeLog(string filePath, long maxFileSize, LogFullBehavior behavior)
        {
            this.filePath = filePath;
            this.maxFileSize = maxFileSize;
            this.behavior = behavior;

                FileInfo fileInfo = new FileInfo(this.filePath);
                if (fileInfo.Exists)
                {
                    currentFileSize = fileInfo.Length;
                }
                else
                {
                    currentFileSize = 0;
                }
        }
         	
        public void Log(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            bool canWrite = true;
            lock (syncLock)
            {
            // For example, with a limit of 100 and a count of 90, a 10-character line gives 100,
            // which reaches the limit.
            if (currentFileSize + text.Length >= maxFileSize)
            {
                switch (behavior)
                {
                    case LogFullBehavior.FlushExistingContent:
                        File.Delete(filePath);
                        currentFileSize = 0;
                        break;
                    case LogFullBehavior.DiscardNewContent:
                        canWrite = false;
                        break;
                }
            }

            if (canWrite)
            {
                using (StreamWriter sw = new StreamWriter(filePath, true))
                {
                    sw.WriteLine(text);
                }

                // The count also includes the line terminator that WriteLine appends.
                currentFileSize += (text.Length + Environment.NewLine.Length);
            }
        }
    }
    }
}
