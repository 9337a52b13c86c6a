/*
 * Converts settings between the application types in Garvevik.Types and the low-level structures
 * in GarvevikTypes, with one Convert extension method for each direction covering audio, video
 * output, procamp, video mode and network status. The video converters call the procamp and
 * video-mode converters for their nested parts, so one call builds or reads a whole DisplayParam.
 * Signed fields become unsigned with plain casts, and back again the other way; in the default
 * unchecked context a value of -1 becomes uint.MaxValue. Values with no low-level field, such as
 * mute, port and scaling, are folded into other fields or rebuilt from flags. No state is kept
 * between calls.
 */
using System;
using System.Text;
using static Garvevik.LowLevel.GarvevikTypes;
using Garvevik.Types;

namespace Garvevik.Device 
{
    public static class Converters
    {
        #region Audio

        /// <summary>
        /// Mute is folded into the volume: a muted AudioOutData with Volume 40 yields Volume 0,
        /// because the low-level parameter has no mute flag. The port comes from the caller's flag,
        /// not from the data.
        /// </summary>
        public static AudioPlaybackParam Convert(this AudioOutData audioOutData, bool hdmiAudioOut)
        {
            return new AudioPlaybackParam
                       {
                           Port = hdmiAudioOut ? AudioOutPort.AudioOutHdmi : AudioOutPort.AudioOutAnalog,
                           Enable = audioOutData.Enable,
                           Volume = audioOutData.Mute ? 0 : (uint)audioOutData.Volume
                       };
        }

        /// <summary>
        /// Mute cannot be recovered, so it is always false and the volume is carried over as is; a
        /// muted setting read back shows Volume 0 with Mute false. The port is dropped.
        /// </summary>
        public static AudioOutData Convert(this AudioPlaybackParam audioPlaybackParam)
        {
            return new AudioOutData
                   {
                        Enable = audioPlaybackParam.Enable,
                        Volume = (int)audioPlaybackParam.Volume,
                        Mute = false
                    };
        }

        #endregion Audio

        #region Video

        /// <summary>
        /// Scaling becomes two flags. Stretch gives KeepAspectRatio false and DoNotScaleUp false,
        /// Clip gives true and false, and any other value, such as Original, gives true and true.
        /// The mode is converted with scaleFrameRate false, so the frame rate is not multiplied by
        /// 1000 here. Pivot and Flip are fixed to none, and the canvas size comes from the caller.
        /// </summary>
        public static DisplayParam Convert(this VideoOutData videoOutData, bool hdmiVideoOut, Garvevik.Types.Size canvasSize)
        {
            return new DisplayParam
                   {
                        Port = hdmiVideoOut ? VideoOutPort.DisplayHdmi : VideoOutPort.DisplayAnalog,
                        Enable = videoOutData.Enable,
                        UsePreferredMode = videoOutData.ModeOrigin == DisplayModeOrigin.Preferred,
                        VideoParam = new LowLevel.GarvevikTypes.VideoParameters
                                     {
                                         Mode = videoOutData.VideoParameters.Mode.Convert(false),
                                         PixelClock = (uint)videoOutData.VideoParameters.PixelClock,
                                         HorizontalFrontPorch = (uint)videoOutData.VideoParameters.HorizontalFrontPorch,
                                         HorizontalBackPorch = (uint)videoOutData.VideoParameters.HorizontalBackPorch,
                                         HorizontalSync = (uint)videoOutData.VideoParameters.HorizontalSync,
                                         VerticalFrontPorch = (uint)videoOutData.VideoParameters.VerticalFrontPorch,
                                         VerticalBackPorch = (uint)videoOutData.VideoParameters.VerticalBackPorch,
                                         VerticalSync = (uint)videoOutData.VideoParameters.VerticalSync
                                     },
                        Procamp = videoOutData.Procamps.Convert(),
                        KeepAspectRatio = videoOutData.Scaling != DisplayScaling.Stretch,
                        DoNotScaleUp = videoOutData.Scaling != DisplayScaling.Stretch && videoOutData.Scaling != DisplayScaling.Clip,
                        Pivot = Pivot.PivotNone,
                        Flip = Flip.FlipNone,

                        CanvasSize = new LowLevel.GarvevikTypes.Size((uint)canvasSize.Width, (uint)canvasSize.Height)
                    };
        }

        public static VideoOutData Convert(this DisplayParam displayParam)
        {
            VideoOutData videoOutData = new VideoOutData();

            videoOutData.Enable = displayParam.Enable;
            // Only the preferred-mode flag survives the low-level form, so every origin other than
            // Preferred reads back as Custom.
            videoOutData.ModeOrigin = displayParam.UsePreferredMode ? DisplayModeOrigin.Preferred : DisplayModeOrigin.Custom;

            Garvevik.Types.VideoParameters vp = new Garvevik.Types.VideoParameters();

            vp.Mode = displayParam.VideoParam.Mode.Convert(false);
            vp.PixelClock = (int)displayParam.VideoParam.PixelClock;
            vp.HorizontalFrontPorch = (int)displayParam.VideoParam.HorizontalFrontPorch;
            vp.HorizontalBackPorch = (int)displayParam.VideoParam.HorizontalBackPorch;
            vp.HorizontalSync = (int)displayParam.VideoParam.HorizontalSync;
            vp.VerticalFrontPorch = (int)displayParam.VideoParam.VerticalFrontPorch;
            vp.VerticalBackPorch = (int)displayParam.VideoParam.VerticalBackPorch;
            vp.VerticalSync = (int)displayParam.VideoParam.VerticalSync;
            videoOutData.VideoParameters = vp;

            videoOutData.Procamps = displayParam.Procamp.Convert();
            // Reverses the flag mapping: true/true gives Original and false/false gives Stretch.
            // Every mixed pair becomes Clip, including KeepAspectRatio false with DoNotScaleUp
            // true, which the forward converter never produces.
            if (displayParam.KeepAspectRatio && displayParam.DoNotScaleUp)
            {
                videoOutData.Scaling = DisplayScaling.Original;
            }
            else if (!displayParam.KeepAspectRatio && !displayParam.DoNotScaleUp)
            {
                videoOutData.Scaling = DisplayScaling.Stretch;
            }
            else
            {
                videoOutData.Scaling = DisplayScaling.Clip;
            }

            return videoOutData;
        }

