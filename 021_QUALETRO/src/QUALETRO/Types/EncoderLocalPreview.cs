/*
 * Configures a local preview of encoder inputs: on/off state, which input or layout to show, the
 * cycle timing, optional audio, and title and legend placement. Equality ignores settings that
 * have no effect in the current state: the audio port is compared only when audio is included, the
 * title only when it is visible, and the mode only when the preview is enabled. The cycle duration
 * counts only in Cycle mode. GetHashCode applies the same conditions, so equal objects hash
 * equally. DeepClone copies every property, including the ones equality ignores.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace QUALETRO.Types
{
    [DataContract]
	public class EncoderLocalPreview : IDeepCloneable, IEquatable<EncoderLocalPreview>
	{
		/// <summary>
		/// Selects a single HDMI input, a tiled view of the inputs, or a cycle through them. The
		/// default is Tile.
		/// </summary>
		public enum Mode
		{
			HDMI1 = 0,
			HDMI2,
			HDMI3,
			HDMI4,
			Tile,
			Cycle
		}

		/// <summary>
		/// Hidden, with value 0, turns off the title, so Equals and GetHashCode then ignore Title.
		/// </summary>
		public enum TextPosition
		{
			Hidden = 0,
			TopLeft,
			TopCenter,
			TopRight,
			MiddleLeft,
			MiddleCenter,
			MiddleRight,
			BottomLeft,
			BottomCenter,
			BottomRight
		}

        /// <summary>
        /// Property initializers supply the defaults: Tile mode, a 3-second cycle, the title at
        /// TopCenter and the legend at BottomRight.
        /// </summary>
        public EncoderLocalPreview()
        {
        }

        public EncoderLocalPreview(string title)
        {
            Title = title;
        }

        #region Properties
        [DataMember]
        public bool IsEnabled { get; set; }

        [DataMember(IsRequired = false)]
        public ActionButtonID ActionButtonID { get; set; } = ActionButtonID.None;

        [DataMember(IsRequired = false)]
        public UserAction UserAction { get; set; }

		[DataMember]
		public Mode PreviewMode { get; set; } = Mode.Tile;

		[DataMember]
		public TimeSpan CycleDuration { get; set; } = TimeSpan.FromSeconds(3.0);

		[DataMember]
		public bool IncludeAudio { get; set; }

		[DataMember]
		public int AudioInputPortIndex { get; set; }

		[DataMember]
		public string Title { get; set; } = string.Empty;

		[DataMember]
		public TextPosition TitlePosition { get; set; } = TextPosition.TopCenter;

		[DataMember]
		public TextPosition VideoInputLegendPosition { get; set; } = TextPosition.BottomRight;
		#endregion

		#region Operators
		public static bool operator==(EncoderLocalPreview left, EncoderLocalPreview right)
		{
			// reference as Object instead of EncoderLocalPreview as EncoderLocalPreview defines an overload of "=="
			// Leads to a stack overflow.
			if (ReferenceEquals(left, right))
			{
				return true;
			}

			if (left is null || right is null)
			{
				return false;
			}

			return left.Equals(right);
		}

		public static bool operator!=(EncoderLocalPreview left, EncoderLocalPreview right)
		{
			return !(left == right);
		}
		#endregion

		#region IEquatable
		public override bool Equals(object obj)
		{
			return Equals(obj as EncoderLocalPreview);
		}

		public bool Equals(EncoderLocalPreview other)
		{
			if (other is null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			if (GetType() != other.GetType())
			{
				return false;
			}

			// These flags are compared unconditionally first. After that, a condition such as
			// IncludeAudio holds for both sides whenever retVal is still true.
			bool retVal = (IsEnabled == other.IsEnabled);
            retVal &= UserAction == other.UserAction;
            retVal &= ActionButtonID == other.ActionButtonID;
			retVal &= (IncludeAudio == other.IncludeAudio);
			retVal &= (TitlePosition == other.TitlePosition);
			retVal &= (VideoInputLegendPosition == other.VideoInputLegendPosition);

			// For example, two previews without audio that differ only in AudioInputPortIndex are
			// still equal.
			if (retVal && IncludeAudio)
				retVal &= (AudioInputPortIndex == other.AudioInputPortIndex);

			if (retVal && TitlePosition != TextPosition.Hidden)
				retVal &= (Title == other.Title);

			// When the preview is disabled, a difference in PreviewMode or CycleDuration does not
			// affect equality.
			if (retVal && IsEnabled)
			{
				retVal &= (PreviewMode == other.PreviewMode);

				if (retVal && (PreviewMode == Mode.Cycle))
					retVal &= (CycleDuration == other.CycleDuration);
			}

			return retVal;
		}

		/// <summary>
		/// Every condition that gates a comparison in Equals also gates the matching hash term
		/// here. Changing one without the other breaks the rule that equal objects hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = IsEnabled.GetHashCode();

			hash = (hash << 2) | (hash >> 30);
			hash += UserAction.GetHashCode();

            hash = (hash << 2) | (hash >> 30);
            hash += ActionButtonID.GetHashCode();

			if (IsEnabled)
			{
				hash = (hash << 2) | (hash >> 30);
				hash += PreviewMode.GetHashCode();

				if (PreviewMode == Mode.Cycle)
				{
					hash = (hash << 2) | (hash >> 30);
					hash += CycleDuration.GetHashCode();
				}
			}

			hash = (hash << 2) | (hash >> 30);
			hash += IncludeAudio.GetHashCode();

			hash = (hash << 2) | (hash >> 30);
			hash += TitlePosition.GetHashCode();

			hash = (hash << 2) | (hash >> 30);
			hash += VideoInputLegendPosition.GetHashCode();

			if (IncludeAudio)
			{
				hash = (hash << 2) | (hash >> 30);
				hash += AudioInputPortIndex.GetHashCode();
			}

			if (TitlePosition != TextPosition.Hidden)
			{
				hash = (hash << 2) | (hash >> 30);
				// A null Title contributes zero.
				hash += Title?.GetHashCode() ?? 0;
			}

			return hash;
		}
		#endregion

		#region Overrides
		public override string ToString()
		{
			// This prints every property, including the ones Equals would currently ignore.
			// CycleDuration appears in seconds, for example 3 for the default.
			return string.Format(CultureInfo.InvariantCulture,
                                 "{0}, User action = {1}, Action button ID = {2}, Mode {3}, Delay {4} s, {5}, from port {6}. " +
                                 "Title \"{7}\" with position {8}. Legend position is {9}",
                IsEnabled ? "Enabled" : "Disabled",
                UserAction,
                ActionButtonID,
				PreviewMode,
				CycleDuration.TotalSeconds,
				IncludeAudio ? "with audio" : "without audio",
				AudioInputPortIndex,
				Title,
				TitlePosition,
				VideoInputLegendPosition
				);
		}
		#endregion

		#region IDeepCloneable Interface
		public virtual object DeepClone()
		{
			return DeepClone(new EncoderLocalPreview());
		}

		/// <summary>
		/// A null target yields null. All the copied values are value types or immutable strings.
		/// </summary>
		protected EncoderLocalPreview DeepClone(EncoderLocalPreview obj)
		{
			if (obj is null)
			{
				return null;
			}

			obj.IsEnabled = IsEnabled;
            obj.UserAction = UserAction;
            obj.ActionButtonID = ActionButtonID;
			obj.PreviewMode = PreviewMode;
			obj.CycleDuration = CycleDuration;
			obj.IncludeAudio = IncludeAudio;
			obj.AudioInputPortIndex = AudioInputPortIndex;
			obj.Title = Title;
			obj.TitlePosition = TitlePosition;
			obj.VideoInputLegendPosition = VideoInputLegendPosition;

			return obj;
		}
		#endregion
	}
}
