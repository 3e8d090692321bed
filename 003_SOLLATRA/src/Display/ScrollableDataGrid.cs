/*
 * DataGrid whose ScrollToRow passes the row number to the grid's own vertical-scroll handler as a
 * large-increment event.
 */
using System.Windows.Forms;

namespace SOLLATRA.Display
{
    public class ScrollableDataGrid : System.Windows.Forms.DataGrid
    {
        public void ScrollToRow(int r)
        {
            GridVScrolled(this, new ScrollEventArgs(ScrollEventType.LargeIncrement, r));
        }
    }
}
