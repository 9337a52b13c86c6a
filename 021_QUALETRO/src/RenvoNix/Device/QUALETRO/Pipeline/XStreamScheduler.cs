/*
 * Drives a media channel from a weekly schedule: each schedule item covers a start and end offset
 * within the week and carries either one stream content or a play list. GetInitialContent picks
 * the item for the current week time, GetNextContent either steps through the current item's play
 * list or picks another item, and the delay overrides tell the switcher when to start and when to
 * switch. The next item is staged in nextInfo and committed to currInfo by MoveNext only after the
 * base switch succeeds. Failures of the playing module are retried, moved along a play list, or
 * after a delay replaced by the fallback item.
 */
using System;
using System.Linq;

using ValvoRo.Device.QUALETRO.Native;
using Device.QUALETRO;

using ServiceStack.Configuration;

using QUALETRO.Types.Decoder;

namespace RenvoNix.Device.QUALETRO.Pipeline
{
    internal class XStreamScheduler : XStreamSwitcher
    {
        /// <summary>
        /// Sorted by start then end offset in the constructor; the Find searches below rely on that
        /// order to return the earliest matching item.
        /// </summary>
        private readonly StreamScheduler streamSched = null;
        private ScheduleItemInfo currInfo = new ScheduleItemInfo();
        /// <summary>
        /// Set by GetNextContent when it picks a new schedule item; it stays empty when the next
        /// content comes from the current play list.
        /// </summary>
        private ScheduleItemInfo nextInfo = new ScheduleItemInfo();

        /// <summary>
        /// Time of the first failure in a run of retries; DateTime.MinValue means no run is open.
        /// </summary>
        private DateTime lastFailureTime = DateTime.MinValue;

        /// <summary>
        /// A struct, so assigning it copies every field: MoveNext copies nextInfo into currInfo,
        /// and clearing nextInfo afterwards leaves currInfo intact.
        /// </summary>
        private struct ScheduleItemInfo
        {
            public ScheduleItem SchedItem;
            public IStreamItem FallbackItem;
            public PlayList PlayList;
            public System.Collections.Generic.IEnumerator<PlayListItem> PlayListIterator;

            public void Reset()
            {
                SchedItem = null;
                FallbackItem = null;
                PlayList = null;
                PlayListIterator = null;
            }
        }

        /// <summary>
        /// Create a video channel switched by streamSched.
        /// </summary>
        public XStreamScheduler(XMediaSequence media, StreamScheduler sSched, IResolver resolver) : base(resolver)
        {
            Media = media;
            streamSched = sSched.DeepClone() as StreamScheduler;

            streamSched.ScheduleList.Sort(CompareByStartInterval);
        }

        public override void OnStoppedOnFailure(XMSLModuleReturnCodeEventArgs eventArgs)
        {
            ulong moduleHandle = eventArgs.ModuleHandle;

            // Only a failure of the current content's source module is handled; a missing content
            // or module makes the comparison false and falls to the error log.
            if (CurrContent?.SrcModule?.Handle == (nint)moduleHandle)
            {
                Log.Info($"Failure event received: ModuleHandle: {moduleHandle}. Default behavior: Switch to next content.");

                this.Started = false;

                DateTime currTime = Media.PipelineController.TimeProvider.UtcNow;

                if (currInfo.PlayList != null)
                {
                    // Current Content is part of an XPlaylist schedule item.
                    // Immediately switch to the next content in the play list.

                    ExecuteSwitch(this);
                }
                else
                {
                    // Current Content is not part of an XPlaylist schedule item.
                    // Check if N minutes have elapsed since the last retry
                    // If yes, start the fallback content, if any available.
                    // OR
                    // Currently is the fallback content itself.

                    if(streamSched.FallbackStreamItem == null)
                    {
                        // No fallback content is available.
                        // Retry the failed schedule item.

                        CurrContent.OnStoppedOnFailure(eventArgs);
                    }
                    else
                    {
                        // The first failure, or a failure within FallbackStartDelay of the
                        // first one, retries the same item. A failure that comes later than
                        // that switches to the fallback.
                        if (lastFailureTime == DateTime.MinValue ||
                            currTime - lastFailureTime < streamSched.FallbackStartDelay)
                        {
                            // Retry the failed schedule item.

                            CurrContent.OnStoppedOnFailure(eventArgs);

                            // The reference time is the first failure of the run, so the measured
                            // gap is from that failure.
                            if (lastFailureTime == DateTime.MinValue)
                            {
                                lastFailureTime = currTime;
                            }
                        }
                        else
                        {
                            // switch to fallback content.
                            StartFallbackContent();
                            // Example with a five-minute FallbackStartDelay: failures at 0 and 2
                            // minutes retry, the first one setting the reference time; a failure
                            // at 6 minutes starts the fallback, and this line closes the run so
                            // the next failure retries again.
                            lastFailureTime = DateTime.MinValue;
                        }
                    }
                }
            }
            else
            {
                Log.Error($"Un-expected Failure event received: ModuleHandle: {moduleHandle}, NextXModuleHanlde: {NextContent?.SrcModule?.Handle}");
            }
        }

