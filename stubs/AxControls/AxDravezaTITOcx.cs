// Stand-in for the digital-receipt ActiveX control (AxDravezaTITOcx), as frmMSg.DigitalReceipt calls it.
// DravezaTIT_Send hands the receipt to the BLE dongle on inPortNo (present when inPortNo > 0 and
// $HOME/DravezaStub/dongle.txt exists, see AxDravezaSlgPayOcx); the dongle answers later through
// OnDravezaTITEnd: outReturnCode 0 = delivered (appended as one line to $HOME/DravezaStub/receipts.txt,
// which is what the customer receives), -1 = no dongle on the port.
using System;
using System.IO;

namespace AxDravezaTITOcxLib
{
    public class AxDravezaTITOcx : AxControls.DeviceControl
    {
        public short inPortNo { get; set; }
        public int inBaudRate { get; set; }
        /// <summary>0 = to the phone over BLE, 1 = to the barcode's owner.</summary>
        public int inReceiptType { get; set; }
        /// <summary>The nine receipt fields joined by FS (0x1C).</summary>
        public string inReceiptData { get; set; } = "";
        public int outReturnCode { get; private set; }

        public event EventHandler OnDravezaTITEnd;

        /// <summary>0 when the receipt was handed over (OnDravezaTITEnd follows), -1 when inReceiptData is not nine fields.</summary>
        public int DravezaTIT_Send()
        {
            string[] fields = (inReceiptData ?? "").Split((char)0x1C);
            if (fields.Length != 9) return -1;
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}{3}", DateTime.Now, inReceiptType == 0 ? "BLE" : "BARCODE", string.Join("|", fields), Environment.NewLine);
            short port = inPortNo;
            Later(500, () =>
            {
                outReturnCode = -1;
                if (AxDravezaSlgPayOcxLib.Dongle.Lines(port) != null)
                {
                    File.AppendAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DravezaStub", "receipts.txt"), line);
                    outReturnCode = 0;
                }
                OnDravezaTITEnd?.Invoke(this, EventArgs.Empty);
            });
            return 0;
        }
    }
}
