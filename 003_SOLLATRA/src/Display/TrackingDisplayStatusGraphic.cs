using System.Collections.Generic;
using System.Drawing;

namespace SOLLATRA.Display
{
    /// <summary>
    /// Box with one row per visible mobile: names, newest position and status strings; the
    /// selected one is highlighted. Drawn in device pixels.
    /// </summary>
    public class TrackingDisplayStatusGraphic
    {
        public Rectangle rect;
        const int rowHeight = 16, margin = 4;
        Font font = new Font("Arial", 8);
        // row -> index into the mobile list, as last drawn
        int[] rows;
        int rowCount;

        public TrackingDisplayStatusGraphic(int mobileCount)
        {
            rows = new int[mobileCount];
        }

        public int GetHeightHint(int visible)
        {
            return visible * rowHeight + 2 * margin;
        }

        public int GetWidthHint(int visible)
        {
            return 300;
        }

        /// <summary>
        /// Index into the mobile list of the row at (x, y), or -1.
        /// </summary>
        public int HitTest(int x, int y)
        {
            if (!rect.Contains(x, y) || y < rect.Y + margin)
                return -1;
            int row = (y - rect.Y - margin) / rowHeight;
            return row < rowCount ? rows[row] : -1;
        }

        public void Draw(Graphics g, List<DisplayPointList> mobile)
        {
            g.ResetTransform();
            using (Brush back = new SolidBrush(Color.FromArgb(200, Color.White)))
                g.FillRectangle(back, rect);
            g.DrawRectangle(Pens.Black, rect);
            rowCount = 0;
            for (int i = 0; i < mobile.Count && rowCount < rows.Length; i++)
            {
                DisplayPointList m = mobile[i];
                if (!m.visible)
                    continue;
                int y = rect.Y + margin + rowCount * rowHeight;
                if (y + rowHeight > rect.Bottom)
                    break;
                if (m.selected)
                    g.FillRectangle(Brushes.LightSkyBlue, rect.X + 1, y, rect.Width - 1, rowHeight);
                string s = m.shortName + "  " + m.longName;
                if (m.currentPoint != null)
                    s += "  " + m.currentPoint.x.ToString("0.0") + ", " + m.currentPoint.y.ToString("0.0");
                for (int j = 0; j < m.StatusStrCount(); j++)
                    s += "  " + m.StatusStr(j);
                g.DrawString(s, font, Brushes.Black, rect.X + margin, y);
                rows[rowCount++] = i;
            }
        }
    }
}
