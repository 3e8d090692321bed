namespace SOLLATRA.Math.Geometry
{
    /// <summary>
    /// Four corners in order, possibly rotated; min and max are the axis-aligned bounds ([0] x, [1] y).
    /// </summary>
    public class Rectangle
    {
        public Point[] pt;
        public double[] min, max;

        public Rectangle(double x0, double y0, double x1, double y1,
                         double x2, double y2, double x3, double y3)
        {
            pt = new Point[4] { new Point(x0, y0, 0), new Point(x1, y1, 0), new Point(x2, y2, 0), new Point(x3, y3, 0) };
            min = new double[2] { System.Math.Min(System.Math.Min(x0, x1), System.Math.Min(x2, x3)),
                                  System.Math.Min(System.Math.Min(y0, y1), System.Math.Min(y2, y3)) };
            max = new double[2] { System.Math.Max(System.Math.Max(x0, x1), System.Math.Max(x2, x3)),
                                  System.Math.Max(System.Math.Max(y0, y1), System.Math.Max(y2, y3)) };
        }

        /// <summary>
        /// True when (x, y) is inside the quadrilateral or on its border: it lies on the same
        /// side of all four edges, whichever way round the corners go.
        /// </summary>
        public bool clip(double x, double y)
        {
            bool left = false, right = false;
            for (int i = 0; i < 4; i++)
            {
                Point a = pt[i], b = pt[(i + 1) % 4];
                double cross = (b.x - a.x) * (y - a.y) - (b.y - a.y) * (x - a.x);
                if (cross > 0)
                    left = true;
                if (cross < 0)
                    right = true;
            }
            return !(left && right);
        }

        /// <summary>
        /// False only when the segment surely misses: both ends lie beyond the same side of the
        /// bounds.
        /// </summary>
        public bool trivialClipLine(double x1, double y1, double x2, double y2)
        {
            return !((x1 < min[0] && x2 < min[0]) || (x1 > max[0] && x2 > max[0]) ||
                     (y1 < min[1] && y2 < min[1]) || (y1 > max[1] && y2 > max[1]));
        }

        public Point CenterPoint
        {
            get
            {
                return new Point((pt[0].x + pt[1].x + pt[2].x + pt[3].x) / 4,
                                 (pt[0].y + pt[1].y + pt[2].y + pt[3].y) / 4, 0);
            }
        }
    }
}
