using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using Garvevik.Device.Types;
using Garvevik.Types;

namespace Garvevik.Device
{
    /// <summary>
    /// Device server class.
    /// </summary>
    public class RemoteDeviceServer : MarshalByRefObject, IRemoteDeviceServer
    {
        #region InternalEventHandling
        /// <summary>
        /// Handlers whose remote call failed are gathered here and removed from the event the next
        /// time it is raised, under the same lock that guards that event.
        /// </summary>
        private List<EventHandler<StatisticsCreatedEventArgs>> statisticsCreatedDelegatesToRemove =
            new List<EventHandler<StatisticsCreatedEventArgs>>();
        private List<EventHandler<InfoChangedEventArgs>> infoChangedDelegatesToRemove =
           new List<EventHandler<InfoChangedEventArgs>>();
        private List<EventHandler<SettingsChangedEventArgs>> settingsChangedAutonomouslyDelegatesToRemove =
           new List<EventHandler<SettingsChangedEventArgs>>();

        /// <summary>
        /// Each event has its own lock, shared by its add and remove accessors and by its relay
        /// handler.
        /// </summary>
        private object infoChangedSyncLock = new object(); // Used by Info and Status
        private object statisticsCreatedSyncLock = new object();
        private object settingsChangedAutonomouslySyncLock = new object();
        #endregion InternalEventHandling 

        #region IRemoteDeviceServer Members

        /// <summary>
        /// Event Info or Status changed.
        /// </summary>
        public event EventHandler<InfoChangedEventArgs> InfoChanged
        {
            add
            {
                lock (this.infoChangedSyncLock)
                {
                    this.InfoChangedInternal += value;
                }
            }

            remove
            {
                lock (this.infoChangedSyncLock)
                {
                    this.InfoChangedInternal -= value;
                }
            }
        }

        /// <summary>
        /// Event statistics created.
        /// </summary>
        public event EventHandler<StatisticsCreatedEventArgs> StaticticsCreated
        {
            add
            {
                lock (this.statisticsCreatedSyncLock)
                {
                    this.StatisticsCreatedInternal += value;
                }
            }

            remove
            {
                lock (this.statisticsCreatedSyncLock)
                {
                    this.StatisticsCreatedInternal -= value;
                }
            }
        }

        /// <summary>
        /// Event Settings changed without user intervention.
        /// </summary>
        public event EventHandler<SettingsChangedEventArgs> SettingsChangedAutonomously
        {
            add
            {
                lock (this.settingsChangedAutonomouslySyncLock)
                {
                    this.SettingsChangedAutonomouslyInternal += value;
                }
            }

            remove
            {
                lock (this.settingsChangedAutonomouslySyncLock)
                {
                    this.SettingsChangedAutonomouslyInternal -= value;
                }
            }
        }
        #endregion

        /// <summary>
        /// Obtain a lifetime service object to control the lifetime policy for this instance.
        /// </summary>
        /// <returns>null.</returns>
        public override object InitializeLifetimeService()
        {
            // A null lifetime service keeps this remoted object alive for as long as the process
            // runs, so it is never collected while clients still hold a proxy.
            return null;
        }

        /// <summary>
        /// Reboot the SCE the server is client of.
        /// </summary>
        /// <returns>The result of the command.</returns>
        public DeviceResult RebootDevice()
        {
            return DeviceBase.RebootDevice();
        }

        /// <summary>
        /// Returns the device information.
        /// </summary>
        /// <returns>The Info Data result.</returns>
        public DeviceInfoData GetInfoData()
        {
            return DeviceBase.BaseInstance.GetInfoData();
        }

        /// <summary>
        /// Returns the device settings.
        /// </summary>
        /// <returns>Setting result.</returns>
        public DeviceSettingsData GetSettingsData()
        {
            return DeviceBase.BaseInstance.GetSettingsData();
        }

        /// <summary>
        /// Sets the device settings.
        /// </summary>
        /// <param name="settingsData">The new device settings to use.</param>
        /// <param name="extraData">Extra settings data from the client.</param>
        /// <returns>Result of the ResultCollection.</returns>
        public ResultCollection SetSettingsData(DeviceSettingsData settingsData, DeviceSettingsExtraData extraData)
        {
            // The false argument is always passed for calls that come from remote clients.
            return DeviceBase.BaseInstance.Apply(settingsData, extraData, false);
        }

