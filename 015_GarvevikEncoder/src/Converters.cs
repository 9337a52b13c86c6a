/*
 * Translates settings between the application's own types and the low-level GarvevikTypes
 * structures, in both directions: capture frame-rate divider, video encoding parameters, audio
 * capture settings and encoder state. Each pair of Convert overloads is chosen by the C# compiler
 * from the source type, and most of them are used with extension syntax. The outgoing encoding
 * path is built in two steps: the single-argument EncodingData overload fills the video fields,
 * and the four-argument overload adds multicast, RTSP and recording fields on top. Reading
 * EncodingParam back yields only the video fields. Two IPv4 helpers convert between dotted strings
 * and the four-byte, host-ordered form stored in the multicast address.
 */
using System;
using System.Text;
using System.Net;
using Garvevik.Types;
using Garvevik.Device.Types;
using Garvevik.LowLevel;
using GarvevikTypes = Garvevik.LowLevel.GarvevikTypes;

namespace Garvevik.Encoder
{
    /// <summary>
    /// Internal to the assembly, with no state. Every Convert method is an extension method.
    /// IPAddressStringToBytes has no this modifier and is called as an ordinary static helper.
    /// </summary>
    internal static class Converters
    {
        public static GarvevikTypes.CaptureFpsDiv Convert(this Types.CaptureFpsDivider captureFpsDivider)
        {
            // Starts at Div1 so that an enum value matching no case, such as an out-of-range
            // integer cast to the enum, yields Div1 instead of throwing.
            GarvevikTypes.CaptureFpsDiv captureFpsDiv = GarvevikTypes.CaptureFpsDiv.Div1;
            switch (captureFpsDivider)
            {
                case CaptureFpsDivider.Div1:
                    captureFpsDiv = GarvevikTypes.CaptureFpsDiv.Div1;
                    break;
                case CaptureFpsDivider.Div2:
                    captureFpsDiv = GarvevikTypes.CaptureFpsDiv.Div2;
                    break;
                case CaptureFpsDivider.Div3:
                    captureFpsDiv = GarvevikTypes.CaptureFpsDiv.Div3;
                    break;
                case CaptureFpsDivider.Div5:
                    captureFpsDiv = GarvevikTypes.CaptureFpsDiv.Div5;
                    break;
                case CaptureFpsDivider.Div6:
                    captureFpsDiv = GarvevikTypes.CaptureFpsDiv.Div6;
                    break;
                case CaptureFpsDivider.Div10:
                    captureFpsDiv = GarvevikTypes.CaptureFpsDiv.Div10;
                    break;
                case CaptureFpsDivider.Div15:
                    captureFpsDiv = GarvevikTypes.CaptureFpsDiv.Div15;
                    break;
                case CaptureFpsDivider.Div30:
                    captureFpsDiv = GarvevikTypes.CaptureFpsDiv.Div30;
                    break;
            }
            return captureFpsDiv;
        }

        /// <summary>
        /// Mirrors the method above case for case, so a listed divider survives a round trip
        /// unchanged; an unmatched value again falls back to Div1.
        /// </summary>
        public static Types.CaptureFpsDivider Convert(this GarvevikTypes.CaptureFpsDiv captureFpsDiv)
        {
            Types.CaptureFpsDivider captureFpsDivider = Types.CaptureFpsDivider.Div1;
            switch (captureFpsDiv)
            {
                case GarvevikTypes.CaptureFpsDiv.Div1:
                    captureFpsDivider = Types.CaptureFpsDivider.Div1;
                    break;
                case GarvevikTypes.CaptureFpsDiv.Div2:
                    captureFpsDivider = Types.CaptureFpsDivider.Div2;
                    break;
                case GarvevikTypes.CaptureFpsDiv.Div3:
                    captureFpsDivider = Types.CaptureFpsDivider.Div3;
                    break;
                case GarvevikTypes.CaptureFpsDiv.Div5:
                    captureFpsDivider = Types.CaptureFpsDivider.Div5;
                    break;
                case GarvevikTypes.CaptureFpsDiv.Div6:
                    captureFpsDivider = Types.CaptureFpsDivider.Div6;
                    break;
                case GarvevikTypes.CaptureFpsDiv.Div10:
                    captureFpsDivider = Types.CaptureFpsDivider.Div10;
                    break;
                case GarvevikTypes.CaptureFpsDiv.Div15:
                    captureFpsDivider = Types.CaptureFpsDivider.Div15;
                    break;
                case GarvevikTypes.CaptureFpsDiv.Div30:
                    captureFpsDivider = Types.CaptureFpsDivider.Div30;
                    break;
            }
            return captureFpsDivider;
        }

