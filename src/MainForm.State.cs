/*
 * Holds the editor form's shared state and the handlers that edit the current event's figures,
 * weather, speed and wait values, and that start the export commands. Each figure handler works on
 * the slot that deskSlot picks from deskType. It changes that slot's entries in ms and the cached
 * FigureImage, repaints MainpictureBox, and then calls storeFigure. storeFigure writes through
 * editEventAll when several events are selected, or through editEvent for the single selected one.
 * The weather, speed and wait handlers return at once while weatherChange is set, so nothing is
 * stored while that flag is on.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using AVGTOOL.Dialog;
using AVGTOOL.Other;
using Microsoft.Win32;

namespace AVGTOOL
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// 图片缓存
        /// </summary>
        private Hashtable bitmapHash = new Hashtable();
        /// <summary>
        /// 颜色对话框的自定义颜色，保存为 deploy.LongColor
        /// </summary>
        public Color[] tempColor = new Color[16];
        /// <summary>
        /// 添加方式（添加1..3），保存为 deploy.AddNum
        /// </summary>
        private int addChooseNum = 1;
        /// <summary>
        /// 游戏脚本版本，写入 Data\Scripts.infs
        /// </summary>
        public static string versionNum = "116";
        /// <summary>
        /// 工程信息块的大小
        /// </summary>
        public const int iProjectInfoSize = 32;
        /// <summary>
        /// 工程信息块
        /// </summary>
        public static byte[] gameCode = new byte[iProjectInfoSize];
        /// <summary>
        /// 交给工程保护库的状态缓冲
        /// </summary>
        public static byte[] retunGame = new byte[20];
        /// <summary>
        /// 工程保护库
        /// </summary>
        public static Avgsfm avgsfm = new Avgsfm();
        /// <summary>
        /// 工程对象仓库
        /// </summary>
        public static Entity.saveHash save_hash = new Entity.saveHash();
        public static bool bOwnProject;
        public static bool bFreeProject;
        /// <summary>
        /// 半透明失败时是否提示
        /// </summary>
        public static bool opacityErrorMessage = true;

        /// <summary>
        /// 是否已激活为正式版
        /// </summary>
        public static bool find_vip()
        {
            return findRegistryValue(REGISTRY_KEYNAME_VIP);
        }

        /// <summary>
        /// 是否已激活为免费版
        /// </summary>
        public static bool find_free()
        {
            return findRegistryValue(REGISTRY_KEYNAME_FREE);
        }

        /// <summary>
        /// True only when the key under REGISTRY_ADDRESS in the current user's hive exists and
        /// holds a value with this name, whatever that value is.
        /// </summary>
        private static bool findRegistryValue(string name)
        {
            // A missing key gives null rather than an exception, which the null check below
            // handles; the using block closes the key once it has been read.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(REGISTRY_ADDRESS))
            {
                return key != null && key.GetValue(name) != null;
            }
        }

        /// <summary>
        /// 无工程状态
        /// </summary>
        private void buildingTree()
        {
            // Clears the tree and hides the main split view, leaving only the buttons from
            // showButtons.
            MaintreeView.Nodes.Clear();
            splitContainerMain.Visible = false;
            showButtons();
        }

        /// <summary>
        /// 背景按钮上显示当前事件的三层背景名
        /// </summary>
        private void setBackGroundText()
        {
            Button[] buttons = new Button[] { backPic1, backPic2, backPic3 };
            for (int i = 0; i < buttons.Length; i++)
            {
                // An empty name shows no tooltip at all instead of an empty one.
                toolTip1.SetToolTip(buttons[i], ms.sgBackgroundPic[i] == "" ? null : ms.sgBackgroundPic[i]);
            }
        }

        private void toolStripButton7_Click(object sender, EventArgs e)
        {
            using (activationWin activation = new activationWin(this))
            {
                activation.ShowDialog();
            }
        }

        /// <summary>
        /// 鼠标所在的立绘位置：0 左，1 中，2 右
        /// </summary>
        private int deskSlot()
        {
            // deskType 2 gives the middle slot, 3 gives the right slot, and any other value gives
            // the left slot 0.
            return deskType == 2 ? 1 : (deskType == 3 ? 2 : 0);
        }

        /// <summary>
        /// 保存立绘的改动：多选时用 editEventAll 的字段号，否则修改选中的事件
        /// </summary>
        private void storeFigure(int type, int num)
        {
            try
            {
                // With several events selected, only the one field named by type and num is
                // written to every selected event; with one event selected, the whole of ms is
                // written and type and num are ignored.
                if (selectListNum.Count > 1)
                {
                    editEventAll(type, num);
                }
                else
                {
                    // Any exception from either path, including one from indexing an empty
                    // selection, is swallowed here, so the change stays on screen without being
                    // stored and without notice.
                    editEvent(selectListNum[0], ms);
                }
            }
            catch
            {
            }
        }

        private void moveFigure(int[] targets)
        {
            int from = deskSlot();
            // targets maps each source slot to its destination, for example the right figure under
            // "移动至中间" gives from 2, to 0.
            int to = targets[from];
            exchangeFigure(from, to);
            // Figure fields are numbered 3 plus the slot, so in the example above fields 5 and 3
            // are written; with several events selected, both swapped slots must be written, which
            // the second call covers.
            storeFigure(3 + from, 0);
            if (selectListNum.Count > 1)
            {
                editEventAll(3 + to, 0);
            }
        }

        private void 移动至左边ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // 左→中，中→左，右→中
            moveFigure(new int[] { 1, 0, 1 });
        }

        private void 移动至中间ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // 左→右，中→右，右→左
            moveFigure(new int[] { 2, 2, 0 });
        }

        private void 立绘镜像ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int slot = deskSlot();
            // An empty slot has nothing to flip or fade, so the flag is left unchanged.
            if (ms.sgFigurePic[slot] == "")
            {
                return;
            }
            ms.Mirror[slot] = !ms.Mirror[slot];
            // The image is reloaded from Graphics\Figure so that the flip is applied to an
            // unflipped image, instead of toggling a bitmap that may already be flipped.
            FigureImage[slot] = load_image(path + "\\Graphics\\Figure\\" + ms.sgFigurePic[slot]);
            if (ms.Mirror[slot] && FigureImage[slot] != null)
            {
                FigureImage[slot].RotateFlip(RotateFlipType.RotateNoneFlipX);
            }
            // Transparency at 0.6 is applied after the flip, so a mirrored semi-transparent figure
            // gets both.
            if (ms.Opacity[slot])
            {
                FigureImage[slot] = ImageTransSet(0.6f, FigureImage[slot]);
            }
            MainpictureBox.Refresh();
            // Field 12 holds the mirror flag, with the slot passed as num.
            storeFigure(12, slot);
        }

        private void 立绘淡入淡出ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int slot = deskSlot();
            if (ms.sgFigurePic[slot] == "")
            {
                return;
            }
            ms.FigureFade[slot] = !ms.FigureFade[slot];
            // Field 10 holds the fade flag for the given slot.
            storeFigure(10, slot);
        }

        private void 删除立绘ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int slot = deskSlot();
            // Clearing the name empties the slot in the same way storeFigure saves a moved figure,
            // through field 3 plus the slot.
            ms.sgFigurePic[slot] = "";
            FigureImage[slot] = null;
            MainpictureBox.Refresh();
            storeFigure(3 + slot, 0);
        }

        private void TQcomboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (weatherChange)
            {
                return;
            }
            // The first list entry maps to -1, so index 3 is stored as 2; no selection (index -1)
            // gives -2.
            ms.sgWeather = TQcomboBox1.SelectedIndex - 1;
            // editEventAll 没有天气一项：多选时不改动已保存的事件
            if (selectListNum.Count == 1)
            {
                try
                {
                    editEvent(selectListNum[0], ms);
                }
                catch
                {
                }
            }
        }

        private void YScomboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (weatherChange)
            {
                return;
            }
            // The same minus-one offset as for weather; stored through field 6.
            ms.sgSpeed = YScomboBox2.SelectedIndex - 1;
            storeFigure(6, 0);
        }

        private void WaitnumericUpDown1_ValueChanged(object sender, EventArgs e)
        {
            if (weatherChange)
            {
                return;
            }
            // The value is truncated from decimal to int; stored through field 7.
            ms.Wait = (int)WaitnumericUpDown1.Value;
            storeFigure(7, 0);
        }

        private void 更新游戏脚本ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            copyScripts();
        }

        private void PCsetup_Click(object sender, EventArgs e)
        {
            // Runs the same handler as the publish menu item.
            游戏发布ToolStripMenuItem_Click(sender, e);
        }

        private void androidSetup_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folder = new FolderBrowserDialog();
            folder.Description = "请选择输出地址：";
            if (folder.ShowDialog() == DialogResult.OK)
            {
                // Output is written only when a folder is confirmed; cancelling does nothing.
                writePSVAndroid(folder.SelectedPath, 1);
            }
        }

        private void PSVSetup_Click(object sender, EventArgs e)
        {
            // Project objects are saved first, then the conversion runs.
            saveObj();
            ToPSM.ConvertToPSM();
        }
    }
}
