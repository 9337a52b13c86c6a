/*
 * Keeps a cached Context in step with a source Context by comparing per-section counters kept in a
 * MarkMap. A section is deep-cloned into the cache only when the source counter is higher, and a
 * higher boot counter first wipes the cache. UpdateFromAndFillResponse works the other way: it
 * compares section contents, bumps the cache counter for each changed section, and then builds a
 * response holding only the sections newer than the requester's marks. Logs are handled separately
 * by CopyNewLogs, where the counter is a running total of messages and the cache keeps a bounded
 * tail.
 */
using System;
using System.Linq;
using QUALETRO.Types.Decoder.ContextDetails;
using QUALETRO.Types.Extensions;

namespace QUALETRO.Types.Decoder.Extensions
{
    public static class ContextExtensions
    {
        /// <summary>
        /// Upper bound on the entries kept in a NewLogs array, and on the entries appended in one
        /// copy.
        /// </summary>
        public const int MaxDevCacheLogLines = 1000;

        public static void UpdateFrom(this Context cache, Context source)
        {
            if (cache.MarkMap == null)
            {
                cache.MarkMap = new MarkMap();
            }

            // A newer boot counter in the source invalidates everything cached. Reset empties the
            // MarkMap, so every section counter below is then compared against 0 and copied again.
            if (cache.NeedUpdate(source, "General.BootKey"))
            {
                cache.Reset();
            }

            // The two key marks are copied without data, so the boot check above keeps comparing
            // against the latest boot counter.
            foreach (var markName in new[]
                {"General.BootKey", "General.UserAccountKey"})
                if (cache.NeedUpdate(source, markName))
                {
                    cache.SetMark(markName, source.GetMark(markName).Value);
                }

            // Copies the mark first and then runs the section copy. It does nothing when the
            // source mark is missing or not higher.
            void InternalUpdate(string markName, Action updateAction)
            {
                if (cache.NeedUpdate(source, markName))
                {
                    cache.SetMark(markName, source.GetMark(markName).Value);
                    updateAction.Invoke();
                }
            }

            // Creates Info on demand, since Reset or a fresh cache leaves it null.
            void InfoInternalUpdate(Action updateAction)
            {
                if (cache.Info == null)
                {
                    cache.Info = new Information();
                }

                updateAction.Invoke();
            }

            InternalUpdate("Info.StaticInformationKey",
                () => InfoInternalUpdate(() =>
                    cache.Info.StaticInformation = source.Info.StaticInformation.DeepCloneInferred()));
            InternalUpdate("Info.VersionsInformationKey",
                () => InfoInternalUpdate(() =>
                    cache.Info.VersionsInformation = source.Info.VersionsInformation.DeepCloneInferred()));
            InternalUpdate("Info.GenericInformationKey",
                () => InfoInternalUpdate(() =>
                    cache.Info.GenericInformation = source.Info.GenericInformation.DeepCloneInferred()));
            InternalUpdate("Info.PipelineInformationKey",
                () => InfoInternalUpdate(() =>
                    cache.Info.PipelineInformation = source.Info.PipelineInformation.DeepCloneInferred()));
            InternalUpdate("Info.StreamInformationKey",
                () => InfoInternalUpdate(() =>
                    cache.Info.StreamsInformation = source.Info.StreamsInformation.DeepCloneInferred()));

            InternalUpdate("SettingsKey", () => cache.Settings = source.Settings.DeepCloneInferred());
            InternalUpdate("StatisticsKey",
                () => cache.Statistics = source.Statistics.DeepCloneInferred());

            // Runs after the section updates and does its own NewLogsKey comparison.
            CopyNewLogs(source, cache);
        }

        public static Context UpdateFromAndFillResponse(this Context cache, Context source,
            MarkMap requestMarkMap)
        {
            // A null source section gives null == false, which is false, so it is never copied.
            // Only a non-null section that differs by Equals is cloned and gets its counter
            // incremented.
            if ((source.Info?.StaticInformation?.Equals(cache.Info.StaticInformation) == false))
            {
                cache.IncMark("Info.StaticInformationKey");
                cache.Info.StaticInformation = source.Info.StaticInformation.DeepCloneInferred();
            }

            if ((source.Info?.VersionsInformation?.Equals(cache.Info.VersionsInformation) == false))
            {
                cache.IncMark("Info.VersionsInformationKey");
                cache.Info.VersionsInformation = source.Info.VersionsInformation.DeepCloneInferred();
            }

            if ((source.Info?.GenericInformation?.Equals(cache.Info.GenericInformation) == false))
            {
                cache.IncMark("Info.GenericInformationKey");
                cache.Info.GenericInformation = source.Info.GenericInformation.DeepCloneInferred();
            }

            if ((source.Info?.PipelineInformation?.Equals(cache.Info.PipelineInformation) == false))
            {
                cache.IncMark("Info.PipelineInformationKey");
                cache.Info.PipelineInformation = source.Info.PipelineInformation.DeepCloneInferred();
            }

            if ((source.Info?.StreamsInformation?.Equals(cache.Info.StreamsInformation) == false))
            {
                cache.IncMark("Info.StreamInformationKey");
                cache.Info.StreamsInformation = source.Info.StreamsInformation.DeepCloneInferred();
            }

            CopyNewLogs(source, cache);

            if ((source.Settings?.Equals(cache.Settings) == false))
            {
                cache.IncMark("SettingsKey");
                cache.Settings = source.Settings.DeepCloneInferred();
            }

            if ((source.Statistics?.Equals(cache.Statistics) == false))
            {
                cache.IncMark("StatisticsKey");
                cache.Statistics = source.Statistics.DeepCloneInferred();
            }

            // Starting from the requester's marks means UpdateFrom copies only the sections whose
            // cache counter now exceeds what the requester last saw. If the requester's boot mark
            // is behind, the whole cache is sent again.
            var responseInstance = new Context
            {
                MarkMap = requestMarkMap.DeepCloneInferred()
            };
            responseInstance.UpdateFrom(cache);
            return responseInstance;
        }

