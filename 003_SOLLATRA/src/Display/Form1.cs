/*
 * Builds a main window holding a TrackingDisplay and a second, separate control-panel window whose
 * buttons and track bar pan, zoom, rotate and recenter that display. Dragging with the right
 * button over the display converts each mouse position from device to world coordinates with D2W
 * and appends it to one shared point source, which two DisplayPointList entries are built on. In
 * the constructor, the display gets its size and world view rectangle before it is added, and the
 * point lists are added, named and seeded before the layout is resized and measure mode is set.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using SOLLATRA.Math.Geometry;
using Point = SOLLATRA.Math.Geometry.Point;
using Rectangle = SOLLATRA.Math.Geometry.Rectangle;

namespace SOLLATRA.Display
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;
		private TrackingDisplay trackingDisplay;
		private DisplayPointSourceSimple points;

		#region EventHandlers
		PointF mouseDownCoord;
		private void downHandler(Object sender, MouseEventArgs e) 
		{
			if(e.Button == MouseButtons.Left) 
			{
				mouseDownCoord  = new PointF(e.X,e.Y);
			}
			if(e.Button == MouseButtons.Right) 
			{
				// A right click makes the clicked pixel the device center, and Refresh redraws at
				// once.
				trackingDisplay.CenterDevice = new PointF(e.X,e.Y);
				trackingDisplay.Refresh();
			}
		}


		private void moveHandler(Object sender, MouseEventArgs e) 
		{
			// During MouseMove, e.Button reports the buttons held down, so one point is added per
			// move event only while the right button is held, with no check for duplicates.
			if(e.Button == MouseButtons.Right) 
			{
				mouseDownCoord  = new PointF(e.X,e.Y);
				// A copy is needed because D2W overwrites its ref argument, and mouseDownCoord
				// must stay in device pixels.
				PointF mouseDownWorld = mouseDownCoord;
				trackingDisplay.D2W(ref mouseDownWorld);
				points.Add(new Point(mouseDownWorld.X,mouseDownWorld.Y,0));
				// Invalidate only queues a repaint, unlike the button handlers, which redraw at
				// once with Refresh.
				trackingDisplay.Invalidate();
			}
		}


		private void MoveUClick(Object o,EventArgs a) 
		{
			// Each pan button shifts the view by a fixed 10 units per click, with the sign
			// choosing the direction.
			trackingDisplay.Translate(0,-10);
			trackingDisplay.Refresh();
		}

		private void MoveDClick(Object o,EventArgs a) 
		{
			trackingDisplay.Translate(0,10);
			trackingDisplay.Refresh();
		}

		private void MoveLClick(Object o,EventArgs a)
		{
			trackingDisplay.Translate(-10,0);
			trackingDisplay.Refresh();
		}

		private void MoveRClick(Object o,EventArgs a)
		{
			trackingDisplay.Translate(10,0);
			trackingDisplay.Refresh();
		}

		private void ZoomPlusClick(Object o,EventArgs a) 
		{
			// Zoom +/- pass factors 2 and 0.5, so one click of each returns to the original scale.
			trackingDisplay.ZoomCenter(2);
			trackingDisplay.Refresh();
		}

		private void ZoomNegClick(Object o,EventArgs a) 
		{
			trackingDisplay.ZoomCenter((float)0.5);
			trackingDisplay.Refresh();
		}


		private void ZoomAtClick(Object o,EventArgs a) 
		{
			// Sets the center to the device origin, the top-left pixel.
			trackingDisplay.CenterDevice = new PointF(0,0);
			trackingDisplay.Refresh();
		}


		private void TrackBarEvent(Object o,EventArgs a) 
		{
			// The track bar value is limited to 0 through 360 by the constructor and is passed to
			// Rotate unchanged.
			trackingDisplay.Rotate(((TrackBar)o).Value);
			trackingDisplay.Refresh();
		}
		#endregion

		#region Construction
		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			#region Control Panel
			// The panel is a separate top-level form that is shown at once, not a child control of
			// this window.
			Form f = new Form();
			TrackBar trackRot = new TrackBar();
			Button bPlus = new Button();
			bPlus.Text = "Zoom +";
			Button bNeg = new Button();
			bNeg.Text = "Zoom -";
			Button bAt = new Button();
			bAt.Text = "Zoom At (10,10)";
			trackRot.Minimum = 0;
			trackRot.Maximum = 360;
			trackRot.TickFrequency = 10;

			trackRot.Width = f.ClientSize.Width;
			trackRot.Anchor =AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

			trackRot.ValueChanged += new EventHandler(TrackBarEvent);
			bPlus.Click += new EventHandler(ZoomPlusClick);
			bNeg.Click += new EventHandler(ZoomNegClick);
			bAt.Click += new EventHandler(ZoomAtClick);
			bAt.Top = bNeg.Top = bPlus.Top = trackRot.Bottom+10;
			bAt.Height = bNeg.Height = bPlus.Height = 40;
			bNeg.Left = bPlus.Right+10;
			bAt.Left = bNeg.Right+10;
			
			Button bUp = new Button();
			Button bDown = new Button();
			Button bLeft = new Button();
			Button bRight = new Button();

			bUp.Text = "U";
			bDown.Text = "D";
			bLeft.Text = "L";
			bRight.Text = "R";

			bUp.Top = bNeg.Bottom+10;
			bUp.Left = 50;
			bLeft.Top = bUp.Bottom+10;
			bLeft.Left=25;
			bRight.Top = bUp.Bottom+10;
			bRight.Left=75;
			// The right side is evaluated first, so both buttons get a third of the default Button
			// width, which is 75 / 3 = 25. That places L at 25 and R at 75, around U and D at 50.
			bLeft.Width = bRight.Width = bRight.Width/3;
			bDown.Top = bRight.Bottom+10;
			bDown.Left=50;

			bUp.Click += new EventHandler(MoveUClick);
			bDown.Click += new EventHandler(MoveDClick);
			bLeft.Click += new EventHandler(MoveLClick);
			bRight.Click += new EventHandler(MoveRClick);
			
			f.Controls.Add(bPlus);
			f.Controls.Add(bNeg);
			f.Controls.Add(bAt);
			f.Controls.Add(bUp);
			f.Controls.Add(bDown);
			f.Controls.Add(bLeft);
			f.Controls.Add(bRight);
			f.Controls.Add(trackRot);
			f.Show();
			#endregion


			trackingDisplay = new TrackingDisplay();
			trackingDisplay.MouseMove += new MouseEventHandler(moveHandler);
			trackingDisplay.SetOperationZoom();
			trackingDisplay.BackColor = Color.White;
			trackingDisplay.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right;
			trackingDisplay.Width = ClientSize.Width;
			trackingDisplay.Height = ClientSize.Height;
			// The four corners give a square world view 200 units wide (620054 to 620254) and 200
			// units high (3338561 to 3338761).
			trackingDisplay.ViewRectWorld=new Rectangle(620054,3338761,620054,3338561,620254,3338561,620254,3338761);

			this.Controls.Add(trackingDisplay);

			// Put DisplayPointList to the TrackingDisplay
			points = new DisplayPointSourceSimple();
			// Both lists wrap the same source, so every added point appears in each of them.
			trackingDisplay.mobile.Add(new DisplayPointList(points));
			trackingDisplay.mobile.Add(new DisplayPointList(points));
			for(int i=0;i<trackingDisplay.mobile.Count;i++) 
			{
				trackingDisplay.mobile[i].shortName = "M"+i;
				trackingDisplay.mobile[i].longName = "Mobile"+i;
			}
			points.Add(new Point(0,0,0,0));
			trackingDisplay.ResizeStatusDisplay();
			trackingDisplay.ResizeDisaplyElements();
			// Selects the first mobile entry before switching the display to measure mode.
			trackingDisplay.mobile[0].selected = true;
			trackingDisplay.SetOperationMeasure();
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(406, 375);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Form1";
			this.Text = "Form1";

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Runs the message loop until the main window closes.
			Application.Run(new Form1());
		}
	}
}
