/*
 * Checks two start-up paths. A bare main window must show with no project open. The starter
 * program, launched under mono, must hand each existing file on its command line to the desktop
 * opener and skip the missing one.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AVGTOOL.Tests
{
    public class StartTest
    {
        [Fact]
        public void MainWindowStartsWithNoProjectOpen()
        {
            using (MainForm form = new MainForm())
            {
                form.Show();
                Ui.Pump();
                Assert.False(form.splitContainerMain.Visible);
                foreach (string name in new[] { "保存工程SToolStripMenuItem", "关闭工程ToolStripMenuItem", "游戏发布ToolStripMenuItem", "运行游戏ToolStripMenuItem", "系统设定SToolStripMenuItem" })
                {
                    Assert.False(Ui.Get<ToolStripMenuItem>(form, name).Enabled, name);
                }
                Assert.True(Ui.Get<ToolStripMenuItem>(form, "新建工程NToolStripMenuItem").Enabled);
                Assert.Equal(0, Ui.Get<TreeView>(form, "MaintreeView").Nodes.Count);
                // The picture box must still be placed in the window, even though the split is
                // hidden.
                Assert.NotNull(Ui.Get<PictureBox>(form, "MainpictureBox").Parent);
            }
        }

        [Fact]
        public void StarterOpensTheFilesThatExistAndSkipsTheRest()
        {
            string dir = Path.Combine(Path.GetTempPath(), "starter" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string log = Path.Combine(dir, "xdg-open.log");
            string[] documents = { Path.Combine(dir, "notes.txt"), Path.Combine(dir, "picture.png") };
            foreach (string document in documents)
            {
                File.WriteAllText(document, "");
            }
            // The missing file sits between the two real ones, so the test shows the starter goes
            // on past it rather than stopping.
            ProcessStartInfo info = new ProcessStartInfo("mono", "starter.exe '" + documents[0] + "' '" + Path.Combine(dir, "missing.txt") + "' '" + documents[1] + "'")
            {
                UseShellExecute = false,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            };
            // The desktop's opener is the stand-in, which writes what it was asked to open to the log.
            info.EnvironmentVariables["PATH"] = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/bin")) + ":" + Environment.GetEnvironmentVariable("PATH");
            // The log path is handed over through the environment, where the opener found on PATH
            // reads it.
            info.EnvironmentVariables["XDG_OPEN_LOG"] = log;
            Process starter = Process.Start(info);
            starter.WaitForExit();
            // The opener can still be writing after the starter exits. The log is polled up to 50
            // times at 100 ms, five seconds in all, until it has two lines.
            for (int i = 0; i < 50 && (!File.Exists(log) || File.ReadAllLines(log).Length < 2); i++)
            {
                System.Threading.Thread.Sleep(100);
            }
            Assert.Equal(0, starter.ExitCode);
            // The openers can finish in either order. Sorting on whether a line names the picture
            // puts false first, so notes.txt comes before picture.png, as in documents.
            Assert.Equal(documents.Select(d => "xdg-open: " + d), File.ReadAllLines(log).OrderBy(l => l.Contains("picture")));
        }
    }
}
