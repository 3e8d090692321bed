using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SOLLATRA.Display
{
    /// <summary>
    /// Colour bar from min (top, shallow) to max (bottom, deep), with each visible mobile's
    /// current depth marked; drawn in device pixels.
    /// </summary>
    public class DepthScale
    {
        public bool visable = true;
        public RectangleF rect;
        public double min = 0, max = 100;
        Color minColor = Color.Cyan, maxColor = Color.DarkBlue;
        Font font = new Font("Arial", 8);

        public Color GetDepthColor(double z)
        {
            double f = (max > min) ? (z - min) / (max - min) : 0;
            f = System.Math.Max(0, System.Math.Min(1, f));
            return Color.FromArgb((int)(minColor.R + f * (maxColor.R - minColor.R)),
                                  (int)(minColor.G + f * (maxColor.G - minColor.G)),
                                  (int)(minColor.B + f * (maxColor.B - minColor.B)));
        }

        public Pen GetDepthPen(double z, int width)
        {
            return new Pen(GetDepthColor(z), width);
        }

        public void Draw(Graphics g, List<DisplayPointList> mobile)
        {
            if (!visable || rect.Width <= 0 || rect.Height <= 0)
                return;
            g.ResetTransform();
            RectangleF bar = new RectangleF(rect.X, rect.Y, rect.Width / 4, rect.Height);
            using (LinearGradientBrush b = new LinearGradientBrush(bar, minColor, maxColor, LinearGradientMode.Vertical))
                g.FillRectangle(b, bar);
            g.DrawRectangle(Pens.Black, bar.X, bar.Y, bar.Width, bar.Height);
            g.DrawString(min.ToString(), font, Brushes.Black, bar.Right + 2, bar.Top);
            g.DrawString(max.ToString(), font, Brushes.Black, bar.Right + 2, bar.Bottom - font.Height);
            if (mobile == null || max <= min)
                return;
            foreach (DisplayPointList m in mobile)
            {
                if (!m.visible || m.currentPoint == null)
                    continue;
                float y = bar.Y + (float)((System.Math.Max(min, System.Math.Min(max, m.currentPoint.z)) - min) / (max - min)) * bar.Height;
                g.DrawLine(Pens.Red, bar.X, y, bar.Right + 4, y);
            }
        }
    }
}