        public static bool NeedUpdate(this Context cache, Context source, string markName)
        {
            // A missing cache mark counts as 0. A missing source mark stays null, and a lifted
            // null > x is false, so a missing source mark never triggers an update.
            ulong cacheMarkValue = cache.GetMark(markName) ?? 0;
            var sourceMarkValue = source.GetMark(markName);

            return sourceMarkValue > cacheMarkValue;
        }

        public static ulong? GetMark(this Context instance, string markName)
        {
            var markMap = instance.MarkMap ?? new MarkMap();

            if (markMap.TryGetValue(markName, out var retVal))
            {
                return retVal;
            }

            return null;
        }

        public static void Reset(this Context instance)
        {
            // Clears the marks as well as the data, so the cache counts as never having received
            // anything.
            instance.MarkMap = new MarkMap();
            instance.Info = null;
            instance.Settings = null;
            instance.NewLogs = null;
            instance.Statistics = null;
        }

        public static void SetMark(this Context instance, string markName, ulong value)
        {
            if (instance.MarkMap == null)
            {
                instance.MarkMap = new MarkMap();
            }

            instance.MarkMap[markName] = value;
        }

        public static void IncMark(this Context instance, string markName)
        {
            // Writes straight into MarkMap, so MarkMap must already be non-null. A missing mark
            // becomes 1.
            instance.MarkMap[markName] = (instance.GetMark(markName) ?? 0) + 1;
        }

        public static void Log(this Context dstContext, params string[] messages)
        {
            // Sends the messages through a one-entry temporary source context, so they go through
            // the same tail-keeping copy as synced logs.
            var curTime = new SystemTime(DateTime.UtcNow);

            var srcContext = new Context();
            // The counter advances by the number of messages, even though they are stored as one
            // joined entry. With a counter of 5 and two messages it becomes 7, and one LogMessage
            // is appended.
            srcContext.MarkMap = new MarkMap
            {
                ["NewLogsKey"] = (dstContext.GetMark("NewLogsKey") ?? 0) + (ulong)messages.Length
            };
            srcContext.NewLogs = new[]
            {
                new LogMessage
                {
                    Time = curTime,
                    Message = string.Join("\n", messages)
                }
            };

            CopyNewLogs(srcContext, dstContext);
        }

        private static void CopyNewLogs(Context source, Context cache)
        {
            // NewLogsKey is a running total of messages, not an index into the array. The
            // difference between the two totals is how many messages the cache has not seen.
            var srcMarkValue = (long)(source?.GetMark("NewLogsKey") ?? 0);
            var dstMarkValue = (long)(cache?.GetMark("NewLogsKey") ?? 0);

            if (srcMarkValue > dstMarkValue)
            {
                cache.SetMark("NewLogsKey", (ulong)srcMarkValue);

                var srcNewLogs = source.NewLogs;
                var dstCurLogs = cache.NewLogs?.Length ?? 0;
                // The entries to append are bounded by the entries the source actually holds, by
                // the counter gap, and by the cap.
                var missingLines = (int)Math.Min(Math.Min(srcNewLogs.Count(), srcMarkValue - dstMarkValue),
                    MaxDevCacheLogLines);

                // Existing entries that still fit are kept from the end of the old array. Example:
                // the cache has 999 entries and mark 999, and the source has mark 1002 with 5
                // entries. Then missingLines is min(5, 3, 1000) = 3, curLength is min(1002, 1000)
                // = 1000, and the last 997 old entries are followed by the last 3 source entries.
                var curLength = Math.Min(dstCurLogs + missingLines, MaxDevCacheLogLines);
                var newLogs = new LogMessage[curLength];

                var prevNumberOfLogs = curLength - missingLines;
                if (prevNumberOfLogs > 0)
                {
                    Array.Copy(cache.NewLogs, cache.NewLogs.Length - prevNumberOfLogs, newLogs, 0,
                        prevNumberOfLogs);
                }

                Array.Copy(srcNewLogs, srcNewLogs.Count() - missingLines, newLogs, prevNumberOfLogs,
                    missingLines);

                cache.NewLogs = newLogs;
            }
        }
    }
}
