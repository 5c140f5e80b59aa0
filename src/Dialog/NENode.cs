/*
 * Modal name prompt for a chapter or paragraph: a constructor fills in a default or current name,
 * and OK stores the trimmed text in Name1 and sets OK1. The caller reads both after the dialog
 * closes; any other way of closing leaves OK1 false.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AVGTOOL.Dialog
{
	/// <summary>
	/// 章节、段落的命名：新建章节 / 新建段落 / 重命名
	/// </summary>
	public class NENode : Form
	{
		private MainForm form;

		public bool OK1 = false;

		public string Name1 = "";

		private IContainer components = null;

		private Label label1;

		private TextBox textBox1;

		private Button button1;

		private Button button2;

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
			button2 = new System.Windows.Forms.Button();
			SuspendLayout();
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(12, 18);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(41, 12);
			label1.Text = "名称：";
			textBox1.Location = new System.Drawing.Point(60, 15);
			textBox1.MaxLength = 50;
			textBox1.Name = "textBox1";
			textBox1.Size = new System.Drawing.Size(220, 21);
			textBox1.TabIndex = 0;
			button1.Location = new System.Drawing.Point(124, 50);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(75, 23);
			button1.TabIndex = 1;
			button1.Text = "确定";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new System.EventHandler(button1_Click);
			button2.Location = new System.Drawing.Point(205, 50);
			button2.Name = "button2";
			button2.Size = new System.Drawing.Size(75, 23);
			button2.TabIndex = 2;
			button2.Text = "取消";
			button2.UseVisualStyleBackColor = true;
			button2.Click += new System.EventHandler(button2_Click);
			AcceptButton = button1;
			CancelButton = button2;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(294, 86);
			base.Controls.Add(label1);
			base.Controls.Add(textBox1);
			base.Controls.Add(button1);
			base.Controls.Add(button2);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			base.Name = "NENode";
			ShowIcon = false;
			ShowInTaskbar = false;
			base.Load += new System.EventHandler(NENode_Load);
			base.Shown += new System.EventHandler(NENode_Shown);
			ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>
		/// 新建（type 1）：chapter 为 true 时新建章节，否则新建第 num 段
		/// </summary>
		public NENode(MainForm f, int type, bool chapter, int num)
		{
			InitializeComponent();
			form = f;
			if (chapter)
			{
				Text = "新建章节";
				// The default chapter name numbers one past the existing chapters, e.g. 3 chapters
				// gives "第4章".
				textBox1.Text = "第" + (form.storyInfos.List.Count + 1) + "章";
			}
			else
			{
				Text = "新建段落";
				textBox1.Text = "第" + num + "段";
			}
		}

		/// <summary>
		/// 重命名（type 2）
		/// </summary>
		public NENode(MainForm f, int type, string text)
		{
			InitializeComponent();
			form = f;
			Text = "重命名";
			textBox1.Text = text;
		}

		private void NENode_Load(object sender, EventArgs e)
		{
			Left = form.Left + (form.Width - Width) / 2;
			Top = form.Top + (form.Height - Height) / 2;
		}

		private void NENode_Shown(object sender, EventArgs e)
		{
			textBox1.Focus();
			// Selecting all lets typing replace the default name at once.
			textBox1.SelectAll();
		}

		private void button1_Click(object sender, EventArgs e)
		{
			string name = textBox1.Text.Trim();
			// A blank or whitespace-only name keeps the dialog open.
			if (name.Length == 0)
			{
				MessageBox.Show("请输入名称", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				textBox1.Focus();
				return;
			}
			Name1 = name;
			OK1 = true;
			Close();
		}

		private void button2_Click(object sender, EventArgs e)
		{
			OK1 = false;
			Close();
		}
	}
}
