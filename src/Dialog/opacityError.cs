/*
 * Tells the user that semi-transparent portrait processing failed. Clicking OK with the box ticked
 * sets the shared MainForm.opacityErrorMessage flag to false, then closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AVGTOOL.Dialog
{
	/// <summary>
	/// 立绘半透明处理失败的提示
	/// </summary>
	public class opacityError : Form
	{
		private IContainer components = null;

		private Label label1;

		private CheckBox checkBox1;

		private Button button1;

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
			checkBox1 = new System.Windows.Forms.CheckBox();
			button1 = new System.Windows.Forms.Button();
			SuspendLayout();
			label1.Location = new System.Drawing.Point(12, 15);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(290, 40);
			label1.Text = "立绘半透明处理失败，立绘将以不透明方式显示。\r\n请检查图片格式（建议使用32位PNG图片）。";
			checkBox1.AutoSize = true;
			checkBox1.Location = new System.Drawing.Point(14, 68);
			checkBox1.Name = "checkBox1";
			checkBox1.Size = new System.Drawing.Size(72, 16);
			checkBox1.TabIndex = 1;
			checkBox1.Text = "不再提示";
			checkBox1.UseVisualStyleBackColor = true;
			button1.Location = new System.Drawing.Point(227, 64);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(75, 23);
			button1.TabIndex = 0;
			button1.Text = "确定";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new System.EventHandler(button1_Click);
			base.AcceptButton = button1;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(314, 98);
			base.Controls.Add(label1);
			base.Controls.Add(checkBox1);
			base.Controls.Add(button1);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			base.Name = "opacityError";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			// 没有主窗口引用：以当前活动窗口为中心
			base.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "提示";
			ResumeLayout(false);
			PerformLayout();
		}

		public opacityError()
		{
			InitializeComponent();
		}

		private void button1_Click(object sender, EventArgs e)
		{
			// Only a ticked box changes the flag; leaving it unticked never sets it back to true.
			if (checkBox1.Checked)
			{
				MainForm.opacityErrorMessage = false;
			}
			Close();
		}
	}
}
