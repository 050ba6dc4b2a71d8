using System;
using System.IO;
using Xunit;

namespace GalvaRel.Tests
{
    /// <summary>Card jobs through frmMSg, the reader and the VAN stand-ins. Reply data: CatID 8, RespCode 4 at 8,
    /// WCC at 12, BIN 6 at 13, amount 8 at 21, approval number 13 at 53, trade date 8 at 66.</summary>
    public class TradeTests
    {
        [Fact]
        public void CardApprovalThenItsCancel()
        {
            using (var agent = new AgentRun().Start())
            {
                byte[] approval = AgentRun.Send(AgentRun.Request("D1", AgentRun.Trade(amount: "1004")));
                Assert.Equal("0000", AgentRun.Code(approval));
                Assert.Equal("941012", AgentRun.Field(approval, 13, 6));
                Assert.Equal("00001004", AgentRun.Field(approval, 21, 8));
                string authNo = AgentRun.Field(approval, 53, 13).Trim();
                Assert.NotEqual("", authNo);

                string orgDate = DateTime.Now.ToString("yyMMdd");
                byte[] cancel = AgentRun.Send(AgentRun.Request("D2", AgentRun.Trade(amount: "1004", orgDate: orgDate, orgAppNo: authNo)));
                Assert.Equal("0000", AgentRun.Code(cancel));
                byte[] again = AgentRun.Send(AgentRun.Request("D2", AgentRun.Trade(amount: "1004", orgDate: orgDate, orgAppNo: authNo)));
                Assert.NotEqual("0000", AgentRun.Code(again));
            }
        }

        /// <summary>The DCC fields of a DF reply from the local currency code to the markup's display unit, in a DC request's order.</summary>
        static string Quote(byte[] reply) => AgentRun.Field(reply, 435, 49);

        static string DccTrade(string quote) => AgentRun.Trade(amount: "100000") + "    " + quote.PadRight(49) + "".PadRight(10);

        /// <summary>Sends a DC request and presses a key in the DCC window once it is open.</summary>
        static byte[] DccInWindow(string quote, string key)
        {
            var reply = System.Threading.Tasks.Task.Run(() => AgentRun.Send(AgentRun.Request("DC", DccTrade(quote))));
            AgentRun.Xdotool("search --sync --onlyvisible --name frmDCC windowfocus --sync");
            System.Threading.Thread.Sleep(500);
            AgentRun.Xdotool("key " + key);
            Assert.True(reply.Wait(20000));
            return reply.Result;
        }

        [Fact]
        public void DccQuoteIsShownAsPricedAndItsApprovalWaitsForTheCustomer()
        {
            using (var agent = new AgentRun().Start())
            {
                byte[] df = AgentRun.Send(AgentRun.Request("DF", DccTrade("USD")));
                Assert.Equal("0000", AgentRun.Code(df));
                string quote = Quote(df);

                // the window shows the quote's amount, rate and markup; the amount is the won amount priced with them
                ComMod.Instance.TradeReq.Data02_Amount_08 = AgentRun.Euc.GetBytes("00100000");
                byte[] q = AgentRun.Euc.GetBytes(quote);
                var r = ComMod.Instance.TradeReq;
                Array.Copy(q, 0, r.DataDCC_LocalCode, 0, 3);
                Array.Copy(q, 6, r.DataDCC_LocalAmount, 0, 12);
                ComMod.Instance.TradeReq.DataDCC_LocalAmountMinor = q[18];
                Array.Copy(q, 29, r.DataDCC_InvertedRate, 0, 9);
                ComMod.Instance.TradeReq.DataDCC_InvertedRateMinor = q[38];
                Array.Copy(q, 40, r.DataDCC_MarkupPercentage, 0, 8);
                ComMod.Instance.TradeReq.DataDCC_MarkupPercentageDisplayUnit = q[48];
                string shown;
                using (var form = new frmDCC())
                {
                    form.Show();
                    var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                    shown = ((System.Windows.Forms.Label)typeof(frmDCC).GetField("labelWaitMsg", flags).GetValue(form)).Text + " "
                          + ((System.Windows.Forms.Label)typeof(frmDCC).GetField("labelDCC", flags).GetValue(form)).Text;
                    form.Close();
                }
                System.Windows.Forms.Application.DoEvents(); // lets the closed window go, so that it takes no key of the agent's
                var m = System.Text.RegularExpressions.Regex.Match(shown, @"USD ([\d.]+) .*1 USD = ([\d.]+) 원\s*마크업:  ([\d.]+) %", System.Text.RegularExpressions.RegexOptions.Singleline);
                Assert.True(m.Success, shown);
                decimal rate = decimal.Parse(m.Groups[2].Value), markup = decimal.Parse(m.Groups[3].Value);
                Assert.Equal(Math.Round(100000m * (1 + markup / 100) / rate, 2), decimal.Parse(m.Groups[1].Value));

                // the customer accepts (the focused button), or declines with ESC
                Assert.Equal("0000", AgentRun.Code(DccInWindow(quote, "space")));
                Assert.Equal("88ED", AgentRun.Code(DccInWindow(quote, "Escape")));
            }
        }

