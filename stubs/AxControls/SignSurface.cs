// Shared part of the two signature stand-ins (AxDravezaSignOcx, the sign pad, and AxDravezaTS, the
// on-screen signature): a white surface that shows the strokes of a signature and writes them as a
// bitmap file.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace AxDravezaSignOcxLib
{
    public abstract class SignSurface : AxControls.DeviceControl
    {
        protected readonly List<List<Point>> strokes = new List<List<Point>>();

        protected SignSurface()
        {
            DoubleBuffered = true;
            BackColor = Color.White;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Draw(e.Graphics);
            e.Graphics.DrawRectangle(Pens.Gray, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
        }

        private void Draw(Graphics g)
        {
            using (var pen = new Pen(Color.Black, 2))
                foreach (List<Point> stroke in strokes)
                    if (stroke.Count > 1) g.DrawLines(pen, stroke.ToArray());
                    else if (stroke.Count == 1) g.FillRectangle(Brushes.Black, stroke[0].X - 1, stroke[0].Y - 1, 2, 2);
        }

        /// <summary>Writes the signature as a BMP file: 0 when written, -1 when the file could not be written.</summary>
        protected int WriteSignBmp(string fileName)
        {
            try
            {
                using (var bmp = new Bitmap(ClientSize.Width, ClientSize.Height))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.Clear(Color.White);
                        Draw(g);
                    }
                    bmp.Save(fileName, ImageFormat.Bmp);
                }
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }
    }
}
