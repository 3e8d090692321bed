using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace SOLLATRA.Display
{
    /// <summary>
    /// Form which becomes translucent while it overlaps its parent and is fully
    /// opaque otherwise or while the cursor is over it.
    /// </summary>
    public class TranslucentFloater : System.Windows.Forms.Form
    {
        #region Native methods

        [System.Runtime.InteropServices.DllImport("user32.dll",
            CharSet = System.Runtime.InteropServices.CharSet.Auto,
            SetLastError = true)]
        public static extern bool
        RedrawWindow(
          int hWnd, // handle to main window
          int lprcUpdate, // Ptr to: window-update rectangle coordinates
          int hrgnUpdate, // handle to update region
          [System.Runtime.InteropServices.MarshalAs(
        System.Runtime.InteropServices.UnmanagedType.U4)]
      int flags); // flags

        #endregion

        #region Constructor and members

        private System.Windows.Forms.Form backParent;
        private double transparentOpacity;
        private static double globalTransparentOpacity = 0.8;

        public TranslucentFloater()
        {
            TransparentOpacity = globalTransparentOpacity;
        }

        public TranslucentFloater(System.Windows.Forms.Form p)
        {
            TransparentOpacity = globalTransparentOpacity;

            Attach(p);
        }

        public void Attach(System.Windows.Forms.Form p)
        {
            // Attaching the same form twice does nothing, so its handlers are not registered a
            // second time.
            if (backParent != p)
            {
                backParent = p;

                //make sure that if the backparent is moved behind something the owned window also goes behind
                //the backparent does not need to know that this floater exists
                Owner = p;

                //register this with various events
                base.Move += new EventHandler(MakeTranslucentHandler);
                // Moving, resizing or deactivating this floater re-evaluates the overlap, so
                // opacity follows the latest bounds.
                base.Resize += new EventHandler(MakeTranslucentHandler);
                // Activation always makes the floater fully opaque, whatever it overlaps.
                base.Activated += new EventHandler(EnterHandler);
                base.Deactivate += new EventHandler(MakeTranslucentHandler);


                // The parent's own moves and resizes also change the overlap, so both windows have
                // to be watched.
                backParent.Move += new EventHandler(MakeTranslucentHandler);
                backParent.Resize += new EventHandler(MakeTranslucentHandler);

                // A collapsing parent menu can leave stale pixels over the floater, so it gets a
                // full redraw.
                if (backParent.Menu != null) backParent.Menu.Collapse += new EventHandler(FullRedraw);

                MakeTranslucent();
            }
        }

        /// <summary>
        /// Only the parent's handlers are removed; the floater's own Move, Resize, Activated and
        /// Deactivate handlers stay attached.
        /// </summary>
        public void Detach()
        {

            //deregister - if ever a GC issue, the GC objects will be these events
            if (backParent != null)
            {
                backParent.Move -= new EventHandler(MakeTranslucentHandler);
                backParent.Resize -= new EventHandler(MakeTranslucentHandler);

                if (backParent.Menu != null) backParent.Menu.Collapse -= new EventHandler(FullRedraw);
            }

        }


        private void FullRedraw(object sender, EventArgs e)
        {
            //child control redrawing
            foreach (System.Windows.Forms.Control c in this.Controls)
                c.Refresh();

            //then our redrawing
            Refresh();

            // invalidate and immediately redraw the window including its frame
            RedrawWindow(Handle.ToInt32(), 0, 0, 0x0001 | 0x0100 | 0x0400);
        }
        #endregion

        #region Method guts

        /// <summary>
        /// Rules in order: cursor over the floater or no parent means opaque; otherwise overlap
        /// with the parent means TransparentOpacity.
        /// </summary>
        private void MakeTranslucent()
        {
            Rectangle rc1 = Bounds;

            // Bounds and Cursor.Position are both screen coordinates, so they can be compared
            // directly.
            if (rc1.Contains(Cursor.Position))
            {
                Opacity = 1.0;
                return;
            }

            if (backParent == null)
            {
                Opacity = 1.0;
                return;
            }
            Rectangle rc2 = backParent.Bounds;

            if (rc1.IntersectsWith(rc2))
            {
                Opacity = TransparentOpacity;
            }
            else
            {
                Opacity = 1.0;
            }
        }

        private void MakeTranslucentHandler(object obj, System.EventArgs e)
        {
            MakeTranslucent();
        }

        private void EnterHandler(object obj, System.EventArgs e)
        {
            Opacity = 1.0;
        }

        #endregion

        #region Properties

        public double TransparentOpacity
        {
            get
            {
                return transparentOpacity;
            }
            set
            {
                transparentOpacity = value;
                // Setting the value applies it at once; during construction backParent is still
                // null, so this gives full opacity.
                MakeTranslucent();
            }
        }

        /// <summary>
        /// Only read by constructors, so changing it affects floaters made afterwards and not
        /// existing ones.
        /// </summary>
        public static double GlobalTransparentOpacity
        {
            get
            {
                return globalTransparentOpacity;
            }
            set
            {
                globalTransparentOpacity = value;
            }
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // Removes the parent's handlers so the parent no longer calls into this disposed form.
            Detach();
            base.Dispose(disposing);
        }

        #endregion
    }
}
