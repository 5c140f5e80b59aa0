namespace AVGTOOL.Dialog
{
	public class GameOutPut_PC : global::System.Windows.Forms.UserControl
	{
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		public GameOutPut_PC()
		{
			this.InitializeComponent();
			this.textBox4.Text = MainForm.path;
			this.userInfo = new System.Collections.Hashtable();
			string iniPath = System.Windows.Forms.Application.StartupPath + "\\user.ini";
			if (System.IO.File.Exists(iniPath))
			{
				this.userInfo = newObjWin.load_ini(iniPath);
				this.textBox1.Text = (string)this.userInfo["AUTHOR"];
				this.textBox2.Text = (string)this.userInfo["EMAIL"];
				this.textBox3.Text = (string)this.userInfo["QQ"];
				this.textBox5.Text = (string)this.userInfo["PHONE"];
			}
			this.comboBox1.SelectedIndex = 0;
		}

		private void InitializeComponent()
		{
			this.label1 = new global::System.Windows.Forms.Label();
			this.richTextBox1 = new global::System.Windows.Forms.RichTextBox();
			this.label2 = new global::System.Windows.Forms.Label();
			this.label3 = new global::System.Windows.Forms.Label();
			this.groupBox2 = new global::System.Windows.Forms.GroupBox();
			this.label4 = new global::System.Windows.Forms.Label();
			this.textBox1 = new global::System.Windows.Forms.TextBox();
			this.comboBox1 = new global::System.Windows.Forms.ComboBox();
			this.label7 = new global::System.Windows.Forms.Label();
			this.groupBox1 = new global::System.Windows.Forms.GroupBox();
			this.textBox5 = new global::System.Windows.Forms.TextBox();
			this.label9 = new global::System.Windows.Forms.Label();
			this.label13 = new global::System.Windows.Forms.Label();
			this.textBox3 = new global::System.Windows.Forms.TextBox();
			this.textBox2 = new global::System.Windows.Forms.TextBox();
			this.label14 = new global::System.Windows.Forms.Label();
			this.label5 = new global::System.Windows.Forms.Label();
			this.textBox4 = new global::System.Windows.Forms.TextBox();
			this.button1 = new global::System.Windows.Forms.Button();
			this.groupBox3 = new global::System.Windows.Forms.GroupBox();
			this.radioButton4 = new global::System.Windows.Forms.RadioButton();
			this.radioButton3 = new global::System.Windows.Forms.RadioButton();
			this.radioButton2 = new global::System.Windows.Forms.RadioButton();
			this.radioButton1 = new global::System.Windows.Forms.RadioButton();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBox3.SuspendLayout();
			base.SuspendLayout();
			this.label1.AutoSize = true;
			this.label1.Font = new global::System.Drawing.Font("宋体", 10.5f, global::System.Drawing.FontStyle.Bold, global::System.Drawing.GraphicsUnit.Point, 134);
			this.label1.Location = new global::System.Drawing.Point(15, 13);
			this.label1.Name = "label1";
			this.label1.Size = new global::System.Drawing.Size(115, 14);
			this.label1.TabIndex = 0;
			this.label1.Text = "Window平台输出";
			this.richTextBox1.BackColor = global::System.Drawing.Color.SeaShell;
			this.richTextBox1.BorderStyle = global::System.Windows.Forms.BorderStyle.None;
			this.richTextBox1.Font = new global::System.Drawing.Font("微软雅黑", 9f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, 134);
			this.richTextBox1.ForeColor = global::System.Drawing.SystemColors.ActiveCaptionText;
			this.richTextBox1.Location = new global::System.Drawing.Point(4, 15);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.Size = new global::System.Drawing.Size(360, 61);
			this.richTextBox1.TabIndex = 8;
			this.richTextBox1.Text = "这里可以填写您游戏的相关版权声明、制作人信息、作者的话等。\n";
			this.label2.AutoSize = true;
			this.label2.Location = new global::System.Drawing.Point(3, 192);
			this.label2.Name = "label2";
			this.label2.Size = new global::System.Drawing.Size(0, 12);
			this.label2.TabIndex = 2;
			this.label3.AutoSize = true;
			this.label3.Location = new global::System.Drawing.Point(245, 15);
			this.label3.Name = "label3";
			this.label3.Size = new global::System.Drawing.Size(65, 12);
			this.label3.TabIndex = 3;
			this.label3.Text = "资费：免费";
			this.groupBox2.BackColor = global::System.Drawing.SystemColors.ControlLight;
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Controls.Add(this.textBox1);
			this.groupBox2.Controls.Add(this.comboBox1);
			this.groupBox2.Controls.Add(this.label7);
			this.groupBox2.Location = new global::System.Drawing.Point(4, 35);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new global::System.Drawing.Size(368, 47);
			this.groupBox2.TabIndex = 4;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "游戏信息";
			this.label4.AutoSize = true;
			this.label4.Location = new global::System.Drawing.Point(6, 21);
			this.label4.Name = "label4";
			this.label4.Size = new global::System.Drawing.Size(53, 12);
			this.label4.TabIndex = 0;
			this.label4.Text = "作者昵称";
			this.textBox1.Location = new global::System.Drawing.Point(65, 17);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new global::System.Drawing.Size(111, 21);
			this.textBox1.TabIndex = 2;
			this.comboBox1.DropDownStyle = global::System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox1.FlatStyle = global::System.Windows.Forms.FlatStyle.Popup;
			this.comboBox1.FormattingEnabled = true;
			this.comboBox1.Items.AddRange(new object[]
			{
				"校园",
				"都市",
				"魔幻",
				"爱情",
				"惊悚",
				"女生",
				"耽美"
			});
			this.comboBox1.Location = new global::System.Drawing.Point(251, 18);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new global::System.Drawing.Size(111, 20);
			this.comboBox1.TabIndex = 3;
			this.label7.AutoSize = true;
			this.label7.Location = new global::System.Drawing.Point(192, 21);
			this.label7.Name = "label7";
			this.label7.Size = new global::System.Drawing.Size(53, 12);
			this.label7.TabIndex = 2;
			this.label7.Text = "游戏类型";
			this.groupBox1.BackColor = global::System.Drawing.SystemColors.ControlLight;
			this.groupBox1.Controls.Add(this.textBox5);
			this.groupBox1.Controls.Add(this.label9);
			this.groupBox1.Controls.Add(this.label13);
			this.groupBox1.Controls.Add(this.textBox3);
			this.groupBox1.Controls.Add(this.textBox2);
			this.groupBox1.Controls.Add(this.label14);
			this.groupBox1.Location = new global::System.Drawing.Point(4, 88);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new global::System.Drawing.Size(368, 69);
			this.groupBox1.TabIndex = 5;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "联系方式";
			this.textBox5.Location = new global::System.Drawing.Point(65, 40);
			this.textBox5.Name = "textBox5";
			this.textBox5.Size = new global::System.Drawing.Size(120, 21);
			this.textBox5.TabIndex = 6;
			this.label9.AutoSize = true;
			this.label9.Location = new global::System.Drawing.Point(6, 43);
			this.label9.Name = "label9";
			this.label9.Size = new global::System.Drawing.Size(53, 12);
			this.label9.TabIndex = 9;
			this.label9.Text = "手机号码";
			this.label13.AutoSize = true;
			this.label13.Location = new global::System.Drawing.Point(191, 43);
			this.label13.Name = "label13";
			this.label13.Size = new global::System.Drawing.Size(41, 12);
			this.label13.TabIndex = 6;
			this.label13.Text = "QQ号码";
			this.textBox3.Location = new global::System.Drawing.Point(242, 40);
			this.textBox3.Name = "textBox3";
			this.textBox3.Size = new global::System.Drawing.Size(120, 21);
			this.textBox3.TabIndex = 7;
			this.textBox2.Location = new global::System.Drawing.Point(65, 16);
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new global::System.Drawing.Size(297, 21);
			this.textBox2.TabIndex = 5;
			this.label14.AutoSize = true;
			this.label14.Location = new global::System.Drawing.Point(6, 19);
			this.label14.Name = "label14";
			this.label14.Size = new global::System.Drawing.Size(41, 12);
			this.label14.TabIndex = 4;
			this.label14.Text = "E-mail";
			this.label5.AutoSize = true;
			this.label5.Location = new global::System.Drawing.Point(4, 164);
			this.label5.Name = "label5";
			this.label5.Size = new global::System.Drawing.Size(77, 12);
			this.label5.TabIndex = 9;
			this.label5.Text = "目标文件夹：";
			this.textBox4.Location = new global::System.Drawing.Point(87, 161);
			this.textBox4.Name = "textBox4";
			this.textBox4.Size = new global::System.Drawing.Size(241, 21);
			this.textBox4.TabIndex = 10;
			this.button1.Location = new global::System.Drawing.Point(334, 159);
			this.button1.Name = "button1";
			this.button1.Size = new global::System.Drawing.Size(32, 23);
			this.button1.TabIndex = 11;
			this.button1.Text = "...";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new global::System.EventHandler(this.button1_Click);
			this.groupBox3.BackColor = global::System.Drawing.Color.Gainsboro;
			this.groupBox3.Controls.Add(this.radioButton4);
			this.groupBox3.Controls.Add(this.radioButton3);
			this.groupBox3.Controls.Add(this.radioButton2);
			this.groupBox3.Controls.Add(this.radioButton1);
			this.groupBox3.Controls.Add(this.richTextBox1);
			this.groupBox3.Location = new global::System.Drawing.Point(4, 192);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new global::System.Drawing.Size(368, 97);
			this.groupBox3.TabIndex = 12;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "版权声明 / 制作群 / 作者的话";
			this.radioButton4.AutoSize = true;
			this.radioButton4.Checked = true;
			this.radioButton4.Location = new global::System.Drawing.Point(310, 80);
			this.radioButton4.Name = "radioButton4";
			this.radioButton4.Size = new global::System.Drawing.Size(59, 16);
			this.radioButton4.TabIndex = 12;
			this.radioButton4.TabStop = true;
			this.radioButton4.Text = "不显示";
			this.radioButton4.UseVisualStyleBackColor = true;
			this.radioButton4.CheckedChanged += new global::System.EventHandler(this.radioButton4_CheckedChanged);
			this.radioButton3.AutoSize = true;
			this.radioButton3.Location = new global::System.Drawing.Point(209, 80);
			this.radioButton3.Name = "radioButton3";
			this.radioButton3.Size = new global::System.Drawing.Size(95, 16);
			this.radioButton3.TabIndex = 11;
			this.radioButton3.Text = "游戏结束显示";
			this.radioButton3.UseVisualStyleBackColor = true;
			this.radioButton3.CheckedChanged += new global::System.EventHandler(this.radioButton3_CheckedChanged);
			this.radioButton2.AutoSize = true;
			this.radioButton2.Location = new global::System.Drawing.Point(108, 80);
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.Size = new global::System.Drawing.Size(95, 16);
			this.radioButton2.TabIndex = 10;
			this.radioButton2.Text = "游戏开始显示";
			this.radioButton2.UseVisualStyleBackColor = true;
			this.radioButton2.CheckedChanged += new global::System.EventHandler(this.radioButton2_CheckedChanged);
			this.radioButton1.AutoSize = true;
			this.radioButton1.Location = new global::System.Drawing.Point(7, 80);
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.Size = new global::System.Drawing.Size(95, 16);
			this.radioButton1.TabIndex = 9;
			this.radioButton1.Text = "标题之前显示";
			this.radioButton1.UseVisualStyleBackColor = true;
			this.radioButton1.CheckedChanged += new global::System.EventHandler(this.radioButton1_CheckedChanged);
			base.AutoScaleDimensions = new global::System.Drawing.SizeF(6f, 12f);
			base.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
			base.Controls.Add(this.groupBox3);
			base.Controls.Add(this.button1);
			base.Controls.Add(this.textBox4);
			base.Controls.Add(this.label5);
			base.Controls.Add(this.groupBox1);
			base.Controls.Add(this.groupBox2);
			base.Controls.Add(this.label3);
			base.Controls.Add(this.label2);
			base.Controls.Add(this.label1);
			base.Name = "GameOutPut_PC";
			base.Size = new global::System.Drawing.Size(375, 292);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		private void button1_Click(object sender, global::System.EventArgs e)
		{
			global::System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new global::System.Windows.Forms.FolderBrowserDialog();
			folderBrowserDialog.SelectedPath = this.textBox4.Text;
			folderBrowserDialog.Description = "请选择输出地址：";
			if (folderBrowserDialog.ShowDialog() == global::System.Windows.Forms.DialogResult.OK)
			{
				this.textBox4.Text = folderBrowserDialog.SelectedPath;
			}
		}

		private void radioButton4_CheckedChanged(object sender, global::System.EventArgs e)
		{
			if (this.radioButton4.Checked)
			{
				this.ShowIndex = 0;
			}
		}

		private void radioButton3_CheckedChanged(object sender, global::System.EventArgs e)
		{
			if (this.radioButton3.Checked)
			{
				this.ShowIndex = 1;
			}
		}

		private void radioButton2_CheckedChanged(object sender, global::System.EventArgs e)
		{
			if (this.radioButton2.Checked)
			{
				this.ShowIndex = 2;
			}
		}

		private void radioButton1_CheckedChanged(object sender, global::System.EventArgs e)
		{
			if (this.radioButton1.Checked)
			{
				this.ShowIndex = 3;
			}
		}

		private global::System.Collections.Hashtable userInfo;

		public int ShowIndex;

		private global::System.ComponentModel.IContainer components;

		private global::System.Windows.Forms.Label label1;

		public global::System.Windows.Forms.RichTextBox richTextBox1;

		private global::System.Windows.Forms.Label label2;

		public global::System.Windows.Forms.Label label3;

		private global::System.Windows.Forms.GroupBox groupBox2;

		private global::System.Windows.Forms.Label label4;

		public global::System.Windows.Forms.TextBox textBox1;

		public global::System.Windows.Forms.ComboBox comboBox1;

		private global::System.Windows.Forms.Label label7;

		private global::System.Windows.Forms.GroupBox groupBox1;

		public global::System.Windows.Forms.TextBox textBox5;

		private global::System.Windows.Forms.Label label9;

		private global::System.Windows.Forms.Label label13;

		public global::System.Windows.Forms.TextBox textBox3;

		public global::System.Windows.Forms.TextBox textBox2;

		private global::System.Windows.Forms.Label label14;

		private global::System.Windows.Forms.Label label5;

		public global::System.Windows.Forms.TextBox textBox4;

		private global::System.Windows.Forms.Button button1;

		private global::System.Windows.Forms.GroupBox groupBox3;

		private global::System.Windows.Forms.RadioButton radioButton3;

		private global::System.Windows.Forms.RadioButton radioButton2;

		private global::System.Windows.Forms.RadioButton radioButton1;

		private global::System.Windows.Forms.RadioButton radioButton4;
	}
}
