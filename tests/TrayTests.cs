/*
 * Drives the agent's tray menu end to end under X: each test starts trayer, then the agent, then
 * uses xdotool to open the menu, pick an item with the keys and click inside the window it opens.
 * It checks the results in the agent's log, its ini files and the processes it starts or stops.
 * Menu and Click wait a fixed time after their input for the screen to catch up. WaitFor polls for
 * the outcome, and Pid reads the process id a companion logged. Each test kills trayer in its
 * finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace GalvaRel.Tests
{
    /// <summary>The tray menu's items, clicked as a user does: a system tray (trayer) holds the agent's icon, xdotool
    /// right-clicks it, picks the item with the arrow keys and clicks in the window the item opens.</summary>
    public class TrayTests
    {
        /// <summary>Starts trayer at the bottom left of the 1280x1024 test screen; the agent must start after it.</summary>
        static Process StartTray()
        {
            // The one-second pause gives trayer time to map its window before the agent puts its
            // icon in it.
            var tray = Process.Start(new ProcessStartInfo("trayer", "--edge bottom --align left") { UseShellExecute = false });
            Thread.Sleep(1000);
            return tray;
        }

        /// <summary>Right-clicks the icon (the tray's first) and presses the keys in its menu.</summary>
        static void Menu(string keys)
        {
            // This point lies in the tray's first slot at the bottom left of the 1280x1024 screen,
            // where the agent's icon sits.
            AgentRun.Xdotool("mousemove 13 1011 click 3");
            Thread.Sleep(1000);
            AgentRun.Xdotool("key " + keys);
            Thread.Sleep(1000);
        }

        /// <summary>Clicks a point of the named window given in its designed client size (Mono scales its height to the font).</summary>
        static void Click(string window, int designedHeight, int x, int y)
        {
            // The --sync flag makes xdotool wait until the named window exists, so a click never
            // races the window's opening.
            string geometry = AgentRun.Xdotool("search --sync --name " + window + " getwindowgeometry --shell");
            string id = Regex.Match(geometry, @"WINDOW=(\d+)").Groups[1].Value;
            // Only y is scaled, because only the height follows the font. For example, a real
            // height of 459 against the designed 418 gives a scale of about 1.098, so y 127
            // becomes 139.
            double scale = int.Parse(Regex.Match(geometry, @"HEIGHT=(\d+)").Groups[1].Value) / (double)designedHeight;
            AgentRun.Xdotool(string.Format("mousemove --window {0} {1} {2} click 1", id, x, (int)(y * scale)));
            Thread.Sleep(300);
        }

        /// <summary>
        /// Calls done at once and then every 300 ms until it returns true or the given seconds
        /// pass. It returns false on timeout so the caller's Assert reports it.
        /// </summary>
        static bool WaitFor(Func<bool> done, int seconds = 30)
        {
            for (var until = DateTime.Now.AddSeconds(seconds); DateTime.Now < until; Thread.Sleep(300))
                if (done()) return true;
            return false;
        }

        /// <summary>The process id that a companion stand-in wrote to its log when it started.</summary>
        static int Pid(AgentRun agent, string name)
        {
            string log = Path.Combine(agent.Home, "KISLOG", name + ".log");
            Assert.True(WaitFor(() => File.Exists(log)), name + " did not start");
            // The last match is taken, so a log that holds several starts yields the latest pid. A
            // log with no match makes Last throw.
            return int.Parse(Regex.Matches(File.ReadAllText(log), @"pid (\d+)").Cast<Match>().Last().Groups[1].Value);
        }

        [Fact]
        public void TestPaymentPaysThroughTheAgentAndAnEmptyAmountShowsTheRefusal()
        {
            var tray = StartTray();
            try
            {
                using (var agent = new AgentRun(settings: "CommerInfo/CERT_YN=Y").Start())
                {
                    Menu("Down Return");
                    Click("frmPayment", 418, 235, 127);
                    // With the amount field focused by the click above, this types the amount
                    // 1004, and the next click sends it.
                    AgentRun.Xdotool("type 1004");
                    Click("frmPayment", 418, 175, 394);
                    Assert.True(WaitFor(() => agent.Log().Contains("응답코드 : 0000")), agent.Log());

                    Click("frmPayment", 418, 235, 127);
                    // End and four BackSpaces erase the four digits of 1004, which leaves the
                    // amount empty for the refused second payment.
                    AgentRun.Xdotool("key End BackSpace BackSpace BackSpace BackSpace");
                    Click("frmPayment", 418, 175, 394);
                    Assert.True(WaitFor(() => agent.Log().Contains("응답코드 : 6103")), agent.Log());
                }
            }
            finally { tray.Kill(); }
        }

        [Fact]
        public void MviWindowSavesAChangedRate()
        {
            var tray = StartTray();
            try
            {
                using (var agent = new AgentRun(settings: new[] { "MVI/MVI_YN=Y", "MVI/AUTO_INFODOWN=N" }))
                {
                    string mvi = Path.Combine(agent.InfoDir, "MVIInfo.ini");
                    // The rate is written before Start so that the agent reads 030 when it loads.
                    Util.SetIniValue("DRAVEZA", "RATE", "030", mvi);
                    agent.Start();
                    Menu("Up Up Up Up Return");
                    Click("frmMVIInfo", 392, 170, 125);
                    // Three BackSpaces clear the three digits of 030 before 045 is typed.
                    AgentRun.Xdotool("key End BackSpace BackSpace BackSpace");
                    AgentRun.Xdotool("type 045");
                    Click("frmMVIInfo", 392, 175, 368);
                    Assert.True(WaitFor(() => Util.GetIniValue("DRAVEZA", "RATE", "", ref mvi) == "045"), File.ReadAllText(mvi));
                }
            }
            finally { tray.Kill(); }
        }

        [Fact]
        public void UpdateStartsTheUpdateProgramAndExitStopsTheCompanionAndCloses()
        {
            var tray = StartTray();
            try
            {
                using (var agent = new AgentRun(settings: "CommerInfo/AutoStart=1").Start())
                {
                    // This waits until the companion started by AutoStart=1 has logged, so the
                    // menu acts on a running companion.
                    Pid(agent, "DRAVEZA-NAGTM");
                    Menu("Up Up Return");
                    // Return answers whatever the menu item opened.
                    AgentRun.Xdotool("key Return");
                    Pid(agent, "DRAVEZA-TMS");
                    Assert.True(WaitFor(() => !Util.isProcess("DRAVEZA-NAGTM.exe")));

                    // The companion is started again by hand so that the exit path has one to
                    // stop.
                    using (var again = Process.Start(agent.StartInfo("DRAVEZA-NAGTM.exe")))
                    {
                        Thread.Sleep(1000);
                        Menu("Up Return");
                        AgentRun.Xdotool("key Return");
                        Assert.True(again.WaitForExit(10000));
                        Assert.True(agent.WaitForExit(10));
                    }
                }
            }
            finally
            {
                tray.Kill();
                // These kill anything the test left running, so a failed test does not leave these
                // processes behind for later runs.
                Util.KillProcess("DRAVEZA-NAGTM.exe");
                Util.KillProcess("DRAVEZA-TMS.exe");
            }
        }
    }
}
