using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels;
using System.Collections.Generic;
using System.Security.Permissions;

namespace Matrox.Utilities
{
    /// <summary>
    /// Contains methods useful for doing remoting using the IPC channel.
    /// </summary>
    public static class RemotingHelper
    {
        /// <summary>
        /// Register a remoting IPC channel. If one already exists with the specified channel name, return that channel instead.
        /// </summary>
        /// <param name="channelName">The channel to register.</param>
        public static IpcChannel RegisterChannel(string channelName)
        {
            return RegisterChannel(channelName, null);
        }

        /// <summary>
        /// Register a remoting IPC channel. If one already exists with the specified channel name, return that channel instead.
        /// </summary>
        /// <param name="channelName">The channel to register.</param>
        /// <param name="properties">The properties given to the channel at creation time.</param>
        public static IpcChannel RegisterChannel(string channelName, Dictionary<string, string> properties)
        {
            // These providers are used only when properties is given. The default path passes null
            // sinks.
            BinaryClientFormatterSinkProvider clientProvider = new BinaryClientFormatterSinkProvider(properties, null);
            BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider(properties, null);
            // TypeFilterLevel.Full lets the server deserialize every serializable type, including
            // object references passed in calls.
            serverProvider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Full;
            IpcChannel serverChannel = null;

            // GetChannel returns null if no channel of that name is registered. The cast throws
            // InvalidCastException if the registered channel is not an IpcChannel.
            IpcChannel existingChannel = (IpcChannel)ChannelServices.GetChannel(channelName);
            if (existingChannel == null)
            {
                // Note that Ipc channels can not get multiple properties: the properties dictionary has to be null
                if (properties != null)
                {
                    // properties must carry the name and portName themselves, because channelName
                    // is not applied on this path.
                    serverChannel = new IpcChannel(properties, clientProvider, serverProvider);
                }
                else
                {
                    // Name and portName both equal channelName, so the lookup above finds this
                    // channel on the next call.
                    serverChannel = new IpcChannel(new Dictionary<string, string> { { "name", channelName }, { "portName", channelName } }, null, null);
                }

                // The second argument turns off the channel's ensureSecurity option.
                ChannelServices.RegisterChannel(serverChannel, false);
                return serverChannel;
            }
            else
            {
                return existingChannel;
            }
        }
    }
}
