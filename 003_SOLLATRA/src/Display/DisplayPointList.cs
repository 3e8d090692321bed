/*
 * Draws a series of points from an IDisplayPointSource onto a Graphics surface, mapping world
 * coordinates to device pixels with TransformSpace.W2D. draw walks the source from its newest
 * point backward while holding the source's lock. For each point it draws a cross glyph, plus
 * optional connecting lines between consecutive visible points. Afterward it draws the newest
 * point again as a labelled diamond, or as a V mark on the view's edge when that point lies
 * outside the view rectangle. Pens come from a DepthScale keyed on the point's z when one is set,
 * and otherwise from clones of the configured pens.
 */
using System.Drawing.Drawing2D;
using System.Drawing;
using SOLLATRA.Math.Geometry;
using System;
using Point = SOLLATRA.Math.Geometry.Point;
using Rectangle = SOLLATRA.Math.Geometry.Rectangle;

namespace SOLLATRA.Display {
    public class DisplayPointList {
        protected IDisplayPointSource points;
        private DepthScale depthScale;
        private Pen _pen_set, _pen_connect, _pen_specialCurrent, _pen_highLight;
        private Font _txtFont;
        private Brush _txtBrush;
        /// <summary>
        /// Display switches read by draw. selected adds a highlight square around the current-point
        /// glyph, and allowOffScreenIndicator gates the edge mark drawn when the newest point is
        /// outside the view.
        /// </summary>
        public bool connectSet, drawSetPoints, specialDrawCurrentPoint, specialDrawAll, selected, allowOffScreenIndicator, visible;
        /// <summary>
        /// Upper bound on how many visible points draw handles per call, counted from the newest.
        /// Zero or a negative value means there is no bound.
        /// </summary>
        public int limitCnt;
        public string shortName, longName;
        /// <summary>
        /// When true, draw skips the per-point test against the view rectangle. initDefaults does
        /// not set it, so it starts false.
        /// </summary>
        public bool noClip;
        /// <summary>
        /// Device pixel of the last point drawn in the current pass, used to skip later points that
        /// land on the same pixel.
        /// </summary>
        private System.Drawing.Point lastDisplayPoint;

        /// <summary>
        /// Gives every pen, the font, the brush and the flags their starting values. It leaves the
        /// names, depth scale and point source alone, so constructors may set those before or after
        /// calling it.
        /// </summary>
        private void initDefaults() {
            _pen_set = new Pen(Brushes.Black, 1.0f);
            _pen_connect = new Pen(Brushes.Black, 3.0f);
            _pen_specialCurrent = new Pen(Color.Black, 3.0f);
            _pen_highLight = new Pen(Color.Black, 3.0f);
            _txtFont = new Font("Arial", 12);
            _txtBrush = new SolidBrush(Color.Black);
            connectSet = false;
            drawSetPoints = true;
            specialDrawCurrentPoint = true;
            allowOffScreenIndicator = true;
            specialDrawAll = false;
            selected = false;
            visible = true;
            limitCnt = 100;
        }

        /// <summary>
        /// Leaves the point source null, as the three-argument constructor does. SetPointSource
        /// must be called before draw, which locks on the source.
        /// </summary>
        public DisplayPointList() {
            initDefaults();
        }

        public DisplayPointList(IDisplayPointSource pointSource) {
            initDefaults();
            this.points = pointSource;
        }

        public DisplayPointList(string LongName, string ShortName, DepthScale ds){
            longName = LongName;
            shortName = ShortName;
            depthScale = ds;
            initDefaults();
        }

        public DisplayPointList(string LongName, string ShortName, DepthScale ds, IDisplayPointSource pointSource) {
            longName = LongName;
            shortName = ShortName;
            depthScale = ds;
            initDefaults();
            this.points = pointSource;
        }

        public void SetPointSource(IDisplayPointSource pointSource) {
            points = pointSource;
        }

        public IDisplayPointSource GetPointSource() {
            return points;
        }