        #region Helper Methods

        /// <summary>
        /// Orders by StartInterval, then by EndInterval; items equal in both compare as 0. For two
        /// items starting at 2h and ending at 3h and 4h, the one ending at 3h sorts first.
        /// </summary>
        protected static int CompareByStartInterval(ScheduleItem first, ScheduleItem second)
        {
            int retVal = 0;

            if (first.StartInterval < second.StartInterval)
            {
                retVal = -1;
            }
            else if (first.StartInterval > second.StartInterval)
            {
                retVal = 1;
            }
            else
            {
                if (first.EndInterval < second.EndInterval)
                {
                    retVal = -1;
                }
                else if (first.EndInterval > second.EndInterval)
                {
                    retVal = 1;
                }
            }

            return retVal;
        }

        #endregion


        #region XStreamSwitcher Implementation

        protected override XMediaContent GetInitialContent()
        {
            XMediaContent media = null;

            TimeSpan currIntervalInWeek = GetWeekTimeInterval();
            // Adding a week lets an item whose end lies beyond the week boundary match a time
            // early in the next week.
            TimeSpan currIntervalPlus1Week = currIntervalInWeek.Add(TimeSpan.FromDays(7));

            // Matches an item covering the current time, or one that started late last week and
            // still runs: with start 6d22h and end 7d2h, a current time of 1h gives 1h < 6d22h and
            // 7d1h < 7d2h, so it matches.
            ScheduleItem schedItem = streamSched.ScheduleList.Find(
                                        x => (currIntervalInWeek >= x.StartInterval && currIntervalInWeek < x.EndInterval)
                                          || (currIntervalInWeek < x.StartInterval && currIntervalPlus1Week < x.EndInterval));
            if (schedItem == null)
            {
                // No item is running now, so the first one starting later this week is taken;
                // GetCurrentStartDelay then computes how long to wait for it.
                schedItem = streamSched.ScheduleList.Find(x => x.StartInterval > currIntervalInWeek);
                if (schedItem == null)
                {
                    // Schedule its first item.
                    schedItem = streamSched.ScheduleList.FirstOrDefault();
                    if (schedItem == null)
                    {
                        throw new Exception("StreamScheduler with an empty list!!");
                    }
                }
            }
            currInfo.SchedItem = schedItem;

            // Stream content plays as one piece bounded by the item's offsets; a play list keeps
            // its own enumerator in currInfo so later calls can step through it.
            if (schedItem.StreamItem is IStreamContent)
            {
                currInfo.PlayList = null;

                media = new XMediaContent(Media, Resolver);
                media.Init(schedItem.StreamItem as IStreamContent, schedItem.StartInterval, schedItem.EndInterval);
            }
            else if (schedItem.StreamItem is PlayList)
            {
                currInfo.PlayList = (PlayList)schedItem.StreamItem;
                currInfo.PlayListIterator = currInfo.PlayList.PlaylistEntries.GetEnumerator();

                // An empty play list leaves media uninitialised.
                media = new XMediaContent(Media, Resolver);
                if (currInfo.PlayListIterator.MoveNext())
                {
                    media.Init(currInfo.PlayListIterator.Current, schedItem.StartInterval, schedItem.EndInterval);
                }
            }

            // Throws when media is null, that is, for another stream item type.
            Log.Info($"GetInitialContent: IStreamContent={media.StreamContent}" +
                 $" start={media.StartInterval}, end={media.EndInterval}");

            return media;
        }

