/*
 * Exercises the editor's game export paths and reads back what they write. Read parses GameData.d
 * byte by byte, checking the optional outer wrapper, the CRC and every length-prefixed record. It
 * flattens chapters, segments and events into indented lines so one list compares the whole story
 * tree. TwoChapters builds the shared project through the tree menu. Children and
 * StartedProcessExit find and reap the one process a run starts by reading /proc and calling
 * waitpid, which ties those tests to Linux.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;
using AVGTOOL.Dialog;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using Message = AVGTOOL.Entity.Message;

namespace AVGTOOL.Tests
{
    /// <summary>Running the game and publishing it: GameData.d, the runtime, the PC, Android and PSV outputs.</summary>
    public class RunPublishTest
    {
        /// <summary>GameData.d read back: the five header ints, the 37 settings, one entry per story, page and event.</summary>
        private sealed class GameData
        {
            /// <summary>
            /// Head holds the five ints after the magic, and Settings the first record's 37 fields,
            /// with int fields stored as decimal text. Tree holds one indented line per story, page
            /// and event in file order.
            /// </summary>
            public readonly int[] Head = new int[5];
            public readonly string[] Settings = new string[37];
            public readonly List<string> Tree = new List<string>();
        }

        /// <summary>
        /// Settings indices stored as a raw Int32; every other index is a length-prefixed UTF-8
        /// string.
        /// </summary>
        private static readonly int[] IntSettings = { 8, 9, 10, 11, 12, 14, 15, 16, 19, 20, 21, 24, 25, 26, 27, 28, 30 };

        private static string Str(BinaryReader r)
        {
            // Reads a 4-byte length, then that many bytes as UTF-8, so a length of 0 gives an
            // empty string.
            return Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt32()));
        }

        /// <summary>Reads the file, checking the protection wrapper (when wrapped), CRC and every record length.</summary>
        private static GameData Read(string file, bool wrapped = true)
        {
            byte[] bytes = File.ReadAllBytes(file);
            if (wrapped)
            {
                // The wrapper is a 36-byte header starting with AVGP, and its Int32 at offset 32
                // is the payload length. For a 500-byte file that value must be 464.
                Assert.Equal("AVGP", Encoding.ASCII.GetString(bytes, 0, 4));
                Assert.Equal(bytes.Length - 36, BitConverter.ToInt32(bytes, 32));
                bytes = bytes.Skip(36).ToArray();
            }
            Assert.Equal("AVGDAT", Encoding.ASCII.GetString(bytes, 0, 6));
            // The CRC stored at offset 26 covers everything from offset 30 to the end, so any
            // changed byte in the records fails here.
            byte[] body = bytes.Skip(30).ToArray();
            Crc32 crc = new Crc32();
            crc.CrcAdd(body, body.Length);
            Assert.Equal(crc.CrcGet(), BitConverter.ToUInt32(bytes, 26));

            GameData data = new GameData();
            BinaryReader r = new BinaryReader(new MemoryStream(bytes));
            // C# evaluates left to right, so the length is read first and Position is taken after
            // it. A length of 100 read at offset 30 ends the record at 34 + 100 = 134.
            Func<long> record = () => r.ReadInt32() + r.BaseStream.Position;
            r.BaseStream.Position = 6;
            for (int i = 0; i < 5; i++)
            {
                data.Head[i] = r.ReadInt32();
            }
            // Offsets 26 to 29 hold the CRC, so the first record begins at 30.
            r.BaseStream.Position = 30;
            long end = record();
            for (int i = 0; i < 37; i++)
            {
                data.Settings[i] = IntSettings.Contains(i) ? r.ReadInt32().ToString() : Str(r);
            }
            // Ending exactly at the record end shows the settings record holds 37 fields of the
            // expected kinds, no more and no fewer.
            Assert.Equal(end, r.BaseStream.Position);
            // The story count is a bare Int32 outside any record. Each story, page and event is a
            // record whose end is checked after its contents are read.
            for (int stories = r.ReadInt32(); stories > 0; stories--)
            {
                long storyEnd = record();
                data.Tree.Add(Str(r));
                for (int pages = r.ReadInt32(); pages > 0; pages--)
                {
                    long pageEnd = record();
                    data.Tree.Add("  " + Str(r));
                    for (int lines = r.ReadInt32(); lines > 0; lines--)
                    {
                        long lineEnd = record();
                        // Only the speaker and text are kept; the other fields are read just to
                        // step past them in stored order.
                        r.ReadInt32();
                        data.Tree.Add("    " + Str(r) + ": " + Str(r));
                        Str(r);
                        for (int k = 0; k < 3; k++)
                        {
                            r.ReadInt32();
                            Str(r);
                        }
                        for (int k = 0; k < 3; k++)
                        {
                            Str(r);
                        }
                        r.ReadInt32();
                        Str(r);
                        r.ReadInt32();
                        Str(r);
                        // The event record closes with sixteen Int32 values, skipped as 64 bytes.
                        r.BaseStream.Position += 16 * 4;
                        Assert.Equal(lineEnd, r.BaseStream.Position);
                    }
                    Assert.Equal(pageEnd, r.BaseStream.Position);
                }
                Assert.Equal(storyEnd, r.BaseStream.Position);
            }
            // The last story must end exactly at the end of the data, so trailing bytes fail the
            // read.
            Assert.Equal(bytes.Length, r.BaseStream.Position);
            return data;
        }

        /// <summary>
        /// Runs a tree context-menu item on a node. The node is selected and the menu's handler is
        /// called directly. When a name is given, a handler for the NENode dialog is queued to type
        /// it and confirm, all before the item is clicked.
        /// </summary>
        private static void TreeMenu(Editor editor, TreeNode node, string item, string name = null)
        {
            editor.Tree.SelectedNode = node;
            Ui.Call(editor.Form, "TreeMenuStrip_BeginDrag", editor.Form, EventArgs.Empty);
            if (name != null)
            {
                Ui.Expect<NENode>(w => { Ui.Get<TextBox>(w, "textBox1").Text = name; Ui.Get<Button>(w, "button1").PerformClick(); });
            }
            editor.Click(item);
        }

        /// <summary>第1章 (one event with a figure), 第二章 with its first segment and 相遇.</summary>
        private static Editor TwoChapters()
        {
            // The figure is set on the message being edited before the first Add, so only the
            // first event carries figure.png. The publish and PSV tests look for that copied file.
            Editor editor = new Editor();
            editor.Current.sgFigurePic[0] = "figure.png";
            editor.Add("小明", "你好");
            // Each Add after a new node lands in the segment that node opened, as the Chapter2
            // layout below shows.
            TreeMenu(editor, editor.Tree.Nodes[0], "新建", "第二章");
            editor.Add("", "旁白");
            TreeMenu(editor, editor.Tree.Nodes[0].Nodes[1], "新建", "相遇");
            editor.Add("小红", "再见");
            return editor;
        }

        // 新建章节 names the new chapter's page 第1段, as its tree node, and the export uses that name.
        private static readonly string[] Chapter2 = { "第二章", "  第1段", "    : 旁白", "  相遇", "    小红: 再见" };

        [DllImport("libc")]
        private static extern int waitpid(int pid, out int status, int options);

        /// <summary>The processes this test process started (running or exited and not yet waited for).</summary>
        private static int[] Children()
        {
            string self = Process.GetCurrentProcess().Id.ToString();
            List<int> children = new List<int>();
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                int pid;
                if (int.TryParse(Path.GetFileName(dir), out pid))
                {
                    // A process can exit between the directory listing and the read; its
                    // IOException just leaves it out.
                    try
                    {
                        string stat = File.ReadAllText(dir + "/stat");
                        // The name inside the parentheses may hold spaces or parentheses, so the
                        // fields are split after the last ')'. Index 0 is then the state and index
                        // 1 the parent pid.
                        if (stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1] == self)
                        {
                            children.Add(pid);
                        }
                    }
                    catch (IOException)
                    {
                    }
                }
            }
            return children.ToArray();
        }

        /// <summary>Runs the job and returns the exit code of the one process it started.</summary>
        private static int StartedProcessExit(Action job)
        {
            int[] before = Children();
            job();
            // Exited children not yet reaped keep their /proc entries, so the child is found even
            // if it ended before this scan. Single fails unless exactly one new child appeared.
            int pid = Children().Except(before).Single();
            int status;
            // waitpid with no options blocks until the child ends and reaps it. Shifting the
            // status right by 8 gives a normal exit's code: an exit with 3 reports 0x300 and
            // yields 3.
            Assert.Equal(pid, waitpid(pid, out status, 0));
            return status >> 8;
        }

        [Fact]
        public void ExportsReadBackToTheStoryTree()
        {
            using (Editor editor = TwoChapters())
            {
                // With these arguments writeBinary exports every chapter, as the tree assertion
                // shows.
                editor.Call("writeBinary", 0, 0, "");
                GameData all = Read(editor.Dir + "/GameData.d");
                // Only the last header value differs between this full export and the
                // single-chapter run below, going from 0 to 1.
                Assert.Equal(new[] { 10, 0, 800, 600, 0 }, all.Head);
                Assert.Equal("测试游戏", all.Settings[29]);
                Assert.Equal(new[] { "第1章", "  第1段", "    小明: 你好" }.Concat(Chapter2), all.Tree);
                // The full export fills setting 31 with a fixed notice; the chapter-only run below
                // leaves it empty.
                Assert.StartsWith("您误删除AVG游戏作者内容", all.Settings[31]);

                // Picking index 1 in the first list and confirming with button1 runs the second
                // chapter alone.
                Ui.Expect<Storytest>(w => { Ui.Get<ListBox>(w, "listBox1").SelectedIndex = 1; Ui.Get<Button>(w, "button1").PerformClick(); });
                editor.Click("toolStripButton4");
                GameData story = Read(editor.Dir + "/GameData.d");
                Assert.Equal(new[] { 10, 0, 800, 600, 1 }, story.Head);
                Assert.Equal(Chapter2, story.Tree);
                Assert.Equal("", story.Settings[31]);

                // With button2, the second list's pick narrows the run to one segment of that
                // chapter.
                Ui.Expect<Storytest>(w =>
                {
                    Ui.Get<ListBox>(w, "listBox1").SelectedIndex = 1;
                    Ui.Get<ListBox>(w, "listBox2").SelectedIndex = 1;
                    Ui.Get<Button>(w, "button2").PerformClick();
                });
                editor.Click("toolStripButton4");
                Assert.Equal(new[] { "第二章", "  相遇", "    小红: 再见" }, Read(editor.Dir + "/GameData.d").Tree);
                Assert.Empty(Ui.Messages);
            }
        }

        [Fact]
        public void RunWritesTheDataAndStartsTheRuntimeInTheProjectFolder()
        {
            // The working directory is saved and put back at the end, so later tests resolve
            // relative paths from where they began.
            string cwd = Environment.CurrentDirectory;
            using (Editor editor = TwoChapters())
            {
                // The runtime stand-in exits with 0 only when it has read a sound GameData.d in its folder.
                Assert.Equal(0, StartedProcessExit(() => editor.Click("toolStripStartButton")));
                Assert.Equal(new[] { "第1章", "  第1段", "    小明: 你好" }.Concat(Chapter2), Read(editor.Dir + "/GameData.d").Tree);
                // The project's runtime is started by hand in the project folder to show it reads
                // the written data and prints the title, events and story names.
                Process runtime = Process.Start(new ProcessStartInfo("mono", "AvgSim.r32")
                {
                    WorkingDirectory = editor.Dir,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    StandardOutputEncoding = Encoding.UTF8
                });
                // Output is read to the end before waiting, so a full pipe buffer cannot block the
                // runtime.
                string output = runtime.StandardOutput.ReadToEnd();
                runtime.WaitForExit();
                Assert.Contains("title: 测试游戏", output);
                Assert.Contains("    小明: 你好", output);
                Assert.Contains("story: 第二章", output);

                // 运行当前章节 with a segment of 第二章 selected runs that chapter alone.
                editor.Tree.SelectedNode = editor.Tree.Nodes[0].Nodes[1].Nodes[1];
                Assert.Equal(0, StartedProcessExit(() => editor.Click("运行当前章节ToolStripMenuItem")));
                Assert.Equal(Chapter2, Read(editor.Dir + "/GameData.d").Tree);

                // The tree menu on a segment runs that segment: its page id is found in its chapter.
                Assert.Equal(0, StartedProcessExit(() => TreeMenu(editor, editor.Tree.Nodes[0].Nodes[1].Nodes[1], "测试ToolStripMenuItem")));
                Assert.Equal(new[] { "第二章", "  相遇", "    小红: 再见" }, Read(editor.Dir + "/GameData.d").Tree);
                Assert.Empty(Ui.Messages);
            }
            Environment.CurrentDirectory = cwd;
        }

        [Fact]
        public void AndroidExportCarriesTheProjectMessagesOnlyInDebug()
        {
            using (Editor editor = TwoChapters())
            {
                // The output folder sits next to the project folder, inside the test's own
                // temporary folder.
                string folder = Path.Combine(Path.GetDirectoryName(editor.Dir), "android");
                Directory.CreateDirectory(folder);
                string[] messages = { "作者甲", "a@b.c", "12345", "13800000000", "恋爱", "说明" };
                // projectMsg is the form's public array; its six entries are what mode 1 copies
                // into settings 31 to 36.
                messages.CopyTo(editor.Form.projectMsg, 0);
                editor.Form.writePSVAndroid(folder, 1);
                // This export has no AVGP wrapper, so Read starts at the AVGDAT magic.
                GameData data = Read(folder + "/GameData.d", false);
                Assert.Equal(new[] { 10, 0, 800, 600, 1 }, data.Head);
                Assert.Equal(messages, data.Settings.Skip(31));
                Assert.Equal(new[] { "第1章", "  第1段", "    小明: 你好" }.Concat(Chapter2), data.Tree);

                // Mode 0 sets the last header value to 0 and leaves all six message settings
                // empty.
                editor.Form.writePSVAndroid(folder, 0);
                data = Read(folder + "/GameData.d", false);
                Assert.Equal(0, data.Head[4]);
                Assert.All(data.Settings.Skip(31), s => Assert.Equal("", s));
            }
        }

        [Fact]
        public void PublishFillsTheAuthorAndCopiesTheGame()
        {
            using (Editor editor = TwoChapters())
            {
                string target = Path.Combine(Path.GetDirectoryName(editor.Dir), "发布");
                string type = null;
                // The handler confirms twice. The first time the target folder is empty, which is
                // refused with a message and leaves the dialog open; the second time it holds the
                // real target.
                Ui.Expect<GameOutPut>(w =>
                {
                    GameOutPut_PC pc = Ui.Get<GameOutPut_PC>(w, "gameOutPut_PC1");
                    pc.textBox1.Text = "作者甲";
                    pc.textBox2.Text = "a@b.c";
                    pc.textBox3.Text = "12345";
                    pc.textBox5.Text = "13800000000";
                    pc.comboBox1.SelectedIndex = 1;
                    // The type is read from the combo box, not written out, so the check below
                    // follows whatever item 1 is.
                    type = pc.comboBox1.Text;
                    pc.richTextBox1.Text = "说明";
                    pc.textBox4.Text = "";
                    Ui.Get<Button>(w, "button1").PerformClick();
                    pc.textBox4.Text = target;
                    Ui.Get<Button>(w, "button1").PerformClick();
                });
                editor.Click("游戏发布ToolStripMenuItem");
                Assert.Equal("请选择目标文件夹", Ui.Messages[0]);
                Assert.StartsWith("发布完毕，共 ", Ui.Messages[1]);
                GameData data = Read(target + "/GameData.d");
                Assert.Equal(1, data.Head[4]);
                // Settings 31 to 36 carry the author fields in dialog order, with the chosen type
                // fifth.
                Assert.Equal(new[] { "作者甲", "a@b.c", "12345", "13800000000", type, "说明" }, data.Settings.Skip(31));
                Assert.Equal(new[] { "第1章", "  第1段", "    小明: 你好" }.Concat(Chapter2), data.Tree);
                foreach (string file in new[] { "AvgSim.r32", "Game.ini", "Graphics/Figure/figure.png", "Graphics/Buttons/start_1.png", "Audio/BGM/title.wav" })
                {
                    Assert.True(File.Exists(Path.Combine(target, file)), file);
                }

                // The author is kept for the next publish; publishing into the project folder copies nothing.
                string author = null;
                // The second handler only reads the author box and confirms, leaving the target
                // box as the dialog fills it.
                Ui.Expect<GameOutPut>(w =>
                {
                    GameOutPut_PC pc = Ui.Get<GameOutPut_PC>(w, "gameOutPut_PC1");
                    author = pc.textBox1.Text;
                    Ui.Get<Button>(w, "button1").PerformClick();
                });
                editor.Click("游戏发布ToolStripMenuItem");
                Assert.Equal("作者甲", author);
                // The third message overall; this publish reports no file count.
                Assert.Equal("发布完毕", Ui.Messages[2]);
                Assert.Equal("作者甲", Read(editor.Dir + "/GameData.d").Settings[31]);
            }
        }

        /// <summary>
        /// A page is an array of commands, each an object[] with the code at index 0 and the
        /// argument array at index 2. First throws when no command has the code.
        /// </summary>
        private static object[] Command(object[] page, int code)
        {
            return (object[])page.Cast<object[]>().First(c => (int)c[0] == code)[2];
        }

        [Fact]
        public void PsvPackCopiesTheNamedFilesAndEmitsTheirCommands()
        {
            using (Editor editor = TwoChapters())
            {
                // The first event of the first page is edited in place, so the export sees the
                // change without Add.
                Message first = editor.Form.listPage[0].List[0];
                first.sgBGM = "title.wav";
                first.sgText = "你好\\c[255,0,16]红";
                editor.Click("PSVSetup");
                // Both messages, in this order, show that the pack and the data save each
                // succeeded.
                Assert.Equal(new[] { "游戏文件打包完毕！", "游戏数据保存完毕！" }, Ui.Messages);
                string psm = Path.Combine(editor.Dir, "PSM");
                foreach (string file in new[] { "Graphics/Figure/figure.png", "Audio/BGM/title.wav", "Graphics/System/title.png", "Graphics/Buttons/exit_2.png" })
                {
                    Assert.True(File.Exists(Path.Combine(psm, file)), file);
                }
                Libwhisper.Interchange.File.GameData data;
                using (FileStream stream = File.OpenRead(Path.Combine(psm, "GameData.psm")))
                {
                    data = (Libwhisper.Interchange.File.GameData)new BinaryFormatter().Deserialize(stream);
                }
                Assert.Equal("测试游戏", data.gameTitle);
                Assert.Equal(2, data.storyData.Length);
                // storyData holds one array per chapter, each an array of pages; this takes the
                // first page of the first chapter.
                object[] page = (object[])((object[])data.storyData[0])[0];
                // Each asserted command code carries a value set up for the first event: the
                // figure path, the music path, then the speaker and text.
                Assert.Equal("Graphics/Figure/figure.png", Command(page, 1011)[0]);
                Assert.Equal("Audio/BGM/title.wav", Command(page, 1021)[0]);
                Assert.Equal("小明", Command(page, 1051)[0]);
                // Colour tags are rewritten in hex, each decimal part as two digits: 255, 0 and 16
                // become ff, 00 and 10.
                Assert.Equal("你好\\c[ff0010]红", Command(page, 1051)[1]);
                // The second chapter has two pages, 第1段 and 相遇.
                Assert.Equal(2, ((object[])data.storyData[1]).Length);

                // A picture missing from the project is reported, and the data is saved all the same.
                Ui.Messages.Clear();
                first.sgFigurePic[1] = "missing.png";
                editor.Click("PSVSetup");
                // Files are checked under their project paths, so the missing figure is named with
                // its Graphics/Figure prefix.
                Assert.Equal(new[] { "游戏文件打包失败，找不到：Graphics/Figure/missing.png", "游戏数据保存完毕！" }, Ui.Messages);

                // Text that ends in a backslash, or right after a colour tag's "\c[", is exported too.
                foreach (string[] text in new[] { new[] { "门\\", "门\\" }, new[] { "门\\c[", "门c[" } })
                {
                    first.sgText = text[0];
                    editor.Click("PSVSetup");
                    using (FileStream stream = File.OpenRead(Path.Combine(psm, "GameData.psm")))
                    {
                        data = (Libwhisper.Interchange.File.GameData)new BinaryFormatter().Deserialize(stream);
                    }
                    Assert.Equal(text[1], Command((object[])((object[])data.storyData[0])[0], 1051)[1]);
                }
            }
        }

        [Fact]
        public void ZipWithAPasswordEncryptsEachFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), "avgzip-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "a.txt"), "秘密");
            string target = folder + ".zip";
            // The zip class is found by name through reflection, and its static ZipFile1 is called
            // with the folder, the zip path and the password. The test needs it to return true.
            MethodInfo zip = typeof(MainForm).Assembly.GetType("AVGTOOL.Other.zip").GetMethod("ZipFile1");
            Assert.True((bool)zip.Invoke(null, new object[] { folder, target, "pw" }));
            // Reading back with SharpZipLib and the same password checks both the encryption flag
            // and that the text decrypts to what was written.
            using (ZipFile file = new ZipFile(target) { Password = "pw" })
            {
                ZipEntry entry = file.GetEntry("a.txt");
                Assert.True(entry.IsCrypted);
                using (StreamReader reader = new StreamReader(file.GetInputStream(entry)))
                {
                    Assert.Equal("秘密", reader.ReadToEnd());
                }
            }
        }
    }
}
