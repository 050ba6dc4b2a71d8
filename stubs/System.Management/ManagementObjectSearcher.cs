// Stand-in for System.Management's WMI query (Mono's throws NotImplementedException).
// Answers only what DravezaAgent.findProc asks: "select * from win32_process where name='X'",
// by looking for a running program named X in /proc (a managed X.exe under Mono runs as a
// mono process whose command line holds X.exe, so the command line's exe name counts too).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher : Component
    {
        private readonly string scope;
        private readonly string query;

        public ManagementObjectSearcher(string scope, string queryString)
        {
            this.scope = scope;
            this.query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            Match m = Regex.Match(query ?? "", @"^\s*select\s+\*\s+from\s+win32_process\s+where\s+name\s*=\s*'((?:\\.|[^'\\])*)'\s*$", RegexOptions.IgnoreCase);
            if (!string.Equals(scope, @"root\CIMV2", StringComparison.OrdinalIgnoreCase) || !m.Success)
                throw new ManagementException("Invalid query: " + query);
            string name = Regex.Replace(m.Groups[1].Value, @"\\(.)", "$1");

            var found = new List<ManagementBaseObject>();
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                if (!int.TryParse(Path.GetFileName(dir), out int pid)) continue;
                string[] args;
                string comm;
                try
                {
                    args = File.ReadAllText(Path.Combine(dir, "cmdline")).Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
                    comm = File.ReadAllText(Path.Combine(dir, "comm")).Trim();
                }
                catch (IOException) { continue; }          // the process ended meanwhile
                catch (UnauthorizedAccessException) { continue; }

                var names = new List<string> { comm };
                if (args.Length > 0) names.Add(Path.GetFileName(args[0]));
                string exe = Array.Find(args, a => a.EndsWith(".exe", StringComparison.OrdinalIgnoreCase));
                if (exe != null) names.Add(Path.GetFileName(exe));
                if (names.Exists(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase)))
                    found.Add(new ManagementBaseObject(pid));
            }
            return new ManagementObjectCollection(found);
        }
    }

    /// <summary>One Win32_Process row found by the query.</summary>
    public class ManagementBaseObject
    {
        internal readonly int ProcessId;

        internal ManagementBaseObject(int processId)
        {
            ProcessId = processId;
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementBaseObject> items;

        internal ManagementObjectCollection(List<ManagementBaseObject> items)
        {
            this.items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message) { }
    }
}
