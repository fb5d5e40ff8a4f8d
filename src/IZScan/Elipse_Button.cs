using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace IZScan
{
    /// <summary>
    /// Button clipped to an ellipse inset 5 pixels on each side; clicks outside the region do not
    /// reach the button.
    /// </summary>
    class ElipseButton : System.Windows.Forms.Button
    {
        /// <summary>
        /// Handle shape on paint
        /// </summary>
        /// <param name="pevent"></param>
        protected override void OnPaint(PaintEventArgs pevent)
        {
            //create your path
            GraphicsPath graph = new GraphicsPath();

            //add an ellipse to the path
            graph.AddEllipse(5, 5, this.ClientSize.Width - 10, this.ClientSize.Height - 10);

            //set the button region to the path
            this.Region = new Region(graph);
            base.OnPaint(pevent);
        }
    }
}
