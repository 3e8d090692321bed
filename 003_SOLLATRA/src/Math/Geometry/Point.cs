namespace SOLLATRA.Math.Geometry
{
    /// <summary>
    /// A world point: x east, y north, z depth, t the time of the sample.
    /// </summary>
    public class Point
    {
        public double x, y, z, t;

        public Point(double x, double y, double z)
            : this(x, y, z, 0)
        {
        }

        public Point(double x, double y, double z, double t)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.t = t;
        }
    }
}
