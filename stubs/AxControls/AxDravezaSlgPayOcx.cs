// Stand-in for the BLE payment dongle ActiveX control (AxDravezaSlgPayOcx), as frmMSg calls it.
// The dongle is "on the configured port" when inPortNo > 0 and $HOME/DravezaStub/dongle.txt exists.
// dongle.txt line 1: the payment data a customer's phone sends over BLE (e.g. a card number; empty =
// no phone paid), line 2 (optional): its service code.
// DravezaSlgPay_Request sends inCMDCode and the dongle answers later through OnSlgPayEnd:
//   "C1" BLE card read: outPayloadData/outSvcCode from dongle.txt, "C2" open, "D1" login data (36-char
//   dongle key). outReturnCode 0 = done, -1 = no dongle on the port, 1 = no phone data, 2 = unknown command.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace AxDravezaSlgPayOcxLib
{
    public class AxDravezaSlgPayOcx : AxControls.DeviceControl
    {
        public short inPortNo { get; set; }
        public int inBaudRate { get; set; }
        public string inDongleType { get; set; } = "";
        public string inCancelType { get; set; } = "";
        public string inCMDCode { get; set; } = "";
        public string outCMDCode { get; private set; } = "";
        public int outReturnCode { get; private set; }
        public string outPayloadData { get; private set; } = "";
        public string outSvcCode { get; private set; } = "";

        public event EventHandler OnSlgPayEnd;

        /// <summary>Clears the request and the last answer.</summary>
        public void DravezaSlgPay_Init()
        {
            inPortNo = 0;
            inBaudRate = 0;
            inDongleType = inCancelType = inCMDCode = "";
            ClearAnswer();
        }

        /// <summary>Resets the link: a command still running is dropped and its answer cleared.</summary>
        public void DravezaSlgPay_Reset()
        {
            StopAnswer();
            ClearAnswer();
        }

        /// <summary>Cancels the command still running on the dongle; it will not answer.</summary>
        public void DravezaSlgPay_Cancel()
        {
            StopAnswer();
        }

        /// <summary>Sends inCMDCode to the dongle: 0 when sent (OnSlgPayEnd follows), -1 when there is no command.</summary>
        public int DravezaSlgPay_Request()
        {
            string cmd = inCMDCode;
            if (string.IsNullOrEmpty(cmd)) return -1;
            short port = inPortNo;
            Later(200, () => Answer(cmd, port));
            return 0;
        }

        private void Answer(string cmd, short port)
        {
            string[] dongle = Dongle.Lines(port);
            ClearAnswer();
            outCMDCode = cmd;
            if (dongle == null)
                outReturnCode = -1;
            else if (cmd == "C1")
            {
                outPayloadData = dongle.Length > 0 ? dongle[0].Trim() : "";
                outSvcCode = dongle.Length > 1 ? dongle[1].Trim() : "";
                outReturnCode = outPayloadData.Length >= 6 ? 0 : 1;
            }
            else if (cmd == "D1")
            {
                using (MD5 md5 = MD5.Create())
                    outPayloadData = new Guid(md5.ComputeHash(Encoding.ASCII.GetBytes(Environment.MachineName + "/" + port))).ToString().ToUpper();
            }
            else if (cmd != "C2")
                outReturnCode = 2;
            OnSlgPayEnd?.Invoke(this, EventArgs.Empty);
        }

        private void ClearAnswer()
        {
            outCMDCode = outPayloadData = outSvcCode = "";
            outReturnCode = 0;
        }
    }

    /// <summary>The dongle file: its lines when a dongle is on the port, else null.</summary>
    internal static class Dongle
    {
        internal static string[] Lines(short portNo)
        {
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DravezaStub", "dongle.txt");
            return portNo > 0 && File.Exists(file) ? File.ReadAllLines(file) : null;
        }
    }
}
