/*
 * Declares the control fields, editing state and construction of a Windows Forms window built from
 * menus, toolbars, a tree view, a picture box, an event list, context menus and three timers. The
 * constructor first creates the non-visual state (sys, the page index and an empty StoryInfos),
 * then builds the controls with InitializeComponent, then calls buildingTree, so each step can
 * rely on what the earlier one made. Three kernel32 imports expose native process creation,
 * waiting on a handle and reading an exit code. Dispose releases the designer component container
 * before the base form tears down its controls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using AVGTOOL.Entity;
using AVGTOOL.html.form;
using System.Diagnostics.CodeAnalysis;
using AVGTOOL.net66rpg.Music;
using Libwhisper.Interchange;
using AVGTOOL.message;
using static AVGTOOL.message.MessageCommom;


namespace AVGTOOL
{
    [SuppressMessage("ReSharper", "LocalizableElement")]
    public partial class MainForm : Form
    {
        /// <summary>
        /// Designer container for components that are not child controls; it can still be null when
        /// Dispose runs, which is why Dispose tests it before use.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ToolStripMenuItem addCms_b1;
        private ToolStripMenuItem addCms_b2;
        private ToolStripMenuItem addCms_b3;
        private ToolStripContainer toolStripContainer1;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem 文件FToolStripMenuItem;
        private ToolStripMenuItem 新建工程NToolStripMenuItem;
        private ToolStripMenuItem 打开工程OToolStripMenuItem;
        private ToolStripMenuItem 关闭工程ToolStripMenuItem;
        private ToolStripMenuItem 保存工程SToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem 退出AVGToolStripMenuItem;
        private ToolStripMenuItem 游戏发布ToolStripMenuItem;
        private ToolStripMenuItem 撤销ToolStripMenuItem;
    
        private ToolStripMenuItem 工具TToolStripMenuItem;
        private ToolStripMenuItem 系统设定SToolStripMenuItem;
        private ToolStripMenuItem 音乐管理MToolStripMenuItem;
        private ToolStripMenuItem 图像管理PToolStripMenuItem;
        private ToolStripMenuItem 游戏GToolStripMenuItem;
        private ToolStripMenuItem 运行当前章节ToolStripMenuItem;
        private ToolStripMenuItem 运行游戏ToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem 打开游戏ToolStripMenuItem;
        private ToolStripMenuItem 关于ToolStripMenuItem;
        private ToolStripMenuItem 目录ToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem 版本信息ToolStripMenuItem;
        private ToolStripMenuItem 关于66RPGToolStripMenuItem;
        private ToolStrip toolStrip1;
        private ToolStripButton toolStripNewButton;
        private ToolStripButton toolStripOpenButton;
        private ToolStripButton toolStripSaveButton;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton toolStripSystemButton;
        private ToolStripButton toolStripMusicButton;
        private ToolStripButton toolStripPicturesButton;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripButton toolStripStartButton;
        /// <summary>
        /// Public, unlike most fields here, so code outside this form can reach this panel
        /// directly; despite its name its type is Panel, not SplitContainer.
        /// </summary>
        public Panel splitContainerMain;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private Panel panel1;
        private PictureBox MainpictureBox;
        private ToolStripButton toolStripButton1;
        private ToolStripButton toolStripButton2;
        private ToolStripSeparator toolStripSeparator6;
        private Label TextInput;
        private ImageList imageList1;
        private eventList eventListPanel;
        private ContextMenuStrip MessageMenuStrip;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem toolStripMenuItem2;
        private ToolStripMenuItem toolStripMenuItem3;
        private ToolStripMenuItem 删除ToolStripMenuItem;
        private TreeView MaintreeView;
        private ToolStripMenuItem 更改游戏标题ToolStripMenuItem;
        private ContextMenuStrip TreeMenuStrip;
        private ToolStripMenuItem 新建;
        private ToolStripMenuItem 删除;
        private ToolStripMenuItem 编辑ToolStripMenuItem;
        private Panel panel2;
        private GroupBox groupBox1;
        private Button ifVarbutton;
        private Button variablesButton;
        private Button gotoStory;
        private GroupBox groupBox4;
        private Button SEbutton;
        private Button BGMbutton;
        private CheckBox zdBox;
        private GroupBox groupBox3;
        private Button backPic1;
        private Button backPic2;
        private Button backPic3;
        private GroupBox groupBox2;
        private Button lihui1;
        private Button lihui2;
        private Button button1;
        private GroupBox groupBox6;
        private Button button3;
        private Button button2;
        private SplitContainer splitContainer1;
        private ToolStripButton toolStripButton3;
        private ToolStripButton toolStripButton4;
        private ToolStripButton toolStripButton5;
        private ToolStripButton toolStripButton6;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripMenuItem toolStripMenuItem4;
        private ToolStripMenuItem toolStripMenuItem5;
        private ToolStripMenuItem 查找FToolStripMenuItem;
        private ToolStripMenuItem 替换HToolStripMenuItem;
        private ToolStripMenuItem toolStripMenuItem6;
        private ToolTip toolTip1;
        private TableLayoutPanel tableLayoutPanel3;
        private Label label1;
        /// <summary>
        /// With System.Windows.Forms imported and no other Timer namespace, this is the Forms
        /// timer, whose Tick is raised on the UI thread, so its handlers can touch controls without
        /// Invoke.
        /// </summary>
        private Timer timer1;
        private ContextMenuStrip deskMouseMenu;
        private ToolStripMenuItem hotToolStripMenuItem;
        private ToolStripMenuItem 立绘1ToolStripMenuItem;
        private ToolStripMenuItem 立绘2ToolStripMenuItem;
        private ToolStripMenuItem 立绘3ToolStripMenuItem;
        private ToolStripMenuItem 背景图1ToolStripMenuItem;
        private ToolStripMenuItem 背景图2ToolStripMenuItem;
        private ToolStripMenuItem 背景图3ToolStripMenuItem;
        private ToolStripMenuItem 对话框ToolStripMenuItem;
        private ToolStripMenuItem 上ToolStripMenuItem;
        private ToolStripMenuItem 下ToolStripMenuItem;
        private ToolStripMenuItem 添加ToolStripMenuItem;
        private ToolStripMenuItem 对话框2ToolStripMenuItem;
        /// <summary>
        /// This separator and the button below are public, so other classes can show, hide or
        /// re-wire them on this form's toolbar.
        /// </summary>
        public ToolStripSeparator toolStripSeparator7;
        public ToolStripButton toolStripButton7;
        private Timer timer2;
        private ToolStripSeparator toolStripSeparator9;
        private Button button4;
        private NumericUpDown WaitnumericUpDown1;
        private Label label2;
        private ComboBox TQcomboBox1;
        private Label label3;
        private Label label4;
        private CheckBox checkBox2;
        private CheckBox checkBox1;
        private GroupBox groupBox5;
        private ComboBox YScomboBox2;
        private ToolStripMenuItem writeToolStripMenuItem;
        private ToolStripMenuItem 全选ToolStripMenuItem;
        private Timer timer3;
        private ToolStripMenuItem 立绘设置ToolStripMenuItem;
        private ToolStripMenuItem 继承立绘ToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator10;
        private ToolStripMenuItem 立绘半透明ToolStripMenuItem;
        private ToolStripMenuItem 立绘镜像ToolStripMenuItem;
        private ToolStripMenuItem 立绘淡入淡出ToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator11;
        private ToolStripMenuItem 移动至左边ToolStripMenuItem1;
        private ToolStripMenuItem 移动至中间ToolStripMenuItem;
        private ToolStripMenuItem textToolStripMenuItem;
        private ToolStripMenuItem 删除立绘ToolStripMenuItem;
        private ToolStripMenuItem 智能粘贴ToolStripMenuItem;
        private ToolStripMenuItem 测试ToolStripMenuItem;
        private ToolStripButton toolStripButton8;
        private Button button6;
        private Button button5;
        private ContextMenuStrip addCms;
        private ToolStripSeparator toolStripSeparator12;
        private ToolStripMenuItem 常用参数设置ToolStripMenuItem;
        private ToolStripMenuItem 更新游戏脚本ToolStripMenuItem;
        private ToolStripSplitButton GameSetup;
        private ToolStripMenuItem PCsetup;
        private ToolStripMenuItem androidSetup;
        private ToolStripMenuItem PSVSetup;
        private ToolStripMenuItem falshOut;
        private ToolStripButton toolStripButton9;
        /// <summary>
        /// Registry subkey path, with two value names below it; as const strings they are fixed at
        /// compile time and carry no hive, so whichever root key opens them decides where they
        /// live.
        /// </summary>
        private const string REGISTRY_ADDRESS = "software\\CALRANOR\\AvgMaker";
        private const string REGISTRY_KEYNAME_FREE = "CertFree";
        private const string REGISTRY_KEYNAME_VIP = "CertVip";
        /// <summary>
        /// Created in the constructor before InitializeComponent, so it is already non-null once
        /// the controls exist.
        /// </summary>
        private system sys;
        /// <summary>
        /// 当前章节号
        /// </summary>
        private int choosePage;
        /// <summary>
        /// 两个立绘的缩放情况
        /// </summary>
        private bool zoom = false;
        private double zoom_proportion = 0.1;
        /// <summary>
        /// 文本框背景图
        /// </summary>
        private Image messageImage;
        /// <summary>
        /// 姓名框背景图
        /// </summary>
        private Image nameImage;
        /// <summary>
        /// 游戏脚本
        /// </summary>
        public StoryInfos storyInfos;
        /// <summary>
        /// 启动时是否打开命令行给出的工程
        /// </summary>
        private bool openProject = false;
        /// <summary>
        /// Field initializers run before the constructor body, so this board exists even before sys
        /// and storyInfos are assigned.
        /// </summary>
        private EventmusicBoard mb = new EventmusicBoard();

        /// <summary>
        /// 是否清空message
        /// </summary>
        public bool clearMessage = true;

        /// <summary>
        /// 是否搜索替换中
        /// </summary>
        private bool seekIng = false;

        /// <summary>
        /// Starts as null, so any code that reads it must allow for no node having been stored yet.
        /// </summary>
        private TreeNode SaveNode = null;

        //0 表示无标注 1 表示图片预览 2 表示变量预览
        private int deskType = 0;

        private bool weatherChange = false;//改变游戏时天气是否改变



        /// <summary>
        /// Order matters: state first, then controls, then the tree, so nothing here reads a
        /// control or a field before it has been created.
        /// </summary>
        public MainForm()
        {
           
            // Creating sys and storyInfos before InitializeComponent means any handler fired while
            // the designer sets control properties already sees non-null objects instead of
            // throwing NullReferenceException.
            this.sys = new system();
            // Assigned explicitly even though an int field already defaults to 0, making the
            // starting page index visible at construction.
            choosePage = 0;
            storyInfos = new StoryInfos();
            // Creates and lays out every designer control; any statement that touches a control
            // must come after this call.
            InitializeComponent();
            // Runs last, after InitializeComponent, so any designer-created control it uses
            // already exists.
            buildingTree();
        }
        /// <summary>
        /// With CharSet.Ansi and no exact-spelling flag, the runtime binds to CreateProcessA and
        /// marshals each StringBuilder as a writable ANSI buffer, which matters because
        /// CreateProcess may modify the command-line buffer; the two ref structs are filled in by
        /// the call, and PROCESS_INFORMATION receives the new process and thread handles.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Ansi)]
        public static extern bool CreateProcess(
    StringBuilder lpApplicationName, // name of executable module
    StringBuilder lpCommandLine, // command line string
    SECURITY_ATTRIBUTES lpProcessAttributes, // SD
    SECURITY_ATTRIBUTES lpThreadAttributes, // SD
    bool bInheritHandles, // handle inheritance option
    int dwCreationFlags, // creation flags
    StringBuilder lpEnvironment, // new environment block
    StringBuilder lpCurrentDirectory, // current directory name
    ref   STARTUPINFO lpStartupInfo, // startup information
    ref   PROCESS_INFORMATION lpProcessInformation // process information
);
        /// <summary>
        /// Blocks the calling thread until the handle is signalled or dwMilliseconds elapse; the
        /// parameter is uint so the Win32 INFINITE value 0xFFFFFFFF fits, and on the UI thread a
        /// long wait freezes the window.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Ansi)]
        public static extern int WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds);
        /// <summary>
        /// Writes the process exit code into lpExitCode and returns false on failure; while the
        /// process is still running, Win32 reports STILL_ACTIVE (259) rather than a real exit code.
        /// </summary>
        [DllImport("Kernel32.dll")]
        private static extern bool GetExitCodeProcess(IntPtr hProcess, ref uint lpExitCode);


        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // disposing is false on the finalizer path, where other managed objects may already be
            // finalized, so the container is only touched on an explicit Dispose.
            if (disposing && (components != null))
            {
                // Releases every component registered in the container in one call, without
                // listing them individually.
                components.Dispose();
            }
            // Always called, whichever branch ran above, so the base Form still releases its
            // window handle and child controls.
            base.Dispose(disposing);
        }
    }
}
