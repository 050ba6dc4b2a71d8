// Stand-in for the on-screen signature control (ActiveX AxDravezaTS), as frmSign calls it.
// DravezaElecSign starts a signature: the strokes drawn on the control with the mouse are recorded
// and shown. When the signer has drawn and then leaves the pen up for 3 seconds, OnTsEnd is raised;
// a request while the control is hidden or disabled (no surface to sign on) raises OnTsError.
// DravezaGetSignBMP writes the recorded strokes as a bitmap to the file it is given.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AxDravezaSignOcxLib;

namespace AxKISTSLib
{
    public class AxDravezaTS : SignSurface
    {
        private bool signing;

        public event EventHandler OnTsEnd;
        public event EventHandler OnTsError;

        public void DravezaElecSign(string cardNo, string signData)
        {
            StopAnswer();
            strokes.Clear();
            Invalidate();
            signing = Visible && Enabled;
            if (!signing)
                Later(300, () => OnTsError?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>Writes the recorded signature as a BMP file (this ends the signing); 0 when written.</summary>
        public int DravezaGetSignBMP(string cardNo, string signData, string fileName)
        {
            StopAnswer();
            signing = false;
            return WriteSignBmp(fileName);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (!signing || e.Button != MouseButtons.Left) return;
            StopAnswer();
            strokes.Add(new List<Point> { e.Location });
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!signing || e.Button != MouseButtons.Left || strokes.Count == 0) return;
            strokes[strokes.Count - 1].Add(e.Location);
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!signing || strokes.Count == 0) return;
            Later(3000, () => { signing = false; OnTsEnd?.Invoke(this, EventArgs.Empty); });
        }
    }
}
