/*
 * Turns pasted script lines into parallel speaker and text lists for the main form. parse splits
 * the text box, and the analyse button builds one figure picker per distinct speaker in panel1. OK
 * copies the lists, the chosen background, the figure position and the speaker-to-figure map into
 * public fields and sets ok. Figure choices come only from the last analysis, so speakers added to
 * the script afterwards get no figure until it is run again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AVGTOOL.Root;

namespace AVGTOOL.Dialog
{
	/// <summary>
	/// 批量导入：把整段剧本（每行 角色名：对话内容）导入当前剧情段
	/// </summary>
	public class batchProcessing : Form
	{
		private MainForm form;

		public bool ok = false;

		public List<string> messageList = new List<string>();

		public List<string> nameList = new List<string>();

		public string backG = "";

		public int point = 0;

		public Hashtable ht = new Hashtable();

		private IContainer components = null;

		private Label label1;

		private TextBox textBox1;

		private Label label2;

		private ComboBox comboBox1;

		private Label label3;

		private RadioButton radioButton1;

		private RadioButton radioButton2;

		private RadioButton radioButton3;

		private Button button3;

		private Panel panel1;

		private Button button1;

		private Button button2;

		// 角色名 → 立绘选择框
		private Dictionary<string, ComboBox> figureBoxes = new Dictionary<string, ComboBox>();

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
			label2 = new System.Windows.Forms.Label();
			comboBox1 = new System.Windows.Forms.ComboBox();
			label3 = new System.Windows.Forms.Label();
			radioButton1 = new System.Windows.Forms.RadioButton();
			radioButton2 = new System.Windows.Forms.RadioButton();
			radioButton3 = new System.Windows.Forms.RadioButton();
			button3 = new System.Windows.Forms.Button();
			panel1 = new System.Windows.Forms.Panel();
			button1 = new System.Windows.Forms.Button();
			button2 = new System.Windows.Forms.Button();
			SuspendLayout();
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(12, 9);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(215, 12);
			label1.Text = "剧本（每行一句，格式：角色名：对话内容）";
			textBox1.AcceptsReturn = true;
			textBox1.Location = new System.Drawing.Point(12, 27);
			textBox1.Multiline = true;
			textBox1.Name = "textBox1";
			textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			textBox1.Size = new System.Drawing.Size(380, 340);
			textBox1.TabIndex = 1;
			textBox1.WordWrap = false;
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(404, 9);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(35, 12);
			label2.Text = "背景:";
			comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			comboBox1.Location = new System.Drawing.Point(404, 27);
			comboBox1.Name = "comboBox1";
			comboBox1.Size = new System.Drawing.Size(210, 20);
			comboBox1.TabIndex = 2;
			label3.AutoSize = true;
			label3.Location = new System.Drawing.Point(404, 58);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(59, 12);
			label3.Text = "立绘位置:";
			radioButton1.AutoSize = true;
			radioButton1.Location = new System.Drawing.Point(404, 76);
			radioButton1.Name = "radioButton1";
			radioButton1.Size = new System.Drawing.Size(35, 16);
			radioButton1.TabIndex = 3;
			radioButton1.Text = "左";
			radioButton2.AutoSize = true;
			radioButton2.Checked = true;
			radioButton2.Location = new System.Drawing.Point(464, 76);
			radioButton2.Name = "radioButton2";
			radioButton2.Size = new System.Drawing.Size(35, 16);
			radioButton2.TabIndex = 4;
			radioButton2.TabStop = true;
			radioButton2.Text = "中";
			radioButton3.AutoSize = true;
			radioButton3.Location = new System.Drawing.Point(524, 76);
			radioButton3.Name = "radioButton3";
			radioButton3.Size = new System.Drawing.Size(35, 16);
			radioButton3.TabIndex = 5;
			radioButton3.Text = "右";
			button3.Location = new System.Drawing.Point(404, 102);
			button3.Name = "button3";
			button3.Size = new System.Drawing.Size(90, 23);
			button3.TabIndex = 6;
			button3.Text = "分析角色";
			button3.UseVisualStyleBackColor = true;
			button3.Click += new System.EventHandler(button3_Click);
			panel1.AutoScroll = true;
			panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			panel1.Location = new System.Drawing.Point(404, 131);
			panel1.Name = "panel1";
			panel1.Size = new System.Drawing.Size(210, 236);
			panel1.TabIndex = 7;
			button1.Location = new System.Drawing.Point(458, 380);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(75, 23);
			button1.TabIndex = 8;
			button1.Text = "确定";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new System.EventHandler(button1_Click);
			button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			button2.Location = new System.Drawing.Point(539, 380);
			button2.Name = "button2";
			button2.Size = new System.Drawing.Size(75, 23);
			button2.TabIndex = 9;
			button2.Text = "取消";
			button2.UseVisualStyleBackColor = true;
			button2.Click += new System.EventHandler(button2_Click);
			AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			CancelButton = button2;
			ClientSize = new System.Drawing.Size(626, 415);
			Controls.Add(label1);
			Controls.Add(textBox1);
			Controls.Add(label2);
			Controls.Add(comboBox1);
			Controls.Add(label3);
			Controls.Add(radioButton1);
			Controls.Add(radioButton2);
			Controls.Add(radioButton3);
			Controls.Add(button3);
			Controls.Add(panel1);
			Controls.Add(button1);
			Controls.Add(button2);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "batchProcessing";
			ShowIcon = false;
			ShowInTaskbar = false;
			Text = "批量导入";
			Load += new System.EventHandler(batchProcessing_Load);
			ResumeLayout(false);
			PerformLayout();
		}

		public batchProcessing(MainForm form)
		{
			InitializeComponent();
			this.form = form;
			// Index 0 is the no-background entry; button1_Click maps it to an empty backG.
			comboBox1.Items.Add("(无)");
			comboBox1.Items.AddRange(FileClass.FileNames(MainForm.path + "\\Graphics\\Background"));
			comboBox1.SelectedIndex = 0;
		}

		private void batchProcessing_Load(object sender, EventArgs e)
		{
			Left = form.Left + (form.Width - Width) / 2;
			Top = form.Top + (form.Height - Height) / 2;
		}

		/// <summary>
		/// 拆分剧本：每个非空行一条，角色名在第一个"："或":"之前
		/// </summary>
		private void parse(List<string> names, List<string> texts)
		{
			foreach (string raw in textBox1.Text.Split('\n'))
			{
				string line = raw.TrimEnd('\r');
				if (line.Trim() == "")
				{
					continue;
				}
				// The first full-width or ASCII colon splits the line: "A：hi" gives name "A" and
				// text "hi". Text after the colon is not trimmed, so "A: hi" keeps " hi", and a
				// line with no colon gets an empty name.
				int i = line.IndexOfAny(new char[] { '：', ':' });
				if (i < 0)
				{
					names.Add("");
					texts.Add(line);
				}
				else
				{
					names.Add(line.Substring(0, i).Trim());
					texts.Add(line.Substring(i + 1));
				}
			}
		}

		/// <summary>
		/// 分析角色：列出剧本中的角色，每人一个立绘选择框（保留已选的立绘）
		/// </summary>
		private void button3_Click(object sender, EventArgs e)
		{
			List<string> names = new List<string>();
			parse(names, new List<string>());
			string[] figures = FileClass.FileNames(MainForm.path + "\\Graphics\\Figure");
			// The old boxes are kept only to carry selections over by speaker name when the panel
			// is rebuilt.
			Dictionary<string, ComboBox> old = figureBoxes;
			figureBoxes = new Dictionary<string, ComboBox>();
			panel1.Controls.Clear();
			int y = 6;
			foreach (string name in names)
			{
				// Unnamed lines and repeated speakers get no row; rows are placed 26 pixels apart,
				// starting at y = 6.
				if (name == "" || figureBoxes.ContainsKey(name))
				{
					continue;
				}
				Label label = new Label();
				label.Location = new Point(4, y);
				label.Size = new Size(72, 20);
				label.TextAlign = ContentAlignment.MiddleLeft;
				label.Text = name;
				ComboBox box = new ComboBox();
				box.DropDownStyle = ComboBoxStyle.DropDownList;
				box.Location = new Point(78, y);
				box.Size = new Size(108, 20);
				box.Items.Add("(无)");
				box.Items.AddRange(figures);
				box.SelectedIndex = 0;
				if (old.ContainsKey(name) && old[name].SelectedIndex > 0)
				{
					box.SelectedItem = old[name].SelectedItem;
				}
				panel1.Controls.Add(label);
				panel1.Controls.Add(box);
				figureBoxes.Add(name, box);
				y += 26;
			}
			if (figureBoxes.Count == 0)
			{
				MessageBox.Show("剧本中没有角色", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}

		private void button1_Click(object sender, EventArgs e)
		{
			List<string> names = new List<string>();
			List<string> texts = new List<string>();
			parse(names, texts);
			if (texts.Count == 0)
			{
				MessageBox.Show("请输入剧本内容", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}
			// names and texts always have equal length, one entry per non-blank line.
			nameList = names;
			messageList = texts;
			backG = comboBox1.SelectedIndex > 0 ? (string)comboBox1.SelectedItem : "";
			// point is 0 for left, 1 for centre and 2 for right.
			point = radioButton1.Checked ? 0 : (radioButton2.Checked ? 1 : 2);
			ht = new Hashtable();
			foreach (KeyValuePair<string, ComboBox> kv in figureBoxes)
			{
				// Only speakers with a figure picked go into ht; the rest have no key.
				if (kv.Value.SelectedIndex > 0)
				{
					ht[kv.Key] = (string)kv.Value.SelectedItem;
				}
			}
			ok = true;
			Close();
		}

		private void button2_Click(object sender, EventArgs e)
		{
			ok = false;
			Close();
		}
	}
}