        protected override XMediaContent GetNextContent()
        {
            TimeSpan currInterval = GetWeekTimeInterval();
            TimeSpan remainInterval = currInfo.SchedItem.EndInterval - currInterval;

            bool isPresentContentFromPlaylist = false;

            // The play list continues only while the current content has a known duration shorter
            // than the time left: with 20 minutes left, a 5-minute entry leads to the next entry,
            // while a 25-minute one moves on to another schedule item.
            if (currInfo.PlayList != null &&
                currInfo.SchedItem.StreamItem is PlayList &&
                CurrContent.IsValidDuration() && CurrContent.Duration < remainInterval)
            {
                isPresentContentFromPlaylist = true;
            }

            XMediaContent media = new XMediaContent(Media, Resolver);

            if (isPresentContentFromPlaylist)
            {
                // Get Content from play list, which hasn't been started yet.

                ScheduleItem schedItem = currInfo.SchedItem;

                if (currInfo.PlayListIterator.MoveNext())
                {
                    media.Init(currInfo.PlayListIterator.Current, schedItem.StartInterval, schedItem.EndInterval);
                }
                else
                {
                    // After the last entry the list wraps to its first, so a play list repeats
                    // until its schedule item ends.
                    currInfo.PlayListIterator.Reset();

                    if (currInfo.PlayListIterator.MoveNext())
                    {
                        media.Init(currInfo.PlayListIterator.Current, schedItem.StartInterval, schedItem.EndInterval);
                    }
                    else
                    {
                        media.Reset();
                    }
                }
            }
            else
            {
                // Find a right time slot and init Content with it

                ScheduleItem schedItem = streamSched.ScheduleList.Find(x => x != currInfo.SchedItem && x.EndInterval > currInterval);
                // The search above takes, in sorted order, the first item other than the current
                // one whose end is still ahead; when none remains this week, the first item is
                // taken, which next plays in the following week.
                if (schedItem == null)
                {
                    // Schedule its first item.
                    schedItem = streamSched.ScheduleList.FirstOrDefault();
                    if (schedItem == null)
                    {
                        throw new Exception("StreamScheduler with an empty list!!");
                    }
                }
                // Staged only; MoveNext promotes it to currInfo after the base class reports the
                // switch as Ok.
                nextInfo.SchedItem = schedItem;

                if (schedItem != null)
                {
                    if (schedItem.StreamItem is IStreamContent)
                    {
                        nextInfo.PlayList = null;
                        media.Init(schedItem.StreamItem as IStreamContent, schedItem.StartInterval, schedItem.EndInterval);
                    }
                    else if (schedItem.StreamItem is PlayList)
                    {
                        nextInfo.PlayList = (PlayList)schedItem.StreamItem;
                        nextInfo.PlayListIterator = nextInfo.PlayList.PlaylistEntries.GetEnumerator();

                        if (nextInfo.PlayListIterator.MoveNext())
                        {
                            media = new XMediaContent(Media, Resolver);
                            media.Init(nextInfo.PlayListIterator.Current, schedItem.StartInterval, schedItem.EndInterval);
                        }
                    }
                }
            }

            Log.Info($"GetNextContent: IStreamContent={media.StreamContent}" +
                $" start={media.StartInterval}, end={media.EndInterval}");

            return media;
        }

