using System.Drawing;

namespace SOLLATRA.Display
{
    /// <summary>
    /// North arrow in a circle, drawn in device pixels and turned with the map.
    /// </summary>
    public class CompassRoseGraphic
    {
        public RectangleF rect;
        Font font = new Font("Arial", 8);

        /// <summary>
        /// rotationDeg is the map's counter-clockwise turn, so N keeps pointing to world +y.
        /// </summary>
        public void Draw(Graphics g, double rotationDeg)
        {
            float r = rect.Width / 2;
            g.ResetTransform();
            g.TranslateTransform(rect.X + r, rect.Y + r);
            g.DrawEllipse(Pens.Black, -r, -r, 2 * r, 2 * r);
            g.RotateTransform(-(float)rotationDeg);
            g.FillPolygon(Brushes.Red, new PointF[3] { new PointF(0, -r), new PointF(r / 4, 0), new PointF(-r / 4, 0) });
            g.FillPolygon(Brushes.Gray, new PointF[3] { new PointF(0, r), new PointF(r / 4, 0), new PointF(-r / 4, 0) });
            g.DrawString("N", font, Brushes.Black, r / 4, -r);
            g.ResetTransform();
        }
    }
}