        [Fact]
        public void RefusalsFromTheReaderAndTheCountdown()
        {
            using (var agent = new AgentRun(card: null, settings: "CommerInfo/IcDelaySec=3").Start())
            {
                Assert.Equal("77F2", AgentRun.Code(AgentRun.Send(AgentRun.Request("D1", AgentRun.Trade(amount: "1004")))));
                // a car terminal with no card keeps waiting, until the countdown ends it as ESC does
                Assert.Equal("88ED", AgentRun.Code(AgentRun.Send(AgentRun.Request("D1", AgentRun.Trade(amount: "1004", readerType: 'T')))));
            }
        }

        [Fact]
        public void EscFromThePosCancelsTheOpenWindow()
        {
            using (var agent = new AgentRun(card: null).Start())
            {
                var reply = System.Threading.Tasks.Task.Run(() => AgentRun.Send(AgentRun.Request("D1", AgentRun.Trade(amount: "1004", readerType: 'T'))));
                System.Threading.Thread.Sleep(3000);
                AgentRun.Xdotool("search --onlyvisible --name frmMSg windowfocus --sync key Escape");
                Assert.True(reply.Wait(10000));
                Assert.Equal("88ED", AgentRun.Code(reply.Result));
                Assert.Contains("Hook class has detacted ESC key input", agent.Log());
            }
        }

        [Fact]
        public void ChipFailureFallsBackToTheSwipeAndLrcErrorsAreRetriedThreeTimes()
        {
            using (var agent = new AgentRun(card: "9410123456789012\nCF").Start())
            {
                byte[] reply = AgentRun.Send(AgentRun.Request("D1", AgentRun.Trade(amount: "1004")));
                Assert.Equal("0000", AgentRun.Code(reply));
                Assert.Equal("F", AgentRun.Field(reply, 12, 1));

                File.WriteAllText(Path.Combine(agent.StubDir, "card.txt"), "9410123456789012\nLR");
                Assert.Equal("77LR", AgentRun.Code(AgentRun.Send(AgentRun.Request("D1", AgentRun.Trade(amount: "1004")))));
                Assert.Contains("LRCError 카드리딩 재요청 [3/3]", agent.Log());
            }
        }

        [Fact]
        public void SignatureOnlyOverTheNoCvmAmount()
        {
            using (var agent = new AgentRun().Start())
            {
                string small = Path.Combine(agent.Home, "small.bmp"), large = Path.Combine(agent.Home, "large.bmp");
                Assert.Equal("0000", AgentRun.Code(AgentRun.Send(AgentRun.Request("D1", AgentRun.Trade(amount: "50000", signYN: "Y", signFile: small)))));
                Assert.False(File.Exists(small));
                Assert.Equal("0000", AgentRun.Code(AgentRun.Send(AgentRun.Request("D1", AgentRun.Trade(amount: "50001", signYN: "Y", signFile: large)))));
                Assert.True(new FileInfo(large).Length > 0);
            }
        }

        [Fact]
        public void PinTradeTakesThePinFromThePad()
        {
            using (var agent = new AgentRun().Start())
            {
                File.WriteAllText(Path.Combine(agent.StubDir, "pin.txt"), "1234");
                Assert.Equal("0000", AgentRun.Code(AgentRun.Send(AgentRun.Request("CU", AgentRun.Trade(amount: "60000")))));
                Assert.Contains("m_PinChk=[1]", agent.Log());
                File.Delete(Path.Combine(agent.StubDir, "pin.txt"));
                Assert.Equal("88ED", AgentRun.Code(AgentRun.Send(AgentRun.Request("CU", AgentRun.Trade(amount: "60000")))));
            }
        }

        [Fact]
        public void BinRequestRepliesTheCardBin()
        {
            using (var agent = new AgentRun(card: "5310987654321098").Start())
            {
                byte[] reply = AgentRun.Send(AgentRun.Request("BN", AgentRun.Trade()));
                Assert.Equal("0000", AgentRun.Code(reply));
                Assert.Equal("531098", AgentRun.Field(reply, 13, 6));
            }
        }

