/*
 * Modal dialog that edits the dialogue box position (0 top, 1 middle, 2 bottom) and style (0 with
 * box, 1 without). The constructor maps the incoming numbers onto radio buttons, OK maps the
 * checked buttons back, and callers read position and style only when ok is true.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AVGTOOL
{
	/// <summary>
	/// 文字样式：对话框位置与有无对话框
	/// </summary>
	public class textStyle : Form
	{
		private MainForm form;

		public bool ok = false;

		// 0 上，1 中，2 下
		public int position;

		// 0 有对话框，1 无对话框
		public int style;

		private IContainer components = null;

		private GroupBox groupBox1;

		private RadioButton radioTop;

		private RadioButton radioMiddle;

		private RadioButton radioBottom;

		private GroupBox groupBox2;

		private RadioButton radioWindow;

		private RadioButton radioNoWindow;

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
			groupBox1 = new System.Windows.Forms.GroupBox();
			radioTop = new System.Windows.Forms.RadioButton();
			radioMiddle = new System.Windows.Forms.RadioButton();
			radioBottom = new System.Windows.Forms.RadioButton();
			groupBox2 = new System.Windows.Forms.GroupBox();
			radioWindow = new System.Windows.Forms.RadioButton();
			radioNoWindow = new System.Windows.Forms.RadioButton();
			button1 = new System.Windows.Forms.Button();
			button2 = new System.Windows.Forms.Button();
			groupBox1.SuspendLayout();
			groupBox2.SuspendLayout();
			SuspendLayout();
			groupBox1.Controls.Add(radioTop);
			groupBox1.Controls.Add(radioMiddle);
			groupBox1.Controls.Add(radioBottom);
			groupBox1.Location = new System.Drawing.Point(12, 12);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new System.Drawing.Size(230, 50);
			groupBox1.TabIndex = 0;
			groupBox1.TabStop = false;
			groupBox1.Text = "位置";
			radioTop.AutoSize = true;
			radioTop.Location = new System.Drawing.Point(15, 21);
			radioTop.Name = "radioTop";
			radioTop.Size = new System.Drawing.Size(35, 16);
			radioTop.TabIndex = 0;
			radioTop.Text = "上";
			radioMiddle.AutoSize = true;
			radioMiddle.Location = new System.Drawing.Point(90, 21);
			radioMiddle.Name = "radioMiddle";
			radioMiddle.Size = new System.Drawing.Size(35, 16);
			radioMiddle.TabIndex = 1;
			radioMiddle.Text = "中";
			radioBottom.AutoSize = true;
			radioBottom.Location = new System.Drawing.Point(165, 21);
			radioBottom.Name = "radioBottom";
			radioBottom.Size = new System.Drawing.Size(35, 16);
			radioBottom.TabIndex = 2;
			radioBottom.Text = "下";
			groupBox2.Controls.Add(radioWindow);
			groupBox2.Controls.Add(radioNoWindow);
			groupBox2.Location = new System.Drawing.Point(12, 70);
			groupBox2.Name = "groupBox2";
			groupBox2.Size = new System.Drawing.Size(230, 50);
			groupBox2.TabIndex = 1;
			groupBox2.TabStop = false;
			groupBox2.Text = "样式";
			radioWindow.AutoSize = true;
			radioWindow.Location = new System.Drawing.Point(15, 21);
			radioWindow.Name = "radioWindow";
			radioWindow.Size = new System.Drawing.Size(71, 16);
			radioWindow.TabIndex = 0;
			radioWindow.Text = "有对话框";
			radioNoWindow.AutoSize = true;
			radioNoWindow.Location = new System.Drawing.Point(120, 21);
			radioNoWindow.Name = "radioNoWindow";
			radioNoWindow.Size = new System.Drawing.Size(71, 16);
			radioNoWindow.TabIndex = 1;
			radioNoWindow.Text = "无对话框";
			button1.Location = new System.Drawing.Point(86, 130);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(75, 23);
			button1.TabIndex = 2;
			button1.Text = "确定";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new System.EventHandler(button1_Click);
			button2.Location = new System.Drawing.Point(167, 130);
			button2.Name = "button2";
			button2.Size = new System.Drawing.Size(75, 23);
			button2.TabIndex = 3;
			button2.Text = "取消";
			button2.UseVisualStyleBackColor = true;
			button2.Click += new System.EventHandler(button2_Click);
			base.AcceptButton = button1;
			base.CancelButton = button2;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(254, 163);
			base.Controls.Add(groupBox1);
			base.Controls.Add(groupBox2);
			base.Controls.Add(button1);
			base.Controls.Add(button2);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			base.Name = "textStyle";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			Text = "文字样式";
			base.Load += new System.EventHandler(textStyle_Load);
			groupBox1.ResumeLayout(false);
			groupBox1.PerformLayout();
			groupBox2.ResumeLayout(false);
			groupBox2.PerformLayout();
			ResumeLayout(false);
		}

		public textStyle(MainForm form, int position, int style)
		{
			InitializeComponent();
			this.form = form;
			this.position = position;
			this.style = style;
			// Any position other than 0 or 1 checks the bottom button, so for example 5 shows as
			// bottom and comes back as 2 after OK.
			radioTop.Checked = position == 0;
			radioMiddle.Checked = position == 1;
			radioBottom.Checked = position != 0 && position != 1;
			// Any style other than 1 is shown as having a dialogue box.
			radioWindow.Checked = style != 1;
			radioNoWindow.Checked = style == 1;
		}

		private void textStyle_Load(object sender, EventArgs e)
		{
			// Centers over the main form: with form Left 100 and Width 800 and a dialog 378 wide,
			// Left becomes 100 + 211 = 311.
			Left = form.Left + (form.Width - Width) / 2;
			Top = form.Top + (form.Height - Height) / 2;
		}

		private void button1_Click(object sender, EventArgs e)
		{
			// Normalizes the result to 0, 1 or 2 and to 0 or 1, whatever values were passed in.
			position = radioTop.Checked ? 0 : (radioMiddle.Checked ? 1 : 2);
			style = radioNoWindow.Checked ? 1 : 0;
			ok = true;
			Close();
		}

		private void button2_Click(object sender, EventArgs e)
		{
			// Cancel leaves position and style as passed to the constructor.
			ok = false;
			Close();
		}
	}
}