        #endregion Video

        #region Procamp

        /// <summary>
        /// Presence marks all four fields as set, so every field is always applied, including
        /// zeros. Hue is assigned without a cast, unlike the other three fields.
        /// </summary>
        public static Procamp Convert(this ProcampsData procampsData)
        {
            return new Procamp
                   {
                        Brightness = (uint)procampsData.Brightness,
                        Contrast = (uint)procampsData.Contrast,
                        Hue = procampsData.Hue,
                        Saturation = (uint)procampsData.Saturation,
                        Presence = ProcampPresence.BrightnessEnable | ProcampPresence.ContrastEnable | ProcampPresence.HueEnable | ProcampPresence.SaturationEnable
                   };
        }

        /// <summary>
        /// Presence is not read, so the four values are copied whether or not their presence bits
        /// are set.
        /// </summary>
        public static ProcampsData Convert(this Procamp procamp)
        {
            return new ProcampsData
                   {
                        Brightness = (int)procamp.Brightness,
                        Contrast = (int)procamp.Contrast,
                        Hue = (int)procamp.Hue,
                        Saturation = (int)procamp.Saturation,
                   };
        }

        #endregion Procamp

        #region VideoMode

        /// <summary>
        /// With scaleFrameRate true, the rate is multiplied before the truncating cast: 59.94
        /// becomes 59940. With false, 59.94 truncates to 59.
        /// </summary>
        public static LowLevel.GarvevikTypes.VideoMode Convert(this Garvevik.Types.VideoMode videoMode, bool scaleFrameRate)
        {
            return new LowLevel.GarvevikTypes.VideoMode
                   {
                       FrameSize = new LowLevel.GarvevikTypes.Size((uint)videoMode.FrameSize.Width, (uint)videoMode.FrameSize.Height),
                       FrameRate = (uint)(videoMode.FrameRate * (scaleFrameRate ? 1000 : 1)),
                       Interlaced = videoMode.IsInterlaced
                   };
        }

        /// <summary>
        /// Dividing by 1000.0 keeps the fraction: 59940 with scaling gives 59.94. Without scaling,
        /// the integer rate is returned unchanged, so a rate truncated on the way down is not
        /// restored.
        /// </summary>
        public static Garvevik.Types.VideoMode Convert(this LowLevel.GarvevikTypes.VideoMode lowLevelVideoMode, bool scaleFrameRate)
        {
            return new Garvevik.Types.VideoMode
                   {
                        FrameSize = new Garvevik.Types.Size((int)lowLevelVideoMode.FrameSize.Width, (int)lowLevelVideoMode.FrameSize.Height),
                        FrameRate = lowLevelVideoMode.FrameRate / (scaleFrameRate ? 1000.0 : 1),
                        IsInterlaced = lowLevelVideoMode.Interlaced
                    };
        }

        #endregion VideoMode

        #region Network

        /// <summary>
        /// Duplex values other than Full and Half, including Unknown, map to the low-level Unknown.
        /// LinkStatus is copied without conversion.
        /// </summary>
        public static LowLevel.GarvevikTypes.NetworkStatus Convert(this Garvevik.Types.NetworkStatus networkStatus)
        {
            return new LowLevel.GarvevikTypes.NetworkStatus
                   {
                       LinkStatus = networkStatus.LinkStatus,
                       Speed = (uint)networkStatus.Speed,
                       Duplex = (networkStatus.Duplex == Garvevik.Types.NetworkDuplex.Full) ? LowLevel.GarvevikTypes.NetworkDuplex.Full : (networkStatus.Duplex == Garvevik.Types.NetworkDuplex.Half ? LowLevel.GarvevikTypes.NetworkDuplex.Half : LowLevel.GarvevikTypes.NetworkDuplex.Unknown)
                   };
        }

        /// <summary>
        /// Mirrors the opposite converter: only Full and Half are matched, and every other
        /// low-level duplex value becomes Unknown.
        /// </summary>
        public static Garvevik.Types.NetworkStatus Convert(this LowLevel.GarvevikTypes.NetworkStatus lowLevelNetworkStatus)
        {
            return new Garvevik.Types.NetworkStatus
                   {
                       LinkStatus = lowLevelNetworkStatus.LinkStatus,
                       Speed = (int)lowLevelNetworkStatus.Speed,
                       Duplex = (lowLevelNetworkStatus.Duplex == LowLevel.GarvevikTypes.NetworkDuplex.Full) ? Garvevik.Types.NetworkDuplex.Full : (lowLevelNetworkStatus.Duplex == LowLevel.GarvevikTypes.NetworkDuplex.Half ? Garvevik.Types.NetworkDuplex.Half : Garvevik.Types.NetworkDuplex.Unknown)
                   };
        }

        #endregion Network
    }
}
