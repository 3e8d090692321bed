namespace SOLLATRA.Math.Geometry
{
    public class Line
    {
        public Point[] p;
        public double len;

        public Line(Point a, Point b)
        {
            p = new Point[2] { a, b };
            len = length(a.x, a.y, b.x, b.y);
        }

        public static double length(double x1, double y1, double x2, double y2)
        {
            return System.Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
        }

        public static Angle Angle(double x1, double y1, double x2, double y2)
        {
            return new Angle(x1, y1, x2, y2);
        }

        /// <summary>
        /// Where the infinite line through 1 and 2 crosses the one through 3 and 4; false when
        /// they are parallel.
        /// </summary>
        public static bool intersection2d(double x1, double y1, double x2, double y2,
                                          double x3, double y3, double x4, double y4,
                                          out double xi, out double yi)
        {
            double t, u;
            return intersect(x1, y1, x2, y2, x3, y3, x4, y4, out xi, out yi, out t, out u);
        }

        /// <summary>
        /// Where the segment 1-2 crosses the segment 3-4; false when they do not meet.
        /// </summary>
        public static bool intersectionSegment2d(double x1, double y1, double x2, double y2,
                                                 double x3, double y3, double x4, double y4,
                                                 out double xi, out double yi)
        {
            double t, u;
            return intersect(x1, y1, x2, y2, x3, y3, x4, y4, out xi, out yi, out t, out u)
                && t >= 0 && t <= 1 && u >= 0 && u <= 1;
        }

        // t and u are the positions of the crossing along 1-2 and 3-4 (0 at the first end, 1 at the second).
        private static bool intersect(double x1, double y1, double x2, double y2,
                                      double x3, double y3, double x4, double y4,
                                      out double xi, out double yi, out double t, out double u)
        {
            double den = (x2 - x1) * (y4 - y3) - (y2 - y1) * (x4 - x3);
            xi = yi = t = u = 0;
            if (den == 0)
                return false;
            t = ((x3 - x1) * (y4 - y3) - (y3 - y1) * (x4 - x3)) / den;
            u = ((x3 - x1) * (y2 - y1) - (y3 - y1) * (x2 - x1)) / den;
            xi = x1 + t * (x2 - x1);
            yi = y1 + t * (y2 - y1);
            return true;
        }
    }
}