        public static GarvevikTypes.EncodingParam Convert(this Types.EncodingData encodingData)
        {
            GarvevikTypes.EncodingParam encodingParam = new GarvevikTypes.EncodingParam();

            // Frame size
            encodingParam.UseCaptureSize = encodingData.FrameSizeOrigin == FrameSizeOrigin.Same;
            // FrameSize is copied even when UseCaptureSize is true, so the defined size is kept
            // alongside the flag. The int-to-uint casts are unchecked by default, so a width of -1
            // would arrive as 4294967295.
            encodingParam.FrameSize = new GarvevikTypes.Size((uint)encodingData.FrameSize.Width, (uint)encodingData.FrameSize.Height);

            // Target bitrate
            encodingParam.TargetBitrate = (uint)encodingData.TargetBitrate;

            // Encoding preset
            switch (encodingData.Preset)
            {
                // Only LowComplexity is mapped explicitly. HighQuality and any other or undefined
                // preset value fall through to HighQuality.
                case EncodingPreset.LowComplexity:
                    encodingParam.EncodingPreset = GarvevikTypes.EncodingPreset.LowComplexity;
                    break;
                case EncodingPreset.HighQuality:
                default:
                    encodingParam.EncodingPreset = GarvevikTypes.EncodingPreset.HighQuality;
                    break;
            }

            // Group of picture
            encodingParam.Gop = new GarvevikTypes.GroupOfPictures() { IFrameInterval = (uint)encodingData.Gop.IFrameInterval, PFrameInterval = (uint)encodingData.Gop.PFrameInterval};

            // Rate control
            encodingParam.RateControl = new GarvevikTypes.RateControlParam()
            {
                QPMinI = (uint)encodingData.RateControl.QPMinI,
                QPMaxI = (uint)encodingData.RateControl.QPMaxI,
                QPMinP = (uint)encodingData.RateControl.QPMinP,
                QPMaxP = (uint)encodingData.RateControl.QPMaxP,
                QPMinB = (uint)encodingData.RateControl.QPMinB,
                QPMaxB = (uint)encodingData.RateControl.QPMaxB,
                SkipFrame = (bool)encodingData.RateControl.AllowFrameSkipping,
                AddFillingBits = (bool)encodingData.RateControl.AllowFillingBits
            };

            // Multicast, RTSP and recording fields are left at their defaults here; the
            // four-argument overload below fills them.
            return encodingParam;
        }

        public static GarvevikTypes.EncodingParam Convert(this Types.EncodingData encodingData, 
            Types.MulticastData multicastData,
            Types.RtspData rtsp,
            Types.RecordingData recording)
        {
            // Reuses the single-argument overload so the video fields are built by exactly the
            // same code on both paths.
            GarvevikTypes.EncodingParam encodingParam = encodingData.Convert();

            // Multicast
            encodingParam.MulticastAddress = IPAddressStringToBytes(multicastData.MulticastIPAddress);
            // An address string that does not parse becomes IPAddress.None inside the helper, so
            // this assignment does not throw on bad text.
            encodingParam.MulticastTtl = (uint)multicastData.MulticastTimeToLive;

            // Rtsp
            encodingParam.RtspPath = rtsp.Path;
            // The ushort cast keeps only the low 16 bits in an unchecked context, so port 70000
            // would become 70000 - 65536 = 4464.
            encodingParam.RtspPort = (ushort)rtsp.Port;

            // Recording
            encodingParam.EnableRecording = recording.Enable;
            encodingParam.RecordBaseName = recording.BaseName;
            // The record path is fixed to this location; RecordingData contributes only the enable
            // flag, base name and maximum file duration.
            encodingParam.RecordPath = "/media/net";  // Forced convention location
            // MaxFileDuration is passed through unchanged as a number, with no unit conversion,
            // into a field that is read as seconds.
            encodingParam.MaxRecordTimeInSeconds = (uint)recording.MaxFileDuration;

            return encodingParam;
        }