        protected override TimeSpan GetCurrentStartDelay()
        {
            // Calculate time slot delay for starting of the schedule.

            TimeSpan currInterval = GetWeekTimeInterval();
            TimeSpan currIntervalPlus1Week = currInterval.Add(TimeSpan.FromDays(7));

            TimeSpan startDelay = TimeSpan.Zero;

            // Content whose slot has already ended this week waits for the same slot next week: at
            // 6d23h, with start 1h and end 3h, the delay is 7d - 6d23h + 1h = 2h. Inside the slot
            // the delay stays zero.
            if (currInterval >= CurrContent.EndInterval)
            {
                startDelay = TimeSpan.FromDays(7) - currInterval + CurrContent.StartInterval;
            }
            else if (currInterval < CurrContent.StartInterval)
            {
                startDelay = CurrContent.StartInterval - currInterval;
            }
            else
            {
                bool isValid = (currInterval >= CurrContent.StartInterval && currInterval < CurrContent.EndInterval) ||
                               (currInterval < CurrContent.StartInterval && currIntervalPlus1Week < CurrContent.EndInterval);

                if (!isValid)
                {
                    throw new Exception($"Un-Expected Scheduler timing: currentInterval={currInterval}, ContentStartInterval={CurrContent.StartInterval}, ContentEndInterval={CurrContent.EndInterval}");
                }
            }

            return startDelay;
        }

        protected override TimeSpan GetCurrentSwitchDelay()
        {
            TimeSpan currInterval = GetWeekTimeInterval();
            // The switch comes at the end of the schedule item, or earlier when the content has a
            // known shorter duration: at 8h with the item ending at 10h, a 30-minute content
            // switches after 30 minutes, one without a valid duration after 2 hours.
            TimeSpan switchDelay = currInfo.SchedItem.EndInterval - currInterval;

            if(CurrContent.IsValidDuration() && CurrContent.Duration < switchDelay)
            {
                switchDelay = CurrContent.Duration;
            }

            return switchDelay;
        }

        protected override LowLevelReturnCode MoveNext()
        {
            // The staged choice is committed only when the base switch returns Ok, so a failed
            // switch keeps currInfo and its play-list position; an empty nextInfo means the
            // current play list simply advanced.
            LowLevelReturnCode retVal = base.MoveNext();
            if (retVal == LowLevelReturnCode.Ok)
            {
                if (nextInfo.SchedItem != null)
                {
                    currInfo = nextInfo;
                    nextInfo.Reset();
                }
            }
            return retVal;
        }
        #endregion


        #region Internal Methods

        /// <summary>
        /// Get Time Interval elapsed in the current week.
        /// </summary>
        protected TimeSpan GetWeekTimeInterval()
        {
            // Offset into the current week from the pipeline's time provider; every schedule
            // comparison in this class uses it.
            return Media.PipelineController.TimeProvider.GetWeekTimeInterval();
        }

        /// <summary>
        /// Replaces the failing content in place with the scheduler's fallback item: the current
        /// object is destroyed and re-initialised, reconnected through the media sequence and
        /// started again, while currInfo keeps the current schedule item.
        /// </summary>
        private void StartFallbackContent()
        {
            CurrContent.Destroy();

            if (streamSched.FallbackStreamItem is IStreamContent)
            {
                // A stream fallback plays within the current item's offsets; a play-list fallback
                // sets currInfo.PlayList, so later failures of it take the play-list branch of
                // OnStoppedOnFailure.
                currInfo.PlayList = null;

                CurrContent.Init(streamSched.FallbackStreamItem as IStreamContent,
                                 currInfo.SchedItem.StartInterval, currInfo.SchedItem.EndInterval);
            }
            else if (streamSched.FallbackStreamItem is PlayList)
            {
                currInfo.PlayList = (PlayList)streamSched.FallbackStreamItem;
                currInfo.PlayListIterator = currInfo.PlayList.PlaylistEntries.GetEnumerator();

                if (currInfo.PlayListIterator.MoveNext())
                {
                    CurrContent.Init(currInfo.PlayListIterator.Current);
                }
            }

            Media.ConnectAll(CurrContent);

            Started = false;
            Start();
        }
        #endregion
    }
}
