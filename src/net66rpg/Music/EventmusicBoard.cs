/*
 * Modal dialog for choosing an event's background music or sound effect and its volume. The
 * constructor takes the folder from the window title, lists "(不变)", "(静音)" and that folder's
 * files, preselects the current choice and clamps the volume. Play and stop go through Audio,
 * picking the BGM or SE functions by whether the folder name ends in BGM. Callers read selectText,
 * value and close once the dialog has closed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AVGTOOL.Root;

namespace AVGTOOL.net66rpg.Music
{
	/// <summary>
	/// 事件的背景音乐／音效选择，可试听
	/// </summary>
	public class EventmusicBoard : Form
	{
		private MainForm form;

		// 音乐目录（标题括号中的 Audio\BGM 或 Audio\SE）
		private string dir = "";

		private bool isBGM;

		// "(不变)"、"(静音)" 或文件名
		public string selectText = "";

		/// <summary>
		/// Volume from 0 to 100; holds the clamped starting value and, after OK, the slider value.
		/// </summary>
		public int value;

		// 取消或直接关闭时为 true，确定后为 false
		public bool close = true;

		private IContainer components = null;

		private ListBox listBox1;

		private Label label1;

		private TrackBar trackBar1;

		private Label valueLabel;

		private Button playButton;

		private Button stopButton;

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
			listBox1 = new System.Windows.Forms.ListBox();
			label1 = new System.Windows.Forms.Label();
			trackBar1 = new System.Windows.Forms.TrackBar();
			valueLabel = new System.Windows.Forms.Label();
			playButton = new System.Windows.Forms.Button();
			stopButton = new System.Windows.Forms.Button();
			button1 = new System.Windows.Forms.Button();
			button2 = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)trackBar1).BeginInit();
			SuspendLayout();
			listBox1.IntegralHeight = false;
			listBox1.Location = new System.Drawing.Point(12, 12);
			listBox1.Name = "listBox1";
			listBox1.Size = new System.Drawing.Size(200, 240);
			listBox1.TabIndex = 0;
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(224, 14);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(41, 12);
			label1.Text = "音量：";
			trackBar1.Location = new System.Drawing.Point(220, 34);
			trackBar1.Maximum = 100;
			trackBar1.Minimum = 0;
			trackBar1.Name = "trackBar1";
			trackBar1.Size = new System.Drawing.Size(130, 45);
			trackBar1.TabIndex = 1;
			trackBar1.TickFrequency = 10;
			trackBar1.ValueChanged += new System.EventHandler(trackBar1_ValueChanged);
			valueLabel.AutoSize = true;
			valueLabel.Location = new System.Drawing.Point(271, 14);
			valueLabel.Name = "valueLabel";
			valueLabel.Size = new System.Drawing.Size(23, 12);
			valueLabel.Text = "100";
			playButton.Location = new System.Drawing.Point(224, 90);
			playButton.Name = "playButton";
			playButton.Size = new System.Drawing.Size(75, 23);
			playButton.TabIndex = 2;
			playButton.Text = "试听";
			playButton.UseVisualStyleBackColor = true;
			playButton.Click += new System.EventHandler(playButton_Click);
			stopButton.Location = new System.Drawing.Point(224, 119);
			stopButton.Name = "stopButton";
			stopButton.Size = new System.Drawing.Size(75, 23);
			stopButton.TabIndex = 3;
			stopButton.Text = "停止";
			stopButton.UseVisualStyleBackColor = true;
			stopButton.Click += new System.EventHandler(stopButton_Click);
			button1.Location = new System.Drawing.Point(224, 200);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(75, 23);
			button1.TabIndex = 4;
			button1.Text = "确定";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new System.EventHandler(button1_Click);
			button2.Location = new System.Drawing.Point(224, 229);
			button2.Name = "button2";
			button2.Size = new System.Drawing.Size(75, 23);
			button2.TabIndex = 5;
			button2.Text = "取消";
			button2.UseVisualStyleBackColor = true;
			button2.Click += new System.EventHandler(button2_Click);
			base.AcceptButton = button1;
			base.CancelButton = button2;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(362, 264);
			base.Controls.Add(listBox1);
			base.Controls.Add(label1);
			base.Controls.Add(valueLabel);
			base.Controls.Add(trackBar1);
			base.Controls.Add(playButton);
			base.Controls.Add(stopButton);
			base.Controls.Add(button1);
			base.Controls.Add(button2);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			base.Name = "EventmusicBoard";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			base.Load += new System.EventHandler(EventmusicBoard_Load);
			base.FormClosed += new System.Windows.Forms.FormClosedEventHandler(EventmusicBoard_FormClosed);
			((System.ComponentModel.ISupportInitialize)trackBar1).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		public EventmusicBoard()
		{
			InitializeComponent();
		}

		/// <summary>
		/// title 括号中写着目录，如 音乐(Audio\BGM)
		/// </summary>
		public EventmusicBoard(MainForm form, string title, string select, int value)
		{
			InitializeComponent();
			this.form = form;
			Text = title;
			// Takes the text between the first '(' and the last ')'. Example: "音乐(Audio\BGM)"
			// gives dir "Audio\BGM", so isBGM is true; with no brackets dir stays empty and the
			// project root itself is listed.
			int openParen = title.IndexOf('(');
			int closeParen = title.LastIndexOf(')');
			if (openParen >= 0 && closeParen > openParen)
			{
				dir = title.Substring(openParen + 1, closeParen - openParen - 1);
			}
			isBGM = dir.ToUpper().EndsWith("BGM");

			listBox1.Items.Add("(不变)");
			listBox1.Items.Add("(静音)");
			string[] names = FileClass.FileNames(MainForm.path + "\\" + dir);
			listBox1.Items.AddRange(names);

			// "(无)" maps to "(静音)" at index 1; null or empty keeps index 0 "(不变)", and a file name
			// not in the list also falls back to 0 because IndexOf returns -1.
			int index = 0;
			if (select == "(无)")
			{
				index = 1;
			}
			else if (!string.IsNullOrEmpty(select))
			{
				index = Math.Max(listBox1.Items.IndexOf(select), 0);
			}
			listBox1.SelectedIndex = index;

			// Clamped so the TrackBar never receives a value outside 0 to 100; for example 150
			// becomes 100 and -5 becomes 0.
			this.value = Math.Min(Math.Max(value, 0), 100);
			trackBar1.Value = this.value;
			valueLabel.Text = this.value.ToString();
		}

		private void EventmusicBoard_Load(object sender, EventArgs e)
		{
			if (form == null)
			{
				return;
			}
			// Centers the dialog over the main form; skipped when built with the parameterless
			// constructor, which leaves form null.
			Left = form.Left + (form.Width - Width) / 2;
			Top = form.Top + (form.Height - Height) / 2;
		}

		private void trackBar1_ValueChanged(object sender, EventArgs e)
		{
			valueLabel.Text = trackBar1.Value.ToString();
		}

		private void playButton_Click(object sender, EventArgs e)
		{
			// (不变)、(静音) 不播放
			if (listBox1.SelectedIndex < 2)
			{
				return;
			}
			string file = MainForm.path + "\\" + dir + "\\" + listBox1.SelectedItem.ToString();
			if (isBGM)
			{
				Audio.BGM_Play(file, trackBar1.Value);
			}
			else
			{
				Audio.SE_Play(file, trackBar1.Value);
			}
		}

		private void stopButton_Click(object sender, EventArgs e)
		{
			stopPlay();
		}

		private void stopPlay()
		{
			if (isBGM)
			{
				Audio.BGM_Stop();
			}
			else
			{
				Audio.SE_Stop();
			}
		}

		private void button1_Click(object sender, EventArgs e)
		{
			// Without a selection the result is "(不变)", so callers always get either a marker or a
			// file name.
			selectText = listBox1.SelectedIndex < 0 ? "(不变)" : listBox1.SelectedItem.ToString();
			value = trackBar1.Value;
			close = false;
			Close();
		}

		private void button2_Click(object sender, EventArgs e)
		{
			close = true;
			Close();
		}

		private void EventmusicBoard_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Runs on every way of closing, including OK, cancel and the title bar button, so a
			// preview never keeps playing after the dialog is gone.
			stopPlay();
		}
	}
}
