/*
 * Edits one dialogue line: a speaker name, an optional custom name colour and multi-line text. The
 * caller reads the public fields after the window closes: ok tells whether OK was pressed,
 * stringList holds the result, and chageNameColor with nameColor give the colour choice. Picking a
 * remembered name from the MainForm's nameMemOften loads its colour, and OK adds any new name to
 * that shared list. The colour picker reads and writes the MainForm's tempColor palette.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AVGTOOL.Entity;

namespace AVGTOOL
{
	/// <summary>
	/// 对话文字输入窗口：名字（常用名字）、名字颜色、多行文章内容
	/// </summary>
	public class InputMessageWin : Form
	{
		private MainForm form;

		/// <summary>
		/// Stays false unless OK was clicked, so closing by the title bar or Escape counts as
		/// cancel.
		/// </summary>
		public bool ok = false;

		// 0 为名字，其后每行一个元素；名字与文字都为空时为 null
		public string[] stringList = null;

		public bool chageNameColor = false;

		public Color nameColor;

		private IContainer components = null;

		private Label label1;

		private ComboBox nameBox;

		private CheckBox colorBox;

		private Button colorButton;

		private Label label2;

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
			nameBox = new System.Windows.Forms.ComboBox();
			colorBox = new System.Windows.Forms.CheckBox();
			colorButton = new System.Windows.Forms.Button();
			label2 = new System.Windows.Forms.Label();
			textBox1 = new System.Windows.Forms.TextBox();
			button1 = new System.Windows.Forms.Button();
			button2 = new System.Windows.Forms.Button();
			SuspendLayout();
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(12, 15);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(41, 12);
			label1.Text = "名字：";
			nameBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
			nameBox.Location = new System.Drawing.Point(59, 12);
			nameBox.Name = "nameBox";
			nameBox.Size = new System.Drawing.Size(150, 20);
			nameBox.TabIndex = 0;
			nameBox.SelectedIndexChanged += new System.EventHandler(nameBox_SelectedIndexChanged);
			colorBox.AutoSize = true;
			colorBox.Location = new System.Drawing.Point(225, 14);
			colorBox.Name = "colorBox";
			colorBox.Size = new System.Drawing.Size(108, 16);
			colorBox.TabIndex = 1;
			colorBox.Text = "自定义名字颜色";
			colorBox.UseVisualStyleBackColor = true;
			colorBox.CheckedChanged += new System.EventHandler(colorBox_CheckedChanged);
			colorButton.Location = new System.Drawing.Point(345, 10);
			colorButton.Name = "colorButton";
			colorButton.Size = new System.Drawing.Size(63, 23);
			colorButton.TabIndex = 2;
			colorButton.Click += new System.EventHandler(colorButton_Click);
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(12, 45);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(65, 12);
			label2.Text = "文章内容：";
			textBox1.AcceptsReturn = true;
			textBox1.Location = new System.Drawing.Point(14, 63);
			textBox1.Multiline = true;
			textBox1.Name = "textBox1";
			textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			textBox1.Size = new System.Drawing.Size(394, 150);
			textBox1.TabIndex = 3;
			button1.Location = new System.Drawing.Point(252, 225);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(75, 23);
			button1.TabIndex = 4;
			button1.Text = "确定";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new System.EventHandler(button1_Click);
			button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			button2.Location = new System.Drawing.Point(333, 225);
			button2.Name = "button2";
			button2.Size = new System.Drawing.Size(75, 23);
			button2.TabIndex = 5;
			button2.Text = "取消";
			button2.UseVisualStyleBackColor = true;
			button2.Click += new System.EventHandler(button2_Click);
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.CancelButton = button2;
			base.ClientSize = new System.Drawing.Size(420, 260);
			base.Controls.Add(label1);
			base.Controls.Add(nameBox);
			base.Controls.Add(colorBox);
			base.Controls.Add(colorButton);
			base.Controls.Add(label2);
			base.Controls.Add(textBox1);
			base.Controls.Add(button1);
			base.Controls.Add(button2);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			base.Name = "InputMessageWin";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			Text = "输入文章";
			base.Load += new System.EventHandler(InputMessageWin_Load);
			ResumeLayout(false);
			PerformLayout();
		}

		public InputMessageWin(MainForm form, string text, string name, Color nameColor, bool switchColor)
		{
			InitializeComponent();
			this.form = form;
			this.nameColor = nameColor;
			chageNameColor = switchColor;
			foreach (nameOften n in form.nameMemOften)
			{
				nameBox.Items.Add(n.Name);
			}
			nameBox.Text = name ?? "";
			colorBox.Checked = switchColor;
			colorButton.Enabled = switchColor;
			colorButton.BackColor = nameColor;
			// 文字中的换行写作两个字符 \n
			textBox1.Lines = (text ?? "").Split(new string[] { "\\n" }, StringSplitOptions.None);
		}

		private void InputMessageWin_Load(object sender, EventArgs e)
		{
			Left = form.Left + (form.Width - Width) / 2;
			Top = form.Top + (form.Height - Height) / 2;
			textBox1.Select();
		}

		/// <summary>
		/// 选择常用名字时同时取其颜色
		/// </summary>
		private void nameBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			int i = nameBox.SelectedIndex;
			// Indices line up with nameMemOften only because the items were added from it in
			// order; typed text gives -1 and is ignored.
			if (i < 0 || i >= form.nameMemOften.Count)
			{
				return;
			}
			nameColor = form.nameMemOften[i].NameColor;
			colorButton.BackColor = nameColor;
			// 白色表示记住时未自定义颜色
			colorBox.Checked = nameColor.ToArgb() != Color.White.ToArgb();
		}

		private void colorBox_CheckedChanged(object sender, EventArgs e)
		{
			colorButton.Enabled = colorBox.Checked;
		}

		private void colorButton_Click(object sender, EventArgs e)
		{
			ColorDialog dialog = new ColorDialog();
			dialog.Color = nameColor;
			// CustomColors 为 BGR 整数
			int[] custom = new int[form.tempColor.Length];
			for (int i = 0; i < custom.Length; i++)
			{
				Color c = form.tempColor[i];
				// R goes in the low byte and B in the third, so pure red (255,0,0) becomes
				// 0x0000FF.
				custom[i] = c.R | (c.G << 8) | (c.B << 16);
			}
			dialog.CustomColors = custom;
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				nameColor = dialog.Color;
				colorButton.BackColor = nameColor;
			}
			// The palette is copied back even on Cancel, so custom colours edited in the dialog
			// persist in tempColor.
			custom = dialog.CustomColors;
			for (int i = 0; i < custom.Length && i < form.tempColor.Length; i++)
			{
				int bgr = custom[i];
				form.tempColor[i] = Color.FromArgb(bgr & 0xFF, (bgr >> 8) & 0xFF, (bgr >> 16) & 0xFF);
			}
			dialog.Dispose();
		}

		private void button1_Click(object sender, EventArgs e)
		{
			string name = nameBox.Text;
			chageNameColor = colorBox.Checked;
			if (name == "" && textBox1.Text == "")
			{
				// Null marks an empty line; text without a name still yields an array whose first
				// element is "".
				stringList = null;
			}
			else
			{
				string[] lines = textBox1.Lines;
				// Element 0 is the name and the lines follow, so name A with lines x and y gives
				// [A, x, y].
				stringList = new string[lines.Length + 1];
				stringList[0] = name;
				lines.CopyTo(stringList, 1);
			}
			// 记住新名字
			if (name != "" && !form.nameMemOften.Exists(n => n.Name == name))
			{
				nameOften often = new nameOften();
				often.Name = name;
				// A name saved without a custom colour is stored as white, matching the white test
				// in nameBox_SelectedIndexChanged.
				often.NameColor = chageNameColor ? nameColor : Color.White;
				form.nameMemOften.Add(often);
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
