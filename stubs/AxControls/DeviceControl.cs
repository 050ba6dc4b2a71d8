// Shared part of the sign pad, on-screen signature, BLE dongle and TIT stand-ins: a Windows Forms
// control that keeps the ActiveX designer state it is given (OcxState, null is fine), supports the
// designer's BeginInit/EndInit, and lets the device answer later on the UI thread (a Forms timer).
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace AxControls
{
    public abstract class DeviceControl : Control, ISupportInitialize
    {
        private readonly Timer answer = new Timer();
        private Action next;

        protected DeviceControl()
        {
            answer.Tick += (s, e) => { answer.Stop(); next(); };
        }

        public AxHost.State OcxState { get; set; }

        public void BeginInit() { SuspendLayout(); }

        public void EndInit() { ResumeLayout(); }

        /// <summary>Runs the device's next step after ms milliseconds on the UI thread; replaces a step still waiting.</summary>
        protected void Later(int ms, Action step)
        {
            answer.Stop();
            next = step;
            answer.Interval = ms;
            answer.Start();
        }

        /// <summary>Drops the step still waiting (the device stops what it was doing).</summary>
        protected void StopAnswer() { answer.Stop(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) answer.Dispose();
            base.Dispose(disposing);
        }
    }
}
