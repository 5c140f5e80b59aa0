/*
 * Publishing dialog: a GameOutPut_PC panel collects author details, genre, a notice and a target
 * folder. Publishing stores them in the main form's projectMsg, saves the author fields to
 * user.ini for the panel to reload, and calls writeBinary. Then, unless the target is the project
 * folder, it copies the project's top-level files and its Graphics and Audio trees there.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AVGTOOL.Root;

namespace AVGTOOL.Dialog
{
	/// <summary>
	/// 游戏发布
	/// </summary>
	public class GameOutPut : Form
	{
		private MainForm form;

		private IContainer components = null;

		private GameOutPut_PC gameOutPut_PC1;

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
			gameOutPut_PC1 = new GameOutPut_PC();
			button1 = new System.Windows.Forms.Button();
			button2 = new System.Windows.Forms.Button();
			SuspendLayout();
			gameOutPut_PC1.Location = new System.Drawing.Point(6, 6);
			gameOutPut_PC1.Name = "gameOutPut_PC1";
			// 大小由 GameOutPut_PC 自己定（375x292，随字体缩放）
			gameOutPut_PC1.TabIndex = 0;
			button1.Location = new System.Drawing.Point(225, 306);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(75, 23);
			button1.TabIndex = 1;
			button1.Text = "发布";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new System.EventHandler(button1_Click);
			button2.Location = new System.Drawing.Point(306, 306);
			button2.Name = "button2";
			button2.Size = new System.Drawing.Size(75, 23);
			button2.TabIndex = 2;
			button2.Text = "取消";
			button2.UseVisualStyleBackColor = true;
			button2.Click += new System.EventHandler(button2_Click);
			CancelButton = button2;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(387, 340);
			base.Controls.Add(gameOutPut_PC1);
			base.Controls.Add(button1);
			base.Controls.Add(button2);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			base.Name = "GameOutPut";
			ShowIcon = false;
			ShowInTaskbar = false;
			Text = "游戏发布";
			base.Load += new System.EventHandler(GameOutPut_Load);
			ResumeLayout(false);
		}

		public GameOutPut(MainForm f)
		{
			InitializeComponent();
			form = f;
		}

		private void GameOutPut_Load(object sender, EventArgs e)
		{
			// Centres on the main form using integer halves: a form at Left 100 and 800 wide, with
			// this dialog 403 wide, gives 100 + 198 = 298.
			Left = form.Left + (form.Width - Width) / 2;
			Top = form.Top + (form.Height - Height) / 2;
			gameOutPut_PC1.label3.Text = MainForm.bFreeProject ? "资费：免费" : "资费：付费";
		}

		// 发布
		private void button1_Click(object sender, EventArgs e)
		{
			GameOutPut_PC pc = gameOutPut_PC1;
			string target = pc.textBox4.Text.Trim();
			if (target.Length == 0)
			{
				MessageBox.Show("请选择目标文件夹", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}
			form.projectMsg[0] = pc.textBox1.Text;
			form.projectMsg[1] = pc.textBox2.Text;
			form.projectMsg[2] = pc.textBox3.Text;
			form.projectMsg[3] = pc.textBox5.Text;
			form.projectMsg[4] = pc.comboBox1.Text;
			form.projectMsg[5] = pc.richTextBox1.Text;
			try
			{
				// 作者信息留给下次发布
				Hashtable user = new Hashtable();
				user["AUTHOR"] = pc.textBox1.Text;
				user["EMAIL"] = pc.textBox2.Text;
				user["QQ"] = pc.textBox3.Text;
				user["PHONE"] = pc.textBox5.Text;
				newObjWin.setup_ini(Application.StartupPath + "\\user.ini", user);

				form.writeBinary(1, pc.ShowIndex, pc.richTextBox1.Text);

				// Both sides go through FullPath, so "C:\Game\" and "c:/game" count as the same
				// folder and no file is copied onto itself.
				if (FullPath(target) == FullPath(MainForm.path))
				{
					MessageBox.Show("发布完毕", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
				else
				{
					// 工程目录的文件及 Graphics、Audio 目录
					Directory.CreateDirectory(target);
					foreach (string f in Directory.GetFiles(MainForm.path))
					{
						newObjWin.CopyFile(f, target + "\\" + Path.GetFileName(f.Replace('\\', '/')), 65536);
					}
					CopyDir(MainForm.path + "\\Graphics", target + "\\Graphics");
					CopyDir(MainForm.path + "\\Audio", target + "\\Audio");
					// Measures the whole target folder, including files that were already there,
					// using integer division, so 1535 bytes reports 1 KB.
					long kb = FileClass.DirSize(target) / 1024;
					MessageBox.Show("发布完毕，共 " + kb + " KB", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("发布失败：" + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				// On failure the dialog stays open so the target can be changed and publishing
				// retried; Close runs only on success.
				return;
			}
			Close();
		}

		private void button2_Click(object sender, EventArgs e)
		{
			Close();
		}

		// 统一分隔符、去掉末尾分隔符后的完整路径
		private static string FullPath(string p)
		{
			// Separators are unified to '/' before and after GetFullPath. The length check keeps a
			// bare "/" from being trimmed to empty. Where the separator is '\\', the result is
			// lower-cased so case differences don't count.
			string s = Path.GetFullPath(p.Replace('\\', '/')).Replace('\\', '/');
			if (s.Length > 1)
			{
				s = s.TrimEnd('/');
			}
			return Path.DirectorySeparatorChar == '\\' ? s.ToLowerInvariant() : s;
		}

		private static void CopyDir(string from, string to)
		{
			// A missing source folder is skipped silently, so a project without Audio still
			// publishes.
			if (!Directory.Exists(from))
			{
				return;
			}
			Directory.CreateDirectory(to);
			foreach (string f in Directory.GetFiles(from))
			{
				newObjWin.CopyFile(f, to + "\\" + Path.GetFileName(f.Replace('\\', '/')), 65536);
			}
			foreach (string d in Directory.GetDirectories(from))
			{
				CopyDir(d, to + "\\" + Path.GetFileName(d.Replace('\\', '/')));
			}
		}
	}
}