        /// <summary>
        /// Precondition: a point source is set. The source's lock is held for the whole pass, so
        /// writers that take the same lock wait until drawing ends.
        /// </summary>
        public virtual void draw(Graphics g, TransformSpace transform, Rectangle vr) {
            Point lastPoint = null;
            lock (points.GetLock()) {
                if (drawSetPoints || connectSet) {
                    bool done = false;
                    // startingDrawingWith stays 0, so the loop can reach the oldest point.
                    // limitCount is the remaining budget for this pass.
                    int startingDrawingWith = 0, limitCount = limitCnt;
                    // Seeded with int.MaxValue on both axes so the first point drawn is not
                    // compared against a stale pixel from the previous pass.
                    lastDisplayPoint = new System.Drawing.Point(int.MaxValue, int.MaxValue);
                    // Walks from newest to oldest so that the limit keeps the most recent points.
                    // With limitCnt 100, the 100th visible point sets done, is still drawn, and
                    // then the loop header stops the walk.
                    for (int i = points.DisplayCount - 1; i >= startingDrawingWith && !done; i--) {
                        Point p = points.getPoint(i);
                        Pen depthPen;
                        bool canSkip = false;
                        // Points rejected by pointIsVisible neither use up the limit nor become
                        // the anchor for the next connecting line.
                        if (pointIsVisible(i)) {
                            if (limitCount > 0) {
                                limitCount--;
                                if (limitCount == 0) {
                                    done = true;
                                }
                            }
                            // A point outside vr is not drawn, but it still becomes lastPoint, so
                            // a line from it to the next point can still be drawn.
                            bool clipTrivialAccept;
                            if (noClip) {
                                clipTrivialAccept = true;
                            } else {
                                clipTrivialAccept = vr.clip(p.x, p.y);
                            }

                            if (clipTrivialAccept) {
                                PointF pd = new PointF((float)p.x, (float)p.y);
                                transform.W2D(ref pd);
                                // Truncation to whole pixels lets nearby points compare equal. For
                                // example, device (12.7, 40.2) and (12.1, 40.9) both become (12,
                                // 40), and the second one reached, the older, is skipped.
                                System.Drawing.Point displayP = new System.Drawing.Point((int)pd.X, (int)pd.Y);

                                if (displayP != lastDisplayPoint) {
                                    // Each point gets its own pen: a depth pen for p.z at the
                                    // configured width, or a clone of the configured pen. Either
                                    // way, the Dispose below leaves the configured pen usable.
                                    if (depthScale != null) {
                                        depthPen = depthScale.GetDepthPen(p.z, (int)_pen_set.Width);
                                    } else {
                                        depthPen = (Pen)_pen_set.Clone();
                                    }
                                    // specialDrawAll puts the labelled current-point diamond on
                                    // every point instead of the cross, which also skips the
                                    // drawPointElements hook.
                                    if (specialDrawAll) {
                                        drawCurrentPoint(g, depthPen, transform, p, i);
                                    } else {
                                        drawPoint(g, depthPen, transform, p, i);
                                    }
                                    depthPen.Dispose();
                                    lastDisplayPoint = displayP;
                                } else {
                                    // Sharing a pixel with the previous drawn point also
                                    // suppresses this point's connecting line.
                                    canSkip = true;
                                }
                            }
                            // lastPoint is the newer neighbour, since the walk runs backward. The
                            // segment is drawn only when vr.trivialClipLine returns true for it.
                            if (lastPoint != null && connectSet && !canSkip && vr.trivialClipLine(p.x, p.y, lastPoint.x, lastPoint.y)) {
                                if (depthScale != null) {
                                    depthPen = depthScale.GetDepthPen(p.z, (int)_pen_connect.Width);
                                } else {
                                    depthPen = (Pen)_pen_connect.Clone();
                                }
                                drawConnect(g, depthPen, transform, p, lastPoint);
                                depthPen.Dispose();
                            }
                            lastPoint = p;
                        }
                    }
                }
                // The newest point is drawn again on top with the current-point pen, even when
                // pointIsVisible rejected it during the loop.
                if (currentPoint != null && specialDrawCurrentPoint) {
                    if (vr.clip(currentPoint.x, currentPoint.y)) {
                        Pen currentPointPen;
                        if (depthScale != null) {
                            currentPointPen = depthScale.GetDepthPen(currentPoint.z, (int)_pen_specialCurrent.Width);
                        } else {
                            currentPointPen = (Pen)_pen_specialCurrent.Clone();
                        }
                        drawCurrentPoint(g, currentPointPen, transform, currentPoint, points.DisplayCount - 1);
                        currentPointPen.Dispose();
                    } else {
                        // When outside vr, the newest point is instead marked on the view's edge,
                        // in its direction from the view's center.
                        drawOffScreenIndicator(g, transform, currentPoint, vr);
                    }
                }
            }
        }

        /// <summary>
        /// Draws in device space: the Graphics transform is cleared and both world endpoints are
        /// mapped with W2D, so the pen width is in pixels at any zoom. The pen alignment is forced
        /// to Center and then put back.
        /// </summary>
        private void drawConnect(Graphics g, Pen p, TransformSpace transform, Point p1, Point p2) {
            g.ResetTransform();
            PointF d1 = new PointF((float)p1.x, (float)p1.y);
            PointF d2 = new PointF((float)p2.x, (float)p2.y);

            transform.W2D(ref d1);
            transform.W2D(ref d2);
            PenAlignment savedAlignment = p.Alignment;
            p.Alignment = PenAlignment.Center;

            g.DrawLine(p, d1, d2);
            p.Alignment = savedAlignment;
        }

