/*
 * Asset manager for project images. The left list picks one of five folders under the project's
 * Graphics directory, the middle list shows that folder's files, and the picture box previews the
 * selected one. Import and delete go through the static helpers importFile and deleteFile, which
 * musicBoard also uses. Each helper takes a release callback that runs after the user confirms and
 * just before the file is copied or removed; here that callback is clearPreview. After either
 * action the file list is rebuilt from disk.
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
	/// 图像管理：浏览、导入、删除工程的图片素材
	/// </summary>
	public class imageBoard : Form
	{
		private MainForm form;

		// 文件夹（相对工程目录）与显示名
		private static readonly string[] folders = { "\\Graphics\\Background", "\\Graphics\\Figure", "\\Graphics\\System", "\\Graphics\\Buttons", "\\Graphics\\UI" };

		/// <summary>
		/// This array runs parallel to folders: the row index in the folder list picks both the
		/// label and the path.
		/// </summary>
		private static readonly string[] folderNames = { "背景", "立绘", "系统", "按钮", "界面" };

		private IContainer components = null;

		private Label label1;

		private Label label2;

		private ListBox listBox1;

		private ListBox listBox2;

		private PictureBox pictureBox1;

		private Button button1;

		private Button button2;

		private Button button3;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The preview image is cleared before the base disposal, so it is released
				// together with the form.
				clearPreview();
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			label1 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			listBox1 = new System.Windows.Forms.ListBox();
			listBox2 = new System.Windows.Forms.ListBox();
			pictureBox1 = new System.Windows.Forms.PictureBox();
			button1 = new System.Windows.Forms.Button();
			button2 = new System.Windows.Forms.Button();
			button3 = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
			SuspendLayout();
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(12, 9);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(41, 12);
			label1.Text = "文件夹";
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(120, 9);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(29, 12);
			label2.Text = "文件";
			listBox1.Location = new System.Drawing.Point(12, 27);
			listBox1.Name = "listBox1";
			listBox1.Size = new System.Drawing.Size(100, 340);
			listBox1.TabIndex = 1;
			listBox1.SelectedIndexChanged += new System.EventHandler(listBox1_SelectedIndexChanged);
			listBox2.HorizontalScrollbar = true;
			listBox2.Location = new System.Drawing.Point(120, 27);
			listBox2.Name = "listBox2";
			listBox2.Size = new System.Drawing.Size(180, 340);
			listBox2.TabIndex = 2;
			listBox2.SelectedIndexChanged += new System.EventHandler(listBox2_SelectedIndexChanged);
			pictureBox1.BackColor = System.Drawing.Color.White;
			pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			pictureBox1.Location = new System.Drawing.Point(310, 27);
			pictureBox1.Name = "pictureBox1";
			pictureBox1.Size = new System.Drawing.Size(400, 340);
			pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			pictureBox1.TabStop = false;
			button1.Location = new System.Drawing.Point(12, 380);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(75, 23);
			button1.TabIndex = 3;
			button1.Text = "导入";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new System.EventHandler(button1_Click);
			button2.Location = new System.Drawing.Point(93, 380);
			button2.Name = "button2";
			button2.Size = new System.Drawing.Size(75, 23);
			button2.TabIndex = 4;
			button2.Text = "删除";
			button2.UseVisualStyleBackColor = true;
			button2.Click += new System.EventHandler(button2_Click);
			button3.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			button3.Location = new System.Drawing.Point(635, 380);
			button3.Name = "button3";
			button3.Size = new System.Drawing.Size(75, 23);
			button3.TabIndex = 5;
			button3.Text = "关闭";
			button3.UseVisualStyleBackColor = true;
			button3.Click += new System.EventHandler(button3_Click);
			AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			CancelButton = button3;
			ClientSize = new System.Drawing.Size(722, 415);
			Controls.Add(label1);
			Controls.Add(label2);
			Controls.Add(listBox1);
			Controls.Add(listBox2);
			Controls.Add(pictureBox1);
			Controls.Add(button1);
			Controls.Add(button2);
			Controls.Add(button3);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "imageBoard";
			ShowIcon = false;
			ShowInTaskbar = false;
			Load += new System.EventHandler(imageBoard_Load);
			((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>
		/// type 未使用（调用者传 0）
		/// </summary>
		public imageBoard(MainForm form, string title, int type)
		{
			InitializeComponent();
			this.form = form;
			Text = title;
			listBox1.Items.AddRange(folderNames);
			// Setting the index raises SelectedIndexChanged, which fills the file list for the
			// first folder.
			listBox1.SelectedIndex = 0;
		}

		private void imageBoard_Load(object sender, EventArgs e)
		{
			Left = form.Left + (form.Width - Width) / 2;
			Top = form.Top + (form.Height - Height) / 2;
		}

		private string folder()
		{
			// Math.Max turns a missing selection (-1) into the first folder.
			return MainForm.path + folders[Math.Max(0, listBox1.SelectedIndex)];
		}

		/// <summary>
		/// 刷新文件列表，并选中 select
		/// </summary>
		private void refreshFiles(string select)
		{
			clearPreview();
			listBox2.Items.Clear();
			listBox2.Items.AddRange(FileClass.FileNames(folder()));
			if (select != null)
			{
				listBox2.SelectedItem = select;
			}
		}

		private void clearPreview()
		{
			if (pictureBox1 != null && pictureBox1.Image != null)
			{
				// The image is detached from the box before it is disposed, so the control never
				// holds a disposed image.
				Image image = pictureBox1.Image;
				pictureBox1.Image = null;
				image.Dispose();
			}
		}

		private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			refreshFiles(null);
		}

		private void listBox2_SelectedIndexChanged(object sender, EventArgs e)
		{
			clearPreview();
			if (listBox2.SelectedItem == null)
			{
				return;
			}
			try
			{
				// Any exception from loading, such as a non-image file, leaves the preview empty.
				pictureBox1.Image = MainForm.load_image(folder() + "\\" + listBox2.SelectedItem);
			}
			catch
			{
				// 不是可读的图片：不预览
			}
		}

		/// <summary>
		/// 导入图片到当前文件夹
		/// </summary>
		private void button1_Click(object sender, EventArgs e)
		{
			string name = importFile(folder(), "导入图片", "图片文件(*.png;*.jpg;*.bmp;*.gif)|*.png;*.jpg;*.jpeg;*.bmp;*.gif|所有文件(*.*)|*.*", clearPreview);
			if (name != null)
			{
				refreshFiles(name);
			}
		}

		/// <summary>
		/// 选择一个文件复制到 dir（已存在时先询问）；release 释放正在使用的文件。返回导入的文件名，取消时为 null
		/// </summary>
		internal static string importFile(string dir, string title, string filter, Action release)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Title = title;
				dialog.Filter = filter;
				if (dialog.ShowDialog() != DialogResult.OK)
				{
					return null;
				}
				// Backslashes become '/' first so only the bare file name is kept, and the copy
				// keeps that name inside dir.
				string name = Path.GetFileName(dialog.FileName.Replace('\\', '/'));
				string to = dir + "\\" + name;
				// The overwrite question is asked only when the target exists. Declining returns
				// null, and nothing is released or copied.
				if (File.Exists(to) && MessageBox.Show("文件 " + name + " 已存在，是否覆盖？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
				{
					return null;
				}
				// release runs only after every prompt has been accepted, immediately before the
				// copy.
				release();
				newObjWin.CopyFile(dialog.FileName, to, 1024);
				return name;
			}
		}

		/// <summary>
		/// 删除选中的文件
		/// </summary>
		private void button2_Click(object sender, EventArgs e)
		{
			if (deleteFile(folder(), (string)listBox2.SelectedItem, clearPreview))
			{
				refreshFiles(null);
			}
		}

		/// <summary>
		/// 询问后删除 dir 中的 name；release 释放正在使用的文件。返回是否询问过并尝试了删除
		/// </summary>
		internal static bool deleteFile(string dir, string name, Action release)
		{
			if (name == null)
			{
				MessageBox.Show("请选择要删除的文件", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return false;
			}
			if (MessageBox.Show("确定要删除 " + name + " 吗？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
			{
				return false;
			}
			// The release callback runs only after the user confirms, so cancelling keeps the
			// current preview or playback.
			release();
			try
			{
				File.Delete(dir + "\\" + name);
			}
			catch (Exception ex)
			{
				MessageBox.Show("删除失败：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			// True is returned even if File.Delete threw (after its message is shown), so the
			// caller rebuilds the list from what is actually on disk.
			return true;
		}

		private void button3_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
