using System.Drawing;
using System.Windows.Forms;

namespace SyvaDor
{
    // Progress bar that paints itself as a plain bar filled in proportion to Value
    public class NewProgressBar : ProgressBar
    {
        public NewProgressBar()
        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle rc = this.ClientRectangle;
            e.Graphics.FillRectangle(Brushes.White, rc);
            rc.Width = (int)(rc.Width * ((double)(Value - Minimum) / (Maximum - Minimum)));
            e.Graphics.FillRectangle(Brushes.SteelBlue, rc);
        }
    }
}