        /// <summary>
        /// Tests the segment from the point to the center of vr against the edges pt[0]-pt[1],
        /// pt[1]-pt[2], pt[2]-pt[3] and pt[3]-pt[0], in that order, and uses the first crossing.
        /// With no crossing, nothing is drawn.
        /// </summary>
        private void drawOffScreenIndicator(Graphics g, TransformSpace transform, Point p, Rectangle vr) {
            if (!allowOffScreenIndicator) {
                return;
            }
            Point center = vr.CenterPoint;
            double inter_x = 0.0, inter_y = 0.0;
            bool foundIntersection = false;

            if (Line.intersectionSegment2d(p.x, p.y, center.x, center.y, vr.pt[0].x, vr.pt[0].y, vr.pt[1].x, vr.pt[1].y, out inter_x, out inter_y)) {
                foundIntersection = true;
            }

            if (!foundIntersection && Line.intersectionSegment2d(p.x, p.y, center.x, center.y, vr.pt[1].x, vr.pt[1].y, vr.pt[2].x, vr.pt[2].y, out inter_x, out inter_y)) {
                foundIntersection = true;
            }

            if (!foundIntersection && Line.intersectionSegment2d(p.x, p.y, center.x, center.y, vr.pt[2].x, vr.pt[2].y, vr.pt[3].x, vr.pt[3].y, out inter_x, out inter_y)) {
                foundIntersection = true;
            }

            if (!foundIntersection && Line.intersectionSegment2d(p.x, p.y, center.x, center.y, vr.pt[3].x, vr.pt[3].y, vr.pt[0].x, vr.pt[0].y, out inter_x, out inter_y)) {
                foundIntersection = true;
            }
            
            if (!foundIntersection) {
                return;
            }

            PointF d1 = new PointF((float)center.x, (float)center.y);
            PointF d2 = new PointF((float)inter_x, (float)inter_y);
            transform.W2D(ref d1);
            transform.W2D(ref d2);

            // calc the angle
            double angle = Line.Angle(d1.X, d1.Y, d2.X, d2.Y).deg;

            // set default coordinate system to device coordinate system
            g.ResetTransform();

            //adjust intersection point to be on the screen
            if (d2.X < 0) {
                d2.X = 0;
            }
            // ClipBounds is read after ResetTransform, so the clamp works in device pixels against
            // the clip's width and height, with 0 as the lower bound on both axes.
            if (d2.X > g.ClipBounds.Width) {
                d2.X = g.ClipBounds.Width;
            }
            if (d2.Y < 0) {
                d2.Y = 0;
            }
            if (d2.Y > g.ClipBounds.Height) {
                d2.Y = g.ClipBounds.Height;
            }


            // set the pen alignment
            PenAlignment savedAlignment = Pen_specialCurrent.Alignment;
            // The shared Pen_specialCurrent is used directly rather than cloned, which is why its
            // alignment is put back after drawing.
            Pen_specialCurrent.Alignment = PenAlignment.Center;

            // prepare the matrix
            Matrix trans = new Matrix();

            // translate to the intersect point
            trans.Translate(d2.X, d2.Y);

            // rotate by the angle
            trans.Rotate((float)angle + 90);

            // draw the symbol
            g.Transform = trans;
            // The mark is a V whose tip sits on the clamped edge point and whose 10-pixel arms
            // open along the local +y axis, turned by the center-to-edge angle plus 90 degrees.
            int s = 10;
            PointF v0 = new PointF(0, 0);
            PointF v1 = new PointF(-s, s);
            PointF v2 = new PointF(s, s);

            g.DrawLine(Pen_specialCurrent, v0, v1);
            g.DrawLine(Pen_specialCurrent, v0, v2);

            // reset the pen alignment
            Pen_specialCurrent.Alignment = savedAlignment;

            // restore the transform
            g.Transform = transform.matrix;
        }

