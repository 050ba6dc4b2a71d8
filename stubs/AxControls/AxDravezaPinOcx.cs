// Stand-in for the PIN pad (the PIN entry of the sign pad on its COM port), read by frmPin. The customer's PIN is line 1
// of $HOME/DravezaStub/pin.txt (file missing = the customer presses cancel on the pad); port 0 or less = no pad.
// Like a real pad it keeps the PIN to itself and answers only the PIN block: ISO 9564 format 0 (PIN field xor PAN
// field), encrypted under the working key (hex: 16 digits DES, 32/48 digits triple DES), as 16 hex digits.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace AxDravezaSignOcxLib
{
    public class AxDravezaPinOcx : Label
    {
        /// <summary>PIN entered: outPinBlock holds the block.</summary>
        public event EventHandler OnPinEnd;
        /// <summary>The customer pressed cancel on the pad.</summary>
        public event EventHandler OnPinCancel;
        /// <summary>No pad on the port, no usable working key or a PIN the pad refuses (not 4 to 12 digits, or not the asked length).</summary>
        public event EventHandler OnPadError;

        public string outPinBlock = "";

        private readonly Timer tmKey = new Timer { Interval = 500 };
        private short portNo;
        private string cardNo, workingKey;
        private int pinLength;

        public AxDravezaPinOcx()
        {
            TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            tmKey.Tick += (s, e) => { tmKey.Stop(); KeyEntered(); };
        }

        /// <summary>Shows the amount on the pad and waits for the customer's PIN; answers later by one of the events (UI thread).</summary>
        public void DravezaPinRequest(short port, string tranAmt, string card, string wk, int length)
        {
            portNo = port; cardNo = card ?? ""; workingKey = wk ?? ""; pinLength = length;
            outPinBlock = "";
            Text = string.Format("{0} 원\r\n비밀번호 입력 후 [입력] 키", tranAmt);
            tmKey.Start();
        }

        public void DravezaPinCancel()
        {
            tmKey.Stop();
            Text = "";
        }

        private void KeyEntered()
        {
            if (portNo <= 0) { OnPadError?.Invoke(this, EventArgs.Empty); return; }

            string path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DravezaStub"), "pin.txt");
            if (!File.Exists(path)) { OnPinCancel?.Invoke(this, EventArgs.Empty); return; }
            string pin = (File.ReadAllLines(path).FirstOrDefault() ?? "").Trim();
            try
            {
                outPinBlock = PinBlock(pin);
            }
            catch (Exception)
            {
                OnPadError?.Invoke(this, EventArgs.Empty);
                return;
            }
            OnPinEnd?.Invoke(this, EventArgs.Empty);
        }

        private string PinBlock(string pin)
        {
            if (pin.Length < 4 || pin.Length > 12 || !pin.All(char.IsDigit) || (pinLength > 0 && pin.Length != pinLength))
                throw new FormatException("PIN");

            // PIN field "0" + length + PIN + F fill; PAN field "0000" + the 12 rightmost digits without the check digit.
            string pinField = ("0" + pin.Length.ToString("X") + pin).PadRight(16, 'F');
            string pan = new string(cardNo.Where(char.IsDigit).ToArray()).PadLeft(13, '0');
            string panField = "0000" + pan.Substring(pan.Length - 13, 12);
            byte[] clear = Hex(pinField).Zip(Hex(panField), (a, b) => (byte)(a ^ b)).ToArray();

            byte[] key = Hex(workingKey);
            using (SymmetricAlgorithm alg = key.Length == 8 ? (SymmetricAlgorithm)DES.Create() : TripleDES.Create())
            {
                alg.Mode = CipherMode.ECB;
                alg.Padding = PaddingMode.None;
                alg.Key = key;
                byte[] block = alg.CreateEncryptor().TransformFinalBlock(clear, 0, 8);
                return BitConverter.ToString(block).Replace("-", "");
            }
        }

        private static byte[] Hex(string s)
        {
            return Enumerable.Range(0, s.Length / 2).Select(i => Convert.ToByte(s.Substring(i * 2, 2), 16)).ToArray();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) tmKey.Dispose();
            base.Dispose(disposing);
        }
    }
}
