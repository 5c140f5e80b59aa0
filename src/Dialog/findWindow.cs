/*
 * Search dialog for character names and dialogue. It scans either the current segment's events or
 * every segment listed under the story chapters. Each hit is kept as a segment id and event index
 * in hits, alongside a readable line in the list box. On go-to or double-click it asks MainForm to
 * jump to that event, and the window stays open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AVGTOOL.Dialog
{
	/// <summary>
	/// 查找：在角色名和对话内容中查找文字，双击结果转到该事件
	/// </summary>
	public class findWindow : Form
	{
		private MainForm form;

		// 每条结果：{段落id（当前段落为 -1）, 事件序号}
		private List<int[]> hits = new List<int[]>();

		private IContainer components = null;

		private Label label1;

		private TextBox textBox1;

		private Button button1;

		private RadioButton radioButton1;

		private RadioButton radioButton2;

		private ListBox listBox1;

		private Button button2;

		private Button button3;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			label1 = new System.Windows.Forms.Label();
			textBox1 = new System.Windows.Forms.TextBox();
			button1 = new System.Windows.Forms.Button();
			radioButton1 = new System.Windows.Forms.RadioButton();
			radioButton2 = new System.Windows.Forms.RadioButton();
			listBox1 = new System.Windows.Forms.ListBox();
			button2 = new System.Windows.Forms.Button();
			button3 = new System.Windows.Forms.Button();
			SuspendLayout();
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(12, 15);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(59, 12);
			label1.Text = "查找内容:";
			textBox1.Location = new System.Drawing.Point(77, 12);
			textBox1.Name = "textBox1";
			textBox1.Size = new System.Drawing.Size(262, 21);
			textBox1.TabIndex = 1;
			button1.Location = new System.Drawing.Point(349, 10);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(75, 23);
			button1.TabIndex = 2;
			button1.Text = "查找";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new System.EventHandler(button1_Click);
			radioButton1.AutoSize = true;
			radioButton1.Checked = true;
			radioButton1.Location = new System.Drawing.Point(77, 42);
			radioButton1.Name = "radioButton1";
			radioButton1.Size = new System.Drawing.Size(71, 16);
			radioButton1.TabIndex = 3;
			radioButton1.TabStop = true;
			radioButton1.Text = "当前段落";
			radioButton2.AutoSize = true;
			radioButton2.Location = new System.Drawing.Point(167, 42);
			radioButton2.Name = "radioButton2";
			radioButton2.Size = new System.Drawing.Size(71, 16);
			radioButton2.TabIndex = 4;
			radioButton2.Text = "所有段落";
			listBox1.HorizontalScrollbar = true;
			listBox1.Location = new System.Drawing.Point(12, 66);
			listBox1.Name = "listBox1";
			listBox1.Size = new System.Drawing.Size(412, 244);
			listBox1.TabIndex = 5;
			listBox1.DoubleClick += new System.EventHandler(button2_Click);
			button2.Location = new System.Drawing.Point(268, 320);
			button2.Name = "button2";
			button2.Size = new System.Drawing.Size(75, 23);
			button2.TabIndex = 6;
			button2.Text = "转到";
			button2.UseVisualStyleBackColor = true;
			button2.Click += new System.EventHandler(button2_Click);
			button3.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			button3.Location = new System.Drawing.Point(349, 320);
			button3.Name = "button3";
			button3.Size = new System.Drawing.Size(75, 23);
			button3.TabIndex = 7;
			button3.Text = "关闭";
			button3.UseVisualStyleBackColor = true;
			button3.Click += new System.EventHandler(button3_Click);
			AcceptButton = button1;
			AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			CancelButton = button3;
			ClientSize = new System.Drawing.Size(436, 355);
			Controls.Add(label1);
			Controls.Add(textBox1);
			Controls.Add(button1);
			Controls.Add(radioButton1);
			Controls.Add(radioButton2);
			Controls.Add(listBox1);
			Controls.Add(button2);
			Controls.Add(button3);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "findWindow";
			ShowIcon = false;
			ShowInTaskbar = false;
			Text = "查找";
			Load += new System.EventHandler(findWindow_Load);
			ResumeLayout(false);
			PerformLayout();
		}

		public findWindow(MainForm form)
		{
			InitializeComponent();
			this.form = form;
		}

		private void findWindow_Load(object sender, EventArgs e)
		{
			Left = form.Left + (form.Width - Width) / 2;
			Top = form.Top + (form.Height - Height) / 2;
		}

		/// <summary>
		/// 在一个段落的事件中查找，命中的加入结果列表
		/// </summary>
		private void search(List<AVGTOOL.Entity.Message> list, string key, int pageId, string where)
		{
			if (list == null)
			{
				return;
			}
			for (int i = 0; i < list.Count; i++)
			{
				string name = list[i].Name ?? "";
				string text = list[i].sgText ?? "";
				// This is plain string.Contains, so matching is ordinal and case-sensitive. A null
				// name or text counts as empty.
				if (name.Contains(key) || text.Contains(key))
				{
					// hits and the list box items are appended together, so row n of the list
					// always belongs to hits[n].
					hits.Add(new int[] { pageId, i });
					// The number shown is 1-based. The third event of the current segment with
					// name "A" becomes "当前段落  第3条  A：", followed by the text with CRs dropped and
					// LFs turned into spaces.
					string line = where + "  第" + (i + 1) + "条  ";
					if (name != "")
					{
						line += name + "：";
					}
					listBox1.Items.Add(line + text.Replace("\r", "").Replace("\n", " "));
				}
			}
		}

		private void button1_Click(object sender, EventArgs e)
		{
			string key = textBox1.Text;
			if (key == "")
			{
				MessageBox.Show("请输入查找内容", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}
			// Results are cleared only once a non-empty key is given, so an empty search keeps the
			// previous list.
			hits.Clear();
			listBox1.Items.Clear();
			if (radioButton1.Checked)
			{
				search(form.ListEvent, key, -1, "当前段落");
			}
			else if (form.storyInfos != null)
			{
				foreach (Hashtable chapter in form.storyInfos.List)
				{
					foreach (Hashtable seg in (List<Hashtable>)chapter["pageList"])
					{
						int id = (int)seg["id"];
						// Segment ids outside form.listPage are skipped.
						if (id >= 0 && id < form.listPage.Count)
						{
							search(form.listPage[id].List, key, id, chapter["name"] + "/" + seg["name"]);
						}
					}
				}
			}
			if (hits.Count == 0)
			{
				MessageBox.Show("未找到", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			else
			{
				listBox1.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// 转到选中的结果，窗口保持打开
		/// </summary>
		private void button2_Click(object sender, EventArgs e)
		{
			int n = listBox1.SelectedIndex;
			if (n < 0 || n >= hits.Count)
			{
				return;
			}
			// A segment id of -1 marks the current segment, so only the event index is passed;
			// otherwise both the segment id and the index are passed.
			if (hits[n][0] < 0)
			{
				form.findEvent(hits[n][1]);
			}
			else
			{
				form.findPageEvent(hits[n][0], hits[n][1]);
			}
		}

		private void button3_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
