/*
 * Translates decoder stream settings and decoder state between the high-level Garvevik.Types model
 * and the low-level GarvevikTypes structures, as extension methods. Settings can go in both
 * directions. The low-level side carries a stream index that the high-level type lacks. Rectangles
 * are stored as edge bounds on the high-level side and as a position plus an unsigned size on the
 * low-level side. State conversion goes only from low level to high level.
 */
using System;
using System.Text;
using Utilities.Device;

using GarvevikTypes=Garvevik.LowLevel.GarvevikTypes;
using static Garvevik.LowLevel.GarvevikTypes;

using Garvevik.Types;

namespace Garvevik.Decoder
{
	internal static class Converters
	{
		/// <summary>
		/// The caller supplies the stream index. The int fields are cast to uint, so in an
		/// unchecked context a negative value wraps, for example -1 becomes 4294967295.
		/// </summary>
		public static DecodingParam Convert(this Garvevik.Types.DecodeStreamData decodeStreamData, int streamIndex)
		{
			DecodingParam decoderParam = new DecodingParam();
			decoderParam.StreamIndex = (uint)streamIndex;
			decoderParam.Latency = (uint)decodeStreamData.Latency;
			decoderParam.MaxLateness = (uint)decodeStreamData.MaxLateness;
			decoderParam.RenderDelay = (uint)decodeStreamData.RenderDelay;
			decoderParam.EnableViewport = decodeStreamData.EnableViewport;
			// Edges become origin plus size: Left 10, Top 20, Right 110, Bottom 80 gives position
			// (10, 20) and size 100 by 60.
			decoderParam.Viewport = new LowLevel.GarvevikTypes.Rect()
			{
				Position = new Pos(decodeStreamData.Viewport.Left, decodeStreamData.Viewport.Top),
				Size = new LowLevel.GarvevikTypes.Size((uint)(decodeStreamData.Viewport.Right-decodeStreamData.Viewport.Left),(uint)(decodeStreamData.Viewport.Bottom-decodeStreamData.Viewport.Top)),
			};
			switch (decodeStreamData.StreamingProtocol)
			{
				case Garvevik.Types.StreamingProtocol.Multicast: decoderParam.StreamProtocol= LowLevel.GarvevikTypes.StreamingProtocol.Multicast; break;
				case Garvevik.Types.StreamingProtocol.Unicast: decoderParam.StreamProtocol = LowLevel.GarvevikTypes.StreamingProtocol.Unicast; break;
				// Any value other than Multicast or Unicast gets the low-level enum's default
				// value.
				default: decoderParam.StreamProtocol = default(LowLevel.GarvevikTypes.StreamingProtocol); break;
			}
			decoderParam.UseDispWindow = decodeStreamData.UseDisplayWindow;
			// The display window size and position go into separate fields, and the window is
			// always marked visible.
			decoderParam.DispWindowSize = new LowLevel.GarvevikTypes.Size((uint) (decodeStreamData.DisplayWindow.Right - decodeStreamData.DisplayWindow.Left),(uint) (decodeStreamData.DisplayWindow.Bottom - decodeStreamData.DisplayWindow.Top));
			decoderParam.DispWindowPos.Position = new Pos(decodeStreamData.DisplayWindow.Left,decodeStreamData.DisplayWindow.Top);
			decoderParam.DispWindowPos.Visible = true;
			decoderParam.DispWindowPos.ZOrder = (uint)decodeStreamData.ZOrder;
			decoderParam.AudioOn = decodeStreamData.AudioOn;

			return decoderParam;

		}

		/// <summary>
		/// Reverses the mapping above. The stream index and the Visible flag are not carried back.
		/// Bounds are rebuilt from position plus size, so X 10 and Width 100 give Right 110.
		/// </summary>
		public static Garvevik.Types.DecodeStreamData Convert(this DecodingParam decodingParam)
		{
			Garvevik.Types.DecodeStreamData decodeStreamData = new Garvevik.Types.DecodeStreamData();
			decodeStreamData.Latency = (int)decodingParam.Latency;
			decodeStreamData.MaxLateness = (int)decodingParam.MaxLateness;
			decodeStreamData.RenderDelay = (int)decodingParam.RenderDelay;
			decodeStreamData.EnableViewport = decodingParam.EnableViewport;
			decodeStreamData.Viewport = new Bounds(decodingParam.Viewport.Position.X, decodingParam.Viewport.Position.Y, decodingParam.Viewport.Position.X+ (int) decodingParam.Viewport.Size.Width, decodingParam.Viewport.Position.Y + (int)decodingParam.Viewport.Size.Height);

			switch (decodingParam.StreamProtocol)
			{
				case LowLevel.GarvevikTypes.StreamingProtocol.Multicast: decodeStreamData.StreamingProtocol = Garvevik.Types.StreamingProtocol.Multicast; break;
				// Every low-level protocol other than Multicast, including the default value,
				// becomes Unicast.
				default: decodeStreamData.StreamingProtocol = Garvevik.Types.StreamingProtocol.Unicast; break;
			}
			decodeStreamData.UseDisplayWindow = decodingParam.UseDispWindow;
			decodeStreamData.DisplayWindow = new Bounds(decodingParam.DispWindowPos.Position.X, decodingParam.DispWindowPos.Position.Y, decodingParam.DispWindowPos.Position.X + (int)decodingParam.DispWindowSize.Width, decodingParam.DispWindowPos.Position.Y + (int)decodingParam.DispWindowSize.Height);
			decodeStreamData.ZOrder = (int)decodingParam.DispWindowPos.ZOrder;
			decodeStreamData.AudioOn = decodingParam.AudioOn;
			return decodeStreamData;
			
		}

		/// <summary>
		/// Starting, Decoding and Stopping map by name. Any other state, including unknown values,
		/// becomes Stopped.
		/// </summary>
		public static DecoderState Convert(this GarvevikTypes.State state)
		{
			DecoderState convertedState=DecoderState.Stopped;
			switch (state)
			{
				case State.Starting: convertedState = DecoderState.Starting; break;
				case State.Decoding: convertedState = DecoderState.Decoding; break;
				case State.Stopping: convertedState = DecoderState.Stopping; break;
				default: convertedState = DecoderState.Stopped; break;
			}
			return convertedState;
		}

	}
}
