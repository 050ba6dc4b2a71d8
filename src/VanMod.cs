/*
 * Writes timestamped log lines through a background queue and fetches download data from a POS
 * server over TCP. call_agent_log_print_rtn formats each line and hands it to the
 * LogWriteQueueManager singleton. That singleton picks the day's file on the calling thread and
 * appends lines on one writer thread, or inline once disposed. Mvi_Agent_Download sends a
 * length-prefixed request on a fresh connection, reads a four-byte length header and then exactly
 * that many bytes through ReadFully, and returns 0 or -1 with the reason logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GalvaRel
{
    /// <summary>
    /// Severity tags: each name is written verbatim inside the brackets of a log line, e.g. [FAIL].
    /// </summary>
    public enum readLogType
    {
        STAT,
        FAIL,
        ECEP,
        SUCC,
    }

    /// <summary>
    /// 로그, 설치/로그 경로, POS 다운로드 서버 통신
    /// </summary>
    public static class VanMod
    {
        public static void call_agent_log_print_rtn(string message, readLogType type)
        {
            // The enum name becomes the tag, so readLogType.STAT logs exactly as passing the
            // string "STAT" to the other overload.
            call_agent_log_print_rtn(message, type.ToString());
        }

        public static void call_agent_log_print_rtn(string message, string type)
        {
            // The timestamp, with milliseconds, is taken here on the caller's thread, so the time
            // a line waits in the queue does not shift it.
            LogWriteQueueManager.Instance.Enqueue(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, type, message));
        }

        /// <summary>설정된 정보 폴더(환경변수 DRAVEZA_INFO_PATH), 없으면 "" (ComMod 기본값 사용)</summary>
        public static void GetAgentInfoPath(ref string path)
        {
            // The incoming value of path is ignored and replaced; an unset variable gives ""
            // rather than null, so callers can compare without a null check.
            path = Environment.GetEnvironmentVariable("DRAVEZA_INFO_PATH") ?? "";
        }

        /// <summary>설정된 로그 폴더(환경변수 DRAVEZA_LOG_PATH), 없으면 ""</summary>
        public static void GetAgentLogPath(out string path)
        {
            path = Environment.GetEnvironmentVariable("DRAVEZA_LOG_PATH") ?? "";
        }

        /// <summary>
        /// POS 다운로드 서버에 한 번 요청하고 응답(STX+키3자리+값 ...)을 buffer 에 담는다.
        /// 요청 : 길이(4) + 구분 FS 사업자번호 FS 시리얼번호 FS 단말기비밀번호 FS 버전 FS 대리점코드
        /// 응답 : 길이(4) + 필드들. type "01" 가맹점 다운로드, "02" MVI 정보 다운로드.
        /// 반환 : 0 응답 수신, -1 실패
        /// </summary>
        public static int Mvi_Agent_Download(string ip, long port, string commNo, string serialNo, string termPass,
                                             string type, string version, string agency, ref byte[] buffer)
        {
            // buffer is cleared before anything is sent.
            Util.ByteArraryMemset(ref buffer, 0);
            // Fields are separated by the FS control character (0x1C) in the order type, commNo,
            // serialNo, termPass, version, agency; only agency is trimmed.
            string body = string.Join("\x1C", new[] { type, commNo, serialNo, termPass, version, agency.Trim() });
            // The prefix is the body length as four zero-padded digits, as Util.LenH counts it;
            // e.g. a body of 37 gives "0037" followed by the body.
            byte[] req = Util.Str2BytAry(string.Format("{0:D4}{1}", Util.LenH(ref body), body));

            call_agent_log_print_rtn(string.Format("Mvi_Agent_Download [{0}:{1}] type {2}, CommNo {3}", ip, port, type, commNo), readLogType.STAT);
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    // Wait gives up after 10 s and the thrown TimeoutException lands in the catch
                    // as -1; a connect that fails outright surfaces from Wait as an
                    // AggregateException and is caught the same way.
                    if (!client.ConnectAsync(ip, (int)port).Wait(10 * 1000))
                    {
                        throw new TimeoutException("connect timeout");
                    }
                    // A server that stalls mid-reply makes Read throw after 10 s, which also ends
                    // in -1.
                    client.ReceiveTimeout = 10 * 1000;
                    client.SendTimeout = 10 * 1000;
                    NetworkStream ns = client.GetStream();
                    ns.Write(req, 0, req.Length);

                    // The reply is framed like the request: a four-byte length in digits, then the
                    // body; only the body is copied into buffer.
                    byte[] head = ReadFully(ns, 4);
                    // The header's value decides how many body bytes ReadFully waits for before
                    // returning.
                    byte[] data = ReadFully(ns, Util.Val(head));
                    Util.ByteMemCopy(data, buffer);
                    call_agent_log_print_rtn(string.Format("Mvi_Agent_Download recv {0} bytes", data.Length), readLogType.STAT);
                }
                // 0 only says a complete reply arrived; its fields are not checked here.
                return 0;
            }
            catch (Exception ex)
            {
                // Every exception, whether connect, timeout, closed socket or header conversion,
                // is logged as FAIL and mapped to -1.
                call_agent_log_print_rtn(string.Format("Mvi_Agent_Download error : {0}", ex.Message), readLogType.FAIL);
                return -1;
            }
        }

        /// <summary>
        /// Loops because NetworkStream.Read may return fewer bytes than asked; n counts bytes
        /// received so far. A zero return means the peer closed, so it throws instead of spinning.
        /// A len of 0 returns an empty array without reading.
        /// </summary>
        private static byte[] ReadFully(NetworkStream ns, int len)
        {
            byte[] b = new byte[len];
            for (int n = 0, r; n < len; n += r)
            {
                r = ns.Read(b, n, len - n);
                if (r <= 0) throw new IOException("connection closed");
            }
            return b;
        }
    }

    /// <summary>
    /// 로그 줄을 큐에 받아 백그라운드에서 LOG_PATH 의 일자별 파일(DravezaAgent_yyyyMMdd.log)에 쓴다.
    /// Dispose 는 남은 줄을 모두 쓰고 멈추며, 그 뒤의 줄은 바로 파일에 쓴다.
    /// </summary>
    public sealed class LogWriteQueueManager : IDisposable
    {
        /// <summary>
        /// Created with the class, and that starts the writer thread; all logging goes through this
        /// one instance.
        /// </summary>
        private static readonly LogWriteQueueManager instance = new LogWriteQueueManager();
        public static LogWriteQueueManager Instance { get { return instance; } }

        /// <summary>
        /// Each item pairs the target file path (Key) with the line text (Value); the queue object
        /// is also the lock and Monitor target for the writer handshake.
        /// </summary>
        private readonly Queue<KeyValuePair<string, string>> queue = new Queue<KeyValuePair<string, string>>();
        /// <summary>
        /// Serialises file appends between the writer thread and the inline writes made after
        /// Dispose.
        /// </summary>
        private readonly object fileLock = new object();
        private readonly Thread writer;
        /// <summary>
        /// Read and written only under lock(queue), so the writer and Enqueue agree on whether
        /// queuing is still allowed.
        /// </summary>
        private bool disposed = false;

        private LogWriteQueueManager()
        {
            // A background thread does not keep the process alive; lines still queued at exit
            // without Dispose may never reach the file.
            writer = new Thread(WriteLoop) { IsBackground = true, Name = "LogWriter" };
            writer.Start();
        }

        /// <summary>파일 경로는 부르는 쪽 스레드에서 정한다 (쓰기 스레드가 ComMod 를 만들지 않도록)</summary>
        public void Enqueue(string line)
        {
            // The file is chosen at enqueue time, so a line lands in the file of the day it was
            // logged even when written after midnight; an empty LOG_PATH falls back to GetLogPath.
            string dir = ComMod.Instance.LOG_PATH;
            if (string.IsNullOrEmpty(dir)) dir = ComMod.Instance.GetLogPath();
            KeyValuePair<string, string> item = new KeyValuePair<string, string>(Path.Combine(dir, string.Format("DravezaAgent_{0:yyyyMMdd}.log", DateTime.Now)), line);
            lock (queue)
            {
                // Once disposed the line skips the queue and is written on this thread by the
                // Write call below.
                if (!disposed)
                {
                    queue.Enqueue(item);
                    // Wakes the writer if it is blocked in Monitor.Wait.
                    Monitor.Pulse(queue);
                    return;
                }
            }
            Write(new List<KeyValuePair<string, string>> { item });
        }

        /// <summary>
        /// Takes the whole queue as one batch under the lock and writes it outside the lock, so
        /// callers can keep enqueuing during file I/O. It returns only when disposed with nothing
        /// left, so Dispose drains every pending line first.
        /// </summary>
        private void WriteLoop()
        {
            while (true)
            {
                List<KeyValuePair<string, string>> items;
                lock (queue)
                {
                    while (queue.Count == 0 && !disposed) Monitor.Wait(queue);
                    // An empty queue here means the wait ended because of Dispose, so the thread
                    // exits.
                    if (queue.Count == 0) return;
                    items = new List<KeyValuePair<string, string>>(queue);
                    queue.Clear();
                }
                Write(items);
            }
        }

        /// <summary>
        /// Each line resolves its own file and creates the folder on demand, so a batch spanning
        /// two days or folders splits correctly; text is UTF-8 without a byte-order mark.
        /// </summary>
        private void Write(List<KeyValuePair<string, string>> items)
        {
            lock (fileLock)
            {
                foreach (KeyValuePair<string, string> item in items)
                {
                    try
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(item.Key));
                        File.AppendAllText(item.Key, item.Value + Environment.NewLine, new UTF8Encoding(false));
                    }
                    catch (Exception)
                    {
                        // 로그 실패는 동작을 멈추지 않는다
                    }
                }
            }
        }

        /// <summary>
        /// Sets the flag and wakes the writer, then blocks until it has written what was queued; a
        /// second call only joins the finished thread again.
        /// </summary>
        public void Dispose()
        {
            lock (queue)
            {
                disposed = true;
                Monitor.Pulse(queue);
            }
            writer.Join();
        }
    }
}
