namespace LanmeNix {
    /// <summary>
    /// One recorded track, the item of a TrackList. No caller uses members of it yet.
    /// </summary>
    public class Track {
    }
}
