/*
 * New-project wizard plus static helpers for project files. The wizard lists interface styles from
 * numbered folders under MATERIAL, validates the title and folder, then hands them with the four
 * copy flags to load_simple, shown modally; SetupObj afterwards checks that the project data file
 * really exists. The static methods write and read KEY=value ini files, serialize objects with
 * BinaryFormatter to bytes or files, and copy files in chunks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;
using AVGTOOL.Dialog;

namespace AVGTOOL
{
	/// <summary>
	/// 新建工程向导，以及工程文件读写用的静态方法
	/// </summary>
	public class newObjWin : Form
	{
		private MainForm form;

		/// <summary>
		/// Set only by OK; SetupObj combines it with a check for folder's Data\project.avgdata.
		/// </summary>
		private bool setupOK = false;

		private string folder = "";

		private IContainer components = null;

		private Label label1;

		private TextBox textBox1;

		private Label label2;

		private TextBox textBox2;

		private Button button3;

		private GroupBox groupBox1;

		private CheckBox checkBox1;

		private CheckBox checkBox2;

		private CheckBox checkBox3;

		private CheckBox checkBox4;

		private Label label3;

		private ComboBox comboBox1;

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
			label2 = new System.Windows.Forms.Label();
			textBox2 = new System.Windows.Forms.TextBox();
			button3 = new System.Windows.Forms.Button();
			groupBox1 = new System.Windows.Forms.GroupBox();
			checkBox1 = new System.Windows.Forms.CheckBox();
			checkBox2 = new System.Windows.Forms.CheckBox();
			checkBox3 = new System.Windows.Forms.CheckBox();
			checkBox4 = new System.Windows.Forms.CheckBox();
			label3 = new System.Windows.Forms.Label();
			comboBox1 = new System.Windows.Forms.ComboBox();
			button1 = new System.Windows.Forms.Button();
			button2 = new System.Windows.Forms.Button();
			groupBox1.SuspendLayout();
			SuspendLayout();
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(12, 17);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(65, 12);
			label1.Text = "游戏标题：";
			textBox1.Location = new System.Drawing.Point(84, 14);
			textBox1.MaxLength = 50;
			textBox1.Name = "textBox1";
			textBox1.Size = new System.Drawing.Size(300, 21);
			textBox1.TabIndex = 0;
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(12, 48);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(65, 12);
			label2.Text = "工程目录：";
			textBox2.Location = new System.Drawing.Point(84, 45);
			textBox2.Name = "textBox2";
			textBox2.Size = new System.Drawing.Size(262, 21);
			textBox2.TabIndex = 1;
			button3.Location = new System.Drawing.Point(352, 44);
			button3.Name = "button3";
			button3.Size = new System.Drawing.Size(32, 23);
			button3.TabIndex = 2;
			button3.Text = "...";
			button3.UseVisualStyleBackColor = true;
			button3.Click += new System.EventHandler(button3_Click);
			groupBox1.Controls.Add(checkBox1);
			groupBox1.Controls.Add(checkBox2);
			groupBox1.Controls.Add(checkBox3);
			groupBox1.Controls.Add(checkBox4);
			groupBox1.Location = new System.Drawing.Point(14, 78);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new System.Drawing.Size(370, 50);
			groupBox1.TabIndex = 3;
			groupBox1.TabStop = false;
			groupBox1.Text = "复制素材";
			checkBox1.AutoSize = true;
			checkBox1.Checked = true;
			checkBox1.Location = new System.Drawing.Point(16, 22);
			checkBox1.Name = "checkBox1";
			checkBox1.Size = new System.Drawing.Size(48, 16);
			checkBox1.TabIndex = 0;
			checkBox1.Text = "背景";
			checkBox2.AutoSize = true;
			checkBox2.Checked = true;
			checkBox2.Location = new System.Drawing.Point(104, 22);
			checkBox2.Name = "checkBox2";
			checkBox2.Size = new System.Drawing.Size(48, 16);
			checkBox2.TabIndex = 1;
			checkBox2.Text = "立绘";
			checkBox3.AutoSize = true;
			checkBox3.Checked = true;
			checkBox3.Location = new System.Drawing.Point(192, 22);
			checkBox3.Name = "checkBox3";
			checkBox3.Size = new System.Drawing.Size(48, 16);
			checkBox3.TabIndex = 2;
			checkBox3.Text = "音效";
			checkBox4.AutoSize = true;
			checkBox4.Checked = true;
			checkBox4.Location = new System.Drawing.Point(280, 22);
			checkBox4.Name = "checkBox4";
			checkBox4.Size = new System.Drawing.Size(48, 16);
			checkBox4.TabIndex = 3;
			checkBox4.Text = "音乐";
			label3.AutoSize = true;
			label3.Location = new System.Drawing.Point(12, 143);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(65, 12);
			label3.Text = "界面风格：";
			comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			comboBox1.Location = new System.Drawing.Point(84, 140);
			comboBox1.Name = "comboBox1";
			comboBox1.Size = new System.Drawing.Size(120, 20);
			comboBox1.TabIndex = 4;
			button1.Location = new System.Drawing.Point(228, 176);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(75, 23);
			button1.TabIndex = 5;
			button1.Text = "确定";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new System.EventHandler(button1_Click);
			button2.Location = new System.Drawing.Point(309, 176);
			button2.Name = "button2";
			button2.Size = new System.Drawing.Size(75, 23);
			button2.TabIndex = 6;
			button2.Text = "取消";
			button2.UseVisualStyleBackColor = true;
			button2.Click += new System.EventHandler(button2_Click);
			AcceptButton = button1;
			CancelButton = button2;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(398, 212);
			base.Controls.Add(label1);
			base.Controls.Add(textBox1);
			base.Controls.Add(label2);
			base.Controls.Add(textBox2);
			base.Controls.Add(button3);
			base.Controls.Add(groupBox1);
			base.Controls.Add(label3);
			base.Controls.Add(comboBox1);
			base.Controls.Add(button1);
			base.Controls.Add(button2);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			base.Name = "newObjWin";
			ShowIcon = false;
			ShowInTaskbar = false;
			Text = "新建工程";
			base.Load += new System.EventHandler(newObjWin_Load);
			groupBox1.ResumeLayout(false);
			groupBox1.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}

		public newObjWin(MainForm f)
		{
			InitializeComponent();
			form = f;
			// 界面风格：MATERIAL 下以数字命名的文件夹
			List<int> ui = new List<int>();
			string material = Application.StartupPath + "\\MATERIAL";
			if (Directory.Exists(material))
			{
				foreach (string d in Directory.GetDirectories(material))
				{
					int n;
					// Only folder names that parse as integers count, duplicates are dropped; for
					// example MATERIAL\3 adds 3 while MATERIAL\abc is ignored.
					if (int.TryParse(Path.GetFileName(d.Replace('\\', '/')), out n) && !ui.Contains(n))
					{
						ui.Add(n);
					}
				}
			}
			// Style 0 is always offered even without a MATERIAL folder, so the IndexOf(0) below
			// never returns -1.
			if (!ui.Contains(0))
			{
				ui.Add(0);
			}
			// Sorted so the numbers appear in ascending order, for example 0, 2, 5.
			ui.Sort();
			foreach (int n in ui)
			{
				comboBox1.Items.Add(n.ToString());
			}
			comboBox1.SelectedIndex = ui.IndexOf(0);
		}

		private void newObjWin_Load(object sender, EventArgs e)
		{
			Left = form.Left + (form.Width - Width) / 2;
			Top = form.Top + (form.Height - Height) / 2;
		}

		private void button3_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
			folderBrowserDialog.Description = "请选择工程目录：";
			folderBrowserDialog.SelectedPath = textBox2.Text;
			if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
			{
				textBox2.Text = folderBrowserDialog.SelectedPath;
			}
		}

		private void button1_Click(object sender, EventArgs e)
		{
			string title = textBox1.Text.Trim();
			string dir = textBox2.Text.Trim();
			// Trailing separators are trimmed only from longer paths, so "C:\Games\" becomes
			// "C:\Games" while a lone "\" is kept.
			if (dir.Length > 1)
			{
				dir = dir.TrimEnd('\\', '/');
			}
			if (title.Length == 0)
			{
				MessageBox.Show("请输入游戏标题", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				textBox1.Focus();
				return;
			}
			if (dir.Length == 0)
			{
				MessageBox.Show("请选择工程目录", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				textBox2.Focus();
				return;
			}
			// The flag order is background, portrait, sound effect, music, matching checkBox1 to
			// checkBox4.
			bool[] rtp = new bool[] { checkBox1.Checked, checkBox2.Checked, checkBox3.Checked, checkBox4.Checked };
			load_simple loading = new load_simple(form, dir, title, rtp, int.Parse((string)comboBox1.SelectedItem));
			loading.ShowDialog();
			// The folder is recorded whatever load_simple did; SetupObj's file check decides
			// success.
			folder = dir;
			setupOK = true;
			Close();
		}

		private void button2_Click(object sender, EventArgs e)
		{
			setupOK = false;
			Close();
		}

		/// <summary>
		/// 工程是否创建成功
		/// </summary>
		public bool SetupObj()
		{
			return setupOK && File.Exists(folder + "\\Data\\project.avgdata");
		}

		/// <summary>
		/// 写运行时的 Game.ini
		/// </summary>
		public static void setup_setting_ini(string path, string title)
		{
			// Writes three lines, [Game], Title and Library=GameData.d, as UTF-8 without a byte
			// order mark.
			string text = "[Game]\r\nTitle=" + title + "\r\nLibrary=GameData.d\r\n";
			File.WriteAllText(path + "\\Game.ini", text, new UTF8Encoding(false));
		}

		/// <summary>
		/// 以 KEY=value 行写入
		/// </summary>
		public static void setup_ini(string file, Hashtable ht)
		{
			StringBuilder sb = new StringBuilder();
			foreach (DictionaryEntry de in ht)
			{
				// Lines come out in Hashtable enumeration order, not insertion order, and each
				// value goes through Convert.ToString.
				sb.Append(de.Key).Append('=').Append(Convert.ToString(de.Value)).Append("\r\n");
			}
			File.WriteAllText(file, sb.ToString(), new UTF8Encoding(false));
		}

		/// <summary>
		/// 读 KEY=value 行，值为字符串
		/// </summary>
		public static Hashtable load_ini(string file)
		{
			// A missing file yields an empty table instead of an exception.
			Hashtable ht = new Hashtable();
			if (!File.Exists(file))
			{
				return ht;
			}
			foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
			{
				string s = line.Trim();
				int i = s.IndexOf('=');
				// Skips lines with no '=' or a leading '=' and section headers; later duplicate
				// keys overwrite earlier ones. Example: " Volume = 80 " stores key "Volume" with
				// value "80".
				if (i <= 0 || s.StartsWith("["))
				{
					continue;
				}
				ht[s.Substring(0, i).Trim()] = s.Substring(i + 1).Trim();
			}
			return ht;
		}

		/// <summary>
		/// 读工程的 AvgMaker.ini：每行取 '=' 后的值，[2] 为游戏标题
		/// </summary>
		public static string[] loadINI()
		{
			// Every line is kept so indices follow file line numbers; lines without '=' are
			// returned whole. ReadAllLines throws if the file does not exist.
			string[] lines = File.ReadAllLines(MainForm.path + "\\AvgMaker.ini", Encoding.UTF8);
			for (int i = 0; i < lines.Length; i++)
			{
				int n = lines[i].IndexOf('=');
				if (n >= 0)
				{
					lines[i] = lines[i].Substring(n + 1);
				}
			}
			return lines;
		}

		public static byte[] GetBinaryFormatData(object o)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				new BinaryFormatter().Serialize(ms, o);
				// ToArray copies out the bytes before the stream is disposed.
				return ms.ToArray();
			}
		}

		public static object RetrieveObject(byte[] b)
		{
			using (MemoryStream ms = new MemoryStream(b))
			{
				return new BinaryFormatter().Deserialize(ms);
			}
		}

		public static void saveEntity(string file, object o)
		{
			// FileMode.Create replaces any existing file with the serialized object.
			using (FileStream fs = new FileStream(file, FileMode.Create))
			{
				new BinaryFormatter().Serialize(fs, o);
			}
		}

		public static object loadEntity(string file)
		{
			using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				return new BinaryFormatter().Deserialize(fs);
			}
		}

		/// <summary>
		/// 按给定缓冲区大小复制文件，覆盖目标
		/// </summary>
		public static void CopyFile(string from, string to, int bufferSize)
		{
			// 源与目标相同时不复制（否则会清空源文件）
			if (string.Equals(Path.GetFullPath(from.Replace('\\', '/')), Path.GetFullPath(to.Replace('\\', '/'))))
			{
				return;
			}
			// A buffer size of zero or less falls back to 1024 bytes.
			byte[] buffer = new byte[bufferSize > 0 ? bufferSize : 1024];
			// Opening the destination with FileMode.Create truncates it before reading starts,
			// which is why identical paths return early.
			using (FileStream src = new FileStream(from, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (FileStream dst = new FileStream(to, FileMode.Create, FileAccess.Write))
			{
				int n;
				while ((n = src.Read(buffer, 0, buffer.Length)) > 0)
				{
					dst.Write(buffer, 0, n);
				}
			}
		}
	}
}
