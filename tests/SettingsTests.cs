using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace GalvaRel.Tests
{
    /// <summary>Merchant and MVI downloads from the POS-download server stand-in, and the settings' save and load.</summary>
    public class SettingsTests
    {
        const int DownPort = 19101;

        static Process StartDownloadServer(AgentRun agent)
        {
            var server = Process.Start(agent.StartInfo("PosDownServer.exe", DownPort.ToString()));
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            for (int i = 0; i < 100; i++)
            {
                try { using (var c = new System.Net.Sockets.TcpClient("127.0.0.1", DownPort)) { } break; }
                catch (System.Net.Sockets.SocketException) { Thread.Sleep(100); }
            }
            return server;
        }

        /// <summary>This process's ComMod reads and writes the given home's info folder.</summary>
        static void UseInfoOf(AgentRun agent)
        {
            Environment.SetEnvironmentVariable("DRAVEZA_INFO_PATH", agent.InfoDir);
            Environment.SetEnvironmentVariable("DRAVEZA_LOG_PATH", Path.Combine(agent.Home, "KISLOG"));
            ComMod.Instance.Load_Ini();
        }

        /// <summary>Fills the merchant view and presses download, closing the message box it shows.</summary>
        static void Download(string commNo, string serialNo, string termPass)
        {
            using (var form = new frmTotalSet())
            using (var closer = new System.Windows.Forms.Timer { Interval = 300 })
            {
                var flags = BindingFlags.NonPublic | BindingFlags.Instance;
                ((TextBox)typeof(frmTotalSet).GetField("textBox_CommNo", flags).GetValue(form)).Text = commNo;
                ((TextBox)typeof(frmTotalSet).GetField("textBox_SerialNo", flags).GetValue(form)).Text = serialNo;
                ((TextBox)typeof(frmTotalSet).GetField("textBox_TermPass", flags).GetValue(form)).Text = termPass;
                closer.Tick += (s, e) => { foreach (Form open in Application.OpenForms) if (open != form) { open.Close(); break; } };
                closer.Start();
                typeof(frmTotalSet).GetMethod("buttonDown_Click", flags).Invoke(form, new object[] { null, EventArgs.Empty });
            }
        }

        [Fact]
        public void MerchantDownloadKeepsTheMerchantAndAnUnknownOneKeepsNothing()
        {
            using (var agent = new AgentRun(merchant: false, settings: "SERVER/POET_DOWN=" + DownPort))
            using (var server = StartDownloadServer(agent))
            {
                try
                {
                    UseInfoOf(agent);
                    Download("9999999999", "DRV0000001", "1234");
                    Assert.Equal("", ComMod.Instance.gTerminalNo);
                    Assert.Contains("등록되지 않은 가맹점", File.ReadAllText(Directory.GetFiles(Path.Combine(agent.Home, "KISLOG"))[0]));

                    Download("1234567890", "DRV0000001", "1234");
                    ComMod.Instance.Load_Ini();
                    Assert.Equal("1234567890", ComMod.Instance.gTerminalNo);
                    Assert.Equal("DRV0000001", ComMod.Instance.gSerialNo);
                    ComMod.commerInfo.WK = "";
                    ComMod.Instance.CommerInfo_Load("1234567890");
                    Assert.Equal("00112233445566778899AABBCCDDEEFF", ComMod.commerInfo.WK);
                }
                finally { server.Kill(); }
            }
        }

        [Fact]
        public void MviInformationIsDownloadedAtStart()
        {
            using (var agent = new AgentRun(merchant: false, settings: new[] { "SERVER/POET_DOWN=" + DownPort, "MVI/MVI_YN=Y" }))
            using (var server = StartDownloadServer(agent))
            {
                try
                {
                    agent.Merchant("2208100001", "DRV0000002", "5678", "2208100001", "FFEEDDCCBBAA99887766554433221100");
                    agent.Start();
                    string mvi = Path.Combine(agent.InfoDir, "MVIInfo.ini");
                    Assert.Equal("2208100001", Util.GetIniValue("DRAVEZA", "CAT_ID", "", ref mvi));
                    Assert.Equal("030", Util.GetIniValue("NICE", "RATE", "", ref mvi));
                    // the MVI window's counts are the services' counts, not the rates
                    UseInfoOf(agent);
                    ComMod.Instance.Load_Ini_MviCount();
                    Assert.Equal(Util.GetIniValue("NICE", "SERVICE_COUNT", "", ref mvi), ComMod.Instance.gMviCount[1]);
                }
                finally { server.Kill(); }
            }
        }

        [Fact]
        public void SavedSettingsAreReadBackByTheNextLoad()
        {
            using (var agent = new AgentRun())
            {
                UseInfoOf(agent);
                ComMod.Instance.gReaderPort = "7";
                ComMod.Instance.gIcDelayTime = "15";
                ComMod.Instance.gSerialNo = "DRV0000009";
                ComMod.Instance.ini_Save();
                ComMod.Instance.gReaderPort = ComMod.Instance.gIcDelayTime = ComMod.Instance.gSerialNo = "";
                ComMod.Instance.Load_Ini();
                Assert.Equal("7", ComMod.Instance.gReaderPort);
                Assert.Equal("15", ComMod.Instance.gIcDelayTime);
                Assert.Equal("DRV0000009", ComMod.Instance.gSerialNo);
            }
        }
    }
}
