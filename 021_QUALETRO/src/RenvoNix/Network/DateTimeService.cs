/*
 * Caches NTP and time-zone details read from an optional date-time context, refreshing them on a
 * background task every 10 seconds. The constructor registers the refresh callback with the
 * background task manager, and Dispose, which the finalizer also calls, removes it. A refresh pass
 * writes the fields under the same lock the property getters take, so readers wait while a pass is
 * writing. Until the first successful pass, the getters return the fields' default values.
 */
#region Using Directives

using System;
using Funq;
using log4net;
using QUALETRO.Types;
using QUALETRO.Types.Decoder.ContextDetails;
using System.Reflection;
using RenvoNix.Utils;
using RenvoNix.Network.DateTimeContext;
using System.Threading.Tasks;
using System.Collections.Generic;

#endregion // Using Directives

namespace RenvoNix.Network
{
    public class DateTimeService: IDateTimeService
    {
        static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IBackgroundTaskManager backgroundTaskManager;
        private readonly IDateTimeContext datetimeContext;
        private bool isNTPSynchronized;
        private string ntpServerAddress;
        private DeviceTimeZone timeZone;

        private readonly object syncObject = new object();

        public DateTimeService(Container container)
        {
            // The context is optional. When it is not registered, the field stays null and every
            // refresh pass leaves the cached values unchanged.
            datetimeContext = container.TryResolve<IDateTimeContext>() ?? null;
            backgroundTaskManager = container.Resolve<IBackgroundTaskManager>();

            backgroundTaskManager.Add(UpdateThread, TimeSpan.FromSeconds(10));
        }

        ~DateTimeService() => Dispose();

        public bool IsNTPSynchronized
        {
            get
            {
                lock (syncObject)
                {
                    return isNTPSynchronized;
                }
            }
        }

        public string NTPServerAddress
        {
            get
            {
                lock (syncObject)
                {
                    return ntpServerAddress;
                }
            }
        }

        public DeviceTimeZone TimeZone
        {
            get
            {
                lock (syncObject)
                {
                    return timeZone;
                }
            }
        }

        public void Dispose()
        {
            backgroundTaskManager.Remove(UpdateThread);
        }

        private async Task UpdateThread(SubTask task, System.Threading.CancellationToken token)
        {
            try
            {
                token.ThrowIfCancellationRequested();

                lock (syncObject)
                {
                    if (datetimeContext != null)
                    {
                        // Each .Result blocks this background callback until the context answers,
                        // and the lock is held the whole time. If one call fails, fields assigned
                        // before it keep their new values, later ones keep the previous pass's
                        // values, and the catch below logs the exception.
                        ntpServerAddress = datetimeContext.GetNTPServerAddressAsync().Result;
                        isNTPSynchronized = datetimeContext.GetNTPSynchronizedAsync().Result;
                        timeZone = datetimeContext.GetTimezoneAsync().Result.ToTimeZone();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warn($"Failed to fetch date time information with this exception: {e}");
            }

            await Task.CompletedTask;
        }
    }
}
