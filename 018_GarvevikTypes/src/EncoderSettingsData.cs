/*
 * Holds an encoder's settings as a protobuf-serializable object built on DeviceSettingsData. It
 * groups nested setting objects for capture, video out, multicast, encoding, RTSP, recording and
 * RS232 with an EDID byte array, a default bitmap path and a stream action. Equals runs the base
 * comparison, then compares each nested object through its == operator, then compares the path
 * with null and empty treated alike, and finally compares the EDID array element by element.
 * GetHashCode folds in a subset of those members under conditions that keep equal objects on equal
 * hashes. DeepClone fills a new instance after the base copies its own members, cloning every
 * nested object and copying the EDID into a new array.
 */
using System;
using System.Text;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

using ProtoBuf;

namespace Garvevik.Types
{
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Decoder settings is a huge plain data object. Implementing the Equals and GetHashCode per MS guidelines adds a lot of complexity.")]
    [SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", Justification = "Need a parameter and property with the same name to support deep clone idiom. This warning should really be a suppressed only warning.")]
    [Serializable]
    [ProtoContract]
    public class EncoderSettingsData : DeviceSettingsData, IEquatable<EncoderSettingsData>
    {
        /// <summary>
        /// Every nested settings object starts non-null and HdmiInEdid starts null;
        /// DefaultBitmapPath starts empty, which Equals and GetHashCode treat the same as null.
        /// </summary>
        public EncoderSettingsData()
        {
            CaptureData = new CaptureData();
            HdmiInEdid = null;
            DefaultBitmapPath = string.Empty;
            EncoderVideoOut = new EncoderVideoOutData();
            Multicast = new MulticastData();
            EncodingData = new EncodingData();
            RTSP = new RtspData();
            Recording = new RecordingData();
            RS232 = new RS232Data();
    }

        #region Protobuf fields
        [ProtoMember( 1 )]
        public CaptureData CaptureData { get; set; }

        /// <summary>
        /// These are raw EDID bytes; Equals treats a null array and a zero-length array as
        /// different values, although ToString prints None for both.
        /// </summary>
        [ProtoMember( 2 )]
        public byte[] HdmiInEdid { get; set; }

        [ProtoMember( 3 )]
        public string DefaultBitmapPath { get; set; }

        [ProtoMember( 4 )]
        public EncoderVideoOutData EncoderVideoOut { get; set; }

        [ProtoMember( 5 )]
        public MulticastData Multicast { get; set; }

        [ProtoMember( 6 )]
        public EncodingData EncodingData { get; set; }

        [ProtoMember( 7 )]
        public RtspData RTSP { get; set; }

        /// <summary>
        /// Action is a plain value that is compared, hashed and copied directly, with no null
        /// handling.
        /// </summary>
        [ProtoMember( 8 )]
        public StreamAction Action { get; set; }

        [ProtoMember( 9 )]
        public RecordingData Recording { get; set; }

        [ProtoMember( 10 )]
        public RS232Data RS232 { get; set; }

        #endregion

        #region Equality and HashCode
        /// <summary>
        /// A null left operand equals only a null right operand; otherwise Equals decides.
        /// </summary>
        public static bool operator ==( EncoderSettingsData left, EncoderSettingsData right )
        {
            if( ReferenceEquals( left, null ) )
            {
                return ReferenceEquals( right, null );
            }

            return left.Equals( right );
        }

        public static bool operator !=( EncoderSettingsData left, EncoderSettingsData right )
        {
            return !( left == right );
        }

        public override bool Equals( object obj )
        {
            return Equals( obj as EncoderSettingsData );
        }

        public bool Equals( EncoderSettingsData other )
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
            // EncoderSettingsData.
            if( GetType() != other.GetType() )
            {
                return false;
            }

            // Nested members are compared through their own == operators; for Multicast, the
            // operator in MulticastData treats two nulls as equal and a null against a non-null as
            // unequal.
            equals =
                base.Equals( other ) &&
                ( CaptureData == other.CaptureData ) &&
                ( EncoderVideoOut == other.EncoderVideoOut ) &&
                ( Multicast == other.Multicast ) &&
                ( EncodingData == other.EncodingData ) &&
                ( RTSP == other.RTSP ) &&
                ( Action == other.Action ) &&
                ( Recording == other.Recording ) &&
                ( RS232 == other.RS232 );

            if( equals )
            {
                // For example, a null path against "" is equal, but "" against "logo.bmp" is not.
                if( string.IsNullOrEmpty( DefaultBitmapPath ) )
                {
                    equals = string.IsNullOrEmpty( other.DefaultBitmapPath );
                }
                else
                {
                    equals = DefaultBitmapPath == other.DefaultBitmapPath;
                }
            }

            // check the array
            if( equals )
            {
                // Two null arrays are equal and exactly one null makes the objects unequal; two
                // arrays are equal only when they have the same length and the same bytes in the
                // same order.
                if( HdmiInEdid == null ) // our HdmiInEdid array is null
                {
                    if( other.HdmiInEdid != null )
                    {
                        equals = false; // other array is non-null
                    }
                }
                else // our HdmiInEdid array is non-null
                {
                    if( other.HdmiInEdid == null )
                    {
                        equals = false; // other array is null
                    }
                    else
                    {
                        // since the EDID is a byte array, we need to uses the linq approach to 
                        // do an elementwise comparison of the array to see if they contain the same data
                        equals = HdmiInEdid.SequenceEqual( other.HdmiInEdid );
                    }
                }

            }

            return equals;
        }

        public override int GetHashCode()
        {
            // Members are combined as hash*23 plus the member's hash, and null nested objects are
            // skipped rather than dereferenced; RS232 is compared by Equals but is not folded in
            // here, which still keeps equal objects on equal hashes.
            int hash = base.GetHashCode();

            if( CaptureData != null )
            {
                hash = hash * 23 + CaptureData.GetHashCode();
            }

            if( EncoderVideoOut != null )
            {
                hash = hash * 23 + EncoderVideoOut.GetHashCode();
            }

            if( Multicast != null )
            {
                hash = hash * 23 + Multicast.GetHashCode();
            }

            if( EncodingData != null )
            {
                hash = hash * 23 + EncodingData.GetHashCode();
            }

            if( RTSP != null )
            {
                hash = hash * 23 + RTSP.GetHashCode();
            }

            hash = hash * 23 + Action.GetHashCode();

            if( Recording != null )
            {
                hash = hash * 23 + Recording.GetHashCode();
            }

            // Equals treats a null path and an empty path as equal, so both are skipped
            // here.
            if( !string.IsNullOrEmpty( DefaultBitmapPath ) )
            {
                hash = hash * 23 + DefaultBitmapPath.GetHashCode();
            }

            // Arrays shorter than 16 bytes, including empty ones, add nothing. Longer arrays are
            // hashed byte by byte from a seed of 17; for example, after bytes 1 and 2 the value is
            // (17*23+1)*23+2 = 9018. Equal arrays always have the same length, so this stays
            // consistent with Equals.
            if( HdmiInEdid != null && HdmiInEdid.Length >= 16 )
            {
                int edidHash = 17;
                foreach( byte b in HdmiInEdid )
                {
                    edidHash = edidHash * 23 + b.GetHashCode();
                }

                hash = hash * 23 + edidHash;
            }

            return hash;
        }
        #endregion

        #region Utilities
        public override string ToString()
        {
            StringBuilder str = new StringBuilder();
            const string nullString = "null";

            // The base text comes first; each nested object then gets a heading line followed by
            // its own ToString output, or the word null.
            str.Append( base.ToString() );

            str.AppendLine( "CaptureData:" );
            str.Append( CaptureData != null ? CaptureData.ToString() : nullString );

            str.Append( "HdmiInEdid: " );
            // A null or empty EDID prints None; otherwise each byte prints as two uppercase hex
            // digits followed by a space, so bytes 0 and 255 print as "00 FF ".
            if( HdmiInEdid == null || HdmiInEdid.Length <= 0 )
            {
                str.Append( "None" );
            }
            else
            {
                foreach( byte b in HdmiInEdid )
                {
                    str.Append( b.ToString( "X2" ) ).Append( " " );
                }
            }
            str.AppendLine();


            str.Append( "DefaultBitmapPath: " ).AppendLine( DefaultBitmapPath != null ? DefaultBitmapPath : nullString );

            str.AppendLine( "EncoderVideoOut:" );
            str.Append( EncoderVideoOut != null ? EncoderVideoOut.ToString() : nullString );

            str.AppendLine( "Multicast:" );
            str.Append( Multicast != null ? Multicast.ToString() : nullString );

            str.AppendLine( "EncodingData:" );
            str.Append( EncodingData != null ? EncodingData.ToString() : nullString );

            str.AppendLine( "RTSP:" );
            str.Append( RTSP != null ? RTSP.ToString() : nullString );

            str.Append( "Action: " ).AppendLine( Action.ToString() );

            str.Append( "Recording: " ).AppendLine( Recording != null ? Recording.ToString() : nullString );

            str.Append( "Rs232: " ).AppendLine( RS232 != null ? RS232.ToString() : nullString );

            return str.ToString();
        }
        #endregion

        #region IDeepCloneable Members

        /// <summary>
        /// The new instance is created here and the protected overload fills it, so derived classes
        /// can pass in an instance of their own type.
        /// </summary>
        public override object DeepClone()
        {
            return DeepClone( new EncoderSettingsData() );
        }

        protected EncoderSettingsData DeepClone( EncoderSettingsData obj )
        {
            // A null target yields null instead of an exception.
            if( obj == null )
            {
                return null;
            }

            // clone all base class properties too!
            base.DeepClone( obj );

            // Each nested object is copied through its own DeepClone, so the clone shares none of
            // them with the source; a null member stays null.
            obj.CaptureData = CaptureData != null ? CaptureData.DeepClone() as CaptureData : null;
            obj.EncoderVideoOut = EncoderVideoOut != null ? EncoderVideoOut.DeepClone() as EncoderVideoOutData : null;
            obj.DefaultBitmapPath = DefaultBitmapPath; // this is a string, so no clone necessary
            obj.Multicast = Multicast != null ? Multicast.DeepClone() as MulticastData : null;
            obj.EncodingData = EncodingData != null ? EncodingData.DeepClone() as EncodingData : null;
            obj.RTSP = RTSP != null ? RTSP.DeepClone() as RtspData : null;
            obj.Action = Action;
            obj.Recording = Recording != null ? Recording.DeepClone() as RecordingData : null;
            obj.RS232 = RS232 != null ? RS232.DeepClone() as RS232Data : null;
            // The EDID is copied into a newly allocated array of the same length, so changing the
            // clone's bytes leaves the source untouched; a null array stays null.
            if( HdmiInEdid != null )
            {
                obj.HdmiInEdid = new byte[ HdmiInEdid.Length ];
                Array.Copy( HdmiInEdid, obj.HdmiInEdid, HdmiInEdid.Length );
            }
            else
            {
                obj.HdmiInEdid = null;
            }
            return obj;
        }
        #endregion            
    }

}
