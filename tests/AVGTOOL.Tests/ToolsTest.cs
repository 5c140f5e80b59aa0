/*
 * Tests open each tool from its toolbar button or menu item and answer its dialog with handlers
 * that fill fields and press buttons, then check the events, pages, message texts, files on disk
 * and the written GameData.d. The dialog handler is always set up before the click that opens the
 * dialog. NewSegment adds a second segment through the tree menu for the tests that span segments.
 * ExpectFile answers an open-file dialog by reflection, routed through the local generic
 * Expect<T>. Each test builds its own Editor inside a using block, so the project files live under
 * editor.Dir.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using AVGTOOL.Dialog;
using AVGTOOL.Entity;
using Xunit;
using Message = AVGTOOL.Entity.Message;

namespace AVGTOOL.Tests
{
    /// <summary>Tools: batch import, find, replace, system settings, picture and music management.</summary>
    public class ToolsTest
    {
        [Fact]
        public void BatchImportAddsOneEventPerLineWithSpeakerBackgroundAndFigure()
        {
            using (Editor editor = new Editor())
            {
                // The pictures are saved into the project folders before the dialog opens, so
                // 街道.png and 小明.png can be chosen in its combo boxes.
                new Bitmap(4, 4).Save(Path.Combine(editor.Dir, "Graphics/Background/街道.png"));
                new Bitmap(4, 4).Save(Path.Combine(editor.Dir, "Graphics/Figure/小明.png"));
                Ui.Expect<batchProcessing>(w =>
                {
                    // The script mixes full-width and ASCII colons and includes a blank line: the
                    // blank line adds no event, and a line with no colon becomes an event with an
                    // empty speaker name.
                    Ui.Get<TextBox>(w, "textBox1").Text = "小明：你好\r\n\r\n小红:再见\r\n一句旁白";
                    Ui.Get<ComboBox>(w, "comboBox1").SelectedItem = "街道.png";
                    // With radioButton3 checked, button3 fills figureBoxes with one combo box per
                    // speaker; only 小明 gets a picture, which is asserted later at sgFigurePic[2],
                    // while 小红 and the narration line get none.
                    Ui.Get<RadioButton>(w, "radioButton3").Checked = true;
                    Ui.Get<Button>(w, "button3").PerformClick();
                    Ui.Get<Dictionary<string, ComboBox>>(w, "figureBoxes")["小明"].SelectedItem = "小明.png";
                    Ui.Get<Button>(w, "button1").PerformClick();
                });
                editor.Click("toolStripButton3");

                Assert.Empty(Ui.Messages);
                Assert.Equal(new[] { "小明", "小红", "" }, editor.Events.Select(m => m.Name));
                Assert.Equal(new[] { "你好", "再见", "一句旁白" }, editor.Events.Select(m => m.sgText));
                Assert.All(editor.Events, m => Assert.Equal("街道.png", m.sgBackgroundPic[1]));
                Assert.Equal(new[] { "小明.png", "", "" }, editor.Events.Select(m => m.sgFigurePic[2]));
                Assert.Equal(3, editor.Form.listPage[editor.Page].List.Count);
                Assert.Equal(3, editor.Rows.Count);
            }
        }

        [Fact]
        public void BatchImportStopsAt450EventsAndRefusesAnEmptyScript()
        {
            using (Editor editor = new Editor())
            {
                Ui.Expect<batchProcessing>(w =>
                {
                    // With an empty script, button1 is refused with a message and button2 then
                    // closes the dialog, leaving the event list untouched.
                    Ui.Get<Button>(w, "button1").PerformClick();
                    Ui.Get<Button>(w, "button2").PerformClick();
                });
                editor.Click("toolStripButton3");
                Assert.Equal(new[] { "请输入剧本内容" }, Ui.Messages);
                Assert.Empty(editor.Events);

                Ui.Messages.Clear();
                // 448 events are already present, so of the four script lines only 一 and 二 fit
                // under the 450 limit; the import then stops with one message and the page list
                // holds the same 450 events.
                Ui.Set(editor.Form, "listEvent", Enumerable.Range(0, 448).Select(i => new Message { sgText = "旧" + i }).ToList());
                Ui.Expect<batchProcessing>(w =>
                {
                    Ui.Get<TextBox>(w, "textBox1").Text = "甲：一\n乙：二\n丙：三\n丁：四";
                    Ui.Get<Button>(w, "button1").PerformClick();
                });
                editor.Click("toolStripButton3");

                Assert.Equal(450, editor.Events.Count);
                Assert.Equal(new[] { "一", "二" }, editor.Events.Skip(448).Select(m => m.sgText));
                Assert.Equal(new[] { "单个剧情段信息不能超过450条，请新建剧情段继续操作" }, Ui.Messages);
                Assert.Equal(450, editor.Form.listPage[editor.Page].List.Count);
            }
        }

        [Fact]
        public void CancelledBatchImportKeepsTheSelectedEventEditable()
        {
            using (Editor editor = new Editor())
            {
                editor.Add("甲", "一");
                editor.Call("selectEventPanl", 0);
                // The import is cancelled with button2; changing the Wait control afterwards must
                // still write to the selected event 0.
                Ui.Expect<batchProcessing>(w => Ui.Get<Button>(w, "button2").PerformClick());
                editor.Click("toolStripButton3");
                Ui.Get<NumericUpDown>(editor.Form, "WaitnumericUpDown1").Value = 12;
                Assert.Equal(12, editor.Events[0].Wait);
            }
        }

        [Fact]
        public void FindInAllSegmentsGoesToTheSegmentAndEvent()
        {
            using (Editor editor = new Editor())
            {
                TreeNode first = editor.Tree.SelectedNode;
                editor.Add("小明", "第一段的话");
                TreeNode second = NewSegment(editor);
                editor.Add("小红", "普通");
                editor.Add("小红", "藏着钥匙的话");
                editor.Tree.SelectedNode = first;
                // Ui.Pump runs after selecting the first segment in code, and the assert that page
                // 0 is open guards the rest of the test.
                Ui.Pump();
                Assert.Equal(0, editor.Page);

                int refused = -1;
                List<string> hits = null;
                Ui.Expect<findWindow>(w =>
                {
                    ListBox results = Ui.Get<ListBox>(w, "listBox1");
                    // Searching with empty text is refused with a message and leaves the result
                    // list at 0 entries.
                    Ui.Get<Button>(w, "button1").PerformClick();
                    refused = results.Items.Count;
                    Ui.Get<TextBox>(w, "textBox1").Text = "钥匙";
                    // With radioButton2 checked the search covers every segment; the hit line
                    // reads chapter/segment, then the event number counted from 1 (event index 1
                    // shows as 第2条), then speaker and text.
                    Ui.Get<RadioButton>(w, "radioButton2").Checked = true;
                    Ui.Get<Button>(w, "button1").PerformClick();
                    hits = results.Items.Cast<string>().ToList();
                    // button2 goes to the selected hit and button3 closes the window, after which
                    // the second segment is open, event 1 is selected and loaded into Current.
                    Ui.Get<Button>(w, "button2").PerformClick();
                    Ui.Get<Button>(w, "button3").PerformClick();
                });
                editor.Click("toolStripButton5");

                Assert.Equal(new[] { "请输入查找内容" }, Ui.Messages);
                Assert.Equal(0, refused);
                Assert.Equal(new[] { "第1章/第2段  第2条  小红：藏着钥匙的话" }, hits);
                Assert.Same(second, editor.Tree.SelectedNode);
                Assert.Equal(1, editor.Page);
                Assert.Equal(1, editor.Selection[0]);
                Assert.Equal("藏着钥匙的话", editor.Current.sgText);
            }
        }

        [Fact]
        public void FindGoesToAHitBelowTheVisibleRows()
        {
            using (Editor editor = new Editor())
            {
                // Twenty events are set directly with the only hit at index 19, past the rows
                // visible at first, so updateEventList rebuilds the rows before the search.
                Ui.Set(editor.Form, "listEvent", Enumerable.Range(0, 20).Select(i => new Message { sgText = i == 19 ? "钥匙" : "话" }).ToList());
                editor.Call("updateEventList");
                Ui.Expect<findWindow>(w =>
                {
                    Ui.Get<TextBox>(w, "textBox1").Text = "钥匙";
                    Ui.Get<Button>(w, "button1").PerformClick();
                    Ui.Get<Button>(w, "button2").PerformClick();
                    Ui.Get<Button>(w, "button3").PerformClick();
                });
                editor.Click("toolStripButton5");
                Assert.Equal(new[] { 19 }, editor.Selection);
                // The row's Top lying between 0 and the panel's client height minus 70 shows the
                // list scrolled to bring the hit into view.
                Assert.InRange(editor.Rows[19].Top, 0, Ui.Get<Control>(editor.Form, "eventListPanel").ClientSize.Height - 70);
            }
        }

        [Fact]
        public void ReplaceReloadsTheSelectedEventIntoTheEditor()
        {
            using (Editor editor = new Editor())
            {
                editor.Add("", "Hello there");
                editor.Call("selectEventPanl", 0);
                Ui.Expect<replaceWindow>(w =>
                {
                    Ui.Get<TextBox>(w, "textBox1").Text = "Hello";
                    Ui.Get<TextBox>(w, "textBox2").Text = "Howdy";
                    Ui.Get<Button>(w, "button1").PerformClick();
                });
                editor.Click("toolStripButton6");
                Assert.Equal("Howdy there", editor.Current.sgText);
                // After the replace, a change to the Wait control must not write the old text
                // back, so the event keeps Howdy there.
                Ui.Get<NumericUpDown>(editor.Form, "WaitnumericUpDown1").Value = 12;
                Assert.Equal("Howdy there", editor.Events[0].sgText);
            }
        }

        [Fact]
        public void ReplaceRenamesSpeakersAndRewritesTextInEverySegment()
        {
            using (Editor editor = new Editor())
            {
                TreeNode first = editor.Tree.SelectedNode;
                NewSegment(editor);
                editor.Add("小明", "小明再见小明");
                editor.Tree.SelectedNode = first;
                Ui.Pump();
                editor.Add("小明", "你好");
                editor.Add("小红", "小明在吗");
                editor.Add("小明明", "早");

                Ui.Expect<replaceWindow>(w =>
                {
                    // radioButton1 replaces speaker names that match exactly, in every segment:
                    // the two 小明 speakers change, while 小明明 and the text 小明在吗 are left alone.
                    Ui.Get<RadioButton>(w, "radioButton1").Checked = true;
                    Ui.Get<TextBox>(w, "textBox1").Text = "小明";
                    Ui.Get<TextBox>(w, "textBox2").Text = "大明";
                    Ui.Get<Button>(w, "button1").PerformClick();
                });
                editor.Click("toolStripButton6");
                Assert.Equal(new[] { "替换完毕，共替换2处" }, Ui.Messages);
                Assert.Equal(new[] { "大明", "小红", "小明明" }, editor.Events.Select(m => m.Name));
                Assert.Equal("大明", editor.Form.listPage[1].List[0].Name);

                Ui.Messages.Clear();
                Ui.Expect<replaceWindow>(w =>
                {
                    Ui.Get<TextBox>(w, "textBox1").Text = "小明";
                    Ui.Get<TextBox>(w, "textBox2").Text = "阿明";
                    Ui.Get<Button>(w, "button1").PerformClick();
                });
                // The default mode rewrites text: the reported count of 2 matches the two events
                // changed, even though the second segment's event holds two occurrences and both
                // are replaced; speaker names stay as they are.
                editor.Click("toolStripButton6");
                Assert.Equal(new[] { "替换完毕，共替换2处" }, Ui.Messages);
                Assert.Equal(new[] { "你好", "阿明在吗", "早" }, editor.Events.Select(m => m.sgText));
                Assert.Equal(new[] { "大明", "小红", "小明明" }, editor.Events.Select(m => m.Name));
                Assert.Equal("阿明再见阿明", editor.Form.listPage[1].List[0].sgText);
            }
        }

        [Fact]
        public void SystemSettingsReachGameData()
        {
            using (Editor editor = new Editor())
            {
                Ui.Expect<systemForm>(w =>
                {
                    Ui.Get<NumericUpDown>(w, "buttonXNum").Value = 400;
                    Ui.Get<NumericUpDown>(w, "mxNum").Value = 123;
                    Ui.Get<NumericUpDown>(w, "fontSizeNum").Value = 30;
                    Ui.Get<NumericUpDown>(w, "nyNum").Value = -7;
                    Ui.Get<NumericUpDown>(w, "textXNum").Value = 44;
                    Ui.Get<CheckBox>(w, "namecenterBox").Checked = true;
                    Ui.Get<CheckBox>(w, "openCGBox").Checked = false;
                    Ui.Get<Button>(w, "button1").PerformClick();
                });
                editor.Click("系统设定SToolStripMenuItem");
                // writeBinary is called so GameData.d is written with the new settings before the
                // file is read back.
                editor.Call("writeBinary", 0, 0, "");

                byte[] data = File.ReadAllBytes(Path.Combine(editor.Dir, "GameData.d"));
                // The AVGDAT header is at offset 0 or right after MainForm.iProjectInfoSize + 4
                // bytes; reading then starts 30 bytes past the header start.
                int at = Encoding.ASCII.GetString(data, 0, 6) == "AVGDAT" ? 0 : MainForm.iProjectInfoSize + 4;
                Assert.Equal("AVGDAT", Encoding.ASCII.GetString(data, at, 6));
                using (BinaryReader r = new BinaryReader(new MemoryStream(data, at + 30, data.Length - at - 30)))
                {
                    r.ReadInt32();
                    // Strings are stored as an Int32 byte count followed by that many UTF-8 bytes;
                    // the unasserted reads only advance past fields, and their order must match
                    // the file layout or every later read is misaligned.
                    Func<string> text = () => Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt32()));
                    string[] files = Enumerable.Range(0, 8).Select(i => text()).ToArray();
                    Assert.Equal("message.png", files[6]);
                    Assert.Equal(400, r.ReadInt32());
                    Assert.Equal(350, r.ReadInt32());
                    r.ReadInt32();
                    Assert.Equal(0, r.ReadInt32());
                    Assert.Equal(1, r.ReadInt32());
                    text();
                    Assert.Equal(30, r.ReadInt32());
                    Assert.Equal(44, r.ReadInt32());
                    r.ReadInt32();
                    text();
                    text();
                    r.ReadInt32();
                    r.ReadInt32();
                    r.ReadInt32();
                    text();
                    Assert.Equal("name.png", text());
                    Assert.Equal(123, r.ReadInt32());
                    r.ReadInt32();
                    r.ReadInt32();
                    Assert.Equal(-7, r.ReadInt32());
                    Assert.Equal(1, r.ReadInt32());
                    Assert.Equal("测试游戏", text());
                }
            }
        }

        [Fact]
        public void PictureImportedLandsInItsFolderAndDeletedOneIsGone()
        {
            using (Editor editor = new Editor())
            {
                string source = Path.Combine(Path.GetDirectoryName(editor.Dir), "人物.png");
                new Bitmap(4, 4).Save(source);
                string target = Path.Combine(editor.Dir, "Graphics/Figure/人物.png");
                bool imported = false;
                object listed = null;
                List<string> left = null;
                Ui.Expect<imageBoard>(w =>
                {
                    ListBox files = Ui.Get<ListBox>(w, "listBox2");
                    // Category index 1 stores pictures in Graphics/Figure, and the file dialog
                    // answer is set up before button1 opens it.
                    Ui.Get<ListBox>(w, "listBox1").SelectedIndex = 1;
                    ExpectFile(source);
                    Ui.Get<Button>(w, "button1").PerformClick();
                    imported = File.Exists(target);
                    listed = files.SelectedItem;
                    // button2 deletes the selected picture after a confirmation message; the
                    // source file outside the project remains, so importing copied it rather than
                    // moving it.
                    Ui.Get<Button>(w, "button2").PerformClick();
                    left = files.Items.Cast<string>().ToList();
                });
                editor.Click("图像管理PToolStripMenuItem");
                Assert.True(imported);
                Assert.Equal("人物.png", listed);
                Assert.DoesNotContain("人物.png", left);
                Assert.Equal(new[] { "确定要删除 人物.png 吗？" }, Ui.Messages);
                Assert.False(File.Exists(target));
                Assert.True(File.Exists(source));
            }
        }

        [Fact]
        public void SoundImportedLandsInItsFolderAndDeletedOneIsGone()
        {
            using (Editor editor = new Editor())
            {
                string source = Path.Combine(Path.GetDirectoryName(editor.Dir), "叮.wav");
                File.WriteAllBytes(source, new byte[64]);
                string target = Path.Combine(editor.Dir, "Audio/SE/叮.wav");
                bool imported = false;
                object listed = null;
                Ui.Expect<musicBoard>(w =>
                {
                    // Category index 1 here stores sounds in Audio/SE; button3 imports and button4
                    // deletes after the confirmation message.
                    Ui.Get<ListBox>(w, "listBox1").SelectedIndex = 1;
                    ExpectFile(source);
                    Ui.Get<Button>(w, "button3").PerformClick();
                    imported = File.Exists(target);
                    listed = Ui.Get<ListBox>(w, "listBox2").SelectedItem;
                    Ui.Get<Button>(w, "button4").PerformClick();
                });
                editor.Click("音乐管理MToolStripMenuItem");
                Assert.True(imported);
                Assert.Equal("叮.wav", listed);
                Assert.Equal(new[] { "确定要删除 叮.wav 吗？" }, Ui.Messages);
                Assert.False(File.Exists(target));
            }
        }

        /// <summary>Makes a segment after the selected one through the tree menu's 新建段落 and selects it.</summary>
        private static TreeNode NewSegment(Editor editor)
        {
            editor.Call("TreeMenuStrip_BeginDrag", null, EventArgs.Empty);
            // button1 is clicked without typing a name, so the default name 第2段 is kept, which the
            // assert below relies on.
            Ui.Expect<NENode>(w => Ui.Get<Button>(w, "button1").PerformClick());
            editor.Click("新建");
            Assert.Equal("第2段", editor.Tree.SelectedNode.Text);
            return editor.Tree.SelectedNode;
        }

        /// <summary>
        /// Answers the next open-file dialog as a user would: types the file's path and clicks Open.
        /// Mono's file dialog is a form of an internal type, so the answer is queued through reflection.
        /// </summary>
        private static void ExpectFile(string file)
        {
            // The form type the dialog shows is private, so it is looked up by name and only known
            // at run time.
            Type dialogForm = typeof(CommonDialog).GetNestedType("DialogForm", BindingFlags.NonPublic);
            Action<Form> answer = f =>
            {
                // The owner field of the shown form holds the FileDialog whose private file-name
                // box and open button are filled in and clicked.
                object dialog = f.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
                FieldInfo name = typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic);
                FieldInfo open = typeof(FileDialog).GetField("openSaveButton", BindingFlags.Instance | BindingFlags.NonPublic);
                ((ComboBox)name.GetValue(dialog)).Text = file;
                ((Button)open.GetValue(dialog)).PerformClick();
            };
            // Ui.Expect takes the form type as a type argument, so the runtime type is supplied by
            // building Expect<T> for it through MakeGenericMethod.
            typeof(ToolsTest).GetMethod("Expect", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(dialogForm).Invoke(null, new object[] { answer });
        }

        /// <summary>
        /// Wraps Ui.Expect&lt;T&gt; so it can be reached by reflection with a handler typed as
        /// Action&lt;Form&gt;, whatever the runtime form type is.
        /// </summary>
        private static void Expect<T>(Action<Form> handler) where T : Form
        {
            Ui.Expect<T>(f => handler(f));
        }
    }
}