        /// <summary>
        /// Reverse of the single-argument EncodingData overload. Multicast, RTSP and recording
        /// values in the param are not read back. A uint above int.MaxValue wraps to a negative int
        /// under the unchecked casts.
        /// </summary>
        public static Types.EncodingData Convert(this GarvevikTypes.EncodingParam encodingParam)
        {
            Types.EncodingData encodingData = new Types.EncodingData();

            // FrameSize
            encodingData.FrameSizeOrigin = encodingParam.UseCaptureSize ? FrameSizeOrigin.Same : FrameSizeOrigin.Defined;
            // Uses the Types.Size constructor with width then height, matching the order used when
            // the size was sent out.
            encodingData.FrameSize = new Types.Size((int)encodingParam.FrameSize.Width, (int)encodingParam.FrameSize.Height);

            // Target bitrate
            encodingData.TargetBitrate = (int)encodingParam.TargetBitrate;

            // Encoding preset
            switch (encodingParam.EncodingPreset)
            {
                // Same fallback as the outgoing direction: anything other than LowComplexity reads
                // back as HighQuality, so an unknown native preset is reported as HighQuality.
                case GarvevikTypes.EncodingPreset.LowComplexity:
                    encodingData.Preset = Types.EncodingPreset.LowComplexity;
                    break;
                case GarvevikTypes.EncodingPreset.HighQuality:
                default:
                    encodingData.Preset = Types.EncodingPreset.HighQuality;
                    break;
            }

            // Group of picture
            encodingData.Gop = new Types.GroupOfPictures((int)encodingParam.Gop.IFrameInterval, (int)encodingParam.Gop.PFrameInterval);

            // Rate control
            encodingData.RateControl = new Types.RateControl()
            {
                QPMinI = (int)encodingParam.RateControl.QPMinI,
                QPMaxI = (int)encodingParam.RateControl.QPMaxI,
                QPMinP = (int)encodingParam.RateControl.QPMinP,
                QPMaxP = (int)encodingParam.RateControl.QPMaxP,
                QPMinB = (int)encodingParam.RateControl.QPMinB,
                QPMaxB = (int)encodingParam.RateControl.QPMaxB,
                AllowFrameSkipping = (bool)encodingParam.RateControl.SkipFrame,
                AllowFillingBits = (bool)encodingParam.RateControl.AddFillingBits
            };

            // Recording
            // NA

            return encodingData;
        }


        /// <summary>
        /// Maps the three audio settings one switch at a time. Unknown values fall back to port
        /// None, bitrate Bitrate192 and sampling rate SR48, so the result always holds a defined
        /// value for each field.
        /// </summary>
        public static GarvevikTypes.AudioCaptureParam Convert(this Types.CaptureAudioData captureAudioData)
        {
            GarvevikTypes.AudioCaptureParam audioCaptureParam = new GarvevikTypes.AudioCaptureParam();

            // Audio in port
            switch (captureAudioData.Port)
            {
                case Types.AudioInPort.Line1:
                    audioCaptureParam.Port = GarvevikTypes.AudioInPort.Line1;
                    break;
                case Types.AudioInPort.Line2:
                    audioCaptureParam.Port = GarvevikTypes.AudioInPort.Line2;
                    break;
                // Any port other than Line1 or Line2, including Types.AudioInPort.None itself,
                // maps to the native None.
                default:
                    audioCaptureParam.Port = GarvevikTypes.AudioInPort.None;
                    break;
            }

            // Audio bitrate
            switch (captureAudioData.Bitrate)
            {
                case Types.AudioBitrate.Bitrate192:
                    audioCaptureParam.Bitrate = GarvevikTypes.AudioBitrate.Bitrate192;
                    break;
                case Types.AudioBitrate.Bitrate96:
                    audioCaptureParam.Bitrate = GarvevikTypes.AudioBitrate.Bitrate96;
                    break;
                case Types.AudioBitrate.Bitrate128:
                    audioCaptureParam.Bitrate = GarvevikTypes.AudioBitrate.Bitrate128;
                    break;
                case Types.AudioBitrate.Bitrate256:
                    audioCaptureParam.Bitrate = GarvevikTypes.AudioBitrate.Bitrate256;
                    break;
                // Bitrate192 doubles as the fallback, so an unmatched bitrate is sent as 192
                // instead of raising an error.
                default:
                    audioCaptureParam.Bitrate = GarvevikTypes.AudioBitrate.Bitrate192;
                    break;
            }

            // Audio sampling rate
            switch (captureAudioData.SamplingRate)
            {
                case Types.AudioSamplingRate.SR48:
                    audioCaptureParam.SamplingRate = GarvevikTypes.AudioSamplingRate.SR48;
                    break;
                case Types.AudioSamplingRate.SR32:
                    audioCaptureParam.SamplingRate = GarvevikTypes.AudioSamplingRate.SR32;
                    break;
                case Types.AudioSamplingRate.SR44:
                    audioCaptureParam.SamplingRate = GarvevikTypes.AudioSamplingRate.SR44;
                    break;
                // SR48 is both a listed case and the fallback for any unmatched sampling rate.
                default:
                    audioCaptureParam.SamplingRate = GarvevikTypes.AudioSamplingRate.SR48;
                    break;
            }

            return audioCaptureParam;
        }

