/*
 * Converts between strings and code page 949 bytes, and offers byte-offset slicing, copying and
 * appending, plus simple ini reading and writing under one lock. It also finds and kills processes
 * by executable name (through the process list on Windows, through /proc on Mono), checks for
 * administrator rights, checks the executable's SHA-256, starts the update program and parses
 * download and MVI VAN records. Conversions go through Str2BytAry and Decode. Decode turns any
 * byte of 0x80 or more that does not form a two-byte character into the private-use char RAW+byte,
 * and Str2BytAry turns it back. So bytes survive a trip through a string unchanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace GalvaRel
{
    /// <summary>
    /// 공통 유틸리티 : 문자열/바이트 변환(EUC-KR), ini, 프로세스, 다운로드 전문 처리
    /// 인덱스는 모두 0부터, ...H 함수는 바이트 단위
    /// </summary>
    public static class Util
    {
        public const byte STX = 0x02;
        public const byte NAK = 0x15;

        /// <summary>
        /// Code page 949 (Korean) is used for every conversion here and for ini file text.
        /// </summary>
        private static readonly Encoding KSC = Encoding.GetEncoding(949);
        /// <summary>
        /// Makes each ini read, or each read-modify-write, run as a unit, so two SetIniValue calls
        /// in this process cannot overwrite each other's changes.
        /// </summary>
        private static readonly object iniLock = new object();
        /// <summary>
        /// True under Mono on Linux. It chooses the path separators, the process lookup and the
        /// admin check.
        /// </summary>
        private static bool IsUnix { get { return Environment.OSVersion.Platform == PlatformID.Unix; } }

        #region 문자열 / 바이트

        public static string StringFormat(string format, params object[] args)
        {
            return string.Format(format, args);
        }

        /// <summary>한 글자가 되지 못하는 0x80 이상 바이트(LRC 등)는 RAW + 값 으로 두어 문자열을 거쳐도 그대로 돌아온다.</summary>
        private const char RAW = '\uF700';

        /// <summary>
        /// Ordinary characters are collected into runs and encoded with KSC. Each marker char in
        /// RAW+0x80..RAW+0xFF becomes the single byte char-RAW. Example: 'A', RAW+0xA5, 'B' gives
        /// 0x41 0xA5 0x42. Null becomes an empty array.
        /// </summary>
        public static byte[] Str2BytAry(string str)
        {
            str = str ?? "";
            List<byte> bytes = new List<byte>(str.Length * 2);
            int run = 0;
            // The loop goes one step past the end (i == Length) so that the last run of text is
            // flushed.
            for (int i = 0; i <= str.Length; i++)
            {
                if (i < str.Length && (str[i] < RAW + 0x80 || str[i] > RAW + 0xFF)) continue;
                bytes.AddRange(KSC.GetBytes(str.Substring(run, i - run)));
                // On that extra final pass there is no marker to add, only the flush above.
                if (i < str.Length) bytes.Add((byte)(str[i] - RAW));
                run = i + 1;
            }
            return bytes.ToArray();
        }

        /// <summary>
        /// Bytes below 0x80 map straight to chars. A higher byte is taken with the next byte as one
        /// character only if KSC decodes the pair to a single char that encodes back to the same
        /// two bytes. Otherwise it becomes RAW+byte, so a stray LRC byte or half of a cut character
        /// is kept exactly.
        /// </summary>
        private static string Decode(byte[] bytes, int start, int len)
        {
            StringBuilder sb = new StringBuilder(len);
            for (int i = start; i < start + len; i++)
            {
                if (bytes[i] < 0x80)
                {
                    sb.Append((char)bytes[i]);
                    continue;
                }
                // The last byte of the range cannot start a pair, so when it is 0x80 or more it
                // always becomes a RAW marker.
                if (i + 1 < start + len)
                {
                    string c = KSC.GetString(bytes, i, 2);
                    byte[] back = KSC.GetBytes(c);
                    // This round-trip test rejects replacement characters and pairs that would
                    // re-encode differently, which keeps Str2BytAry(Decode(x)) equal to x.
                    if (c.Length == 1 && back.Length == 2 && back[0] == bytes[i] && back[1] == bytes[i + 1])
                    {
                        sb.Append(c);
                        i++;
                        continue;
                    }
                }
                sb.Append((char)(RAW + bytes[i]));
            }
            return sb.ToString();
        }

        public static byte Str2Byt(string str)
        {
            byte[] b = Str2BytAry(str);
            // Takes the first encoded byte, or 0 when the string encodes to nothing.
            return b.Length > 0 ? b[0] : (byte)0;
        }

        public static string BytAry2Str(byte[] bytes)
        {
            return bytes == null ? "" : Decode(bytes, 0, bytes.Length);
        }

        public static string BytAry2Str(byte b)
        {
            return Decode(new byte[] { b }, 0, 1);
        }

        public static string ByteArraryToString(ref byte[] bytes, int start, int len)
        {
            // A negative len means "to the end". len is clamped to what the array holds, e.g. a
            // 10-byte array with start 8 and len 5 yields 2 bytes.
            if (len < 0) len = bytes.Length - start;
            return Decode(bytes, start, Math.Max(0, Math.Min(len, bytes.Length - start)));
        }

        /// <summary>바이트 길이(EUC-KR)</summary>
        public static long LenH(string str)
        {
            return Str2BytAry(str).Length;
        }

        public static long LenH(ref string str)
        {
            return LenH(str);
        }

        /// <summary>데이터 길이 : 뒤쪽 NUL 을 뺀 바이트 수</summary>
        public static long LenH(ref byte[] bytes)
        {
            // Example: {0x31,0x32,0,0} gives 2. NULs in the middle are counted, and only trailing
            // NULs are dropped.
            int n = bytes.Length;
            while (n > 0 && bytes[n - 1] == 0) n--;
            return n;
        }

        /// <summary>
        /// Clamps instead of throwing: with a 5-byte src, start 3 and len 10 give 2 bytes, and
        /// start 7 gives an empty array.
        /// </summary>
        private static byte[] SubBytes(byte[] src, int start, int len)
        {
            start = Math.Max(0, Math.Min(start, src.Length));
            len = Math.Max(0, Math.Min(len, src.Length - start));
            byte[] dst = new byte[len];
            Array.Copy(src, start, dst, 0, len);
            return dst;
        }

        public static void MidH(ref string src, out string dst, int start, int len)
        {
            // The string is encoded first, so start and len count bytes (two per Hangul syllable).
            // A cut through the middle of a character comes back as a RAW marker char.
            dst = BytAry2Str(SubBytes(Str2BytAry(src), start, len));
        }

        public static void MidH(ref byte[] src, out string dst, int start, int len)
        {
            dst = BytAry2Str(SubBytes(src, start, len));
        }

        public static void MidH(ref string src, out byte[] dst, int start, int len)
        {
            dst = SubBytes(Str2BytAry(src), start, len);
        }

        public static void MidH(ref string src, out byte dst, int start, int len)
        {
            byte[] b = SubBytes(Str2BytAry(src), start, len);
            // Takes the first byte of the slice, or 0 if the slice is empty.
            dst = b.Length > 0 ? b[0] : (byte)0;
        }

        public static string Mid(ref string src, int start, int len)
        {
            return S_SubString(src, start, len);
        }

        /// <summary>범위를 벗어나도 예외 없이 있는 만큼만 (문자 단위)</summary>
        public static string S_SubString(string src, int start, int len)
        {
            // Counts characters, not bytes. Null, a negative start, a start past the end, or a len
            // of zero or less all give "".
            if (src == null || start < 0 || start >= src.Length || len <= 0) return "";
            return src.Substring(start, Math.Min(len, src.Length - start));
        }

        public static string S_SubString(byte[] src, int start, int len)
        {
            return BytAry2Str(SubBytes(src, start, len));
        }

        public static string Space(int count)
        {
            return Fill_CharToString(' ', count);
        }

        public static string Fill_CharToString(char c, int count)
        {
            return count > 0 ? new string(c, count) : "";
        }

        /// <summary>숫자가 아니면 0</summary>
        public static int Val(string str)
        {
            int n;
            // Trims spaces, NUL, tab, CR and LF, then accepts only an optional sign followed by
            // digits. For example "00010000\0" gives 10000, while "12a", "1,000", "1.5" or a value
            // outside the int range give 0.
            return int.TryParse((str ?? "").Trim(' ', '\0', '\t', '\r', '\n'), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out n) ? n : 0;
        }

        public static int Val(ref string str)
        {
            return Val(str);
        }

        public static int Val(byte[] bytes)
        {
            return Val(BytAry2Str(bytes));
        }

        public static int Val(ref byte[] bytes)
        {
            return Val(BytAry2Str(bytes));
        }

        public static bool IsEquals(ref byte[] bytes, string str)
        {
            // Ordinal comparison of the decoded bytes. Trailing NUL bytes become '\0' chars, so
            // padded arrays do not equal the shorter string.
            return BytAry2Str(bytes).Equals(str);
        }

        public static bool IsEquals(ref byte b, string str)
        {
            return BytAry2Str(b).Equals(str);
        }

        /// <summary>문자열을 바이트로 복사. 대상 길이를 넘으면 한글이 잘리지 않도록 문자 단위로 자른다.</summary>
        public static void ByteMemCopy(string src, byte[] dst, int offset = 0)
        {
            // When the encoded string is longer than the space after offset, it adds whole
            // characters while their byte counts fit and copies only that prefix. For example,
            // with 3 bytes of room and two 2-byte Hangul characters, only the first (2 bytes) is
            // copied. dst bytes after what is copied are left as they were.
            byte[] b = Str2BytAry(src);
            int room = dst.Length - offset;
            if (b.Length > room)
            {
                int n = 0, i = 0;
                while (i < src.Length && n + KSC.GetByteCount(src.Substring(i, 1)) <= room)
                {
                    n += KSC.GetByteCount(src.Substring(i++, 1));
                }
                b = SubBytes(b, 0, n);
            }
            Array.Copy(b, 0, dst, offset, b.Length);
        }

        public static void ByteMemCopy(byte[] src, byte[] dst, int offset = 0)
        {
            // Copies at most what fits after offset in dst.
            Array.Copy(src, 0, dst, offset, Math.Min(src.Length, dst.Length - offset));
        }

        public static void ByteMemCopy(byte[] src, int srcOffset, byte[] dst, int dstOffset, int len)
        {
            // The count is the smallest of the requested length, the bytes left in src and the
            // room left in dst.
            Array.Copy(src, srcOffset, dst, dstOffset, Math.Min(len, Math.Min(src.Length - srcOffset, dst.Length - dstOffset)));
        }

        public static void ByteMemSet(byte[] dst, int offset, byte value, int len)
        {
            // Stops at the end of the array, so an overlong len fills only up to the last element.
            for (int i = offset; i < offset + len && i < dst.Length; i++) dst[i] = value;
        }

        public static void ByteArraryMemset(ref byte[] dst, byte value)
        {
            ByteMemSet(dst, 0, value, dst.Length);
        }

        /// <summary>
        /// dst 의 pos 위치에 붙이고 dst 를 붙인 끝까지로 맞춘다. 반환 : 다음 위치.
        /// ref 필드는 고정 길이 전체, ref 아닌 배열은 데이터(뒤쪽 NUL 제외)까지만 붙인다.
        /// </summary>
        public static int ByteArrarySumByteArrary(ref byte[] dst, int pos, ref byte[] src)
        {
            return SumBytes(ref dst, pos, src, src.Length);
        }

        public static int ByteArrarySumByteArrary(ref byte[] dst, int pos, byte[] src)
        {
            // Trailing NULs of src are not copied, e.g. {0x41,0,0} appends one byte.
            return SumBytes(ref dst, pos, src, (int)LenH(ref src));
        }

        public static int ByteArrarySumByteArrary(ref byte[] dst, int pos, byte b)
        {
            return SumBytes(ref dst, pos, new byte[] { b }, 1);
        }

        private static int SumBytes(ref byte[] dst, int pos, byte[] src, int len)
        {
            // Resizing to pos+len also cuts off anything dst held after pos. For example, a
            // 10-byte dst with pos 4 and a 3-byte src becomes 7 bytes, and 7 is returned.
            // Array.Resize gives a new array, so other references to the old dst do not see the
            // change.
            Array.Resize(ref dst, pos + len);
            Array.Copy(src, 0, dst, pos, len);
            return pos + len;
        }

        /// <summary>LRC : buf[0] ~ buf[len-1] 의 XOR</summary>
        public static int Make_Crc_Array(byte[] buf, int len)
        {
            int lrc = 0;
            // Example: 0x02 ^ 0x31 gives 0x33. A len larger than the buffer stops at the buffer
            // end, and the result always fits in one byte.
            for (int i = 0; i < len && i < buf.Length; i++) lrc ^= buf[i];
            return lrc;
        }

        /// <summary>금액 표시 : 00010000 -> 10,000</summary>
        public static string GetTranString(string amount)
        {
            // Goes through Val, so "00010000" gives 10000, shown as "10,000". Non-numeric text
            // shows "0", and "-1500" shows "-1,500".
            return Val(amount).ToString("#,##0", CultureInfo.InvariantCulture);
        }

        #endregion

        #region ini

        private static string IniPath(string path)
        {
            // Paths written with backslashes still work on Unix.
            return IsUnix ? path.Replace('\\', '/') : path;
        }

        private static List<string> IniLines(string path)
        {
            // A missing file reads as no lines, and the file text is read as code page 949.
            return File.Exists(path) ? new List<string>(File.ReadAllLines(path, KSC)) : new List<string>();
        }

        private static bool IsSection(string line, string section)
        {
            string t = line.Trim();
            // A null section matches any header. Names are trimmed and compared without case, so
            // "[ Agent ]" matches "agent".
            return t.StartsWith("[") && t.EndsWith("]") && (section == null || string.Equals(t.Substring(1, t.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>[section] 안의 key 줄 번호, 없으면 -1. end 는 그 섹션의 끝(다음 섹션) 또는 섹션 없음이면 -1</summary>
        private static int FindKey(List<string> lines, string section, string key, out int start, out int end)
        {
            // Only the first header with that name is used. end is the index of the next header,
            // or the line count when the section runs to the end of the file.
            start = lines.FindIndex(l => IsSection(l, section));
            end = -1;
            if (start < 0) return -1;
            end = lines.FindIndex(start + 1, l => IsSection(l, null));
            if (end < 0) end = lines.Count;
            for (int i = start + 1; i < end; i++)
            {
                int eq = lines[i].IndexOf('=');
                // eq > 0 skips lines that start with '='. The first matching key in the section
                // wins.
                if (eq > 0 && string.Equals(lines[i].Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase)) return i;
            }
            return -1;
        }

        public static string GetIniValue(string section, string key, string defaultValue, ref string path)
        {
            lock (iniLock)
            {
                List<string> lines = IniLines(IniPath(path));
                int start, end;
                int i = FindKey(lines, section, key, out start, out end);
                // Everything after the first '=' is the value, so "a=b=c" gives "b=c". A missing
                // section or key returns defaultValue.
                return i < 0 ? defaultValue : lines[i].Substring(lines[i].IndexOf('=') + 1).Trim();
            }
        }

        /// <summary>key 가 비어 있으면 섹션을 지운다.</summary>
        public static void SetIniValue(string section, string key, string value, string path)
        {
            lock (iniLock)
            {
                path = IniPath(path);
                List<string> lines = IniLines(path);
                int start, end;
                int i = FindKey(lines, section, key, out start, out end);
                // An empty key removes the header and every line up to the next section, blank
                // lines included. A missing section leaves the file untouched.
                if (string.IsNullOrEmpty(key))
                {
                    if (start < 0) return;
                    lines.RemoveRange(start, end - start);
                }
                else if (i >= 0)
                {
                    // Rewrites the line as key=value, which drops any spacing the original line
                    // had around '='.
                    lines[i] = key + "=" + value;
                }
                else if (start >= 0)
                {
                    while (end > start + 1 && lines[end - 1].Trim().Length == 0) end--;
                    // end has been moved back past trailing blank lines, so the new key goes right
                    // after the section's last entry and not after the blank line that separates
                    // it from the next section.
                    lines.Insert(end, key + "=" + value);
                }
                else
                {
                    // A missing section is appended, with the key, at the end of the file.
                    lines.Add("[" + section + "]");
                    lines.Add(key + "=" + value);
                }
                // Rewrites the whole file as code page 949 and creates it if needed. Write errors
                // go to the caller; the lock is still released.
                File.WriteAllLines(path, lines, KSC);
            }
        }

        #endregion

        #region 화면 / 대기

        public static void Sleep(int ms, bool pump)
        {
            // Only the UI thread pumps; a worker thread (the listener waiting for its request's parse) just sleeps,
            // as it has no window messages of its own to run.
            if (!pump || (Application.OpenForms.Count > 0 && Application.OpenForms[0].InvokeRequired))
            {
                Thread.Sleep(ms);
                return;
            }
            // On the UI thread (or when no form is open) it pumps messages at most every 10 ms,
            // e.g. for ms = 25 it sleeps 10, 10 and then 5. DoEvents can run other event handlers
            // during the wait.
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                Thread.Sleep((int)Math.Max(0, Math.Min(10, ms - sw.ElapsedMilliseconds)));
            }
        }

        public static string GetVarsionString()
        {
            // Gives the four-part assembly version (major.minor.build.revision), which About also
            // shows.
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>화면 배경색 : 테스트 모드이면 구분되는 색</summary>
        public static void SetFormColor(Form form)
        {
            // Called after the designer's layout, so this colour wins. Test mode gets a reddish
            // colour so it stands apart from the normal blue.
            form.BackColor = ComMod.Instance.TestMode ? Color.FromArgb(206, 110, 82) : Color.FromArgb(82, 134, 206);
        }

        #endregion

        #region 프로세스

        /// <summary>
        /// name(.exe) 로 실행 중인 다른 프로세스. Mono 에서는 관리 프로그램이 mono 프로세스이므로
        /// /proc 의 명령줄에서 mono 다음의 실행 파일 이름으로 찾는다.
        /// </summary>
        private static List<Process> FindProcess(string name)
        {
            // Compares names without the extension and leaves out this process's own id.
            string want = Path.GetFileNameWithoutExtension(name);
            int self = Process.GetCurrentProcess().Id;
            List<Process> found = new List<Process>();
            if (!IsUnix)
            {
                // On Windows, GetProcessesByName does the lookup. Everything below is the Unix
                // path.
                found.AddRange(Array.FindAll(Process.GetProcessesByName(want), p => p.Id != self));
                return found;
            }
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                int pid;
                if (!int.TryParse(Path.GetFileName(dir), out pid) || pid == self) continue;
                string[] args;
                // Processes that ended or whose command line cannot be read are skipped. The
                // arguments in cmdline are separated by NUL.
                try { args = File.ReadAllText(Path.Combine(dir, "cmdline")).Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries); }
                catch (Exception) { continue; }
                if (args.Length == 0) continue;
                string exe = args[0];
                string runner = Path.GetFileName(exe);
                // For a program started by mono or cli, the executable is the first argument that
                // differs from the runner and does not start with '-'. For example "mono --debug
                // Agent.exe" gives Agent.exe.
                if (runner.StartsWith("mono", StringComparison.Ordinal) || runner.Equals("cli"))
                {
                    exe = Array.Find(args, a => a != args[0] && !a.StartsWith("-"));
                    if (exe == null) continue;
                }
                if (string.Equals(Path.GetFileNameWithoutExtension(exe), want, StringComparison.OrdinalIgnoreCase))
                {
                    // The process may have ended after /proc was listed. GetProcessById then
                    // throws ArgumentException and that process is dropped.
                    try { found.Add(Process.GetProcessById(pid)); }
                    catch (ArgumentException) { }
                }
            }
            return found;
        }

        public static bool isProcess(string name)
        {
            // The current process is excluded, so this is true only when another instance runs.
            return FindProcess(name).Count > 0;
        }

        public static void KillProcess(string name)
        {
            foreach (Process p in FindProcess(name))
            {
                try
                {
                    // Each process is killed and logged on its own, so one failure does not stop
                    // the rest.
                    p.Kill();
                    VanMod.call_agent_log_print_rtn(StringFormat("KillProcess {0} [{1}]", name, p.Id), readLogType.STAT);
                }
                catch (Exception ex)
                {
                    VanMod.call_agent_log_print_rtn(StringFormat("KillProcess {0} : {1}", name, ex.Message), readLogType.ECEP);
                }
            }
        }

        /// <summary>Windows 는 관리자 그룹, 그 외(Mono)는 root(유효 uid 0)</summary>
        public static bool IsAdministrator()
        {
            if (!IsUnix)
            {
                // On Windows this checks membership of the built-in Administrators role for the
                // current identity.
                return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            }
            foreach (string line in File.ReadAllLines("/proc/self/status"))
            {
                if (line.StartsWith("Uid:"))
                {
                    // The Uid line holds real, effective, saved and filesystem ids. After the
                    // split, index 2 is the effective uid, e.g. "Uid: 1000 0 0 0" returns true. If
                    // /proc/self/status cannot be read, the exception goes to the caller.
                    return line.Split(new[] { '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries)[2] == "0";
                }
            }
            return false;
        }

        /// <summary>
        /// 실행 파일의 SHA-256 을 빌드가 옆에 쓴 "실행파일명.sha256"(16진수, 첫 단어)과 비교.
        /// 0 : 일치, 1 : 체크섬 파일 없음, 2 : 불일치, 3 : 읽기 오류
        /// </summary>
        public static int VerifyCheckSum()
        {
            try
            {
                string exe = Assembly.GetExecutingAssembly().Location;
                string sumFile = exe + ".sha256";
                if (!File.Exists(sumFile)) return 1;
                // Only the first token counts, so a file holding a hash followed by a file name
                // still works.
                string expect = File.ReadAllText(sumFile).Trim().Split(' ', '\t', '\r', '\n')[0];
                string actual;
                using (SHA256 sha = SHA256.Create())
                using (FileStream fs = File.OpenRead(exe))
                {
                    // BitConverter gives "AB-CD-…" in upper case. The dashes are removed, and the
                    // comparison ignores case, so a lowercase hash file also matches.
                    actual = BitConverter.ToString(sha.ComputeHash(fs)).Replace("-", "");
                }
                return string.Equals(expect, actual, StringComparison.OrdinalIgnoreCase) ? 0 : 2;
            }
            catch (Exception ex)
            {
                VanMod.call_agent_log_print_rtn(StringFormat("VerifyCheckSum : {0}", ex.Message), readLogType.ECEP);
                // Any exception, such as an unreadable exe or sum file, is logged and reported as
                // 3.
                return 3;
            }
        }

        /// <summary>업데이트 프로그램(DRAVEZA-TMS.exe) 실행. bWaitExit 이면 끝날 때까지 기다린다.</summary>
        public static bool CallTMS(bool bWaitExit)
        {
            // The update program is looked for next to this executable.
            string tms = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "DRAVEZA-TMS.exe");
            if (!File.Exists(tms))
            {
                VanMod.call_agent_log_print_rtn(StringFormat("CallTMS {0} not found", tms), readLogType.FAIL);
                return false;
            }
            try
            {
                // On Unix it runs through mono, with the path quoted so spaces survive as one
                // argument.
                ProcessStartInfo psi = IsUnix ? new ProcessStartInfo("mono", "\"" + tms + "\"") : new ProcessStartInfo(tms);
                psi.UseShellExecute = false;
                psi.WorkingDirectory = Path.GetDirectoryName(tms);
                Process p = Process.Start(psi);
                VanMod.call_agent_log_print_rtn(StringFormat("CallTMS {0} [{1}]", tms, p.Id), readLogType.STAT);
                // Blocks the calling thread until the update program ends, with no message
                // pumping. true only means the program started.
                if (bWaitExit) p.WaitForExit();
                return true;
            }
            catch (Exception ex)
            {
                VanMod.call_agent_log_print_rtn(StringFormat("CallTMS {0} : {1}", tms, ex.Message), readLogType.FAIL);
                return false;
            }
        }

        #endregion

        #region 장치 / 다운로드

        /// <summary>리더기와 서명패드가 같은 포트를 쓰는지</summary>
        public static bool IsReaderPadPortSame()
        {
            int reader = Val(ref ComMod.Instance.gReaderPort);
            // A reader port of 0 or non-numeric text returns false, so two unset ports do not
            // count as shared.
            return reader > 0 && reader == Val(ref ComMod.Instance.gSignPadPort);
        }

        /// <summary>다운로드 응답에서 key(STX + 3자리) 다음 값 : 다음 STX/ETX/NUL 앞까지. 없으면 ""</summary>
        public static string Agent_Download_Split(byte[] buffer, byte[] key)
        {
            // Returns the value after the first place the key occurs. The value ends at STX, 0x03,
            // NUL or the end of the buffer. For example, key STX'001' in STX'001ABC'0x03 gives
            // "ABC". It decodes with KSC directly, without RAW markers.
            for (int i = 0; i + key.Length <= buffer.Length; i++)
            {
                int k = 0;
                while (k < key.Length && buffer[i + k] == key[k]) k++;
                if (k < key.Length) continue;
                int end = i + k;
                while (end < buffer.Length && buffer[end] != STX && buffer[end] != 0x03 && buffer[end] != 0) end++;
                return KSC.GetString(buffer, i + k, end - i - k);
            }
            return "";
        }

        /// <summary>
        /// MVI VAN 정보 한 건 : TID(10) WK(32) RATE(3) SERVICE_COUNT(1) + 서비스별 IP(15) PORT(5) (최대 4, 바이트 단위)
        /// </summary>
        public static void SetMviVanInfo(ref ComMod.MviStoreInfo info, ref string record)
        {
            string tmp;
            // info is replaced by a new instance before parsing, so nothing in the value passed in
            // is kept.
            info = new ComMod.MviStoreInfo(true);
            MidH(ref record, out tmp, 0, 10); info.TID = tmp.Trim();
            MidH(ref record, out tmp, 10, 32); info.WK = tmp.Trim();
            MidH(ref record, out tmp, 42, 3); info.RATE = tmp.Trim();
            // A non-digit count gives 0. The count is also capped at the size of SERVICE_INFO.
            MidH(ref record, out tmp, 45, 1); info.SERVICE_COUNT = Math.Min(Val(tmp), info.SERVICE_INFO.Length);
            for (int i = 0; i < info.SERVICE_COUNT; i++)
            {
                // Each service takes 20 bytes starting at byte 46, so the second service has its
                // IP at 66 and its PORT at 81. A short record gives empty strings for fields past
                // its end.
                MidH(ref record, out tmp, 46 + i * 20, 15); info.SERVICE_INFO[i].IP = tmp.Trim();
                MidH(ref record, out tmp, 61 + i * 20, 5); info.SERVICE_INFO[i].PORT = tmp.Trim();
            }
        }

        #endregion
    }
}
