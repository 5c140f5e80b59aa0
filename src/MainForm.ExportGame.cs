/*
 * Exports the project as GameData.d in the project folder and starts the runtime from the editor.
 * writeBinary writes a settings block and then every chapter, its pages and each page's messages.
 * It fills in each block's byte size once the block's end position is known. It then computes a
 * Crc32 over the body, writes a 30-byte header in front, wraps the whole file behind the gameCode
 * prefix for avgsfm.project_save_binary, and on success rewrites GameData.d with that buffer.
 * startGame and startStory stop audio, write the data, switch the working directory to path, save
 * the project and start AvgSim.r32 through CreateProcess.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.IO.Compression;
using AVGTOOL.Entity;
using AVGTOOL.Dialog;
using AVGTOOL.Other;
using AVGTOOL.Root;
using ICSharpCode.SharpZipLib.Zip;
using static AVGTOOL.message.MessageCommom;

namespace AVGTOOL
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Builds GameData.d from sys, deploy, adUnder, projectMsg, storyInfos and listPage. DEBUG
        /// is stored in the header as the game type and also decides which text fills the project
        /// message entries; startGame passes 0. Errors after the body is written show a message
        /// box, while exceptions thrown before the try block reach the caller.
        /// </summary>
        public void writeBinary(int DEBUG, int show = 0, string endText = "")
        {
            // Passes the project folder and deploy[2], the same title that is stored as a settings
            // entry further down.
            newObjWin.setup_setting_ini(path, deploy[2]);
            // FileMode.Create truncates any earlier GameData.d, so every export starts from an
            // empty file.
            FileStream fs = new FileStream(path + "\\GameData.d", FileMode.Create);
            BinaryWriter bw = new BinaryWriter(fs);
            // Reserves 30 bytes for the header, which is written only after the CRC is known: 6
            // bytes of "AVGDAT", five Int32 values and the UInt32 CRC, so 6 + 20 + 4 = 30.
            bw.Seek(30, SeekOrigin.Current);
            // Settings entries go in a fixed order, and each entry's list index decides below
            // whether it gets a length prefix. Inserting or reordering an entry therefore means
            // updating both index tests.
            List<byte[]> list = new List<byte[]>();
            list.Add(Encoding.UTF8.GetBytes(sys.TitlePic));
            list.Add(Encoding.UTF8.GetBytes(sys.TitleBGM));
            list.Add(Encoding.UTF8.GetBytes(sys.EnterSE));
            list.Add(Encoding.UTF8.GetBytes(sys.ChooseSE));
            list.Add(Encoding.UTF8.GetBytes(sys.ErrorSE));
            list.Add(Encoding.UTF8.GetBytes(sys.WarningSE));
            list.Add(Encoding.UTF8.GetBytes(sys.MessageSkins));
            list.Add(Encoding.UTF8.GetBytes(sys.Skins));
            // From index 8 on, numeric values are stored as their raw BitConverter bytes, with no
            // prefix.
            list.Add(BitConverter.GetBytes(sys.ButtonX));
            list.Add(BitConverter.GetBytes(sys.ButtonY));
            list.Add(BitConverter.GetBytes(sys.ButtonIndex));
            // Converted to Int32 so each switch is written as four bytes.
            Int32 opencg = Convert.ToInt32(sys.OpenCG);
            Int32 openbgm = Convert.ToInt32(sys.OpenBGM);
            list.Add(BitConverter.GetBytes(opencg));
            list.Add(BitConverter.GetBytes(openbgm));
            list.Add(Encoding.UTF8.GetBytes(sys.FontName));
            list.Add(BitConverter.GetBytes(sys.FontSize));
            list.Add(BitConverter.GetBytes(sys.TextPoint.X));
            list.Add(BitConverter.GetBytes(sys.TextPoint.Y));
            // Colours are stored as decimal "R,G,B" text (white becomes "255,255,255") and written
            // as a length-prefixed string.
            string fontColor = sys.FontColor.R + "," + sys.FontColor.G + "," + sys.FontColor.B;
            list.Add(Encoding.UTF8.GetBytes(fontColor));
            list.Add(Encoding.UTF8.GetBytes(sys.NameFont));
            list.Add(BitConverter.GetBytes(sys.NameSize));
            list.Add(BitConverter.GetBytes(sys.NamePoint.X));
            list.Add(BitConverter.GetBytes(sys.NamePoint.Y));
            string nameColor = sys.NameColor.R + "," + sys.NameColor.G + "," + sys.NameColor.B;
            list.Add(Encoding.UTF8.GetBytes(nameColor));
            list.Add(Encoding.UTF8.GetBytes(sys.NameSkins));
            list.Add(BitConverter.GetBytes(sys.MX));
            list.Add(BitConverter.GetBytes(sys.MY));
            list.Add(BitConverter.GetBytes(sys.NX));
            list.Add(BitConverter.GetBytes(sys.NY));
            int Namecenter = Convert.ToInt32(sys.Namecenter);
            list.Add(BitConverter.GetBytes(Namecenter));

            // Index 29 is the window title from deploy[2], and index 30 is adUnder as Int32.
            string windowtitle = deploy[2];
            list.Add(Encoding.UTF8.GetBytes(windowtitle));
            int adBottom = Convert.ToInt32(adUnder);
            list.Add(BitConverter.GetBytes(adBottom));

            // Project messages take indices 31 onward, one per projectMsg entry. Both branches add
            // the same number of entries, so the layout is identical either way.
            if (DEBUG == 1)
            {
                for (int i = 0; i < projectMsg.Length; i++)
                {
                    byte[] right = Encoding.UTF8.GetBytes(projectMsg[i]);

                    list.Add(right);
                }
            }
            else
            {
                // Any DEBUG value other than 1 writes the same fixed text in place of every
                // projectMsg entry.
                for (int i = 0; i < projectMsg.Length; i++)
                {
                    byte[] right = Encoding.UTF8.GetBytes("您误删除AVG游戏作者内容，请修改汉枭网页源代码，或免付费获取游戏，或安装AVG标准版使用。");
                    list.Add(right);
                }
            }
            // Computes the size of the settings block: raw bytes for the fixed-width indices, and
            // 4 + length for every other entry, so a TitlePic of "a.png" adds 4 + 5 = 9. The index
            // set must match the one in the writing loop, or the stored size will not match the
            // bytes that follow it.
            int iSettingSize = 0;
            for (int i = 0; i < list.Count; i++)
            {
                if (i == 8 || i == 9 || i == 10 || i == 11 || i == 12 || i == 14 || i == 15 || i == 16 || i == 19 || i == 20 || i == 21 || i == 24 || i == 25 || i == 26 || i == 27 || i == 28 || i == 30)
                    iSettingSize += list[i].Length;
                else
                    iSettingSize += (4 + list[i].Length);
            }
            // The block size comes first, so a reader can skip the whole settings block.
            bw.Write(iSettingSize);
            // Strings are written as an Int32 byte count followed by their UTF-8 bytes;
            // fixed-width entries are written bare.
            for (int i = 0; i < list.Count; i++)
            {
                if (i == 8 || i == 9 || i == 10 || i == 11 || i == 12 || i == 14 || i == 15 || i == 16 || i == 19 || i == 20 || i == 21 || i == 24 || i == 25 || i == 26 || i == 27 || i == 28 || i == 30)
                    bw.Write(list[i]);
                else
                {
                    bw.Write(list[i].Length);
                    bw.Write(list[i]);
                }
            }
            list.Clear();
            // Writes the chapter count, then one block per chapter in storyInfos order.
            int count = storyInfos.List.Count;
            bw.Write(count);
            // pos holds block starts and ends: 0 and 3 for the chapter, 1 and 4 for the page, 2
            // and 5 for the message.
            long[] pos = new long[6];
            for (int i = 0; i < storyInfos.List.Count; i++)
            {
                pos[0] = bw.BaseStream.Position;
                // This running total is replaced by the measured size at the end of the chapter,
                // and only that measured value is written.
                Int32 StorySize = 0;
                string storyName = (string)storyInfos.List[i]["name"];
                byte[] storyName_b = Encoding.UTF8.GetBytes(storyName);
                StorySize += storyName_b.Length;
                // The pageList Hashtables supply "id" here; the page name written below comes from
                // listPage, not from the Hashtable.
                List<Hashtable> pageList = (List<Hashtable>)storyInfos.List[i]["pageList"];
                count = pageList.Count;
                StorySize += 4;

                // Jumps past the 4-byte size slot. The chapter layout is size, name length, name
                // bytes and page count, followed by the page blocks.
                bw.Seek((int)pos[0] + 4, SeekOrigin.Begin);
                bw.Write(storyName_b.Length);
                bw.Write(storyName_b);
                bw.Write(count);
                for (int j = 0; j < pageList.Count; j++)
                {
                    pos[1] = bw.BaseStream.Position;
                    Int32 pageSize = 0;
                    // Pages are looked up in listPage by their stored id, not by their position in
                    // the chapter, so listPage needs an entry at every id that storyInfos uses.
                    count = listPage[(int)pageList[j]["id"]].List.Count;
                    pageSize += 4;
                    string pageName = listPage[(int)pageList[j]["id"]].Name;
                    byte[] pageName_b = Encoding.UTF8.GetBytes(pageName);
                    StorySize += pageName_b.Length;

                    // The page layout mirrors the chapter: size slot, name length, name bytes and
                    // message count, then the message records.
                    bw.Seek((int)pos[1] + 4, SeekOrigin.Begin);
                    bw.Write(pageName_b.Length);
                    bw.Write(pageName_b);
                    bw.Write(count);
                    for (int k = 0; k < listPage[(int)pageList[j]["id"]].List.Count; k++)
                    {
                        pos[2] = bw.BaseStream.Position;
                        Int32 _bytesCount = 0;
                        // The shared list is reused for each message; indices 0 to 32 here have
                        // their own meaning, independent of the settings indices above.
                        list.Clear();
                        // Message record order: priority, name, text, name colour, three
                        // mirror-flag and figure-picture pairs, three background pictures, BGM
                        // value and file, SE value and file, speed, weather, vibration, text
                        // style, text position, wait, three opacity values, three background fade
                        // values, three figure fade values and the cg switch.
                        Int32 sgPriority = listPage[(int)pageList[j]["id"]].List[k].sgPriority;
                        list.Add(BitConverter.GetBytes(sgPriority));
                        _bytesCount += 4;
                        string name = listPage[(int)pageList[j]["id"]].List[k].Name;
                        list.Add(Encoding.UTF8.GetBytes(name));
                        _bytesCount += list[1].Length;
                        string sgText = listPage[(int)pageList[j]["id"]].List[k].sgText;
                        list.Add(Encoding.UTF8.GetBytes(sgText));
                        _bytesCount += list[2].Length;
                        // Reuses fontColor to hold this message's name colour as "R,G,B" text.
                        fontColor = listPage[(int)pageList[j]["id"]].List[k].NameColor.R + "," + listPage[(int)pageList[j]["id"]].List[k].NameColor.G + "," + listPage[(int)pageList[j]["id"]].List[k].NameColor.B;
                        list.Add(Encoding.UTF8.GetBytes(fontColor));
                        _bytesCount += list[3].Length;
                        // Each figure slot 0 to 2 adds its mirror flag as Int32, followed by the
                        // figure file name.
                        Int32 mirror0 = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].Mirror[0]);
                        string figure0 = listPage[(int)pageList[j]["id"]].List[k].sgFigurePic[0];
                        list.Add(BitConverter.GetBytes(mirror0));
                        list.Add(Encoding.UTF8.GetBytes(figure0));
                        _bytesCount += 4;
                        _bytesCount += list[5].Length;
                        Int32 mirror1 = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].Mirror[1]);
                        string figure1 = listPage[(int)pageList[j]["id"]].List[k].sgFigurePic[1];
                        list.Add(BitConverter.GetBytes(mirror1));
                        list.Add(Encoding.UTF8.GetBytes(figure1));
                        _bytesCount += 4;
                        _bytesCount += list[7].Length;
                        Int32 mirror2 = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].Mirror[2]);
                        string figure2 = listPage[(int)pageList[j]["id"]].List[k].sgFigurePic[2];
                        list.Add(BitConverter.GetBytes(mirror2));
                        list.Add(Encoding.UTF8.GetBytes(figure2));
                        _bytesCount += 4;
                        _bytesCount += list[9].Length;
                        string scene0 = listPage[(int)pageList[j]["id"]].List[k].sgBackgroundPic[0];
                        list.Add(Encoding.UTF8.GetBytes(scene0));
                        _bytesCount += list[10].Length;
                        string scene1 = listPage[(int)pageList[j]["id"]].List[k].sgBackgroundPic[1];
                        list.Add(Encoding.UTF8.GetBytes(scene1));
                        _bytesCount += list[11].Length;
                        string scene2 = listPage[(int)pageList[j]["id"]].List[k].sgBackgroundPic[2];
                        list.Add(Encoding.UTF8.GetBytes(scene2));
                        _bytesCount += list[12].Length;
                        Int32 BGMV = listPage[(int)pageList[j]["id"]].List[k].BgmValue;
                        list.Add(BitConverter.GetBytes(BGMV));
                        _bytesCount += 4;
                        string sgBgm = listPage[(int)pageList[j]["id"]].List[k].sgBGM;
                        list.Add(Encoding.UTF8.GetBytes(sgBgm));
                        _bytesCount += list[14].Length;
                        Int32 SEV = listPage[(int)pageList[j]["id"]].List[k].SeValue;
                        list.Add(BitConverter.GetBytes(SEV));
                        _bytesCount += 4;
                        string sgSe = listPage[(int)pageList[j]["id"]].List[k].sgSE;
                        list.Add(Encoding.UTF8.GetBytes(sgSe));
                        _bytesCount += list[16].Length;
                        Int32 sgSpeed = listPage[(int)pageList[j]["id"]].List[k].sgSpeed;
                        list.Add(BitConverter.GetBytes(sgSpeed));
                        _bytesCount += 4;
                        Int32 sgWeather = listPage[(int)pageList[j]["id"]].List[k].sgWeather;
                        list.Add(BitConverter.GetBytes(sgWeather));
                        _bytesCount += 4;
                        Int32 sgVibration = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].sgVibration);
                        list.Add(BitConverter.GetBytes(sgVibration));
                        _bytesCount += 4;
                        Int32 sgStyle = listPage[(int)pageList[j]["id"]].List[k].TextStyle;
                        list.Add(BitConverter.GetBytes(sgStyle));
                        _bytesCount += 4;
                        Int32 sgTextPosition = listPage[(int)pageList[j]["id"]].List[k].TextPosition;
                        list.Add(BitConverter.GetBytes(sgTextPosition));
                        _bytesCount += 4;
                        Int32 sgWait = listPage[(int)pageList[j]["id"]].List[k].Wait;
                        list.Add(BitConverter.GetBytes(sgWait));

                        // Opacity, background fade and figure fade are each stored as three Int32
                        // values in slot order 0, 1, 2.
                        Int32 sgOp1 = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].Opacity[0]);
                        list.Add(BitConverter.GetBytes(sgOp1));
                        Int32 sgOp2 = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].Opacity[1]);
                        list.Add(BitConverter.GetBytes(sgOp2));
                        Int32 sgOp3 = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].Opacity[2]);
                        list.Add(BitConverter.GetBytes(sgOp3));


                        Int32 sgFa1 = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].BackFade[0]);
                        list.Add(BitConverter.GetBytes(sgFa1));
                        Int32 sgFa2 = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].BackFade[1]);
                        list.Add(BitConverter.GetBytes(sgFa2));
                        Int32 sgFa3 = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].BackFade[2]);
                        list.Add(BitConverter.GetBytes(sgFa3));


                        Int32 sgFfa1 = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].FigureFade[0]);
                        list.Add(BitConverter.GetBytes(sgFfa1));
                        Int32 sgFfa2 = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].FigureFade[1]);
                        list.Add(BitConverter.GetBytes(sgFfa2));
                        Int32 sgFfa3 = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].FigureFade[2]);
                        list.Add(BitConverter.GetBytes(sgFfa3));



                        Int32 _cgswitch = Convert.ToInt32(listPage[(int)pageList[j]["id"]].List[k].Cgswitch);

                        list.Add(BitConverter.GetBytes(_cgswitch));

                        // Jumps past the message's size slot before writing its entries.
                        bw.Seek((int)pos[2] + 4, SeekOrigin.Begin);
                        for (int z = 0; z < list.Count; z++)
                        {
                            // Exactly indices 1, 2, 3, 5, 7, 9, 10, 11, 12, 14 and 16 are strings
                            // and get a length prefix. Every other message entry is a 4-byte
                            // Int32.
                            if (z == 1 || z == 2 || z == 3
                                || z == 5 || z == 7 || z == 9
                                || z == 10 || z == 11 || z == 12
                                || z == 14 || z == 16)
                            {
                                bw.Write(list[z].Length);
                                bw.Write(list[z]);
                            }
                            else
                                bw.Write(list[z]);
                        }
                        // Fills in the message size as end minus start minus the 4-byte slot
                        // itself: a record starting at offset 1000 whose entries take 120 bytes
                        // ends at 1124 and stores 120. The writer then returns to the end so the
                        // next record follows directly.
                        pos[5] = bw.BaseStream.Position;
                        _bytesCount = (int)pos[5] - (int)pos[2] - 4;
                        bw.Seek((int)pos[2], SeekOrigin.Begin);
                        bw.Write(_bytesCount);
                        bw.Seek((int)pos[5], SeekOrigin.Begin);
                    }
                    // The same fill-in for the page; its size covers all of its message records,
                    // including their own size fields.
                    pos[4] = bw.BaseStream.Position;
                    pageSize = (int)pos[4] - (int)pos[1] - 4;
                    bw.Seek((int)pos[1], SeekOrigin.Begin);
                    bw.Write(pageSize);
                    bw.Seek((int)pos[4], SeekOrigin.Begin);
                }
                // The same fill-in for the chapter, covering its name, page count and all of its
                // page blocks.
                pos[3] = bw.BaseStream.Position;
                StorySize = (int)pos[3] - (int)pos[0] - 4;
                bw.Seek((int)pos[0], SeekOrigin.Begin);
                bw.Write(StorySize);
                bw.Seek((int)pos[3], SeekOrigin.Begin);
            }
            // The finished file is closed and reopened several times: once to read the body for
            // the CRC, once to write the header over the reserved 30 bytes, and once to read the
            // complete file.
            try
            {
                bw.Flush();
                bw.Close();
                fs = new FileStream(path + "\\GameData.d", FileMode.Open);
                BinaryReader br = new BinaryReader(fs);
                // Reads everything after the reserved header, so the CRC covers only the settings
                // and story blocks.
                byte[] bSet = new byte[fs.Length - 30];
                fs.Seek(30, SeekOrigin.Begin);
                br.Read(bSet, 0, bSet.Length);
                fs.Flush();
                fs.Close();
                br.Close();
                // The CRC value becomes the last header field.
                Crc32 crc = new Crc32();
                crc.CrcAdd(bSet, bSet.Length);
                uint fCrc32 = crc.CrcGet();
                fs = new FileStream(path + "\\GameData.d", FileMode.Open);
                bw = new BinaryWriter(fs);
                // Header: "AVGDAT", version 10, a zero field, x 800, y 600, DEBUG as game type,
                // then the CRC. Together these fill exactly the 30 reserved bytes.
                bw.Seek(0, SeekOrigin.Begin);
                bw.Write(Encoding.UTF8.GetBytes("AVGDAT"));
                int version = 10;
                int structWByte = 0;
                int x = 800;
                int y = 600;
                int gametype = DEBUG;
                int[] bydata = new int[] { version, structWByte, x, y, gametype };
                foreach (int each in bydata)
                {
                    bw.Write(each);
                }
                bw.Write(fCrc32);
                bw.Flush();
                bw.Close();
                fs.Close();
                // Reads the complete file, header included, so it can be wrapped for
                // project_save_binary.
                fs = new FileStream(path + "\\GameData.d", FileMode.Open);
                br = new BinaryReader(fs);
                byte[] byhead = new byte[fs.Length];
                fs.Seek(0, SeekOrigin.Begin);
                br.Read(byhead, 0, byhead.Length);
                fs.Flush();
                fs.Close();
                br.Close();
                byte[] bySetLen = BitConverter.GetBytes(byhead.Length);
                // Buffer layout is the gameCode prefix, the Int32 file length, then the file
                // bytes. The buffer is sized with iProjectInfoSize but filled at gameCode.Length
                // offsets, so gameCode must be exactly iProjectInfoSize bytes long.
                byte[] send = new byte[iProjectInfoSize + bySetLen.Length + byhead.Length];
                gameCode.CopyTo(send, 0);
                bySetLen.CopyTo(send, gameCode.Length);
                byhead.CopyTo(send, gameCode.Length + bySetLen.Length);
                // Only a result of 0 counts as success. Any other value is shown as an error code,
                // and GameData.d keeps the header-and-body form written above.
                int iResult = avgsfm.project_save_binary(send, retunGame);
                if (iResult == 0)
                {
                    // The buffer's prefix is copied back into gameCode after the call. GameData.d
                    // is then replaced with the whole buffer, so the final file starts with that
                    // prefix and the length field.
                    System.Array.Copy(send, 0, gameCode, 0, gameCode.Length);
                    fs = new FileStream(path + "\\GameData.d", FileMode.Create);
                    bw = new BinaryWriter(fs);
                    bw.Write(send);
                    bw.Close();
                    fs.Close();
                }
                else
                {
                    MessageBox.Show("导出数据失败，错误代码：" + iResult.ToString() + "。", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception e)
            {
                // Closes whichever stream fs last referred to.
                MessageBox.Show("导出数据失败：" + e.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                fs.Close();
            }
        }
        /// <summary>
        /// Passes the project folder to openWeb.
        /// </summary>
        private void 打开游戏ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            openWeb(path);
        }
        /// <summary>
        /// Hot keys are off while the modal dialog runs. On OK, the tree root takes its title from
        /// deploy[2] and the project is marked unsaved.
        /// </summary>
        private void 更改游戏标题ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            closeHotKey();
            chageObj chageWin = new chageObj(this);
            chageWin.ShowDialog();
            if (chageWin.OK)
            {
                MaintreeView.TopNode.Text = deploy[2];
                saved = false;
                titleNameChange(saved);
            }
            activatingHotKey();
        }

        private void 运行当前章节ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            startStoryGame();
        }
        void startStoryGame()
        {
            // 运行所选节点所在的章节：章节节点本身，或段落节点的父节点
            TreeNode node = MaintreeView.SelectedNode;
            if (node == null || node.Level < 1)
            {
                return;
            }
            // Chapters are level 1 and pages are level 2, so a page's parent is its chapter. The
            // cast relies on the tree below the root being built from StoryNode objects, as
            // showWork and openTheObj do. If no storyInfos id matches, nothing is started.
            StoryNode chapter = (StoryNode)(node.Level == 1 ? node : node.Parent);
            for (int i = 0; i < storyInfos.List.Count; i++)
            {
                if (chapter.storyId == (int)storyInfos.List[i]["id"])
                {
                    StoryGameStart(1, i);
                    return;
                }
            }
        }
        private void 运行游戏ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            startGame();
        }

        private void toolStripStartButton_Click(object sender, EventArgs e)
        {
            startGame();
        }
        /// <summary>
        /// Launch order: stop audio, export GameData.d with DEBUG 0, turn off hot keys, switch the
        /// working directory to the project folder, save the project, then start the process. Hot
        /// keys are not reactivated here, and a failed CreateProcess throws.
        /// </summary>
        void startGame()
        {
            Audio.BGM_Stop();
            Audio.SE_Stop();
            writeBinary(0);
            closeHotKey();
            System.Environment.CurrentDirectory = path;
            saveObj();
            STARTUPINFO StartInfo = new STARTUPINFO();
            // cb must hold the structure's byte size before CreateProcess reads it.
            StartInfo.cb = Marshal.SizeOf(StartInfo);
            PROCESS_INFORMATION ProcInfo = new PROCESS_INFORMATION();

            StringBuilder sb = new StringBuilder();
            // The application name is null, so CreateProcess takes the program from this command
            // line, and the relative AvgSim.r32 is resolved against the project folder set as
            // working directory. CreateProcess may write into this buffer, which is why a
            // StringBuilder is passed.
            sb.Append(@"AvgSim.r32 -x6rdbg");
            if (!CreateProcess(null, sb, null, null, false, 0, null, null, ref StartInfo, ref ProcInfo))
            {
                throw new Exception("调测失败");
            }
        }

        private void toolStripButton4_Click(object sender, EventArgs e)
        {
            startStory();
        }

        /// <summary>
        /// Lets the user pick a chapter or page in Storytest. Type 1 exports the chapter with
        /// writeStory and Type 2 the page with writePage; a cancelled dialog or any other type
        /// returns before anything is launched. The launch steps then match startGame, except that
        /// writeBinary is not called.
        /// </summary>
        void startStory()
        {
            Storytest storyWin = new Storytest(this);
            storyWin.Owner = this;
            storyWin.ShowDialog();
            if (!storyWin.OK)
                return;

            if (storyWin.Type == 1)
                writeStory(storyWin.StoryID);
            else if (storyWin.Type == 2)
                writePage(storyWin.StoryID, storyWin.PageID);
            else
                return;
            Audio.SE_Stop();
            Audio.BGM_Stop();
            closeHotKey();
            System.Environment.CurrentDirectory = path;
            saveObj();
            STARTUPINFO StartInfo = new STARTUPINFO();
            StartInfo.cb = Marshal.SizeOf(StartInfo);
            PROCESS_INFORMATION ProcInfo = new PROCESS_INFORMATION();

            StringBuilder sb = new StringBuilder();
            sb.Append(@"AvgSim.r32 -x6rdbg");
            if (!CreateProcess(null, sb, null, null, false, 0, null, null, ref StartInfo, ref ProcInfo))
            {
                throw new Exception("调测失败");
            }
        }
    }
}
