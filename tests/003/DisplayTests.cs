/*
 * Drives the Form1 tracking display and its separate control panel through reflection-raised mouse
 * and key events and button clicks. It checks the view transform, the track data and pixels of
 * rendered snapshots. Each test builds fresh forms in the constructor and disposes them
 * afterwards. Helpers convert between device and world coordinates through the display's transform
 * and count pixels of a chosen colour. The WinForms collection keeps these tests from running in
 * parallel with the other tests in that collection.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SOLLATRA.Display;
using SOLLATRA.Display.General.ReplayControl;
using SOLLATRA.Math.Geometry;
using Xunit;
using static Tests.Sollatra.GeometryTests;

namespace Tests.Sollatra
{
    /// <summary>
    /// The tracking display as Form1 builds it, with its control panel; runs under Xvfb.
    /// </summary>
    [Collection("WinForms")]
    public class DisplayTests : IDisposable
    {
        readonly Form1 form;
        readonly Form panel;
        readonly TrackingDisplay td;
        const MouseButtons Left = MouseButtons.Left, Right = MouseButtons.Right;

        public DisplayTests()
        {
            form = new Form1();
            // Building Form1 opens the panel as well; it is taken from Application.OpenForms as
            // the last form that holds a TrackBar.
            panel = Application.OpenForms.Cast<Form>().Last(f => f.Controls.OfType<TrackBar>().Any());
            form.Show();
            // DoEvents runs the pending show and layout messages, so ClientSize and the transform
            // are set before the field is read.
            Application.DoEvents();
            td = (TrackingDisplay)Field(form, "trackingDisplay");
        }

        public void Dispose()
        {
            // The panel is a separate top-level form, so it is disposed on its own.
            panel.Dispose();
            form.Dispose();
        }

        static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static void Raise(Control c, string on, EventArgs e)
        {
            // Finds the protected On* method whose single parameter is exactly the args' runtime
            // type, then calls it on the control.
            typeof(Control).GetMethod(on, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });
        }

        void Mouse(string on, MouseButtons b, int x, int y, int delta = 0)
        {
            // Click count is 1; delta carries the wheel step, 120 per notch.
            Raise(td, on, new MouseEventArgs(b, 1, x, y, delta));
        }

        void Drag(MouseButtons b, int x0, int y0, int x1, int y1)
        {
            // A single move between down and up, so the drag arrives as one step from start to
            // end.
            Mouse("OnMouseDown", b, x0, y0);
            Mouse("OnMouseMove", b, x1, y1);
            Mouse("OnMouseUp", b, x1, y1);
        }

        void Key(char ch)
        {
            Raise(td, "OnKeyPress", new KeyPressEventArgs(ch));
        }

        void Press(string text)
        {
            // Single fails the test if no button, or more than one, has that text.
            panel.Controls.OfType<Button>().Single(b => b.Text == text).PerformClick();
        }

        double WorldWidth
        {
            // Width of the visible area in world units; a zoom in by two halves it.
            get { return td.ViewRectWorld.max[0] - td.ViewRectWorld.min[0]; }
        }

        PointF World(float x, float y)
        {
            PointF p = new PointF(x, y);
            // D2W and W2D convert in place through ref, so these helpers work on a copy and return
            // it.
            td.D2W(ref p);
            return p;
        }

        PointF Device(PointF p)
        {
            td.W2D(ref p);
            return p;
        }

        internal static Bitmap Snap(Control c)
        {
            Bitmap b = new Bitmap(c.Width, c.Height);
            // DrawToBitmap paints the control into the bitmap; callers dispose it.
            c.DrawToBitmap(b, new System.Drawing.Rectangle(0, 0, c.Width, c.Height));
            return b;
        }

        // pixels matching the test in the square of half-side r around (x, y)
        static int Count(Bitmap b, float x, float y, int r, Func<Color, bool> test)
        {
            int n = 0;
            // Pixels outside the bitmap are skipped, so near an edge only the inside part is
            // counted; with r = 0 only the pixel at the truncated coordinates is tested.
            for (int i = (int)x - r; i <= (int)x + r; i++)
                for (int j = (int)y - r; j <= (int)y + r; j++)
                    if (i >= 0 && j >= 0 && i < b.Width && j < b.Height && test(b.GetPixel(i, j)))
                        n++;
            return n;
        }

        [Fact]
        public void Navigation_ZoomsPansAndRotates()
        {
            double w = WorldWidth;
            PointF c = td.CenterWorld;
            // The zoom button halves the world width about the current centre, which stays put.
            Press("Zoom +");
            Near(w / 2, WorldWidth);
            Near(c.X, td.CenterWorld.X);
            Near(c.Y, td.CenterWorld.Y);

            // Setting the TrackBar turns the map to an absolute 180 degrees; Abs is used, as only
            // the size of the angle is checked.
            panel.Controls.OfType<TrackBar>().Single().Value = 180;
            Near(180, System.Math.Abs(td.Transform.currentRotationAngle), 0.01);
            using (Bitmap b = Snap(td)) // grid labels still on the left edge
                Assert.True(Count(b, 15, td.ClientSize.Height / 2, 12, p => p.R + p.G + p.B < 200 && p.B < 150) > 0);
            // The '+' key zooms by two again, giving w/4.
            Key('+');
            Near(w / 4, WorldWidth);

            PointF under = World(100, 100);
            // One wheel notch at (100,100) zooms by two about the cursor, so the world point under
            // it stays within a pixel of it.
            Mouse("OnMouseWheel", MouseButtons.None, 100, 100, 120);
            Near(w / 8, WorldWidth);
            Near(100, Device(under).X, 1);

            td.SetOperationTranslate();
            under = World(100, 100);
            // In translate mode a drag by (+50,+20) moves the world point under the start by the
            // same device offset, to (150,120).
            Drag(Left, 100, 100, 150, 120);
            Near(150, Device(under).X, 1);
            Near(120, Device(under).Y, 1);

            td.SetOperationZoom();
            PointF box = World(130, 130);
            double before = WorldWidth;
            Mouse("OnMouseDown", Left, 100, 100);
            Mouse("OnMouseMove", Left, 160, 160);
            Mouse("OnMouseUp", Left, 160, 160);
            // A 60 px square box sets the new width to 60/ClientSize.Width of the old one, e.g.
            // ten times narrower on a 600 px wide view, centred on the box middle (130,130).
            Near(before * 60 / td.ClientSize.Width, WorldWidth, 0.1);
            Near(box.X, td.CenterWorld.X);

            // dragged right and up: the square box stays above the start
            box = World(130, 130);
            // This box has the same corners as the first, so the same centre (130,130) shows the
            // corner order does not matter.
            Mouse("OnMouseDown", Left, 100, 160);
            Mouse("OnMouseMove", Left, 160, 100);
            Mouse("OnMouseUp", Left, 160, 100);
            Near(box.X, td.CenterWorld.X);
            Near(box.Y, td.CenterWorld.Y);
        }

        [Fact]
        public void RotateDrag_TurnsTheMapWithTheCursor_AcrossTheHorizontal()
        {
            td.SetOperationRotate();
            int cx = td.ClientSize.Width / 2, cy = td.ClientSize.Height / 2;
            // The cursor starts about 30 degrees above the horizontal (atan(58/100)) and moves to
            // 30 degrees below, then to straight down: 30 + 30 + 60 = 120 degrees swept clockwise.
            Mouse("OnMouseDown", Left, cx + 100, cy - 58);
            Mouse("OnMouseMove", Left, cx + 100, cy + 58);
            Mouse("OnMouseMove", Left, cx, cy + 100);
            // swept 120 degrees clockwise on screen, so east of the centre now shows down-left
            Near(-120, td.Transform.currentRotationAngle, 0.5);
            // A point 10 world units east of the centre must land below and to the left of the
            // screen centre.
            PointF east = td.CenterWorld;
            east.X += 10;
            east = Device(east);
            Assert.True(east.X < cx && east.Y > cy);
            Mouse("OnMouseUp", Left, cx, cy + 100);
        }

        [Fact]
        public void Tracks_GrowByRightDrag_AndSelectByTabAndStatusBox()
        {
            // Two right-button moves, with no button press, leave both tracks with three points;
            // track 1 ends at the world position of the last move.
            Mouse("OnMouseMove", Right, 100, 100);
            Mouse("OnMouseMove", Right, 120, 110);
            Assert.Equal(3, td.mobile[0].Length);
            Assert.Equal(3, td.mobile[1].Length);
            PointF newest = World(120, 110);
            Near(newest.X, td.mobile[1].currentPoint.x);
            Near(newest.Y, td.mobile[1].currentPoint.y);
            using (Bitmap b = Snap(td))
                Assert.True(Count(b, 120, 110, 8, p => p.R + p.G + p.B < 200) > 10);

            // Tab moves the selection to the next mobile and clears the flag of the one before.
            Key('\t');
            Assert.Equal(1, td.selectedMobile);
            Assert.False(td.mobile[0].selected);

            // The status box's rect is read from the private statusDisplay; a point 20 px right
            // and 8 px down from its corner hits the first row.
            System.Drawing.Rectangle box = (System.Drawing.Rectangle)Field(Field(td, "statusDisplay"), "rect");
            // A drag with no movement acts as a click; choosing a row selects that mobile and
            // centres the view on its current point.
            Drag(Left, box.X + 20, box.Y + 8, box.X + 20, box.Y + 8);
            Assert.Equal(0, td.selectedMobile);
            Assert.True(td.mobile[0].selected);
            Near(newest.X, td.CenterWorld.X);
            Near(newest.Y, td.CenterWorld.Y);

            // with M0 hidden, the first row is M1
            td.mobile[0].visible = false;
            Snap(td).Dispose();
            Drag(Left, box.X + 20, box.Y + 8, box.X + 20, box.Y + 8);
            Assert.Equal(1, td.selectedMobile);

            td.mobile.Clear();
            // Tab with no mobiles left must not throw.
            Key('\t');
        }

        [Fact]
        public void Measure_ShowsCircleLineAndLabelWhileDragging()
        {
            // With no operation set, a left drag from (150,200) to (150,100) measures a 100 px
            // line.
            Mouse("OnMouseDown", Left, 150, 200);
            Mouse("OnMouseMove", Left, 150, 100);
            Assert.Equal(100, ((Line)Field(td, "measureLine")).len);
            using (Bitmap b = Snap(td))
            {
                // With r = 0 only the line's midpoint (150,150) is tested.
                Assert.Equal(1, Count(b, 150, 150, 0, p => p.R + p.G + p.B < 200)); // the line
                Assert.True(Count(b, 185, 135, 8, p => p.B > 200 && p.R < 150) > 100); // the blue label box
            }
            Mouse("OnMouseUp", Left, 150, 100);
            // Releasing the button clears the measure line.
            Assert.Null(Field(td, "measureLine"));
        }

        [Fact]
        public void Keys_ToggleHistoryGridAndLines_AndOverlaysFollowTheMap()
        {
            // 'a' toggles the history limit of every mobile between -1 and 100; 't' sets
            // connectSet on each of them.
            Key('a');
            Assert.All(td.mobile, m => Assert.Equal(-1, m.limitCnt));
            Key('a');
            Assert.All(td.mobile, m => Assert.Equal(100, m.limitCnt));
            Key('t');
            Assert.All(td.mobile, m => Assert.True(m.connectSet));

            Func<Color, bool> blue = p => p.B > 200 && p.R < 100, red = p => p.R > 200 && p.G < 100;
            // World X 620100 at the centre's height, mapped to the screen, is where a blue grid
            // line should appear.
            PointF grid = Device(new PointF(620100, td.CenterWorld.Y));
            RectangleF rose = ((CompassRoseGraphic)Field(td, "compass")).rect;
            // r is a third of the rose width, so (cx, cy - r) lies inside the rose straight above
            // its centre, where the red mark is sampled.
            float cx = rose.X + rose.Width / 2, cy = rose.Y + rose.Height / 2, r = rose.Width / 3;
            using (Bitmap b = Snap(td))
            {
                Assert.True(Count(b, grid.X, grid.Y, 1, blue) > 0);
                Assert.True(Count(b, cx, cy - r, 1, red) > 0);
                Assert.True(Count(b, td.depthScale.rect.X + 5, td.depthScale.rect.Y + 5, 1, p => p.G > 200 && p.B > 200 && p.R < 100) > 0);
            }
            // 'g' hides the grid, so the same spot no longer has blue.
            Key('g');
            using (Bitmap b = Snap(td))
                Assert.Equal(0, Count(b, grid.X, grid.Y, 1, blue));
            // After turning the map 90 degrees, the red mark is found left of the rose centre
            // instead of above it.
            panel.Controls.OfType<TrackBar>().Single().Value = 90;
            using (Bitmap b = Snap(td))
                Assert.True(Count(b, cx - r, cy, 1, red) > 0);
        }

        [Fact]
        public void ReplayButtons_DrawTheirIconsOnTheResourceBitmaps()
        {
            Color white = Color.FromArgb(255, 255, 255), blue = Color.FromArgb(0x30, 0x70, 0xd0);
            using (Button_Play play = new Button_Play { Size = new Size(40, 40) })
            {
                using (Bitmap b = Snap(play))
                {
                    // FromArgb(ToArgb()) drops the colour's name, as Color equality compares names
                    // as well as ARGB values.
                    Assert.Equal(white, Color.FromArgb(b.GetPixel(15, 20).ToArgb()));
                    Assert.Equal(blue, Color.FromArgb(b.GetPixel(36, 4).ToArgb()));
                }
                // Disabled, the same corner pixel turns grey.
                play.Enabled = false;
                using (Bitmap b = Snap(play))
                    Assert.Equal(Color.FromArgb(0xa0, 0xa0, 0xa0), Color.FromArgb(b.GetPixel(36, 4).ToArgb()));
            }
            using (Button_Forward f = new Button_Forward { Size = new Size(40, 40) })
            using (Button_Reverse r = new Button_Reverse { Size = new Size(40, 40) })
            using (Bitmap bf = Snap(f))
            using (Bitmap br = Snap(r))
            {
                Assert.Equal(white, Color.FromArgb(bf.GetPixel(11, 11).ToArgb()));
                // The same pixel is white on the forward button and blue on the reverse one, so
                // their icons differ there.
                Assert.Equal(blue, Color.FromArgb(br.GetPixel(11, 11).ToArgb()));
                Assert.Equal(white, Color.FromArgb(br.GetPixel(28, 11).ToArgb()));
            }
            using (Button_Pause pause = new Button_Pause { Size = new Size(40, 40) })
            {
                // Clicking pause darkens its corner to a deeper blue.
                Raise(pause, "OnClick", EventArgs.Empty);
                using (Bitmap b = Snap(pause))
                    Assert.Equal(Color.FromArgb(0x20, 0x50, 0xa0), Color.FromArgb(b.GetPixel(36, 4).ToArgb()));
            }
        }
    }
}
