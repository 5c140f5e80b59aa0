/*
 * Part of the main editor form that exports one page of the project to GameData.d and renders the
 * event being edited onto an 800 by 600 canvas. writePage writes the system settings, then the
 * scene, page and event records, then a checksummed header, and finally wraps the whole file
 * behind gameCode and a length field. The toolbar and menu handlers pass slot indexes and dialog
 * titles to FigureSet, BackgroundSet, systemSet and musicSet, or update the shared Message in ms.
 * The Paint handler calls drawAll, which layers backgrounds, figures, the message window, the name
 * and the text using the cached images and the settings in sys.
 */
namespace AVGTOOL
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using AVGTOOL.Entity;
    using AVGTOOL.Other;
    using AVGTOOL.net66rpg.Music;
    using Message = AVGTOOL.Entity.Message;

    public partial class MainForm : Form
    {
        /// <summary>
        /// Exports one event list: scene storyIndex and page pageIndex of that scene. The file
        /// layout is a 30-byte header, then a length-prefixed block of system settings, then nested
        /// scene, page and event records, each with a 4-byte length. The header and the gameCode
        /// wrapper are added after the body, in the try block at the end.
        /// </summary>
        private void writePage(int storyIndex, int pageIndex)
        {
            // Called with the same deploy[2] value that is later written as the game title, before
            // GameData.d is opened.
            newObjWin.setup_setting_ini(MainForm.path, MainForm.deploy[2]);
            // FileMode.Create truncates any GameData.d already in MainForm.path, so each export
            // starts from an empty file.
            FileStream stream = new FileStream(MainForm.path + @"\GameData.d", FileMode.Create);
            BinaryWriter writer = new BinaryWriter(stream);
            // Reserves the 30-byte header, which is filled in after the body is checksummed: 6
            // bytes of "AVGDAT", five 4-byte ints and a 4-byte checksum.
            writer.Seek(30, SeekOrigin.Current);
            List<byte[]> list = new List<byte[]>();
            list.Add(Encoding.UTF8.GetBytes(this.sys.TitlePic));
            list.Add(Encoding.UTF8.GetBytes(this.sys.TitleBGM));
            list.Add(Encoding.UTF8.GetBytes(this.sys.EnterSE));
            list.Add(Encoding.UTF8.GetBytes(this.sys.ChooseSE));
            list.Add(Encoding.UTF8.GetBytes(this.sys.ErrorSE));
            list.Add(Encoding.UTF8.GetBytes(this.sys.WarningSE));
            list.Add(Encoding.UTF8.GetBytes(this.sys.MessageSkins));
            list.Add(Encoding.UTF8.GetBytes(this.sys.Skins));
            list.Add(BitConverter.GetBytes(this.sys.ButtonX));
            list.Add(BitConverter.GetBytes(this.sys.ButtonY));
            list.Add(BitConverter.GetBytes(this.sys.ButtonIndex));
            // Convert.ToInt32 makes these switches 4-byte ints in the file, so a reader can take
            // them as fixed-width fields.
            int openCG = Convert.ToInt32(this.sys.OpenCG);
            int openBGM = Convert.ToInt32(this.sys.OpenBGM);
            list.Add(BitConverter.GetBytes(openCG));
            list.Add(BitConverter.GetBytes(openBGM));
            list.Add(Encoding.UTF8.GetBytes(this.sys.FontName));
            list.Add(BitConverter.GetBytes(this.sys.FontSize));
            list.Add(BitConverter.GetBytes(this.sys.TextPoint.X));
            list.Add(BitConverter.GetBytes(this.sys.TextPoint.Y));
            // Colours are stored as decimal text "R,G,B". For example, orange becomes "255,128,0",
            // which is 9 UTF-8 bytes with a length prefix.
            string txt = this.sys.FontColor.R.ToString() + "," + this.sys.FontColor.G.ToString() + "," + this.sys.FontColor.B.ToString();
            list.Add(Encoding.UTF8.GetBytes(txt));
            list.Add(Encoding.UTF8.GetBytes(this.sys.NameFont));
            list.Add(BitConverter.GetBytes(this.sys.NameSize));
            list.Add(BitConverter.GetBytes(this.sys.NamePoint.X));
            list.Add(BitConverter.GetBytes(this.sys.NamePoint.Y));
            string nameColor = this.sys.NameColor.R.ToString() + "," + this.sys.NameColor.G.ToString() + "," + this.sys.NameColor.B.ToString();
            list.Add(Encoding.UTF8.GetBytes(nameColor));
            list.Add(Encoding.UTF8.GetBytes(this.sys.NameSkins));
            list.Add(BitConverter.GetBytes(this.sys.MX));
            list.Add(BitConverter.GetBytes(this.sys.MY));
            list.Add(BitConverter.GetBytes(this.sys.NX));
            list.Add(BitConverter.GetBytes(this.sys.NY));
            int nameCenter = Convert.ToInt32(this.sys.Namecenter);
            list.Add(BitConverter.GetBytes(nameCenter));
            string gameTitle = MainForm.deploy[2];
            list.Add(Encoding.UTF8.GetBytes(gameTitle));
            int adBottom = Convert.ToInt32(MainForm.adUnder);
            list.Add(BitConverter.GetBytes(adBottom));
            // Adds one slot per projectMsg entry. Each slot is an empty byte array, so it takes
            // only a 4-byte zero length and no data.
            for (int j = 0; j < this.projectMsg.Length; j++)
            {
                byte[] bytes = Encoding.UTF8.GetBytes("");
                list.Add(bytes);
            }
            // blockSize is the byte count of everything written after it in the settings block. It
            // has to match the loop below entry for entry.
            int blockSize = 0;
            for (int k = 0; k < list.Count; k++)
            {
                // Indexes 8–12, 14–16, 19–21, 24–28 and 30 are the numeric fields. They are
                // written raw with no prefix. Every other entry is text and gets a 4-byte length
                // first. For example, TitlePic "a.png" adds 9 bytes. Adding or moving an entry in
                // the list above means changing this condition, the one in the write loop, and the
                // reader.
                if ((((((k != 8) && (k != 9)) && ((k != 10) && (k != 11))) && (((k != 12) && (k != 14)) && ((k != 15) && (k != 16)))) && (((k != 19) && (k != 20)) && ((k != 21) && (k != 24)))) && (((((k != 25) && (k != 26)) && ((k != 27) && (k != 28))) && (k != 30)) && (k != 30)))
                {
                    blockSize += 4 + list[k].Length;
                }
                else
                {
                    blockSize += list[k].Length;
                }
            }
            writer.Write(blockSize);
            for (int m = 0; m < list.Count; m++)
            {
                // Uses the same index test as the size loop, so the bytes written add up to
                // blockSize.
                if ((((((m != 8) && (m != 9)) && ((m != 10) && (m != 11))) && (((m != 12) && (m != 14)) && ((m != 15) && (m != 16)))) && (((m != 19) && (m != 20)) && ((m != 21) && (m != 24)))) && (((((m != 25) && (m != 26)) && ((m != 27) && (m != 28))) && (m != 30)) && (m != 30)))
                {
                    writer.Write(list[m].Length);
                    writer.Write(list[m]);
                }
                else
                {
                    writer.Write(list[m]);
                }
            }
            // The list is reused as scratch space for each event's fields.
            list.Clear();
            // Scene count is fixed at 1. Only the scene at storyIndex and its page at pageIndex are
            // exported.
            int storyCount = 1;
            writer.Write(storyCount);
            // Slots 0, 1 and 2 hold where the scene, page and event length fields go. Slots 3, 4
            // and 5 hold where each of those records ends. Each length is back-filled once its
            // record is complete.
            long[] positions = new long[6];
            for (int i = 0; i < storyCount; i++)
            {
                positions[0] = writer.BaseStream.Position;
                int storyLength = 0;
                // Each storyInfos entry is a Hashtable whose "name" is the scene title and whose
                // "pageList" holds Hashtables with an "id" key into listPage.
                string storyName = (string) this.storyInfos.List[storyIndex]["name"];
                byte[] storyNameBytes = Encoding.UTF8.GetBytes(storyName);
                storyLength += storyNameBytes.Length;
                List<Hashtable> pageList = (List<Hashtable>) this.storyInfos.List[storyIndex]["pageList"];
                int pageCount = 1;
                storyLength += 4;
                // Skips the 4-byte scene length, which is patched at the end from stream
                // positions. The running storyLength sums above are replaced then.
                writer.Seek(((int) positions[0]) + 4, SeekOrigin.Begin);
                writer.Write(storyNameBytes.Length);
                writer.Write(storyNameBytes);
                writer.Write(pageCount);
                for (int j = 0; j < pageCount; j++)
                {
                    positions[1] = writer.BaseStream.Position;
                    int pageLength = 0;
                    // The page record is looked up through the page's "id", not through pageIndex.
                    // The event count written here is also the bound of the inner loop.
                    int eventCount = this.listPage[(int) pageList[pageIndex]["id"]].List.Count;
                    pageLength += 4;
                    string pageName = this.listPage[(int) pageList[pageIndex]["id"]].Name;
                    byte[] pageNameBytes = Encoding.UTF8.GetBytes(pageName);
                    storyLength += pageNameBytes.Length;
                    writer.Seek(((int) positions[1]) + 4, SeekOrigin.Begin);
                    writer.Write(pageNameBytes.Length);
                    writer.Write(pageNameBytes);
                    writer.Write(eventCount);
                    for (int k = 0; k < this.listPage[(int) pageList[pageIndex]["id"]].List.Count; k++)
                    {
                        // Sets the outer loop variable to pageIndex, so each pageList[j] below
                        // addresses the chosen page. After the inner loop, j++ makes j at least 1,
                        // so the single-page loop ends. With zero events, j goes from 0 to 1 and
                        // the loop ends the same way.
                        j = pageIndex;
                        positions[2] = writer.BaseStream.Position;
                        int eventLength = 0;
                        list.Clear();
                        int sgPriority = this.listPage[(int) pageList[j]["id"]].List[k].sgPriority;
                        list.Add(BitConverter.GetBytes(sgPriority));
                        eventLength += 4;
                        string name = this.listPage[(int) pageList[j]["id"]].List[k].Name;
                        list.Add(Encoding.UTF8.GetBytes(name));
                        eventLength += list[1].Length;
                        string sgText = this.listPage[(int) pageList[j]["id"]].List[k].sgText;
                        list.Add(Encoding.UTF8.GetBytes(sgText));
                        eventLength += list[2].Length;
                        // Each event's name colour is stored as "R,G,B" text, like the system
                        // colours.
                        nameColor = this.listPage[(int) pageList[j]["id"]].List[k].NameColor.R.ToString() + "," + this.listPage[(int) pageList[j]["id"]].List[k].NameColor.G.ToString() + "," + this.listPage[(int) pageList[j]["id"]].List[k].NameColor.B.ToString();
                        list.Add(Encoding.UTF8.GetBytes(nameColor));
                        eventLength += list[3].Length;
                        // Mirror flags are interleaved with figure names, slot by slot: list
                        // entries 4 to 9 are mirror, picture, mirror, picture, mirror, picture for
                        // slots 0, 1 and 2.
                        int mirror0 = Convert.ToInt32(this.listPage[(int) pageList[j]["id"]].List[k].Mirror[0]);
                        string figure0 = this.listPage[(int) pageList[j]["id"]].List[k].sgFigurePic[0];
                        list.Add(BitConverter.GetBytes(mirror0));
                        list.Add(Encoding.UTF8.GetBytes(figure0));
                        eventLength += 4;
                        eventLength += list[5].Length;
                        int mirror1 = Convert.ToInt32(this.listPage[(int) pageList[j]["id"]].List[k].Mirror[1]);
                        string figure1 = this.listPage[(int) pageList[j]["id"]].List[k].sgFigurePic[1];
                        list.Add(BitConverter.GetBytes(mirror1));
                        list.Add(Encoding.UTF8.GetBytes(figure1));
                        eventLength += 4;
                        eventLength += list[7].Length;
                        int mirror2 = Convert.ToInt32(this.listPage[(int) pageList[j]["id"]].List[k].Mirror[2]);
                        string figure2 = this.listPage[(int) pageList[j]["id"]].List[k].sgFigurePic[2];
                        list.Add(BitConverter.GetBytes(mirror2));
                        list.Add(Encoding.UTF8.GetBytes(figure2));
                        eventLength += 4;
                        eventLength += list[9].Length;
                        string scene0 = this.listPage[(int) pageList[j]["id"]].List[k].sgBackgroundPic[0];
                        list.Add(Encoding.UTF8.GetBytes(scene0));
                        eventLength += list[10].Length;
                        string scene1 = this.listPage[(int) pageList[j]["id"]].List[k].sgBackgroundPic[1];
                        list.Add(Encoding.UTF8.GetBytes(scene1));
                        eventLength += list[11].Length;
                        string scene2 = this.listPage[(int) pageList[j]["id"]].List[k].sgBackgroundPic[2];
                        list.Add(Encoding.UTF8.GetBytes(scene2));
                        eventLength += list[12].Length;
                        int bgmValue = this.listPage[(int) pageList[j]["id"]].List[k].BgmValue;
                        list.Add(BitConverter.GetBytes(bgmValue));
                        eventLength += 4;
                        string sgBGM = this.listPage[(int) pageList[j]["id"]].List[k].sgBGM;
                        list.Add(Encoding.UTF8.GetBytes(sgBGM));
                        eventLength += list[14].Length;
                        int seValue = this.listPage[(int) pageList[j]["id"]].List[k].SeValue;
                        list.Add(BitConverter.GetBytes(seValue));
                        eventLength += 4;
                        string sgSE = this.listPage[(int) pageList[j]["id"]].List[k].sgSE;
                        list.Add(Encoding.UTF8.GetBytes(sgSE));
                        eventLength += list[16].Length;
                        int speed = this.listPage[(int) pageList[j]["id"]].List[k].sgSpeed;
                        list.Add(BitConverter.GetBytes(speed));
                        eventLength += 4;
                        int weather = this.listPage[(int) pageList[j]["id"]].List[k].sgWeather;
                        list.Add(BitConverter.GetBytes(weather));
                        eventLength += 4;
                        int vibration = Convert.ToInt32(this.listPage[(int) pageList[j]["id"]].List[k].sgVibration);
                        list.Add(BitConverter.GetBytes(vibration));
                        eventLength += 4;
                        int textStyle = this.listPage[(int) pageList[j]["id"]].List[k].TextStyle;
                        list.Add(BitConverter.GetBytes(textStyle));
                        eventLength += 4;
                        int textPosition = this.listPage[(int) pageList[j]["id"]].List[k].TextPosition;
                        list.Add(BitConverter.GetBytes(textPosition));
                        eventLength += 4;
                        int wait = this.listPage[(int) pageList[j]["id"]].List[k].Wait;
                        // From here to cgSwitch, each value is a 4-byte int and they follow each
                        // other in a fixed order. The reader depends on this order.
                        list.Add(BitConverter.GetBytes(wait));
                        int opacity0 = Convert.ToInt32(this.listPage[(int) pageList[j]["id"]].List[k].Opacity[0]);
                        list.Add(BitConverter.GetBytes(opacity0));
                        int opacity1 = Convert.ToInt32(this.listPage[(int) pageList[j]["id"]].List[k].Opacity[1]);
                        list.Add(BitConverter.GetBytes(opacity1));
                        int opacity2 = Convert.ToInt32(this.listPage[(int) pageList[j]["id"]].List[k].Opacity[2]);
                        list.Add(BitConverter.GetBytes(opacity2));
                        int backFade0 = Convert.ToInt32(this.listPage[(int) pageList[j]["id"]].List[k].BackFade[0]);
                        list.Add(BitConverter.GetBytes(backFade0));
                        int backFade1 = Convert.ToInt32(this.listPage[(int) pageList[j]["id"]].List[k].BackFade[1]);
                        list.Add(BitConverter.GetBytes(backFade1));
                        int backFade2 = Convert.ToInt32(this.listPage[(int) pageList[j]["id"]].List[k].BackFade[2]);
                        list.Add(BitConverter.GetBytes(backFade2));
                        int figureFade0 = Convert.ToInt32(this.listPage[(int) pageList[j]["id"]].List[k].FigureFade[0]);
                        list.Add(BitConverter.GetBytes(figureFade0));
                        int figureFade1 = Convert.ToInt32(this.listPage[(int) pageList[j]["id"]].List[k].FigureFade[1]);
                        list.Add(BitConverter.GetBytes(figureFade1));
                        int figureFade2 = Convert.ToInt32(this.listPage[(int) pageList[j]["id"]].List[k].FigureFade[2]);
                        list.Add(BitConverter.GetBytes(figureFade2));
                        int cgSwitch = Convert.ToInt32(this.listPage[(int) pageList[j]["id"]].List[k].Cgswitch);
                        list.Add(BitConverter.GetBytes(cgSwitch));
                        // Skips this event's own 4-byte length, which is filled in after its
                        // fields are written.
                        writer.Seek(((int) positions[2]) + 4, SeekOrigin.Begin);
                        for (int l = 0; l < list.Count; l++)
                        {
                            // Entries 1, 2, 3, 5, 7, 9, 10, 11, 12, 14 and 16 are the text fields
                            // and get a length prefix. The other 22 entries are ints and are
                            // written raw. An event whose only text is a 1-byte name, 2-byte text
                            // and "255,0,0" takes 88 + 11×4 + 10 = 142 bytes.
                            if ((((l != 1) && (l != 2)) && ((l != 3) && (l != 5))) && (((l != 7) && (l != 9)) && ((l != 10) && (l != 11))) && ((l != 12) && (l != 14) && (l != 16)))
                            {
                                writer.Write(list[l]);
                            }
                            else
                            {
                                writer.Write(list[l].Length);
                                writer.Write(list[l]);
                            }
                        }
                        positions[5] = writer.BaseStream.Position;
                        // The length excludes the length field itself, so for the example above it
                        // is 142. The writer then jumps back to the end of the record so the next
                        // event follows it.
                        eventLength = ((int) positions[5]) - ((int) positions[2]) - 4;
                        writer.Seek((int) positions[2], SeekOrigin.Begin);
                        writer.Write(eventLength);
                        writer.Seek((int) positions[5], SeekOrigin.Begin);
                    }
                    positions[4] = writer.BaseStream.Position;
                    // The page length is patched the same way. It covers the page name, the event
                    // count and all event records.
                    pageLength = ((int) positions[4]) - ((int) positions[1]) - 4;
                    writer.Seek((int) positions[1], SeekOrigin.Begin);
                    writer.Write(pageLength);
                    writer.Seek((int) positions[4], SeekOrigin.Begin);
                }
                positions[3] = writer.BaseStream.Position;
                // The scene length covers the name, page count and page record.
                storyLength = ((int) positions[3]) - ((int) positions[0]) - 4;
                writer.Seek((int) positions[0], SeekOrigin.Begin);
                writer.Write(storyLength);
                writer.Seek((int) positions[3], SeekOrigin.Begin);
            }
            // Only the checksum and packaging steps are inside this try. Exceptions here are
            // shown to the user, while failures in the body-writing code above propagate to the
            // caller.
            try
            {
                writer.Flush();
                writer.Close();
                // The file is reopened to read the body from byte 30 to the end, because the
                // checksum has to cover exactly what follows the header.
                stream = new FileStream(MainForm.path + @"\GameData.d", FileMode.Open);
                BinaryReader reader = new BinaryReader(stream);
                byte[] buffer = new byte[stream.Length - 30L];
                stream.Seek(30L, SeekOrigin.Begin);
                reader.Read(buffer, 0, buffer.Length);
                stream.Flush();
                stream.Close();
                writer.Close();
                Crc32 crc = new Crc32();
                crc.CrcAdd(buffer, buffer.Length);
                // The Crc32 helper's result over the body goes into the last 4 bytes of the
                // reserved header.
                uint checksum = crc.CrcGet();
                stream = new FileStream(MainForm.path + @"\GameData.d", FileMode.Open);
                writer = new BinaryWriter(stream);
                writer.Seek(0, SeekOrigin.Begin);
                // "AVGDAT" is 6 UTF-8 bytes. With the five ints (20 bytes) and the checksum (4
                // bytes), it fills exactly the 30 bytes reserved at the start. The 800 and 600
                // match the canvas size used by the drawing code.
                writer.Write(Encoding.UTF8.GetBytes("AVGDAT"));
                int version = 10;
                int structWByte = 0;
                int x = 800;
                int y = 600;
                int gametype = 1;
                foreach (int value in new int[] { version, structWByte, x, y, gametype })
                {
                    writer.Write(value);
                }
                writer.Write(checksum);
                writer.Flush();
                reader.Close();
                stream.Close();
                stream = new FileStream(MainForm.path + @"\GameData.d", FileMode.Open);
                reader = new BinaryReader(stream);
                // Reads back the whole file, header included, to wrap it.
                byte[] destinationArray = new byte[stream.Length];
                stream.Seek(0L, SeekOrigin.Begin);
                reader.Read(destinationArray, 0, destinationArray.Length);
                stream.Flush();
                stream.Close();
                writer.Close();
                byte[] buffer5 = BitConverter.GetBytes(destinationArray.Length);
                // Layout: gameCode bytes, then a 4-byte file length, then the file. The length is
                // placed right after gameCode.Length, so this buffer is exactly filled only when
                // gameCode is iProjectInfoSize bytes long.
                byte[] buffer6 = new byte[(MainForm.iProjectInfoSize + buffer5.Length) + destinationArray.Length];
                MainForm.gameCode.CopyTo(buffer6, 0);
                buffer5.CopyTo(buffer6, MainForm.gameCode.Length);
                destinationArray.CopyTo(buffer6, MainForm.gameCode.Length + buffer5.Length);
                // A return of 0 is the success branch. Any other value is shown to the user as an
                // error code, and GameData.d keeps the unwrapped contents.
                int num59 = MainForm.avgsfm.project_save_binary(buffer6, MainForm.retunGame);
                if (num59 == 0)
                {
                    // Copies the wrapped buffer's first gameCode.Length bytes back into gameCode,
                    // so any change project_save_binary made to that prefix carries into gameCode.
                    Array.Copy(buffer6, 0, MainForm.gameCode, 0, MainForm.gameCode.Length);
                    // Replaces GameData.d with the wrapped buffer, so on success the file on disk
                    // starts with gameCode.
                    stream = new FileStream(MainForm.path + @"\GameData.d", FileMode.Create);
                    writer = new BinaryWriter(stream);
                    writer.Write(buffer6);
                    reader.Close();
                    stream.Close();
                }
                else
                {
                    MessageBox.Show("导出数据失败，错误代码：" + num59.ToString() + "。", "错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            catch (Exception e)
            {
                // Only failures in the checksum and wrapping steps get here. Any stream still open
                // is closed so the file is not left locked.
                MessageBox.Show("导出数据失败：" + e.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                stream.Close();
            }
        }

        /// <summary>
        /// The toolbar button and the "系统设定" menu item both open the same system settings through
        /// systemSet.
        /// </summary>
        private void toolStripSystemButton_Click(object sender, EventArgs e)
        {
            this.systemSet();
        }

        private void lihui1_Click(object sender, EventArgs e)
        {
            // Figure slots 0, 1 and 2 match the left, centre and right positions that drawFigure
            // uses.
            this.FigureSet(0, "选择立绘（左）");
        }

        private void lihui2_Click(object sender, EventArgs e)
        {
            this.FigureSet(1, "选择立绘（中）");
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.FigureSet(2, "选择立绘（右）");
        }

        private void toolStripMusicButton_Click(object sender, EventArgs e)
        {
            this.musicSet();
        }

        private void 图像管理PToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.picturesSet();
        }

        private void backPic1_Click(object sender, EventArgs e)
        {
            // Background slots 0, 1 and 2 are the layers drawAll paints behind the figures (0 and
            // 1) and over them (2).
            this.BackgroundSet(0, "选择远景图", 2);
        }

        private void backPic2_Click(object sender, EventArgs e)
        {
            this.BackgroundSet(1, "选择背景图", 6);
        }

        private void backPic3_Click(object sender, EventArgs e)
        {
            this.BackgroundSet(2, "选择前景图", 3);
        }

        private void BGMbutton_Click(object sender, EventArgs e)
        {
            // Calls closeHotKey before opening the dialog and activatingHotKey after it, to
            // bracket the modal dialog.
            this.closeHotKey();
            // The dialog starts from the event's current BGM name and value.
            this.mb = new EventmusicBoard(this, @"音乐(Audio\BGM)", this.ms.sgBGM, this.ms.BgmValue);
            this.mb.ShowDialog();
            if (!this.mb.close)
            {
                // "(不变)" stores an empty name and "(静音)" stores "(无)". In both cases BgmValue is
                // left unchanged. Only a real track also takes the dialog's value.
                if (this.mb.selectText == "(不变)")
                {
                    this.ms.sgBGM = "";
                }
                else if (this.mb.selectText == "(静音)")
                {
                    this.ms.sgBGM = "(无)";
                }
                else
                {
                    this.ms.sgBGM = this.mb.selectText;
                    this.ms.BgmValue = this.mb.value;
                }
                this.addNewMs();
            }
            this.activatingHotKey();
            // Runs even when the dialog was closed. With several events selected, the change goes
            // through editEventAll with code 8. With none selected, indexing selectListNum throws,
            // and the empty catch ignores it.
            try
            {
                if (this.selectListNum.Count > 1)
                {
                    this.editEventAll(8, 0);
                }
                else
                {
                    this.editEvent(this.selectListNum[0], this.ms);
                }
            }
            catch
            {
            }
        }

        private void SEbutton_Click(object sender, EventArgs e)
        {
            this.closeHotKey();
            // Same flow as the BGM button, but for sgSE and SeValue. editEventAll is called with
            // code 9.
            this.mb = new EventmusicBoard(this, @"音效(Audio\SE)", this.ms.sgSE, this.ms.SeValue);
            this.mb.ShowDialog();
            if (!this.mb.close)
            {
                if (this.mb.selectText == "(不变)")
                {
                    this.ms.sgSE = "";
                }
                else if (this.mb.selectText == "(静音)")
                {
                    this.ms.sgSE = "(无)";
                }
                else
                {
                    this.ms.sgSE = this.mb.selectText;
                    this.ms.SeValue = this.mb.value;
                }
                this.addNewMs();
            }
            this.activatingHotKey();
            try
            {
                if (this.selectListNum.Count > 1)
                {
                    this.editEventAll(9, 0);
                }
                else
                {
                    this.editEvent(this.selectListNum[0], this.ms);
                }
            }
            catch
            {
            }
        }

        private void 系统设定SToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.systemSet();
        }

        private void 音乐管理MToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.musicSet();
        }

        private void closeHotKey()
        {
        }

        private void activatingHotKey()
        {
        }

        private void 立绘1ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each menu shortcut does nothing while splitContainerMain is hidden, so it cannot act
            // when the editing area is not shown.
            if (this.splitContainerMain.Visible)
            {
                this.FigureSet(0, "选择立绘（左）");
            }
        }

        private void 立绘2ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.splitContainerMain.Visible)
            {
                this.FigureSet(1, "选择立绘（中）");
            }
        }

        private void 立绘3ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.splitContainerMain.Visible)
            {
                this.FigureSet(2, "选择立绘（右）");
            }
        }

        private void 背景图1ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.splitContainerMain.Visible)
            {
                this.BackgroundSet(0, "选择远景图", 2);
            }
        }

        private void 背景图2ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.splitContainerMain.Visible)
            {
                this.BackgroundSet(1, "选择背景图", 6);
            }
        }

        private void 背景图3ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.splitContainerMain.Visible)
            {
                this.BackgroundSet(2, "选择前景图", 3);
            }
        }

        private void 对话框ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.splitContainerMain.Visible)
            {
                this.InputText();
            }
        }

        /// <summary>
        /// Moves the selection one event up, stopping at the first event. This happens only when a
        /// level-2 tree node is selected. A null SelectedNode or an empty selection throws, and the
        /// empty catches ignore it.
        /// </summary>
        private void 上ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.splitContainerMain.Visible)
            {
                try
                {
                    if (this.MaintreeView.SelectedNode.Level == 2)
                    {
                        try
                        {
                            if (this.selectListNum[0] <= 0)
                            {
                                this.selectEventPanl(0);
                            }
                            else
                            {
                                this.selectEventPanl(this.selectListNum[0] - 1);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                }
            }
        }

        private void 下ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.splitContainerMain.Visible)
            {
                try
                {
                    if (this.MaintreeView.SelectedNode.Level == 2)
                    {
                        try
                        {
                            // Stops at the last event. If the selection lookup throws, for example
                            // because nothing is selected, the catch below selects the last event
                            // instead.
                            if (this.selectListNum[0] >= (this.listEvent.Count - 1))
                            {
                                this.selectEventPanl(this.listEvent.Count - 1);
                            }
                            else
                            {
                                this.selectEventPanl(this.selectListNum[0] + 1);
                            }
                        }
                        catch
                        {
                            this.selectEventPanl(this.listEvent.Count - 1);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Appends the current ms as a new event when a level-2 node is selected.
        /// </summary>
        private void 添加ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.splitContainerMain.Visible)
            {
                try
                {
                    if (this.MaintreeView.SelectedNode.Level == 2)
                    {
                        // With clearMessage set, the editor then starts from a blank Message. The
                        // cached figure and background images are dropped so the canvas does not
                        // show the old event. Otherwise ms and the cached images are left as they
                        // are.
                        if (this.clearMessage)
                        {
                            this.addMessageList(this.ms);
                            this.ms = new Message();
                            for (int i = 0; i < 3; i++)
                            {
                                this.FigureImage[i] = null;
                                this.mBackImages[i] = null;
                            }
                            this.MainpictureBox.Refresh();
                        }
                        else
                        {
                            this.addMessageList(this.ms);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        private void 对话框2ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.splitContainerMain.Visible)
            {
                this.InputText();
            }
        }

        private void MainpictureBox_Paint(object sender, PaintEventArgs e)
        {
            this.drawAll(e.Graphics);
        }

        private void drawAll(Graphics g)
        {
            // Drawing uses a fixed 800 by 600 coordinate space. With zoom on, it is scaled to the
            // panel height. For example, a 450-pixel panel gives 0.75.
            g.SmoothingMode = SmoothingMode.AntiAlias;
            if (this.zoom)
            {
                this.zoom_proportion = ((double) this.panel1.Size.Height) / 600.0;
                g.ScaleTransform((float) this.zoom_proportion, (float) this.zoom_proportion);
            }
            try
            {
                // Layer order: far background (0), background (1), left figure, right figure,
                // centre figure over both sides, then foreground (2) over the figures, and last
                // the message window, name and text.
                if (this.ms.sgBackgroundPic[0] != "")
                {
                    this.drawBack(g, 0);
                }
                if (this.ms.sgBackgroundPic[1] != "")
                {
                    this.drawBack(g, 1);
                }
                if (this.ms.sgFigurePic[0] != "")
                {
                    this.drawFigure(g, 0, 0, this.ms.Mirror[0]);
                }
                if (this.ms.sgFigurePic[2] != "")
                {
                    this.drawFigure(g, 2, 2, this.ms.Mirror[2]);
                }
                if (this.ms.sgFigurePic[1] != "")
                {
                    this.drawFigure(g, 1, 1, this.ms.Mirror[1]);
                }
                if (this.ms.sgBackgroundPic[2] != "")
                {
                    this.drawBack(g, 2);
                }
                // When there is no text, the help box is drawn instead of the message window, but
                // only when sys.MessageHelp is set.
                if (this.ms.sgText != "")
                {
                    this.drawMessageWin(g, this.ms.TextPosition, this.ms.TextStyle);
                }
                else if (this.sys.MessageHelp)
                {
                    this.drawHelpMessage(g);
                }
                // The name is drawn whenever it is not empty, even with no text.
                if (this.ms.Name != "")
                {
                    this.drawName(g, this.ms.Name, this.ms.TextPosition, this.ms.TextStyle);
                }
                if (this.ms.sgText != "")
                {
                    this.drawText(g, this.ms.sgText, this.ms.TextPosition);
                }
            }
            catch
            {
                // drawBack and drawFigure handle their own errors, so this box comes from the
                // other steps. It appears again on every repaint while the fault lasts.
                MessageBox.Show("图像区域绘制失败。", "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void drawHelpMessage(Graphics g)
        {
            // At y = 455 the 140-high box ends at 595, leaving a 5-pixel margin at the
            // bottom. x = 5 with width 790 leaves 5 pixels on each side.
            Point location = new Point(5, 455);
            try
            {
                // Position 1 centres the box: (600 − 140) / 2 = 230. Any other position, or a
                // failed read of ms, keeps the bottom position.
                if (this.ms.TextPosition == 0)
                {
                    location.Y = 5;
                }
                else if (this.ms.TextPosition == 1)
                {
                    location.Y = 230;
                }
                else if (this.ms.TextPosition == 2)
                {
                    location.Y = 455;
                }
            }
            catch
            {
            }
            Rectangle rect = new Rectangle(location, new System.Drawing.Size(790, 140));
            // Alpha 160 draws the box part-transparent over the scene.
            Pen pen = new Pen(Color.FromArgb(160, 0, 0, 0));
            Brush brush = new SolidBrush(Color.FromArgb(160, 255, 255, 255));
            g.FillRectangle(brush, rect);
            g.DrawRectangle(pen, rect);
            pen.Dispose();
            brush.Dispose();
            Font font = new Font(this.sys.FontName, 25f);
            brush = new SolidBrush(Color.FromArgb(255, 60, 60, 60));
            try
            {
                // Shows the first hint only when a level-2 tree node is selected. A null
                // SelectedNode throws, and the catch shows the second hint.
                if (this.MaintreeView.SelectedNode.Level == 2)
                {
                    g.DrawString("点击此处设置对话内容", font, brush, 220f, location.Y + 55);
                }
                else
                {
                    g.DrawString("只有先选择剧情段才能设置对话呦", font, brush, 160f, location.Y + 55);
                }
            }
            catch
            {
                g.DrawString("只有先选择剧情段才能设置对话呦", font, brush, 160f, location.Y + 55);
            }
            font.Dispose();
            brush.Dispose();
        }

        private void drawMessageWin(Graphics g, int Position, int style)
        {
            // Position 0 places the window MY pixels from the top, position 1 centres it, and
            // position 2 places it MY pixels above the bottom. With a 150-high window and MY 10,
            // the results are 10, 225 and 440. Any other value leaves y at 0.
            int y = 0;
            try
            {
                switch (Position)
                {
                    case 0:
                        y = this.sys.MY;
                        break;

                    case 1:
                        y = (600 - this.messageImage.Height) / 2;
                        break;

                    case 2:
                        y = (600 - this.messageImage.Height) - this.sys.MY;
                        break;
                }
            }
            catch
            {
            }
            try
            {
                // Only style 0 draws the window image. If messageImage is null, the draw throws
                // and is ignored.
                if (style == 0)
                {
                    g.DrawImage(this.messageImage, this.sys.MX, y, this.messageImage.Width, this.messageImage.Height);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// y selects the cached image and type selects the slot position. Callers pass the same
        /// value for both.
        /// </summary>
        private void drawFigure(Graphics g, int num, int type, bool mirror)
        {
            if (this.FigureImage[num] != null)
            {
                int x = 0;
                try
                {
                    // With the centre slot empty, the side figures are centred at x = 200 and 600.
                    // A 300-wide figure then starts at 50 or 450. With a centre figure present,
                    // they move out to 160 and 640 to make room.
                    if (this.ms.sgFigurePic[1] == "")
                    {
                        switch (type)
                        {
                            case 0:
                                x = 200 - (this.FigureImage[num].Width / 2);
                                break;

                            case 1:
                                x = (800 - this.FigureImage[num].Width) / 2;
                                break;

                            case 2:
                                x = 600 - (this.FigureImage[num].Width / 2);
                                break;
                        }
                    }
                    else
                    {
                        switch (type)
                        {
                            case 0:
                                x = 160 - (this.FigureImage[num].Width / 2);
                                break;

                            case 1:
                                x = (800 - this.FigureImage[num].Width) / 2;
                                break;

                            case 2:
                                x = 640 - (this.FigureImage[num].Width / 2);
                                break;
                        }
                    }
                    // Figures are bottom-aligned: the top is 600 minus the image height. They are
                    // drawn at their own size, with no scaling.
                    g.DrawImage(this.FigureImage[num], x, 600 - this.FigureImage[num].Height, this.FigureImage[num].Width, this.FigureImage[num].Height);
                }
                catch
                {
                }
            }
        }

        private void drawBack(Graphics g, int num)
        {
            if (this.mBackImages[num] != null)
            {
                try
                {
                    // The image is drawn from the origin at its own size. It is not stretched to
                    // 800 by 600.
                    g.DrawImage(this.mBackImages[num], 0, 0, this.mBackImages[num].Width, this.mBackImages[num].Height);
                }
                catch
                {
                }
            }
        }

        private void drawName(Graphics g, string text, int Position, int style)
        {
            // Per-event colour with the system font and size. The size is in pixels, not points.
            SolidBrush brush = new SolidBrush(this.ms.NameColor);
            Font font = new Font(this.sys.NameFont, this.sys.NameSize, FontStyle.Regular, GraphicsUnit.Pixel);
            // These defaults stay only if reading the settings or messageImage throws before they
            // are set.
            int y = 425;
            int x = 10;
            try
            {
                x = this.sys.MX + this.sys.NX;
                switch (Position)
                {
                    case 0:
                        // Position 0 puts the name plate near the bottom edge of the top window.
                        // Positions 1 and 2 put it above the window, NY pixels down. With a
                        // 150-high window, MY 10, a 40-high plate and NY 5, position 2 gives 600 −
                        // 150 − 10 − 40 + 5 = 405.
                        y = (this.messageImage.Height + this.sys.MY) - this.sys.NY;
                        break;

                    case 1:
                        y = (((600 - this.messageImage.Height) / 2) - this.nameImage.Height) + this.sys.NY;
                        break;

                    case 2:
                        y = (((600 - this.messageImage.Height) - this.sys.MY) - this.nameImage.Height) + this.sys.NY;
                        break;
                }
                // The plate image is drawn only for style 0. The name text is drawn for every
                // style.
                if (style == 0)
                {
                    try
                    {
                        g.DrawImage(this.nameImage, x, y, this.nameImage.Width, this.nameImage.Height);
                    }
                    catch
                    {
                    }
                }
                if (!this.sys.Namecenter)
                {
                    // The name is offset by NamePoint plus 3 pixels on each axis from the plate's
                    // corner.
                    g.DrawString(text, font, brush, (float) ((x + this.sys.NamePoint.X) + 3), (float) ((y + this.sys.NamePoint.Y) + 3));
                }
                else
                {
                    SizeF ef = g.MeasureString(text, font);
                    // Centred mode ignores NamePoint.X. It centres the measured text inside the
                    // plate width.
                    g.DrawString(text, font, brush, (float) (x + ((this.nameImage.Width - ef.Width) / 2f)), (float) ((y + this.sys.NamePoint.Y) + 3));
                }
            }
            catch
            {
                // If any step above fails, the name is still drawn with NamePoint only, without
                // the 3-pixel offset.
                g.DrawString(text, font, brush, (float) (x + this.sys.NamePoint.X), (float) (y + this.sys.NamePoint.Y));
            }
            font.Dispose();
            brush.Dispose();
        }
    }
}
