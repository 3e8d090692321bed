using System.Drawing;
using System.Drawing.Drawing2D;

namespace SOLLATRA.Math.Geometry
{
    /// <summary>
    /// The world-to-device transform. Rotations and zooms are done about a point in device space,
    /// so they keep their on-screen sense whichever way the world axes point.
    /// </summary>
    public class TransformSpace
    {
        public Matrix matrix;

        public TransformSpace()
        {
            matrix = new Matrix();
        }

        public TransformSpace(TransformSpace t)
        {
            matrix = t.matrix.Clone();
        }

        /// <summary>
        /// Device pixels per world unit, whatever the rotation.
        /// </summary>
        public float unitLength
        {
            get
            {
                float[] m = matrix.Elements;
                return (float)System.Math.Sqrt(System.Math.Abs(m[0] * m[3] - m[1] * m[2]));
            }
        }

        /// <summary>
        /// Degrees the world x axis is turned counter-clockwise on screen; 0 with east to the right.
        /// </summary>
        public double currentRotationAngle
        {
            get
            {
                float[] m = matrix.Elements;
                return System.Math.Atan2(-m[1], m[0]) * 180.0 / System.Math.PI;
            }
        }

        public void W2D(ref PointF p)
        {
            PointF[] a = new PointF[1] { p };
            matrix.TransformPoints(a);
            p = a[0];
        }

        public void D2W(ref PointF p)
        {
            PointF[] a = new PointF[1] { p };
            Matrix inverse = matrix.Clone();
            inverse.Invert();
            inverse.TransformPoints(a);
            inverse.Dispose();
            p = a[0];
        }

        /// <summary>
        /// Shifts the world by (dx, dy) world units before it is mapped.
        /// </summary>
        public void Translate(float dx, float dy)
        {
            matrix.Translate(dx, dy, MatrixOrder.Prepend);
        }

        public void TranslateDevice(float dx, float dy)
        {
            matrix.Translate(dx, dy, MatrixOrder.Append);
        }

        public void Zoom(float f)
        {
            matrix.Scale(f, f, MatrixOrder.Append);
        }

        /// <summary>
        /// Scales by f (above 1 zooms in) keeping the world point p where it is.
        /// </summary>
        public void ZoomAt(PointF p, float f)
        {
            W2D(ref p);
            matrix.Translate(-p.X, -p.Y, MatrixOrder.Append);
            matrix.Scale(f, f, MatrixOrder.Append);
            matrix.Translate(p.X, p.Y, MatrixOrder.Append);
        }

        /// <summary>
        /// Turns the view about the world point p so that currentRotationAngle becomes deg; a
        /// larger angle turns the map counter-clockwise on screen.
        /// </summary>
        public void RotateAt(PointF p, float deg)
        {
            W2D(ref p);
            matrix.RotateAt((float)(currentRotationAngle - deg), p, MatrixOrder.Append);
        }

        /// <summary>
        /// The affine map that takes w0, w1 and w2 to d0, d1 and d2.
        /// </summary>
        public void SetTransformFromPoints(PointF w0, PointF d0, PointF w1, PointF d1, PointF w2, PointF d2)
        {
            double ux = w1.X - w0.X, uy = w1.Y - w0.Y, vx = w2.X - w0.X, vy = w2.Y - w0.Y;
            double det = ux * vy - uy * vx;
            double m11 = ((d1.X - d0.X) * vy - (d2.X - d0.X) * uy) / det;
            double m21 = ((d2.X - d0.X) * ux - (d1.X - d0.X) * vx) / det;
            double m12 = ((d1.Y - d0.Y) * vy - (d2.Y - d0.Y) * uy) / det;
            double m22 = ((d2.Y - d0.Y) * ux - (d1.Y - d0.Y) * vx) / det;
            matrix = new Matrix((float)m11, (float)m12, (float)m21, (float)m22,
                                (float)(d0.X - m11 * w0.X - m21 * w0.Y), (float)(d0.Y - m12 * w0.X - m22 * w0.Y));
        }
    }
}
