/*
 * Keeps a cached copy of network settings from a network context, refreshed every 10 seconds by a
 * callback. The constructor registers the callback with the background task manager, and Dispose
 * or the finalizer removes it. Reads return the cached copy, while writes go straight to the
 * context. A value just set therefore shows up in Settings only after the next refresh pass reads
 * it back.
 */
#region Using Directives

using System;
using Funq;
using log4net;
using QUALETRO.Types.Decoder.ContextDetails;
using System.Reflection;
using RenvoNix.Utils;
using System.Threading.Tasks;
using System.Collections.Generic;

#endregion // Using Directives
    
namespace RenvoNix.Network
{
    public class NetworkService: INetworkService
    {
        static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IBackgroundTaskManager backgroundTaskManager;
        private readonly INetworkContext networkContext;
        private Settings settings;

        private readonly object syncObject = new object();

        public NetworkService(Container container)
        {
            networkContext = container.TryResolve<INetworkContext>() ?? null;
            backgroundTaskManager = container.Resolve<IBackgroundTaskManager>();

            backgroundTaskManager.Add(UpdateThread, TimeSpan.FromSeconds(10));
        }

        ~NetworkService() => Dispose();

        public Settings Settings
        {
            get
            {
                lock (syncObject)
                {
                    return settings;
                }
            }
            set
            {
                lock (syncObject)
                {
                    networkContext.Settings = value;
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
                // A cancelled token raises OperationCanceledException, which the catch below also
                // logs as a warning.
                token.ThrowIfCancellationRequested();

                lock (syncObject)
                {
                    settings = networkContext.Settings;
                }
            }
            catch (Exception e)
            {
                // Only the exception message is logged, so no stack trace is recorded, and the
                // cached settings keep their last value.
                Log.Warn("Failed to fetch network settings with this exception: " + e.Message);
            }

            await Task.CompletedTask;
        }
    }
}
