/*
 * Handles the figure slots of the current event ms from the preview's right-click menu, plus
 * shared helpers: autosave, image loading, the XOR decoder for sound files, the window title and
 * web links. Mouse movement over the preview sets deskType to 1, 2 or 3 for the left, middle or
 * right third. Each menu handler maps that to figure slot 0, 1 or 2. After a slot's name, mirror
 * or opacity changes, the handlers reload the picture from Graphics\Figure, flip it and make it
 * translucent, in that order, then repaint. Most of them then write ms back through editEvent or
 * editEventAll.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Message = AVGTOOL.Entity.Message;

namespace AVGTOOL
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// 自动保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer1_Tick(object sender, EventArgs e)
        {
            // The save button's Enabled state gates autosave: while it is disabled, a tick does
            // nothing.
            if (!toolStripSaveButton.Enabled)
            {
                return;
            }
            saveObj();
        }

        /// <summary>
        /// 二加密
        /// </summary>
        /// <param name="p"></param>
        /// <param name="bb"></param>
        /// <param name="key"></param>
        /// <param name="leng"></param>
        /// <returns></returns>
        public static byte[] XOR(byte[] p, byte[] bb, byte[] key, int leng)
        {
            // temp is the length covered by whole key-length blocks. For 14 bytes and leng 6 it is
            // 12, so bytes 0 to 11 use the key twice over, and bytes 12 and 13 are handled after
            // the loop with key[0] and key[1]. leng must be positive, because 0 makes the modulo
            // throw.
            int temp = p.Length - (p.Length % leng);
            for (int i = 0; i < temp; i += leng)
            {
                for (int j = 0; j < leng; j++)
                {
                    // An index error in a block, such as a key shorter than leng, is ignored, and
                    // that byte of bb is left as it was.
                    try
                    {
                        bb[i + j] = (byte)(p[i + j] ^ key[j]);
                    }
                    catch
                    {
                    }
                }
            }

            for (int i = 1; i <= (p.Length - temp); i++)//多出位数的解码
            {
                bb[temp + i - 1] = (byte)(p[temp + i - 1] ^ key[i - 1]);
            }

            // The result is written into bb in place, and the same array is returned. XOR is its
            // own inverse, so one routine both encodes and decodes.
            return bb;
        }

        /// <summary>
        /// X6RWAV解密
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static byte[] Play6RWAV(string s)
        {
            FileStream sr = null;
            try
            {
                sr = new FileStream(path + @"\Audio\SE\" + s, FileMode.Open);
                BinaryReader r = new BinaryReader(sr);
                // The first 6 bytes of the file are skipped and not decoded. A file shorter than 6
                // bytes gives a negative size, which throws and is handled below.
                byte[] b = new byte[sr.Length - 6];//v1.15

                sr.Seek(6, SeekOrigin.Begin);
                sr.Read(b, 0, b.Length);

                // The key is 6 bytes long, matching the block length of 6 passed to XOR.
                byte[] key = System.Text.Encoding.UTF8.GetBytes("X6RPKG");

                byte[] bb = new byte[sr.Length - 6];//v1.15

                bb = XOR(b, bb, key, 6);

                sr.Flush();
                sr.Close();
                r.Close();

                return bb;
            }
            catch
            {
                // The file is released even when reading it failed.
                if (sr != null)
                {
                    sr.Close();
                }
                MessageBox.Show("X6RWAV解密失败", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // After a failure, the caller gets a 30-byte array instead of the file's contents.
            return new byte[30];
        }

        /// <summary>
        /// 读取页面
        /// </summary>
        /// <param name="webPath"></param>
        public static void openWeb(string webPath)
        {
            try
            {
                // Any failure of openNetwork is shown to the user with the path and is not
                // rethrown.
                AVGTOOL.Other.openNode.openNetwork(webPath);
            }
            catch
            {
                MessageBox.Show("打开" + webPath + "失败", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// 显示标题
        /// </summary>
        /// <param name="f"></param>
        private void titleNameChange(bool f)
        {
            string owner; 
            string payment;
            if (bOwnProject)
            {
                owner = "自己";
            }
            else
            {
                owner = "他人";
            }
            if (bFreeProject)
            {
                payment = "免费";
            }
            else
            {
                payment = "付费";
            }
            // tag marks the project as own or others' and free or paid, for example " [自己/免费]" for
            // an own free project.
            string tag = " [" + owner + "/" + payment + "]";
            // f true sets the plain title, and f false adds "*" after deploy[2]. For a project
            // that is neither own nor free, the starred title is set only if find_vip returns
            // true; otherwise the title stays as it was.
            if(f)
            {                
                Text = "彩虹文字游戏制作精灵v1.16 - " + deploy[2] + tag;
            }
            else
            {
                if(!bFreeProject && !bOwnProject && !find_vip())
                {
                    return;
                }
                Text = "彩虹文字游戏制作精灵v1.16 - " + deploy[2] + "*" + tag;
            }
        }

        /// <summary>
        /// 打开图像
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static System.Drawing.Image load_image(string path)
        {
            // A missing file returns null instead of throwing, while a file that is not an image
            // throws from FromStream.
            if (!File.Exists(path))
            {
                return null;
            }

            Stream file = File.Open(path, FileMode.Open);

            // An image read from a stream needs that stream for its whole life, so it reads a copy
            // in memory that is never closed, and the file is closed even when reading fails.
            MemoryStream copy = new MemoryStream();
            try
            {
                file.CopyTo(copy);
            }
            finally
            {
                file.Close();
            }

            System.Drawing.Image image = System.Drawing.Image.FromStream(copy);

            return image;
        }

        private void addNewMs()
        {
            // selectProof runs before selectListNum is read. ms is appended as a new event when
            // nothing is selected or the first selected index is -1, and nothing is added when an
            // existing event is selected.
            selectProof();
            if (selectListNum.Count > 0)
            {
                if (selectListNum[0] == -1)
                {
                    addMessageList(ms);
                }
            }
            else
            {
                addMessageList(ms);
            }
        }

        /// <summary>
        /// 交换立绘位置
        /// </summary>
        /// <param name="num1"></param>
        /// <param name="num2"></param>
        private void exchangeFigure(int num1, int num2)
        {
            // Name, mirror and opacity change places, while FigureFade stays with its slot.
            string temp = ms.sgFigurePic[num1];
            bool temp2 = ms.Mirror[num1];
            bool temp3 = ms.Opacity[num1];
            ms.sgFigurePic[num1] = ms.sgFigurePic[num2];
            ms.Mirror[num1] = ms.Mirror[num2];
            ms.Opacity[num1] = ms.Opacity[num2];
            ms.sgFigurePic[num2] = temp;
            ms.Mirror[num2] = temp2;
            ms.Opacity[num2] = temp3;

            // Both pictures are reloaded from disk instead of swapping bitmaps, so each gets its
            // flip and translucency from the settings it now holds.
            if (ms.sgFigurePic[num1] != "")
            {
                FigureImage[num1] = load_image(path + "\\Graphics\\Figure\\" + ms.sgFigurePic[num1]);
                if (ms.Mirror[num1] && FigureImage[num1] != null)
                {
                    FigureImage[num1].RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipX);
                }

                if (ms.Opacity[num1])
                {
                    FigureImage[num1] = ImageTransSet(0.6f, FigureImage[num1]);
                }
            }

            if (ms.sgFigurePic[num2] != "")
            {
                FigureImage[num2] = load_image(path + "\\Graphics\\Figure\\" + ms.sgFigurePic[num2]);
                if (ms.Mirror[num2] && FigureImage[num2] != null)
                {
                    FigureImage[num2].RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipX);
                }

                if (ms.Opacity[num2])
                {
                    FigureImage[num2] = ImageTransSet(0.6f, FigureImage[num2]);
                }
            }

            MainpictureBox.Refresh();
        }

        /// <summary>
        /// 定位鼠标桌面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainpictureBox_MouseMove(object sender, MouseEventArgs e)
        {
            // The width is split into thirds with integer division. At 800 pixels, x below 266
            // gives 1, 266 to 531 gives 2, and 532 up to 800 gives 3. An x outside the box leaves
            // deskType unchanged.
            if (e.X >= 0 && e.X < MainpictureBox.Width / 3)
            {
                deskType = 1;
            }
            else if (e.X >= MainpictureBox.Width / 3 && e.X < MainpictureBox.Width / 3 * 2)
            {
                deskType = 2;
            }
            else if (e.X >= MainpictureBox.Width / 3 * 2 && e.X <= MainpictureBox.Width)
            {
                deskType = 3;
            }
        }

        /// <summary>
        /// 立绘右键菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 立绘设置ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // deskType 1, 2 and 3 open the picker for slots 0, 1 and 2, and any other value does
            // nothing.
            if (deskType == 1)
            {
                FigureSet(0, "选择立绘（左）");
            }
            else if (deskType == 2)
            {
                FigureSet(1, "选择立绘（中）");
            }
            else if (deskType == 3)
            {
                FigureSet(2, "选择立绘（右）");
            }
        }

        private void 继承立绘ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Inheriting needs a previous event, so it stops on an empty selection or when the
            // first event is selected.
            if (selectListNum.Count < 1)
            {
                return;
            }
            if (selectListNum[0] == 0)
            {
                return;
            }

            // slot stays 0 for any deskType other than 2 or 3.
            int slot = 0;
            if (deskType == 1)
            {
                slot = 0;
            }
            else if (deskType == 2)
            {
                slot = 1;
            }
            else if (deskType == 3)
            {
                slot = 2;
            }

            Message ms2 = new Message();
            // The source is the event just before the selected one, or the last event when the
            // selection is -1.
            if (selectListNum[0] != -1)
            {
                ms2 = listEvent[selectListNum[0] - 1];
            }
            else
            {
                ms2 = listEvent[listEvent.Count - 1];
            }

            if (ms2.sgFigurePic[slot] == "")
            {
                return;
            }

            ms.sgFigurePic[slot] = ms2.sgFigurePic[slot];
            ms.Mirror[slot] = ms2.Mirror[slot];
            // The inherited figure never fades in, whatever the source event had.
            ms.FigureFade[slot] = false;
            ms.Opacity[slot] = ms2.Opacity[slot];

            FigureImage[slot] = load_image(path + "\\Graphics\\Figure\\" + ms.sgFigurePic[slot]);

            if (ms.Mirror[slot] && FigureImage[slot] != null)
            {
                FigureImage[slot].RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipX);
            }

            if (ms.Opacity[slot])
            {
                FigureImage[slot] = ImageTransSet(0.6f, FigureImage[slot]);
            }

            MainpictureBox.Refresh();

            // editEvent errors are ignored, and addNewMs then decides whether ms is appended as a
            // new event.
            try
            {
                editEvent(selectListNum[0], ms);
            }
            catch { }

            addNewMs();
        }

        private void deskMouseMenu_Opened(object sender, EventArgs e)
        {
            // The two move items keep their names but are relabeled per slot. From the left they
            // offer middle or right, from the middle left or right, and from the right middle or
            // left.
            int num = 0;
            if (deskType == 1)
            {
                num = 0;
                textToolStripMenuItem.Text = "要将左立绘...";
                移动至左边ToolStripMenuItem1.Text = "→移动至中间";
                移动至中间ToolStripMenuItem.Text = "→→移动至右边";
            }
            else if (deskType == 2)
            {
                num = 1;
                textToolStripMenuItem.Text = "要将中立绘...";
                移动至左边ToolStripMenuItem1.Text = "←移动至左边";
                移动至中间ToolStripMenuItem.Text = "→移动至右边";
            }
            else if (deskType == 3)
            {
                num = 2;
                textToolStripMenuItem.Text = "要将右立绘...";
                移动至左边ToolStripMenuItem1.Text = "←移动至中间";
                移动至中间ToolStripMenuItem.Text = "←←移动至左边";
            }
            if (ms.Opacity[num])
            {
                立绘半透明ToolStripMenuItem.Text = "立绘半透明   √";
            }
            else
            {
                立绘半透明ToolStripMenuItem.Text = "立绘半透明";
            }
            if (ms.FigureFade[num])
            {
                立绘淡入淡出ToolStripMenuItem.Text = "立绘淡入淡出 √";
            }
            else
            {
                立绘淡入淡出ToolStripMenuItem.Text = "立绘淡入淡出";
            }
            if (ms.Mirror[num])
            {
                立绘镜像ToolStripMenuItem.Text = "立绘镜像     √";
            }
            else
            {
                立绘镜像ToolStripMenuItem.Text = "立绘镜像";
            }

            // All items are enabled first and then disabled for an empty slot, so nothing from the
            // previous opening carries over.
            删除立绘ToolStripMenuItem.Enabled = true;
            移动至左边ToolStripMenuItem1.Enabled = true;
            移动至中间ToolStripMenuItem.Enabled = true;
            继承立绘ToolStripMenuItem.Enabled = true;
            立绘半透明ToolStripMenuItem.Enabled = true;
            立绘镜像ToolStripMenuItem.Enabled = true;
            立绘淡入淡出ToolStripMenuItem.Enabled = true;
            if (ms.sgFigurePic[num] == "")
            {
                删除立绘ToolStripMenuItem.Enabled = false;
                移动至左边ToolStripMenuItem1.Enabled = false;
                移动至中间ToolStripMenuItem.Enabled = false;
                立绘半透明ToolStripMenuItem.Text = "立绘半透明";
                立绘镜像ToolStripMenuItem.Text = "立绘镜像";
                立绘淡入淡出ToolStripMenuItem.Text = "立绘淡入淡出";

                立绘半透明ToolStripMenuItem.Enabled = false;
                立绘镜像ToolStripMenuItem.Enabled = false;
                立绘淡入淡出ToolStripMenuItem.Enabled = false;
            }


            // The inherit item uses the same source as the inherit handler. It is disabled when
            // nothing is selected, on the first event, when the source slot is empty, or when
            // finding the source throws, as with -1 on an empty list.
            Message ms2 = new Message();
            try
            {
                if (selectListNum.Count > 0)
                {
                    if (selectListNum[0] != -1)
                    {
                        ms2 = listEvent[selectListNum[0] - 1];
                    }
                    else
                    {
                        ms2 = listEvent[listEvent.Count - 1];
                    }
                }
                else if (listEvent.Count > 0)
                {
                    ms2 = listEvent[0];
                }
                else
                {
                    ms2 = null;
                }



                if (selectListNum.Count > 0)
                {
                    if (ms2.sgFigurePic[num] == "" || selectListNum[0] == 0)
                    {
                        继承立绘ToolStripMenuItem.Enabled = false;
                    }
                }
                else
                {
                    继承立绘ToolStripMenuItem.Enabled = false;
                }
            }
            catch
            {
                继承立绘ToolStripMenuItem.Enabled = false;
            }

        }

        private void 立绘半透明ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int slot = 0;
            if (deskType == 1)
            {
                slot = 0;
            }
            else if (deskType == 2)
            {
                slot = 1;
            }
            else if (deskType == 3)
            {
                slot = 2;
            }

            // An empty slot has nothing to toggle.
            if (ms.sgFigurePic[slot] == "")
            {
                return;
            }

            ms.sgFigurePic[slot] = ms.sgFigurePic[slot];
            ms.Opacity[slot] = !ms.Opacity[slot];

            // The picture is reloaded from disk, so turning translucency off restores the full
            // image. Turning it on always starts from the original, so the effect never stacks.
            FigureImage[slot] = load_image(path + "\\Graphics\\Figure\\" + ms.sgFigurePic[slot]);

            if (ms.Mirror[slot] && FigureImage[slot] != null)
            {
                FigureImage[slot].RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipX);
            }

            if (ms.Opacity[slot])
            {
                FigureImage[slot] = ImageTransSet(0.6f, FigureImage[slot]);
            }

            MainpictureBox.Refresh();

            try
            {
                if (selectListNum.Count > 1)
                {
                    // With several events selected, editEventAll gets code 11 and the slot.
                    editEventAll(11, slot);
                }
                else
                {
                    editEvent(selectListNum[0], ms);
                }
            }
            catch
            { }

        }

    }
}
