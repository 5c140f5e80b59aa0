/*
 * Picks what to test-run: listBox1 lists chapters from the main form's storyInfos.List, and
 * choosing one fills listBox2 with its pageList. A run button records Type, StoryID and PageID and
 * sets OK before closing; the caller reads these afterwards.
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
	/// 测试剧情：选择运行的章节或段落
	/// </summary>
	public class Storytest : Form
	{
		private MainForm form;

		public bool OK = false;

		public int Type = 0;

		public int StoryID = 0;

		public int PageID = 0;

		private IContainer components = null;

		private Label label1;

		private ListBox listBox1;

		private Label label2;

		private ListBox listBox2;

		private Button button1;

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
			listBox1 = new System.Windows.Forms.ListBox();
			label2 = new System.Windows.Forms.Label();
			listBox2 = new System.Windows.Forms.ListBox();
			button1 = new System.Windows.Forms.Button();
			button2 = new System.Windows.Forms.Button();
			button3 = new System.Windows.Forms.Button();
			SuspendLayout();
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(12, 12);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(29, 12);
			label1.Text = "章节";
			listBox1.IntegralHeight = false;
			listBox1.Location = new System.Drawing.Point(12, 30);
			listBox1.Name = "listBox1";
			listBox1.Size = new System.Drawing.Size(170, 220);
			listBox1.TabIndex = 0;
			listBox1.SelectedIndexChanged += new System.EventHandler(listBox1_SelectedIndexChanged);
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(194, 12);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(29, 12);
			label2.Text = "段落";
			listBox2.IntegralHeight = false;
			listBox2.Location = new System.Drawing.Point(194, 30);
			listBox2.Name = "listBox2";
			listBox2.Size = new System.Drawing.Size(170, 220);
			listBox2.TabIndex = 1;
			button1.Location = new System.Drawing.Point(127, 262);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(75, 23);
			button1.TabIndex = 2;
			button1.Text = "运行章节";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new System.EventHandler(button1_Click);
			button2.Location = new System.Drawing.Point(208, 262);
			button2.Name = "button2";
			button2.Size = new System.Drawing.Size(75, 23);
			button2.TabIndex = 3;
			button2.Text = "运行段落";
			button2.UseVisualStyleBackColor = true;
			button2.Click += new System.EventHandler(button2_Click);
			button3.Location = new System.Drawing.Point(289, 262);
			button3.Name = "button3";
			button3.Size = new System.Drawing.Size(75, 23);
			button3.TabIndex = 4;
			button3.Text = "取消";
			button3.UseVisualStyleBackColor = true;
			button3.Click += new System.EventHandler(button3_Click);
			CancelButton = button3;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(376, 297);
			base.Controls.Add(label1);
			base.Controls.Add(listBox1);
			base.Controls.Add(label2);
			base.Controls.Add(listBox2);
			base.Controls.Add(button1);
			base.Controls.Add(button2);
			base.Controls.Add(button3);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			base.Name = "Storytest";
			ShowIcon = false;
			ShowInTaskbar = false;
			Text = "测试剧情";
			base.Load += new System.EventHandler(Storytest_Load);
			ResumeLayout(false);
			PerformLayout();
		}

		public Storytest(MainForm f)
		{
			InitializeComponent();
			// form must be assigned before SelectedIndex is set below, because that raises
			// SelectedIndexChanged, which reads form.storyInfos.
			form = f;
			OK = false;
			foreach (Hashtable story in form.storyInfos.List)
			{
				listBox1.Items.Add((string)story["name"]);
			}
			if (listBox1.Items.Count > 0)
			{
				listBox1.SelectedIndex = 0;
			}
		}

		private void Storytest_Load(object sender, EventArgs e)
		{
			Left = form.Left + (form.Width - Width) / 2;
			Top = form.Top + (form.Height - Height) / 2;
		}

		// 列出所选章节的段落
		private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			listBox2.Items.Clear();
			if (listBox1.SelectedIndex < 0)
			{
				return;
			}
			// List indices equal listBox1 indices because both were filled in the same order; a
			// chapter with no pages leaves listBox2 empty.
			List<Hashtable> pageList = (List<Hashtable>)form.storyInfos.List[listBox1.SelectedIndex]["pageList"];
			foreach (Hashtable page in pageList)
			{
				listBox2.Items.Add((string)page["name"]);
			}
		}

		// 运行章节
		private void button1_Click(object sender, EventArgs e)
		{
			if (listBox1.SelectedIndex < 0)
			{
				MessageBox.Show("请选择要运行的章节", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}
			// Type 1 runs a whole chapter; PageID stays at 0, and only Type 2 sets it.
			Type = 1;
			StoryID = listBox1.SelectedIndex;
			OK = true;
			Close();
		}

		// 运行段落
		private void button2_Click(object sender, EventArgs e)
		{
			// Running a paragraph needs a selection in both lists.
			if (listBox1.SelectedIndex < 0 || listBox2.SelectedIndex < 0)
			{
				MessageBox.Show("请选择要运行的段落", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}
			Type = 2;
			StoryID = listBox1.SelectedIndex;
			PageID = listBox2.SelectedIndex;
			OK = true;
			Close();
		}

		private void button3_Click(object sender, EventArgs e)
		{
			OK = false;
			Close();
		}
	}
}
