namespace ZALLELOR.Map
{
    /// <summary>
    /// A point of a track inside one tile, in tile units (0..1). ShareOut and ShareIn mark where
    /// the track leaves the tile and where it enters it again.
    /// </summary>
    public class RenderPoint
    {
        public enum Types
        {
            Normal,
            ShareIn,
            ShareOut,
        }

        public double X { get; set; }
        public double Y { get; set; }
        public Types Type { get; set; }

        public RenderPoint(double dX, double dY)
        {
            X = dX;
            Y = dY;
        }
    }
}
