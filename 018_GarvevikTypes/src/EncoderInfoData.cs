/*
 * Holds an encoder's reported status as a protobuf-serializable object built on DeviceInfoData,
 * with value equality, hashing, a multi-line text dump and deep copying. Equals first runs the
 * base comparison and then checks this type's scalar members. It treats a null and an empty
 * StreamAddress as the same, and it compares HdmiInVideoMode only when HdmiInVideoPresent is set.
 * GetHashCode follows those same rules, so equal objects hash alike. DeepClone creates a new
 * instance and passes it to the protected overload, which lets the base copy its own members
 * before copying these.
 */
using System;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using ProtoBuf;

namespace Garvevik.Types
{
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Device Info is a huge plain data object. Implementing the Equals and GetHashCode per MS guidelines adds a lot of complexity.")]
    [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", Justification = "Need a parameter and property with the same name to support deep clone idiom. This warning should really be a suppressed only warning.")]
    [Serializable]
    [ProtoContract]
    public class EncoderInfoData : DeviceInfoData, IEquatable<EncoderInfoData>
    {
        /// <summary>
        /// Sets DeviceType to Encoder and gives StreamAddress, HdmiInVideoMode and Result non-null
        /// starting values, so a new instance prints and clones without hitting null branches;
        /// Result starts as Success with source Uninitialized.
        /// </summary>
        public EncoderInfoData()
        {
            DeviceType = DeviceType.Encoder;
            StreamAddress = string.Empty;
            HdmiInVideoMode = new VideoMode();
            Result = new Result( ResultValue.Success, ResultSource.Uninitialized );
        }

        #region Protobuf fields
        /// <summary>
        /// The ProtoMember numbers are the wire tags, so changing or reusing one stops data written
        /// with the old numbering from reading back into the same members.
        /// </summary>
        [ProtoMember( 1 )]
        public EncoderState State { get; set; }

        [ProtoMember( 2 )]
        public string StreamAddress { get; set; }

        [ProtoMember( 3 )]
        public bool HdmiInVideoPresent { get; set; }

        [ProtoMember( 4 )]
        public VideoMode HdmiInVideoMode { get; set; }

        [ProtoMember( 5 )]
        public bool AnalogInAudioPresent { get; set; }

        [ProtoMember( 6 )]
        public bool HdmiInAudioPresent { get; set; }

        [ProtoMember( 7 )]
        public bool DelayedRecordingInProgress { get; set; }

        [ProtoMember( 8 )]
        public Result Result { get; set; }
        #endregion

        #region Equality and HashCodes
        /// <summary>
        /// A null left operand equals only a null right operand; otherwise Equals decides, and it
        /// returns false for a null right operand.
        /// </summary>
        public static bool operator ==( EncoderInfoData left, EncoderInfoData right )
        {
            if( ReferenceEquals( left, null ) )
            {
                return ReferenceEquals( right, null );
            }

            return left.Equals( right );
        }

        public static bool operator !=( EncoderInfoData left, EncoderInfoData right )
        {
            return !( left == right );
        }

        /// <summary>
        /// The as cast turns an object of any other type into null, which the typed Equals answers
        /// with false.
        /// </summary>
        public override bool Equals( object obj )
        {
            return Equals( obj as EncoderInfoData );
        }

        public bool Equals( EncoderInfoData other )
        {
            bool equals;

            if( ReferenceEquals( other, null ) )
            {
                return false;
            }

            if( ReferenceEquals( this, other ) )
            {
                return true;
            }

            // The exact runtime type must match, so a derived-class instance never equals a plain
            // EncoderInfoData even when every shared member agrees.
            if( GetType() != other.GetType() )
            {
                return false;
            }

            equals =
                base.Equals( other ) &&
                ( State == other.State ) &&
                ( HdmiInVideoPresent == other.HdmiInVideoPresent ) &&
                ( HdmiInAudioPresent == other.HdmiInAudioPresent ) &&
                ( AnalogInAudioPresent == other.AnalogInAudioPresent ) &&
                ( DelayedRecordingInProgress == other.DelayedRecordingInProgress ) &&
                ( Result == other.Result );

            if( equals )
            {
                // A null and an empty StreamAddress count as equal; for example null against ""
                // gives true, while "" against a non-empty address gives false.
                if( string.IsNullOrEmpty( StreamAddress ) )
                {
                    equals = string.IsNullOrEmpty( other.StreamAddress );
                }
                else
                {
                    equals = StreamAddress == other.StreamAddress;
                }
            }

            // When no HDMI video is present the mode is ignored, so two objects that differ only
            // in a leftover HdmiInVideoMode still compare equal.
            if( equals && HdmiInVideoPresent )
            {
                equals = HdmiInVideoMode == other.HdmiInVideoMode;
            }

            return equals;
        }

        public override int GetHashCode()
        {
            // Each step multiplies the running value by 23 and adds one member's hash; the int
            // arithmetic can overflow, and it wraps in the default unchecked context.
            int hash = base.GetHashCode();

            hash = hash * 23 + State.GetHashCode();
            hash = hash * 23 + HdmiInVideoPresent.GetHashCode();
            hash = hash * 23 + HdmiInAudioPresent.GetHashCode();
            hash = hash * 23 + AnalogInAudioPresent.GetHashCode();
            hash = hash * 23 + DelayedRecordingInProgress.GetHashCode();
            hash = hash * 23 + Result.GetHashCode();

            // Null and empty are both skipped, so the two forms that Equals treats as equal
            // produce the same hash.
            if( !string.IsNullOrEmpty( StreamAddress ) )
            {
                hash = hash * 23 + StreamAddress.GetHashCode();
            }

            // The mode is folded in only under the same HdmiInVideoPresent condition that Equals
            // uses, which keeps equal objects on equal hashes.
            if( HdmiInVideoPresent && HdmiInVideoMode != null )
            {
                hash = hash * 23 + HdmiInVideoMode.GetHashCode();
            }

            return hash;
        }
        #endregion

        #region Utilities
        public override string ToString()
        {
            StringBuilder str = new StringBuilder();
            const string nullString = "null";

            // The base text comes first, followed by one "Name: value" line per member; null
            // references print as the word null.
            str.Append( base.ToString() );
            str.Append( "State: " ).AppendLine( State.ToString() );
            str.Append( "StreamAddress: " ).AppendLine( StreamAddress != null ? StreamAddress : nullString );
            str.Append( "HdmiInVideoPresent: " ).AppendLine( HdmiInVideoPresent.ToString() );
            str.AppendLine( "HdmiInVideoMode:" );
            str.AppendLine( HdmiInVideoMode != null ? HdmiInVideoMode.ToString() : nullString );
            str.Append( "AnalogInAudioPresent: " ).AppendLine( AnalogInAudioPresent.ToString() );
            str.Append( "HdmiInAudioPresent: " ).AppendLine( HdmiInAudioPresent.ToString() );
            str.Append( "DelayedRecordingInProgress: " ).AppendLine( DelayedRecordingInProgress.ToString() );
            str.Append( "Result: " ).AppendLine( Result.ToString() );
            return str.ToString();
        }
        #endregion

        #region IDeepCloneable Members

        /// <summary>
        /// The new instance is created here and filled by the protected overload, so a derived
        /// class can reuse that overload with an instance of its own type.
        /// </summary>
        public override object DeepClone()
        {
            return DeepClone( new EncoderInfoData() );
        }

        protected EncoderInfoData DeepClone( EncoderInfoData obj )
        {
            // A null target yields null instead of an exception.
            if( obj == null )
            {
                return null;
            }

            // clone all base class properties too!
            base.DeepClone( obj );

            obj.State = State;
            obj.HdmiInVideoPresent = HdmiInVideoPresent;
            // VideoMode is copied through its own DeepClone, so the clone does not share the mode
            // object with the source; a null mode stays null.
            obj.HdmiInVideoMode = HdmiInVideoMode != null ? HdmiInVideoMode.DeepClone() as VideoMode : null;
            obj.AnalogInAudioPresent = AnalogInAudioPresent;
            obj.HdmiInAudioPresent = HdmiInAudioPresent;
            obj.StreamAddress = StreamAddress; // this is a string, so no clone necessary
            obj.DelayedRecordingInProgress = DelayedRecordingInProgress;
            obj.Result = Result.DeepClone() as Result; 

            return obj;
        }
        #endregion
    }
}
