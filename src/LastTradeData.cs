/*
 * Keeps the last trade response in static fields and stores it in LastTrade.dat in the info
 * folder: an int type, a length-prefixed tranCode, then the spec length and its bytes.
 * SaveTradeData writes the current fields. LoadTradeData resets them to defaults and then reads
 * them back, so a missing file leaves the defaults. Both methods log I/O errors instead of
 * throwing them.
 */
using System;
using System.IO;

namespace GalvaRel
{
    /// <summary>
    /// 마지막 거래 응답 (LT 요청용). 정보 폴더의 LastTrade.dat 에 보관.
    /// type : 0 거래, 1 UT, 2 CT / tranCode : 거래 코드 / spec : 응답 전문 (저장된 것이 없으면 null)
    /// </summary>
    public static class LastTradeData
    {
        public static int type = 0;
        public static string tranCode = "";
        public static byte[] spec = null;

        private static string FilePath
        {
            get { return Path.Combine(ComMod.Instance.GetInfoPath(), "LastTrade.dat"); }
        }

        public static void SaveTradeData()
        {
            try
            {
                // Creates the info folder first, because File.Create fails when the folder is
                // missing.
                Directory.CreateDirectory(ComMod.Instance.GetInfoPath());
                using (BinaryWriter bw = new BinaryWriter(File.Create(FilePath)))
                {
                    bw.Write(type);
                    bw.Write(tranCode ?? "");
                    // -1 stands for a null spec, so Load can tell it apart from an empty array of
                    // length 0.
                    bw.Write(spec == null ? -1 : spec.Length);
                    if (spec != null) bw.Write(spec);
                }
            }
            catch (Exception ex)
            {
                VanMod.call_agent_log_print_rtn("SaveTradeData error : " + ex.Message, readLogType.ECEP);
            }
        }

        public static void LoadTradeData()
        {
            type = 0;
            tranCode = "";
            spec = null;
            if (!File.Exists(FilePath)) return;
            try
            {
                using (BinaryReader br = new BinaryReader(File.OpenRead(FilePath)))
                {
                    type = br.ReadInt32();
                    tranCode = br.ReadString();
                    int len = br.ReadInt32();
                    // A negative length restores null. The fields must be read in exactly the
                    // order SaveTradeData wrote them.
                    spec = len < 0 ? null : br.ReadBytes(len);
                }
            }
            catch (Exception ex)
            {
                VanMod.call_agent_log_print_rtn("LoadTradeData error : " + ex.Message, readLogType.ECEP);
            }
        }
    }
}