        [Fact]
        public void IntegrityCheckAskedByThePos()
        {
            using (var agent = new AgentRun(settings: "CATS/CATID=11112222").Start())
            {
                Assert.Equal("0000", AgentRun.Code(AgentRun.Send(AgentRun.Request("RI", AgentRun.Trade()))));
                // a request with no fields after a longer one gets none of that one's fields
                Assert.Equal("0000", AgentRun.Code(AgentRun.Send(AgentRun.Request("D1", AgentRun.Trade(amount: "1004", catId: "11112222")))));
                byte[] ri = AgentRun.Send(AgentRun.Request("RI", ""));
                Assert.Equal("0000", AgentRun.Code(ri));
                Assert.Equal("", AgentRun.Field(ri, 0, 8).Trim(' ', '\0'));
                agent.SetIni("Reader/Port=0");
                Assert.Equal("77FA", AgentRun.Code(AgentRun.Send(AgentRun.Request("RI", AgentRun.Trade()))));
            }
        }

        static string Message1(byte[] reply) => AgentRun.Field(reply, 163, 40).Trim();

        [Fact]
        public void PointsAreSavedThenUsedButNotOverTheBalance()
        {
            using (var agent = new AgentRun().Start())
            {
                File.WriteAllText(Path.Combine(agent.StubDir, "pin.txt"), "1234");
                byte[] saved = AgentRun.Send(AgentRun.Request("MS", AgentRun.Trade(amount: "100000")));
                Assert.Equal("0000", AgentRun.Code(saved));
                Assert.Contains("1000", Message1(saved));
                byte[] used = AgentRun.Send(AgentRun.Request("M3", AgentRun.Trade(amount: "600")));
                Assert.Equal("0000", AgentRun.Code(used));
                Assert.Contains("400", Message1(used));
                Assert.Equal("6105", AgentRun.Code(AgentRun.Send(AgentRun.Request("M3", AgentRun.Trade(amount: "600")))));
            }
        }

        [Fact]
        public void BarcodeTradeReadsNoCard()
        {
            using (var agent = new AgentRun(card: null).Start())
            {
                byte[] reply = AgentRun.Send(AgentRun.Request("ZP", AgentRun.Trade(amount: "1004", barcode: "8801234567890123")));
                Assert.Equal("0000", AgentRun.Code(reply));
                Assert.Equal("B", AgentRun.Field(reply, 12, 1));
            }
        }

        [Fact]
        public void BleDongleLogsInAtStartPaysWithoutACardAndDeliversTheReceipt()
        {
            using (var agent = new AgentRun(card: null, settings: new[] { "BLE/YN=1", "BLE/Port=3", "BLE/ReceiptYN=1" }))
            {
                File.WriteAllText(Path.Combine(agent.StubDir, "dongle.txt"), "9410123456789012");
                agent.Start();
                Assert.Contains("BLE 로그인 성공", agent.Log());
                byte[] reply = AgentRun.Send(AgentRun.Request("D1", AgentRun.Trade(amount: "1004")));
                Assert.Equal("0000", AgentRun.Code(reply));
                Assert.Equal("b", AgentRun.Field(reply, 12, 1));
                Assert.Equal("Y", AgentRun.Field(reply, 349, 1));
                Assert.Contains(" BLE ", File.ReadAllText(Path.Combine(agent.StubDir, "receipts.txt")));
            }
        }

        [Fact]
        public void GiftAndPointCardReads()
        {
            using (var agent = new AgentRun(card: "6210987654321098").Start())
            {
                byte[] gift = AgentRun.Send(AgentRun.Request("GF", AgentRun.Trade()));
                Assert.Equal("0000", AgentRun.Code(gift));
                Assert.Contains("6210987654321098", Message1(gift));
                byte[] point = AgentRun.Send(AgentRun.Request("PC", AgentRun.Trade()));
                Assert.Equal("0000", AgentRun.Code(point));
                Assert.Equal("621098", AgentRun.Field(point, 13, 6));
            }
        }

        [Fact]
        public void UnknownCatIdGetsFiveNaks()
        {
            using (var agent = new AgentRun(settings: "CATS/CATID=11112222").Start())
            {
                Assert.Equal("0000", AgentRun.Code(AgentRun.Send(AgentRun.Request("D1", AgentRun.Trade(amount: "1004", catId: "11112222")))));
                Assert.Equal(new byte[] { 0x15, 0x15, 0x15, 0x15, 0x15 }, AgentRun.Send(AgentRun.Request("D1", AgentRun.Trade(amount: "1004", catId: "99998888"))));
            }
        }
    }
}
