using System;
using System.Diagnostics;
using System.IO;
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
                Assert.NotNull(Ui.Get<PictureBox>(form, "MainpictureBox").Parent);
            }
        }

        [Fact]
        public void StarterOpensTheFilesThatExistAndSkipsTheRest()
        {
            string dir = Path.Combine(Path.GetTempPath(), "starter" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string script = Path.Combine(dir, "open.sh");
            string marker = Path.Combine(dir, "opened");
            File.WriteAllText(script, "#!/bin/sh\necho opened > '" + marker + "'\n");
            Process.Start("chmod", "+x '" + script + "'").WaitForExit();
            Process starter = Process.Start(new ProcessStartInfo("mono", "starter.exe '" + Path.Combine(dir, "missing.sh") + "' '" + script + "'")
            {
                UseShellExecute = false,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            });
            starter.WaitForExit();
            for (int i = 0; i < 50 && !File.Exists(marker); i++)
            {
                System.Threading.Thread.Sleep(100);
            }
            Assert.Equal(0, starter.ExitCode);
            Assert.True(File.Exists(marker));
        }
    }
}
