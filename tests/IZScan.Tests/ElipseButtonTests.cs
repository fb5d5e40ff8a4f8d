/*
 * Checks that painting an ElipseButton clips it to an ellipse set a few pixels inside its bounds.
 */
using System.Drawing;
using Xunit;

namespace IZScan
{
    public class ElipseButtonTests
    {
        [Fact]
        public void PaintSetsRegionToInsetEllipse()
        {
            ElipseButton button = new ElipseButton();
            button.Size = new Size(100, 60);
            using (Bitmap bitmap = new Bitmap(100, 60))
            {
                // Drawing to a bitmap runs the paint code that sets Region.
                button.DrawToBitmap(bitmap, new Rectangle(0, 0, 100, 60));
            }

            Assert.True(button.Region.IsVisible(50, 30));
            Assert.False(button.Region.IsVisible(6, 6));
            Assert.False(button.Region.IsVisible(2, 30));
        }
    }
}