        /// <summary>
        /// Gets the active boot partition.
        /// </summary>
        /// <returns>Get the current boot partition.</returns>
        public PartitionSelect GetPartitionSelect()
        {
            return DeviceBase.BaseInstance.GetSelectedBootPartition();
        }

        /// <summary>
        /// Sets the boot partition selected by the user.
        /// </summary>
        /// <param name="partitionSelect">The new boot partition, to be used on next boot.</param>
        /// <returns>Set result.</returns>
        public Result SetPartitionSelect(PartitionSelect partitionSelect)
        {
            return DeviceBase.BaseInstance.SetSelectedBootPartition(partitionSelect);
        }

        /// <summary>
        /// Sets the device time.
        /// </summary>
        /// <param name="time">Time to set.</param>
        /// <returns>Set result.</returns>
        public Result SetTime(SystemTime time)
        {
            return DeviceBase.BaseInstance.SetTime(time);
        }

        /// <summary>
        /// Gets the device default settings.
        /// </summary>
        /// <returns>Default settings.</returns>
        public DeviceSettingsData GetDefaultSettings()
        {
            return DeviceBase.BaseInstance.DefaultSettings;
        }

        /// <summary>
        /// Starts the device thread.
        /// </summary>
        public void StartDeviceThread()
        {
            DeviceBase.BaseInstance.StartDeviceThread();
        }

        /// <summary>
        /// Subscribes to Info, Status, Statistics and SettingsChangedAutonomously events of the Base instance.
        /// </summary>
        protected void Attach()
        {
            // Each call adds another subscription, so Attach should be matched by exactly one
            // Detach.
            DeviceBase.BaseInstance.InfoChanged += new EventHandler<InfoChangedEventArgs>(this.InfoChangedEventHandler);
            DeviceBase.BaseInstance.StatisticsCreated += new EventHandler<StatisticsCreatedEventArgs>(this.StaticticsCreatedEventHandler);
            DeviceBase.BaseInstance.SettingsChangedAutonomously += new EventHandler<SettingsChangedEventArgs>(this.SettingsChangedAutonomouslyEventHandler);
        }

        /// <summary>
        /// Unsubscribes to Info, Status, Statistics and SettingsChangedAutonomously events of the Base instance.
        /// </summary>
        protected void Detach()
        {
            // A new delegate for the same target and method is equal to the one added, so -=
            // removes the subscription made in Attach.
            DeviceBase.BaseInstance.InfoChanged -= new EventHandler<InfoChangedEventArgs>(this.InfoChangedEventHandler);
            DeviceBase.BaseInstance.StatisticsCreated -= new EventHandler<StatisticsCreatedEventArgs>(this.StaticticsCreatedEventHandler);
            DeviceBase.BaseInstance.SettingsChangedAutonomously -= new EventHandler<SettingsChangedEventArgs>(this.SettingsChangedAutonomouslyEventHandler);
        }
        
        /// <summary>
        /// Statistics event handler.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void StaticticsCreatedEventHandler(object sender, StatisticsCreatedEventArgs e)
        {
            //Copy, sync
            Delegate[] invocationList = null;
            lock (this.statisticsCreatedSyncLock)
            {
                // Handlers that failed before are taken off first, so a client that has
                // disconnected is called at most once after it fails.
                if (null != StatisticsCreatedInternal)
                {
                    foreach (EventHandler<StatisticsCreatedEventArgs> eh in this.statisticsCreatedDelegatesToRemove)
                    {
                        StatisticsCreatedInternal -= eh;
                    }

                    this.statisticsCreatedDelegatesToRemove.Clear();
                    if (StatisticsCreatedInternal != null)
                    {
                        // The invocation list is copied under the lock and the handlers are called
                        // outside it, so a client that subscribes or unsubscribes during the calls
                        // does not block them or change the list being walked.
                        invocationList = StatisticsCreatedInternal.GetInvocationList();
                    }
                }

                if (invocationList == null)
                {
                    //need to set this so the ForEach doesnt crap on a null
                    invocationList = new Delegate[0];
                }
            }

            // covered by delegates with method name that catch a remoting exceptions.
            foreach (Delegate del in invocationList)
            {
                EventHandler<StatisticsCreatedEventArgs> de = null;
                try
                {
                    // Each handler is called one at a time, so the same handler is not called at
                    // once by two threads raising this event.
                    lock (del)
                    {
                        de = (EventHandler<StatisticsCreatedEventArgs>)del;
                        de(this, e);
                    }
                }
                catch (RemotingException)
                {
                    lock (this.statisticsCreatedSyncLock)
                    {
                        this.statisticsCreatedDelegatesToRemove.Add(de);
                    }
                }
            }
        }

