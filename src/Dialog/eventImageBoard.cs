/*
 * Picker for an event's figure or background image. The constructor lists "(无)" plus the image
 * files of the matching Graphics folder, and restores the previous choice and flags. Selecting a
 * row previews the file. OK copies the selection and checkbox states into public fields that the
 * caller reads once the dialog closes, and close tells confirm from cancel. The preview image
 * belongs to this form and is disposed whenever it is replaced and when the form closes.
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
	/// 事件的立绘／背景图选择
	/// </summary>
	public class eventImageBoard : Form
	{
		private MainForm form;

		// 图片目录（立绘或背景）
		private string dir;

		// "" 为（无），否则为文件名
		public string selectText = "";

		/// <summary>
		/// These flags hold the caller's values until OK overwrites them from the checkboxes, so
		/// cancel leaves them exactly as passed in.
		/// </summary>
		public bool fade;

		public bool mirror;

		public bool opacity;

		public bool cg;

		// 取消或直接关闭时为 true，确定后为 false
		public bool close = true;

		private IContainer components = null;

		private ListBox listBox1;

		private PictureBox pictureBox1;

		private CheckBox fadeBox;

		private CheckBox mirrorBox;

		private CheckBox opacityBox;

		private CheckBox cgBox;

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
			pictureBox1 = new System.Windows.Forms.PictureBox();
			fadeBox = new System.Windows.Forms.CheckBox();
			mirrorBox = new System.Windows.Forms.CheckBox();
			opacityBox = new System.Windows.Forms.CheckBox();
			cgBox = new System.Windows.Forms.CheckBox();
			button1 = new System.Windows.Forms.Button();
			button2 = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
			SuspendLayout();
			listBox1.IntegralHeight = false;
			listBox1.Location = new System.Drawing.Point(12, 12);
			listBox1.Name = "listBox1";
			listBox1.Size = new System.Drawing.Size(180, 330);
			listBox1.TabIndex = 0;
			listBox1.SelectedIndexChanged += new System.EventHandler(listBox1_SelectedIndexChanged);
			listBox1.DoubleClick += new System.EventHandler(listBox1_DoubleClick);
			pictureBox1.BackColor = System.Drawing.Color.Gray;
			pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			pictureBox1.Location = new System.Drawing.Point(204, 12);
			pictureBox1.Name = "pictureBox1";
			pictureBox1.Size = new System.Drawing.Size(400, 300);
			pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			pictureBox1.TabStop = false;
			fadeBox.AutoSize = true;
			fadeBox.Location = new System.Drawing.Point(204, 324);
			fadeBox.Name = "fadeBox";
			fadeBox.Size = new System.Drawing.Size(72, 16);
			fadeBox.TabIndex = 1;
			fadeBox.Text = "淡入淡出";
			fadeBox.UseVisualStyleBackColor = true;
			mirrorBox.AutoSize = true;
			mirrorBox.Location = new System.Drawing.Point(290, 324);
			mirrorBox.Name = "mirrorBox";
			mirrorBox.Size = new System.Drawing.Size(48, 16);
			mirrorBox.TabIndex = 2;
			mirrorBox.Text = "镜像";
			mirrorBox.UseVisualStyleBackColor = true;
			opacityBox.AutoSize = true;
			opacityBox.Location = new System.Drawing.Point(352, 324);
			opacityBox.Name = "opacityBox";
			opacityBox.Size = new System.Drawing.Size(60, 16);
			opacityBox.TabIndex = 3;
			opacityBox.Text = "半透明";
			opacityBox.UseVisualStyleBackColor = true;
			cgBox.AutoSize = true;
			cgBox.Location = new System.Drawing.Point(290, 324);
			cgBox.Name = "cgBox";
			cgBox.Size = new System.Drawing.Size(60, 16);
			cgBox.TabIndex = 4;
			cgBox.Text = "作为CG";
			cgBox.UseVisualStyleBackColor = true;
			button1.Location = new System.Drawing.Point(448, 354);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(75, 23);
			button1.TabIndex = 5;
			button1.Text = "确定";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new System.EventHandler(button1_Click);
			button2.Location = new System.Drawing.Point(529, 354);
			button2.Name = "button2";
			button2.Size = new System.Drawing.Size(75, 23);
			button2.TabIndex = 6;
			button2.Text = "取消";
			button2.UseVisualStyleBackColor = true;
			button2.Click += new System.EventHandler(button2_Click);
			base.AcceptButton = button1;
			base.CancelButton = button2;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(616, 389);
			base.Controls.Add(listBox1);
			base.Controls.Add(pictureBox1);
			base.Controls.Add(fadeBox);
			base.Controls.Add(mirrorBox);
			base.Controls.Add(opacityBox);
			base.Controls.Add(cgBox);
			base.Controls.Add(button1);
			base.Controls.Add(button2);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			base.Name = "eventImageBoard";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			base.Load += new System.EventHandler(eventImageBoard_Load);
			base.FormClosed += new System.Windows.Forms.FormClosedEventHandler(eventImageBoard_FormClosed);
			((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>
		/// type 1 立绘；2、3、6 背景（远景、前景、背景）
		/// </summary>
		public eventImageBoard(MainForm form, string title, bool fade, int type, string select, bool mirror, bool cg, bool opacity)
		{
			InitializeComponent();
			this.form = form;
			Text = title;
			this.fade = fade;
			this.mirror = mirror;
			this.cg = cg;
			this.opacity = opacity;
			fadeBox.Checked = fade;
			mirrorBox.Checked = mirror;
			opacityBox.Checked = opacity;
			cgBox.Checked = cg;
			// Mirror and translucency are offered only for figures, and "as CG" only for
			// backgrounds. cgBox sits at the same spot as mirrorBox, which works because at most
			// one of them is visible.
			mirrorBox.Visible = type == 1;
			opacityBox.Visible = type == 1;
			cgBox.Visible = type >= 2;

			dir = MainForm.path + (type == 1 ? "\\Graphics\\Figure" : "\\Graphics\\Background");
			listBox1.Items.Add("(无)");
			foreach (string n in FileClass.FileNames(dir))
			{
				string ext = Path.GetExtension(n).ToLower();
				// The extension is lower-cased first, so "A.PNG" is listed too, while files with
				// any other extension are left out.
				if (ext == ".png" || ext == ".jpg" || ext == ".jpeg" || ext == ".bmp" || ext == ".gif")
				{
					listBox1.Items.Add(n);
				}
			}
			// A missing or "(无)" choice, or a file no longer in the folder, yields -1 and falls
			// back to row 0, "(无)".
			int index = (select == null || select == "(无)") ? -1 : listBox1.Items.IndexOf(select);
			listBox1.SelectedIndex = index > 0 ? index : 0;
		}

		private void eventImageBoard_Load(object sender, EventArgs e)
		{
			Left = form.Left + (form.Width - Width) / 2;
			Top = form.Top + (form.Height - Height) / 2;
		}

		/// <summary>
		/// 预览所选图片
		/// </summary>
		private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			Image old = pictureBox1.Image;
			pictureBox1.Image = null;
			if (old != null)
			{
				old.Dispose();
			}
			// Row 0 is "(无)", so selecting it only clears the preview. A file that fails to load
			// is likewise shown blank.
			if (listBox1.SelectedIndex <= 0)
			{
				return;
			}
			try
			{
				pictureBox1.Image = MainForm.load_image(dir + "\\" + listBox1.SelectedItem.ToString());
			}
			catch
			{
				// 无法读取的图片不预览
			}
		}

		private void listBox1_DoubleClick(object sender, EventArgs e)
		{
			// A double-click confirms just like the OK button.
			if (listBox1.SelectedIndex >= 0)
			{
				button1_Click(sender, e);
			}
		}

		private void button1_Click(object sender, EventArgs e)
		{
			// Row 0 maps to the empty string, which stands for no image.
			selectText = listBox1.SelectedIndex <= 0 ? "" : listBox1.SelectedItem.ToString();
			fade = fadeBox.Checked;
			mirror = mirrorBox.Checked;
			opacity = opacityBox.Checked;
			cg = cgBox.Checked;
			close = false;
			Close();
		}

		private void button2_Click(object sender, EventArgs e)
		{
			close = true;
			Close();
		}

		private void eventImageBoard_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (pictureBox1.Image != null)
			{
				pictureBox1.Image.Dispose();
				pictureBox1.Image = null;
			}
		}
	}
}
