using System;
using System.IO;
using Xunit;

namespace GalvaRel.Tests
{
    /// <summary>Card jobs through frmMSg, the reader and the VAN stand-ins. Reply data: CatID 8, RespCode 4 at 8,
    /// WCC at 12, BIN 6 at 13, amount 8 at 21, approval number 13 at 53, trade date 8 at 66.</summary>
    public class TradeTests
    {
        static string Code(byte[] reply) => AgentRun.Field(reply, 8, 4);

        [Fact]
        public void CardApprovalThenItsCancel()
        {
            using (var agent = new AgentRun().Start())
            {
                byte[] approval = AgentRun.Send(AgentRun.Request("D1", AgentRun.Trade(amount: "1004")));
                Assert.Equal("0000", Code(approval));
                Assert.Equal("941012", AgentRun.Field(approval, 13, 6));
                Assert.Equal("00001004", AgentRun.Field(approval, 21, 8));
                string authNo = AgentRun.Field(approval, 53, 13).Trim();
                Assert.NotEqual("", authNo);

                string orgDate = DateTime.Now.ToString("yyMMdd");
                byte[] cancel = AgentRun.Send(AgentRun.Request("D2", AgentRun.Trade(amount: "1004", orgDate: orgDate, orgAppNo: authNo)));
                Assert.Equal("0000", Code(cancel));
                byte[] again = AgentRun.Send(AgentRun.Request("D2", AgentRun.Trade(amount: "1004", orgDate: orgDate, orgAppNo: authNo)));
                Assert.NotEqual("0000", Code(again));
            }
        }

        [Fact]
        public void RefusalsFromTheReaderAndTheCountdown()
        {
            using (var agent = new AgentRun(card: null, settings: "CommerInfo/IcDelaySec=3").Start())
            {
                Assert.Equal("77F2", Code(AgentRun.Send(AgentRun.Request("D1", AgentRun.Trade(amount: "1004")))));
                // a car terminal with no card keeps waiting, until the countdown ends it as ESC does
                Assert.Equal("88ED", Code(AgentRun.Send(AgentRun.Request("D1", AgentRun.Trade(amount: "1004", readerType: 'T')))));
            }
        }

        [Fact]
        public void EscFromThePosCancelsTheOpenWindow()
        {
            using (var agent = new AgentRun(card: null).Start())
            {
                var reply = System.Threading.Tasks.Task.Run(() => AgentRun.Send(AgentRun.Request("D1", AgentRun.Trade(amount: "1004", readerType: 'T'))));
                System.Threading.Thread.Sleep(3000);
                System.Diagnostics.Process.Start("xdotool", "key Escape").WaitForExit();
                Assert.True(reply.Wait(10000));
                Assert.Equal("88ED", Code(reply.Result));
                Assert.Contains("Hook class has detacted ESC key input", agent.Log());
            }
        }

        [Fact]
        public void ChipFailureFallsBackToTheSwipeAndLrcErrorsAreRetriedThreeTimes()
        {
            using (var agent = new AgentRun(card: "9410123456789012\nCF").Start())
            {
                byte[] reply = AgentRun.Send(AgentRun.Request("D1", AgentRun.Trade(amount: "1004")));
                Assert.Equal("0000", Code(reply));
                Assert.Equal("F", AgentRun.Field(reply, 12, 1));

                File.WriteAllText(Path.Combine(agent.StubDir, "card.txt"), "9410123456789012\nLR");
                Assert.Equal("77LR", Code(AgentRun.Send(AgentRun.Request("D1", AgentRun.Trade(amount: "1004")))));
                Assert.Contains("LRCError 카드리딩 재요청 [3/3]", agent.Log());
            }
        }

        [Fact]
        public void SignatureOnlyOverTheNoCvmAmount()
        {
            using (var agent = new AgentRun().Start())
            {
                string small = Path.Combine(agent.Home, "small.bmp"), large = Path.Combine(agent.Home, "large.bmp");
                Assert.Equal("0000", Code(AgentRun.Send(AgentRun.Request("D1", AgentRun.Trade(amount: "50000", signYN: "Y", signFile: small)))));
                Assert.False(File.Exists(small));
                Assert.Equal("0000", Code(AgentRun.Send(AgentRun.Request("D1", AgentRun.Trade(amount: "50001", signYN: "Y", signFile: large)))));
                Assert.True(new FileInfo(large).Length > 0);
            }
        }

        [Fact]
        public void PinTradeTakesThePinFromThePad()
        {
            using (var agent = new AgentRun().Start())
            {
                File.WriteAllText(Path.Combine(agent.StubDir, "pin.txt"), "1234");
                Assert.Equal("0000", Code(AgentRun.Send(AgentRun.Request("CU", AgentRun.Trade(amount: "60000")))));
                Assert.Contains("m_PinChk=[1]", agent.Log());
                File.Delete(Path.Combine(agent.StubDir, "pin.txt"));
                Assert.Equal("88ED", Code(AgentRun.Send(AgentRun.Request("CU", AgentRun.Trade(amount: "60000")))));
            }
        }

        [Fact]
        public void BinRequestRepliesTheCardBin()
        {
            using (var agent = new AgentRun(card: "5310987654321098").Start())
            {
                byte[] reply = AgentRun.Send(AgentRun.Request("BN", AgentRun.Trade()));
                Assert.Equal("0000", Code(reply));
                Assert.Equal("531098", AgentRun.Field(reply, 13, 6));
            }
        }

        [Fact]
        public void IntegrityCheckAskedByThePos()
        {
            using (var agent = new AgentRun().Start())
            {
                Assert.Equal("0000", Code(AgentRun.Send(AgentRun.Request("RI", AgentRun.Trade()))));
                agent.SetIni("Reader/Port=0");
                Assert.Equal("77FA", Code(AgentRun.Send(AgentRun.Request("RI", AgentRun.Trade()))));
            }
        }

        [Fact]
        public void UnknownCatIdGetsFiveNaks()
        {
            using (var agent = new AgentRun(settings: "CATS/CATID=11112222").Start())
            {
                Assert.Equal("0000", Code(AgentRun.Send(AgentRun.Request("D1", AgentRun.Trade(amount: "1004", catId: "11112222")))));
                Assert.Equal(new byte[] { 0x15, 0x15, 0x15, 0x15, 0x15 }, AgentRun.Send(AgentRun.Request("D1", AgentRun.Trade(amount: "1004", catId: "99998888"))));
            }
        }
    }
}
