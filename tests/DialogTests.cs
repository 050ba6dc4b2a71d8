using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace GalvaRel.Tests
{
    /// <summary>The cash receipt (CC, CR), device-unit (UT) and byte (CT) jobs.</summary>
    public class DialogTests
    {
        [Fact]
        public void CashReceiptApprovalThenItsCancel()
        {
            using (var agent = new AgentRun().Start())
            {
                byte[] approval = AgentRun.Send(AgentRun.Request("CC", AgentRun.Trade(amount: "5000", cashId: "01012345678")));
                Assert.Equal("0000", AgentRun.Code(approval));
                string authNo = AgentRun.Field(approval, 53, 13).Trim();
                Assert.NotEqual("", authNo);
                byte[] cancel = AgentRun.Send(AgentRun.Request("CR", AgentRun.Trade(amount: "5000", cashId: "01012345678",
                    orgDate: DateTime.Now.ToString("yyMMdd"), orgAppNo: authNo)));
                Assert.Equal("0000", AgentRun.Code(cancel));
            }
        }

        [Fact]
        public void UnitRequestTakesASignatureOrRepliesTheDeviceError()
        {
            using (var agent = new AgentRun().Start())
            {
                string sign = Path.Combine(agent.Home, "unit.bmp");
                byte[] reply = AgentRun.Send(AgentRun.Request("UT", AgentRun.Unit("Y", sign)));
                Assert.Equal("\u0002UT", AgentRun.Euc.GetString(reply, 0, 3));
                Assert.Equal("0000", AgentRun.Field(reply, 4, 4));
                Assert.True(new FileInfo(sign).Length > 0);
            }
            using (var agent = new AgentRun(settings: "SignPad/Port=0").Start())
            {
                byte[] reply = AgentRun.Send(AgentRun.Request("UT", AgentRun.Unit("Y", Path.Combine(agent.Home, "none.bmp"))));
                Assert.Equal("77PT", AgentRun.Field(reply, 4, 4));
            }
        }

        [Fact]
        public void ByteRequestIsAnsweredThroughMakeCat()
        {
            using (var agent = new AgentRun().Start())
            {
                byte[] req = AgentRun.Request("CT", AgentRun.Unit("N", "", 'Y'));
                req[0] = 0x06;
                req[req.Length - 1] = (byte)Util.Make_Crc_Array(req, req.Length - 1);
                byte[] reply = AgentRun.Send(req);
                Assert.Equal("\u0002CT2048CT", AgentRun.Euc.GetString(reply, 0, 9));
                Assert.Equal("0000", AgentRun.Euc.GetString(reply, 11, 4));
                Assert.Contains("9410123456789012", AgentRun.Euc.GetString(reply));
            }
        }
    }
}