        /// <summary>
        /// Info proerty changed.
        /// </summary>
        /// <param name="sender">Sengder.</param>
        /// <param name="e">Info changed eventargs.</param>  
        private void InfoChangedEventHandler(object sender, InfoChangedEventArgs e)
        {
            //Copy, sync
            Delegate[] invocationList = null;
            lock (this.infoChangedSyncLock)
            {
                if (null != InfoChangedInternal)
                {
                    //remove any previously invalid delegates
                    foreach (EventHandler<InfoChangedEventArgs> eh in this.infoChangedDelegatesToRemove)
                    {
                        InfoChangedInternal -= eh;
                    }

                    this.infoChangedDelegatesToRemove.Clear();
                    if (InfoChangedInternal != null)
                    {
                        // The same copy-then-call pattern is used for the Info and Status event.
                        invocationList = InfoChangedInternal.GetInvocationList();
                    }
                }

                if (invocationList == null)
                {
                    //need to set this so the ForEach doesnt crap on a null
                    invocationList = new Delegate[0];
                }
            }


            // covered by delegates with method name that catch a remoting exceptions.
            foreach (Delegate del in invocationList)
            {
                EventHandler<InfoChangedEventArgs> de = null;
                try
                {
                    lock (del)
                    {
                        de = (EventHandler<InfoChangedEventArgs>)del;
                        de(this, e);
                    }
                }
                catch (RemotingException)
                {
                    lock (this.infoChangedSyncLock)
                    {
                        this.infoChangedDelegatesToRemove.Add(de);
                    }
                }
            }
        }

        /// <summary>
        /// Settings changed event handler (internal).
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Settings changed event args.</param>
        private void SettingsChangedAutonomouslyEventHandler(object sender, SettingsChangedEventArgs e)
        {
            //Copy, sync
            Delegate[] invocationList = null;
            lock (this.settingsChangedAutonomouslySyncLock)
            {
                if (null != SettingsChangedAutonomouslyInternal)
                {
                    foreach (EventHandler<SettingsChangedEventArgs> eh in this.settingsChangedAutonomouslyDelegatesToRemove)
                    {
                        SettingsChangedAutonomouslyInternal -= eh;
                    }

                    this.settingsChangedAutonomouslyDelegatesToRemove.Clear();
                    if (SettingsChangedAutonomouslyInternal != null)
                    {
                        // The same copy-then-call pattern is used for the settings-changed event.
                        invocationList = SettingsChangedAutonomouslyInternal.GetInvocationList();
                    }
                }

                if (invocationList == null)
                {
                    //need to set this so the ForEach doesnt crap on a null
                    invocationList = new Delegate[0];
                }
            }

            // covered by delegates with method name that catch a remoting exceptions.
            foreach (Delegate del in invocationList)
            {
                EventHandler<SettingsChangedEventArgs> de = null;
                try
                {
                    lock (del)
                    {
                        de = (EventHandler<SettingsChangedEventArgs>)del;
                        de(this, e);
                    }
                }
                catch (RemotingException)
                {
                    lock (this.settingsChangedAutonomouslySyncLock)
                    {
                        this.settingsChangedAutonomouslyDelegatesToRemove.Add(de);
                    }
                }
            }
        }

        /// <summary>
        /// Info, Status, Statistics and SettingsChangedAutonomously events (internal).
        /// </summary>
        private event EventHandler<InfoChangedEventArgs> InfoChangedInternal;
        /// <summary>
        /// These backing events are the ones actually raised; the public events only add and remove
        /// handlers here under their locks.
        /// </summary>
        private event EventHandler<StatisticsCreatedEventArgs> StatisticsCreatedInternal;
        private event EventHandler<SettingsChangedEventArgs> SettingsChangedAutonomouslyInternal;
    }
}
