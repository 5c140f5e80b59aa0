/*
 * Implements the event-editing half of the main window: it draws message text with inline escape
 * codes onto the preview, switches the preview between a fixed 800x600 layout and one scaled to
 * the panel height, and runs the dialogs that change the working message ms. ms is the one shared
 * working copy, and selectListNum[0] is the event most edits write back to. addMessageList,
 * insertEvent, editEvent and editEventAll keep listEvent, listPanl, listPanlBool and
 * listPage[choosePage].List aligned index by index. They store deep copies, so later changes to ms
 * never reach a stored event until it is written back. Every change clears saved and refreshes the
 * title.
 */
using AVGTOOL.Entity;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;
using Libwhisper.Interchange;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using Message = AVGTOOL.Entity.Message;

namespace AVGTOOL
{
	 public partial class MainForm : Form
	 {
		 private void drawText(Graphics g, string text, int Position)
		 {
			 // These fallback origins stay in effect if sys or messageImage throws below. x is
			 // set before y, so a failure in the switch keeps the computed x.
			 int x = 10;
			 int y = 465;
			 try
			 {
				 x = sys.MX + sys.TextPoint.X;
				 // Position 0 anchors the text near the top, 1 centres messageImage on the
				 // 600-pixel canvas, and 2 anchors it near the bottom; any other value keeps y at
				 // 465. For example, a 150-pixel messageImage with TextPoint.Y of 20 gives case 1
				 // a y of (600-150)/2+20 = 245.
				 switch (Position)
				 {
				 case 0:
					 y = sys.TextPoint.Y + sys.MY;
					 break;
				 case 1:
					 y = (600 - messageImage.Height) / 2 + sys.TextPoint.Y;
					 break;
				 case 2:
					 y = 600 - messageImage.Height + sys.TextPoint.Y - sys.MY;
					 break;
				 }
			 }
			 catch
			 {
			 }
			 // Each character is drawn on its own, which lets a colour escape change the brush
			 // partway through a line.
			 char[] array = text.ToCharArray();
			 // Empty text draws nothing.
			 if (array.Length > 0)
			 {
				 int dx = 0;
				 int dy = 0;
				 SolidBrush solidBrush = new SolidBrush(sys.FontColor);
				 Font font = new Font(sys.FontName, sys.FontSize, FontStyle.Regular, GraphicsUnit.Pixel);
				 for (int i = 0; i < array.Length; i++)
				 {
					 string text2 = array[i].ToString();
					 // A backslash counts as an escape only when it is not the last character, so
					 // a trailing backslash is drawn as text. If the next character matches no
					 // branch, the backslash is dropped and that character is drawn on the next
					 // pass.
					 if (text2 == "\\" && i != array.Length - 1)
					 {
						 if (array[i + 1] == 'n')
						 {
							 i++;
							 dx = 0;
							 // Line height is the font size plus half of it, each part truncated,
							 // so a 20-pixel font moves down 30 pixels; dx goes back to the left
							 // edge.
							 dy += (int)font.Size + (int)(font.Size / 2.0);
						 }
						 else if (array[i + 1] == '.' && i + 1 <= array.Length - 1)
						 {
							 // The loop increment also steps past this character, so neither the
							 // backslash nor the dot is drawn.
							 i++;
						 }
						 else if (array[i + 1] == '|' && i + 1 <= array.Length - 1)
						 {
							 i++;
						 }
						 else if (array[i + 1] == 'c' && i + 4 <= array.Length - 1 && (array[i + 2] == '[' || i + 2 == array.Length - 1))
						 {
							 // For \c[#], i moves onto the ']' and the loop increment steps past
							 // it; the brush goes back to sys.FontColor.
							 if (array[i + 3] == '#' && i + 4 != array.Length - 1)
							 {
								 solidBrush.Dispose();
								 solidBrush = new SolidBrush(sys.FontColor);
								 i += 4;
							 }
							 else
							 {
								 string text3 = "";
								 string[] array2 = new string[3];
								 int j;

								 try
								 {
									 // Collects at most 11 characters after '[' until ']'. Trace
									 // of \c[255,0,0]: j stops at 7, text3 is "255,0,0", and i +=
									 // 10 puts i on the ']'.
									 for (j = 0; j < 11; j++)
									 {
										 if (array[i + j + 3] == ']')
										 {
											 break;
										 }
										 text3 += array[i + j + 3];
									 }
									 array2 = text3.Split(',');
								 }
								 catch
								 {
									 // If the text ends before a ']', continue leaves i on the
									 // backslash, so the 'c' and the rest are drawn as plain text.
									 continue;
								 }
								 i += j + 3;
								 solidBrush.Dispose();
								 try
								 {
									 // Alpha is always 255; if a part fails to convert, or there
									 // are fewer than three parts, the brush falls back to white.
									 solidBrush = new SolidBrush(Color.FromArgb(255, Convert.ToInt32(array2[0]), Convert.ToInt32(array2[1]), Convert.ToInt32(array2[2])));
								 }
								 catch
								 {
									 solidBrush = new SolidBrush(Color.White);
								 }
							 }
						 }
					 }
					 else
					 {
						 g.DrawString(text2, font, solidBrush, (float)(x + dx), (float)(y + dy));
						 // The pen moves right by the measured width of the glyph; NoPadding keeps
						 // neighbouring glyphs close together.
						 SizeF sizeF = TextRenderer.MeasureText(g, text2, font, new Size(0, 0), TextFormatFlags.NoPadding);
						 dx += (int)sizeF.Width;
					 }
				 }
				 solidBrush.Dispose();
				 font.Dispose();
			 }
		 }

