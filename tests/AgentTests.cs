using System;
using System.IO;
using System.Linq;
using Xunit;

namespace GalvaRel.Tests
{
    /// <summary>The POS jobs that need no device: ST, LT, unknown commands.</summary>
    public class AgentTests
    {
        static string Lrc(string reply) => ((int)AgentRun.Euc.GetBytes(reply).Last()).ToString();

        static void AssertLrc(byte[] reply)
        {
            byte x = 0;
            for (int i = 0; i < reply.Length - 1; i++) x ^= reply[i];
            Assert.Equal(x, reply[reply.Length - 1]);
        }

        [Fact]
        public void FirstStartCopiesTheShippedSettingsIntoANewInfoFolder()
        {
            using (var agent = new AgentRun(merchant: false))
            {
                Directory.Delete(agent.InfoDir, true);
                string ini = Path.Combine(agent.InfoDir, "AgndInfo.ini");
                using (var p = System.Diagnostics.Process.Start(agent.StartInfo("DravezaAgent.exe")))
                {
                    try
                    {
                        for (int i = 0; i < 150 && !File.Exists(ini) && !p.HasExited; i++) System.Threading.Thread.Sleep(200);
                        System.Threading.Thread.Sleep(2000);
                        Assert.True(File.Exists(ini));
                        Assert.False(p.HasExited);
                    }
                    finally { if (!p.HasExited) p.Kill(); }
                }
            }
        }

        [Fact]
        public void StatusRequestIsAnsweredWithItsStatus()
        {
            using (var agent = new AgentRun().Start())
            {
                byte[] reply = AgentRun.Send(AgentRun.Request("ST", "", 4));
                Assert.Equal("\u0002ST0007YYY", AgentRun.Euc.GetString(reply, 0, reply.Length - 1));
                AssertLrc(reply);
                Assert.Contains("SocketClose", agent.Log());
            }
        }

        [Fact]
        public void LastTradeIsLT01BeforeAnyTradeAndTheSavedReplyAfterOne()
        {
            using (var agent = new AgentRun().Start())
            {
                string before = AgentRun.SendText("LT", "");
                Assert.StartsWith("\u0002LT", before);
                Assert.Contains("LT01", before);

                byte[] trade = AgentRun.Send(AgentRun.Request("D1", AgentRun.Trade(amount: "1004")));
                string tradeText = AgentRun.Euc.GetString(trade);
                Assert.StartsWith("\u0002D1", tradeText);

                byte[] after = AgentRun.Send(AgentRun.Request("LT", ""));
                AssertLrc(after);
                string afterText = AgentRun.Euc.GetString(after);
                Assert.Contains("D1", afterText.Substring(7, 4));
                Assert.Contains(tradeText, afterText);
            }
        }

        [Fact]
        public void AsyncSocketServesRequestsAfterAClientLeavesWithoutSending()
        {
            using (var agent = new AgentRun(settings: "TESTMODE/YNSocketAsync=Y").Start())
            {
                using (var quiet = new System.Net.Sockets.TcpClient("127.0.0.1", 1515)) { }
                var started = DateTime.Now;
                Assert.Equal("\u0002ST0007YYY", AgentRun.SendText("ST", "", 4).Substring(0, 10));
                Assert.True(DateTime.Now - started < TimeSpan.FromSeconds(20));
            }
        }

        [Fact]
        public void UnknownCommandGetsFiveNaks()
        {
            using (var agent = new AgentRun().Start())
            {
                Assert.Equal(new byte[] { 0x15, 0x15, 0x15, 0x15, 0x15 }, AgentRun.Send(AgentRun.Request("ZZ", "")));
                Assert.Contains("NAK5_Send", agent.Log());
            }
        }
    }
}
