/*
 * Describes a pipeline module that carries global decoder settings and accepts no connections on
 * any endpoint. Its settings type, DecoderGlobalSettings, holds two on-screen display flags and
 * the background colour of the compositing surface, and it has its own equality, hashing and deep
 * copy. The module's own clone goes through the inherited DeepClone overload with a new instance.
 */
namespace QUALETRO.Types.Decoder
{
    using System;
    using System.Runtime.Serialization;
    using ServiceStack;
    using QUALETRO.Types.Utilities;

    /// <summary>
    /// Defines the <see cref="PipelineSettings" />.
    /// </summary>
    [DataContract]
    [Api(Description = "A PipelineSettings Pipeline module. This is a modude used to put global Pipeline settings.")]
    public class PipelineSettings : ModuleBase<PipelineSettings.DecoderGlobalSettings>
    {
        /// <summary>
        /// Always false, whatever endpoint or module type is asked for, so this module never links
        /// into the pipeline graph.
        /// </summary>
        public override bool CanConnect(ModuleEndpoint endPoint, Type moduleType)
        {
            return false;
        }

        /// <summary>
        /// Passes a new PipelineSettings to the inherited DeepClone overload, which fills it from
        /// this instance.
        /// </summary>
        public override object DeepClone()
        {
            return DeepClone(new PipelineSettings());
        }

        /// <summary>
        /// Defines the <see cref="DecoderGlobalSettings" />.
        /// </summary>
        [DataContract]
        [Api(Description = "The PipelineSettings global module settings. These settings are for all modules and will be applied globally on the device.")]
        public class DecoderGlobalSettings : IEquatable<DecoderGlobalSettings>, IDeepCloneable
        {
            [DataMember]
            [ApiMember(Name = "DisplayMediaNamesOnScreen", Description = "Boolean value indicating whether or not to show the media name on the screen. Default is false.")]
            public bool DisplayMediaNamesOnScreen { get; set; }

            [DataMember]
            [ApiMember(Name = "DisplayAudioIconOnScreen", Description = "Boolean value indicating whether or not to show the audio icon state on the screen. Default is false.")]
            public bool DisplayAudioIconOnScreen { get; set; }

            /// <summary>
            /// Defaults to opaque black: every colour channel is 0 and Alpha is 255.
            /// </summary>
            [DataMember]
            [ApiMember(Name = "BackgroundColor", Description = "The background color of the compositing surface. Default is black.")]
            public ArgbPixel BackgroundColor { get; set; } = new ArgbPixel { Red = 0, Green = 0, Blue = 0, Alpha = 255 };

            /// <summary>
            /// With a null left side the result is whether right is also null; otherwise Equals
            /// decides.
            /// </summary>
            public static bool operator ==(DecoderGlobalSettings left, DecoderGlobalSettings right)
            {
                return left?.Equals(right) ?? right is null;
            }

            public static bool operator !=(DecoderGlobalSettings left, DecoderGlobalSettings right)
            {
                return !(left == right);
            }

            public override bool Equals(object obj)
            {
                return Equals(obj as DecoderGlobalSettings);
            }

            /// <summary>
            /// Unlike the other types here, it has no exact-type check, so a subclass instance with
            /// the same values can compare equal.
            /// </summary>
            public bool Equals(DecoderGlobalSettings other)
            {
                if (other is null)
                {
                    return false;
                }

                if (ReferenceEquals(this, other))
                {
                    return true;
                }

                // BackgroundColor is compared with ArgbPixel's == operator, so the outcome depends
                // on how ArgbPixel defines it.
                return DisplayMediaNamesOnScreen == other.DisplayMediaNamesOnScreen
                    && DisplayAudioIconOnScreen == other.DisplayAudioIconOnScreen
                    && BackgroundColor == other.BackgroundColor;
            }

            public override int GetHashCode()
            {
                // Seeded with 0, and the three fields are added in the same order Equals compares
                // them.
                var builder = new HashCodeBuilder(0);
                builder.Add(DisplayMediaNamesOnScreen);
                builder.Add(DisplayAudioIconOnScreen);
                builder.Add(BackgroundColor);
                return (int)builder;
            }

            /// <summary>
            /// BackgroundColor is copied into a new ArgbPixel, so the clone does not share the
            /// pixel instance with the source.
            /// </summary>
            public object DeepClone()
            {
                // A null BackgroundColor stays null in the clone, and the two flags are copied by
                // value.
                return new DecoderGlobalSettings
                {
                    DisplayMediaNamesOnScreen = DisplayMediaNamesOnScreen,
                    DisplayAudioIconOnScreen = DisplayAudioIconOnScreen,
                    BackgroundColor = BackgroundColor is null
                        ? null
                        : new ArgbPixel { Red = BackgroundColor.Red, Green = BackgroundColor.Green, Blue = BackgroundColor.Blue, Alpha = BackgroundColor.Alpha },
                };
            }
        }
    }
}
