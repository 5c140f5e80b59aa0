/*
 * Handles the editor's project lifecycle (creating, opening, saving and closing a project) plus
 * the form's startup, exit and scene layout. Project data lives in save_hash as System, StoryInfos
 * and one page object per page id, mirrored into sys, storyInfos, listPage and the tree view.
 * saveObj writes it to Data\project.avgdata behind the gameCode prefix and an Int32 length, and
 * openTheObj reads that same layout back through avgsfm.project_load_binary.
 * splitContainerMain.Visible marks whether a project is open, and showButtons must run after it
 * changes. Hot keys are closed around dialogs and reactivated afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AVGTOOL.Dialog;
using AVGTOOL.Entity;
using AVGTOOL.Other;
using Message = AVGTOOL.Entity.Message;

namespace AVGTOOL
{
    public partial class MainForm : Form
    {

        /// <summary>
        /// Command-line start: runs the default constructor, takes args[0] as the project file and
        /// sets the flag that MainForm_Load checks. An empty args array throws here.
        /// </summary>
        public MainForm(string[] args) : this()
        {
            openPath = args[0];
            openProject = true;
            this.AcceptButton = button1;
        }
        /// <summary>
        /// Resets the remembered colours to white and lays out the scene. It opens a project passed
        /// on the command line, if any, and only then starts both timers.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            for (int i = 0; i < tempColor.Length; i++)
            {
                tempColor[i] = Color.White;
            }

            this.MinimumSize = new Size(999, 750);//设置窗体的最小尺寸

            TextInput.BackColor = Color.FromArgb(0, 0, 0, 0);

            zoom = true;
            // The group box and picture box are centred only when panel1 is wider; otherwise they
            // keep their designer position.
            if (panel1.Width > groupBox1.Width)
            {
                groupBox1.Left = (panel1.Width - groupBox1.Width) / 2;
            }
            if (panel1.Width > MainpictureBox.Width)
            {
                MainpictureBox.Left = (panel1.Width - MainpictureBox.Width) / 2;
            }

            if (openProject)//是否打开工程
            {
                openTheObj(openPath);
                // Cleared so the command-line path is used only once.
                openPath = "";
            }

            TQcomboBox1.SelectedText = "一般";

            timer2.Start();
            timer1.Start();
        }
      
        private void MainForm_Closing(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 退出菜单按钮单击事件
        /// </summary>
        /// <param name="sender">参数</param>
        /// <param name="e">参数</param>
        private void 退出AVGToolStripMenuItem_Click(object sender, EventArgs e)
        {
            exitEditor();
        }

        /// <summary>
        /// The title-bar close command (also sent by Alt+F4) is routed to exitEditor and not passed
        /// on. The window therefore closes only when exitEditor calls Application.Exit.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)//监听启动消息
        {
            const int WM_SYSCOMMAND = 0x0112;
            const int SC_CLOSE = 0xF060;
            if (m.Msg == WM_SYSCOMMAND && (int)m.WParam == SC_CLOSE)
            {
                exitEditor();
                return;
            }
            base.WndProc(ref m);
        }
        /// <summary>
        /// 退出编辑器
        /// </summary>
        private void exitEditor()
        {
            // Records the window state and the last project for the next start.
            Hashtable setup = new Hashtable();

            // WindowState as int is Normal 0, Minimized 1, Maximized 2; a minimized window is
            // stored as normal.
            int state = (int)WindowState;
            if (state == 1) state = 0;
            setup.Add("MAX", state);
            // ITEM points at the project's avgEditor.avgmaker, or is empty when no project is
            // open, since closeObj sets path to "".
            if (path.Length > 0)
            {
                setup.Add("ITEM", path + "\\avgEditor.avgmaker");
            }
            else
            {
                setup.Add("ITEM", "");
            }
            string iniPath = Application.StartupPath + "\\setup.ini";

            // setup.ini is written only on this branch. With unsaved changes, confirming exits
            // without updating it, and Cancel keeps the editor open.
            if (saved)
            {
                newObjWin.setup_ini(iniPath, setup);
                Application.Exit();
            }
            else
            {

                if (MessageBox.Show("退出将会导致您未保存的内容丢失，是否继续？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
                {
                    Application.Exit();
                }
            }

        }
        /// <summary>
        /// 创建新工程的按钮的单击事件
        /// </summary>
        /// <param name="sender">参数</param>
        /// <param name="e">参数</param>
        private void toolStripNewButton_Click(object sender, EventArgs e)
        {
            newObj();
        }

        /// <summary>
        /// 显示按钮
        /// </summary>
        private void showButtons()
        {
            // Callers set splitContainerMain.Visible before calling. Showing enables every project
            // command and adds a new add-event panel wired to eventPanlClick2. Hiding clears the
            // event, page and panel lists, the selection, the tree and the event list controls,
            // then disables the commands.
            if (splitContainerMain.Visible)
            {
                关闭工程ToolStripMenuItem.Enabled = true;
                保存工程SToolStripMenuItem.Enabled = true;
                游戏发布ToolStripMenuItem.Enabled = true;
                系统设定SToolStripMenuItem.Enabled = true;
                音乐管理MToolStripMenuItem.Enabled = true;
                图像管理PToolStripMenuItem.Enabled = true;
                运行当前章节ToolStripMenuItem.Enabled = true;
                运行游戏ToolStripMenuItem.Enabled = true;
                打开游戏ToolStripMenuItem.Enabled = true;
                更改游戏标题ToolStripMenuItem.Enabled = true;

                toolStripSaveButton.Enabled = true;
                toolStripSystemButton.Enabled = true;
                toolStripMusicButton.Enabled = true;
                toolStripPicturesButton.Enabled = true; ;

                toolStripButton8.Enabled = true;
                toolStripButton1.Enabled = true;
                toolStripButton2.Enabled = true;

                toolStripStartButton.Enabled = true;
                toolStripButton9.Enabled = true;

                toolStripButton8.Enabled = true;

                toolStripButton3.Enabled = true;
                toolStripButton4.Enabled = true;
                toolStripButton5.Enabled = true;
                toolStripButton6.Enabled = true;
                toolStripMenuItem4.Enabled = true;
                查找FToolStripMenuItem.Enabled = true;
                替换HToolStripMenuItem.Enabled = true;
                常用参数设置ToolStripMenuItem.Enabled = true;
                更新游戏脚本ToolStripMenuItem.Enabled = true;
                GameSetup.Enabled = true;
                PCsetup.Enabled = true;
                androidSetup.Enabled = true;

                addEventPanel = new eventPanel(0);
                addEventPanel.MouseDown += new MouseEventHandler(eventPanlClick2);
                eventListPanel.Controls.Add(addEventPanel);
            }
            else
            {
                listEvent.Clear();
                listPage.Clear();
                listPanl.Clear();
                listPanlBool.Clear();
                selectListNum.Clear();
                MaintreeView.Nodes.Clear();
                eventListPanel.Controls.Clear();

                关闭工程ToolStripMenuItem.Enabled = false;
                保存工程SToolStripMenuItem.Enabled = false;
                游戏发布ToolStripMenuItem.Enabled = false;
                系统设定SToolStripMenuItem.Enabled = false;
                音乐管理MToolStripMenuItem.Enabled = false;
                图像管理PToolStripMenuItem.Enabled = false;
                运行当前章节ToolStripMenuItem.Enabled = false;
                运行游戏ToolStripMenuItem.Enabled = false;
                打开游戏ToolStripMenuItem.Enabled = false;
                更改游戏标题ToolStripMenuItem.Enabled = false;

                toolStripSaveButton.Enabled = false;
                toolStripSystemButton.Enabled = false;
                toolStripMusicButton.Enabled = false;
                toolStripPicturesButton.Enabled = false;
                toolStripButton9.Enabled = false;

                toolStripButton8.Enabled = false;

                toolStripButton1.Enabled = false;
                toolStripButton2.Enabled = false;

                toolStripStartButton.Enabled = false;
                toolStripButton3.Enabled = false;
                toolStripButton4.Enabled = false;
                toolStripButton5.Enabled = false;
                toolStripButton6.Enabled = false;
                toolStripMenuItem4.Enabled = false;
                查找FToolStripMenuItem.Enabled = false;
                替换HToolStripMenuItem.Enabled = false;
                常用参数设置ToolStripMenuItem.Enabled = false;
                更新游戏脚本ToolStripMenuItem.Enabled = false;
                GameSetup.Enabled = false;
                PCsetup.Enabled = false;
                androidSetup.Enabled = false;
            }
        }

        /// <summary>
        /// 缩放场景的大小
        /// </summary>
        private void zoomScene()
        {
            // Scales the 800×600 scene to the panel height, sizes the text box to 800×150 at the
            // same scale, and places it by ms.TextPosition. All arithmetic is integer: a panel 700
            // high gives a 933×700 picture box and a 933×175 text box. zoom_proportion is the
            // whole quotient Height / 600, so 700 gives 1 and any height below 600 gives 0.
            if (zoom)
            {
                zoom_proportion = panel1.Size.Height / (600);
                double width = (800 * panel1.Size.Height) / 600;
                double height = (600 * panel1.Size.Height) / 600;
                MainpictureBox.Width = (int)width;
                MainpictureBox.Height = (int)height;
                MainpictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
                MainpictureBox.BackgroundImageLayout = ImageLayout.Zoom;

                double width_2 = (800 * panel1.Size.Height) / 600;
                double height_2 = (150 * panel1.Size.Height) / 600;
                TextInput.Width = (int)width_2;
                TextInput.Height = (int)height_2;
                //显示框的位置以上中下的规则
                if (ms.TextPosition == 0)
                {
                    TextInput.Top = 0;
                }
                else if (ms.TextPosition == 1)
                {
                    TextInput.Top = (MainpictureBox.Height - TextInput.Height) / 2;
                }
                else
                {
                    // Any TextPosition other than 0 or 1 puts the text box at the bottom.
                    TextInput.Top = MainpictureBox.Height - TextInput.Height;
                }
            }
            // The group box is always centred, while the picture box falls back to the left edge
            // when the panel is not wider than it.
            groupBox1.Left = (panel1.Width - groupBox1.Width) / 2;
            if (panel1.Width > MainpictureBox.Width)
            {
                MainpictureBox.Left = (panel1.Width - MainpictureBox.Width) / 2;
            }
            else
            {
                MainpictureBox.Left = 0;
            }

            updateEventListTop();
        }
        /// <summary>
        /// 显示工作区内容
        /// </summary>
        private void showWork()
        {
            // Used after the new-project wizard. The workspace and buttons are shown first, then
            // sys, deploy and storyInfos are loaded from save_hash and the ini. The tree is built
            // with the title as root, chapters below it and pages below those, each StoryNode
            // carrying its id. A skin image that fails to load is ignored and leaves the earlier
            // image in place.
            splitContainerMain.Visible = true;//工作区显示
            showButtons();//菜单按钮显示

            sys = (system)save_hash.loadObject("System");

            try
            {
                nameImage = load_image(path + "\\Graphics\\System\\" + sys.NameSkins);
                messageImage = load_image(path + "\\Graphics\\System\\" + sys.MessageSkins);
            }
            catch
            {
            }
            deploy = newObjWin.loadINI();
            storyInfos = (StoryInfos)save_hash.loadObject("StoryInfos");
            TreeNode mainTreeNode = new TreeNode(deploy[2]);//创建树控件根节点
            for (int i = 0; i < storyInfos.List.Count; i++)
            {
                StoryNode storytNode = new StoryNode((string)storyInfos.List[i]["name"], (int)storyInfos.List[i]["id"]);//创建树控件次级节点
                mainTreeNode.Nodes.Add(storytNode);

                List<Hashtable> pageList = (List<Hashtable>)storyInfos.List[i]["pageList"];
                for (int j = 0; j < pageList.Count; j++)
                {
                    StoryNode pageNode = new StoryNode((string)pageList[j]["name"], (int)pageList[j]["id"]);//创建树控件次级节点
                    storytNode.Nodes.Add(pageNode);
                }

            }
            try
            {
                nameImage = load_image(path + "\\Graphics\\System\\" + sys.NameSkins);
                messageImage = load_image(path + "\\Graphics\\System\\" + sys.MessageSkins);
            }
            catch
            {
            }
            MaintreeView.Nodes.Add(mainTreeNode);
            this.MaintreeView.ExpandAll();//树控件完全展开
        }
        /// <summary>
        /// Page objects indexed by page id; openTheObj fills gaps between ids with empty pages.
        /// </summary>
        internal List<page> ListPage
        {
            get { return listPage; }
            set { listPage = value; }
        }
        public List<Message> ListEvent
        {
            get { return listEvent; }
            set { listEvent = value; }
        }
        /// <summary>
        /// Six project message strings. writeBinary writes one entry per element, so the array
        /// length sets how many entries GameData.d holds.
        /// </summary>
        public string[] projectMsg = new string[] { "", "", "", "", "", "" };

        bool saved = true;//工程保存状态

        /// <summary>
        /// Indexed by page id: listPage[id] is the page with that id in storyInfos, and
        /// writeBinary, saveObj and openTheObj all rely on this.
        /// </summary>
        public List<page> listPage = new List<page>();
        private Color colorEvent1 = Color.FromArgb(210, 210, 210);
        private Color colorEvent2 = Color.FromArgb(246, 246, 246);
        private Color colorEvent3 = Color.FromArgb(120, 255, 147, 95);
        /// <summary>
        /// The message currently shown in the scene; zoomScene reads its TextPosition.
        /// </summary>
        private Message ms = new Message();
        private List<Message> listEvent = new List<Message>();
        private List<eventPanel> listPanl = new List<eventPanel>();
        private List<bool> listPanlBool = new List<bool>();
        private List<int> selectListNum = new List<int>();
        private eventPanel addEventPanel = new eventPanel(0);
        /// <summary>
        /// Copied events, cleared whenever a project is created, opened or closed.
        /// </summary>
        private List<Message> clipboardEvents = new List<Message>();
        /// <summary>
        /// Three image slots each, set to null together when a project is replaced.
        /// </summary>
        private Image[] FigureImage = new Image[3];
        private Image[] mBackImages = new Image[3];
        /// <summary>
        /// Project file given on the command line, used and cleared in MainForm_Load.
        /// </summary>
        private string openPath = "";
        private Color colorEventAdd = Color.FromArgb(255, 180, 180, 180);
        public List<nameOften> nameMemOften = new List<nameOften>();

        /// <summary>
        /// 新工程
        /// </summary>
        public void newObj()
        {
            // With no project open, newObj goes straight to the wizard. With one open, it asks
            // first, calls closeObj, and stops if that close was cancelled. On success the first
            // page "第1段" is added to the emptied listPage at index 0, the view is laid out, and
            // the remembered colours and frequent names are reset. A cancelled prompt or wizard
            // only reactivates hot keys and returns.
            closeHotKey();//关闭快捷键

            clipboardEvents.Clear();//缓存剪切

            if (!splitContainerMain.Visible)
            {

                newObjWin wizard = new newObjWin(this);
                wizard.ShowDialog();//弹出新建向导窗口

                if (wizard.SetupObj())//如果工程创建成功
                {
                    showWork();//显示工作区

                    page p = new page();
                    p.Name = "第1段";
                    listPage.Add(p);
                    zoomScene();
                    selectNode();

                    sys = (system)save_hash.loadObject("System");

                    for (int i = 0; i < tempColor.Length; i++)
                    {
                        tempColor[i] = Color.White;
                    }

                    nameMemOften.Clear();
                }
                else
                {
                    activatingHotKey();
                    return;
                }

            }
            else
            {
                if (MessageBox.Show("您已经开启一个工程，新建将会丢失未保存的数据", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
                {
                    closeObj();
                    if (splitContainerMain.Visible)//关闭工程被取消
                    {
                        activatingHotKey();
                        return;
                    }
                    splitContainerMain.Visible = false;//关闭工作区

                    newObjWin wizard = new newObjWin(this);
                    wizard.ShowDialog();//弹出新建向导窗口

                    if (wizard.SetupObj())//如果工程创建成功
                    {
                        ms = new Message();

                        for (int i = 0; i < 3; i++)
                        {
                            FigureImage[i] = null;
                            mBackImages[i] = null;
                        }

                        page p = new page();
                        p.Name = "第1段";
                        listPage.Add(p);

                        sys = (system)save_hash.loadObject("System");
                        MainpictureBox.Refresh();//刷新主显示
                        showWork();

                        zoomScene();
                        selectNode();

                        for (int i = 0; i < tempColor.Length; i++)
                        {
                            tempColor[i] = Color.White;
                        }
                        nameMemOften.Clear();
                    }
                    else
                    {
                        activatingHotKey();
                        return;
                    }
                }
                else
                {
                    activatingHotKey();
                    return;
                }


            }


            // Reached only after a successful wizard: starts a fresh message, resets the saved
            // state and updates the title.
            ms = new Message();//初始化消息数据
            saved = true;
            titleNameChange(saved);//标题更改

            activatingHotKey();//开启快捷键
        }

        /// <summary>
        /// 关闭工程
        /// </summary>
        public void closeObj()
        {
            // Cancelling this prompt returns with everything untouched, and newObj detects that
            // through the workspace still being visible. Otherwise lists, tree and skin images are
            // cleared, the UI is disabled through showButtons, path becomes empty and the state
            // counts as saved.
            if (!saved)
            {
                if (MessageBox.Show("关闭工程将会导致您未保存的内容丢失，是否继续？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) != DialogResult.OK)
                {
                    return;
                }
            }

            clipboardEvents.Clear();

            MaintreeView.Nodes.Clear();//清空树控件

            listEvent.Clear();//清空输出列表
            listPage.Clear();
            listPanl.Clear();
            listPanlBool.Clear();
            eventListPanel.Controls.Clear();

            splitContainerMain.Visible = false;//关闭工作区
            showButtons();//展示按钮


            nameImage = null;//清除背景
            messageImage = null;//清除背景

            this.Text = "彩虹文字游戏制作精灵";

            path = "";

            saved = true;//保存状态
        }
        /// <summary>
        /// 关闭工程
        /// </summary>
        /// <param name="sender">参数</param>
        /// <param name="e">参数</param>
        private void 关闭工程ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            closeObj();
        }


        /// <summary>
        /// 保存工程文件
        /// </summary>
        private void saveObj()
        {
            // Writes only when the project is free, owned or find_vip() succeeds. Otherwise
            // saveObj returns without a message and nothing is written, including when startGame
            // and startStory call it.
            if (!bFreeProject && !bOwnProject && !find_vip())//寻找注册信息
            {
                return;
            }

            try
            {

                // Each page is stored under "page" + id, the key openTheObj reads back. Only pages
                // listed in some chapter are stored.
                save_hash.saveObject("System", sys);
                save_hash.saveObject("StoryInfos", storyInfos);

                for (int i = 0; i < storyInfos.List.Count; i++)
                {
                    List<Hashtable> pageList = (List<Hashtable>)storyInfos.List[i]["pageList"];
                    for (int j = 0; j < pageList.Count; j++)
                    {
                        save_hash.saveObject("page" + (int)pageList[j]["id"], listPage[(int)pageList[j]["id"]]);
                    }
                }

                // Same framing as GameData.d: gameCode prefix, Int32 length, then the serialized
                // save_hash. The buffer is sized with iProjectInfoSize but filled at
                // gameCode.Length offsets, so the two must be equal.
                byte[] a = newObjWin.GetBinaryFormatData(save_hash);
                byte[] lenightarr = BitConverter.GetBytes(a.Length);
                byte[] arrtemp = new byte[iProjectInfoSize + lenightarr.Length + a.Length];
                gameCode.CopyTo(arrtemp, 0);
                lenightarr.CopyTo(arrtemp, gameCode.Length);
                a.CopyTo(arrtemp, gameCode.Length + lenightarr.Length);

                int iret = avgsfm.project_save_binary(arrtemp, retunGame);

                // A nonzero result stops before anything is written, so the project file, deploy
                // data and saved flag stay unchanged.
                if (iret != 0)
                {
                    MessageBox.Show("工程文件写入失败，可能是由于免费激活失败或工程数据损坏。", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // gameCode takes the prefix back from the buffer, then the buffer replaces
                // Data\project.avgdata in full.
                Array.Copy(arrtemp, 0, gameCode, 0, gameCode.Length);

                FileStream fs1 = new FileStream(path + "\\Data\\project.avgdata", FileMode.Create);
                BinaryWriter w = new BinaryWriter(fs1);
                w.Write(arrtemp);
                w.Close();
                fs1.Close();
            }
            catch
            {
                MessageBox.Show("工程文件写入失败，可能是由于免费激活失败或工程数据损坏。", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Editor preferences go to a separate deploy.avgdata, which openTheObj reads back
            // after the script check.
            deploy dep = new deploy();
            dep.AddNum = addChooseNum;
            dep.LongColor = tempColor;
            dep.List = nameMemOften;
            newObjWin.saveEntity(path + "\\Data\\deploy.avgdata", dep);

            saved = true;
            titleNameChange(saved);

            //保存时也保存交互配置文件

            toolStripStatusLabel1.Text = "彩虹文字游戏制作精灵 - 字数统计：" + countStory() + "字     已保存";
            timer3.Start();
        }

        private int countStory()
        {
            // Counts UTF-16 characters of every message's name and text across all of listPage,
            // including placeholder pages. One message named "Ann" saying "Hi" gives 5.
            int sum = 0;
            foreach (page p in listPage)
            {
                foreach (Message message in p.List)
                {
                    sum = sum + message.Name.Length;
                    sum = sum + message.sgText.Length;
                }
            }
            return sum;
        }
        private void toolStripSaveButton_Click(object sender, EventArgs e)
        {
            saveObj();
        }
        /// <summary>
        /// 保存工程
        /// </summary>
        /// <param name="sender">参数</param>
        /// <param name="e">参数</param>
        private void 保存工程SToolStripMenuItem_Click(object sender, EventArgs e)
        {
            saveObj();
        }

        /// <summary>
        /// 寻找所有段落中最大的编号
        /// </summary>
        private int maxPageId()
        {
            // Returns the largest page id in storyInfos, or 0 when there are no pages, so an empty
            // project and one whose only page has id 0 give the same result.
            int maxid = 0;
            for (int i = 0; i < storyInfos.List.Count; i++)
            {
                List<Hashtable> pageList = (List<Hashtable>)storyInfos.List[i]["pageList"];
                for (int j = 0; j < pageList.Count; j++)
                {
                    if ((int)pageList[j]["id"] >= maxid)
                    {
                        maxid = (int)pageList[j]["id"];
                    }
                }
            }
            return maxid;
        }

        /// <summary>
        /// 打开工程
        /// </summary>
        /// <param name="fileName">工程文件名</param>
        private void openTheObj(string fileName)
        {
            // The reset steps swallow their own errors. After the reset, the project folder is
            // taken from the file path and Data\project.avgdata is checked with
            // project_load_binary. save_hash is then deserialized and sys, storyInfos, listPage
            // and the tree are rebuilt. A failure in that part shows one message, and the script
            // and deploy section further down still runs with whatever path holds.
            try
            {
                listEvent.Clear();//清空输出列表
                listPage.Clear();
                listPanl.Clear();
                listPanlBool.Clear();
                selectListNum.Clear();
                MaintreeView.Nodes.Clear();//清空树控件
                eventListPanel.Controls.Clear();

                ms = new Message();
                for (int i = 0; i < 3; i++)
                {
                    FigureImage[i] = null;
                    mBackImages[i] = null;
                }
                MainpictureBox.Refresh();//刷新主显示
            }
            catch
            {
            }

            try
            {
                // The folder is everything before the last \ or /; a name without either makes
                // Substring(0, -1) throw into the catch below.
                path = fileName.Substring(0, fileName.LastIndexOfAny(new char[] { '\\', '/' }));
                FileStream fs = new FileStream(path + "\\Data\\project.avgdata", FileMode.Open);
                BinaryReader r = new BinaryReader(fs);
                byte[] temparr = new byte[fs.Length];
                // Reads the whole file with a single Read call into a buffer of its length.
                fs.Read(temparr, 0, temparr.Length);

                fs.Close();
                r.Close();


                int iret = avgsfm.project_load_binary(temparr, temparr.Length, retunGame);

                // A nonzero result returns at once, skipping the script and deploy section as
                // well.
                if (iret != 0)
                {
                    MessageBox.Show("免费版未成功激活，或数据文件损坏。", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // The first gameCode.Length bytes are the project prefix, and both ownership flags
                // are read from it.
                Array.Copy(temparr, 0, gameCode, 0, gameCode.Length);

                bOwnProject = avgsfm.project_is_own(gameCode);//是否注册版本
                bFreeProject = avgsfm.project_is_free(gameCode);//是否免费版本

                // Skips the prefix and the 4-byte length field and takes the rest as the
                // serialized save_hash. With iProjectInfoSize 256, a 5000-byte file leaves 5000 −
                // 256 − 4 = 4740 bytes.
                byte[] arr = new byte[temparr.Length - iProjectInfoSize - 4];

                for (int i = 0; i < arr.Length; i++)
                {
                    arr[i] = temparr[iProjectInfoSize + 4 + i];
                }


                save_hash = (saveHash)newObjWin.RetrieveObject(arr);



                sys = (system)save_hash.loadObject("System");
                storyInfos = (StoryInfos)save_hash.loadObject("StoryInfos");
                deploy = newObjWin.loadINI();

                TreeNode mainTreeNode = new TreeNode(deploy[2]);//创建树控件根节点
                for (int i = 0; i < storyInfos.List.Count; i++)
                {
                    StoryNode storytNode = new StoryNode((string)storyInfos.List[i]["name"], (int)storyInfos.List[i]["id"]);//创建树控件次级节点
                    mainTreeNode.Nodes.Add(storytNode);

                    List<Hashtable> pageList = (List<Hashtable>)storyInfos.List[i]["pageList"];
                    for (int j = 0; j < pageList.Count; j++)
                    {
                        StoryNode pageNode = new StoryNode((string)pageList[j]["name"], (int)pageList[j]["id"]);//创建树控件次级节点
                        storytNode.Nodes.Add(pageNode);
                    }

                }

                // Creates placeholder pages for ids 0 to maxPageId() so every stored page can go
                // to listPage[id]. Ids {0, 3} give four entries, and 1 and 2 stay as empty new
                // pages.
                for (int i = 0; i <= maxPageId(); i++)
                {
                    listPage.Add(new page());
                }

                for (int i = 0; i < storyInfos.List.Count; i++)
                {
                    List<Hashtable> pageList = (List<Hashtable>)storyInfos.List[i]["pageList"];
                    for (int j = 0; j < pageList.Count; j++)
                    {
                        listPage[(int)pageList[j]["id"]] = (page)save_hash.loadObject("page" + (int)pageList[j]["id"]);
                    }

                }

                MaintreeView.Nodes.Add(mainTreeNode);
                this.MaintreeView.ExpandAll();//树控件完全展开

                splitContainerMain.Visible = true;//工作区显示
                showButtons();//菜单按钮显示
                try
                {
                    nameImage = load_image(path + "\\Graphics\\System\\" + sys.NameSkins);
                    messageImage = load_image(path + "\\Graphics\\System\\" + sys.MessageSkins);
                }
                catch
                {
                }
                zoomScene();
                selectNode();

                saved = true;
                titleNameChange(saved);

                // For an unlicensed project only the save button is disabled here; saveObj applies
                // the same test and refuses to write.
                if (!bFreeProject && !bOwnProject && !find_vip())//未注册版本
                {
                    toolStripSaveButton.Enabled = false;
                }

            }
            catch
            {
                MessageBox.Show("免费版未成功激活，或数据文件损坏。", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            //判断交互文件是否存在，不存在则创建，存在则判断文件是否需要依照交互文件的数据更新。
            try
            {
                // Scripts.infs holds the script version on its first line. A missing file, or a
                // version lower than versionNum, copies the runtime files and stores versionNum.
                // An empty file reads as 0, and a non-numeric line throws into the catch below.
                string infsPath = path + "\\Data\\Scripts.infs";
                if (File.Exists(infsPath))
                {
                    StreamReader sr = new StreamReader(infsPath);
                    string scriptVersion = sr.ReadLine();
                    sr.Close();
                    if (Convert.ToInt32(scriptVersion) < Convert.ToInt32(versionNum))
                    {//更新资源
                        copyScripts();
                        StreamWriter sw = new StreamWriter(infsPath);
                        sw.Write(versionNum);
                        sw.Close();
                    }
                }
                else
                {
                    copyScripts();
                    StreamWriter sw = new StreamWriter(infsPath);
                    sw.Write(versionNum);
                    sw.Close();
                }
                // Restores the preferences saved by saveObj. An addChooseNum outside 1 to 3 shows
                // an error and leaves button5's text as it was, but the value is still kept.
                if (File.Exists(path + "\\Data\\deploy.avgdata"))//判断配置文件是否存在
                {
                    deploy dep = (deploy)newObjWin.loadEntity(path + "\\Data\\deploy.avgdata");
                    tempColor = dep.LongColor;
                    nameMemOften = dep.List;
                    addChooseNum = dep.AddNum;
                    switch (addChooseNum)//加载添加方式
                    {
                        case 1:
                            button5.Text = "添加1";
                            break;
                        case 2:
                            button5.Text = "添加2";
                            break;
                        case 3:
                            button5.Text = "添加3";
                            break;
                        default:
                            MessageBox.Show("不能识别的添加编号", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                    }
                }
            }
            catch
            {
                MessageBox.Show("游戏脚本更新失败，或配置文件损坏。", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }
        /// <summary>
        /// 复制脚本文件到指定目录
        /// </summary>
        private void copyScripts()
        {
            // Copies four runtime files from the editor's Data folder into the project root,
            // keeping each file name, taken as the part after the last backslash.
            string mapath = Application.StartupPath + "\\Data\\AvgMain.avgdata";
            string eapath = Application.StartupPath + "\\Data\\AvgExtra.avgdata";
            string dmapath = Application.StartupPath + "\\Data\\Rge100Ex.dll";
            string dmapath2 = Application.StartupPath + "\\Data\\x6rsfm.dll";
            string[] path1 = mapath.Split('\\');
            string[] path2 = eapath.Split('\\');
            string[] path3 = dmapath.Split('\\');
            string[] path4 = dmapath2.Split('\\');
            string filename1 = path1[path1.Length - 1];
            string filename2 = path2[path2.Length - 1];
            string filename3 = path3[path3.Length - 1];
            string filename4 = path4[path4.Length - 1];
            newObjWin.CopyFile(mapath, path + "\\" + filename1, 1024);
            newObjWin.CopyFile(eapath, path + "\\" + filename2, 1024);
            newObjWin.CopyFile(dmapath, path + "\\" + filename3, 1024);
            newObjWin.CopyFile(dmapath2, path + "\\" + filename4, 1024);

        }
        /// <summary>
        /// 打开工程
        /// </summary>
        private void openObj()
        {
            // With a project open, openObj asks first, then hides the workspace, clears the bitmap
            // cache and clipboard, clears the lists through showButtons, and calls itself. The
            // nested call finds the workspace hidden and shows the file dialog. The prompt does
            // not look at saved, and cancelling the file dialog after confirming leaves the
            // workspace closed. Hot keys are reactivated once per call level.
            closeHotKey();//关闭快捷键

            if (splitContainerMain.Visible)
            {
                if (MessageBox.Show("打开将会导致未保存的内容丢失，是否继续？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK)
                {
                    splitContainerMain.Visible = false;//关闭工作区
                    bitmapHash.Clear();
                    clipboardEvents.Clear();
                    showButtons();
                    openObj();
                }
            }
            else
            {
                OpenFileDialog op = new OpenFileDialog();
                op.Filter = "(彩虹AVG工程文件)*.avgmaker|*.avgmaker";
                if (op.ShowDialog() == DialogResult.OK)
                {
                    openTheObj(op.FileName);
                }
            }

            activatingHotKey();//开启快捷键
        }
        private void toolStripOpenButton_Click(object sender, EventArgs e)
        {
            openObj();
        }
        private void 打开工程OToolStripMenuItem_Click(object sender, EventArgs e)
        {
            openObj();
        }

        private void 新建工程NToolStripMenuItem_Click(object sender, EventArgs e)
        {
            newObj();
        }
        private void toolStripPicturesButton_Click(object sender, EventArgs e)
        {
            picturesSet();
        }

        private void 游戏发布ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shows GameOutPut modally, owned by this form.
            GameOutPut go = new GameOutPut(this);
            go.Owner = this;
            go.ShowDialog();
        }
    }
}
