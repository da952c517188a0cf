/*
 * Gives the Track type a named collection, Collection<Track>, that starts empty.
 */
using System.Collections.ObjectModel;

namespace LanmeNix {
    public class TrackList : Collection<Track> {
        public TrackList() : base() {
        }
    }
}
