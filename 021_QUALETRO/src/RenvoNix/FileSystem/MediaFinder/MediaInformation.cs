using QUALETRO.Types.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;


namespace RenvoNix.FileSystem.MediaFinder
{
    /// <summary>
    /// A media information without any relation to physical properties on the device
    /// </summary>
    [DataContract]
    public class MediaInformation : IEquatable<MediaInformation>
    {
        /// <summary>
        /// Gets or sets the media identifier.
        /// </summary>
        /// <value>
        /// The media identifier.
        /// </value>
        [DataMember]
        public Guid MediaId { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaInformation"/> class.
        /// </summary>
        public MediaInformation()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaInformation"/> class.
        /// </summary>
        /// <param name="path">The path.</param>
        public MediaInformation(string path)
        {
            FileInfo fileInfo = new FileInfo(path);

            // Path is kept exactly as passed, relative or absolute, and it is what the content
            // comparer matches on.
            Path = path;
            // Example: "clip.final.mp4" gives "clip.final"; only the last extension is removed.
            FriendlyName = System.IO.Path.GetFileNameWithoutExtension(fileInfo.Name);
            // FileInfo.Length throws when the file does not exist, so this constructor needs an
            // existing file.
            FileSize = fileInfo.Length;
        }

        /// <summary>
        /// Copy constructor for <see cref="MediaInformation"/>
        /// </summary>
        /// <param name="p">Instance to copy properties from</param>
        public MediaInformation(MediaInformation p)
        {
            // MediaId is not copied, so the copy gets a new Guid. It matches the source under
            // DefaultContentComparer but not under DefaultIdComparer.
            Path = p.Path;
            FriendlyName = p.FriendlyName;
            FileSize = p.FileSize;
        }

        /// <summary>
        /// The default equality comparer that guards equality based on the content of MediaInformation
        /// The equality is determined by the path, friendly name and file size.
        /// </summary>
        public static IEqualityComparer<MediaInformation> DefaultContentComparer => new DefaultContentEqualityComparer();

        /// <summary>
        /// Constructs an equality comparer that compares based on the primary identifier of MediaInformation
        /// </summary>
        public static IEqualityComparer<MediaInformation> DefaultIdComparer => new DefaultIdEqualityComparer();

        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        /// <value>
        /// The path.
        /// </value>
        [DataMember]
        public string Path { get; set; }
        /// <summary>
        /// Gets or sets the name of the friendly.
        /// </summary>
        /// <value>
        /// The name of the friendly.
        /// </value>
        [DataMember]
        public string FriendlyName { get; set; }
        /// <summary>
        /// Gets or sets the size of the file.
        /// </summary>
        /// <value>
        /// The size of the file.
        /// </value>
        [DataMember]
        public long FileSize { get; set; }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other" /> parameter; otherwise, false.
        /// </returns>
        public bool Equals(MediaInformation other)
        {
            // Compares content, not MediaId, so two instances with different ids can be equal; use
            // DefaultIdComparer for identity. Each access of DefaultContentComparer creates a new
            // comparer that includes the friendly name.
            return DefaultContentComparer.Equals(this, other);
        }

        /// <summary>
        /// Compares media information based on the ID of the media information
        /// </summary>
        public class DefaultIdEqualityComparer : IEqualityComparer<MediaInformation>
        {
            /// <summary>Determines whether the specified objects are equal.</summary>
            /// <param name="x">The first object of type <paramref name="T" /> to compare.</param>
            /// <param name="y">The second object of type <paramref name="T" /> to compare.</param>
            /// <returns>true if the specified objects are equal; otherwise, false.</returns>
            public bool Equals(MediaInformation x, MediaInformation y)
            {
                // Two nulls are equal; a null and an instance are not.
                if (ReferenceEquals(x, y)) return true;
                if (x == null || y == null) return false;

                // Path, name and size play no part here.
                return x.MediaId == y.MediaId;
            }

            /// <summary>Returns a hash code for the specified object.</summary>
            /// <param name="obj">The <see cref="T:System.Object" /> for which a hash code is to be returned.</param>
            /// <returns>A hash code for the specified object.</returns>
            /// <exception cref="ArgumentNullException">The type of <paramref name="obj" /> is a reference type and <paramref name="obj" /> is null.</exception>
            public int GetHashCode(MediaInformation obj)
            {
                // A null gets hash 0, which fits Equals treating two nulls as equal.
                if (obj == null) return 0;
                return obj.MediaId.GetHashCode();
            }
        }
        /// <summary>
        /// Compares media information based on what the data the MediaInformation, path, friendly name and filesize.
        /// Does not compare the ID of the equality comparer.
        /// </summary>
        public class DefaultContentEqualityComparer : IEqualityComparer<MediaInformation>
        {
            /// <summary>
            /// When set, FriendlyName is left out of both Equals and GetHashCode, so objects that
            /// differ only by name compare and hash equal.
            /// </summary>
            private readonly bool ignoreFriendlyName;

            /// <summary>
            /// Constructs
            /// </summary>
            /// <param name="ignoreFriendlyName">Ignore friendly name in equality comparison</param>
            public DefaultContentEqualityComparer(bool ignoreFriendlyName = false)
            {
                this.ignoreFriendlyName = ignoreFriendlyName;
            }
            /// <summary>Determines whether the specified objects are equal.</summary>
            /// <param name="x">The first object of type <paramref name="T" /> to compare.</param>
            /// <param name="y">The second object of type <paramref name="T" /> to compare.</param>
            /// <returns>true if the specified objects are equal; otherwise, false.</returns>
            public bool Equals(MediaInformation x, MediaInformation y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (x == null || y == null) return false;

                // Paths use string ==, which is ordinal and case-sensitive, so "C:\a.mp4" and
                // "c:\A.mp4" do not match; no normalization is done.
                if (x.Path == y.Path)
                {
                    if (ignoreFriendlyName || x.FriendlyName == y.FriendlyName)
                    {
                        return x.FileSize == y.FileSize;
                    }
                }

                return false;
            }

            /// <summary>Returns a hash code for the specified object.</summary>
            /// <param name="obj">The <see cref="T:System.Object" /> for which a hash code is to be returned.</param>
            /// <returns>A hash code for the specified object.</returns>
            /// <exception cref="ArgumentNullException">The type of <paramref name="obj" /> is a reference type and <paramref name="obj" /> is null.</exception>
            public int GetHashCode(MediaInformation obj)
            {
                // obj must not be null; it is dereferenced without a check.
                HashCodeBuilder builder = new HashCodeBuilder();
                builder.Add(obj.Path);

                // This must add exactly the fields Equals compares, or equal objects could hash
                // differently and be missed by hash-based collections.
                if(!this.ignoreFriendlyName)
                    builder.Add(obj.FriendlyName);

                builder.Add(obj.FileSize);

                return builder;
            }
        }
    }
}
