/*
 * Serves decoder requests that clients reach through the remoting factory, which hands out the
 * single instance built in Main. The fail-safe file calls are forwarded to DecodingControl only
 * when it exists and has been initialized. Otherwise each returns a single Failure result from the
 * Settings source, and SetDecodeStream always fails. Main initializes DecodingControl only when no
 * test video was found.
 */
using System.Diagnostics.CodeAnalysis;
using Utilities.Device;
using Garvevik.Device;
using Garvevik.Device.Types;
using Garvevik.Types;

namespace Garvevik.Decoder
{
    using System = global::System;

    /// <summary>
    /// This class contains the set of properties and methods that are common to all Garvevik
    /// Decoders
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "That's because of the backend mechanism.")]
    public sealed  class RemoteDecoderServer : RemoteDeviceServer, IRemoteDecoderServer
    {
        #region Constructor
        public RemoteDecoderServer()
        {
        }
        #endregion //Constructor

        #region Public Overrides (Called by Observer)
        /// <summary>
        /// Returning null gives an infinite remoting lease, so the object is not disconnected
        /// between client calls.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
        #endregion

        #region IRemoteDecoderServer
        /// <summary>
        /// Decode stream settings are not accepted by this server, so the result is always Failure.
        /// </summary>
        public DeviceResult SetDecodeStream(DecodeStreamData streamData)
        {
            //NA
            return new DeviceResult(GarvevikParfile.SerialNumber, ResultValue.Failure, ResultSource.Settings);
        }

        public ResultCollection BeginFileEdition()
        {
            if (DecodingControl.Instance != null &&
                DecodingControl.Instance.Initialized)
            {
                return DecodingControl.Instance.BeginFileEdition();
            }

            return new ResultCollection(new DeviceResult(GarvevikParfile.SerialNumber, ResultValue.Failure, ResultSource.Settings));
        }

        public ResultCollection EndFileEdition()
        {
            if (DecodingControl.Instance != null &&
                DecodingControl.Instance.Initialized)
            {
                return DecodingControl.Instance.EndFileEdition();
            }

            return new ResultCollection(new DeviceResult(GarvevikParfile.SerialNumber, ResultValue.Failure, ResultSource.Settings));
        }

        public ResultCollection ValidateFailSafeFiles()
        {
            if (DecodingControl.Instance != null &&
                DecodingControl.Instance.Initialized)
            {
                return DecodingControl.Instance.ValidateFailsafeFiles();
            }

            return new ResultCollection(new DeviceResult(GarvevikParfile.SerialNumber, ResultValue.Failure, ResultSource.Settings));
        }

        public ResultCollection RemoveAllFailSafeFiles()
        {
            ResultValue resultValue = ResultValue.Failure;
            if (DecodingControl.Instance != null &&
                DecodingControl.Instance.Initialized)
            {
                // The static removal returns a bool that is mapped to Success or Failure; without
                // an initialized controller nothing is removed.
                if (DecodingControl.RemoveAllFailsafeFiles())
                    resultValue = ResultValue.Success;
            }

            return new ResultCollection(new DeviceResult(GarvevikParfile.SerialNumber, resultValue, ResultSource.Settings));
        }

        public ResultCollection RemoveFailSafeFile(string fileName)
        {
            ResultValue resultValue = ResultValue.Failure;
            if (DecodingControl.Instance != null &&
                DecodingControl.Instance.Initialized)
            {
                // This works like the call above but for one file, with fileName passed on as
                // given.
                if (DecodingControl.RemoveFailsafeFile(fileName))
                    resultValue = ResultValue.Success;
            }

            return new ResultCollection(new DeviceResult(GarvevikParfile.SerialNumber, resultValue, ResultSource.Settings));
        }

        #endregion //IRemoteDecoderServer

        #region Internal Remoting Lifetime Service callbacks
        /// <summary>
        /// Program calls Attach after constructing the server and before registering the channel,
        /// and calls Detach in OnCleanup. These internal wrappers only forward to the base class.
        /// </summary>
        internal new void Attach()
        {
            base.Attach();
        }

        internal new void Detach()
        {
            base.Detach();
        }
        #endregion //Internal Remoting Lifetime Service callbacks

    }
}
