/*
 * Manages the editor's event list. Each Message in listEvent is shown as an eventPanel inside
 * eventListPanel, listPanl and listPanlBool are kept as parallel lists at the same indices, and a
 * trailing add panel sits below them. Clicks make single, range (eventListPanel.select) or toggle
 * (eventListPanel.ctrl) selections, and selectProof reads the highlight colour colorEvent3 back
 * into selectListNum, whose slot 0 serves as the anchor. The clicked entry is loaded into the
 * preview and property controls. Copy, paste, smart paste, cut, delete and insert come from
 * hotkeys or the context menu; they edit listEvent and the panel lists together, then write a deep
 * copy back to listPage[choosePage] and mark the project unsaved. Choosing a passage in the tree
 * stores the open list and loads the chosen one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Windows.Forms;
using System.Media;
using System.Security.Cryptography;
using AVGTOOL.Entity;
using Libwhisper;
using Libwhisper.Interchange;
using ICSharpCode.SharpZipLib.Zip;
using Message = AVGTOOL.Entity.Message;

namespace AVGTOOL
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Handles MouseDown on an event panel, or on a Label inside one, in three modes: range
        /// when eventListPanel.select is set, toggle when eventListPanel.ctrl is set, and single
        /// selection otherwise. Afterwards it loads the clicked entry into the preview picture and
        /// into the weather, vibration, speed, wait and text-position controls.
        /// </summary>
        private void eventPanlClick(object obj, MouseEventArgs e)
        {
            // A right click on a selection of several entries changes nothing, so the context menu
            // acts on the whole selection.
            if (e.Button == MouseButtons.Right && selectListNum.Count > 1)
            {
                return;
            }
            // Stays true while the controls below are filled from the chosen entry and is cleared
            // just before setBackGroundText.
            weatherChange = true;
            eventPanel ep;//当前选中的面板
            // A Label is cast to reach its parent panel; for any other sender the cast throws and
            // the sender itself is taken as the panel.
            try
            {
                Label l = (Label)obj;
                ep = (eventPanel)l.Parent;
            }
            catch
            {
                ep = (eventPanel)obj;
            }
            // Index of the clicked entry. It is loaded into the controls and written to slot 0 of
            // selectListNum.
            int select = 0;
            //清空选择项
            for (int i = selectListNum.Count - 1; i >= 0; i--)
            {
                selectListNum.RemoveAt(i);
            }
            if (eventListPanel.select)
            {
                // The anchor is the lowest flagged index, or 0 when nothing is flagged; the range
                // runs from the anchor to the clicked entry, both included.
                int anchor = 0;
                //获取选中坐标
                for (int i = 0; i < listPanl.Count; i++)
                {
                    if (listPanlBool[i] == true)
                    {
                        anchor = i;
                        break;
                    }
                }
                for (int i = selectListNum.Count - 1; i >= 0; i--)
                {
                    selectListNum.RemoveAt(i);
                }
                // Every entry is unflagged and repainted first, so those outside the new range,
                // also beyond the clicked one, lose an earlier highlight.
                for (int i = 0; i < listPanl.Count; i++)
                {
                    listPanlBool[i] = false;
                    listPanl[i].BackColor = i % 2 == 0 ? colorEvent1 : colorEvent2;
                }
                for (int i = 0; i < listPanl.Count; i++)
                {
                    listPanlBool[i] = false;
                    if(ep == listPanl[i])
                    {
                        listPanlBool[i] = true;
                        select = i;
                        // Clicked below the anchor: with anchor 2 and a click on 5, j runs from 0
                        // to 3 and flags 2, 3, 4 and 5.
                        if (i - anchor > 0)
                        {
                            for (int j = 0; j <= i - anchor; j++)
                            {
                                listPanlBool[anchor + j] = true;
                                selectListNum.Add(anchor + j);
                                if (listPanlBool[anchor + j])
                                {
                                    listPanl[anchor + j].BackColor = colorEvent3;
                                }
                                else
                                {
                                    if ((anchor + j) % 2 == 0)
                                    {
                                        listPanl[anchor + j].BackColor = colorEvent1;
                                    }
                                    else
                                    {
                                        listPanl[anchor + j].BackColor = colorEvent2;
                                    }
                                }
                            }
                            break;
                        }
                        else
                        {
                            // Clicked at or above the anchor: with anchor 4 and a click on 1, j
                            // runs from 0 to 3 and flags 4, 3, 2 and 1. A click on the anchor
                            // itself flags only the anchor.
                            for (int j = 0; j <= anchor - i; j++)
                            {
                                listPanlBool[anchor - j] = true;
                                selectListNum.Add(anchor - j);
                                if (listPanlBool[anchor - j])
                                {
                                    listPanl[anchor - j].BackColor = colorEvent3;
                                }
                                else
                                {
                                    if ((anchor - j) % 2 == 0)
                                    {
                                        listPanl[anchor - j].BackColor = colorEvent1;
                                    }
                                    else
                                    {
                                        listPanl[anchor - j].BackColor = colorEvent2;
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
                // Rebuilds selectListNum from the highlighted panels in ascending order, which
                // replaces the order in which they were added above.
                selectProof();
            }
            else if (eventListPanel.ctrl)
            {
                // Toggle mode. The clicked entry flips when it is highlighted and is set
                // otherwise. Every panel is then repainted from its flag.
                for (int i = 0; i < listPanl.Count; i++)
                {
                    if(ep == listPanl[i])
                    {
                        if (listPanl[i].BackColor == colorEvent3)
                        {
                            listPanlBool[i] = !listPanlBool[i];
                        }
                        else
                        {
                            listPanlBool[i] = true;
                        }
                        select = i;
                        selectListNum.Add(i);
                    }
                    if (listPanlBool[i])
                    {
                        listPanl[i].BackColor = colorEvent3;
                    }
                    else
                    {
                        if (i % 2 == 0)
                        {
                            listPanl[i].BackColor = colorEvent1;
                        }
                        else
                        {
                            listPanl[i].BackColor = colorEvent2;
                        }
                    }
                }
                // The same rebuild, so an entry that was toggled off drops out of selectListNum.
                selectProof();
            }
            else
            {
                // Single selection: only the clicked entry is flagged and highlighted, and every
                // other entry returns to the alternating colours.
                for (int i = selectListNum.Count - 1; i >= 0; i--)
                {
                    selectListNum.RemoveAt(i);
                }
                for (int i = 0; i < listPanl.Count; i++)
                {
                    listPanlBool[i] = false;
                    if(ep == listPanl[i])
                    {
                        listPanlBool[i] = true;
                        select = i;
                        selectListNum.Add(i);
                    }
                    if (listPanlBool[i])
                    {
                        listPanl[i].BackColor = colorEvent3;
                    }
                    else
                    {
                        if (i % 2 == 0)
                        {
                            listPanl[i].BackColor = colorEvent1;
                        }
                        else
                        {
                            listPanl[i].BackColor = colorEvent2;
                        }
                    }
                }
            }
            // Focus moves to the list so eventListPanel_PreviewKeyDown receives the hotkeys, and
            // the cut, copy, delete and insert items are enabled again.
            addEventPanel.BackColor = colorEventAdd;
            eventListPanel.Focus();
            toolStripMenuItem2.Enabled = true;
            toolStripMenuItem1.Enabled = true;
            删除ToolStripMenuItem.Enabled = true;
            toolStripMenuItem6.Enabled = true;
            // Paste, smart paste and insert read slot 0 as the anchor, so it is set to the clicked
            // index. A range from 2 ending with a click on 5 turns [2,3,4,5] into [5,3,4,5].
            selectListNum[0] = select;
            // A deep copy, so loading and drawing it cannot change the stored entry.
            ms = (Message)DeepCopy(listEvent[select]);//提取选中项保存至剪切板中
            // Slots 0, 1 and 2 are the left, middle and right figure and the three background
            // layers, loaded from the Graphics\Figure and Graphics\Background folders under path.
            for (int i = 0; i < 3; i++)
            {
                // An empty picture name leaves the slot's earlier image as it was.
                if (ms.sgFigurePic[i] != "")
                {
                    try
                    {
                        FigureImage[i] = load_image(path + "\\Graphics\\Figure\\" + ms.sgFigurePic[i]);
                    }
                    catch
                    {
                        // A file that is no picture is not shown, like a missing one.
                        FigureImage[i] = null;
                    }
                    // Mirror flips the figure horizontally. Opacity passes it through
                    // ImageTransSet with 0.6.
                    if (ms.Mirror[i] && FigureImage[i] != null)
                    {
                        FigureImage[i].RotateFlip(RotateFlipType.RotateNoneFlipX);
                    }
                    if (ms.Opacity[i])
                    {
                        FigureImage[i] = ImageTransSet(0.6f,FigureImage[i]);
                    }
                }
                if(ms.sgBackgroundPic[i] != "")
                {
                    try
                    {
                        mBackImages[i] = load_image(path + "\\Graphics\\Background\\" + ms.sgBackgroundPic[i]);
                    }
                    catch
                    {
                        mBackImages[i] = null;
                    }
                }
            }
            MainpictureBox.Refresh();
            // Combo indices are offset by one so that -1 lands on item 0: weather -1 to 3 maps to
            // items 0 to 4, and speed -1 to 4 maps to items 0 to 5.
            TQcomboBox1.SelectedIndex = ms.sgWeather + 1;
            zdBox.Checked = ms.sgVibration;
            YScomboBox2.SelectedIndex = ms.sgSpeed + 1;
            WaitnumericUpDown1.Value = ms.Wait;
            // TextPosition 0 puts the text box at the top, 1 in the middle and any other value at
            // the bottom. With zoom set these follow the picture box: a height of 600 and a box of
            // 150 give 225 for the middle and 450 for the bottom. Without zoom, fixed offsets are
            // used.
            if (zoom)
            {
                if (ms.TextPosition == 0)
                {
                    TextInput.Top = 0;
                }
                else if (ms.TextPosition == 1)
                {
                    TextInput.Top = (MainpictureBox.Height - TextInput.Height) / 2;
                }
                else
                {
                    TextInput.Top = MainpictureBox.Height - TextInput.Height;
                }
            }
            else
            {
                if (ms.TextPosition == 0)
                {
                    TextInput.Top = 0;
                }
                else if (ms.TextPosition == 1)
                {
                    TextInput.Top = 228;
                }
                else
                {
                    TextInput.Top = 450;
                }
            }
            weatherChange = false;
            setBackGroundText();
        }//事件列表的单击
        /// <summary>
        /// Each key test is separate. The Shift test keeps Ctrl+V and Ctrl+Shift+V from both
        /// firing.
        /// </summary>
        private void eventListPanel_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.C && e.Control == true)
            {
                copyEvent();//复制选中的事件块
            }
            if (e.KeyCode == Keys.V && e.Control == true && e.Shift == false)
            {
                pasteEvent();//粘贴选中的事件块
            }
            if (e.KeyCode == Keys.V && e.Control == true && e.Shift == true)
            {
                intelligentPasteEvent();
            }
            if (e.KeyCode == Keys.X && e.Control == true)
            {
                cutEvent();//剪切选中的事件块
            }
            if(e.KeyCode == Keys.Delete)
            {
                DelEvent();
            }
            if (e.KeyCode == Keys.Insert)
            {
                // A blank entry is inserted at the anchor, or appended when nothing is selected,
                // as the menu's insert item does.
                toolStripMenuItem6_Click(sender, e);
            }
        }//事件列表的热键设置
        /// <summary>
        /// Entering the split container hands focus to the event list so the hotkeys work at once.
        /// </summary>
        private void splitContainer1_Enter(object sender, EventArgs e)
        {
            eventListPanel.Focus();
        }
        /// <summary>
        /// selectProof rebuilds selectListNum from the highlights, so the clipboard receives the
        /// highlighted entries in list order and the clicked-first slot is replaced. Each entry is
        /// deep-copied, so later edits leave the clipboard unchanged.
        /// </summary>
        private void copyEvent()
        {
            clipboardEvents.Clear();
            selectProof();
            for (int i = 0; i < selectListNum.Count; i++)
            {
                clipboardEvents.Add((Message)DeepCopy(listEvent[selectListNum[i]]));
            }
            toolStripMenuItem3.Enabled = true;
        }//复制选中的事件块
        private void pasteEvent()
        {
            // Paste needs an anchor in slot 0 and a non-empty clipboard.
            if (selectListNum.Count < 1)
            {
                return;
            }
            if (clipboardEvents.Count < 1)
            {
                return;
            }
            // The cap counts the result: 440 entries plus 11 copied gives 451 and is refused,
            // while 440 plus 10 is allowed.
            if (listEvent.Count + clipboardEvents.Count > 450)
            {
                MessageBox.Show("单个剧情段信息不能超过450条，请新建剧情段", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // An anchor of -1 appends at the end; any other anchor inserts the pasted block before
            // the entry at that index.
            if (selectListNum[0] == -1)
            {
                // The clipboard is copied again, so the same content can be pasted any number of
                // times without two entries sharing objects.
                listEvent.AddRange((List<Message>)DeepCopy(clipboardEvents));
                for (int i = 0; i < clipboardEvents.Count; i++)
                {
                    listPanlBool.Add(false);
                    // New panels start unflagged and are placed by updateEventListTop below, so no
                    // position is needed here.
                    listPanl.Add(newEventPanel(clipboardEvents[i]));
                    eventListPanel.Controls.Add(listPanl[listPanl.Count - 1]);
                }
            }
            else
            {
                listEvent.InsertRange(selectListNum[0], (List<Message>)DeepCopy(clipboardEvents));
                for (int i = 0; i < clipboardEvents.Count; i++)
                {
                    listPanlBool.Insert(selectListNum[0] + i, false);
                    listPanl.Insert(selectListNum[0] + i, newEventPanel(clipboardEvents[i]));
                    eventListPanel.Controls.Add(listPanl[selectListNum[0] + i]);
                }
            }
            // The page's stored list is replaced with a copy of the edited list after every
            // change.
            listPage[choosePage].List = (List<Message>)DeepCopy(listEvent);
            updateEventListTop();
            setLabelText(MaintreeView.SelectedNode, 1);
            // With anchor 3 and two pasted entries, the new ones sit at 3 and 4 and selection
            // moves to 5, the entry that was the anchor.
            if (selectListNum[0] != -1)
            {
                selectEventPanl(selectListNum[0] + clipboardEvents.Count);
            }
            else
            {
                selectEventPanl(listEvent.Count -1);
            }
            saved = false;
            titleNameChange(saved);
        }//粘贴选中的事件块
        /// <summary>
        /// Builds new entries from the clipboard's text, name, name colour and speed, placed on the
        /// scene of ls: its pictures, mirror, opacity, fades, priority, next story, SE, text
        /// position and style, variables, Judge and Cgswitch. BGM is cleared, both volumes are set
        /// to 80, and vibration, weather and wait are reset.
        /// </summary>
        private void intelligentPasteEvent()
        {
            if (selectListNum.Count < 1)
            {
                return;
            }
            if (clipboardEvents.Count < 1)
            {
                return;
            }
            if (listEvent.Count + clipboardEvents.Count > 450)
            {
                MessageBox.Show("单个剧情段信息不能超过450条，请新建剧情段", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }//先检测是否超出二进制文件的设定条数
            Message ls;
            // The scene comes from the entry before the anchor. With anchor -1 it is the last
            // entry (a blank Message in an empty list), and with anchor 0 it is the entry at 0,
            // which will follow the pasted ones.
            if (selectListNum[0] > 0)
            {
                ls = (Message)DeepCopy(listEvent[selectListNum[0] - 1]);
            }
            else if (selectListNum[0] == -1)
            {
                ls = listEvent.Count > 0 ? (Message)DeepCopy(listEvent[listEvent.Count - 1]) : new Message();
            }
            else
            {
                ls = (Message)DeepCopy(listEvent[selectListNum[0]]);
            }//智能粘贴功能，多出剩余参数自动继承
            if (selectListNum[0] == -1)
            {
                for (int i = 0; i < clipboardEvents.Count; i++)
                {
                    Message l = new Message();
                    // Arrays, Color and the Hashtable are deep-copied so that the pasted entries
                    // and their source share no objects.
                    l.BackFade = (bool[])DeepCopy(ls.BackFade);
                    l.BgmValue = 80;
                    l.Cgswitch = ls.Cgswitch;
                    l.FigureFade = (bool[])DeepCopy(ls.FigureFade);
                    l.Judge = ls.Judge;
                    l.Mirror = (bool[])DeepCopy(ls.Mirror);
                    l.Name = clipboardEvents[i].Name;
                    l.NameColor = (Color)DeepCopy(clipboardEvents[i].NameColor);
                    l.Opacity = (bool[])DeepCopy(ls.Opacity);
                    l.SeValue = 80;
                    l.sgBackgroundPic = (string[])DeepCopy(ls.sgBackgroundPic);
                    l.sgBGM = "";
                    l.sgFigurePic = (string[])DeepCopy(ls.sgFigurePic);
                    l.sgNextStory = ls.sgNextStory;
                    l.sgPriority = ls.sgPriority;
                    l.sgSE = ls.sgSE;
                    l.sgSpeed = clipboardEvents[i].sgSpeed;//继承复制的
                    l.sgText = clipboardEvents[i].sgText;
                    l.sgVibration = false;
                    l.sgWeather = -1;
                    l.TextPosition = ls.TextPosition;
                    l.TextStyle = ls.TextStyle;
                    l.Variables = (Hashtable)DeepCopy(ls.Variables);
                    l.Wait = 0;
                    listEvent.Add(l);
                    listPanlBool.Add(false);
                    listPanl.Add(newEventPanel(l));
                    eventListPanel.Controls.Add(listPanl[listPanl.Count - 1]);
                }
            }
            else
            {
                for (int i = 0; i < clipboardEvents.Count; i++)
                {
                    Message l = new Message();
                    l.BackFade = (bool[])DeepCopy(ls.BackFade);
                    l.BgmValue = 80;
                    l.Cgswitch = ls.Cgswitch;
                    l.FigureFade = (bool[])DeepCopy(ls.FigureFade);
                    l.Judge = ls.Judge;
                    l.Mirror = (bool[])DeepCopy(ls.Mirror);
                    l.Name = clipboardEvents[i].Name;
                    l.NameColor = (Color)DeepCopy(clipboardEvents[i].NameColor);
                    l.Opacity = (bool[])DeepCopy(ls.Opacity);
                    l.SeValue = 80;
                    l.sgBackgroundPic = (string[])DeepCopy(ls.sgBackgroundPic);
                    l.sgBGM = "";
                    l.sgFigurePic = (string[])DeepCopy(ls.sgFigurePic);
                    l.sgNextStory = ls.sgNextStory;
                    l.sgPriority = ls.sgPriority;
                    l.sgSE = ls.sgSE;
                    l.sgSpeed = clipboardEvents[i].sgSpeed;//继承复制的
                    l.sgText = clipboardEvents[i].sgText;
                    l.sgVibration = false;
                    l.sgWeather = -1;
                    l.TextPosition = ls.TextPosition;
                    l.TextStyle = ls.TextStyle;
                    l.Variables = (Hashtable)DeepCopy(ls.Variables);
                    l.Wait = 0;
                    // Entry i goes to anchor + i, so the block keeps clipboard order and sits
                    // before the former anchor entry.
                    listEvent.Insert(selectListNum[0] + i, l);
                    listPanlBool.Insert(selectListNum[0] + i, false);
                    listPanl.Insert(selectListNum[0] + i, newEventPanel(l));
                    eventListPanel.Controls.Add(listPanl[selectListNum[0] + i]);
                }
            }//末尾插入，一般的插入
            listPage[choosePage].List = (List<Message>)DeepCopy(listEvent);
            updateEventListTop();
            setLabelText(MaintreeView.SelectedNode, 1);
            if (selectListNum[0] != -1)
            {
                selectEventPanl(selectListNum[0] + clipboardEvents.Count);
            }
            else
            {
                selectEventPanl(listEvent.Count -1);
            }
            saved = false;
            titleNameChange(saved);
        }
        /// <summary>
        /// Copying comes first because DelEvent removes the highlighted entries that copyEvent
        /// reads.
        /// </summary>
        private void cutEvent()
        {
            copyEvent();
            DelEvent();
            saved = false;
            titleNameChange(saved);
        }//剪切选中的事件块
        /// <summary>
        /// Rebuilds the panel container after a deletion, stacking the panels from the top while
        /// keeping the scroll position.
        /// </summary>
        private void updateDel()
        {
            Point p = eventListPanel.AutoScrollPosition;//保存当前滑块位置
            // AutoScrollPosition reads back negative offsets but is set with positive ones, hence
            // the sign flip. Scrolling to the top first makes each Top a position within the
            // content.
            p.Y = p.Y * -1;
            eventListPanel.AutoScrollPosition = new Point(0, 0);//滑块回顶
            // Panels are only taken out of the container here, not disposed, and are added back in
            // a single AddRange.
            eventListPanel.Controls.Clear();
            for (int i = 0; i < listPanl.Count; i++)
            {
                // Panels are widened to the container only when the container is wider than 300
                // pixels.
                if (eventListPanel.Width > 300)
                {
                    listPanl[i].Width = eventListPanel.Width;
                }
                if(i > 0)
                {
                    listPanl[i].Top = (listPanl[i - 1].Top + listPanl[i - 1].Height);
                }
                else
                {
                    listPanl[i].Top = 0;
                }
            }
            Control[] c_list=new Control[listPanl.Count];
            for(int j = 0; j < listPanl.Count; j++)
            {
                c_list[j] = listPanl[j];
            }
            eventListPanel.Controls.AddRange(c_list);
            // The trailing add panel is replaced and hooked to eventPanlClick2. With no entries,
            // listPanl[-1] throws and the add panel goes to the top.
            addEventPanel.Dispose();
            addEventPanel = new eventPanel(0);
            if (eventListPanel.Width > 300)
            {
                addEventPanel.Width = eventListPanel.Width;
            }
            try
            {
                addEventPanel.Top = (listPanl[listPanl.Count - 1].Top + listPanl[listPanl.Count - 1].Height);
            }
            catch
            {
                addEventPanel.Top = 0;
            }
            addEventPanel.MouseDown += new MouseEventHandler(eventPanlClick2);
            eventListPanel.Controls.Add(addEventPanel);
            eventListPanel.AutoScrollPosition = p;//恢复滑块
        }
        /// <summary>
        /// Deletes every highlighted entry from listEvent, listPanl and listPanlBool and disposes
        /// its panel.
        /// </summary>
        private void DelEvent()
        {
            // Sorting in descending order keeps the lower indices valid: a selection of 2, 5 and 3
            // becomes 5, 3, 2, and removing 5 first leaves 3 and 2 pointing at the same entries.
            ListSequence();
            for (int i = 0; i < selectListNum.Count; i++)
            {
                try
                {
                    listEvent.RemoveAt(selectListNum[i]);
                    listPanl[selectListNum[i]].Dispose();
                    listPanl.RemoveAt(selectListNum[i]);
                    listPanlBool.RemoveAt(selectListNum[i]);
                }
                catch
                {

                }
            }
            try
            {
                // After the sort, slot 0 holds the highest deleted index, and selection moves to
                // that index in the shortened list. Deleting 2, 3 and 5 from ten entries puts
                // index 5 on the former entry 8. With nothing selected this line throws and the
                // catch ends the method.
                int highestIndex = selectListNum[0];
                selectListNum.Clear();
                listPage[choosePage].List = (List<Message>)DeepCopy(listEvent);//更新list
                updateDel();
                selectListNum.Add(highestIndex);
                selectEventPanl(selectListNum[selectListNum.Count - 1]);
                setLabelText(MaintreeView.SelectedNode, 1);
                saved = false;
                titleNameChange(saved);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Calls selectProof, then bubble-sorts selectListNum into descending order.
        /// </summary>
        private void ListSequence()
        {
            selectProof();
            for (int i = 0; i < (selectListNum.Count - 1); i++)
            {
                for (int j = 0; j < (selectListNum.Count - 1) - i; j++)
                {
                    if (selectListNum[j] < selectListNum[j + 1])
                    {
                        int temp = selectListNum[j];
                        selectListNum[j] = selectListNum[j + 1];
                        selectListNum[j+1] = temp;
                    }
                }
            }
        }
        /// <summary>
        /// Here the highlight colour, not listPanlBool, decides what is selected. The result is in
        /// ascending order and is empty when nothing is highlighted.
        /// </summary>
        private void selectProof()
        {
            selectListNum.Clear();
            for (int j = 0; j < listPanl.Count; j++)
            {
                if (listPanl[j].BackColor == colorEvent3)
                {
                    selectListNum.Add(j);
                }
            }
        }
        /// <summary>
        /// Restacks the panels below the first one, whose Top is kept so the current scroll offset
        /// stays. Every panel is reset to the alternating colours, which clears all highlights, so
        /// the paste methods select again afterwards.
        /// </summary>
        private void updateEventListTop()
        {
            int t = 0;
            try
            {
                // With no panels the index throws and t stays 0.
                t = listPanl[0].Top;
            }
            catch
            {

            }
            for (int i = 0; i < listPanl.Count; i++)
            {
                if (eventListPanel.Width > 300)
                {
                    listPanl[i].Width = eventListPanel.Width;
                }
                if (i > 0)
                {
                    listPanl[i].Top = (listPanl[i - 1].Top + listPanl[i - 1].Height);
                }
                else
                {
                    listPanl[i].Top = t;
                }
                if (i % 2 == 0)
                {
                    listPanl[i].BackColor = colorEvent1;
                }
                else
                {
                    listPanl[i].BackColor = colorEvent2;
                }
            }
            if (eventListPanel.Width > 300)
            {
                addEventPanel.Width = eventListPanel.Width;
            }
            try
            {
                addEventPanel.Top = (listPanl[listPanl.Count - 1].Top + listPanl[listPanl.Count - 1].Height);
            }
            catch
            {
                addEventPanel.Top = 0;
            }
        }
        /// <summary>
        /// Builds a panel's tag text from an entry's non-default settings in a fixed order: wait,
        /// BGM, SE, figure fades, speed, weather, vibration.
        /// </summary>
        private string setEventText(Message m)
        {
            string text = "";
            if (m.Wait > 0)
            {
                text += "[等待:" + m.Wait + "]";
            }
            // Only the text before the first dot is kept, so theme.ogg shows as theme, and (无)
            // shows as muted.
            if (m.sgBGM != "")
            {
                if (m.sgBGM == "(无)")
                {
                    text += "[BGM:(静音)]";
                }
                else
                {
                    text += "[BGM:" + m.sgBGM.Split('.')[0] + "]";
                }
            }
            if (m.sgSE != "")
            {
                if (m.sgSE == "(无)")
                {
                    text += "[SE:(静音)]";
                }
                else
                {
                    text += "[SE:" + m.sgSE.Split('.')[0] + "]";
                }
            }
            // A fade is shown only when that slot has a figure.
            if (m.FigureFade[0] && m.sgFigurePic[0] != "")
            {
                text += "[左立绘：淡出]";
            }
            if (m.FigureFade[1] && m.sgFigurePic[1] != "")
            {
                text += "[中立绘：淡出]";
            }
            if (m.FigureFade[2] && m.sgFigurePic[2] != "")
            {
                text += "[右立绘：淡出]";
            }
            // Speed 2 and weather -1 are the defaults and add no tag. For example, speed 0 with
            // weather 2 adds [语速:很慢][天气:下雨].
            if (m.sgSpeed != 2)
            {
                text += "[语速:";
                switch (m.sgSpeed)
                {
                    case -1: text += "瞬间]"; break;
                    case 0: text += "很慢]"; break;
                    case 1: text += "较慢]"; break;
                    case 2: text += "一般]"; break;
                    case 3: text += "较快]"; break;
                    case 4: text += "很快]"; break;
                    default: break;
                }
            }
            if (m.sgWeather != -1)
            {
                text += "[天气:";
                switch (m.sgWeather)
                {
                    case 0: text += "晴朗]"; break;
                    case 1: text += "刮风]"; break;
                    case 2: text += "下雨]"; break;
                    case 3: text += "下雪]"; break;
                    default: break;
                }
            }
            if (m.sgVibration == true)
            {
                text += "[震动:启动]";
            }
            return text;
        }
        /// <summary>
        /// Makes the list panel for one entry and hooks its MouseDown to eventPanlClick.
        /// </summary>
        private eventPanel newEventPanel(Message ls)
        {
            string label = ls.sgText;
            // sgText stores line breaks as the two characters backslash and n. One or two lines
            // are shown, each ending in a newline. With three or more, the first line is followed
            // by the second line plus an ellipsis, so stored lines a, b and c show as a, a
            // newline, then b...
            string[] lines = label.Split(new string[] { "\\n" }, StringSplitOptions.None);
            string shownText = "";//停留剧情
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines.Length > 2 && i >= 1)
                {
                    shownText += (lines[i] + "...");
                    break;
                }
                shownText += (lines[i] + "\n");
            }//获取所需的剧情语句
            string tags = setEventText(ls);//获取相应的操控提示
            // The panel receives three figure names, three background names, the speaker name, the
            // shortened text and the tags, in that order, together with the Mirror flags.
            string[] sAll = new string[] { ls.sgFigurePic[0], ls.sgFigurePic[1], ls.sgFigurePic[2],
            ls.sgBackgroundPic[0], ls.sgBackgroundPic[1], ls.sgBackgroundPic[2],
            ls.Name,
            shownText,
            tags};
            eventPanel ep = new eventPanel(sAll,ls.Mirror);//添加新的事件块
            ep.MouseDown += new MouseEventHandler(eventPanlClick);
            return ep;//返回当前事件块
        }
        /// <summary>
        /// Throws away every panel and rebuilds the list from listEvent with all entries
        /// unselected, then appends a new add panel at the bottom.
        /// </summary>
        private void updateEventList()
        {
            // The old panels, the trailing one too, are disposed, not only taken off the list.
            for (int i = eventListPanel.Controls.Count - 1; i >= 0; i--)
            {
                eventListPanel.Controls[i].Dispose();
            }
            eventListPanel.Controls.Clear();//清空原有控件
            listPanl.Clear();//清空事件控件list
            listPanlBool.Clear();//清除选中boolList
            for (int i = 0; i < listEvent.Count; i++)
            {
                listPanlBool.Add(false);
                listPanl.Add(newEventPanel(listEvent[i]));
                if (eventListPanel.Width > 300)
                {
                    listPanl[i].Width = eventListPanel.Width;
                }
                if (i > 0)
                {
                    listPanl[i].Top = (listPanl[i - 1].Top + listPanl[i - 1].Height);
                }
                else
                {
                    listPanl[i].Top = 0;
                }
            }
            Control[] c_list=new Control[listPanl.Count];
            for (int j = 0; j < listPanl.Count; j++)
            {
                c_list[j] = listPanl[j];
            }
            eventListPanel.Controls.AddRange(c_list);
            addEventPanel = new eventPanel(0);
            if (eventListPanel.Width > 300)
            {
                addEventPanel.Width = eventListPanel.Width;
            }
            try
            {
                // With no entries the index throws, so the add panel goes to Top 0.
                addEventPanel.Top = (listPanl[listPanl.Count - 1].Top + listPanl[listPanl.Count - 1].Height);
            }
            catch
            {
                addEventPanel.Top = 0;
            }
            addEventPanel.MouseDown += new MouseEventHandler(eventPanlClick2);
            eventListPanel.Controls.Add(addEventPanel);
        }//更新事件ListPanel
        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            copyEvent();
        }
        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            cutEvent();
        }
        private void toolStripMenuItem3_Click(object sender, EventArgs e)
        {
            pasteEvent();
        }
        private void 删除ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DelEvent();
        }
        /// <summary>
        /// With an empty selectListNum the index throws, and a blank entry is appended through
        /// anchor -1 instead.
        /// </summary>
        private void toolStripMenuItem6_Click(object sender, EventArgs e)
        {
            try
            {
                insertEvent(selectListNum[0], new Message());
            }
            catch
            {
                insertEvent(-1, new Message());
            }
        }
        private void 智能粘贴ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            intelligentPasteEvent();
        }
        /// <summary>
        /// Clears the range and toggle modes, so the first click after the menu makes a single
        /// selection. With nothing selected, cut, copy and delete are disabled; with an anchor of
        /// -1, insert stays enabled and those three are disabled. The panel click handler enables
        /// them again.
        /// </summary>
        private void MessageMenuStrip_BeginDrag(object sender, EventArgs e)
        {
            eventListPanel.select = false;
            eventListPanel.ctrl = false;
            if (selectListNum.Count <= 0)
            {
                toolStripMenuItem2.Enabled = false;
                toolStripMenuItem1.Enabled = false ;
                删除ToolStripMenuItem.Enabled = false;
                return;
            }
            if (selectListNum[0] == -1)
            {
                toolStripMenuItem6.Enabled = true;
                toolStripMenuItem2.Enabled = false;
                toolStripMenuItem1.Enabled = false;
                删除ToolStripMenuItem.Enabled = false;
            }
        }
        /// <summary>
        /// Applies the same switching as MessageMenuStrip_BeginDrag when the menu opens. The paste
        /// item is left as it is.
        /// </summary>
        private void MessageMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            eventListPanel.select = false;
            eventListPanel.ctrl = false;
            if (selectListNum.Count <= 0)
            {
                toolStripMenuItem2.Enabled = false;
                toolStripMenuItem1.Enabled = false;
                删除ToolStripMenuItem.Enabled = false;
                return;
            }
            if (selectListNum[0] == -1)
            {
                toolStripMenuItem6.Enabled = true;
                toolStripMenuItem2.Enabled = false;
                toolStripMenuItem1.Enabled = false ;
                删除ToolStripMenuItem.Enabled = false;
            }
        }//当事件块菜单开始构建前触发，用于菜单选项的切换构建
        /// <summary>
        /// Serializes the object graph into memory with BinaryFormatter and reads it back, so the
        /// result shares no references with the input. Every type in the graph must be marked
        /// serializable, or the call throws.
        /// </summary>
        public static object DeepCopy(object obj)
        {
            object retval;
            using (MemoryStream stream = new MemoryStream())
            {
                //声明对象串行化的句柄
                BinaryFormatter bf = new BinaryFormatter();
                //把对象串行化到内存中stream
                bf.Serialize(stream, obj);
                //回到内存的起始位置
                stream.Seek(0, SeekOrigin.Begin);
                //实例化申明对象的句柄
                retval = bf.Deserialize(stream);
                stream.Close();
            }
            return retval;
        }//深度复制
        /// <summary>
        /// Selects the first passage under the first chapter of the first root. If the tree is
        /// shallower than that, the indexer throws.
        /// </summary>
        private void selectNode()
        {
            MaintreeView.SelectedNode = MaintreeView.Nodes[0].Nodes[0].Nodes[0];
        }//选中默认树节点
        private void setLabelText(TreeNode node,int t)
        {
            // A t of 0 or less shows that no passage is open. Otherwise node must be a passage node
            // whose parent is its chapter.
            if (t <= 0)
            {
                label1.Text = "[未选择可编辑剧情]";
                return;
            }
            // The count is taken from the open list in listEvent, for example [共有对话：12段] for
            // twelve entries.
            label1.Text = "[章节："+node.Parent.Text+"][剧情："+node.Text+"][共有对话："+listEvent.Count+"段]" ;
        }
        /// <summary>
        /// Depth-first search in pre-order: a node is tested before its children, and the first
        /// node whose Text matches is returned, or null when nothing matches or tnParent is null.
        /// </summary>
        private TreeNode FindNode(TreeNode tnParent, string strValue)
        {
            if (tnParent == null) return null;
            if (tnParent.Text == strValue) return tnParent;

            TreeNode tnRet = null;
            foreach (TreeNode tn in tnParent.Nodes)
            {
                tnRet = this.FindNode(tn, strValue);
                if (tnRet != null) break;
            }
            return tnRet;
        }//查找树节点
        private void MaintreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Colours are reset for the roots and the two levels below them, then the chosen node
            // is highlighted.
            foreach (TreeNode t in MaintreeView.Nodes)
            {
                t.BackColor = Color.White;
                t.ForeColor = Color.Black;
                foreach (TreeNode t2 in t.Nodes)
                {
                    t2.BackColor = Color.White;
                    t2.ForeColor = Color.Black;
                    foreach (TreeNode t3 in t2.Nodes)
                    {
                        t3.BackColor = Color.White;
                        t3.ForeColor = Color.Black;
                    }
                }
            }
            e.Node.BackColor = Color.FromArgb(255, 51, 153, 255);
            e.Node.ForeColor = Color.White;//换色
            // Nodes at level 2 and deeper are passages and are cast to StoryNode; choosing a
            // chapter or a root only changes colours.
            if (e.Node.Level >= 2)
            {
                // Before switching, the open list is written back to its page, but only when it
                // has entries.
                if (listEvent.Count > 0)
                {
                    listPage[choosePage].List = (List<Message>)DeepCopy(listEvent);//储存编辑的内容至List
                }
                StoryNode StoryPage = (StoryNode)e.Node;//获取选中页内容
                choosePage = StoryPage.storyId;//获取当前page的ID
                // The loaded list is a copy, so edits reach listPage only through the write-backs.
                listEvent = (List<Message>)DeepCopy(listPage[choosePage].List);
                updateEventList();//布置当前事件列表至eventPanel
                selectEventPanl(0);//选中第一个剧情输入口
                SaveNode = e.Node;
                setLabelText(e.Node, 1);
            }
        }//切换事件块列表
        /// <summary>
        /// Sets the text and enabled state of the tree menu's create, edit and delete items, and
        /// the text of its run item, by level: 0 and any unlisted level act on the game, 1 on a
        /// chapter, 2 on a passage.
        /// </summary>
        private void TreeMenuStrip_BeginDrag(object sender, EventArgs e)
        {
            try
            {
                switch (MaintreeView.SelectedNode.Level)
                {
                    case 0:
                        {
                            新建.Enabled = true;
                            新建.Text = "新建章节";
                            编辑ToolStripMenuItem.Enabled = false;
                            编辑ToolStripMenuItem.Text = "编辑章节";
                            删除.Enabled = false;
                            删除.Text = "删除章节";
                            测试ToolStripMenuItem.Text = "运行游戏";
                        }
                        break;
                    case 1:
                        {
                            新建.Enabled = true;
                            新建.Text = "新建段落";
                            编辑ToolStripMenuItem.Enabled = true;
                            编辑ToolStripMenuItem.Text = "编辑章节";
                            删除.Enabled = true;
                            删除.Text = "删除章节";
                            测试ToolStripMenuItem.Text = "运行此章节";
                        }
                        break;
                    case 2:
                        {
                            新建.Enabled = true;
                            新建.Text = "新建段落";
                            编辑ToolStripMenuItem.Enabled = true;
                            编辑ToolStripMenuItem.Text = "编辑段落";
                            删除.Enabled = true;
                            删除.Text = "删除段落";
                            测试ToolStripMenuItem.Text = "运行此段落";
                        }
                        break;
                    default:
                        {
                            新建.Enabled = true;
                            新建.Text = "新建章节";
                            编辑ToolStripMenuItem.Enabled = false;
                            编辑ToolStripMenuItem.Text = "编辑章节";
                            删除.Enabled = false;
                            删除.Text = "删除章节";
                            测试ToolStripMenuItem.Text = "运行游戏";
                        }
                        break;
                }
            }
            catch
            {
                // When no node is selected, reading Level throws and the level-0 setup is used,
                // with the run item's text left as it was.
                新建.Enabled = true;
                新建.Text = "新建章节";
                编辑ToolStripMenuItem.Enabled = false;
                编辑ToolStripMenuItem.Text = "编辑章节";
                删除.Enabled = false;
                删除.Text = "删除章节";
            }
        }//树菜单开始构建时更新菜单信息
    }
}
