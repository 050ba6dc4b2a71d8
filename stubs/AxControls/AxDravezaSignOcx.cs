// Stand-in for the sign pad on a COM port (ActiveX AxDravezaSignOcx), as frmSign calls it.
// The pad answers on its own: with no pad (port or baud rate 0) it raises OnPadError after a short
// wait; otherwise, about a second after the signing request, the customer signs by itself (the
// control draws a signature-like stroke), strYNSignStarted turns "Y", and OnSignEnd follows.
// DravezaGetSignBMP writes the strokes as a bitmap to the file it is given.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace AxDravezaSignOcxLib
{
    public class AxDravezaSignOcx : SignSurface
    {
        private short portNo;
        private int baudRate;
        private string[] padMessages = new string[0];
        private int seed;
        private int step;
        private const int Steps = 60;

        public event EventHandler OnSignEnd;
        public event EventHandler OnPadError;

        /// <summary>"Y" once the customer has started to sign on the pad.</summary>
        public string strYNSignStarted { get; private set; } = "N";

        public void SetPortNo(short portNo) { this.portNo = portNo; }

        public void SetBaudRate(int baudRate) { this.baudRate = baudRate; }

        public void DravezaElecSign(string cardNo, string signData)
        {
            Start(signData, new string[0]);
        }

        /// <summary>Signing request with four message lines shown on the pad's screen.</summary>
        public void DravezaElecSignMsg(string cardNo, string signData, string msg1, string msg2, string msg3, string msg4)
        {
            Start(signData, new[] { msg1, msg2, msg3, msg4 });
        }

        /// <summary>Takes the signature from the pad (this ends the signing) and writes it as a BMP file; 0 when written.</summary>
        public int DravezaGetSignBMP(string cardNo, string signData, string fileName)
        {
            StopAnswer();
            return WriteSignBmp(fileName);
        }

        private void Start(string signData, string[] messages)
        {
            strokes.Clear();
            strYNSignStarted = "N";
            padMessages = messages;
            seed = (signData ?? "").GetHashCode();
            Invalidate();
            if (portNo <= 0 || baudRate <= 0)
                Later(500, () => OnPadError?.Invoke(this, EventArgs.Empty));
            else
                Later(1000, () => { strYNSignStarted = "Y"; strokes.Add(new List<Point>()); step = 0; Sign(); });
        }

        /// <summary>The customer's pen moves one step; the pad reports the end when the signature is complete.</summary>
        private void Sign()
        {
            double t = (double)step / Steps, w = ClientSize.Width, h = ClientSize.Height, phase = (seed & 0xff) / 40.0;
            strokes[0].Add(new Point((int)(w * (0.1 + 0.75 * t) + w * 0.05 * Math.Cos(t * 9 * Math.PI)),
                                     (int)(h * (0.55 - 0.18 * Math.Sin(t * 9 * Math.PI) - 0.08 * Math.Sin(t * 3 * Math.PI + phase)))));
            Invalidate();
            if (++step <= Steps)
                Later(25, Sign);
            else
                Later(300, () => OnSignEnd?.Invoke(this, EventArgs.Empty));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            for (int i = 0; i < padMessages.Length; i++)
                e.Graphics.DrawString(padMessages[i] ?? "", Font, Brushes.DimGray, 4, 4 + i * (Font.Height + 2));
        }
    }
}