        /// <summary>
        /// Reverse mapping with the same three fallbacks as the outgoing method. A value produced
        /// by that method therefore reads back as itself, and an unmatched native value reads back
        /// as the default.
        /// </summary>
        public static Types.CaptureAudioData Convert(this GarvevikTypes.AudioCaptureParam audioCaptureParam)
        {
            Types.CaptureAudioData captureAudioData = new Types.CaptureAudioData();

            // Audio in port
            switch (audioCaptureParam.Port)
            {
                case GarvevikTypes.AudioInPort.Line1:
                    captureAudioData.Port = Types.AudioInPort.Line1;
                    break;
                case GarvevikTypes.AudioInPort.Line2:
                    captureAudioData.Port = Types.AudioInPort.Line2;
                    break;
                default:
                    captureAudioData.Port = Types.AudioInPort.None;
                    break;
            }

            // Audio bitrate
            switch (audioCaptureParam.Bitrate)
            {
                case GarvevikTypes.AudioBitrate.Bitrate192:
                    captureAudioData.Bitrate = Types.AudioBitrate.Bitrate192;
                    break;
                case GarvevikTypes.AudioBitrate.Bitrate96:
                    captureAudioData.Bitrate = Types.AudioBitrate.Bitrate96;
                    break;
                case GarvevikTypes.AudioBitrate.Bitrate128:
                    captureAudioData.Bitrate = Types.AudioBitrate.Bitrate128;
                    break;
                case GarvevikTypes.AudioBitrate.Bitrate256:
                    captureAudioData.Bitrate = Types.AudioBitrate.Bitrate256;
                    break;
                default:
                    captureAudioData.Bitrate = Types.AudioBitrate.Bitrate192;
                    break;
            }

            // Audio sampling rate
            switch (audioCaptureParam.SamplingRate)
            {
                case GarvevikTypes.AudioSamplingRate.SR48:
                    captureAudioData.SamplingRate = Types.AudioSamplingRate.SR48;
                    break;
                case GarvevikTypes.AudioSamplingRate.SR32:
                    captureAudioData.SamplingRate = Types.AudioSamplingRate.SR32;
                    break;
                case GarvevikTypes.AudioSamplingRate.SR44:
                    captureAudioData.SamplingRate = Types.AudioSamplingRate.SR44;
                    break;
                default:
                    captureAudioData.SamplingRate = Types.AudioSamplingRate.SR48;
                    break;
            }
            
            return captureAudioData;
        }

        public static string BytesToIPAddressString(this byte[] addressBytes)
        {
            int address = BitConverter.ToInt32(addressBytes, 0);
            int networkOrder = IPAddress.HostToNetworkOrder(address);
            // Casting to uint first keeps the value within 0 to 4294967295 when it widens to long.
            // A negative int would otherwise sign-extend into a value the IPAddress constructor
            // rejects.
            return (new IPAddress((uint)networkOrder)).ToString();
        }

        public static byte[] IPAddressStringToBytes(string addressString)
        {
            IPAddress ip;
            // On parse failure the method falls back to a fixed address instead of throwing, so
            // callers always get four bytes back.
            if (!IPAddress.TryParse(addressString, out ip))
            {
                ip = IPAddress.None;
            }

            // GetAddressBytes returns network order, for example {127,0,0,1}, and only its first
            // four bytes are read. On a little-endian machine they read as 0x0100007F.
            // NetworkToHostOrder turns that into 0x7F000001, and GetBytes then stores {1,0,0,127},
            // the layout BytesToIPAddressString expects.
            int address = BitConverter.ToInt32(ip.GetAddressBytes(), 0);
            int hostOrder = IPAddress.NetworkToHostOrder(address);
            return BitConverter.GetBytes(hostOrder);
        }

        /// <summary>
        /// The recording flag matters only for the Running state, where it splits the result into
        /// Recording or Running. Every other state ignores it.
        /// </summary>
        public static EncoderState Convert(this GarvevikTypes.State state,  bool recording)
        {
            EncoderState encoderState = EncoderState.Closed;
            switch (state)
            {
                case GarvevikTypes.State.Opened:
                    encoderState = EncoderState.Opened;
                    break;
                case GarvevikTypes.State.Started:
                    encoderState = EncoderState.Started;
                    break;
                case GarvevikTypes.State.Running:
                    encoderState = recording ? EncoderState.Recording : EncoderState.Running;
                    break;
                case GarvevikTypes.State.Closed:
                // Closed and any unrecognised native state both report Closed, which is also the
                // initial value above.
                default:
                    encoderState = EncoderState.Closed;
                    break;
            }
            return encoderState;
        }
    }
}