        /// <summary>
        /// Saves the caller's Graphics transform and moves the origin to the point's device pixel.
        /// It then draws shortName 10 pixels right and down of that origin, lets the glyph method
        /// draw around the origin, and restores the saved transform.
        /// </summary>
        private void drawCurrentPoint(Graphics g, Pen pen, TransformSpace transform, Point point, int id) {
            Matrix tmpMatrix = g.Transform;
            Matrix currentSystem = new Matrix();
            g.ResetTransform();
            PointF d1 = new PointF((float)point.x, (float)point.y);
            transform.W2D(ref d1);

            currentSystem.Translate(d1.X, d1.Y);
            g.Transform = currentSystem;
            PointF pn = new PointF(10, 10);
            g.DrawString(shortName, TxtFont, TxtBrush, pn);
            drawCurrentPointGlyph(g, pen, id);
            g.Transform = tmpMatrix;
        }

        /// <summary>
        /// Works in two coordinate systems. drawPointElements gets the point in world units under
        /// transform.matrix; then the transform is cleared and drawPointGlyph gets the device
        /// pixel, which leaves the Graphics in device space.
        /// </summary>
        private void drawPoint(Graphics g, Pen p, TransformSpace transform, Point point, int id) {
            g.Transform = transform.matrix;
            PointF p1 = new PointF((float)point.x, (float)point.y);
            drawPointElements(g, p, p1, id);

            g.ResetTransform();

            transform.W2D(ref p1);
            drawPointGlyph(g, p, p1, id);
        }

        /// <summary>
        /// Empty hook that lets subclasses draw extra content for a point in world coordinates.
        /// </summary>
        protected virtual void drawPointElements(Graphics g, Pen p, PointF point, int id) {

        }

        /// <summary>
        /// Draws around the current origin with s = 8. When selected, it draws a 16-pixel highlight
        /// square centered on the origin. It then draws an 8-pixel square rotated 45 degrees into a
        /// diamond. The translation by -4 is prepended after the rotation, so it acts in the
        /// rotated frame and centers the square. tmpT restarts from the unshifted origin after the
        /// highlight.
        /// </summary>
        protected virtual void drawCurrentPointGlyph(Graphics g, Pen p, int id) {
            Matrix t = g.Transform;
            Matrix tmpT = t.Clone();
            int s = 8;

            if (selected) {
                t.Translate(-s, -s);
                g.Transform = t;
                g.DrawRectangle(_pen_highLight, 0, 0, 2 * s, 2 * s);
            }
            t = tmpT;
            t.Rotate(45);
            t.Translate(-s / 2, -s / 2);
            g.Transform = t;
            g.DrawRectangle(p, 0, 0, s, s);
        }

        /// <summary>
        /// A plus sign ten pixels across, centered on the device point.
        /// </summary>
        protected virtual void drawPointGlyph(Graphics g, Pen p, PointF point, int id) {
            g.DrawLine(p, point.X - 5, point.Y, point.X + 5, point.Y);
            g.DrawLine(p, point.X, point.Y - 5, point.X, point.Y + 5);
        }

        public Font TxtFont {
            set {
                _txtFont = value;
            }
            get {
                return _txtFont;
            }
        }

        public Brush TxtBrush {
            set {
                _txtBrush = value;
            }
            get {
                return _txtBrush;
            }
        }

        /// <summary>
        /// The setter replaces the stored pen without disposing the old one. draw clones the pen
        /// for each point, so a replaced pen takes effect from the next pass.
        /// </summary>
        public virtual Pen Pen_set {
            set {
                _pen_set = value;
            }
            get {
                return _pen_set;
            }
        }

        public virtual Pen Pen_connect {
            set {
                _pen_connect = value;
            }
            get {
                return _pen_connect;
            }
        }

        public virtual Pen Pen_specialCurrent {
            set {
                _pen_specialCurrent = value;
            }
            get {
                return _pen_specialCurrent;
            }
        }

        /// <summary>
        /// Returns zero when no source is set, whereas draw needs one.
        /// </summary>
        public int Length {
            get {
                if (points == null) {
                    return 0;
                }
                return points.DisplayCount;
            }
        }

        /// <summary>
        /// The newest point of the source, or null when there is no source or no points.
        /// </summary>
        public virtual Point currentPoint {
            get {
                if (points == null) {
                    return null;
                }
                if (points.DisplayCount == 0) {
                    return null;
                }
                return points.getPoint(points.DisplayCount - 1);
            }
        }

        /// <summary>
        /// Default for subclasses: no status strings.
        /// </summary>
        public virtual string StatusStr(int i) {
            return "N/A";
        }

        public virtual uint StatusStrCount() {
            return 0;
        }

        /// <summary>
        /// Override to hide points. draw checks each index with it before counting or drawing the
        /// point.
        /// </summary>
        public virtual bool pointIsVisible(int i) {
            return true;
        }

        public virtual Point getPoint(int i) {
            return points.getPoint(i);
        }
    }
}