		 /// <summary>
		 /// Toggles between the two layouts. Focus moves to panel1 first.
		 /// </summary>
		 private void MainpictureBox_DoubleClick(object sender, EventArgs e)
		 {
			 panel1.Focus();
			 if (zoom)
			 {
				 // The native layout is fixed: the text box is 798x143, with its top at 0, 228 or
				 // 450 for position 0, 1 or any other value.
				 MainpictureBox.Width = 800;
				 MainpictureBox.Height = 600;
				 MainpictureBox.SizeMode = PictureBoxSizeMode.Normal;
				 MainpictureBox.BackgroundImageLayout = ImageLayout.None;
				 TextInput.Width = 798;
				 TextInput.Height = 143;
				 TextInput.Left = 0;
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
				 zoom = false;
			 }
			 else
			 {
				 // Integer arithmetic runs before the double conversion, so a 900-pixel panel
				 // gives a 1200x900 picture, a 1200x225 text box and a zoom_proportion of 1.
				 zoom_proportion = panel1.Size.Height / 600;
				 double width = 800 * panel1.Size.Height / 600;
				 double height = 600 * panel1.Size.Height / 600;
				 MainpictureBox.Width = (int)width;
				 MainpictureBox.Height = (int)height;
				 MainpictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
				 MainpictureBox.BackgroundImageLayout = ImageLayout.Zoom;
				 double textWidth = 800 * panel1.Size.Height / 600;
				 double textHeight = 150 * panel1.Size.Height / 600;
				 TextInput.Width = (int)textWidth;
				 TextInput.Height = (int)textHeight;
				 if (ms.TextPosition == 0)
				 {
					 TextInput.Top = 0;
				 }
				 else if (ms.TextPosition == 1)
				 {
					 // Middle position centres the box on the scaled picture; any other value puts
					 // it at the bottom.
					 TextInput.Top = (MainpictureBox.Height - TextInput.Height) / 2;
				 }
				 else
				 {
					 TextInput.Top = MainpictureBox.Height - TextInput.Height;
				 }
				 zoom = true;
			 }
			 // The picture is centred when the panel is wider; otherwise it is pinned at Left 0.
			 if (panel1.Width > MainpictureBox.Width)
			 {
				 MainpictureBox.Left = (panel1.Width - MainpictureBox.Width) / 2;
			 }
			 else
			 {
				 MainpictureBox.Left = 0;
			 }
		 }

		 /// <summary>
		 /// Always applies the native layout, the same one as the unzoomed branch of the
		 /// double-click.
		 /// </summary>
		 private void toolStripButton1_Click(object sender, EventArgs e)
		 {
			 MainpictureBox.Width = 800;
			 MainpictureBox.Height = 600;
			 MainpictureBox.SizeMode = PictureBoxSizeMode.Normal;
			 MainpictureBox.BackgroundImageLayout = ImageLayout.None;
			 TextInput.Width = 798;
			 TextInput.Height = 143;
			 TextInput.Left = 0;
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
			 if (panel1.Width > MainpictureBox.Width)
			 {
				 MainpictureBox.Left = (panel1.Width - MainpictureBox.Width) / 2;
			 }
			 else
			 {
				 MainpictureBox.Left = 0;
			 }
			 zoom = false;
		 }

