// Stand-in for the companion program DRAVEZA-NAGTM.exe that the agent starts at load (AutoStart 1) and stops on exit.
// It writes one line to $HOME/KISLOG/DRAVEZA-NAGTM.log saying that it ran, with its process id and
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
        File.AppendAllText(Path.Combine(dir, "DRAVEZA-NAGTM.log"), string.Format("{0:yyyy-MM-dd HH:mm:ss} DRAVEZA-NAGTM.exe started, pid {1}, args [{2}]{3}",
            DateTime.Now, System.Diagnostics.Process.GetCurrentProcess().Id, string.Join(" ", args), Environment.NewLine));
        Thread.Sleep(Timeout.Infinite);
    }
}
