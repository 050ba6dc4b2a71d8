// Stand-in for the POS-download server (가맹점 / MVI 정보 다운로드) that the agent's
// VanMod.Mvi_Agent_Download calls. It listens on 127.0.0.1 (port from the command line, default 19001)
// and answers each request from the merchants in merchants.txt.
//   Request : 4-digit byte length + type FS commNo FS serialNo FS termPass FS version FS agency (EUC-KR)
//   Reply   : 4-digit byte length + (STX + 3-digit key + value)* + ETX (EUC-KR)
//     000 result code ("0000" ok), 001 error message;
//     type "01" merchant download : 201 CATID, 109 WK, 204 name, 205 address, 206 chip/owner name, 210 phone
//     type "02" MVI info download : 600 "M" (MVI on) / "N", 601..608 one record per VAN
//       (TID 10, WK 32, RATE 3, service count 1, then IP 15 + PORT 5 per service; byte widths)
// Usage: mono PosDownServer.exe [port] [merchants file]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

static class Program
{
    static readonly Encoding KSC = Encoding.GetEncoding(949);
    static readonly string[] VANS = { "DRAVEZA", "NICE", "KICC", "DAOU", "KSNET", "SMARTRO", "KOCES", "KOVAN" };   // keys 601..608
    static List<Dictionary<string, string>> merchants;

    static int Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 19001;
        string file = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "merchants.txt");
        merchants = Load(file);
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Log("listening on 127.0.0.1:{0}, {1} merchants from {2}", port, merchants.Count, file);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    static List<Dictionary<string, string>> Load(string file)
    {
        var list = new List<Dictionary<string, string>>();
        foreach (string raw in File.ReadAllLines(file, Encoding.UTF8))
        {
            string line = raw.Trim();
            if (line.StartsWith("["))
                list.Add(new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { ["_"] = line.Trim('[', ']') });
            else if (list.Count > 0 && !line.StartsWith("#") && line.Contains("="))
                list[list.Count - 1][line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
        }
        return list;
    }

    static void Serve(TcpClient client)
    {
        using (client)
        {
            try
            {
                client.ReceiveTimeout = 10000;
                NetworkStream ns = client.GetStream();
                string[] f = KSC.GetString(Read(ns, int.Parse(KSC.GetString(Read(ns, 4))))).Split('\x1C');
                string type = f[0], commNo = f.Length > 1 ? f[1] : "", serialNo = f.Length > 2 ? f[2] : "", termPass = f.Length > 3 ? f[3] : "";
                Log("request type {0}, CommNo {1}, SerialNo {2}, version {3}, agency {4}", type, commNo, serialNo, f.Length > 4 ? f[4] : "", f.Length > 5 ? f[5] : "");

                var m = merchants.FirstOrDefault(x => Get(x, "CommNo") == commNo && Get(x, "SerialNo") == serialNo && Get(x, "TermPass") == termPass);
                var reply = new StringBuilder();
                if (m == null)
                {
                    Field(reply, "000", "9001");
                    Field(reply, "001", "등록되지 않은 가맹점입니다. 사업자번호, 시리얼번호, 단말기 비밀번호를 확인하세요.");
                }
                else if (type == "01")
                {
                    Field(reply, "000", "0000");
                    Field(reply, "201", Get(m, "CATID"));
                    Field(reply, "109", Get(m, "WK"));
                    Field(reply, "204", Get(m, "Name"));
                    Field(reply, "205", Get(m, "Address"));
                    Field(reply, "206", Get(m, "ChipName"));
                    Field(reply, "210", Get(m, "Phone"));
                }
                else if (type == "02")
                {
                    bool mvi = Get(m, "MVI") == "Y";
                    Field(reply, "000", "0000");
                    Field(reply, "600", mvi ? "M" : "N");
                    for (int i = 0; mvi && i < VANS.Length; i++)
                        Field(reply, (601 + i).ToString(), VanRecord(Get(m, VANS[i])));
                }
                else
                {
                    Field(reply, "000", "9002");
                    Field(reply, "001", "지원하지 않는 다운로드 구분입니다 : " + type);
                }
                reply.Append('\x03');
                byte[] body = KSC.GetBytes(reply.ToString());
                byte[] head = KSC.GetBytes(body.Length.ToString("D4"));
                ns.Write(head, 0, head.Length);
                ns.Write(body, 0, body.Length);
                Log("reply {0} bytes ({1})", body.Length, m == null ? "unknown merchant" : m["_"]);
            }
            catch (Exception ex)
            {
                Log("error : {0}", ex.Message);
            }
        }
    }

    /// <summary>"TID,WK,RATE,ip:port,..." -> TID(10) WK(32) RATE(3) COUNT(1) + (IP(15) PORT(5))*, or "" when the VAN is not used</summary>
    static string VanRecord(string line)
    {
        if (line.Length == 0) return "";
        string[] p = line.Split(',');
        var services = p.Skip(3).Take(4).Select(s => s.Split(':')).ToArray();
        var sb = new StringBuilder(p[0].PadRight(10) + p[1].PadRight(32) + p[2].PadLeft(3, '0') + services.Length);
        foreach (string[] s in services) sb.Append(s[0].PadRight(15) + s[1].PadLeft(5, '0'));
        return sb.ToString();
    }

    static string Get(Dictionary<string, string> m, string key)
    {
        return m.TryGetValue(key, out string v) ? v : "";
    }

    static void Field(StringBuilder sb, string key, string value)
    {
        sb.Append('\x02').Append(key).Append(value);
    }

    static byte[] Read(NetworkStream ns, int len)
    {
        byte[] b = new byte[len];
        for (int n = 0, r; n < len; n += r)
            if ((r = ns.Read(b, n, len - n)) <= 0) throw new IOException("connection closed");
        return b;
    }

    static void Log(string format, params object[] args)
    {
        Console.WriteLine("{0:yyyy-MM-dd HH:mm:ss} PosDownServer {1}", DateTime.Now, string.Format(format, args));
    }
}