		 /// <summary>
		 /// Always applies the zoomed layout scaled to the current panel height and sets zoom.
		 /// </summary>
		 private void toolStripButton2_Click(object sender, EventArgs e)
		 {
			 zoom_proportion = panel1.Size.Height / 600;
			 double width = 800 * panel1.Size.Height / 600;
			 double height = 600 * panel1.Size.Height / 600;
			 MainpictureBox.Width = (int)width;
			 MainpictureBox.Height = (int)height;
			 MainpictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
			 MainpictureBox.BackgroundImageLayout = ImageLayout.Zoom;
			 double textWidth = 800 * panel1.Size.Height / 600;
			 double textHeight = 150 * panel1.Size.Height / 600;
			 TextInput.Width = (int)textWidth;
			 TextInput.Height = (int)textHeight;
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
			 if (panel1.Width > MainpictureBox.Width)
			 {
				 MainpictureBox.Left = (panel1.Width - MainpictureBox.Width) / 2;
			 }
			 else
			 {
				 MainpictureBox.Left = 0;
			 }
			 zoom = true;
		 }

		 /// <summary>
		 /// Sizes are recomputed only while zoomed, because the native layout does not depend on
		 /// the panel. groupBox1 and the picture are re-centred either way, and then the event list
		 /// layout runs again.
		 /// </summary>
		 private void MainForm_Resize(object sender, EventArgs e)
		 {
			 if (zoom)
			 {
				 zoom_proportion = panel1.Size.Height / 600;
				 double width = 800 * panel1.Size.Height / 600;
				 double height = 600 * panel1.Size.Height / 600;
				 MainpictureBox.Width = (int)width;
				 MainpictureBox.Height = (int)height;
				 MainpictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
				 MainpictureBox.BackgroundImageLayout = ImageLayout.Zoom;
				 double textWidth = 800 * panel1.Size.Height / 600;
				 double textHeight = 150 * panel1.Size.Height / 600;
				 TextInput.Width = (int)textWidth;
				 TextInput.Height = (int)textHeight;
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
			 groupBox1.Left = (panel1.Width - groupBox1.Width) / 2;
			 if (panel1.Width > MainpictureBox.Width)
			 {
				 MainpictureBox.Left = (panel1.Width - MainpictureBox.Width) / 2;
			 }
			 else
			 {
				 MainpictureBox.Left = 0;
			 }
			 updateEventListTop();
		 }

		 private void InputText()
		 {
			 eventListPanel.select = false;
			 eventListPanel.ctrl = false;
			 try
			 {
				 // Only a level-2 tree node accepts text; the catch covers having no selected
				 // node, and shows the same notice.
				 if (MaintreeView.SelectedNode.Level != 2)
				 {
					 MessageBox.Show("只有选择剧情段才能够添加文章内容", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					 return;
				 }
			 }
			 catch
			 {
				 MessageBox.Show("只有选择剧情段才能够添加文章内容", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				 return;
			 }
			 // Tells the dialog whether the current name colour differs from the system default.
			 bool switchColor = false;
			 if (ms.NameColor != sys.NameColor)
			 {
				 switchColor = true;
			 }
			 // Hotkeys are switched off before the modal dialog opens.
			 closeHotKey();
			 InputMessageWin inputMessageWin = new InputMessageWin(this, ms.sgText, ms.Name, ms.NameColor, switchColor);
			 inputMessageWin.Owner = this;
			 inputMessageWin.ShowDialog();
			 if (!inputMessageWin.ok)
			 {
				 return;
			 }
			 // Entry 0 is the speaker name, and the remaining entries are lines joined with the
			 // two-character backslash-n escape that drawText reads as a line break. For example,
			 // ["A","Hi","Bye"] gives Name "A" and sgText "Hi\nBye" with a literal backslash.
			 string[] stringList = inputMessageWin.stringList;
			 if (stringList != null)
			 {
				 ms.Name = stringList[0];
				 ms.sgText = "";
				 for (int i = 1; i < stringList.Length; i++)
				 {
					 if (i != stringList.Length - 1)
					 {
						 ms.sgText = ms.sgText + stringList[i] + "\\n";
					 }
					 else
					 {
						 ms.sgText += stringList[i];
					 }
				 }
				 // The dialog colour is kept only when the dialog reports a change; otherwise the
				 // name colour reverts to sys.NameColor.
				 if (inputMessageWin.chageNameColor)
				 {
					 ms.NameColor = inputMessageWin.nameColor;
				 }
				 else
				 {
					 ms.NameColor = sys.NameColor;
				 }
			 }
			 else
			 {
				 ms.Name = "";
				 ms.sgText = "";
			 }
			 MainpictureBox.Refresh();
			 // editEvent then writes ms into the first selected event; when selectListNum is
			 // empty, the index throws and the catch swallows it.
			 addNewMs();
			 try
			 {
				 editEvent(selectListNum[0], ms);
			 }
			 catch
			 {
			 }
			 MainpictureBox.BackgroundImage = null;
		 }

		 private void TextInput_Click(object sender, EventArgs e)
		 {
			 InputText();
		 }

		 /// <summary>
		 /// The vibration flag is written straight into the selected event, and a failure is
		 /// swallowed the same way.
		 /// </summary>
		 private void zdBox_CheckedChanged(object sender, EventArgs e)
		 {
			 if (zdBox.Checked)
			 {
				 ms.sgVibration = true;
			 }
			 else
			 {
				 ms.sgVibration = false;
			 }
			 try
			 {
				 editEvent(selectListNum[0], ms);
			 }
			 catch
			 {
			 }
		 }

		 private void Editbutton_Click(object sender, EventArgs e)
		 {
			 try
			 {
				 editEvent(selectListNum[0], ms);
			 }
			 catch
			 {
			 }
		 }

		 /// <summary>
		 /// -1 means nothing is selected, and insertEvent then appends.
		 /// </summary>
		 private void Insertbutton_Click(object sender, EventArgs e)
		 {
			 insertEvent(selectListNum.Count > 0 ? selectListNum[0] : -1, ms);
		 }

		 /// <summary>
		 /// With clearMessage set, ms and the three figure and background previews are reset after
		 /// appending. The stored event is unaffected because addMessageList deep-copies.
		 /// </summary>
		 private void setupEvent_Click(object sender, EventArgs e)
		 {
			 if (clearMessage)
			 {
				 addMessageList(ms);
				 ms = new Message();
				 for (int i = 0; i < 3; i++)
				 {
					 FigureImage[i] = null;
					 mBackImages[i] = null;
				 }
				 MainpictureBox.Refresh();
				 return;
			 }
			 addMessageList(ms);
		 }

		 /// <summary>
		 /// After the style dialog, the text box is repositioned by the same rules as the layout
		 /// handlers. The event is rewritten even when the dialog is cancelled, and hotkeys come
		 /// back on at the end.
		 /// </summary>
		 private void button3_Click(object sender, EventArgs e)
		 {
			 closeHotKey();
			 textStyle textStyle = new textStyle(this, ms.TextPosition, ms.TextStyle);
			 textStyle.ShowDialog();
			 if (textStyle.ok)
			 {
				 ms.TextStyle = textStyle.style;
				 ms.TextPosition = textStyle.position;
			 }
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
			 else if (ms.TextPosition == 0)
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
			 MainpictureBox.Refresh();
			 try
			 {
				 editEvent(selectListNum[0], ms);
			 }
			 catch
			 {
			 }
			 activatingHotKey();
		 }

		 private void toolStripButton3_Click(object sender, EventArgs e)
		 {
			 batchWork();
		 }

		 private void toolStripMenuItem4_Click(object sender, EventArgs e)
		 {
			 batchWork();
		 }

		 private void toolStripButton5_Click(object sender, EventArgs e)
		 {
			 showFindWindows();
		 }

		 private void 查找FToolStripMenuItem_Click(object sender, EventArgs e)
		 {
			 showFindWindows();
		 }

		 private void 替换HToolStripMenuItem_Click(object sender, EventArgs e)
		 {
			 replaceShow();
		 }

		 private void toolStripButton6_Click(object sender, EventArgs e)
		 {
			 replaceShow();
		 }

		 private void waitButton_Click(object sender, EventArgs e)
		 {
			 waitWin waitWin = new waitWin(this);
			 waitWin.ShowDialog();
			 // ms.Wait changes only when waitWin.close is true, but the selected event is
			 // rewritten either way.
			 if (waitWin.close)
			 {
				 ms.Wait = waitWin.num;
			 }
			 try
			 {
				 editEvent(selectListNum[0], ms);
			 }
			 catch
			 {
			 }
		 }

		 /// <summary>
		 /// type picks the field copied from ms into every selected event. 0–2 are background
		 /// layers, 3–5 are figure slots with mirror and opacity, 6 is speed, 7 is wait, 8 is BGM,
		 /// 9 is SE, and 10–12 copy fade, opacity or mirror for the given slot only.
		 /// </summary>
		 private void editEventAll(int type, int slot = 0)
		 {
			 selectProof();
			 // Each entry in selectListNum is used as an index into both listEvent and listPanl,
			 // so the two lists must stay aligned.
			 for (int i = 0; i < selectListNum.Count; i++)
			 {
				 switch (type)
				 {
				 case 0:
					 listEvent[selectListNum[i]].sgBackgroundPic[0] = ms.sgBackgroundPic[0];
					 break;
				 case 1:
					 listEvent[selectListNum[i]].sgBackgroundPic[1] = ms.sgBackgroundPic[1];
					 break;
				 case 2:
					 listEvent[selectListNum[i]].sgBackgroundPic[2] = ms.sgBackgroundPic[2];
					 break;
				 case 3:
					 listEvent[selectListNum[i]].sgFigurePic[0] = ms.sgFigurePic[0];
					 listEvent[selectListNum[i]].Mirror[0] = ms.Mirror[0];
					 listEvent[selectListNum[i]].Opacity[0] = ms.Opacity[0];
					 break;
				 case 4:
					 listEvent[selectListNum[i]].sgFigurePic[1] = ms.sgFigurePic[1];
					 listEvent[selectListNum[i]].Mirror[1] = ms.Mirror[1];
					 listEvent[selectListNum[i]].Opacity[1] = ms.Opacity[1];
					 break;
				 case 5:
					 listEvent[selectListNum[i]].sgFigurePic[2] = ms.sgFigurePic[2];
					 listEvent[selectListNum[i]].Mirror[2] = ms.Mirror[2];
					 listEvent[selectListNum[i]].Opacity[2] = ms.Opacity[2];
					 break;
				 case 6:
					 listEvent[selectListNum[i]].sgSpeed = ms.sgSpeed;
					 break;
				 case 7:
					 listEvent[selectListNum[i]].Wait = ms.Wait;
					 break;
				 case 8:
					 listEvent[selectListNum[i]].BgmValue = ms.BgmValue;
					 listEvent[selectListNum[i]].sgBGM = ms.sgBGM;
					 break;
				 case 9:
					 listEvent[selectListNum[i]].SeValue = ms.SeValue;
					 listEvent[selectListNum[i]].sgSE = ms.sgSE;
					 break;
				 case 10:
					 listEvent[selectListNum[i]].FigureFade[slot] = ms.FigureFade[slot];
					 break;
				 case 11:
					 listEvent[selectListNum[i]].Opacity[slot] = ms.Opacity[slot];
					 break;
				 case 12:
					 listEvent[selectListNum[i]].Mirror[slot] = ms.Mirror[slot];
					 break;
				 }
				 // Builds the panel preview. Up to two lines are shown, each followed by a
				 // newline; with three or more, the second line ends in "..." instead. For
				 // example, "A\nB\nC" becomes "A", a newline, then "B...".
				 string[] array = listEvent[selectListNum[i]].sgText.Split(new string[]
				{
					"\\n"
				}, StringSplitOptions.None);
				 string text = "";
				 for (int j = 0; j < array.Length; j++)
				 {
					 if (array.Length > 2 && j >= 1)
					 {
						 text = text + array[j] + "...";
						 break;
					 }
					 text = text + array[j] + "\n";
				 }
				 string eventText = setEventText(listEvent[selectListNum[i]]);
				 // The panel takes the three figures, the three backgrounds, the name, the preview
				 // and the event text, in that order.
				 string[] message = new string[]
				{
					listEvent[selectListNum[i]].sgFigurePic[0],
					listEvent[selectListNum[i]].sgFigurePic[1],
					listEvent[selectListNum[i]].sgFigurePic[2],
					listEvent[selectListNum[i]].sgBackgroundPic[0],
					listEvent[selectListNum[i]].sgBackgroundPic[1],
					listEvent[selectListNum[i]].sgBackgroundPic[2],
					listEvent[selectListNum[i]].Name,
					text,
					eventText
				};
				 listPanl[selectListNum[i]].setPanlMessage(message, listEvent[selectListNum[i]].Mirror);
			 }
			 // The page receives a deep copy of the whole list, so it shares no Message objects
			 // with listEvent; the multi-select flags are cleared afterwards.
			 listPage[choosePage].List = (List<Message>)DeepCopy(listEvent);
			 eventListPanel.select = false;
			 eventListPanel.ctrl = false;
			 saved = false;
			 titleNameChange(saved);
		 }

		 private bool judgeNumMAX()
		 {
			 bool result = true;
			 // A segment is capped at 450 events; at 450 or more, the add is refused and a notice
			 // is shown.
			 if (listEvent.Count >= 450)
			 {
				 MessageBox.Show("单个剧情段信息不能超过450条，请新建剧情段", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				 result = false;
			 }
			 return result;
		 }

		 private void addMessageList(Message msg)
		 {
			 if (!judgeNumMAX())
			 {
				 return;
			 }
			 // A deep copy, so ms can keep changing without altering the stored event.
			 listEvent.Add((Message)DeepCopy(msg));
			 listPage[choosePage].List = (List<Message>)DeepCopy(listEvent);
			 // listEvent, listPanlBool and listPanl grow together, so one index addresses the same
			 // event in all three.
			 listPanlBool.Add(false);
			 listPanl.Add(newEventPanel(listEvent[listEvent.Count - 1]));
			 eventListPanel.Controls.Add(listPanl[listPanl.Count - 1]);
			 updateEventListTop();
			 // Scrolls to the bottom; selecting the new panel then loads a copy of the event back
			 // into ms.
			 eventListPanel.AutoScrollPosition = new Point(0, eventListPanel.VerticalScroll.Maximum);
			 selectEventPanl(listPanl.Count - 1);
			 setLabelText(MaintreeView.SelectedNode, 1);
			 saved = false;
			 titleNameChange(saved);
		 }

		 private void insertEvent(int index, Message msg)
		 {
			 if (!judgeNumMAX())
			 {
				 return;
			 }
			 // Appending with -1 ends in selectEventPanl(-1), which blanks ms and scrolls to
			 // addEventPanel instead of selecting the new event.
			 if (index == -1)
			 {
				 listPanl.Add(newEventPanel(msg));
				 listEvent.Add((Message)DeepCopy(msg));
				 listPanlBool.Add(false);
				 listPage[choosePage].List = (List<Message>)DeepCopy(listEvent);
				 eventListPanel.Controls.Add(listPanl[listPanl.Count - 1]);
				 updateEventListTop();
				 selectEventPanl(index);
			 }
			 else
			 {
				 // Insertion at the same index in all three lists keeps them aligned and shifts
				 // later events down by one. The control itself is added at the end of Controls,
				 // and updateEventListTop runs afterwards.
				 listPanl.Insert(index, newEventPanel(msg));
				 listEvent.Insert(index, (Message)DeepCopy(msg));
				 listPanlBool.Insert(index, false);
				 listPage[choosePage].List = (List<Message>)DeepCopy(listEvent);
				 eventListPanel.Controls.Add(listPanl[index]);
				 updateEventListTop();
				 selectEventPanl(index);
			 }
			 setLabelText(MaintreeView.SelectedNode, 1);
			 saved = false;
			 titleNameChange(saved);
		 }

		 private void editEvent(int index, Message msg)
		 {
			 try
			 {
				 selectProof();
				 // The stored event becomes a deep copy, and the page list is then rebuilt from
				 // listEvent.
				 listEvent[index] = (Message)DeepCopy(msg);
				 listPage[choosePage].List = (List<Message>)DeepCopy(listEvent);
				 string[] array = msg.sgText.Split(new string[]
				{
					"\\n"
				}, StringSplitOptions.None);
				 string text = "";
				 for (int i = 0; i < array.Length; i++)
				 {
					 if (array.Length > 2 && i >= 1)
					 {
						 text = text + array[i] + "...";
						 break;
					 }
					 text = text + array[i] + "\n";
				 }
				 string eventText = setEventText(msg);
				 string[] message = new string[]
				{
					msg.sgFigurePic[0],
					msg.sgFigurePic[1],
					msg.sgFigurePic[2],
					msg.sgBackgroundPic[0],
					msg.sgBackgroundPic[1],
					msg.sgBackgroundPic[2],
					msg.Name,
					text,
					eventText
				};
				 // Any exception, such as an index of -1 or one past the end, is swallowed; saved
				 // is still cleared afterwards.
				 listPanl[index].setPanlMessage(message, ms.Mirror);
			 }
			 catch
			 {
			 }
			 saved = false;
			 titleNameChange(saved);
		 }

		 private void eventPanlClick2(object obj, MouseEventArgs e)
		 {
			 weatherChange = true;
			 eventPanel eventPanel = (eventPanel)obj;
			 try
			 {
				 // Marks the first selection as -1 so that later single-event edits have no
				 // target; an empty list throws here and is ignored.
				 selectListNum[0] = -1;
			 }
			 catch
			 {
			 }
			 // Skipped while the list is in multi-select mode.
			 if (!eventListPanel.select)
			 {
				 toolStripMenuItem2.Enabled = false;
				 toolStripMenuItem1.Enabled = false;
				 toolStripMenuItem6.Enabled = true;
				 删除ToolStripMenuItem.Enabled = false;
				 ms = new Message();
				 // Blank defaults are weather item 0 and speed item 3.
				 TQcomboBox1.SelectedIndex = 0;
				 YScomboBox2.SelectedIndex = 3;
				 zdBox.Checked = false;
				 for (int i = 0; i < 3; i++)
				 {
					 if (ms.sgFigurePic[i] != "")
					 {
						 FigureImage[i] = null;
					 }
					 if (ms.sgBackgroundPic[i] != "")
					 {
						 mBackImages[i] = null;
					 }
				 }
				 MainpictureBox.Refresh();
				 // Panels flagged as selected go back to their alternating colours by index
				 // parity; listPanlBool itself is left unchanged.
				 for (int j = 0; j < listPanl.Count; j++)
				 {
					 if (listPanlBool[j])
					 {
						 if (j % 2 == 0)
						 {
							 listPanl[j].BackColor = colorEvent1;
						 }
						 else
						 {
							 listPanl[j].BackColor = colorEvent2;
						 }
					 }
				 }
				 eventPanel.BackColor = colorEvent3;
				 // Makes sure selectListNum[0] exists and holds -1.
				 try
				 {
					 selectListNum[0] = -1;
				 }
				 catch
				 {
					 selectListNum.Add(-1);
				 }
				 eventListPanel.Focus();
			 }
			 weatherChange = false;
			 setBackGroundText();
		 }

		 private void selectEventPanl(int index)
		 {
			 // weatherChange stays true while the combo boxes are set, and is cleared on every
			 // exit.
			 weatherChange = true;
			 if (index < 0)
			 {
				 ms = new Message();
				 TQcomboBox1.SelectedIndex = 0;
				 YScomboBox2.SelectedIndex = 0;
				 zdBox.Checked = false;
				 for (int i = 0; i < 3; i++)
				 {
					 if (ms.sgFigurePic[i] != "")
					 {
						 FigureImage[i] = null;
					 }
					 if (ms.sgBackgroundPic[i] != "")
					 {
						 mBackImages[i] = null;
					 }
				 }
				 // Integer division makes the test true when Top is at least the list height; it
				 // also scrolls when the list is already scrolled.
				 if (addEventPanel.Top / eventListPanel.Height >= 1 || eventListPanel.AutoScrollPosition.Y != 0)
				 {
					 eventListPanel.AutoScrollPosition = new Point(0, addEventPanel.Top);
				 }
				 MainpictureBox.Refresh();
				 weatherChange = false;
				 return;
			 }
			 else
			 {
				 try
				 {
					 // Selection becomes exactly one index, and every panel is recoloured: the
					 // selected one gets colorEvent3, the others alternate by parity.
					 selectListNum.Clear();
					 for (int k = 0; k < listPanl.Count; k++)
					 {
						 listPanlBool[k] = false;
						 if (index == k)
						 {
							 listPanlBool[k] = true;
							 selectListNum.Add(k);
						 }
						 if (listPanlBool[k])
						 {
							 listPanl[k].BackColor = colorEvent3;
						 }
						 else if (k % 2 == 0)
						 {
							 listPanl[k].BackColor = colorEvent1;
						 }
						 else
						 {
							 listPanl[k].BackColor = colorEvent2;
						 }
					 }
					 addEventPanel.BackColor = colorEventAdd;
					 eventListPanel.Focus();
					 toolStripMenuItem2.Enabled = true;
					 toolStripMenuItem1.Enabled = true;
					 删除ToolStripMenuItem.Enabled = true;
					 toolStripMenuItem6.Enabled = true;
					 // ms receives a copy, so edits stay off the stored event until editEvent
					 // writes them back.
					 ms = (Message)DeepCopy(listEvent[index]);
					 // Combo indices are stored values plus one, so a weather of -1 selects item
					 // 0; a value outside the combo range throws and ends in the catch.
					 TQcomboBox1.SelectedIndex = ms.sgWeather + 1;
					 zdBox.Checked = ms.sgVibration;
					 YScomboBox2.SelectedIndex = ms.sgSpeed + 1;
					 WaitnumericUpDown1.Value = (decimal)ms.Wait;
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
					 else if (ms.TextPosition == 0)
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
					 for (int l = 0; l < 3; l++)
					 {
						 if (ms.sgFigurePic[l] != "")
						 {
							 // Figures load from Graphics\Figure and backgrounds from
							 // Graphics\Background under MainForm.path.
							 Stream stream = File.Open(MainForm.path + "\\Graphics\\Figure\\" + ms.sgFigurePic[l], FileMode.Open);
							 // The image keeps reading its stream, so it reads a copy in memory.
							 MemoryStream copy = new MemoryStream();
							 try
							 {
								 stream.CopyTo(copy);
							 }
							 finally
							 {
								 stream.Close();
							 }
							 FigureImage[l] = Image.FromStream(copy);
							 // Mirroring is applied first, and then opacity is set to 0.6 through
							 // ImageTransSet.
							 if (ms.Mirror[l])
							 {
								 FigureImage[l].RotateFlip(RotateFlipType.RotateNoneFlipX);
							 }
							 if (ms.Opacity[l])
							 {
								 FigureImage[l] = ImageTransSet(0.6f, FigureImage[l]);
							 }
						 }
						 if (ms.sgBackgroundPic[l] != "")
						 {
							 Stream stream2 = File.Open(MainForm.path + "\\Graphics\\Background\\" + ms.sgBackgroundPic[l], FileMode.Open);
							 // The image keeps reading its stream, so it reads a copy in memory.
							 MemoryStream copy2 = new MemoryStream();
							 try
							 {
								 stream2.CopyTo(copy2);
							 }
							 finally
							 {
								 stream2.Close();
							 }
							 mBackImages[l] = Image.FromStream(copy2);
						 }
					 }
					 MainpictureBox.Refresh();
					 if (seekIng)
					 {
						 // The scroll offset is index*70, so index 5 gives 350. It applies only
						 // while seekIng is set, and is skipped when the offset is below the list
						 // height and the list is at the top.
						 if (index * 70 / eventListPanel.Height >= 1 || eventListPanel.AutoScrollPosition.Y != 0)
						 {
							 eventListPanel.AutoScrollPosition = new Point(0, index * 70);
						 }
					 }
					 else
					 {
						 seekIng = false;
					 }
				 }
				 catch
				 {
					 // Any failure, such as a missing image file, a bad index or an out-of-range
					 // combo value, blanks ms and returns early without calling setBackGroundText.
					 ms = new Message();
					 TQcomboBox1.SelectedIndex = 0;
					 YScomboBox2.SelectedIndex = 0;
					 zdBox.Checked = false;
					 for (int m = 0; m < 3; m++)
					 {
						 if (ms.sgFigurePic[m] != "")
						 {
							 FigureImage[m] = null;
						 }
						 if (ms.sgBackgroundPic[m] != "")
						 {
							 mBackImages[m] = null;
						 }
					 }
					 MainpictureBox.Refresh();
					 weatherChange = false;
					 return;
				 }
			 }
			 weatherChange = false;
			 setBackGroundText();
		 }
	 }
}
