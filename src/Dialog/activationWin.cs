/*
 * Collects a five-part serial number in five text boxes, or lets the user keep the trial, and asks
 * MainForm.avgsfm to activate the matching licence. On load the dialog centres itself over the
 * main form, obtains a free licence if none is found, and starts timer1. The timer watches
 * textBox1 so that a whole pasted serial is spread across the five boxes by numberPaste. A
 * successful activation response is stored as binary data under a current-user registry key, in
 * one of two values chosen by licence type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AVGTOOL.Dialog;
using AVGTOOL.Properties;
using Microsoft.Win32;

namespace AVGTOOL.Dialog
{
	public class activationWin : Form
	{
		/// <summary>
		/// Main window that owns this dialog; it is used for centring and, after a paid activation,
		/// for hiding two of its toolbar items.
		/// </summary>
		private MainForm form;

		public bool OK = false;

		private const string REGISTRY_ADDRESS = "software\\CALRANOR\\AvgMaker";

		private const string REGISTRY_KEYNAME_FREE = "CertFree";

		private const string REGISTRY_KEYNAME_VIP = "CertVip";

		private IContainer components = null;

		private Button button1;

		private Button button2;

		private Label label6;

		private RadioButton radioButton2;

		private Button button3;

		private RadioButton radioButton1;

		private TextBox textBox5;

		private Label label4;

		private Label label1;

		private TextBox textBox3;

		private TextBox textBox1;

		private Label label5;

		private Label label2;

		private TextBox textBox4;

		private TextBox textBox2;

		private Label label3;

		private Label label7;

		private Timer timer1;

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
			components = new System.ComponentModel.Container();
			button1 = new System.Windows.Forms.Button();
			button2 = new System.Windows.Forms.Button();
			label6 = new System.Windows.Forms.Label();
			radioButton2 = new System.Windows.Forms.RadioButton();
			button3 = new System.Windows.Forms.Button();
			radioButton1 = new System.Windows.Forms.RadioButton();
			textBox5 = new System.Windows.Forms.TextBox();
			label4 = new System.Windows.Forms.Label();
			label1 = new System.Windows.Forms.Label();
			textBox3 = new System.Windows.Forms.TextBox();
			textBox1 = new System.Windows.Forms.TextBox();
			label5 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			textBox4 = new System.Windows.Forms.TextBox();
			textBox2 = new System.Windows.Forms.TextBox();
			label3 = new System.Windows.Forms.Label();
			label7 = new System.Windows.Forms.Label();
			timer1 = new System.Windows.Forms.Timer(components);
			SuspendLayout();
			button1.Location = new System.Drawing.Point(513, 351);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(75, 23);
			button1.TabIndex = 10;
			button1.Text = "取消";
			button1.UseVisualStyleBackColor = true;
			button2.Location = new System.Drawing.Point(432, 351);
			button2.Name = "button2";
			button2.Size = new System.Drawing.Size(75, 23);
			button2.TabIndex = 9;
			button2.Text = "确定";
			button2.UseVisualStyleBackColor = true;
			button2.Click += new System.EventHandler(button2_Click);
			label6.AutoSize = true;
			label6.BackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
			label6.Font = new System.Drawing.Font("宋体", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
			label6.Location = new System.Drawing.Point(177, 117);
			label6.Name = "label6";
			label6.Size = new System.Drawing.Size(401, 36);
			label6.TabIndex = 36;
			label6.Text = "激活后可以去除游戏制作发布后的顶端广告，如果保留广告可以与我们进行\r\n分成，让你的游戏为你带来收益，并且我们为激活用户提供版本维护与更新\r\n服务。";
			radioButton2.AutoSize = true;
			radioButton2.BackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
			radioButton2.Font = new System.Drawing.Font("宋体", 9f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 134);
			radioButton2.Location = new System.Drawing.Point(154, 234);
			radioButton2.Name = "radioButton2";
			radioButton2.Size = new System.Drawing.Size(101, 16);
			radioButton2.TabIndex = 7;
			radioButton2.Text = "我想继续试用";
			radioButton2.UseVisualStyleBackColor = false;
			button3.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			button3.Font = new System.Drawing.Font("宋体", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
			button3.Location = new System.Drawing.Point(462, 310);
			button3.Name = "button3";
			button3.Size = new System.Drawing.Size(116, 23);
			button3.TabIndex = 8;
			button3.Text = "如何获得序列号?";
			button3.UseVisualStyleBackColor = true;
			button3.Click += new System.EventHandler(button3_Click);
			radioButton1.AutoSize = true;
			radioButton1.BackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
			radioButton1.Checked = true;
			radioButton1.Font = new System.Drawing.Font("宋体", 9f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 134);
			radioButton1.Location = new System.Drawing.Point(154, 87);
			radioButton1.Name = "radioButton1";
			radioButton1.Size = new System.Drawing.Size(153, 16);
			radioButton1.TabIndex = 1;
			radioButton1.TabStop = true;
			radioButton1.Text = "我拥有此产品的序列号";
			radioButton1.UseVisualStyleBackColor = false;
			textBox5.Location = new System.Drawing.Point(528, 184);
			textBox5.MaxLength = 5;
			textBox5.Name = "textBox5";
			textBox5.Size = new System.Drawing.Size(50, 21);
			textBox5.TabIndex = 6;
			label4.AutoSize = true;
			label4.BackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
			label4.Location = new System.Drawing.Point(511, 187);
			label4.Name = "label4";
			label4.Size = new System.Drawing.Size(11, 12);
			label4.TabIndex = 32;
			label4.Text = "-";
			label1.AutoSize = true;
			label1.BackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
			label1.Font = new System.Drawing.Font("宋体", 9f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 134);
			label1.Location = new System.Drawing.Point(183, 187);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(51, 12);
			label1.TabIndex = 23;
			label1.Text = "序列号:";
			textBox3.Location = new System.Drawing.Point(382, 184);
			textBox3.MaxLength = 5;
			textBox3.Name = "textBox3";
			textBox3.Size = new System.Drawing.Size(50, 21);
			textBox3.TabIndex = 4;
			textBox3.TextChanged += new System.EventHandler(textBox3_TextChanged);
			textBox1.Location = new System.Drawing.Point(236, 184);
			textBox1.MaxLength = 30;
			textBox1.Name = "textBox1";
			textBox1.Size = new System.Drawing.Size(50, 21);
			textBox1.TabIndex = 2;
			textBox1.TextChanged += new System.EventHandler(textBox1_TextChanged);
			label5.AutoSize = true;
			label5.BackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
			label5.Location = new System.Drawing.Point(438, 187);
			label5.Name = "label5";
			label5.Size = new System.Drawing.Size(11, 12);
			label5.TabIndex = 30;
			label5.Text = "-";
			label2.AutoSize = true;
			label2.BackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
			label2.Location = new System.Drawing.Point(292, 187);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(11, 12);
			label2.TabIndex = 25;
			label2.Text = "-";
			textBox4.Location = new System.Drawing.Point(455, 184);
			textBox4.MaxLength = 5;
			textBox4.Name = "textBox4";
			textBox4.Size = new System.Drawing.Size(50, 21);
			textBox4.TabIndex = 5;
			textBox4.TextChanged += new System.EventHandler(textBox4_TextChanged);
			textBox2.Location = new System.Drawing.Point(309, 184);
			textBox2.MaxLength = 5;
			textBox2.Name = "textBox2";
			textBox2.Size = new System.Drawing.Size(50, 21);
			textBox2.TabIndex = 3;
			textBox2.TextChanged += new System.EventHandler(textBox2_TextChanged);
			label3.AutoSize = true;
			label3.BackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
			label3.Location = new System.Drawing.Point(365, 187);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(11, 12);
			label3.TabIndex = 28;
			label3.Text = "-";
			label7.AutoSize = true;
			label7.BackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
			label7.Font = new System.Drawing.Font("微软雅黑", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 134);
			label7.Location = new System.Drawing.Point(152, 44);
			label7.Name = "label7";
			label7.Size = new System.Drawing.Size(170, 22);
			label7.TabIndex = 37;
			label7.Text = "激活彩虹文字制作精灵";
			timer1.Tick += new System.EventHandler(timer1_Tick);
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			BackgroundImage = Resources.激活;
			base.ClientSize = new System.Drawing.Size(600, 386);
			base.Controls.Add(label7);
			base.Controls.Add(label6);
			base.Controls.Add(radioButton2);
			base.Controls.Add(button3);
			base.Controls.Add(radioButton1);
			base.Controls.Add(textBox5);
			base.Controls.Add(label4);
			base.Controls.Add(label1);
			base.Controls.Add(textBox3);
			base.Controls.Add(textBox1);
			base.Controls.Add(label5);
			base.Controls.Add(label2);
			base.Controls.Add(textBox4);
			base.Controls.Add(textBox2);
			base.Controls.Add(label3);
			base.Controls.Add(button1);
			base.Controls.Add(button2);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			base.Name = "activationWin";
			ShowIcon = false;
			ShowInTaskbar = false;
			Text = "激活彩虹文字制作精灵";
			base.Load += new System.EventHandler(activationWin_Load);
			ResumeLayout(false);
			PerformLayout();
		}

		public activationWin(MainForm f)
		{
			InitializeComponent();
			form = f;
			OK = false;
			button1.Enabled = false;
		}

		private void activationWin_Load(object sender, EventArgs e)
		{
			// Centres the dialog over the main form; for example, Left 100, Width 1000 and a
			// dialog width of 606 give 100 + 197 = 297.
			Left = form.Left + (form.Width - Width) / 2;
			Top = form.Top + (form.Height - Height) / 2;
			active_free();
			// Polls textBox1 until it holds five or more characters, so a pasted serial is caught
			// even before any edit.
			timer1.Start();
		}

		/// <summary>
		/// Splits s into the five boxes, by dashes if it has any, otherwise into 5-character
		/// chunks; the catch leaves the remaining boxes untouched when there are fewer than five
		/// parts.
		/// </summary>
		private void numberPaste(string s)
		{
			if (s.IndexOf("-") == -1)
			{
				List<string> list = new List<string>();
				for (int i = 0; i < 5; i++)
				{
					// For a 12-character string: chunks "0–4" and "5–9", then 2 characters, then
					// the loop stops; only three boxes are filled before list[3] throws.
					int num = ((s.Length - i * 5 >= 5) ? 5 : (s.Length - i * 5));
					list.Add(s.Substring(i * 5, num));
					if (num < 5)
					{
						break;
					}
				}
				try
				{
					textBox1.Text = list[0];
					textBox2.Text = list[1];
					textBox3.Text = list[2];
					textBox4.Text = list[3];
					textBox5.Text = list[4];
					return;
				}
				catch
				{
					return;
				}
			}
			string[] array = s.Split(new char[] {'-'});
			try
			{
				textBox1.Text = array[0];
				textBox2.Text = array[1];
				textBox3.Text = array[2];
				textBox4.Text = array[3];
				textBox5.Text = array[4];
			}
			catch
			{
			}
		}

		private void textBox1_TextChanged(object sender, EventArgs e)
		{
			// Every edit restarts polling, including the edit numberPaste makes to textBox1
			// itself.
			timer1.Start();
		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			if (textBox1.Text.Length > 4)
			{
				// Number of full chunks picks the box to focus; a 29-character dashed serial gives
				// 5, which focuses textBox5.
				int length = textBox1.Text.Length / 5;
				switch (length)
				{
					case 1:
						textBox2.Focus();
						break;
					case 2:
						textBox3.Focus();
						break;
					case 3:
						textBox4.Focus();
						break;
					case 4:
						textBox5.Focus();
						break;
					case 5:
						textBox5.Focus();
						break;
				}
				numberPaste(textBox1.Text);
				// Stop runs after numberPaste, so the restart from that call's own TextChanged
				// does not keep the timer running.
				timer1.Stop();
			}
		}

		private void textBox2_TextChanged(object sender, EventArgs e)
		{
			if (textBox2.Text.Length > 4)
			{
				textBox3.Focus();
			}
		}

		private void textBox3_TextChanged(object sender, EventArgs e)
		{
			if (textBox3.Text.Length > 4)
			{
				textBox4.Focus();
			}
		}

		private void textBox4_TextChanged(object sender, EventArgs e)
		{
			if (textBox4.Text.Length > 4)
			{
				textBox5.Focus();
			}
		}

		/// <summary>
		/// Returns true when either licence value exists under the key; a missing key gives false.
		/// </summary>
		private bool Rtexist()
		{
			bool result = false;
			RegistryKey currentUser = Registry.CurrentUser;
			RegistryKey registryKey = currentUser.OpenSubKey("software\\CALRANOR\\AvgMaker", writable: true);
			if (registryKey == null)
			{
				return false;
			}
			string[] valueNames = registryKey.GetValueNames();
			string[] array = valueNames;
			foreach (string text in array)
			{
				if (text == "CertFree" || text == "CertVip")
				{
					result = true;
					break;
				}
			}
			return result;
		}

		private void writeRT(byte[] rText, uint uRecvBufferSize, int type)
		{
			byte[] array = new byte[uRecvBufferSize];
			// Keeps only the uRecvBufferSize bytes the activation call reported as filled; a size
			// larger than rText makes Array.Copy throw.
			Array.Copy(rText, 0L, array, 0L, uRecvBufferSize);
			RegistryKey currentUser = Registry.CurrentUser;
			RegistryKey registryKey = currentUser.CreateSubKey("software\\CALRANOR\\AvgMaker");
			// Type 0 stores the free licence and any other value stores the paid one.
			if (type == 0)
			{
				registryKey.SetValue("CertFree", array);
			}
			else
			{
				registryKey.SetValue("CertVip", array);
			}
		}

		private void button2_Click(object sender, EventArgs e)
		{
			AVGTOOL.Other.Avgsfm avgsfm = MainForm.avgsfm;
			if (radioButton1.Checked)
			{
				// Parts are joined with no separators, so dashes typed into a box stay part of the
				// serial.
				string text = textBox1.Text + textBox2.Text + textBox3.Text + textBox4.Text + textBox5.Text;
				byte[] array = new byte[16384];
				int num = 0;
				uint uRecvBufferSize = 0u;
				// Result 0 is success; 2 to 5 each have their own message, and any other code
				// falls to the generic error.
				num = avgsfm.activate_vip(text, array, array.Length, ref uRecvBufferSize);
				if (num == 0)
				{
					MessageBox.Show("恭喜您，已经成功激活彩虹文字游戏制作精灵，如有疑问请登录www.calranor.com，我们将及时为您解答。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					writeRT(array, uRecvBufferSize, 1);
					Close();
					form.toolStripButton7.Visible = false;
					form.toolStripSeparator7.Visible = false;
				}
				else if (num == 2)
				{
					MessageBox.Show("激活失败，序列号无效。如有疑问请登录www.calranor.com，我们将及时为您解答。", "错误消息", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				else if (num == 3)
				{
					MessageBox.Show("激活失败，发生了未知的错误，请登录www.calranor.com，反馈您的错误信息，我们将及时为您解决。", "错误消息", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				else if (num == 4)
				{
					MessageBox.Show("连接服务器失败", "错误消息", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				else if (num == 5)
				{
					MessageBox.Show("激活失败，未成功获取授权。", "错误消息", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				else
				{
					MessageBox.Show("激活失败，未知的错误", "错误消息", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
			else if (radioButton2.Checked)
			{
				// Choosing the trial repeats the free-licence check before closing.
				active_free();
				Close();
			}
		}

		private void active_free()
		{
			// Activates only when MainForm.find_free reports no free licence; on failure the error
			// code is shown and the whole application exits.
			if (!MainForm.find_free())
			{
				string key = "YOUR_FREE_ACTIVATION_KEY";
				byte[] array = new byte[16384];
				int num = 0;
				uint uRecvBufferSize = 0u;
				if ((num = MainForm.avgsfm.activate_free(key, array, array.Length, ref uRecvBufferSize)) == 0)
				{
					writeRT(array, uRecvBufferSize, 0);
					return;
				}
				MessageBox.Show("因网络不畅或服务器崩溃，造成首次验证失败，请稍后再试,错误代码:" + num, "错误消息", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				Application.Exit();
			}
		}

		private void button3_Click(object sender, EventArgs e)
		{
			MainForm.openWeb("http://www.calranor.com/avg/redirect.php?t=1");
		}
	}
}
