/*
 * Collects a search string, a replacement and a target (character name or dialogue text), passes
 * them to the owning MainForm's shiftText and closes. The window centres itself on that MainForm
 * when it loads.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AVGTOOL.Dialog
{
	/// <summary>
	/// 替换：在所有段落中替换角色名或对话内容
	/// </summary>
	public class replaceWindow : Form
	{
		private MainForm form;

		private IContainer components = null;

		private RadioButton radioButton1;

		private RadioButton radioButton2;

		private Label label1;

		private TextBox textBox1;

		private Label label2;

		private TextBox textBox2;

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
			radioButton1 = new System.Windows.Forms.RadioButton();
			radioButton2 = new System.Windows.Forms.RadioButton();
			label1 = new System.Windows.Forms.Label();
			textBox1 = new System.Windows.Forms.TextBox();
			label2 = new System.Windows.Forms.Label();
			textBox2 = new System.Windows.Forms.TextBox();
			button1 = new System.Windows.Forms.Button();
			button2 = new System.Windows.Forms.Button();
			SuspendLayout();
			radioButton1.AutoSize = true;
			radioButton1.Location = new System.Drawing.Point(77, 12);
			radioButton1.Name = "radioButton1";
			radioButton1.Size = new System.Drawing.Size(59, 16);
			radioButton1.TabIndex = 3;
			radioButton1.Text = "角色名";
			radioButton2.AutoSize = true;
			radioButton2.Checked = true;
			radioButton2.Location = new System.Drawing.Point(157, 12);
			radioButton2.Name = "radioButton2";
			radioButton2.Size = new System.Drawing.Size(71, 16);
			radioButton2.TabIndex = 4;
			radioButton2.TabStop = true;
			radioButton2.Text = "对话内容";
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(12, 43);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(59, 12);
			label1.Text = "查找内容:";
			textBox1.Location = new System.Drawing.Point(77, 40);
			textBox1.Name = "textBox1";
			textBox1.Size = new System.Drawing.Size(240, 21);
			textBox1.TabIndex = 1;
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(12, 72);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(47, 12);
			label2.Text = "替换为:";
			textBox2.Location = new System.Drawing.Point(77, 69);
			textBox2.Name = "textBox2";
			textBox2.Size = new System.Drawing.Size(240, 21);
			textBox2.TabIndex = 2;
			button1.Location = new System.Drawing.Point(161, 103);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(75, 23);
			button1.TabIndex = 5;
			button1.Text = "替换";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new System.EventHandler(button1_Click);
			button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			button2.Location = new System.Drawing.Point(242, 103);
			button2.Name = "button2";
			button2.Size = new System.Drawing.Size(75, 23);
			button2.TabIndex = 6;
			button2.Text = "取消";
			button2.UseVisualStyleBackColor = true;
			button2.Click += new System.EventHandler(button2_Click);
			AcceptButton = button1;
			AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			CancelButton = button2;
			ClientSize = new System.Drawing.Size(331, 138);
			Controls.Add(radioButton1);
			Controls.Add(radioButton2);
			Controls.Add(label1);
			Controls.Add(textBox1);
			Controls.Add(label2);
			Controls.Add(textBox2);
			Controls.Add(button1);
			Controls.Add(button2);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "replaceWindow";
			ShowIcon = false;
			ShowInTaskbar = false;
			Text = "替换";
			Load += new System.EventHandler(replaceWindow_Load);
			ResumeLayout(false);
			PerformLayout();
		}

		public replaceWindow(MainForm form)
		{
			InitializeComponent();
			this.form = form;
		}

		private void replaceWindow_Load(object sender, EventArgs e)
		{
			// Position comes from the owner's bounds rather than StartPosition, so the constructor
			// must store form before the window is shown.
			Left = form.Left + (form.Width - Width) / 2;
			Top = form.Top + (form.Height - Height) / 2;
		}

		private void button1_Click(object sender, EventArgs e)
		{
			// An empty search string is rejected and the window stays open; an empty replacement
			// is accepted.
			if (textBox1.Text == "")
			{
				MessageBox.Show("请输入查找内容", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}
			// 0 角色名，1 对话内容
			form.shiftText(radioButton1.Checked ? 0 : 1, textBox1.Text, textBox2.Text);
			Close();
		}

		private void button2_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
