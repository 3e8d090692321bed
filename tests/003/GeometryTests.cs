/*
 * Checks the SOLLATRA geometry types: a Rectangle given by four corners clipping points and lines,
 * line intersection as infinite lines and as segments, azimuth from a direction, and
 * TransformSpace mapping between world and device coordinates. Near is the tolerance assert the
 * display tests also import.
 */
using System.Drawing;
using SOLLATRA.Math.Geometry;
using Xunit;
using Rectangle = SOLLATRA.Math.Geometry.Rectangle;

namespace Tests.Sollatra
{
    public class GeometryTests
    {
        internal static void Near(double expected, double actual, double tol = 0.5)
        {
            // The default tolerance of half a unit fits pixel positions.
            Assert.InRange(actual, expected - tol, expected + tol);
        }

        [Fact]
        public void RotatedRectangle_ClipsByItsCornersAndRejectsOnlyMissingLines()
        {
            // Corners (0,-10), (-10,0), (0,10), (10,0) form a diamond: (4,4) has |x|+|y| = 8 and
            // is accepted, while (6,6) with 12 is not.
            Rectangle diamond = new Rectangle(0, -10, -10, 0, 0, 10, 10, 0);
            Assert.True(diamond.clip(4, 4));
            Assert.False(diamond.clip(6, 6));
            Assert.True(diamond.trivialClipLine(-20, 1, 20, 1));
            // The segment from (11,-20) to (12,20) stays right of x = 10 and is rejected; the line
            // at y = 1 crosses the diamond and is kept.
            Assert.False(diamond.trivialClipLine(11, -20, 12, 20));
            // min and max bound the corners, 20 units wide.
            Assert.Equal(20, diamond.max[0] - diamond.min[0]);
            Near(0, diamond.CenterPoint.y, 1e-9);
        }

        [Fact]
        public void Lines_CrossAsInfiniteLinesOrAsSegments()
        {
            double x, y;
            // The lines y = 0 and x = 5 meet at (5,0), but the second segment only spans y from -1
            // to -2, so the segment test fails.
            Assert.True(Line.intersection2d(0, 0, 1, 0, 5, -1, 5, -2, out x, out y));
            Assert.Equal(5, x);
            Assert.Equal(0, y);
            Assert.False(Line.intersectionSegment2d(0, 0, 1, 0, 5, -1, 5, -2, out x, out y));
            Assert.True(Line.intersectionSegment2d(0, 0, 10, 0, 5, -1, 5, 1, out x, out y));
            Assert.Equal(5, x);
            // Parallel lines give no intersection.
            Assert.False(Line.intersection2d(0, 0, 1, 0, 0, 1, 1, 1, out x, out y));
        }

        [Fact]
        public void Azimuth_IsACompassBearingFromNorth()
        {
            // With the direction (0,1) as north, bearings grow clockwise: (1,0) gives 90, (0,-1)
            // 180 and (-1,0) 270.
            Near(0, new Angle(0, 0, 0, 1).azimuth.deg, 1e-9);
            Near(90, new Angle(0, 0, 1, 0).azimuth.deg, 1e-9);
            Near(180, new Angle(0, 0, 0, -1).azimuth.deg, 1e-9);
            Near(270, new Angle(0, 0, -1, 0).azimuth.deg, 1e-9);
        }

        [Fact]
        public void Transform_MapsThreePoints_ZoomsAtAPoint_AndRotatesToAnAbsoluteAngle()
        {
            TransformSpace t = new TransformSpace();
            // north up, 4 px per unit
            t.SetTransformFromPoints(new PointF(100, 200), new PointF(0, 0), new PointF(100, 100), new PointF(0, 400),
                                     new PointF(300, 100), new PointF(800, 400));
            PointF pivot = new PointF(200, 150), d = pivot;
            t.W2D(ref d);
            // Pivot (200,150) is 100 east and 50 south of (100,200), so it maps to (4*100, 4*50) =
            // (400,200).
            Assert.Equal(new PointF(400, 200), d);
            Near(4, t.unitLength, 1e-4);
            Near(0, t.currentRotationAngle, 1e-4);

            // The copy keeps its own transform, so zooming t leaves the copy at 4.
            TransformSpace copy = new TransformSpace(t);
            t.ZoomAt(pivot, 2);
            t.RotateAt(pivot, 30);
            // Two turns of 30 end at 30 degrees, not 60: RotateAt sets an absolute angle about the
            // pivot, which stays at (400,200).
            t.RotateAt(pivot, 30);
            Near(4, copy.unitLength, 1e-4);
            Near(8, t.unitLength, 1e-4);
            Near(30, t.currentRotationAngle, 1e-3);
            PointF p = pivot, east = new PointF(201, 150);
            t.W2D(ref p);
            t.W2D(ref east);
            Near(400, p.X, 1e-3);
            Near(200, p.Y, 1e-3);
            // east turns counter-clockwise on screen (device y points down)
            Near(8 * System.Math.Cos(System.Math.PI / 6), east.X - p.X, 1e-3);
            Near(-8 * System.Math.Sin(System.Math.PI / 6), east.Y - p.Y, 1e-3);
            // D2W undoes the zoom and rotation, so the point comes back to x 201.
            t.D2W(ref east);
            Near(201, east.X, 1e-3);
        }
    }
}
