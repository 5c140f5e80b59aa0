/*
 * Checks the project life cycle through the editor window. Creating a project must lay out its
 * folders and files, and saving then reopening in a second editor must restore chapters and
 * events. An unsaved project must survive a cancelled close, damaged data and saves without
 * ownership must be refused, and a title change must reach the tree and both ini files. Each test
 * builds its own Editor in a separate temporary folder. An Editor built without a project plays
 * the part of a later session.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AVGTOOL.Dialog;
using AVGTOOL.Entity;
using Xunit;

namespace AVGTOOL.Tests
{
    /// <summary>Project life: new, save, open, the save check, the title.</summary>
    public class ProjectTest
    {
        [Fact]
        public void NewProjectMakesTheFolderAndOpensIt()
        {
            using (Editor editor = new Editor())
            {
                foreach (string dir in new[] { "Data", "Save", "Graphics/Figure", "Graphics/Background", "Graphics/System", "Graphics/Buttons", "Audio/BGM", "Audio/SE" })
                {
                    // The folder name is passed as the assertion message, so a failure tells which
                    // folder is missing.
                    Assert.True(Directory.Exists(Path.Combine(editor.Dir, dir)), dir);
                }
                Assert.Contains("Title=测试游戏", File.ReadAllLines(Path.Combine(editor.Dir, "AvgMaker.ini")));
                Assert.StartsWith("fileVersion", File.ReadAllText(Path.Combine(editor.Dir, "avgEditor.avgmaker")));
                Assert.Equal(MainForm.versionNum, File.ReadAllText(Path.Combine(editor.Dir, "Data/Scripts.infs")));
                Assert.True(File.Exists(Path.Combine(editor.Dir, "Data/project.avgdata")));
                Assert.True(File.Exists(Path.Combine(editor.Dir, "AvgSim.r32")));
                Assert.True(File.Exists(Path.Combine(editor.Dir, "Graphics/Buttons/start_1.png")));
                Assert.True(editor.Form.splitContainerMain.Visible);
                Assert.Equal("测试游戏", editor.Tree.Nodes[0].Text);
                Assert.Equal("第1段", editor.Tree.SelectedNode.Text);
                // A project made by the editor ends up both owned and free, even though Editor
                // cleared both flags before building it.
                Assert.True(MainForm.bOwnProject && MainForm.bFreeProject);
            }
        }

        [Fact]
        public void SaveThenOpenKeepsChaptersSegmentsAndEvents()
        {
            using (Editor editor = new Editor())
            {
                // The backslash is escaped in the C# literal, so the event text holds a backslash
                // followed by n. The reopened text must keep those two characters.
                editor.Add("小明", "你好\\n世界");
                editor.Add("", "旁白");
                // the autosave timer saves through the same path as 保存
                editor.Call("timer1_Tick", editor.Form, System.EventArgs.Empty);
                string project = editor.Dir + "/avgEditor.avgmaker";

                using (Editor second = new Editor(false))
                {
                    second.Call("openTheObj", project);
                    // No message means the open ran without any warning or error dialog.
                    Assert.Empty(Ui.Messages);
                    Assert.Equal("测试游戏", second.Tree.Nodes[0].Text);
                    Assert.Equal("第1章", second.Tree.Nodes[0].Nodes[0].Text);
                    Assert.Equal(new[] { "小明", "" }, second.Events.Select(m => m.Name));
                    Assert.Equal("你好\\n世界", second.Events[0].sgText);
                    // One row panel per loaded event.
                    Assert.Equal(2, second.Rows.Count);
                }
            }
        }

        [Fact]
        public void CancellingTheCloseKeepsTheOpenProject()
        {
            using (Editor editor = new Editor())
            {
                editor.Add("小明", "未保存");
                // 新建 asks twice for an unsaved project: go on, then cancel the close
                Ui.MessageAnswers.Enqueue(DialogResult.OK);
                Ui.MessageAnswers.Enqueue(DialogResult.Cancel);
                editor.Form.newObj();
                Ui.Pump();
                // Both queued answers were used, one question per answer.
                Assert.Equal(2, Ui.Messages.Count);
                Assert.True(editor.Form.splitContainerMain.Visible);
                Assert.Single(editor.Tree.Nodes);
                // The event added before the attempt is still there, so nothing was cleared.
                Assert.Equal(new[] { "小明" }, editor.Events.Select(m => m.Name));
            }
        }

        [Fact]
        public void DamagedProjectDataIsRefused()
        {
            using (Editor editor = new Editor())
            {
                string data = Path.Combine(editor.Dir, "Data/project.avgdata");
                byte[] bytes = File.ReadAllBytes(data);
                // XOR with a nonzero value always changes the byte, so the data ten bytes from the
                // end no longer matches what was written.
                bytes[bytes.Length - 10] ^= 0x55;
                File.WriteAllBytes(data, bytes);
                using (Editor second = new Editor(false))
                {
                    second.Call("openTheObj", editor.Dir + "/avgEditor.avgmaker");
                    Assert.Contains("免费版未成功激活，或数据文件损坏。", Ui.Messages);
                    // The main split stays hidden, as it does when no project is open.
                    Assert.False(second.Form.splitContainerMain.Visible);
                }
            }
        }

        [Fact]
        public void SaveIsRefusedForAProjectNeitherOwnNorFree()
        {
            using (Editor editor = new Editor())
            {
                string data = Path.Combine(editor.Dir, "Data/project.avgdata");
                byte[] before = File.ReadAllBytes(data);
                // Clearing both flags after creation leaves a project that is neither owned nor
                // free.
                MainForm.bOwnProject = false;
                MainForm.bFreeProject = false;
                editor.Add("小明", "不会被保存");
                editor.Call("saveObj");
                // Saving the new event would change the data, so equal bytes show the save never
                // reached the file.
                Assert.Equal(before, File.ReadAllBytes(data));
                Assert.False(File.Exists(Path.Combine(editor.Dir, "Data/deploy.avgdata")));
            }
        }

        [Fact]
        public void TitleChangeReachesTreeAndIniFiles()
        {
            using (Editor editor = new Editor())
            {
                // The handler first confirms an empty title, which is rejected with the one
                // message asserted below. It then enters the new title and confirms again.
                Ui.Expect<chageObj>(w => { Ui.Get<TextBox>(w, "textBox1").Text = ""; Ui.Get<Button>(w, "button1").PerformClick(); Ui.Get<TextBox>(w, "textBox1").Text = "新标题"; Ui.Get<Button>(w, "button1").PerformClick(); });
                editor.Click("更改游戏标题ToolStripMenuItem");
                Assert.Single(Ui.Messages);
                // deploy is static, and index 2 holds the title.
                Assert.Equal("新标题", MainForm.deploy[2]);
                Assert.Equal("新标题", editor.Tree.Nodes[0].Text);
                Assert.Contains("Title=新标题", File.ReadAllLines(Path.Combine(editor.Dir, "AvgMaker.ini")));
                Assert.Contains("Title=新标题", File.ReadAllText(Path.Combine(editor.Dir, "Game.ini")));
            }
        }
    }
}
