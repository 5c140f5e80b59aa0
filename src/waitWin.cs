/*
 * Modal dialog asking for a wait length in frames; OK copies the spinner value into num and sets
 * close, while cancel leaves num at 0, so callers check close before using num.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AVGTOOL
{
	/// <summary>
	/// 等待时间（帧）
	/// </summary>
	public class waitWin : Form
	{
		private MainForm form;

		// 确定时为 true
		public bool close = false;

		/// <summary>
		/// Limited to 0 to 9999 by the spinner's range, with no fractional part.
		/// </summary>
		public int num = 0;

		private IContainer components = null;

		private Label label1;

		private NumericUpDown numericUpDown1;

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
			numericUpDown1 = new System.Windows.Forms.NumericUpDown();
			button1 = new System.Windows.Forms.Button();
			button2 = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)numericUpDown1).BeginInit();
			SuspendLayout();
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(12, 17);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(89, 12);
			label1.Text = "等待时间（帧）";
			numericUpDown1.DecimalPlaces = 0;
			numericUpDown1.Location = new System.Drawing.Point(110, 14);
			numericUpDown1.Maximum = new decimal(9999);
			numericUpDown1.Minimum = new decimal(0);
			numericUpDown1.Name = "numericUpDown1";
			numericUpDown1.Size = new System.Drawing.Size(96, 21);
			numericUpDown1.TabIndex = 0;
			button1.Location = new System.Drawing.Point(50, 48);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(75, 23);
			button1.TabIndex = 1;
			button1.Text = "确定";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new System.EventHandler(button1_Click);
			button2.Location = new System.Drawing.Point(131, 48);
			button2.Name = "button2";
			button2.Size = new System.Drawing.Size(75, 23);
			button2.TabIndex = 2;
			button2.Text = "取消";
			button2.UseVisualStyleBackColor = true;
			button2.Click += new System.EventHandler(button2_Click);
			base.AcceptButton = button1;
			base.CancelButton = button2;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(218, 82);
			base.Controls.Add(label1);
			base.Controls.Add(numericUpDown1);
			base.Controls.Add(button1);
			base.Controls.Add(button2);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			base.Name = "waitWin";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			Text = "等待";
			base.Load += new System.EventHandler(waitWin_Load);
			((System.ComponentModel.ISupportInitialize)numericUpDown1).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		public waitWin(MainForm form)
		{
			InitializeComponent();
			this.form = form;
		}

		private void waitWin_Load(object sender, EventArgs e)
		{
			// Centers the dialog over the main form; form must not be null here.
			Left = form.Left + (form.Width - Width) / 2;
			Top = form.Top + (form.Height - Height) / 2;
		}

		private void button1_Click(object sender, EventArgs e)
		{
			// The decimal spinner value is truncated to int; with zero decimal places it is
			// already whole.
			num = (int)numericUpDown1.Value;
			close = true;
			Close();
		}

		private void button2_Click(object sender, EventArgs e)
		{
			close = false;
			Close();
		}
	}
}
