// Stand-in for the two companion programs the agent starts: DRAVEZA-NAGTM.exe (started at load when AutoStart is 1,
// stopped on exit) and DRAVEZA-TMS.exe (the update program that Util.CallTMS starts); each project builds it under its name.
// It writes one line to $HOME/KISLOG/<name>.log saying that it ran, with its process id and
// arguments, and then stays up doing nothing until it is stopped (killed).
using System;
using System.IO;
using System.Threading;

static class Program
{
    static void Main(string[] args)
    {
        string name = typeof(Program).Assembly.GetName().Name;
        string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "KISLOG");
        Directory.CreateDirectory(dir);
        File.AppendAllText(Path.Combine(dir, name + ".log"), string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}.exe started, pid {2}, args [{3}]{4}",
            DateTime.Now, name, System.Diagnostics.Process.GetCurrentProcess().Id, string.Join(" ", args), Environment.NewLine));
        Thread.Sleep(Timeout.Infinite);
    }
}
