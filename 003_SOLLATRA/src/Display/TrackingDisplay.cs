/*
 * Renders tracked and background point lists through one shared TransformSpace, then adds the
 * interaction overlays (zoom box, measure circle, rotate pie) and the compass, depth scale and
 * status box in raw pixels. Every pan, zoom and rotate changes the transform and then calls
 * ResetGraticule so the graticule follows the new matrix. Mouse tools are swapped by the
 * SetOperation methods, which replace the MouseMove and MouseUp handlers. MouseDownRecordPoint
 * stays attached and stores the press point, angles and gotMouseDown flag that those handlers
 * read. Key presses and the wheel zoom about the view centre or the cursor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Windows.Forms;
using System.ComponentModel;
using SOLLATRA.Math.Geometry;
using Rectangle = System.Drawing.Rectangle;
using Point = SOLLATRA.Math.Geometry.Point;

namespace SOLLATRA.Display
{
    /// <summary>
    /// Double-buffered user-painted control; all navigation state lives in the transform field and
    /// is read back through D2W and W2D.
    /// </summary>
    public class TrackingDisplay : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Tracked point lists, drawn after layers and cycled with Tab; the entry at selectedMobile
        /// carries the selected flag, and the count sizes the status graphic in
        /// ResizeStatusDisplay.
        /// </summary>
        public List<DisplayPointList> mobile;
        /// <summary>
        /// Background point lists, drawn beneath the mobile lists and only when visible.
        /// </summary>
        public List<DisplayPointList> layers;
        /// <summary>
        /// Stays null until ResizeStatusDisplay runs; OnPaint draws it whenever mobile is
        /// non-empty, so ResizeStatusDisplay must be called once mobile is filled.
        /// </summary>
        TrackingDisplayStatusGraphic statusDisplay;
        CompassRoseGraphic compass;
        Graticule graticule;
        public DepthScale depthScale;
        
        /// <summary>
        /// The single matrix shared by painting, mouse mapping and the graticule; the Transform
        /// setter replaces it with a new TransformSpace built from the value.
        /// </summary>
        TransformSpace transform;

        /// <summary>
        /// Remembered so the next SetCurrentMouseHandlers call can unsubscribe it; MouseUpZoom also
        /// treats null here as click-only zoom.
        /// </summary>
        MouseEventHandler currentMouseMoveHandler;
        MouseEventHandler currentMouseUpHandler;

        /// <summary>
        /// Step used by '+' and plain clicks; '-' and Shift-click use its reciprocal, so the
        /// default 2 gives 0.5.
        /// </summary>
        float zoomFactor;
        public float minUnitLength = 0.0001F;
        public float maxUnitLength = 2000.0F;
        /// <summary>
        /// When true, the zoom box is forced square and the ViewRectWorld setter widens the
        /// requested area to the client aspect ratio.
        /// </summary>
        public bool correctAspectRatio;

        /// <summary>
        /// Pixel position of the last left press; MouseMoveTranslate overwrites it on each move so
        /// panning works step by step.
        /// </summary>
        PointF mouseDownCoord;
        /// <summary>
        /// An empty rectangle (0,0,0,0) means no zoom box; DrawSelectRect skips it when IsEmpty.
        /// </summary>
        Rectangle selectRect;
        /// <summary>
        /// Pixel line from the press point to the cursor while measuring, null otherwise;
        /// DrawMeasureGraphic draws nothing when null.
        /// </summary>
        Line measureLine;

        /// <summary>
        /// Cursor angle around the client centre at the previous rotate event; each move adds the
        /// difference from it to rotateAngle.
        /// </summary>
        Angle previousAngle;
        /// <summary>
        /// Rotation accumulated since the press in radians; null means no drag is in progress and
        /// no pie is drawn.
        /// </summary>
        Angle rotateAngle;
        Angle startRotateAngle;
        /// <summary>
        /// Transform rotation captured at the press, so the rotate drag is applied relative to it
        /// instead of compounding step by step.
        /// </summary>
        double initialRotateAngle;

        /// <summary>
        /// Translucent blue (alpha 32) shared by the zoom box, measure circle and rotate pie.
        /// </summary>
        Brush selectBrush;

        public Font textFont;
        /// <summary>
        /// Stored inverted by SetToggleLimitCnt: true means the next 'a' press removes the limits.
        /// </summary>
        public bool toggleLimitCnt;
        public int defaultLimitCnt;
        public bool toggleConnectionSet;
        public int selectedMobile;
        public bool toggleGraticule;

        /// <summary>
        /// Set by any press and cleared by the up handlers; the move and tool-specific up handlers
        /// ignore events without it, so plain hovering does nothing.
        /// </summary>
        bool gotMouseDown;
        /// <summary>
        /// Marks a press that landed on the status box, so MouseUpZoom skips the click zoom for
        /// that release.
        /// </summary>
        bool mouseDownInStatusBox;

        /// <summary>
        /// The constructor
        /// </summary>
        public TrackingDisplay()
        {
            // Default view: zoom step 2, square zoom box, graticule on, point lists limited to 100
            // with connection sets off.
            compass = new CompassRoseGraphic();
            depthScale = new DepthScale();
            mobile = new List<DisplayPointList>();
            layers = new List<DisplayPointList>();
            graticule = new Graticule();
            transform = new TransformSpace();
            textFont = new Font("Arial Bold", 14);
            zoomFactor = 2.0F;
            selectRect = new Rectangle(0,0,0,0);
            selectBrush = new SolidBrush(Color.FromArgb(32, 0, 0, 255));
            correctAspectRatio = true;
            measureLine = null;

            // ResizeRedraw repaints on every size change; the style flags below route all drawing
            // through OnPaint into a back buffer to avoid flicker.
            this.ResizeRedraw = true;
            this.SetStyle(ControlStyles.UserPaint |
                          ControlStyles.AllPaintingInWmPaint |
                          ControlStyles.DoubleBuffer, true);
            this.UpdateStyles();
            // hardcoded display settings
            this.toggleLimitCnt = true;
            this.defaultLimitCnt = 100;
            this.toggleConnectionSet = false;
            this.toggleGraticule = true;

            // Only MouseDown, KeyPress and MouseWheel are wired permanently; no tool reacts to
            // moves or releases until a SetOperation method is called.
            this.MouseDown += new MouseEventHandler(this.MouseDownRecordPoint);
            this.KeyPress += new KeyPressEventHandler(this.KeyPressHandler);
            this.MouseWheel += new MouseEventHandler(this.TrackingDisplay_MouseWheel);
            this.Cursor = Cursors.Cross;
     	    this.mouseDownInStatusBox = false;
        }

        public void ResizeStatusDisplay()
        {
            // Builds a new status graphic for the current mobile count; ResizeDisaplyElements
            // positions and sizes it.
            this.statusDisplay = new TrackingDisplayStatusGraphic(this.mobile.Count);
        }

        /// <summary>
        /// Call this after any change to the transform.
        /// </summary>
        public void ResetGraticule()
        {
            // Hands the graticule the client rectangle corners and the live matrix.
            graticule.setDeviceSize(new PointF(0.0F, 0.0F),
                                    new PointF((float)ClientSize.Width, (float)ClientSize.Height),
                                    transform.matrix);
        }

        private void selectCurrentMobile(int m)
        {
            // Clears the flag on the previously selected list and sets it on m, so both
            // selectedMobile and m must be valid indexes into mobile.
            if (mobile != null)
            {
                mobile[this.selectedMobile].selected = false;
                mobile[m].selected = true;
            }
            selectedMobile = m;
        }

        public void D2W(ref PointF point)
        {
            // The point is changed in place through the transform; W2D below does the same in the
            // other direction.
            transform.D2W(ref point);
        }

        public void W2D(ref PointF point)
        {
            transform.W2D(ref point);
        }

        public void Rotate(float angle)
        {
            // Rotates about the world point under the client centre, so the view centre stays
            // fixed; MouseMoveRotate passes degrees.
            transform.RotateAt(this.CenterWorld, angle);
            ResetGraticule();
        }

        /// <summary>
        /// Returns true when applying scaleFactor keeps the scale, whatever the rotation, inside the
        /// allowed band; the live transform's unitLength read first and the min/max unit length fields play
        /// no part in the test.
        /// </summary>
        private bool checkZoom(float scaleFactor)
        {
            float unitLength = transform.unitLength;
            TransformSpace ts = new TransformSpace(transform);
            ts.Zoom(scaleFactor);
            // Zoom is accepted only if the scale of the trial matrix stays between 0.001 and 1000,
            // so the trial copy is tested before the live transform changes.
            if (ts.unitLength > 0.001 && ts.unitLength < 1000.0)
                return true;
            return false;
        }

        public void Zoom(float scaleFactor)
        {
            // A rejected factor returns silently, leaving both the transform and the graticule
            // unchanged.
            if (!checkZoom(scaleFactor))
                return;
            transform.Zoom(scaleFactor);
            ResetGraticule();
        }

        /// <summary>
        /// p goes to transform.ZoomAt as given; the wheel and click-zoom callers pass the cursor
        /// after mapping it through D2W.
        /// </summary>
        public void ZoomAt(PointF p, float scaleFactor)
        {
            if (!checkZoom(scaleFactor))
                return;
            transform.ZoomAt(p, scaleFactor);
            ResetGraticule();
        }

        /// <summary>
        /// Zooms about CenterWorld so the point under the client centre stays put; keys and box
        /// zoom use this.
        /// </summary>
        public void ZoomCenter(float scaleFactor)
        {
            if (!checkZoom(scaleFactor))
                return;
            transform.ZoomAt(this.CenterWorld, scaleFactor);
            ResetGraticule();
        }

        /// <summary>
        /// Moves by the centre minus the target, so the target lands at the centre; with the centre
        /// at (100,50) and the target at (40,20) it calls Translate(60,30).
        /// </summary>
        public void TranslateToCenter(float x, float y)
        {
            x = CenterWorld.X - x;
            y = CenterWorld.Y - y;
            transform.Translate(x, y);
            ResetGraticule();
        }

        public void Translate(float x, float y)
        {
            transform.Translate(x, y);
            ResetGraticule();
        }

        /// <summary>
        /// Takes pixel deltas, as MouseMoveTranslate produces them.
        /// </summary>
        public void TranslateDevice(float x, float y)
        {
            transform.TranslateDevice(x, y);
            ResetGraticule();
        }

        /// <summary>
        /// Single-handler overload: the release handler becomes MouseUpGeneric, which only clears
        /// gotMouseDown. The previous pair is unsubscribed first so only one tool stays attached.
        /// </summary>
        public void SetCurrentMouseHandlers(MouseEventHandler m)
        {
            if (currentMouseMoveHandler != null)
                this.MouseMove -= currentMouseMoveHandler;
            if (currentMouseUpHandler != null)
                this.MouseUp -= currentMouseUpHandler;
            this.currentMouseMoveHandler = m;
            this.currentMouseUpHandler = new MouseEventHandler(this.MouseUpGeneric);
            this.MouseUp += new MouseEventHandler(this.MouseUpGeneric);
            if (this.currentMouseMoveHandler != null)
                this.MouseMove += this.currentMouseMoveHandler;
        }

        /// <summary>
        /// A null move handler attaches no MouseMove, and MouseUpZoom reads that as click-only
        /// mode; mu is always attached.
        /// </summary>
        public void SetCurrentMouseHandlers(MouseEventHandler mm, MouseEventHandler mu)
        {
            if (currentMouseMoveHandler != null)
                this.MouseMove -= currentMouseMoveHandler;
            if (currentMouseUpHandler != null)
                this.MouseUp -= currentMouseUpHandler;
            this.currentMouseMoveHandler = mm;
            this.currentMouseUpHandler = mu;
            if (this.currentMouseMoveHandler != null)
                this.MouseMove += this.currentMouseMoveHandler;
            this.MouseUp += this.currentMouseUpHandler;
        }

        public void SetOperationTranslate()
        {
            SetCurrentMouseHandlers(MouseMoveTranslate);
        }

        public void SetOperationZoom()
        {
            SetCurrentMouseHandlers(MouseMoveZoom, MouseUpZoom);
        }

        public void SetOperationZoomClick()
        {
            // With no move handler the drag distance is forced to zero, so every release zooms at
            // the click point.
            SetCurrentMouseHandlers(null, MouseUpZoom);
        }

        public void SetOperationMeasure()
        {
            SetCurrentMouseHandlers(MouseMoveMeasure, MouseUpMeasure);
        }

        public void SetOperationRotate()
        {
            SetCurrentMouseHandlers(MouseMoveRotate, MouseUpRotate);
        }

        /// <summary>
        /// Makes X and Y the smaller corner and width and height non-negative whatever the drag
        /// direction; sx=50, ex=20 gives X=20, Width=30.
        /// </summary>
        private void NormalizeRect(ref Rectangle rect,
                                   int sx, int sy, int ex, int ey)
        {
            // normalize rect so X and Y are left and upper
            if (sx < ex)
            {
                rect.X = sx;
                rect.Width = ex - sx;
            }
            else
            {
                rect.X = ex;
                rect.Width = sx - ex;
            }
            if (sy < ey)
            {
                rect.Y = sy;
                rect.Height = ey - sy;
            }
            else
            {
                rect.Y = ey;
                rect.Height = sy - ey;
            }
        }

        private void CreateSelectRect(int ex, int ey)
        {
            // The press point is truncated to whole pixels before the rectangle is formed.
            int sx = (int)mouseDownCoord.X;
            int sy = (int)mouseDownCoord.Y;

            selectRect = new Rectangle();
            NormalizeRect(ref selectRect, sx, sy, ex, ey);
        }

        /// <summary>
        /// Builds a square around (cx,cy) whose half-side is the larger offset to (mx,my); centre
        /// (200,150) and m (300,200) give half-side 100 and the rectangle (100,50,200,200).
        /// </summary>
        private void CreateRectCentered(ref Rectangle rect, 
            int cx, int cy, int mx, int my)
        {
            int diameterX = System.Math.Abs(mx - cx);
            int diameterY = System.Math.Abs(my - cy);
            int diameter = System.Math.Max(diameterX, diameterY);

            int sx = cx - diameter;
            int sy = cy - diameter;
            int ex = cx + diameter;
            int ey = cy + diameter;
            NormalizeRect(ref rect, sx, sy, ex, ey);
        }

        /// <summary>
        /// set=true gives every list limitCnt -1 and false restores defaultLimitCnt. The flag is
        /// stored inverted so that passing toggleLimitCnt back in alternates, and it updates even
        /// when mobile is null.
        /// </summary>
        public void SetToggleLimitCnt(bool set)
        {
            if (mobile != null)
            {
                for (int t = 0; t < mobile.Count; t++)
                {
                    if (set)
                        mobile[t].limitCnt = -1;
                    else
                        mobile[t].limitCnt = defaultLimitCnt;
                }
                Refresh();
            }
            toggleLimitCnt = !set;
        }

        private void KeyPressHandler(Object sender, KeyPressEventArgs e)
        {
            // Tab arrives here as char 9 only because IsInputKey claims it as an input key.
            switch (e.KeyChar)
            {
                // '+' and '-' zoom about the view centre by zoomFactor or its reciprocal, and are
                // ignored if checkZoom rejects them.
                case '+':
                    ZoomCenter(zoomFactor);
                    Refresh();
                    break;
                case '-':
                    ZoomCenter(1.0F / zoomFactor);
                    Refresh();
                    break;
                case 'a':
                    SetToggleLimitCnt(this.toggleLimitCnt);
                    break;
                case 'g':
                    this.toggleGraticule = !this.toggleGraticule;
                    Refresh();
                    break;
                // Flips the shared flag, then gives every list that same value, so lists that
                // differed before end up alike.
                case 't':
                    this.toggleConnectionSet = !this.toggleConnectionSet;
                    if (mobile != null)
                    {
                        for (int t = 0; t < mobile.Count; t++)
                        {
                            mobile[t].connectSet = this.toggleConnectionSet;
                        }
                        Refresh();
                    }
                    break;
                // Modulo wraps the last list back to the first; with 3 lists and index 2 selected,
                // index 0 is selected next.
                case (char)9:
                    if (mobile != null && mobile.Count > 0)
                        this.selectCurrentMobile((this.selectedMobile + 1) % mobile.Count);                    
                    Refresh();
                    break;
            }
        }

        private void MouseDownRecordPoint(Object sender, MouseEventArgs e)
        {
            // Any button sets the flag, but only the left button records the press state below.
            this.gotMouseDown = true;
            if (e.Button == MouseButtons.Left)
            {
                this.mouseDownCoord = new PointF((float)e.X, (float)e.Y);
                // The start angle is built from the press point and the client centre, then stored
                // as π minus its radians; DrawRotateIndicator starts its pie from it.
                this.startRotateAngle = new Angle(this.mouseDownCoord.X, this.mouseDownCoord.Y, this.ClientSize.Width / 2, this.ClientSize.Height / 2);
                this.startRotateAngle.rad = System.Math.PI - this.startRotateAngle.rad;
                // Built with the centre first and the cursor second, in the same argument order as
                // MouseMoveRotate uses, so the step differences compare like with like.
                this.previousAngle = new Angle((double)(this.ClientSize.Width / 2), (double)(this.ClientSize.Height / 2),
                    e.X, e.Y);
                this.initialRotateAngle = this.transform.currentRotationAngle;

                if (this.statusDisplay != null)
                {
                    // A non-negative index is a status row: that list is selected, and the view is
                    // centred on its current point when it has one.
                    int statusBoxIndex = this.statusDisplay.HitTest(e.X, e.Y);
                    if (statusBoxIndex >= 0)
                    {
                        this.mouseDownInStatusBox = true;
                        this.selectCurrentMobile(statusBoxIndex);
                        if (mobile[selectedMobile].currentPoint != null)
                        {
                            this.TranslateToCenter((float)mobile[this.selectedMobile].currentPoint.x, (float)mobile[this.selectedMobile].currentPoint.y);
                        }
                        this.Refresh();
                    }
                }
            }
        }

        private void MouseUpGeneric(Object sender, MouseEventArgs e)
        {
            this.gotMouseDown = false;
        }

        /// <summary>
        /// Returns unless a press was recorded, then clears the flag so a second release is
        /// ignored.
        /// </summary>
        private void MouseUpZoom(Object sender, MouseEventArgs e)
        {
            if (!gotMouseDown)
                return;
            gotMouseDown = false;


            if (e.Button == MouseButtons.Left)
            {
                int absDistX, absDistY;
                // In click-only mode the distance is forced to zero so any release counts as a
                // click.
                if (this.currentMouseMoveHandler == null)
                {
                    absDistX = 0;
                    absDistY = 0;
                }
                else
                {
                    absDistX = (int)System.Math.Abs(e.X - this.mouseDownCoord.X);
                    absDistY = (int)System.Math.Abs(e.Y - this.mouseDownCoord.Y);
                }

                // Zero drag is a click: a click on the status box is consumed, otherwise the view
                // zooms at the cursor, zooming out when Shift is held.
                if (absDistX == 0 && absDistY == 0)
                {
                    if (this.mouseDownInStatusBox)
                    {
                        this.mouseDownInStatusBox = false;
                        return;
                    }

                    float scaleFactor;
                    if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
                        scaleFactor = 1.0F / zoomFactor;
                    else
                        scaleFactor = zoomFactor;

                    PointF pZoom = new PointF(e.X, e.Y);
                    this.transform.D2W(ref pZoom);
                    ZoomAt(pZoom, scaleFactor);
                }
                else if (absDistX > 0 && absDistY > 0)
                {
                    // Box centre in pixels using integer half sizes, mapped through D2W below.
                    float x = this.selectRect.X + this.selectRect.Width / 2;
                    float y = this.selectRect.Y + this.selectRect.Height / 2;
                    PointF newCenter = new PointF(x, y);
                    PointF oldCenter = this.CenterWorld;
                    transform.D2W(ref newCenter);
                    // Factor is client width over box width, so a 200-pixel box in an 800-pixel
                    // view zooms by 4. Translate first brings the box centre to the view centre,
                    // and ZoomCenter then scales about it.
                    float unit = (float)this.ClientSize.Width / (float)this.selectRect.Width;
                    this.Translate(oldCenter.X - newCenter.X, oldCenter.Y - newCenter.Y);
                    ZoomCenter(unit);
                }
                this.mouseDownInStatusBox = false;
                // Clearing the box stops DrawSelectRect on the next paint.
                selectRect = new Rectangle(0,0,0,0);
                this.Refresh();
            }
        }

        private void MouseUpMeasure(Object sender, MouseEventArgs e)
        {
            if (!gotMouseDown)
                return;
            gotMouseDown = false;

            if (e.Button == MouseButtons.Left)
            {
                // Clearing the line removes the measure overlay; the view is unchanged.
                measureLine = null;
                this.Refresh();
            }
        }

        private void MouseUpRotate(Object sender, MouseEventArgs e)
        {
            if (!gotMouseDown)
                return;
            gotMouseDown = false;

            if (e.Button == MouseButtons.Left)
            {
                // Only the pie is removed; the rotation already applied to the transform stays.
                rotateAngle = null;
                this.Refresh();
            }
        }

        private void MouseMoveZoom(Object sender, MouseEventArgs e)
        {   
            // Rebuilds selectRect from the press point on every move with the left button held,
            // and repaints.
            if (!gotMouseDown)
                return;

            if (e.Button == MouseButtons.Left)
            {
                // With aspect correction the box is forced square by copying the larger drag
                // distance onto the other axis, in that axis's own direction.
                if (this.correctAspectRatio)
                {
                    int distX = e.X - (int)this.mouseDownCoord.X;
                    int distY = e.Y - (int)this.mouseDownCoord.Y;
                    int tempX;
                    int tempY;
                    // For example a drag of (+40, -10) becomes (+40, -40), so the box is square
                    // and stays on the side the user dragged to.
                    if (System.Math.Abs(distX) > System.Math.Abs(distY))
                    {
                        tempX = e.X;
                        tempY = (int)this.mouseDownCoord.Y + (distY < 0 ? -System.Math.Abs(distX) : System.Math.Abs(distX));
                    }
                    else
                    {
                        tempX = (int)this.mouseDownCoord.X + (distX < 0 ? -System.Math.Abs(distY) : System.Math.Abs(distY));
                        tempY = e.Y;
                    }
                    this.CreateSelectRect(tempX, tempY);
                }
                else
                {
                    CreateSelectRect(e.X, e.Y);
                }                
                this.Refresh();
            }


        }

        /// <summary>
        /// Zooms about the world point under the cursor; positive Delta doubles, any other value
        /// halves, and a factor rejected by checkZoom still repaints.
        /// </summary>
        private void TrackingDisplay_MouseWheel(Object sender, MouseEventArgs e)
        {
            PointF center = new PointF(e.X, e.Y);
            transform.D2W(ref center);
            if (e.Delta > 0)
                this.ZoomAt(center, 2.0f);
            else
                this.ZoomAt(center, 0.5f);
            this.Refresh();
        }

        private void MouseMoveMeasure(Object sender, MouseEventArgs e)
        {
            if (!gotMouseDown)
                return;

            if (e.Button == MouseButtons.Left)
            {
                // Stored in pixels with z set to 0; DrawMeasureGraphic maps the endpoints through
                // D2W for the world figures.
                measureLine = new Line(new Point((double)this.mouseDownCoord.X, (double)this.mouseDownCoord.Y, 0),
                    new Point((double)e.X, (double)e.Y, 0));
                this.Refresh();
            }
        }

        private void MouseMoveRotate(Object sender, MouseEventArgs e)
        {
            if (!gotMouseDown)
                return;

            if (e.Button == MouseButtons.Left)
            {
                // The first move after a press starts the accumulation from zero.
                if (rotateAngle == null)
                    rotateAngle = new Angle(0.0);

                Angle currentRotateAngle = new Angle((double)(this.ClientSize.Width / 2), (double)(this.ClientSize.Height / 2),
                    e.X, e.Y);

                // The step is the difference wrapped into (-pi, pi], so a step that crosses the
                // horizontal line through the centre counts as well.
                double tempAngle = currentRotateAngle.rad - previousAngle.rad;
                if (tempAngle > System.Math.PI)
                    tempAngle -= 2 * System.Math.PI;
                else if (tempAngle <= -System.Math.PI)
                    tempAngle += 2 * System.Math.PI;
                rotateAngle.rad += tempAngle;
                // Keeps the accumulated rotation within ±2π, so the pie sweep never passes a full
                // turn.
                if (rotateAngle.rad > 2 * System.Math.PI)
                    rotateAngle.rad -= 2 * System.Math.PI;
                if (rotateAngle.rad < -2 * System.Math.PI)
                    rotateAngle.rad += 2 * System.Math.PI;
                previousAngle = new Angle((double)(this.ClientSize.Width / 2), (double)(this.ClientSize.Height / 2),
                    e.X, e.Y);
                // Passes the initial rotation minus the accumulated degrees; an initial 30 and a
                // 45-degree drag give Rotate(-15).
                this.Rotate((float)(this.initialRotateAngle - rotateAngle.deg));
                this.Refresh();
            }
        }

        private void MouseMoveTranslate(Object sender, MouseEventArgs e)
        {
            if (!gotMouseDown)
                return;

            if (e.Button == MouseButtons.Left)
            {
                // Pans by the pixel motion since the last event, then resets the reference point;
                // press at (100,100) and move to (105,98) gives TranslateDevice(5,-2).
                TranslateDevice((float)e.X - this.mouseDownCoord.X,
                    (float)e.Y - this.mouseDownCoord.Y);
                // Invalidate rather than Refresh lets rapid drag repaints merge.
                Invalidate();
                mouseDownCoord = new PointF((float)e.X, (float)e.Y);
            }
        }

        private void DrawSelectRect(Graphics g)
        {
            if (selectRect.IsEmpty)
                return;
            // The matrix is saved and reset so the box is drawn in raw pixels, then restored for
            // the drawing that follows.
            Matrix saveMatrix = g.Transform;
            g.ResetTransform();
            g.FillRectangle(selectBrush, selectRect);
            g.DrawRectangle(Pens.Black, selectRect);
            g.Transform = saveMatrix;
        }

        private void DrawMeasureGraphic(Graphics g)
        {
            if (measureLine == null)
                return;

            // Circle centred on the press point with a radius equal to the line's pixel length,
            // drawn with the transform reset.
            int radius = (int)measureLine.len;
            int centerX = (int)measureLine.p[0].x;
            int centerY = (int)measureLine.p[0].y;
            int coordX = (int)measureLine.p[1].x;
            int coordY = (int)measureLine.p[1].y;

            int sx = centerX - radius;
            int sy = centerY - radius;
            int ex = centerX + radius;
            int ey = centerY + radius;
            Rectangle rect = new Rectangle();
            this.NormalizeRect(ref rect, sx, sy, ex, ey);

            Matrix saveMatrix = g.Transform;
            g.ResetTransform();
            g.FillEllipse(selectBrush, rect);
            g.DrawEllipse(Pens.Black, rect);
            g.DrawLine(Pens.Black, (float)centerX, (float)centerY, (float)coordX, (float)coordY);

            PointF p0 = new PointF((float)centerX, (float)centerY);
            PointF p1 = new PointF((float)coordX, (float)coordY);

            // Both endpoints go through D2W so the distance and azimuth shown are world figures,
            // not pixels.
            transform.D2W(ref p0);
            transform.D2W(ref p1);

            Angle ang = new Angle((double)p0.X, (double)p0.Y, (double)p1.X, (double)p1.Y).azimuth;

            float len = (float)Line.length((double)p0.X, (double)p0.Y, (double)p1.X, (double)p1.Y);

            // Horizontal and vertical cross lines of world length len each way, mapped back with
            // W2D, so they turn with the view rotation.
            PointF lpW = new PointF(p0.X - len, p0.Y);
            PointF rpW = new PointF(p0.X + len, p0.Y);
            transform.W2D(ref lpW);
            transform.W2D(ref rpW);
            g.DrawLine(Pens.Black, lpW, rpW);

            lpW = new PointF(p0.X, p0.Y - len);
            rpW = new PointF(p0.X, p0.Y + len);
            transform.W2D(ref lpW);
            transform.W2D(ref rpW);
            g.DrawLine(Pens.Black, lpW, rpW);

            // Distance shows six decimals and the azimuth is zero-padded to three digits; the
            // label box sits 25 pixels right of and below the cursor, sized to the wider string.
            String distString = String.Format("{0:0.000000}", len);
            String azString = String.Format("{0:000.000} deg", ang.deg);
            SizeF distSize = g.MeasureString(distString, textFont);
            SizeF azSize = g.MeasureString(azString, textFont);
            float width = distSize.Width;
            if (azSize.Width > width)
                width = azSize.Width;
            float height = distSize.Height + azSize.Height;
            PointF azScreenPoint = new PointF(coordX + 25, coordY + 25);
            g.FillRectangle(new SolidBrush(Color.FromArgb(164, 0, 0, 255)),
                azScreenPoint.X, azScreenPoint.Y,
                width, height);
            g.DrawString(distString, textFont, System.Drawing.Brushes.Yellow, azScreenPoint);
            azScreenPoint.Y += distSize.Height;
            g.DrawString(azString, textFont, System.Drawing.Brushes.Yellow, azScreenPoint);

            g.Transform = saveMatrix;
        }

        private void DrawRotateIndicator(Graphics g)
        {
            if (rotateAngle == null)
                return;

            Matrix saveMatrix = g.Transform;
            g.ResetTransform();
            Rectangle rect = new Rectangle();
            // Pie is a square centred in the client area with a half-side equal to the larger of a
            // quarter width or quarter height; 800x600 gives 200 and a 400-pixel square.
            int centerX = this.ClientSize.Width / 2;
            int centerY = this.ClientSize.Height / 2;
            this.CreateRectCentered(ref rect, centerX, centerY,
                centerX + this.ClientSize.Width / 4, centerY + this.ClientSize.Height / 4);
            // Starts at startRotateAngle's azimuth minus 90 and sweeps the accumulated degrees.
            float startAngle = (float)startRotateAngle.azimuth.deg;
            float sweepAngle = (float)rotateAngle.deg;
            g.FillPie(selectBrush, rect, startAngle - 90.0F, sweepAngle);
            g.DrawPie(Pens.Black, rect, startAngle - 90.0F, sweepAngle);
            g.Transform = saveMatrix;
        }

        /// <summary>
        /// The paint method.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // The world matrix is set first so the graticule, layers and mobile lists draw through
            // it. Overlays reset it themselves and are drawn later, so they sit on top, and each
            // list is handed the visible world rectangle.
            e.Graphics.Transform = transform.matrix;

            e.Graphics.InterpolationMode = InterpolationMode.Low;
            e.Graphics.SmoothingMode = SmoothingMode.None;
            e.Graphics.PixelOffsetMode = PixelOffsetMode.None;
            
            if (toggleGraticule)
                graticule.Draw(e.Graphics);
            if (layers != null)
            {
                for (int i = 0; i < layers.Count; i++)
                {
                    if (layers[i].visible == true)
                        layers[i].draw(e.Graphics, this.transform, this.ViewRectWorld);
                }
            }
            if (mobile != null)
            {
                for (int i = 0; i < mobile.Count; i++)
                {
                    if (mobile[i].visible == true)
                        mobile[i].draw(e.Graphics, this.transform, this.ViewRectWorld);
                }
            }
            DrawSelectRect(e.Graphics);
            this.DrawRotateIndicator(e.Graphics);
            this.DrawMeasureGraphic(e.Graphics);

            
            // The compass receives the live rotation angle and the depth scale receives the mobile
            // lists.
            if (compass != null)
                compass.Draw(e.Graphics, transform.currentRotationAngle);
            if (depthScale != null)
                depthScale.Draw(e.Graphics, mobile);
           if (mobile != null && mobile.Count > 0)
                statusDisplay.Draw(e.Graphics, mobile);
        }

        /// <summary>
        /// Lays out a right-hand column: a 60-pixel compass at the top right with a 10-pixel
        /// margin, and the depth scale below it down to 30 pixels above the bottom. The status box
        /// sits left of that column, aligned to the bottom.
        /// </summary>
        public void ResizeDisaplyElements()
        {
            ResetGraticule();
            int compassWidth = 60;
            int margin = 10;
            int depthStartY = margin;

            // With an 800x600 client the compass is at (730,10), depthStartY becomes 10+60+20=90
            // and the depth scale fills (730,90,60,480).
            if (compass != null)
            {
                compass.rect.X = ClientSize.Width - compassWidth - margin;
                compass.rect.Y = margin;
                compass.rect.Width = compassWidth;
                compass.rect.Height = compassWidth;
                depthStartY += (int)compass.rect.Height + 2 * margin;
            }
            if (depthScale != null && depthScale.visable)
            {
                RectangleF rect = new RectangleF();
                rect.X = (float)(this.ClientSize.Width - compassWidth - margin);
                rect.Y = (float)depthStartY;
                rect.Width = (float)compassWidth;
                rect.Height = (float)(this.ClientSize.Height - depthStartY - 3 * margin);
                depthScale.rect = rect;
            }
            if (statusDisplay != null)
            {
                // Only visible lists are counted when asking the status graphic for its size
                // hints.
                int visibleMobileCnt = 0;
                if (this.mobile != null)
                {
                    foreach (DisplayPointList m in this.mobile)
                    {
                        if (m.visible)
                            visibleMobileCnt += 1;
                    }
                }
                int height = (int)statusDisplay.GetHeightHint(visibleMobileCnt);
                int width = (int)statusDisplay.GetWidthHint(visibleMobileCnt);
                // X is at least 30 and otherwise keeps the box left of the column; width and
                // height are then cut so the box neither overlaps the column nor rises above
                // depthStartY.
                statusDisplay.rect.X = System.Math.Max(3 * margin, this.ClientSize.Width - margin - width - compassWidth);
                statusDisplay.rect.Y = System.Math.Max(depthStartY, this.ClientSize.Height - 3 * margin - height);
                statusDisplay.rect.Width = System.Math.Min(width, this.ClientSize.Width - statusDisplay.rect.X - compassWidth);
                statusDisplay.rect.Height = System.Math.Min(height, this.ClientSize.Height - 3 * margin - depthStartY);
            }
            Invalidate();
        }

        protected override void OnResize(EventArgs eventargs)
        {
            // Relays out the overlays and resets the graticule on every size change.
            ResizeDisaplyElements();
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Tab is reported as an input key so it reaches KeyPressHandler instead of moving
            // focus; other keys keep the base behaviour.
            bool input = true;
            if (keyData != Keys.Tab)
                input = base.IsInputKey(keyData);
            return input;
        }

        public void CenterWorldSquareRange(double x, double y, double diameter)
        {
            PointF p1 = new PointF(0, 0);
            PointF p2 = new PointF(this.ClientSize.Width, this.ClientSize.Height);
            transform.D2W(ref p1);
            transform.D2W(ref p2);
            // Factor is the view rectangle's span between max[0] and min[0] divided by diameter; a
            // span of 1000 and a diameter of 250 zoom by 4. If checkZoom rejects the factor, only
            // the centring happens.
            double unit = ViewRectWorld.max[0] - ViewRectWorld.min[0];
            this.ZoomAt(new PointF((float)x, (float)y), (float)(unit / diameter));
            this.CenterWorld = new PointF((float)x, (float)y);
        }


        #region properties

        /// <summary>
        /// DepthMin, DepthMax and the two colours below read directly from depthScale, which must
        /// not be null.
        /// </summary>
        public double DepthMin
        {
            get
            {
                return this.depthScale.min;
            }
        }
        public double DepthMax
        {
            get
            {
                return depthScale.max;
            }
        }

        public Color DepthMinColor
        {
            get
            {
                return depthScale.GetDepthColor(depthScale.min);
            }
        }

        public Color DepthMaxColor
        {
            get
            {
                return depthScale.GetDepthColor(depthScale.max);
            }
        }

        /// <summary>
        /// The getter reports only the x spacing; the setter writes both axes so they stay equal.
        /// </summary>
        public float GraticuleSpacing
        {
            get
            {
                return graticule.spacing_x;
            }
            set
            {
                graticule.spacing_x = value;
                graticule.spacing_y = value;
            }
        }

        public Color GraticuleTextColor
        {
            get
            {
                return graticule.textColor;
            }
            set
            {
                graticule.textColor = value;
            }
        }

        public Color GraticuleColor
        {
            get
            {
                return graticule.color;
            }
            set
            {
                graticule.color = value;
            }
        }

        /// <summary>
        /// The getter maps the client centre, using integer halves, through D2W. The setter
        /// translates by the difference so the given point lands under the centre, as
        /// TranslateToCenter does.
        /// </summary>
        public PointF CenterWorld
        {
            get
            {
                PointF cw = new PointF();
                cw.X = ClientSize.Width / 2;
                cw.Y = ClientSize.Height / 2;
                transform.D2W(ref cw);
                return cw;
            }
            set
            {
                PointF cw = new PointF();
                cw.X = ClientSize.Width / 2;
                cw.Y = ClientSize.Height / 2;
                transform.D2W(ref cw);
                Translate(cw.X - value.X, cw.Y - value.Y);
            }
        }

        /// <summary>
        /// The setter takes a pixel point, maps it and the client centre through D2W, and
        /// translates by their difference so that pixel ends up at the centre.
        /// </summary>
        public PointF CenterDevice
        {
            get
            {
                PointF cw = new PointF();
                cw.X = ClientSize.Width / 2;
                cw.Y = ClientSize.Height / 2;
                return cw;
            }
            set
            {
                PointF cw = new PointF();
                cw.X = ClientSize.Width / 2;
                cw.Y = ClientSize.Height / 2;
                transform.D2W(ref cw);
                transform.D2W(ref value);
                Translate(cw.X - value.X, cw.Y - value.Y);
            }
        }

        /// <summary>
        /// Hidden from the designer and from its serialization, since the value is computed from
        /// the transform and client size.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SOLLATRA.Math.Geometry.Rectangle ViewRectWorld
        {
            get
            {
                // Each client corner is mapped through D2W, so the result is the rotated world
                // quadrilateral actually on screen.
                PointF tl = new PointF(0.0F, 0.0F);
                // The Rectangle is built in the order (0,0), (0,H), (W,H), (W,0).
                PointF bl = new PointF(0.0F, ClientSize.Height);
                PointF br = new PointF(ClientSize.Width, ClientSize.Height);
                PointF tr = new PointF(ClientSize.Width, 0.0F);
                transform.D2W(ref tl);
                transform.D2W(ref bl);
                transform.D2W(ref br);
                transform.D2W(ref tr);

                return new SOLLATRA.Math.Geometry.Rectangle((double)tl.X, (double)tl.Y, (double)bl.X, (double)bl.Y, (double)br.X, (double)br.Y, (double)tr.X, (double)tr.Y);
            }
            set
            {
                // pt[0], pt[1] and pt[2] become the top-left, bottom-left and bottom-right of the
                // client area; pt[3] is read only for the x direction under aspect correction.
                PointF p0 = new PointF((float)value.pt[0].x, (float)value.pt[0].y);
                PointF p1 = new PointF((float)value.pt[1].x, (float)value.pt[1].y);
                PointF p2 = new PointF((float)value.pt[2].x, (float)value.pt[2].y);
                PointF p3 = new PointF((float)value.pt[3].x, (float)value.pt[3].y);
                if (correctAspectRatio)
                {
                    // Aspect correction uses the larger span as the x span and sets the y span to
                    // it times height over width; in an 800x600 client, spans of 100 and 50 become
                    // 100 and 75, laid out in each axis's original direction from p0.
                    float screenratio = System.Math.Abs((float)ClientSize.Height / (float)ClientSize.Width);
                    float unitX = System.Math.Abs(p2.X - p0.X);
                    float unitY = System.Math.Abs(p2.Y - p0.Y);
                    unitX = System.Math.Max(unitX, unitY);
                    unitY = unitX * screenratio;
                    if (p0.X < p3.X)
                    {
                        p3.X = p0.X + unitX;
                        p2.X = p0.X + unitX;
                    }
                    else
                    {
                        p3.X = p0.X - unitX;
                        p2.X = p0.X - unitX;
                    }
                    if (p0.Y < p1.Y)
                    {
                        p1.Y = p0.Y + unitY;
                        p2.Y = p0.Y + unitY;
                    }
                    else
                    {
                        p1.Y = p0.Y - unitY;
                        p2.Y = p0.Y - unitY;
                    }
                }
                // Three point pairs fix the new transform, and the graticule is reset to match.
                transform.SetTransformFromPoints(p0,
                                new PointF(0.0F, 0.0F),
                                p1,
                                new PointF(0.0F, (float)ClientSize.Height),
                                p2,
                                new PointF((float)ClientSize.Width, (float)ClientSize.Height));
                ResetGraticule();
            }
        }

        public RectangleF ViewRectDevice
        {
            get
            {
                // The client area in pixels, starting at the origin.
                return new RectangleF(0.0F, 0.0F, ClientSize.Width, ClientSize.Height);
            }
        }

        /// <summary>
        /// The getter returns the live instance, and the setter stores a new TransformSpace built
        /// from value; neither resets the graticule, so call ResetGraticule after using them.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TransformSpace Transform
        {
            get
            {
                return transform;
            }
            set
            {
                this.transform = new TransformSpace(value);
            }
        }
        #endregion


    }
}
