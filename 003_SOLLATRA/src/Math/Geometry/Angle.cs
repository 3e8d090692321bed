namespace SOLLATRA.Math.Geometry
{
    /// <summary>
    /// An angle in radians, counted from the x axis towards the y axis.
    /// </summary>
    public class Angle
    {
        public double rad;

        public Angle(double rad)
        {
            this.rad = rad;
        }

        /// <summary>
        /// Direction from (x1, y1) to (x2, y2), in (-pi, pi].
        /// </summary>
        public Angle(double x1, double y1, double x2, double y2)
        {
            rad = System.Math.Atan2(y2 - y1, x2 - x1);
        }

        public double deg
        {
            get { return rad * 180.0 / System.Math.PI; }
        }

        /// <summary>
        /// Compass bearing of a world direction: 0 is north (+y), clockwise, in [0, 360).
        /// </summary>
        public Angle azimuth
        {
            get
            {
                double d = (90.0 - deg) % 360.0;
                if (d < 0)
                    d += 360.0;
                return new Angle(d * System.Math.PI / 180.0);
            }
        }
    }
}
