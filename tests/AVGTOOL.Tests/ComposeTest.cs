/*
 * Drives composing of story events: each test opens an Editor, puts picture or sound files under
 * its Dir, and hands a dialog script to Ui.Expect before the click or call that opens that dialog.
 * Results are checked on the stored fields of editor.Current and editor.Events, and also on
 * Ui.Messages, which most tests expect to stay empty. Preview and Ink render through the form's
 * drawAll and drawText into bitmaps of their own, so drawing is checked by sampling pixels and not
 * through the window. Near gives the pixel checks a small tolerance per channel.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AVGTOOL.Dialog;
using AVGTOOL.html.form;
using AVGTOOL.net66rpg.Music;
using Xunit;

namespace AVGTOOL.Tests
{
    /// <summary>Composing an event: text, figures, backgrounds, music, effects, and its preview.</summary>
    public class ComposeTest
    {
        /// <summary>
        /// Pure green fills the background picture and is the colour expected wherever no figure
        /// covers it.
        /// </summary>
        private static readonly Color Green = Color.FromArgb(0, 255, 0);

        /// <summary>A 100x200 figure, red on its left half and blue on its right half.</summary>
        private static void MakeFigure(Editor editor, string name)
        {
            using (Bitmap b = new Bitmap(100, 200))
            {
                using (Graphics g = Graphics.FromImage(b))
                {
                    g.Clear(Color.Red);
                    // Blue covers x 50..99, so an unmirrored figure shows red on its left half and
                    // a mirrored one shows blue there; the tests tell mirroring apart by which
                    // colour is on the left.
                    g.FillRectangle(Brushes.Blue, 50, 0, 50, 200);
                }
                b.Save(Path.Combine(editor.Dir, "Graphics/Figure", name), ImageFormat.Png);
            }
        }

        /// <summary>
        /// Returns the dialog script without running it, so a test can call it after steps of its
        /// own (the deleted file below); it selects the item, sets the four flags and presses
        /// button1.
        /// </summary>
        private static Action<eventImageBoard> Choose(string item, bool fade, bool mirror, bool opacity, bool cg)
        {
            return w =>
            {
                Ui.Get<ListBox>(w, "listBox1").SelectedItem = item;
                Ui.Get<CheckBox>(w, "fadeBox").Checked = fade;
                Ui.Get<CheckBox>(w, "mirrorBox").Checked = mirror;
                Ui.Get<CheckBox>(w, "opacityBox").Checked = opacity;
                Ui.Get<CheckBox>(w, "cgBox").Checked = cg;
                Ui.Get<Button>(w, "button1").PerformClick();
            };
        }

        /// <summary>The preview's colours at these points of the 800x600 scene (the window shows it zoomed).</summary>
        private static Color[] Preview(Editor editor, params int[] xy)
        {
            // The bitmap is twice the 800x600 scene, leaving room for a zoom of up to 2.
            using (Bitmap b = new Bitmap(1600, 1200))
            {
                using (Graphics g = Graphics.FromImage(b))
                {
                    g.Clear(Color.Black);
                    editor.Call("drawAll", g);
                }
                // Points are scaled only when the form's zoom flag is set; with zoom_proportion
                // 1.5, point (170,420) reads pixel (255,630), and with zoom off it reads
                // (170,420).
                double zoom = Ui.Get<bool>(editor.Form, "zoom") ? Ui.Get<double>(editor.Form, "zoom_proportion") : 1;
                // xy holds x,y pairs; integer division drops an odd trailing number.
                Color[] colors = new Color[xy.Length / 2];
                for (int i = 0; i < colors.Length; i++)
                {
                    // The cast truncates, so a scaled coordinate of 255.9 reads pixel 255.
                    colors[i] = b.GetPixel((int)(xy[2 * i] * zoom), (int)(xy[2 * i + 1] * zoom));
                }
                return colors;
            }
        }

        private static void Near(Color expected, Color actual)
        {
            // Each channel may differ from the expected value by at most 4.
            Assert.True(Math.Abs(expected.R - actual.R) <= 4 && Math.Abs(expected.G - actual.G) <= 4 && Math.Abs(expected.B - actual.B) <= 4,
                "expected " + expected + " got " + actual);
        }

        private static void ClickRow(Editor editor, int row)
        {
            // Passes editor.Rows[row] as sender and a single left click at (5,5) to
            // eventPanlClick.
            editor.Call("eventPanlClick", editor.Rows[row], new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
        }

        private static void Hover(Editor editor, int x)
        {
            // Moves the mouse with no button at y 300 and the given x; the figure menu commands
            // that follow act on the slot under that x, which in these tests is slot 0 at 100,
            // slot 1 at 400 and slot 2 at 700.
            editor.Call("MainpictureBox_MouseMove", null, new MouseEventArgs(MouseButtons.None, 0, x, 300, 0));
        }

        private static void Input(Editor editor, string name, params string[] lines)
        {
            // Fills nameBox and the lines and confirms with button1; TextInput_Click is what opens
            // the dialog, and Ui.Pump follows it before the test checks.
            Ui.Expect<InputMessageWin>(w =>
            {
                Ui.Get<ComboBox>(w, "nameBox").Text = name;
                Ui.Get<TextBox>(w, "textBox1").Lines = lines;
                Ui.Get<Button>(w, "button1").PerformClick();
            });
            editor.Call("TextInput_Click", null, EventArgs.Empty);
            Ui.Pump();
        }

        [Fact]
        public void TextEnteredBecomesTheSelectedEventsNameAndLines()
        {
            using (Editor editor = new Editor())
            {
                editor.Add("甲", "旧的");
                ClickRow(editor, 0);
                string shown = null;
                Ui.Expect<InputMessageWin>(w =>
                {
                    // shown records the name and text the dialog opens with, joined by |, before
                    // the script overwrites them.
                    shown = Ui.Get<ComboBox>(w, "nameBox").Text + "|" + Ui.Get<TextBox>(w, "textBox1").Text;
                    Ui.Get<ComboBox>(w, "nameBox").Text = "小明";
                    Ui.Get<TextBox>(w, "textBox1").Lines = new[] { "第一行", "第二行" };
                    Ui.Get<Button>(w, "button1").PerformClick();
                });
                editor.Call("TextInput_Click", null, EventArgs.Empty);
                // The dialog opened prefilled with the selected event's name and text.
                Assert.Equal("甲|旧的", shown);
                Assert.Equal("小明", editor.Current.Name);
                // Lines are joined by a backslash followed by n (two characters, written \\n in
                // C#), not by a newline character.
                Assert.Equal("第一行\\n第二行", editor.Current.sgText);
                // Editing a selected event replaces its name and text instead of adding an event.
                Assert.Single(editor.Events);
                Assert.Equal("小明", editor.Events[0].Name);
                Assert.Equal("第一行\\n第二行", editor.Events[0].sgText);
                // The entered name is also added to the form's nameMemOften list.
                Assert.Contains(editor.Form.nameMemOften, n => n.Name == "小明");

                // The list's empty last row: the text makes a new event.
                editor.Call("eventPanlClick2", Ui.Get<eventPanel>(editor.Form, "addEventPanel"), new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                Input(editor, "", "旁白");
                Assert.Equal(new[] { "小明", "" }, editor.Events.Select(m => m.Name));
                Assert.Equal("旁白", editor.Events[1].sgText);
                Assert.Empty(Ui.Messages);
            }
        }

        [Fact]
        public void EmptyTextClearsCancelKeepsAndOnlyASegmentTakesText()
        {
            using (Editor editor = new Editor())
            {
                editor.Add("甲", "一\\n二");
                ClickRow(editor, 0);
                // Cancelling with button2 leaves the event's text untouched.
                Ui.Expect<InputMessageWin>(w => Ui.Get<Button>(w, "button2").PerformClick());
                editor.Call("TextInput_Click", null, EventArgs.Empty);
                Assert.Equal("一\\n二", editor.Events[0].sgText);

                // Confirming with no name and no lines empties both fields but keeps the event.
                Input(editor, "");
                Assert.Equal("", editor.Current.Name);
                Assert.Equal("", editor.Events[0].Name);
                Assert.Equal("", editor.Events[0].sgText);

                // The tree's first node is not a story segment, so text input opens no dialog and
                // only the message that text goes into a segment is expected.
                editor.Tree.SelectedNode = editor.Tree.Nodes[0];
                editor.Call("TextInput_Click", null, EventArgs.Empty);
                Ui.Pump();
                Assert.Equal(new[] { "只有选择剧情段才能够添加文章内容" }, Ui.Messages);
            }
        }

        [Fact]
        public void FigureAndBackgroundAreStoredWithTheirFlagsAndDrawn()
        {
            using (Editor editor = new Editor())
            {
                MakeFigure(editor, "duo.png");
                using (Bitmap back = new Bitmap(800, 600))
                {
                    using (Graphics g = Graphics.FromImage(back))
                    {
                        g.Clear(Green);
                    }
                    // The background is a plain green picture the size of the scene, so every
                    // point the figure leaves uncovered reads green.
                    back.Save(Path.Combine(editor.Dir, "Graphics/Background/green.png"), ImageFormat.Png);
                }

                // The figure is chosen unfaded, mirrored and with opacity; the background has cg
                // set and no fade; lihui1 stores into figure slot 0 and backPic2 into background
                // slot 1.
                Ui.Expect<eventImageBoard>(Choose("duo.png", false, true, true, false));
                editor.Click("lihui1");
                Ui.Expect<eventImageBoard>(Choose("green.png", false, false, false, true));
                editor.Click("backPic2");

                Assert.Empty(Ui.Messages);
                Assert.Single(editor.Events);
                // The current event and the stored list must carry the same values.
                foreach (var m in new[] { editor.Current, editor.Events[0] })
                {
                    Assert.Equal(new[] { "duo.png", "", "" }, m.sgFigurePic);
                    Assert.True(m.Mirror[0] && m.Opacity[0] && !m.FigureFade[0]);
                    Assert.Equal(new[] { "", "green.png", "" }, m.sgBackgroundPic);
                    Assert.True(m.Cgswitch && !m.BackFade[1]);
                }

                // Left slot without a centre figure: x 150..249, y 400..599; mirrored, so blue is on
                // the left; at 0.6 opacity over the green background.
                Color[] seen = Preview(editor, 170, 420, 230, 420, 300, 420, 170, 390);
                // At 0.6 opacity over green (0,255,0), blue (0,0,255) gives 0.4*255 = 102 green
                // and 0.6*255 = 153 blue, so (0,102,153); red gives (153,102,0); x 300 lies right
                // of the figure and y 390 above it, so both read plain green.
                Near(Color.FromArgb(0, 102, 153), seen[0]);
                Near(Color.FromArgb(153, 102, 0), seen[1]);
                Near(Green, seen[2]);
                Near(Green, seen[3]);
            }
        }

        [Fact]
        public void MusicPlayTriesAFailedFileAgainAndReplaysAfterAStop()
        {
            using (Editor editor = new Editor())
            {
                string song = Path.Combine(editor.Dir, "Audio/BGM/song.wav");
                // An empty song.wav makes the first play fail, which is where the single format
                // message expected at the end comes from.
                File.WriteAllBytes(song, new byte[0]);
                // BgmAudio is read by reflection as a static non-public field of
                // AVGTOOL.Root.Audio; its playing field is sampled after each play click.
                object player = typeof(MainForm).Assembly.GetType("AVGTOOL.Root.Audio").GetField("BgmAudio", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                Func<bool> playing = () => Ui.Get<bool>(player, "playing");
                bool[] seen = new bool[3];
                Ui.Expect<EventmusicBoard>(w =>
                {
                    Ui.Get<ListBox>(w, "listBox1").SelectedItem = "song.wav";
                    Button play = Ui.Get<Button>(w, "playButton");
                    play.PerformClick();
                    seen[0] = playing();
                    // After 64 zero bytes are written, the second click on the same file is
                    // expected to play, so an earlier failure is not remembered.
                    File.WriteAllBytes(song, new byte[64]);
                    play.PerformClick();
                    seen[1] = playing();
                    // Stop and then play must start playback again; button2 then closes the dialog
                    // without choosing anything.
                    Ui.Get<Button>(w, "stopButton").PerformClick();
                    play.PerformClick();
                    seen[2] = playing();
                    Ui.Get<Button>(w, "button2").PerformClick();
                });
                editor.Click("BGMbutton");
                Assert.Equal(new[] { "音乐文件格式化失败" }, Ui.Messages);
                // Only the first, failed attempt gives a message.
                Assert.Equal(new[] { false, true, true }, seen);
            }
        }

        [Fact]
        public void MusicChoiceUnchangedSilenceOrAFileWithItsVolume()
        {
            using (Editor editor = new Editor())
            {
                File.WriteAllBytes(Path.Combine(editor.Dir, "Audio/BGM/song.wav"), new byte[64]);
                File.WriteAllBytes(Path.Combine(editor.Dir, "Audio/SE/bell.wav"), new byte[64]);
                // choose builds a script that selects an item, sets trackBar1 to the volume and
                // confirms with button1.
                Func<string, int, Action<EventmusicBoard>> choose = (item, volume) => w =>
                {
                    Ui.Get<ListBox>(w, "listBox1").SelectedItem = item;
                    Ui.Get<TrackBar>(w, "trackBar1").Value = volume;
                    Ui.Get<Button>(w, "button1").PerformClick();
                };

                // With no events yet, choosing music creates the first event, carrying the file
                // and volume 40.
                Ui.Expect<EventmusicBoard>(choose("song.wav", 40));
                editor.Click("BGMbutton");
                Assert.Single(editor.Events);
                Assert.Equal("song.wav", editor.Events[0].sgBGM);
                Assert.Equal(40, editor.Events[0].BgmValue);

                // The dialog opens on the event's choice; silence keeps the volume.
                string shown = null;
                Ui.Expect<EventmusicBoard>(w =>
                {
                    shown = Ui.Get<ListBox>(w, "listBox1").SelectedItem + "/" + Ui.Get<TrackBar>(w, "trackBar1").Value;
                    // The silence item is stored as a different text, (无), from the one the list
                    // shows, and BgmValue stays 40 although 90 was set.
                    choose("(静音)", 90)(w);
                });
                editor.Click("BGMbutton");
                Assert.Equal("song.wav/40", shown);
                Assert.Equal("(无)", editor.Events[0].sgBGM);
                Assert.Equal(40, editor.Events[0].BgmValue);

                Ui.Expect<EventmusicBoard>(w =>
                {
                    shown = (string)Ui.Get<ListBox>(w, "listBox1").SelectedItem;
                    choose("(不变)", 90)(w);
                });
                editor.Click("BGMbutton");
                // After silence the dialog reopens on the silence item; the unchanged item (不变) is
                // stored as an empty sgBGM.
                Assert.Equal("(静音)", shown);
                Assert.Equal("", editor.Events[0].sgBGM);

                // The sound effect uses the same dialog through SEbutton and its own fields, sgSE
                // and SeValue.
                Ui.Expect<EventmusicBoard>(choose("bell.wav", 25));
                editor.Click("SEbutton");
                Assert.Equal("bell.wav", editor.Events[0].sgSE);
                Assert.Equal(25, editor.Events[0].SeValue);

                // Cancel changes nothing.
                Ui.Expect<EventmusicBoard>(w =>
                {
                    Ui.Get<ListBox>(w, "listBox1").SelectedItem = "(静音)";
                    Ui.Get<Button>(w, "button2").PerformClick();
                });
                editor.Click("SEbutton");
                Assert.Equal("bell.wav", editor.Events[0].sgSE);

                // Silence with volume 0 keeps SeValue at 25, and all these choices leave a single
                // event and no message.
                Ui.Expect<EventmusicBoard>(choose("(静音)", 0));
                editor.Click("SEbutton");
                Assert.Equal("(无)", editor.Events[0].sgSE);
                Assert.Equal(25, editor.Events[0].SeValue);
                Assert.Single(editor.Events);
                Assert.Empty(Ui.Messages);
            }
        }

        [Fact]
        public void FigureMovesMirrorsAndIsDeleted()
        {
            using (Editor editor = new Editor())
            {
                MakeFigure(editor, "duo.png");
                // The figure starts unmirrored and faded, so the menu's mirror sets Mirror[0] from
                // false to true.
                Ui.Expect<eventImageBoard>(Choose("duo.png", true, false, false, false));
                editor.Click("lihui1");

                Hover(editor, 100);
                editor.Click("立绘镜像ToolStripMenuItem");
                Assert.True(editor.Events[0].Mirror[0]);
                // Mirrored, the figure's blue half now sits at x 170 in the left slot.
                Near(Color.Blue, Preview(editor, 170, 420)[0]);

                // Left to middle, then middle to right: the mirror goes with the figure.
                editor.Click("移动至左边ToolStripMenuItem1");
                // The move clears the old slot's name and mirror flag and sets both in the new
                // slot.
                Assert.Equal(new[] { "", "duo.png", "" }, editor.Events[0].sgFigurePic);
                Assert.Equal(new[] { false, true, false }, editor.Events[0].Mirror);
                Hover(editor, 400);
                editor.Click("移动至中间ToolStripMenuItem");
                Assert.Equal(new[] { "", "", "duo.png" }, editor.Current.sgFigurePic);
                // Both Current and the stored event are checked, so the move must reach the event
                // list as well.
                Assert.Equal(new[] { "", "", "duo.png" }, editor.Events[0].sgFigurePic);
                Assert.Equal(new[] { false, false, true }, editor.Events[0].Mirror);
                // Right slot: x 550..649.
                Color[] seen = Preview(editor, 560, 420, 640, 420, 170, 420);
                // Mirrored in the right slot: blue at x 560, red at 640, and the emptied left slot
                // at 170 is black, since no background was chosen.
                Near(Color.Blue, seen[0]);
                Near(Color.Red, seen[1]);
                Near(Color.Black, seen[2]);

                Hover(editor, 700);
                editor.Click("立绘镜像ToolStripMenuItem");
                // Hovering at 700 targets slot 2, and a second mirror toggles its flag back to
                // false.
                Assert.False(editor.Events[0].Mirror[2]);
                editor.Click("删除立绘ToolStripMenuItem");
                Assert.Equal(new[] { "", "", "" }, editor.Events[0].sgFigurePic);
                // Deleting empties every slot, so x 560 reads black again.
                Near(Color.Black, Preview(editor, 560, 420)[0]);
                Assert.Single(editor.Events);
                Assert.Empty(Ui.Messages);
            }
        }

        [Fact]
        public void AFigureOrBackgroundThatIsGoneOrNoPictureIsLeftOut()
        {
            using (Editor editor = new Editor())
            {
                // A mirrored figure whose file is gone by the time it is chosen
                MakeFigure(editor, "duo.png");
                Ui.Expect<eventImageBoard>(w =>
                {
                    // The file is removed inside the script, after MakeFigure created it and
                    // before the choice is confirmed.
                    File.Delete(Path.Combine(editor.Dir, "Graphics/Figure/duo.png"));
                    Choose("duo.png", false, true, false, false)(w);
                });
                editor.Click("lihui1");
                // A file gone by the time of confirming leaves every figure slot empty and gives
                // no message.
                Assert.Equal(new[] { "", "", "" }, editor.Current.sgFigurePic);

                // Text saved under a .png name is no readable picture; both the figure and the
                // background dialogs then store nothing and report nothing.
                File.WriteAllText(Path.Combine(editor.Dir, "Graphics/Figure/bad.png"), "no picture");
                File.WriteAllText(Path.Combine(editor.Dir, "Graphics/Background/bad.png"), "no picture");
                Ui.Expect<eventImageBoard>(Choose("bad.png", false, false, false, false));
                editor.Click("lihui1");
                Ui.Expect<eventImageBoard>(Choose("bad.png", false, false, false, false));
                editor.Click("backPic2");
                Assert.Equal(new[] { "", "", "" }, editor.Current.sgFigurePic);
                Assert.Equal(new[] { "", "", "" }, editor.Current.sgBackgroundPic);
                Assert.Empty(Ui.Messages);
            }
        }

        [Fact]
        public void WeatherSpeedAndWaitReachTheSelectedEventsOnly()
        {
            using (Editor editor = new Editor())
            {
                editor.Add("甲", "一");
                editor.Add("乙", "二");
                editor.Add("丙", "三");
                ComboBox weather = Ui.Get<ComboBox>(editor.Form, "TQcomboBox1");
                ComboBox speed = Ui.Get<ComboBox>(editor.Form, "YScomboBox2");
                NumericUpDown wait = Ui.Get<NumericUpDown>(editor.Form, "WaitnumericUpDown1");

                ClickRow(editor, 1);
                weather.SelectedIndex = 3;
                speed.SelectedIndex = 5;
                wait.Value = 12;
                // Only row 1 changes: weather index 3 is stored as 2 and speed index 5 as 4, one
                // less than the index, while the other rows keep -1, 2 and 0.
                Assert.Equal(new[] { -1, 2, -1 }, editor.Events.Select(m => m.sgWeather));
                Assert.Equal(new[] { 2, 4, 2 }, editor.Events.Select(m => m.sgSpeed));
                Assert.Equal(new[] { 0, 12, 0 }, editor.Events.Select(m => m.Wait));

                // Ctrl-select rows 0 and 2.
                ClickRow(editor, 0);
                // Row 0's weather -1 is shown as index 0, the same index-minus-one mapping read
                // back.
                Assert.Equal(0, weather.SelectedIndex);
                // With ctrl set on eventListPanel, clicking row 2 adds it to the selection instead
                // of replacing row 0.
                Ui.Get<eventList>(editor.Form, "eventListPanel").ctrl = true;
                ClickRow(editor, 2);
                Assert.Equal(2, editor.Selection.Count);
                speed.SelectedIndex = 0;
                wait.Value = 50;
                // Speed index 0 stores -1 and wait 50 on rows 0 and 2 only; row 1 keeps 4 and 12,
                // and no names change.
                Assert.Equal(new[] { -1, 4, -1 }, editor.Events.Select(m => m.sgSpeed));
                Assert.Equal(new[] { 50, 12, 50 }, editor.Events.Select(m => m.Wait));
                Assert.Equal(new[] { "甲", "乙", "丙" }, editor.Events.Select(m => m.Name));
                Assert.Empty(Ui.Messages);
            }
        }

        [Fact]
        public void WeatherSpeedAndWaitChosenInAnEmptySegmentReachItsFirstEvent()
        {
            using (Editor editor = new Editor())
            {
                // Set while the segment has no event; the first event added then takes weather 2,
                // speed 4 and wait 12 through the same mapping.
                Ui.Get<ComboBox>(editor.Form, "TQcomboBox1").SelectedIndex = 3;
                Ui.Get<ComboBox>(editor.Form, "YScomboBox2").SelectedIndex = 5;
                Ui.Get<NumericUpDown>(editor.Form, "WaitnumericUpDown1").Value = 12;
                editor.Add("甲", "一");
                Assert.Equal(2, editor.Events[0].sgWeather);
                Assert.Equal(4, editor.Events[0].sgSpeed);
                Assert.Equal(12, editor.Events[0].Wait);
            }
        }

        /// <summary>The ink of drawText on black: the bounds of the pixels that match.</summary>
        private static Rectangle Ink(Editor editor, string text, Func<Color, bool> match)
        {
            using (Bitmap b = new Bitmap(800, 600))
            {
                using (Graphics g = Graphics.FromImage(b))
                {
                    g.Clear(Color.Black);
                    // drawText gets the text and the number 2; the scan below collects every pixel
                    // that passes match.
                    editor.Call("drawText", g, text, 2);
                }
                int left = int.MaxValue, top = int.MaxValue, right = -1, bottom = -1;
                for (int y = 0; y < b.Height; y++)
                {
                    for (int x = 0; x < b.Width; x++)
                    {
                        if (match(b.GetPixel(x, y)))
                        {
                            left = Math.Min(left, x);
                            top = Math.Min(top, y);
                            right = Math.Max(right, x);
                            bottom = Math.Max(bottom, y);
                        }
                    }
                }
                // right stays -1 only when nothing matched, giving Rectangle.Empty; the +1 makes
                // the box include the last matching column and row, so a single match at (10,20)
                // gives a 1x1 rectangle at (10,20).
                return right < 0 ? Rectangle.Empty : Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
            }
        }

        [Fact]
        public void DrawTextColourCodesAndLineBreaks()
        {
            using (Editor editor = new Editor())
            {
                // any counts every non-black pixel; white and red require strong channels, so
                // faint antialiased edges count for neither.
                Func<Color, bool> any = c => c.R + c.G + c.B > 0;
                Func<Color, bool> white = c => c.R > 200 && c.G > 200 && c.B > 200;
                Func<Color, bool> red = c => c.R > 200 && c.G < 60 && c.B < 60;

                Rectangle plain = Ink(editor, "MM", any);
                Assert.NotEqual(Rectangle.Empty, Ink(editor, "MM", white));
                // Plain text has white ink and no red.
                Assert.Equal(Rectangle.Empty, Ink(editor, "MM", red));

                // The code colours what follows and is not drawn itself.
                Assert.Equal(plain, Ink(editor, "\\c[255,0,0]MM", any));
                Assert.NotEqual(Rectangle.Empty, Ink(editor, "\\c[255,0,0]MM", red));
                // No white is left, so the colour covers both letters.
                Assert.Equal(Rectangle.Empty, Ink(editor, "\\c[255,0,0]MM", white));
                // \c[#] goes back to the font colour.
                Rectangle first = Ink(editor, "\\c[255,0,0]M\\c[#]M", red);
                Rectangle second = Ink(editor, "\\c[255,0,0]M\\c[#]M", white);
                Assert.NotEqual(Rectangle.Empty, second);
                // The red M ends at most 2 pixels right of where the white M begins, so the reset
                // takes effect from the second letter.
                Assert.True(first.Right <= second.Left + 2, first + " " + second);

                // \n starts the second line at the same x, 22 + 11 pixels lower.
                Rectangle two = Ink(editor, "MM\\nMM", any);
                Assert.Equal(plain.Left, two.Left);
                Assert.Equal(plain.Top, two.Top);
                // The bottom grows by exactly 33 while top, left and right stay, so the second MM
                // lies straight below the first and is no wider.
                Assert.Equal(plain.Bottom + 33, two.Bottom);
                Assert.Equal(plain.Right, two.Right);
            }
        }
    }
}
