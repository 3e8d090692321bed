/*
 * Five BlueButton subclasses override DrawIcon to paint a replay symbol. Each symbol is scaled
 * from the control's Width and Height using integer division, so the shapes resize and shift with
 * the button. Forward and ForwardFull add a vertical bar at the triangle tip. The Reverse classes
 * reuse those drawings and only set the inherited flip field.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
namespace SOLLATRA.Display.General.ReplayControl
{
    public class Button_Play : BlueButton
    {

        public override void DrawIcon(Graphics g, Brush brush)
        {
            Point[] points = new Point[3];

            int wo_2 = Width / 2;
            int ho_2 = Height / 2;
            int woo4 = Width / 4;
            int hoo4 = Height / 4;
            // d puts the tip a third of the width right of centre: on a 40x40 button the points
            // come out as (10,10), (10,30) and (33,20).
            int d = Width / 3;
            //draw a play triangle

            points[0].X = woo4;
            points[0].Y = hoo4;
            points[1].X = woo4;
            points[1].Y = ho_2 + hoo4;
            points[2].X = wo_2 + d;
            points[2].Y = ho_2;

            g.FillPolygon(brush, points);
        }
    }


    public class Button_Forward : BlueButton
    {

        public override void DrawIcon(Graphics g, Brush brush)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;

            Point[] points = new Point[3];


            int wo_2 = Width / 2;
            int ho_2 = Height / 2;
            int woo4 = Width / 4;
            int hoo4 = Height / 4;
            int d = Width / 3;
            //draw a play triangle

            points[0].X = woo4;
            points[0].Y = hoo4;
            points[1].X = woo4;
            points[1].Y = ho_2 + hoo4;
            points[2].X = wo_2 + d;
            points[2].Y = ho_2;

            g.FillPolygon(brush, points);

            // The bar sits over the tip: at 40x40 it starts at x=33-5=28, y=20-8=12, and is 5 wide
            // and 16 tall.
            g.FillRectangle(brush, wo_2 + d - woo4 / 2, ho_2 - Height / 5, woo4 / 2, Height / 5 * 2);

        }
    }

    public class Button_Pause : BlueButton
    {

        public Button_Pause()
            : base(true)
        {
        }

        public override void DrawIcon(Graphics g, Brush brush)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;



            int wo2 = Width / 2;
            int ho2 = Height / 2;
            int wo_3 = Width / 3;
            int ho_4 = Height / 4;

            // At width 40, wo_3 is 13 and 13/1.5 truncates to 8, so this bar spans x 12 to 18.
            g.FillRectangle(brush, wo2 - (int)(wo_3 / 1.5), ho2 - ho_4, wo_3 / 2, ho_4 * 2);
            // 13/6 is 2, so the second bar starts at x 22, leaving a four-pixel gap between the
            // bars.
            g.FillRectangle(brush, wo2 + wo_3 / 6, ho2 - ho_4, wo_3 / 2, ho_4 * 2);
        }
    }

    public class Button_ForwardFull : BlueButton
    {
        public override void DrawIcon(Graphics g, Brush brush)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;


            Pen pen = new Pen(brush, 3);
            Point[] triangle = new Point[3];

            int wo_2 = Width / 2;
            int ho_2 = Height / 2;
            int woo4 = Width / 4;
            int hoo4 = Height / 4;
            int d = Width / 3;
            //draw a play triangle

            triangle[0].X = woo4;
            triangle[0].Y = hoo4;
            triangle[1].X = wo_2 + d - 3;
            triangle[1].Y = ho_2;
            triangle[2].X = woo4;
            triangle[2].Y = ho_2 + hoo4;
            // DrawLines leaves the polyline open, so only the two slanted edges of an arrow
            // outline are stroked with the 3-pixel pen, with the tip pulled in 3 pixels.
            g.DrawLines(pen, triangle);

            triangle[0].X = woo4;
            triangle[0].Y = hoo4 + hoo4 / 2;

            triangle[1].X = wo_2 + d - woo4;
            triangle[1].Y = ho_2;
            triangle[2].X = woo4;
            triangle[2].Y = ho_2 + hoo4 / 2;
            // A smaller filled triangle sits inside the outline: at 40x40 its corners are (10,15),
            // (23,20) and (10,25).
            g.FillPolygon(brush, triangle);

            g.FillRectangle(brush, wo_2 + d - woo4 / 2, ho_2 - Height / 5, woo4 / 2, Height / 5 * 2);
        }
    }

    public class Button_ReverseFull : Button_ForwardFull
    {
        public Button_ReverseFull()
        {
            // Only the flag differs from ForwardFull; the drawing itself is inherited.
            flip = true;
        }
    }
    public class Button_Reverse : Button_Forward
    {
        public Button_Reverse()
        {
            flip = true;
        }
    }
}
