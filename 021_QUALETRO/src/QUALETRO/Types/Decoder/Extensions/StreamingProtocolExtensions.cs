/*
 * Converts a StreamingProtocol value to its lowercase enum name and parses names back
 * case-insensitively, throwing for a name that matches no member.
 */
using System;

namespace QUALETRO.Types.Decoder.Extensions
{
    public static class StreamingProtocolExtensions
    {
        public static string ToScheme(this StreamingProtocol protocol) => Enum.GetName(protocol.GetType(), protocol).ToLower();
        public static StreamingProtocol ToStreamingProtocol(this string scheme) => (StreamingProtocol)Enum.Parse(typeof(StreamingProtocol), scheme, true);
    }
}
