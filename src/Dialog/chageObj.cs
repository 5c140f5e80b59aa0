/*
 * Dialog that edits the game title. It opens pre-filled with MainForm.deploy[2]. On confirm it
 * stores the trimmed text back there, rewrites the Title entry of the project's AvgMaker.ini, and
 * passes the path and title to newObjWin.setup_setting_ini. It then sets OK, so the caller can
 * tell confirm from cancel once the dialog has closed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace AVGTOOL.Dialog
{
	/// <summary>
	/// 更改游戏标题
	/// </summary>
	public class chageObj : Form
	{
		private MainForm form;

		public bool OK = false;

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
			label1.Size = new System.Drawing.Size(65, 12);
			label1.Text = "游戏标题：";
			textBox1.Location = new System.Drawing.Point(84, 15);
			textBox1.MaxLength = 50;
			textBox1.Name = "textBox1";
			textBox1.Size = new System.Drawing.Size(230, 21);
			textBox1.TabIndex = 0;
			button1.Location = new System.Drawing.Point(158, 50);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(75, 23);
			button1.TabIndex = 1;
			button1.Text = "确定";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new System.EventHandler(button1_Click);
			button2.Location = new System.Drawing.Point(239, 50);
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
			base.ClientSize = new System.Drawing.Size(328, 86);
			base.Controls.Add(label1);
			base.Controls.Add(textBox1);
			base.Controls.Add(button1);
			base.Controls.Add(button2);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			base.Name = "chageObj";
			ShowIcon = false;
			ShowInTaskbar = false;
			Text = "更改游戏标题";
			base.Load += new System.EventHandler(chageObj_Load);
			ResumeLayout(false);
			PerformLayout();
		}

		public chageObj(MainForm f)
		{
			InitializeComponent();
			form = f;
			OK = false;
			textBox1.Text = MainForm.deploy[2];
		}

		private void chageObj_Load(object sender, EventArgs e)
		{
			// Centres the dialog over the main form. For example, a form at Left 100 and Width 800
			// with a 344-wide dialog gives 100 + (800 − 344) / 2 = 328.
			Left = form.Left + (form.Width - Width) / 2;
			Top = form.Top + (form.Height - Height) / 2;
		}

		private void button1_Click(object sender, EventArgs e)
		{
			string title = textBox1.Text.Trim();
			// The check runs on the trimmed text, so a title of only spaces is rejected and
			// nothing is stored or written.
			if (title.Length == 0)
			{
				MessageBox.Show("请输入游戏标题", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				textBox1.Focus();
				return;
			}
			MainForm.deploy[2] = title;
			// 改写 AvgMaker.ini 的 Title= 行，其余行不变
			string ini = MainForm.path + "\\AvgMaker.ini";
			string[] lines = File.ReadAllLines(ini, Encoding.UTF8);
			StringBuilder sb = new StringBuilder();
			bool found = false;
			foreach (string line in lines)
			{
				int n = line.IndexOf('=');
				// Only the first line whose key, trimmed, is "Title" is replaced, so "  Title =
				// Old" becomes "Title=New". n > 0 skips lines with no '=' or a leading '=', and
				// any later Title lines are copied unchanged.
				if (!found && n > 0 && line.Substring(0, n).Trim() == "Title")
				{
					sb.AppendLine("Title=" + title);
					found = true;
				}
				else
				{
					sb.AppendLine(line);
				}
			}
			// When no Title line exists, one is appended at the end.
			if (!found)
			{
				sb.AppendLine("Title=" + title);
			}
			// The file is written as UTF-8 without a byte-order mark, and every line ends with the
			// newline that AppendLine adds.
			File.WriteAllText(ini, sb.ToString(), new UTF8Encoding(false));
			newObjWin.setup_setting_ini(MainForm.path, title);
			OK = true;
			Close();
		}

		private void button2_Click(object sender, EventArgs e)
		{
			OK = false;
			Close();
		}
	}
}
