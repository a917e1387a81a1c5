/*
 * Shows Image1 stretched over the client area and draws Image2 over it with its alpha scaled by
 * Blend, so moving Blend from 0 to 1 fades Image2 in over Image1. Each property setter calls
 * Invalidate, so any change repaints the panel.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace SyvaDor
{
    // Background panel that cross-fades Image1 into Image2 by Blend (0 = Image1, 1 = Image2)
    public class BlendPanel : Panel
    {
        private Image mImage1;
        private Image mImage2;
        private float mBlend;

        public BlendPanel()
        {
            // ResizeRedraw repaints the whole panel on resize, which is needed because both images
            // are stretched to the client size.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        }

        public Image Image1
        {
            get { return mImage1; }
            set { mImage1 = value; Invalidate(); }
        }

        public Image Image2
        {
            get { return mImage2; }
            set { mImage2 = value; Invalidate(); }
        }

        public float Blend
        {
            get { return mBlend; }
            set { mBlend = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle rc = this.ClientRectangle;
            if (mImage1 != null)
            {
                e.Graphics.DrawImage(mImage1, rc);
            }
            if (mImage2 != null)
            {
                ColorMatrix matrix = new ColorMatrix();
                // Matrix33 scales alpha, so a Blend of 0.25 draws an opaque pixel of Image2 at
                // about a quarter opacity.
                matrix.Matrix33 = mBlend;
                ImageAttributes attributes = new ImageAttributes();
                attributes.SetColorMatrix(matrix);
                // The source rectangle is the whole image in pixels, so Image2 is stretched to the
                // same client rectangle as Image1.
                e.Graphics.DrawImage(mImage2, rc, 0, 0, mImage2.Width, mImage2.Height, GraphicsUnit.Pixel, attributes);
                attributes.Dispose();
            }
            base.OnPaint(e);
        }
    }
}
