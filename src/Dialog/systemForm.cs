/*
 * Edits the project's system settings object in a three-tab dialog whose controls are built in
 * code by small create-place-add helpers. The constructor fills every control from the given
 * object. File lists come from the Graphics\System, Audio\BGM and Audio\SE folders under
 * MainForm.path, fonts come from the installed families, and numbers are clamped to each control's
 * range. OK copies every control back into the same object, stores it under "System" in
 * MainForm.save_hash and closes; Cancel only closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AVGTOOL.Root;
using AVGTOOL.Entity;

namespace AVGTOOL.Dialog
{
	/// <summary>
	/// 系统设定：编辑工程的 system 对象（标题、音效、对话框、文字）
	/// </summary>
	public class systemForm : Form
	{
		private MainForm form;

		/// <summary>
		/// The object being edited in place; it is written only on OK, so Cancel leaves it
		/// untouched.
		/// </summary>
		private system sys;

		private IContainer components = null;

		private TabControl tabControl1;

		private TabPage tabPage1;

		private TabPage tabPage2;

		private TabPage tabPage3;

		// 标题与音效
		private ComboBox titlePicBox;

		private ComboBox titleBGMBox;

		private NumericUpDown buttonXNum;

		private NumericUpDown buttonYNum;

		private NumericUpDown buttonIndexNum;

		private CheckBox openCGBox;

		private CheckBox openBGMBox;

		private ComboBox enterSEBox;

		private ComboBox chooseSEBox;

		private ComboBox errorSEBox;

		private ComboBox warningSEBox;

		// 对话框
		private ComboBox messageSkinsBox;

		private ComboBox nameSkinsBox;

		private ComboBox skinsBox;

		private NumericUpDown mxNum;

		private NumericUpDown myNum;

		private NumericUpDown nxNum;

		private NumericUpDown nyNum;

		private CheckBox messageHelpBox;

		// 文字
		private ComboBox fontNameBox;

		private NumericUpDown fontSizeNum;

		private Button fontColorButton;

		private NumericUpDown textXNum;

		private NumericUpDown textYNum;

		private ComboBox nameFontBox;

		private NumericUpDown nameSizeNum;

		private Button nameColorButton;

		private NumericUpDown nameXNum;

		private NumericUpDown nameYNum;

		private CheckBox namecenterBox;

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

		/// <summary>
		/// The label is moved 4 pixels down so its text lines up with the 20–21 pixel tall input
		/// placed at the same y.
		/// </summary>
		private static void addLabel(Control parent, string text, int x, int y)
		{
			Label label = new Label();
			label.AutoSize = true;
			label.Location = new Point(x, y + 4);
			label.Text = text;
			parent.Controls.Add(label);
		}

		/// <summary>
		/// DropDownList allows only listed items to be chosen, which is why fillFiles and fillFonts
		/// add a missing current value to the list.
		/// </summary>
		private static ComboBox addCombo(Control parent, int x, int y, int width)
		{
			ComboBox box = new ComboBox();
			box.DropDownStyle = ComboBoxStyle.DropDownList;
			box.Location = new Point(x, y);
			box.Size = new Size(width, 20);
			parent.Controls.Add(box);
			return box;
		}

		/// <summary>
		/// min and max limit both typed input and values loaded through setNum.
		/// </summary>
		private static NumericUpDown addNum(Control parent, int x, int y, int min, int max)
		{
			NumericUpDown num = new NumericUpDown();
			num.Location = new Point(x, y);
			num.Size = new Size(60, 21);
			num.Minimum = min;
			num.Maximum = max;
			parent.Controls.Add(num);
			return num;
		}

		private static CheckBox addCheck(Control parent, string text, int x, int y)
		{
			CheckBox box = new CheckBox();
			box.AutoSize = true;
			box.Location = new Point(x, y);
			box.Text = text;
			parent.Controls.Add(box);
			return box;
		}

		/// <summary>
		/// The flat style lets BackColor, which holds the chosen colour, show as the button face.
		/// </summary>
		private Button addColorButton(Control parent, int x, int y)
		{
			Button button = new Button();
			button.FlatStyle = FlatStyle.Flat;
			button.Location = new Point(x, y);
			button.Size = new Size(60, 21);
			button.Click += new EventHandler(colorButton_Click);
			parent.Controls.Add(button);
			return button;
		}

		private void InitializeComponent()
		{
			tabControl1 = new System.Windows.Forms.TabControl();
			tabPage1 = new System.Windows.Forms.TabPage();
			tabPage2 = new System.Windows.Forms.TabPage();
			tabPage3 = new System.Windows.Forms.TabPage();
			button1 = new System.Windows.Forms.Button();
			button2 = new System.Windows.Forms.Button();
			SuspendLayout();
			tabControl1.Location = new System.Drawing.Point(12, 12);
			tabControl1.Name = "tabControl1";
			tabControl1.Size = new System.Drawing.Size(440, 330);
			tabControl1.TabIndex = 0;
			tabControl1.Controls.Add(tabPage1);
			tabControl1.Controls.Add(tabPage2);
			tabControl1.Controls.Add(tabPage3);
			tabPage1.Text = "标题与音效";
			tabPage1.UseVisualStyleBackColor = true;
			tabPage2.Text = "对话框";
			tabPage2.UseVisualStyleBackColor = true;
			tabPage3.Text = "文字";
			tabPage3.UseVisualStyleBackColor = true;

			// 标题与音效
			GroupBox group1 = new GroupBox();
			group1.Location = new Point(8, 6);
			group1.Size = new Size(416, 140);
			group1.Text = "标题画面";
			tabPage1.Controls.Add(group1);
			addLabel(group1, "标题图片:", 10, 20);
			titlePicBox = addCombo(group1, 90, 20, 200);
			addLabel(group1, "标题音乐:", 10, 48);
			titleBGMBox = addCombo(group1, 90, 48, 200);
			addLabel(group1, "按钮位置  X:", 10, 76);
			buttonXNum = addNum(group1, 90, 76, 0, 800);
			addLabel(group1, "Y:", 160, 76);
			buttonYNum = addNum(group1, 180, 76, 0, 600);
			addLabel(group1, "按钮样式:", 260, 76);
			buttonIndexNum = addNum(group1, 326, 76, 0, 99);
			openCGBox = addCheck(group1, "开启CG鉴赏", 12, 108);
			openBGMBox = addCheck(group1, "开启音乐鉴赏", 140, 108);
			GroupBox group2 = new GroupBox();
			group2.Location = new Point(8, 152);
			group2.Size = new Size(416, 142);
			group2.Text = "系统音效";
			tabPage1.Controls.Add(group2);
			addLabel(group2, "确定音效:", 10, 20);
			enterSEBox = addCombo(group2, 90, 20, 200);
			addLabel(group2, "选择音效:", 10, 48);
			chooseSEBox = addCombo(group2, 90, 48, 200);
			addLabel(group2, "错误音效:", 10, 76);
			errorSEBox = addCombo(group2, 90, 76, 200);
			addLabel(group2, "警告音效:", 10, 104);
			warningSEBox = addCombo(group2, 90, 104, 200);

			// 对话框
			GroupBox group3 = new GroupBox();
			group3.Location = new Point(8, 6);
			group3.Size = new Size(416, 112);
			group3.Text = "图片";
			tabPage2.Controls.Add(group3);
			addLabel(group3, "对话框:", 10, 20);
			messageSkinsBox = addCombo(group3, 90, 20, 200);
			addLabel(group3, "名字框:", 10, 48);
			nameSkinsBox = addCombo(group3, 90, 48, 200);
			addLabel(group3, "窗口皮肤:", 10, 76);
			skinsBox = addCombo(group3, 90, 76, 200);
			GroupBox group4 = new GroupBox();
			group4.Location = new Point(8, 124);
			group4.Size = new Size(416, 112);
			group4.Text = "位置";
			tabPage2.Controls.Add(group4);
			addLabel(group4, "对话框  X:", 10, 20);
			mxNum = addNum(group4, 90, 20, -800, 800);
			addLabel(group4, "Y(距底边):", 160, 20);
			myNum = addNum(group4, 230, 20, -800, 800);
			addLabel(group4, "名字框  X:", 10, 52);
			nxNum = addNum(group4, 90, 52, -800, 800);
			addLabel(group4, "Y:", 160, 52);
			nyNum = addNum(group4, 230, 52, -800, 800);
			addLabel(group4, "（对话框 X 从画面左边算起，名字框相对对话框）", 10, 82);
			messageHelpBox = addCheck(tabPage2, "无对话时显示提示", 14, 246);

			// 文字
			GroupBox group5 = new GroupBox();
			group5.Location = new Point(8, 6);
			group5.Size = new Size(416, 112);
			group5.Text = "对话文字";
			tabPage3.Controls.Add(group5);
			addLabel(group5, "字体:", 10, 20);
			fontNameBox = addCombo(group5, 70, 20, 170);
			addLabel(group5, "字号:", 256, 20);
			fontSizeNum = addNum(group5, 300, 20, 6, 100);
			addLabel(group5, "颜色:", 10, 50);
			fontColorButton = addColorButton(group5, 70, 50);
			addLabel(group5, "位置  X:", 10, 80);
			textXNum = addNum(group5, 70, 80, -800, 800);
			addLabel(group5, "Y:", 150, 80);
			textYNum = addNum(group5, 170, 80, -800, 800);
			GroupBox group6 = new GroupBox();
			group6.Location = new Point(8, 124);
			group6.Size = new Size(416, 140);
			group6.Text = "角色名";
			tabPage3.Controls.Add(group6);
			addLabel(group6, "字体:", 10, 20);
			nameFontBox = addCombo(group6, 70, 20, 170);
			addLabel(group6, "字号:", 256, 20);
			nameSizeNum = addNum(group6, 300, 20, 6, 100);
			addLabel(group6, "颜色:", 10, 50);
			nameColorButton = addColorButton(group6, 70, 50);
			addLabel(group6, "位置  X:", 10, 80);
			nameXNum = addNum(group6, 70, 80, -800, 800);
			addLabel(group6, "Y:", 150, 80);
			nameYNum = addNum(group6, 170, 80, -800, 800);
			namecenterBox = addCheck(group6, "名字居中", 12, 110);

			button1.Location = new System.Drawing.Point(296, 352);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(75, 23);
			button1.TabIndex = 1;
			button1.Text = "确定";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new System.EventHandler(button1_Click);
			button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			button2.Location = new System.Drawing.Point(377, 352);
			button2.Name = "button2";
			button2.Size = new System.Drawing.Size(75, 23);
			button2.TabIndex = 2;
			button2.Text = "取消";
			button2.UseVisualStyleBackColor = true;
			button2.Click += new System.EventHandler(button2_Click);
			AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			CancelButton = button2;
			ClientSize = new System.Drawing.Size(464, 387);
			Controls.Add(tabControl1);
			Controls.Add(button1);
			Controls.Add(button2);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "systemForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			Text = "系统设定";
			Load += new System.EventHandler(systemForm_Load);
			ResumeLayout(false);
		}

		public systemForm(system sys, MainForm form)
		{
			InitializeComponent();
			this.form = form;
			this.sys = sys;
			// Folder paths are built from the static MainForm.path, so it must already point at
			// the project root.
			string g = MainForm.path + "\\Graphics\\System";
			string bgm = MainForm.path + "\\Audio\\BGM";
			string se = MainForm.path + "\\Audio\\SE";
			fillFiles(titlePicBox, g, false, sys.TitlePic);
			fillFiles(titleBGMBox, bgm, true, sys.TitleBGM);
			fillFiles(enterSEBox, se, true, sys.EnterSE);
			fillFiles(chooseSEBox, se, true, sys.ChooseSE);
			fillFiles(errorSEBox, se, true, sys.ErrorSE);
			fillFiles(warningSEBox, se, true, sys.WarningSE);
			fillFiles(messageSkinsBox, g, false, sys.MessageSkins);
			fillFiles(nameSkinsBox, g, false, sys.NameSkins);
			fillFiles(skinsBox, g, false, sys.Skins);
			fillFonts(fontNameBox, sys.FontName);
			fillFonts(nameFontBox, sys.NameFont);
			// Out-of-range stored values are clamped, not rejected: a ButtonX of 900 shows as 800
			// and is saved as 800 on OK.
			setNum(buttonXNum, sys.ButtonX);
			setNum(buttonYNum, sys.ButtonY);
			setNum(buttonIndexNum, sys.ButtonIndex);
			setNum(mxNum, sys.MX);
			setNum(myNum, sys.MY);
			setNum(nxNum, sys.NX);
			setNum(nyNum, sys.NY);
			setNum(fontSizeNum, sys.FontSize);
			setNum(nameSizeNum, sys.NameSize);
			setNum(textXNum, sys.TextPoint.X);
			setNum(textYNum, sys.TextPoint.Y);
			setNum(nameXNum, sys.NamePoint.X);
			setNum(nameYNum, sys.NamePoint.Y);
			fontColorButton.BackColor = sys.FontColor;
			nameColorButton.BackColor = sys.NameColor;
			openCGBox.Checked = sys.OpenCG;
			openBGMBox.Checked = sys.OpenBGM;
			namecenterBox.Checked = sys.Namecenter;
			messageHelpBox.Checked = sys.MessageHelp;
		}

		private void systemForm_Load(object sender, EventArgs e)
		{
			Left = form.Left + (form.Width - Width) / 2;
			Top = form.Top + (form.Height - Height) / 2;
		}

		/// <summary>
		/// 文件选择框：文件夹中的文件，当前值不在其中时也列出
		/// </summary>
		private static void fillFiles(ComboBox box, string dir, bool withEmpty, string value)
		{
			// Sound and music boxes get a leading empty entry so they can be cleared; picture
			// boxes get none.
			if (withEmpty)
			{
				box.Items.Add("");
			}
			box.Items.AddRange(FileClass.FileNames(dir));
			value = value ?? "";
			// A value missing from the folder is appended so it stays selected and is saved back
			// unchanged: files a.png and b.png with value title.png give a.png, b.png, title.png,
			// with title.png selected.
			if (!box.Items.Contains(value) && (value != "" || withEmpty))
			{
				box.Items.Add(value);
			}
			box.SelectedItem = value;
			// Falls back to the first entry when nothing matched, so an empty picture value with
			// files present selects the first file, and OK then saves that name.
			if (box.SelectedIndex < 0 && box.Items.Count > 0)
			{
				box.SelectedIndex = 0;
			}
		}

		private static void fillFonts(ComboBox box, string value)
		{
			foreach (FontFamily family in FontFamily.Families)
			{
				if (!box.Items.Contains(family.Name))
				{
					box.Items.Add(family.Name);
				}
			}
			// A saved font that is not installed is inserted at the top so it can be kept; an
			// empty value is never added and falls back to the first font.
			if (!string.IsNullOrEmpty(value) && !box.Items.Contains(value))
			{
				box.Items.Insert(0, value);
			}
			box.SelectedItem = value;
			if (box.SelectedIndex < 0 && box.Items.Count > 0)
			{
				box.SelectedIndex = 0;
			}
		}

		private static void setNum(NumericUpDown num, int value)
		{
			// Clamps into [Minimum, Maximum] because assigning NumericUpDown.Value outside that
			// range throws.
			num.Value = Math.Max(num.Minimum, Math.Min(num.Maximum, value));
		}

		private static string selected(ComboBox box)
		{
			// No selection maps to an empty string, so OK never writes null into a text field.
			return box.SelectedItem == null ? "" : (string)box.SelectedItem;
		}

		private void colorButton_Click(object sender, EventArgs e)
		{
			// sender is whichever colour button was clicked, so one handler serves both.
			Button button = (Button)sender;
			ColorDialog dialog = new ColorDialog();
			dialog.Color = button.BackColor;
			dialog.FullOpen = true;
			// Cancelling keeps the previous colour; the dialog is disposed either way.
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				button.BackColor = dialog.Color;
			}
			dialog.Dispose();
		}

		private void button1_Click(object sender, EventArgs e)
		{
			sys.TitlePic = selected(titlePicBox);
			sys.TitleBGM = selected(titleBGMBox);
			sys.EnterSE = selected(enterSEBox);
			sys.ChooseSE = selected(chooseSEBox);
			sys.ErrorSE = selected(errorSEBox);
			sys.WarningSE = selected(warningSEBox);
			sys.MessageSkins = selected(messageSkinsBox);
			sys.NameSkins = selected(nameSkinsBox);
			sys.Skins = selected(skinsBox);
			sys.FontName = selected(fontNameBox);
			sys.NameFont = selected(nameFontBox);
			sys.ButtonX = (int)buttonXNum.Value;
			sys.ButtonY = (int)buttonYNum.Value;
			sys.ButtonIndex = (int)buttonIndexNum.Value;
			sys.MX = (int)mxNum.Value;
			sys.MY = (int)myNum.Value;
			sys.NX = (int)nxNum.Value;
			sys.NY = (int)nyNum.Value;
			sys.FontSize = (int)fontSizeNum.Value;
			sys.NameSize = (int)nameSizeNum.Value;
			sys.TextPoint = new Point((int)textXNum.Value, (int)textYNum.Value);
			sys.NamePoint = new Point((int)nameXNum.Value, (int)nameYNum.Value);
			// Alpha is forced to 255, so the stored colour is always fully opaque whatever
			// BackColor holds.
			sys.FontColor = Color.FromArgb(255, fontColorButton.BackColor);
			sys.NameColor = Color.FromArgb(255, nameColorButton.BackColor);
			sys.OpenCG = openCGBox.Checked;
			sys.OpenBGM = openBGMBox.Checked;
			sys.Namecenter = namecenterBox.Checked;
			sys.MessageHelp = messageHelpBox.Checked;
			// saveObject overwrites by key, so this replaces any earlier "System" entry.
			MainForm.save_hash.saveObject("System", sys);
			Close();
		}

		private void button2_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
