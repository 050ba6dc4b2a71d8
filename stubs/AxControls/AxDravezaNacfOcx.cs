// Stand-in for the VAN approval ActiveX control (AxDravezaNacfOcxLib). It sends nothing over the network:
// DRAVEZA_Approval answers at once from the request it was given, as the VAN would. Approvals are kept in
// $HOME/DravezaStub/van-ledger.txt so that cancels refer to their original approval and points add up.
// Ledger line: authNo|yyMMdd|tranCode|cardKey|amount|points|state (A approval, C cancelled, I other answer).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace AxDravezaNacfOcxLib
{
    public class AxDravezaNacfOcx : Control, ISupportInitialize
    {
        const string Cancels = " D2 CD cd MR M4 MD S4 K4 G4 ZR CR ";
        const string Inquiries = " MQ ME SQ KQ GQ ZQ RP ";
        const string Approvals = " D1 DC CU cu MS M3 MC S3 K3 G3 ZP CC C1 DF df ";

        // local currency: code, number, minor digits, KRW per unit in hundredths
        static readonly string[][] Rates = {
            new[] { "USD", "840", "2", "135000" }, new[] { "JPY", "392", "0", "900" },
            new[] { "CNY", "156", "2", "18500" }, new[] { "EUR", "978", "2", "145000" } };

        /// <summary>
        /// A plain property here, while on an AxHost wrapper OcxState carries the hosted ActiveX
        /// control's persisted state.
        /// </summary>
        public AxHost.State OcxState { get; set; }
        /// <summary>
        /// Both bodies are empty, while AxHost's EndInit finishes setting up the hosted ActiveX
        /// control. This class derives from Control and hosts no ActiveX control at all.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }

        public string inSpecType, inTranCode, inCatId, inServerIP, inWCC, inVanKey, inDeviceAuthValue,
            inSafeCardICData, inSafeCardMSData, inSignData, inInstallment, inTranAmt, inVatAmt, inSvcAmt,
            inOrgAuthNo, inOrgAuthDate, inPinBlock, inWorkingKey, inCashId, inCashType, inBarcodeNo, inToken, inPointType,
            inPointAmt, inCurrencyCode, inDCCAuthType, inLocalCode, inTranNo, inTradeReqDate, inTradeReqTime;
        public int inServerPort, inSignLen;

        public short outRtn;
        public string outReplyCode, outDisplayMsg, outReplyMsg1, outAuthNo, outReplyDate, outTranNo, outTradeReqDate,
            outTradeReqTime, outAccepterCode, outAccepterName, outIssuerCode, outIssuerName, outMerchantRegNo, outVanKey,
            outHashCode, outCardCompanyTradeNum, outJanAmt, outPointAmt, outAddedPoint, outUsablePoint, outTotalPoint,
            outBrandGubun, outExchangeRate, outExchangeRateMinor, outInvertedRate, outInvertedRateMinor,
            outInvertedRateDisplayUnit, outLocalAmount, outLocalMinor, outLocalCode, outLocalCodeNumber,
            outMarkupPercentage, outMarkupPercentageDisplayUnit, outServiceProvider;

        public AxDravezaNacfOcx() { Init(); }

        public void Init()
        {
            foreach (var f in GetType().GetFields())
            {
                if (f.FieldType == typeof(string)) f.SetValue(this, "");
                else if (f.FieldType == typeof(int)) f.SetValue(this, 0);
            }
            outRtn = 0;
        }

        static string LedgerFile
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DravezaStub", "van-ledger.txt"); }
        }

        static List<string[]> Ledger()
        {
            return File.Exists(LedgerFile) ? File.ReadAllLines(LedgerFile).Select(l => l.Split('|')).Where(l => l.Length == 7).ToList() : new List<string[]>();
        }

        static void SaveLedger(List<string[]> ledger)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LedgerFile));
            File.WriteAllLines(LedgerFile, ledger.Select(l => string.Join("|", l)).ToArray());
        }

        static long Num(string s)
        {
            long n;
            return long.TryParse((s ?? "").Trim(), out n) ? n : 0;
        }

        static string Md5Hex(string s)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.GetEncoding(949).GetBytes(s)).Select(b => b.ToString("X2")));
        }

        // The card number inside a reader record: 4-digit length at 30, then that many hex characters.
        static string CardFromRecord(string rec)
        {
            if (rec == null || rec.Length < 34) return "";
            int n = (int)Num(rec.Substring(30, 4));
            if (n == 0 || n % 2 != 0 || rec.Length < 34 + n) return "";
            byte[] b = new byte[n / 2];
            for (int i = 0; i < b.Length; i++)
                if (!byte.TryParse(rec.Substring(34 + i * 2, 2), System.Globalization.NumberStyles.HexNumber, null, out b[i])) return "";
            return Encoding.GetEncoding(949).GetString(b).Trim();
        }

        void Reply(string code, string msg)
        {
            outReplyCode = code;
            outDisplayMsg = outReplyMsg1 = msg;
        }

        public int DRAVEZA_Approval()
        {
            string code = (inTranCode ?? "").Trim();
            outRtn = (short)((inSpecType ?? "").Trim().Length == 0 || code.Length == 0 ? -1 : 0);
            if (outRtn != 0) return outRtn;

            DateTime now = DateTime.Now;
            // the trade's request date and time: the POS's own when it sent them, else now
            outReplyDate = now.ToString("yyyyMMdd");
            outTradeReqDate = (inTradeReqDate ?? "").Trim().Length == 8 ? inTradeReqDate.Trim() : outReplyDate;
            outTradeReqTime = (inTradeReqTime ?? "").Trim().Length == 6 ? inTradeReqTime.Trim() : now.ToString("HHmmss");
            outBrandGubun = outExchangeRateMinor = outInvertedRateMinor = outLocalMinor = "0";
            outInvertedRateDisplayUnit = outMarkupPercentageDisplayUnit = outServiceProvider = "0";
            string catId = (inCatId ?? "").Trim();

            if (code == "VE")
            {   // reader certificate number (16) + agent name (16), '#' padded
                string auth = inDeviceAuthValue ?? "";
                if (auth.Length < 32 || auth.Substring(0, 16).Trim('#', ' ', '\0').Length == 0) Reply("H001", "미등록 리더기");
                else if (auth.Substring(16).Trim('#', ' ', '\0').Length == 0) Reply("S001", "미등록 S/W");
                else if (catId.Length == 0) Reply("B001", "미등록 단말기");
                else Reply("0000", "정상");
                return outRtn;
            }
            if (catId.Length == 0) { Reply("6101", "단말기번호 없음"); return outRtn; }
            if (code == "SD")
            {
                string key = inVanKey ?? "";
                if (key.Length == 40 && key.StartsWith("SDBL")) Reply("0000", "정상"); else Reply("6102", "동글 인증정보 오류");
                return outRtn;
            }
            string pad = " " + code + " ";
            bool cancel = Cancels.Contains(pad), inquiry = Inquiries.Contains(pad), info = inquiry || code == "DF" || code == "df" || code == "C1";
            if (!cancel && !inquiry && !Approvals.Contains(pad)) { Reply("6109", "지원하지 않는 거래"); return outRtn; }

            // the card: reader record, or a key the VAN gave before, or a token, barcode or cash receipt id
            string card = CardFromRecord(inSafeCardICData);
            if (card.Length == 0) card = CardFromRecord(inSafeCardMSData);
            string cardKey = card.Length > 0 ? Md5Hex(card).Substring(0, 16)
                : (inVanKey ?? "").Trim().Length == 16 ? inVanKey.Trim()
                : (inToken ?? "").Trim().Length == 32 ? inToken.Trim().Substring(0, 16)
                : (inBarcodeNo ?? "").Trim().Length > 0 ? Md5Hex(inBarcodeNo.Trim()).Substring(0, 16)
                : (inCashId ?? "").Trim().Length > 0 ? Md5Hex(inCashId.Trim()).Substring(0, 16) : "";
            if (cardKey.Length == 0) { Reply("6102", "카드정보 없음"); return outRtn; }

            long amount = Num(inTranAmt);
            if (!cancel && !inquiry && amount <= 0) { Reply("6103", "거래금액 오류"); return outRtn; }

            List<string[]> ledger = Ledger();
            string[] org = null;
            if (cancel || code == "RP")
            {   // a cancel or a receipt reprint refers to the original approval
                string orgNo = (inOrgAuthNo ?? "").Trim(), orgDate = (inOrgAuthDate ?? "").Trim();
                if (orgDate.Length == 8) orgDate = orgDate.Substring(2);
                org = ledger.FirstOrDefault(l => l[0] == orgNo && l[1] == orgDate && l[6] != "I");
                if (orgNo.Length == 0 || org == null) { Reply("6104", "원거래 없음"); return outRtn; }
                if (cancel && org[6] == "C") { Reply("5006", "기취소 거래"); return outRtn; }
            }

            // points: MS saves 1% of the amount, M3/MC use inPointAmt (or the amount)
            long balance = ledger.Where(l => l[3] == cardKey && l[6] == "A").Sum(l => Num(l[5]));
            long points = code == "MS" ? amount / 100 : (code == "M3" || code == "MC") ? -(Num(inPointAmt) > 0 ? Num(inPointAmt) : amount) : 0;
            long delta = cancel ? -Num(org[5]) : points;
            if (delta < 0 && balance + delta < 0) { Reply("6105", "포인트 잔액 부족"); return outRtn; }

            if (code == "DF" || code == "df")
            {
                string[] rate = Rates.FirstOrDefault(r => r[0] == (inLocalCode ?? "").Trim().ToUpper());
                if (rate == null) { Reply("6106", "DCC 대상 통화 아님"); return outRtn; }
                long inv = Num(rate[3]);
                int minor = (int)Num(rate[2]);
                outMarkupPercentage = "00000350"; // 3.50 %: the 8 digits carry two decimals
                outMarkupPercentageDisplayUnit = "1";
                decimal local = Math.Round(amount * (1m + Num(outMarkupPercentage) / 10000m) * 100m / inv, minor);
                outLocalAmount = ((long)(local * (decimal)Math.Pow(10, minor))).ToString("D12");
                outLocalMinor = rate[2];
                outLocalCode = rate[0];
                outLocalCodeNumber = rate[1];
                outExchangeRate = ((long)Math.Round(100m / inv * 100000000m)).ToString("D9");
                outExchangeRateMinor = "8";
                outInvertedRate = inv.ToString("D9");
                outInvertedRateMinor = "2";
                outBrandGubun = card.StartsWith("4") ? "V" : card.StartsWith("5") ? "M" : "O";
            }

            string tranNo = ((ledger.Count + 1) % 1000000).ToString("D6");
            outTranNo = tranNo;
            outAuthNo = org != null ? org[0] : now.ToString("HH") + tranNo;
            outCardCompanyTradeNum = now.ToString("yyMMdd") + tranNo;
            if (cancel) org[6] = "C";
            ledger.Add(new[] { outAuthNo, now.ToString("yyMMdd"), code, cardKey, amount.ToString(), points.ToString(),
                cancel || info ? "I" : "A" });
            SaveLedger(ledger);

            string[] issuers = { "기타카드", "기타카드", "기타카드", "JCB", "VISA", "MASTER", "UNIONPAY", "기타카드", "기타카드", "국내카드" };
            int d = card.Length > 0 && char.IsDigit(card[0]) ? card[0] - '0' : 0;
            outIssuerCode = outAccepterCode = card.Length > 0 ? "0" + d : "00";
            outIssuerName = outAccepterName = card.Length > 0 ? issuers[d] : "";
            outMerchantRegNo = "DZ" + catId;
            outVanKey = cardKey;
            outHashCode = card.Length > 0 ? Md5Hex(card) : (inToken ?? "").Trim();

            if (" MQ MS MR M3 M4 MC MD ME ".Contains(pad))
            {
                long after = ledger.Where(l => l[3] == cardKey && l[6] == "A").Sum(l => Num(l[5]));
                long total = ledger.Where(l => l[3] == cardKey && l[6] == "A" && Num(l[5]) > 0).Sum(l => Num(l[5]));
                outPointAmt = Math.Abs(cancel ? Num(org[5]) : points).ToString();
                outAddedPoint = Math.Max(points, 0).ToString();
                outUsablePoint = outJanAmt = after.ToString();
                outTotalPoint = total.ToString();
            }
            Reply("0000", cancel ? "정상취소" : info ? "정상조회" : "정상승인");
            if (outUsablePoint.Length > 0) outReplyMsg1 = "가용포인트 " + outUsablePoint + "점";
            return outRtn;
        }
    }
}
