/*
 * Connects this process over .NET Remoting IPC to a remote decoder or encoder server and caches
 * the resulting proxy in static fields. InitDeviceType must run first, because EnsureInitDone
 * returns false while the device type is unknown. EnsureInitDone works lazily: it registers an
 * unhandled-exception logger once, creates and registers a client channel, then gets the server
 * object through a factory's Instance property. ResetRemoting removes the channel and clears the
 * proxy and flag so that the next EnsureInitDone builds the connection again.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

using Utilities.Device;

using Garvevik.Device.Types;
using Garvevik.Types;

namespace Garvevik.WebServiceUtils
{
    public static class WebServiceUtils
    {
        #region Fields
        private static IpcClientChannel clientChannel;
        private static IRemoteDeviceServer remoteBaseDevice = null;
        /// <summary>
        /// Starts as UnknownDevice, so EnsureInitDone fails until InitDeviceType sets Decoder or
        /// Encoder.
        /// </summary>
        private static DeviceType deviceType = DeviceType.UnknownDevice;
        /// <summary>
        /// Becomes true only when both the channel and the proxy exist, and every later
        /// EnsureInitDone call then returns at once.
        /// </summary>
        private static bool initDone = false;
        /// <summary>
        /// ResetRemoting leaves this flag set, so the handler is attached to the AppDomain only
        /// once per process.
        /// </summary>
        private static bool unhandledExceptionHandlerIsRegistered = false;
        #endregion

        #region Properties
        public static IRemoteDeviceServer RemoteBaseDevice
        {
            get { return remoteBaseDevice; }
            private set { remoteBaseDevice = value; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Once the proxy is set or initDone is true, changing the type has no effect until
        /// ResetRemoting clears them.
        /// </summary>
        public static void InitDeviceType(DeviceType processDeviceType)
        {
            deviceType = processDeviceType;
        }

        // The method is used for connection reset.
        public static void ResetRemoting()
        {
            // unregister channel           
            if (clientChannel != null)
            {
                // Only a channel whose name matches clientChannel is unregistered. clientChannel
                // is then cleared, so EnsureInitDone creates and registers a new one.
                foreach (IChannel chan in ChannelServices.RegisteredChannels)
                    if (clientChannel.ChannelName == chan.ChannelName)
                        ChannelServices.UnregisterChannel((IChannel)clientChannel);

                clientChannel = null;
            }

            RemoteBaseDevice = null;

            initDone = false;
        }

        public static bool EnsureInitDone()
        {
            if (initDone == true)
                return true;

            if (unhandledExceptionHandlerIsRegistered == false)
            {
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
                unhandledExceptionHandlerIsRegistered = true;
            }

            if (clientChannel == null)
            {
                // The current tick count is added to the name so that a channel created after a
                // reset gets a new name.
                string channelName = "SolvitraClientChannel." + DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture);
                IpcClientChannel newChannel = new IpcClientChannel(channelName, new BinaryClientFormatterSinkProvider());

                try
                {
                    // Search for the channel
                    IChannel channel = ChannelServices.GetChannel(newChannel.ChannelName);

                    // Registration happens only when no channel with this name exists, but
                    // clientChannel is set to the new channel in either case.
                    if (channel == null)
                        ChannelServices.RegisterChannel(newChannel, false);

                    clientChannel = newChannel;
                }
                catch (SecurityException)
                {
                    string strError = "Security exception thrown at WebServiceUtils.EnsureInitDone: The call to ChannelServices.RegisterChannel failed!";
                    return false;
                }

                catch (RemotingException)
                {
                    string strError = String.Format(CultureInfo.InvariantCulture, "Remoting Exception thrown at WebServiceUtils.EnsureInitDone: The channel {0} is already registered!", newChannel.ChannelName);
                    return false;
                }
            }

            if (clientChannel == null)
                return false;

            // The channel stays registered here, so a later call that has a known type can reuse
            // it.
            if (deviceType == DeviceType.UnknownDevice)
                return false;

            // Search the remote device object
            try
            {
                // A proxy kept from an earlier partial attempt is reused rather than fetched
                // again.
                if (RemoteBaseDevice == null)
                {
                    if (deviceType == DeviceType.Decoder)
                    {
                        // GetObject only builds a proxy; the server is contacted when Instance is
                        // read, and only a RemotingException from that call is caught.
                        IRemoteDecoderServerFactory factory = (IRemoteDecoderServerFactory)Activator.GetObject(typeof(IRemoteDecoderServerFactory), "ipc://MatroxRemoteDecoderServerIpc/MatroxRemoteDecoderServer.rem");
                        RemoteBaseDevice = factory.Instance;
                    }
                    else if (deviceType == DeviceType.Encoder)
                    {
                        IRemoteEncoderServerFactory factory = (IRemoteEncoderServerFactory)Activator.GetObject(typeof(IRemoteEncoderServerFactory), "ipc://MatroxRemoteEncoderServerIpc/MatroxRemoteEncoderServer.rem");
                        RemoteBaseDevice = factory.Instance;
                    }
                }
            }
            catch (RemotingException)
            {
                return false;
            }

            initDone = ((clientChannel != null) && (RemoteBaseDevice != null));
            return initDone;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Builds the message from the exception text, or from ExceptionObject.ToString() when the
        /// object isn't an Exception.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = e.ExceptionObject as Exception;
            string message = string.Empty;

            if (ex != null)
            {
                message = "Unhandled exception! : \n" + ex.ToString();
            }
            else
            {
                message = "Unhandled exception, not an exception type: \n" + e.ExceptionObject.ToString();
            }

            // Passing false for append overwrites the log, so it holds only the last unhandled
            // exception.
            using (StreamWriter write = new StreamWriter("/rw/logs/Garvevik.WebService.UnHandledException.log", false))
            {
                write.WriteLine(message);
            }

            // Flush Files
            DeviceHelper.ExecuteProcess("sync", string.Empty, ProcessStartType.Wait);
        }
        #endregion
    }
}
