/*
 * Draws a labelled world-coordinate grid over a view that may be rotated and scaled. setDeviceSize
 * must run first: it maps the device rectangle's corners back into world space and keeps them as
 * the view polygon. Draw then steps horizontal and vertical world lines across the view's bounding
 * box, thinning them until neighbours are more than minAllowableSpacingDevice pixels apart. Each
 * line is trimmed to the view's edges, converted to device pixels, drawn, and labelled at one
 * chosen edge.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System;
using SOLLATRA.Math.Geometry;
using Rectangle = SOLLATRA.Math.Geometry.Rectangle;

namespace SOLLATRA.Display {
    public class Graticule {
        PointF[] view;
        PointF[] clipRect;
        public float spacing_x, spacing_y;
        Pen pen;
        Font font;
        SolidBrush brush;
        public float minAllowableSpacingDevice = 10;

        public Graticule() {
            spacing_x = 10;
            spacing_y = 10;
            brush = new SolidBrush(SystemColors.WindowText);
            font = new Font("Arial", 8);
            pen = new Pen(Color.Blue, 1);
        }

        /// <summary>
        /// view holds the corners in the order tl, (tl.X, br.Y), br, (br.X, tl.Y), so edge i runs
        /// from view[i] to view[i+1] and wraps around. clipRect is the same polygon run through a
        /// TransformSpace zoomed at the center by 1.01, and it is used to accept edge
        /// intersections.
        /// </summary>
        public void setDeviceSize(PointF tl, PointF br, Matrix transform) { // tl top-left corner, br bottom-right corner
            Matrix invert = transform.Clone();
            invert.Invert();
            view = new PointF[4] { new PointF(tl.X, tl.Y), new PointF(tl.X, br.Y), new PointF(br.X, br.Y), new PointF(br.X, tl.Y) };
            invert.TransformPoints(view);
            invert.Dispose();

            clipRect = (PointF[])view.Clone();


            TransformSpace t = new TransformSpace();
            // Midpoint of the diagonal from view[0] to view[2].
            PointF center = new PointF(view[0].X + (view[2].X - view[0].X) / 2f, view[0].Y + (view[2].Y - view[0].Y) / 2f);
            t.ZoomAt(center, 1.01f);
            t.matrix.TransformPoints(clipRect);
        }


        /// <summary>
        /// Replaces p, a world line, with its part inside the view. Each edge's line is intersected
        /// with p's line, and hits outside clipRect are dropped. Edges are then visited cyclically
        /// starting at axisSide. The first two hits fill p[0] and p[1], and a later hit replaces
        /// p[1] only if it is farther from p[0]. So when the axisSide edge is hit, that hit lands
        /// in p[0]. Example: axisSide 0 with hits on edges 0 and 2 gives p[0] on edge 0, p[1] on
        /// edge 2, and the mask 0b101 = 5. With no hits, p is unchanged and 0 is returned.
        /// </summary>
        int findIntersectPoints(ref PointF[] p, int axisSide) { // returns the bitmask with bits set that have intersections
            double[] x_intersect = new double[4] { 0, 0, 0, 0 };
            double[] y_intersect = new double[4] { 0, 0, 0, 0 };
            bool[] found = new bool[4] { false, false, false, false };
            int flags = 0; // this is just a mask

            found[0] = Line.intersection2d(p[0].X, p[0].Y, p[1].X, p[1].Y, view[0].X, view[0].Y, view[1].X, view[1].Y, out x_intersect[0], out y_intersect[0]);
            found[1] = Line.intersection2d(p[0].X, p[0].Y, p[1].X, p[1].Y, view[1].X, view[1].Y, view[2].X, view[2].Y, out x_intersect[1], out y_intersect[1]);
            found[2] = Line.intersection2d(p[0].X, p[0].Y, p[1].X, p[1].Y, view[2].X, view[2].Y, view[3].X, view[3].Y, out x_intersect[2], out y_intersect[2]);
            found[3] = Line.intersection2d(p[0].X, p[0].Y, p[1].X, p[1].Y, view[3].X, view[3].Y, view[0].X, view[0].Y, out x_intersect[3], out y_intersect[3]);

            Rectangle clipper = new Rectangle(clipRect[0].X, clipRect[0].Y, clipRect[1].X, clipRect[1].Y, clipRect[2].X, clipRect[2].Y, clipRect[3].X, clipRect[3].Y);
            int nIntersects = 0;
            uint iCount;
            int as_indx;

            for (int i = 0; i < 4; i++) { // 4 sides of the rectangle
                if (!clipper.clip(x_intersect[i], y_intersect[i])) {
                    found[i] = false;
                } else {
                    nIntersects++;
                }
            }

            iCount = 0; // number of intersecting points filled in

            as_indx = axisSide;
            for (int i = 0; i < 4 && nIntersects > 0; i++) {
                if (found[as_indx]) {
                    if (iCount < 2) {
                        p[iCount].X = (float)x_intersect[as_indx];
                        p[iCount].Y = (float)y_intersect[as_indx];
                        iCount++;
                        flags |= (1 << as_indx);
                        nIntersects--;
                    } else {
                        if (Line.length(p[0].X, p[0].Y, x_intersect[as_indx], y_intersect[as_indx]) > Line.length(p[0].X, p[0].Y, p[1].X, p[1].Y)) {
                            p[1].X = (float)x_intersect[as_indx];
                            p[1].Y = (float)y_intersect[as_indx];
                            flags |= (1 << as_indx);
                            nIntersects--;
                        }
                    }
                }
                as_indx++;
                if (as_indx == 4) {
                    as_indx = 0;
                }
            }
            return flags;
        }

        public void DrawGridLine(Graphics g, PointF[] p) {
            g.DrawLine(pen, p[0], p[1]);
        }

        /// <summary>
        /// Writes coord at p[0], rotated to the line's device angle and shifted up half the text
        /// height so the text is centered on the line. The rotation comes first and the translation
        /// is appended, so the text turns about its anchor. The Graphics transform is left at
        /// identity afterward.
        /// </summary>
        public void DrawGridText(Graphics g, PointF[] p, float coord) {
            string txt = coord.ToString();
            SizeF sz = new SizeF();
            sz = g.MeasureString(txt, font);
            PointF[] rp = new PointF[1] { new PointF(0, -sz.Height / 2) };
            Matrix m = new Matrix();
            double angle = Line.Angle(p[0].X, p[0].Y, p[1].X, p[1].Y).deg;

            m.Rotate((float)angle);
            PointF tr = p[0];
            m.Translate(tr.X, tr.Y, MatrixOrder.Append);
            g.Transform = m;
            g.DrawString(txt, font, brush, new PointF(rp[0].X, rp[0].Y));
            g.ResetTransform();
        }

        /// <summary>
        /// p is changed in place: first trimmed to the view in world units, then mapped to device
        /// pixels. The label is drawn only when the axisSide edge was crossed, which places it at
        /// p[0].
        /// </summary>
        public void DrawGridAndLeftAxisText(Graphics g, Matrix transformMatrix, PointF[] p, float coord, int axisSide) {
            int flags;

            flags = findIntersectPoints(ref p, axisSide);
            transformMatrix.TransformPoints(p);
            g.DrawLine(pen, p[0], p[1]);

            if ((flags & (1 << axisSide)) == (1 << axisSide)) {
                DrawGridText(g, p, coord);
            }
        }
        
        /// <summary>
        /// Works in device space. The current transform is kept as the world-to-device matrix, the
        /// Graphics is reset to identity, and points are mapped by hand before drawing. The
        /// caller's transform is put back at the end.
        /// </summary>
        public void Draw(Graphics g) {
            float x, y;
            Matrix transformMatrix;
            float left, top, right, bottom;
            transformMatrix = g.Transform;
            g.Transform.Invert();
            g.ResetTransform();
            left = view[0].X; top = view[0].Y;
            right = view[0].X; bottom = view[0].Y;

            // Computes the bounding box of the view polygon in world units. Under rotation the box
            // extends past the view, and findIntersectPoints trims the lines back.
            for (uint i = 0; i < 4; i++) {
                if (view[i].X < left)
                    left = view[i].X;
                if (view[i].Y < top)
                    top = view[i].Y;
                if (view[i].X > right)
                    right = view[i].X;
                if (view[i].Y > bottom)
                    bottom = view[i].Y;
            }

            // Device angle of the world x axis, found by mapping the unit vector from (0,0) to
            // (1,0).
            PointF[] xBasisNorm = new PointF[2] { new PointF(0, 0), new PointF(1, 0) };
            transformMatrix.TransformPoints(xBasisNorm);
            double normxbasis_rad = Line.Angle(xBasisNorm[0].X, xBasisNorm[0].Y, xBasisNorm[1].X, xBasisNorm[1].Y).rad;

            // Truncation toward zero snaps the start to a multiple of the spacing. With spacing
            // 10, 37 becomes 30 and -23 becomes -20.
            left = (int)(left / spacing_x) * spacing_x;
            top = (int)(top / spacing_y) * spacing_y;
            int leftAxisSide, topAxisSide;

            // When the view turns the world x axis nearer to upright than to level (45 to 135
            // degrees either way), labels move to the other side, the one its lines still cross.
            if (System.Math.Abs(System.Math.Abs(normxbasis_rad) - System.Math.PI / 2) < System.Math.PI / 4) {
                leftAxisSide = 1;
                topAxisSide = 0;
            } else {
                leftAxisSide = 0;
                topAxisSide = 1;
            }

            // Finds the smallest multiple of spacing_y whose device length exceeds
            // minAllowableSpacingDevice. Example: spacing 10 at 0.3 pixels per unit gives 3, 6, 9
            // and then 12 pixels, so every fourth line is drawn.
            int drawingSpacingY = 1;
            bool done = false;

            while (!done) {
                PointF[] testLine = new PointF[2] { new PointF(left, top), new PointF(left, top + spacing_y * drawingSpacingY) };
                transformMatrix.TransformPoints(testLine);

                float dx = testLine[1].X - testLine[0].X;
                float dy = testLine[1].Y - testLine[0].Y;

                if (System.Math.Sqrt(dx * dx + dy * dy) > minAllowableSpacingDevice) {
                    done = true;
                } else {
                    drawingSpacingY++;
                }
            }


            for (y = top; y <= bottom; y = y + spacing_y * drawingSpacingY) {
                PointF[] p = new PointF[2] {new PointF(left, y), new PointF(right, y)};
                DrawGridAndLeftAxisText(g, transformMatrix, p, y, leftAxisSide);
            }

            // With equal spacings the y multiplier is reused; otherwise the same search runs along
            // x.
            int drawingSpacingX = drawingSpacingY;
            if (spacing_x != spacing_y) {
                drawingSpacingX = 1;
                done = false;
                while (!done) {
                    PointF[] testLine = new PointF[2] { new PointF(left, top), new PointF(left + spacing_x * drawingSpacingX, top) };
                    transformMatrix.TransformPoints(testLine);

                    float dx = testLine[1].X - testLine[0].X;
                    float dy = testLine[1].Y - testLine[0].Y;

                    if (System.Math.Sqrt(dx * dx + dy * dy) > minAllowableSpacingDevice) {
                        done = true;
                    } else {
                        drawingSpacingX++;
                    }
                }
            }

            for (x = left; x <= right; x = x + spacing_x * drawingSpacingX) {
                PointF[] p = new PointF[2] {new PointF(x, top), new PointF(x, bottom)};
                DrawGridAndLeftAxisText(g, transformMatrix, p, x, topAxisSide);
            }

            g.Transform = transformMatrix;
        }


        /// <summary>
        /// Changes the brush used by every later label; color below does the same for the grid pen.
        /// </summary>
        public Color textColor {
            set { brush.Color = value; }
            get { return brush.Color; }
        }

        public Color color {
            set { pen.Color = value; }
            get { return pen.Color; }
        }
    }
}
