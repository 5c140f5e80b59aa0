using System;
using System.Drawing;
using System.Windows.Forms;
using AVGTOOL.html.form;

namespace AVGTOOL
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// 创建、布置主窗口的全部控件并连接事件处理。
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            toolStripContainer1 = new ToolStripContainer();
            menuStrip1 = new MenuStrip();
            toolStrip1 = new ToolStrip();
            statusStrip1 = new StatusStrip();
            toolStripStatusLabel1 = new ToolStripStatusLabel();
            toolTip1 = new ToolTip(components);
            imageList1 = new ImageList(components);
            timer1 = new Timer(components);
            timer2 = new Timer(components);
            timer3 = new Timer(components);
            TreeMenuStrip = new ContextMenuStrip(components);
            MessageMenuStrip = new ContextMenuStrip(components);
            deskMouseMenu = new ContextMenuStrip(components);
            addCms = new ContextMenuStrip(components);
            splitContainerMain = new Panel();
            splitContainer1 = new SplitContainer();
            tableLayoutPanel1 = new TableLayoutPanel();
            tableLayoutPanel2 = new TableLayoutPanel();
            tableLayoutPanel3 = new TableLayoutPanel();
            panel1 = new Panel();
            panel2 = new Panel();
            MainpictureBox = new PictureBox();
            TextInput = new Label();
            label1 = new Label();
            MaintreeView = new TreeView();
            eventListPanel = new eventList();
            SuspendLayout();

            // 菜单
            文件FToolStripMenuItem = menu("文件(&F)", null,
                新建工程NToolStripMenuItem = menu("新建工程(&N)", 新建工程NToolStripMenuItem_Click),
                打开工程OToolStripMenuItem = menu("打开工程(&O)", 打开工程OToolStripMenuItem_Click),
                关闭工程ToolStripMenuItem = menu("关闭工程", 关闭工程ToolStripMenuItem_Click),
                保存工程SToolStripMenuItem = menu("保存工程(&S)", 保存工程SToolStripMenuItem_Click),
                toolStripSeparator1 = new ToolStripSeparator(),
                游戏发布ToolStripMenuItem = menu("游戏发布", 游戏发布ToolStripMenuItem_Click),
                toolStripSeparator9 = new ToolStripSeparator(),
                退出AVGToolStripMenuItem = menu("退出AVG", 退出AVGToolStripMenuItem_Click));
            保存工程SToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.S;
            toolStripMenuItem5 = menu("编辑(&E)", null,
                撤销ToolStripMenuItem = menu("撤销(&U)", null),
                toolStripMenuItem4 = menu("批量导入", toolStripMenuItem4_Click),
                查找FToolStripMenuItem = menu("查找(&F)", 查找FToolStripMenuItem_Click),
                替换HToolStripMenuItem = menu("替换(&H)", 替换HToolStripMenuItem_Click));
            撤销ToolStripMenuItem.Enabled = false;
            hotToolStripMenuItem = menu("快捷键(&K)", null,
                立绘1ToolStripMenuItem = menu("立绘1", 立绘1ToolStripMenuItem_Click, Keys.F1),
                立绘2ToolStripMenuItem = menu("立绘2", 立绘2ToolStripMenuItem_Click, Keys.F2),
                立绘3ToolStripMenuItem = menu("立绘3", 立绘3ToolStripMenuItem_Click, Keys.F3),
                背景图1ToolStripMenuItem = menu("背景图1", 背景图1ToolStripMenuItem_Click, Keys.F5),
                背景图2ToolStripMenuItem = menu("背景图2", 背景图2ToolStripMenuItem_Click, Keys.F6),
                背景图3ToolStripMenuItem = menu("背景图3", 背景图3ToolStripMenuItem_Click, Keys.F7),
                对话框ToolStripMenuItem = menu("对话框", 对话框ToolStripMenuItem_Click, Keys.F8),
                上ToolStripMenuItem = menu("上", 上ToolStripMenuItem_Click, Keys.Control | Keys.Up),
                下ToolStripMenuItem = menu("下", 下ToolStripMenuItem_Click, Keys.Control | Keys.Down),
                添加ToolStripMenuItem = menu("添加", 添加ToolStripMenuItem_Click, Keys.Control | Keys.Enter),
                对话框2ToolStripMenuItem = menu("对话框2", 对话框2ToolStripMenuItem_Click, Keys.F9));
            工具TToolStripMenuItem = menu("工具(&T)", null,
                系统设定SToolStripMenuItem = menu("系统设定(&S)", 系统设定SToolStripMenuItem_Click),
                音乐管理MToolStripMenuItem = menu("音乐管理(&M)", 音乐管理MToolStripMenuItem_Click),
                图像管理PToolStripMenuItem = menu("图像管理(&P)", 图像管理PToolStripMenuItem_Click),
                toolStripSeparator12 = new ToolStripSeparator(),
                常用参数设置ToolStripMenuItem = menu("常用参数设置", null),
                hotToolStripMenuItem);
            游戏GToolStripMenuItem = menu("游戏(&G)", null,
                运行当前章节ToolStripMenuItem = menu("运行当前章节", 运行当前章节ToolStripMenuItem_Click),
                运行游戏ToolStripMenuItem = menu("运行游戏", 运行游戏ToolStripMenuItem_Click),
                toolStripSeparator2 = new ToolStripSeparator(),
                打开游戏ToolStripMenuItem = menu("打开游戏", 打开游戏ToolStripMenuItem_Click),
                更改游戏标题ToolStripMenuItem = menu("更改游戏标题", 更改游戏标题ToolStripMenuItem_Click),
                更新游戏脚本ToolStripMenuItem = menu("更新游戏脚本", 更新游戏脚本ToolStripMenuItem_Click));
            关于ToolStripMenuItem = menu("关于(&H)", null,
                目录ToolStripMenuItem = menu("目录", null),
                toolStripSeparator3 = new ToolStripSeparator(),
                版本信息ToolStripMenuItem = menu("版本信息", null),
                关于66RPGToolStripMenuItem = menu("关于(&A)", null));
            menuStrip1.Items.AddRange(new ToolStripItem[] { 文件FToolStripMenuItem, toolStripMenuItem5, 工具TToolStripMenuItem, 游戏GToolStripMenuItem, 关于ToolStripMenuItem });
            menuStrip1.Dock = DockStyle.Top;
            menuStrip1.Name = "menuStrip1";

            // 工具栏
            GameSetup = new ToolStripSplitButton("游戏发布");
            GameSetup.DropDownItems.AddRange(new ToolStripItem[] {
                PCsetup = menu("PC平台发布", PCsetup_Click),
                androidSetup = menu("Android平台发布", androidSetup_Click),
                PSVSetup = menu("PSV平台发布", PSVSetup_Click),
                falshOut = menu("Flash平台发布", null) });
            falshOut.Enabled = false;
            toolStrip1.Items.AddRange(new ToolStripItem[] {
                toolStripNewButton = button("新建", toolStripNewButton_Click),
                toolStripOpenButton = button("打开", toolStripOpenButton_Click),
                toolStripSaveButton = button("保存", toolStripSaveButton_Click),
                toolStripSeparator4 = new ToolStripSeparator(),
                toolStripSystemButton = button("系统设定", toolStripSystemButton_Click),
                toolStripMusicButton = button("音乐管理", toolStripMusicButton_Click),
                toolStripPicturesButton = button("图像管理", toolStripPicturesButton_Click),
                toolStripSeparator5 = new ToolStripSeparator(),
                toolStripStartButton = button("运行游戏", toolStripStartButton_Click),
                toolStripButton4 = button("测试剧情", toolStripButton4_Click),
                GameSetup,
                toolStripSeparator6 = new ToolStripSeparator(),
                toolStripButton1 = button("100%", toolStripButton1_Click),
                toolStripButton2 = button("缩放", toolStripButton2_Click),
                toolStripSeparator8 = new ToolStripSeparator(),
                toolStripButton3 = button("批量导入", toolStripButton3_Click),
                toolStripButton5 = button("查找", toolStripButton5_Click),
                toolStripButton6 = button("替换", toolStripButton6_Click),
                toolStripButton8 = button("变量", null),
                toolStripButton9 = button("分支", null),
                toolStripSeparator7 = new ToolStripSeparator(),
                toolStripButton7 = button("激活", toolStripButton7_Click) });
            toolStripButton8.Visible = false;
            toolStripButton9.Visible = false;
            toolStrip1.Dock = DockStyle.None;
            toolStrip1.Name = "toolStrip1";

            // 状态栏
            toolStripStatusLabel1.Text = "彩虹文字游戏制作精灵";
            statusStrip1.Items.Add(toolStripStatusLabel1);
            statusStrip1.Dock = DockStyle.None;
            statusStrip1.Name = "statusStrip1";

            // 故事树及其菜单
            TreeMenuStrip.Items.AddRange(new ToolStripItem[] {
                新建 = menu("新建章节", 新建_Click),
                编辑ToolStripMenuItem = menu("编辑章节", 编辑ToolStripMenuItem_Click),
                删除 = menu("删除章节", 删除_Click),
                测试ToolStripMenuItem = menu("运行游戏", 测试ToolStripMenuItem_Click) });
            TreeMenuStrip.Opening += TreeMenuStrip_Opening;
            MaintreeView.Dock = DockStyle.Fill;
            MaintreeView.HideSelection = false;
            MaintreeView.ContextMenuStrip = TreeMenuStrip;
            MaintreeView.Name = "MaintreeView";
            MaintreeView.AfterSelect += MaintreeView_AfterSelect;
            // 右键点击的节点即为菜单操作的节点
            MaintreeView.MouseDown += delegate (object sender, MouseEventArgs e)
            {
                TreeNode node = MaintreeView.GetNodeAt(e.X, e.Y);
                if (e.Button == MouseButtons.Right && node != null)
                {
                    MaintreeView.SelectedNode = node;
                }
            };
            label1.Dock = DockStyle.Fill;
            label1.Text = "[未选择可编辑剧情]";
            label1.TextAlign = ContentAlignment.MiddleLeft;
            label1.Click += label1_Click;
            tableLayoutPanel3.Dock = DockStyle.Fill;
            tableLayoutPanel3.ColumnCount = 1;
            tableLayoutPanel3.RowCount = 2;
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel3.Controls.Add(label1, 0, 0);
            tableLayoutPanel3.Controls.Add(MaintreeView, 0, 1);

            // 预览
            deskMouseMenu.Items.AddRange(new ToolStripItem[] {
                立绘设置ToolStripMenuItem = menu("立绘设置", 立绘设置ToolStripMenuItem_Click),
                继承立绘ToolStripMenuItem = menu("继承立绘", 继承立绘ToolStripMenuItem_Click),
                toolStripSeparator10 = new ToolStripSeparator(),
                立绘半透明ToolStripMenuItem = menu("立绘半透明", 立绘半透明ToolStripMenuItem_Click),
                立绘镜像ToolStripMenuItem = menu("立绘镜像", 立绘镜像ToolStripMenuItem_Click),
                立绘淡入淡出ToolStripMenuItem = menu("立绘淡入淡出", 立绘淡入淡出ToolStripMenuItem_Click),
                toolStripSeparator11 = new ToolStripSeparator(),
                textToolStripMenuItem = menu("要将左立绘...", null),
                移动至左边ToolStripMenuItem1 = menu("→移动至中间", 移动至左边ToolStripMenuItem1_Click),
                移动至中间ToolStripMenuItem = menu("→→移动至右边", 移动至中间ToolStripMenuItem_Click),
                删除立绘ToolStripMenuItem = menu("删除立绘", 删除立绘ToolStripMenuItem_Click) });
            textToolStripMenuItem.Enabled = false;
            deskMouseMenu.Opened += deskMouseMenu_Opened;
            MainpictureBox.BackColor = Color.Black;
            MainpictureBox.Location = new Point(0, 0);
            MainpictureBox.Size = new Size(800, 600);
            MainpictureBox.ContextMenuStrip = deskMouseMenu;
            MainpictureBox.Name = "MainpictureBox";
            MainpictureBox.Paint += MainpictureBox_Paint;
            MainpictureBox.MouseMove += MainpictureBox_MouseMove;
            MainpictureBox.DoubleClick += MainpictureBox_DoubleClick;
            // 对话区域：点击设置对话内容
            TextInput.Location = new Point(0, 450);
            TextInput.Size = new Size(798, 143);
            TextInput.Cursor = Cursors.Hand;
            TextInput.Name = "TextInput";
            TextInput.Click += TextInput_Click;
            MainpictureBox.Controls.Add(TextInput);
            panel1.Dock = DockStyle.Fill;
            panel1.AutoScroll = true;
            panel1.BackColor = Color.FromArgb(64, 64, 64);
            panel1.Controls.Add(MainpictureBox);

            // 事件设置
            groupBox1 = group("", 0, 0, 790, 150);
            groupBox2 = group("立绘", 6, 12, 170, 62,
                lihui1 = command("左", 6, 22, 50, lihui1_Click),
                lihui2 = command("中", 60, 22, 50, lihui2_Click),
                button1 = command("右", 114, 22, 50, button1_Click));
            groupBox3 = group("背景", 182, 12, 170, 62,
                backPic1 = command("远景", 6, 22, 50, backPic1_Click),
                backPic2 = command("背景", 60, 22, 50, backPic2_Click),
                backPic3 = command("前景", 114, 22, 50, backPic3_Click));
            groupBox4 = group("声音", 358, 12, 170, 62,
                BGMbutton = command("BGM", 6, 22, 50, BGMbutton_Click),
                SEbutton = command("SE", 60, 22, 50, SEbutton_Click),
                zdBox = new CheckBox());
            zdBox.Text = "震动";
            zdBox.Location = new Point(116, 25);
            zdBox.Size = new Size(52, 20);
            zdBox.CheckedChanged += zdBox_CheckedChanged;
            groupBox5 = group("效果", 534, 12, 250, 62,
                label3 = text("天气", 6, 26),
                TQcomboBox1 = combo(40, 22, "(不变)", "晴朗", "刮风", "下雨", "下雪"),
                label4 = text("语速", 126, 26),
                YScomboBox2 = combo(160, 22, "瞬间", "很慢", "较慢", "一般", "较快", "很快"));
            TQcomboBox1.SelectedIndex = 0;
            YScomboBox2.SelectedIndex = 3;
            TQcomboBox1.SelectedIndexChanged += TQcomboBox1_SelectedIndexChanged;
            YScomboBox2.SelectedIndexChanged += YScomboBox2_SelectedIndexChanged;
            WaitnumericUpDown1 = new NumericUpDown();
            WaitnumericUpDown1.Location = new Point(222, 22);
            WaitnumericUpDown1.Size = new Size(60, 21);
            WaitnumericUpDown1.Maximum = 9999;
            WaitnumericUpDown1.ValueChanged += WaitnumericUpDown1_ValueChanged;
            groupBox6 = group("对话", 6, 78, 520, 62,
                button3 = command("文字样式", 6, 22, 70, button3_Click),
                button4 = command("等待", 80, 22, 50, waitButton_Click),
                label2 = text("帧数", 190, 26),
                WaitnumericUpDown1,
                button5 = command("添加1", 300, 22, 66, setupEvent_Click),
                button6 = command("插入", 370, 22, 66, Insertbutton_Click),
                button2 = command("修改", 440, 22, 66, Editbutton_Click));
            groupBox1.Controls.Add(group("变量", 534, 78, 250, 62,
                ifVarbutton = command("条件", 6, 22, 56, null),
                variablesButton = command("变量", 66, 22, 56, null),
                gotoStory = command("跳转", 126, 22, 56, null),
                checkBox1 = new CheckBox(),
                checkBox2 = new CheckBox()));
            checkBox1.Visible = false;
            checkBox2.Visible = false;
            ifVarbutton.Enabled = false;
            variablesButton.Enabled = false;
            gotoStory.Enabled = false;
            groupBox1.Controls.AddRange(new Control[] { groupBox2, groupBox3, groupBox4, groupBox5, groupBox6 });
            panel2.Dock = DockStyle.Fill;
            panel2.Controls.Add(groupBox1);
            tableLayoutPanel2.Dock = DockStyle.Fill;
            tableLayoutPanel2.ColumnCount = 1;
            tableLayoutPanel2.RowCount = 2;
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 156F));
            tableLayoutPanel2.Controls.Add(panel1, 0, 0);
            tableLayoutPanel2.Controls.Add(panel2, 0, 1);

            // 事件列表及其菜单
            MessageMenuStrip.Items.AddRange(new ToolStripItem[] {
                toolStripMenuItem1 = menu("复制", toolStripMenuItem1_Click),
                toolStripMenuItem2 = menu("剪切", toolStripMenuItem2_Click),
                toolStripMenuItem3 = menu("粘贴", toolStripMenuItem3_Click),
                智能粘贴ToolStripMenuItem = menu("智能粘贴", 智能粘贴ToolStripMenuItem_Click),
                删除ToolStripMenuItem = menu("删除", 删除ToolStripMenuItem_Click),
                toolStripMenuItem6 = menu("插入", toolStripMenuItem6_Click),
                全选ToolStripMenuItem = menu("全选", null),
                writeToolStripMenuItem = menu("写入", null) });
            toolStripMenuItem1.ShortcutKeyDisplayString = "Ctrl+C";
            toolStripMenuItem2.ShortcutKeyDisplayString = "Ctrl+X";
            toolStripMenuItem3.ShortcutKeyDisplayString = "Ctrl+V";
            智能粘贴ToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+Shift+V";
            删除ToolStripMenuItem.ShortcutKeyDisplayString = "Del";
            toolStripMenuItem6.ShortcutKeyDisplayString = "Ins";
            toolStripMenuItem3.Enabled = false;
            全选ToolStripMenuItem.Visible = false;
            writeToolStripMenuItem.Visible = false;
            MessageMenuStrip.Opening += MessageMenuStrip_Opening;
            addCms.Items.AddRange(new ToolStripItem[] {
                addCms_b1 = menu("添加1", null),
                addCms_b2 = menu("添加2", null),
                addCms_b3 = menu("添加3", null) });
            eventListPanel.Dock = DockStyle.Fill;
            eventListPanel.BackColor = Color.White;
            eventListPanel.ContextMenuStrip = MessageMenuStrip;
            eventListPanel.Name = "eventListPanel";
            eventListPanel.PreviewKeyDown += eventListPanel_PreviewKeyDown;
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.RowCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 340F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 0, 0);
            tableLayoutPanel1.Controls.Add(eventListPanel, 1, 0);

            // 工作区：左侧故事树，右侧预览与事件列表
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.FixedPanel = FixedPanel.Panel1;
            splitContainer1.SplitterDistance = 180;
            splitContainer1.Panel1.Controls.Add(tableLayoutPanel3);
            splitContainer1.Panel2.Controls.Add(tableLayoutPanel1);
            splitContainer1.Enter += splitContainer1_Enter;
            splitContainerMain.Dock = DockStyle.Fill;
            splitContainerMain.Controls.Add(splitContainer1);
            toolStripContainer1.Dock = DockStyle.Fill;
            toolStripContainer1.TopToolStripPanel.Controls.Add(toolStrip1);
            toolStripContainer1.BottomToolStripPanel.Controls.Add(statusStrip1);
            toolStripContainer1.ContentPanel.Controls.Add(splitContainerMain);

            // 计时器：自动保存
            timer1.Interval = 300000;
            timer1.Tick += timer1_Tick;
            timer2.Interval = 1000;
            timer3.Interval = 3000;

            // 主窗口
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(1300, 860);
            Controls.Add(toolStripContainer1);
            Controls.Add(menuStrip1);
            MainMenuStrip = menuStrip1;
            Name = "MainForm";
            Text = "彩虹文字游戏制作精灵";
            StartPosition = FormStartPosition.CenterScreen;
            Load += MainForm_Load;
            Resize += MainForm_Resize;
            FormClosing += MainForm_Closing;
            ResumeLayout(false);
            PerformLayout();
        }

        private static ToolStripMenuItem menu(string text, EventHandler click, params ToolStripItem[] items)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text);
            item.DropDownItems.AddRange(items);
            if (click != null)
            {
                item.Click += click;
            }
            return item;
        }

        private static ToolStripMenuItem menu(string text, EventHandler click, Keys keys)
        {
            ToolStripMenuItem item = menu(text, click);
            item.ShortcutKeys = keys;
            return item;
        }

        private static ToolStripButton button(string text, EventHandler click)
        {
            ToolStripButton item = new ToolStripButton(text);
            item.DisplayStyle = ToolStripItemDisplayStyle.Text;
            if (click != null)
            {
                item.Click += click;
            }
            return item;
        }

        private static GroupBox group(string text, int x, int y, int width, int height, params Control[] controls)
        {
            GroupBox box = new GroupBox();
            box.Text = text;
            box.Location = new Point(x, y);
            box.Size = new Size(width, height);
            box.Controls.AddRange(controls);
            return box;
        }

        private static Button command(string text, int x, int y, int width, EventHandler click)
        {
            Button b = new Button();
            b.Text = text;
            b.Location = new Point(x, y);
            b.Size = new Size(width, 26);
            if (click != null)
            {
                b.Click += click;
            }
            return b;
        }

        private static Label text(string caption, int x, int y)
        {
            Label label = new Label();
            label.Text = caption;
            label.AutoSize = true;
            label.Location = new Point(x, y);
            return label;
        }

        private static ComboBox combo(int x, int y, params object[] items)
        {
            ComboBox box = new ComboBox();
            box.DropDownStyle = ComboBoxStyle.DropDownList;
            box.Location = new Point(x, y);
            box.Size = new Size(80, 20);
            box.Items.AddRange(items);
            return box;
        }
    }
}
