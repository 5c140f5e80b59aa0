/*
 * Runs the editor's modal dialogs and applies their results to the current event ms, the event
 * list and the story pages. The settings and picker dialogs run between closeHotKey and
 * activatingHotKey, so the form's hotkeys are off while they are open. The figure and background
 * pickers load the chosen picture from the project folder under path into FigureImage or
 * mBackImages. They then write the choice back into the selected events through editEvent or
 * editEventAll, and call addNewMs. Batch import, find and replace change listEvent and listPage
 * together, and StoryGameStart saves the project and starts the test run.
 */
using AVGTOOL.Dialog;
using AVGTOOL.Entity;
using System.Runtime.InteropServices;
using System.Text;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using Message = AVGTOOL.Entity.Message;
using static AVGTOOL.message.MessageCommom;

namespace AVGTOOL
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// 游戏开始并调测
        /// </summary>
        /// <param name="type">类型，1-从开始运行游戏 2-从当前段落开始调测</param>
        /// <param name="StoryID"></param>
        /// <param name="PageID"></param>
        private void StoryGameStart(int type, int StoryID, int PageID = 0)
        {
            // Type 1 hands the chapter to writeStory and type 2 hands the page to writePage. Any
            // other type returns here, before hotkeys are closed, the project is saved or a
            // process is started.
            switch (type)
            {
                case 1:
                    writeStory(StoryID);
                    break;
                case 2:
                    writePage(StoryID, PageID);
                    break;
                default:
                    return;
            }

            closeHotKey();
            // With a null application name, CreateProcess takes the program from the first token
            // of the command line. With a null directory, the child inherits this process's
            // working directory. Setting the working directory to the project folder makes both
            // resolve there.
            Environment.CurrentDirectory = path;
            saveObj();

            STARTUPINFO sInfo;
            PROCESS_INFORMATION pInfo;
            sInfo = new STARTUPINFO();
            // cb must hold the structure's size in bytes before the call, as CreateProcess
            // requires.
            sInfo.cb = Marshal.SizeOf(sInfo);
            pInfo = new PROCESS_INFORMATION();
            // CreateProcess may modify the command-line buffer, which is why it is passed as a
            // StringBuilder rather than a string.
            StringBuilder lpCommandLine = new StringBuilder();
            lpCommandLine.Append("AvgSim.r32 -x6rdbg");

            // A false return means the process could not be started, and it is raised as an
            // exception with no further detail.
            if (!CreateProcess(null, lpCommandLine, null, null, false, 0, null, null, ref sInfo, ref pInfo))
            {
                throw new Exception("调测失败");
            }
        }

        /// <summary>
        /// 菜单下拉不激活鼠标下流程图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            TreeMenuStrip_BeginDrag(sender, e);
        }
        private void label1_Click(object sender, EventArgs e)
        {
            MaintreeView.SelectedNode = SaveNode;
        }

        /// <summary>
        /// 系统设置
        /// </summary>
        private void systemSet()
        {
            closeHotKey();
            // sys is reloaded from the stored "System" object before the dialog opens, so the
            // dialog edits the saved settings.
            sys = (Entity.system)save_hash.loadObject("System");
            systemForm system = new systemForm(sys, this);
            system.ShowDialog();
            // A missing skin file leaves the image null through load_image. A file that fails to
            // read throws, and the error is ignored. That image keeps its old value, and if the
            // name skin failed, the message skin is not reloaded either.
            try
            {
                nameImage = load_image(path + "\\Graphics\\System\\" + sys.NameSkins);
                messageImage = load_image(path + "\\Graphics\\System\\" + sys.MessageSkins);
            }
            catch
            {
            }
            MainpictureBox.Refresh();
            activatingHotKey();
        }

        private void picturesSet()
        {
            closeHotKey();

            // imageBoard opens with mode 0, and nothing is read back after it closes.
            imageBoard imageDia = new imageBoard(this, "图像管理", 0);
            imageDia.ShowDialog();

            activatingHotKey();
        }

        private void musicSet()
        {
            closeHotKey();

            musicBoard musicDia = new musicBoard(this);
            musicDia.ShowDialog();

            activatingHotKey();
        }

        private void FigureSet(int num, string title)
        {
            closeHotKey();

            // An empty slot opens the picker on "(无)" with fade on and mirror and opacity off. A
            // filled slot opens with the slot's stored fade, mirror and opacity.
            string current = ms.sgFigurePic[num];
            eventImageBoard imageDia;
            if (current != "")
            {
                imageDia = new eventImageBoard(this, title, ms.FigureFade[num], 1, current,ms.Mirror[num],false, ms.Opacity[num]);
            }
            else
            {
                imageDia = new eventImageBoard(this, title, true, 1, "(无)", false, false, false);
            }
            imageDia.ShowDialog();

            // When imageDia.close is true, nothing is written back, and only the panel flags, the
            // repaint and the hotkeys follow.
            if (!imageDia.close)
            {

                ms.sgFigurePic[num] = imageDia.selectText;
                ms.Mirror[num] = imageDia.mirror;
                ms.Opacity[num] = imageDia.opacity;
                ms.FigureFade[num] = imageDia.fade;

                // Only a real file name reloads the picture. "" or "(无)" leaves FigureImage[num]
                // as it was.
                if (ms.sgFigurePic[num] != "" && ms.sgFigurePic[num] != "(无)")
                {
                    try
                    {
                        FigureImage[num] = load_image(path + "\\Graphics\\Figure\\" + ms.sgFigurePic[num]);
                    }
                    catch
                    {
                        // A file that is no picture is left out like a missing one.
                        FigureImage[num] = null;
                    }
                    // An image that could not be loaded clears the slot's name, so the slot is
                    // stored as empty.
                    if (FigureImage[num] == null)
                    {
                        ms.sgFigurePic[num] = "";
                    }
                    // The flip is applied before translucency, so the translucent copy is made
                    // from the mirrored picture.
                    if (ms.Mirror[num] && FigureImage[num] != null)
                    {
                        FigureImage[num].RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipX);
                    }

                    if (ms.Opacity[num])
                    {
                        // Alpha is scaled by 0.6, so a fully opaque pixel (255) becomes 153. The
                        // loaded bitmap is disposed once the translucent copy replaces it.
                        System.Drawing.Image source = FigureImage[num];
                        FigureImage[num] = ImageTransSet(0.6f, source);
                        // If the image is null, ImageTransSet fails and returns null unchanged, so
                        // this check skips Dispose.
                        if (FigureImage[num] != source)
                        {
                            source.Dispose();
                        }
                    }
                }

                try
                {
                    // With several events selected, editEventAll gets field code 3+num: 3, 4 and 5
                    // for the left, middle and right figures. Otherwise only the first selected
                    // event is edited. An empty selection throws and is ignored.
                    if (selectListNum.Count > 1)
                    {
                        editEventAll(3 + num, 0);
                    }
                    else
                    {
                        editEvent(selectListNum[0], ms);
                    }
                }
                catch { }

                // After the selected events are updated, addNewMs may also append ms as a new
                // event, following its own rules.
                addNewMs();
            }

            // These panel flags are cleared on every path, including a cancelled dialog.
            eventListPanel.select = false;
            eventListPanel.ctrl = false;

            MainpictureBox.Refresh();
            activatingHotKey();
        }

        private void BackgroundSet(int num, string title,int type)
        {
            closeHotKey();

            // Backgrounds take their fade from BackFade and the CG flag from Cgswitch. Mirror and
            // opacity are always off, and type is passed to the dialog unchanged.
            string current = ms.sgBackgroundPic[num];
            eventImageBoard imageDia;
            if (current != "")
            {
                imageDia = new eventImageBoard(this, title, ms.BackFade[num], type, current,false, ms.Cgswitch,false);
            }
            else
            {
                imageDia = new eventImageBoard(this, title, true, type, "(无)", false, false, false);
            }
            imageDia.ShowDialog();

            if (!imageDia.close)
            {
                ms.sgBackgroundPic[num] = imageDia.selectText;
                ms.BackFade[num] = imageDia.fade;

                // As with figures, a name that loads no image is cleared.
                if (ms.sgBackgroundPic[num] != "")
                {
                    try
                    {
                        mBackImages[num] = load_image(path + "\\Graphics\\Background\\" + ms.sgBackgroundPic[num]);
                    }
                    catch
                    {
                        mBackImages[num] = null;
                    }
                    if (mBackImages[num] == null)
                    {
                        ms.sgBackgroundPic[num] = "";
                    }
                }

                // Only dialog types 2 and above carry the CG switch back into ms.
                if (type >= 2)
                {
                    ms.Cgswitch = imageDia.cg;
                }

                MainpictureBox.Refresh();

                try
                {
                    if (selectListNum.Count > 1)
                    {
                        // For backgrounds, the field code passed to editEventAll is the slot number
                        // itself.
                        editEventAll(num, 0);
                    }
                    else
                    {
                        editEvent(selectListNum[0], ms);
                    }
                }
                catch { }

                addNewMs();
            }

            eventListPanel.select = false;
            eventListPanel.ctrl = false;

            activatingHotKey();
            // The background label is refreshed last, after hotkeys are back on, on both the
            // cancel and accept paths.
            setBackGroundText();
        }

        /// <summary>
        /// 批量导入剧情段
        /// </summary>
        private void batchWork()
        {
            batchProcessing batch = new batchProcessing(this);
            batch.ShowDialog();
            // Nothing happens unless the dialog reports ok.
            if (batch.ok)
            {
                try
                {
                    // Sets the first selected index to -1, which the inherit handler treats as the
                    // position after the last event. An empty selection list throws here, and the
                    // error is ignored.
                    selectListNum[0] = -1;
                }
                catch { }
                // One Message is reused for every line and deep-copied before it is added, so list
                // entries never share it. Fields not set on every pass carry over from earlier
                // lines.
                Message ms2 = new Message();

                for (int i = 0; i < batch.messageList.Count; i++)
                {
                    ms2.sgBackgroundPic[1] = batch.backG;
                    ms2.Name = batch.nameList[i];
                    ms2.sgText = batch.messageList[i];
                    try
                    {
                        // The hashtable maps a speaker name to a figure file, and a name with no
                        // entry gives an empty figure in slot batch.point. If the lookup or the
                        // slot index throws, slot 0 is cleared instead.
                        if ((string)batch.ht[batch.nameList[i]] != null)
                        {
                            ms2.sgFigurePic[batch.point] = (string)batch.ht[batch.nameList[i]];
                        }
                        else
                        {
                            ms2.sgFigurePic[batch.point] = "";
                        }
                    }
                    catch
                    {
                        ms2.sgFigurePic[0] = "";
                    }
                    // The cap is checked before adding, so listEvent never grows past 450 here.
                    // With 440 events and 20 lines, 10 are added and the rest are dropped after
                    // the notice.
                    if (listEvent.Count >= 450)
                    {
                        MessageBox.Show("单个剧情段信息不能超过450条，请新建剧情段继续操作", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        break;
                    }
                    listEvent.Add((Message)DeepCopy(ms2));
                }
                // The page keeps its own deep copy of listEvent, so a later change to one list
                // does not reach the other until it is copied again.
                listPage[choosePage].List = (List<Message>)DeepCopy(listEvent);
                updateEventList();
                setLabelText(MaintreeView.SelectedNode, 1);
                try
                {
                    // Selects the first event. If that throws, as with an empty list, the
                    // selection falls back to -1.
                    selectEventPanl(0);
                }
                catch
                {
                    selectEventPanl(-1);
                }

                batch = null;
            }
        }

        /// <summary>
        /// 查找
        /// </summary>
        private void showFindWindows()
        {
            // seekIng is raised before the dialog opens and is not reset here.
            seekIng = true;
            findWindow findW = new findWindow(this);
            findW.ShowDialog();
            eventListPanel.select = false;
            eventListPanel.ctrl = false;
        }

        /// <summary>
        /// 搜索结果引用函数
        /// </summary>
        /// <param name="num"></param>
        public void findEvent(int num)
        {
            selectEventPanl(num);
        }

        public void findPageEvent(int index, int num)
        {
            // Page nodes sit under the chapter nodes of the first root node, and their storyId is
            // the page's index in listPage. The break ends only the inner loop, so later chapters
            // are still scanned. An unmatched index leaves the tree selection unchanged before num
            // is selected.
            for (int i = 0; i < MaintreeView.Nodes[0].Nodes.Count; i++)
            {
                StoryNode treeNode = (StoryNode)MaintreeView.Nodes[0].Nodes[i];
                for (int j = 0; j < treeNode.Nodes.Count; j++)
                {
                    StoryNode pageNode = (StoryNode)MaintreeView.Nodes[0].Nodes[i].Nodes[j];
                    if (pageNode.storyId == index)
                    {
                        MaintreeView.SelectedNode = pageNode;
                        break;
                    }
                }
            }
            selectEventPanl(num);
        }

        /// <summary>
        /// 替换内容
        /// </summary>
        /// <param name="type"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        public void shiftText(int type, string from, string to)
        {
            int replaced = 0;
            // Type 0 replaces speaker names that equal from exactly. Any other type replaces every
            // occurrence of from inside the event text.
            if (type == 0)
            {
                for (int i = 0; i < listPage.Count; i++)
                {
                    for (int j = 0; j < listPage[i].List.Count; j++)
                    {
                        if (from == listPage[i].List[j].Name)
                        {
                            listPage[i].List[j].Name = to;
                            replaced++;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < listPage.Count; i++)
                {
                    for (int j = 0; j < listPage[i].List.Count; j++)
                    {
                        // replaced counts events changed, not occurrences. Replacing "a" in "aaa"
                        // counts once.
                        if (listPage[i].List[j].sgText.LastIndexOf(@from) != -1)
                        {
                            string strTemp = listPage[i].List[j].sgText;

                            strTemp = strTemp.Replace(@from, to);
                            listPage[i].List[j].sgText = strTemp;
                            replaced++;
                        }

                    }
                }
            }
            // The replacements were made in listPage, so listEvent, a separate copy of the current
            // page, is reloaded from it before redrawing. The first selected event is then
            // reselected, or -1 if nothing is selected.
            if (replaced > 0)
            {
                listEvent = (List<Message>)DeepCopy(listPage[choosePage].List);
                updateEventList();
                selectEventPanl(selectListNum.Count > 0 ? selectListNum[0] : -1);
            }
            // The sound and the summary appear even when nothing was replaced.
            System.Media.SystemSounds.Hand.Play();
            MessageBox.Show("替换完毕，共替换" + replaced + "处", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// 文本内容替换
        /// </summary>
        public void replaceShow()
        {
            seekIng = true;
            replaceWindow replaceW = new replaceWindow(this);
            replaceW.ShowDialog();
            eventListPanel.select = false;
            eventListPanel.ctrl = false;
        }

        /// <summary>
        /// 半透明开关
        /// </summary>
        /// <param name="op"></param>
        /// <param name="srcImage"></param>
        /// <returns></returns>
        public static System.Drawing.Image ImageTransSet(float op, System.Drawing.Image srcImage)
        {
            try
            {
                float[][] floatMatrix = new float[5][]; //色彩平衡数组然后调用图像属性的SetColorMatrix方法进行调用：
                floatMatrix[0] = new float[] { 1, 0, 0, 0, 0 };
                floatMatrix[1] = new float[] { 0, 1, 0, 0, 0 };
                floatMatrix[2] = new float[] { 0, 0, 1, 0, 0 };
                floatMatrix[3] = new float[] { 0, 0, 0, op, 0 };
                floatMatrix[4] = new float[] { 0, 0, 0, 0, 1 };

                // The matrix leaves red, green and blue unchanged and multiplies alpha by op. A
                // pixel with alpha 200 and op 0.6 gets alpha 120.
                ColorMatrix matrix = new ColorMatrix(floatMatrix);
                ImageAttributes attributes = new ImageAttributes();
                attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                // A new Bitmap of this size defaults to 32-bit ARGB, so the reduced alpha is kept.
                // The source image is neither changed nor disposed here, and the caller decides
                // what happens to both images.
                Bitmap bitmap = new Bitmap(srcImage.Width, srcImage.Height);
                Graphics g = Graphics.FromImage(bitmap);
                g.DrawImage(srcImage, new Rectangle(0, 0, bitmap.Width, bitmap.Height), 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, attributes);
                g.Dispose();
                attributes.Dispose();

                return bitmap;
            }
            catch
            {
                // On failure the error dialog appears only if opacityErrorMessage is set, and the
                // source image is returned as is.
                if (opacityErrorMessage)
                {
                    opacityError oppError = new opacityError();
                    oppError.ShowDialog();                    
                }
                return srcImage;
            }
        }
    }
}
