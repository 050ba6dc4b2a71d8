// Stand-in for the update program DRAVEZA-TMS.exe that Util.CallTMS starts.
// It writes one line to $HOME/KISLOG/DRAVEZA-TMS.log saying that it ran, with its process id and
// arguments, and then stays up doing nothing until it is stopped (killed).
using System;
using System.IO;
using System.Threading;

static class Program
{
    static void Main(string[] args)
    {
        string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "KISLOG");
        Directory.CreateDirectory(dir);
        File.AppendAllText(Path.Combine(dir, "DRAVEZA-TMS.log"), string.Format("{0:yyyy-MM-dd HH:mm:ss} DRAVEZA-TMS.exe started, pid {1}, args [{2}]{3}",
            DateTime.Now, System.Diagnostics.Process.GetCurrentProcess().Id, string.Join(" ", args), Environment.NewLine));
        Thread.Sleep(Timeout.Infinite);
    }
}
