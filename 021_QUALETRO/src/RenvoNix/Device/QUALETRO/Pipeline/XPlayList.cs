/*
 * Feeds a stream switcher with the entries of one play list in a loop. Each call builds a new
 * XMediaContent on the shared media sequence and initialises it from the play list's next entry.
 * One enumerator, created in the constructor, carries the position between calls, so
 * GetInitialContent rewinds it and GetNextContent continues from it.
 */
using System.Collections.Generic;

using ServiceStack.Configuration;

using QUALETRO.Types.Decoder;

namespace RenvoNix.Device.QUALETRO.Pipeline
{
    /// <summary>
    /// Derived class of XStreamSwitcher to support video channel with play list.
    /// </summary>
    internal class XPlayList : XStreamSwitcher
    {
        readonly PlayList playList = null;
        readonly IEnumerator<PlayListItem> playListIterator = null;

        /// <summary>
        /// Create a play-list switched stream of media.
        /// </summary>
        public XPlayList(XMediaSequence media, PlayList playList, IResolver resolver) : base(resolver)
        {
            Media = media;

            this.playList = playList;
            playListIterator = this.playList.PlaylistEntries.GetEnumerator();
        }

        #region XStreamSwitcher Implementation


        protected override XMediaContent GetInitialContent()
        {
            XMediaContent media = new XMediaContent(Media, Resolver);

            playListIterator.Reset();

            if (playListIterator.MoveNext())
            {
                media.Init(playListIterator.Current);
            }

            return media;
        }

        protected override XMediaContent GetNextContent()
        {
            XMediaContent media = new XMediaContent(Media, Resolver);

            if (playListIterator.MoveNext())
            {
                media.Init(playListIterator.Current);
            }
            else
            {
                // At the end of the list the enumerator is rewound so playing wraps: with entries
                // A and B, successive calls give A, B, A, B.
                playListIterator.Reset();

                if (playListIterator.MoveNext())
                {
                    media.Init(playListIterator.Current);
                }
                else
                {
                    // Only an empty play list reaches here, leaving a content with no entry.
                    media.Reset();
                }
            }

            return media;
        }


        #endregion
    }
}
