/*
 * Audio asset manager. The left list picks BGM or SE under the project's Audio folder, the right
 * list shows its files, and buttons play, stop, import or delete them. Playback goes through
 * Audio, using BGM_Play for the music folder and SE_Play for sound effects, and stop halts both
 * channels. stop is also the release callback given to imageBoard's shared import and delete
 * helpers, and it runs when the folder changes and when the form closes. Playback is therefore
 * halted before a file is replaced or removed and when the dialog goes away.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AVGTOOL.Root;

namespace AVGTOOL.Dialog
{
	/// <summary>
	/// 音乐管理：试听、导入、删除工程的音乐和音效
	/// </summary>
	public class musicBoard : Form
	{
		private MainForm form;

		// 0 音乐 Audio\BGM，1 音效 Audio\SE
		private static readonly string[] folders = { "\\Audio\\BGM", "\\Audio\\SE" };

		private IContainer components = null;

		private Label label1;

		private Label label2;

		private ListBox listBox1;

		private ListBox listBox2;

		private Button button1;

		private Button button2;

		private Button button3;

		private Button button4;

		private Button button5;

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
			label2 = new System.Windows.Forms.Label();
			listBox1 = new System.Windows.Forms.ListBox();
			listBox2 = new System.Windows.Forms.ListBox();
			button1 = new System.Windows.Forms.Button();
			button2 = new System.Windows.Forms.Button();
			button3 = new System.Windows.Forms.Button();
			button4 = new System.Windows.Forms.Button();
			button5 = new System.Windows.Forms.Button();
			SuspendLayout();
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(12, 9);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(41, 12);
			label1.Text = "文件夹";
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(100, 9);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(29, 12);
			label2.Text = "文件";
			listBox1.Location = new System.Drawing.Point(12, 27);
			listBox1.Name = "listBox1";
			listBox1.Size = new System.Drawing.Size(80, 280);
			listBox1.TabIndex = 1;
			listBox1.Items.AddRange(new object[] { "音乐", "音效" });
			listBox1.SelectedIndexChanged += new System.EventHandler(listBox1_SelectedIndexChanged);
			listBox2.HorizontalScrollbar = true;
			listBox2.Location = new System.Drawing.Point(100, 27);
			listBox2.Name = "listBox2";
			listBox2.Size = new System.Drawing.Size(220, 280);
			listBox2.TabIndex = 2;
			listBox2.DoubleClick += new System.EventHandler(button1_Click);
			button1.Location = new System.Drawing.Point(330, 27);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(75, 23);
			button1.TabIndex = 3;
			button1.Text = "播放";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new System.EventHandler(button1_Click);
			button2.Location = new System.Drawing.Point(330, 56);
			button2.Name = "button2";
			button2.Size = new System.Drawing.Size(75, 23);
			button2.TabIndex = 4;
			button2.Text = "停止";
			button2.UseVisualStyleBackColor = true;
			button2.Click += new System.EventHandler(button2_Click);
			button3.Location = new System.Drawing.Point(330, 100);
			button3.Name = "button3";
			button3.Size = new System.Drawing.Size(75, 23);
			button3.TabIndex = 5;
			button3.Text = "导入";
			button3.UseVisualStyleBackColor = true;
			button3.Click += new System.EventHandler(button3_Click);
			button4.Location = new System.Drawing.Point(330, 129);
			button4.Name = "button4";
			button4.Size = new System.Drawing.Size(75, 23);
			button4.TabIndex = 6;
			button4.Text = "删除";
			button4.UseVisualStyleBackColor = true;
			button4.Click += new System.EventHandler(button4_Click);
			button5.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			button5.Location = new System.Drawing.Point(330, 284);
			button5.Name = "button5";
			button5.Size = new System.Drawing.Size(75, 23);
			button5.TabIndex = 7;
			button5.Text = "关闭";
			button5.UseVisualStyleBackColor = true;
			button5.Click += new System.EventHandler(button5_Click);
			AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			CancelButton = button5;
			ClientSize = new System.Drawing.Size(417, 319);
			Controls.Add(label1);
			Controls.Add(label2);
			Controls.Add(listBox1);
			Controls.Add(listBox2);
			Controls.Add(button1);
			Controls.Add(button2);
			Controls.Add(button3);
			Controls.Add(button4);
			Controls.Add(button5);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "musicBoard";
			ShowIcon = false;
			ShowInTaskbar = false;
			Text = "音乐管理";
			FormClosing += new System.Windows.Forms.FormClosingEventHandler(musicBoard_FormClosing);
			Load += new System.EventHandler(musicBoard_Load);
			ResumeLayout(false);
			PerformLayout();
		}

		public musicBoard(MainForm form)
		{
			InitializeComponent();
			this.form = form;
			// The items were added in InitializeComponent, so selecting row 0 here raises
			// SelectedIndexChanged and loads the music folder's file list.
			listBox1.SelectedIndex = 0;
		}

		private void musicBoard_Load(object sender, EventArgs e)
		{
			Left = form.Left + (form.Width - Width) / 2;
			Top = form.Top + (form.Height - Height) / 2;
		}

		private string folder()
		{
			// Row 0 is music and row 1 is sound effects, matching folders; -1 falls back to music.
			return MainForm.path + folders[Math.Max(0, listBox1.SelectedIndex)];
		}

		/// <summary>
		/// 刷新文件列表，并选中 select
		/// </summary>
		private void refreshFiles(string select)
		{
			listBox2.Items.Clear();
			listBox2.Items.AddRange(FileClass.FileNames(folder()));
			if (select != null)
			{
				listBox2.SelectedItem = select;
			}
		}

		private void stop()
		{
			Audio.BGM_Stop();
			Audio.SE_Stop();
		}

		private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			stop();
			refreshFiles(null);
		}

		/// <summary>
		/// 播放选中的文件
		/// </summary>
		private void button1_Click(object sender, EventArgs e)
		{
			// With no file selected, the play button and a double-click do nothing.
			if (listBox2.SelectedItem == null)
			{
				return;
			}
			string file = folder() + "\\" + listBox2.SelectedItem;
			// The folder row, not the file type, decides the channel, so a file in the SE folder
			// always goes to SE_Play.
			if (listBox1.SelectedIndex == 0)
			{
				Audio.BGM_Play(file, 100);
			}
			else
			{
				Audio.SE_Play(file, 100);
			}
		}

		private void button2_Click(object sender, EventArgs e)
		{
			stop();
		}

		/// <summary>
		/// 导入声音文件到当前文件夹
		/// </summary>
		private void button3_Click(object sender, EventArgs e)
		{
			string name = imageBoard.importFile(folder(), "导入声音", "声音文件(*.wav;*.mp3;*.ogg;*.mid)|*.wav;*.mp3;*.ogg;*.mid|所有文件(*.*)|*.*", stop);
			if (name != null)
			{
				refreshFiles(name);
			}
		}

		/// <summary>
		/// 删除选中的文件
		/// </summary>
		private void button4_Click(object sender, EventArgs e)
		{
			if (imageBoard.deleteFile(folder(), (string)listBox2.SelectedItem, stop))
			{
				refreshFiles(null);
			}
		}

		private void button5_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void musicBoard_FormClosing(object sender, FormClosingEventArgs e)
		{
			stop();
		}
	}
}
