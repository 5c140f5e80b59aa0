using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using AVGTOOL.Entity;


namespace AVGTOOL.Dialog
{
	/// <summary>
	/// 新建工程加载窗口
	/// </summary>
	public class load_simple : System.Windows.Forms.Form
	{
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ProgressBar progressBar1;
        private MainForm form;
        private string projectDir;
        private string titleText;
        private bool[] RTP;
        private int uiSelect;

        #region 组件设计程序生成的代码
        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #endregion
    
        /// <summary>
        /// 初始化窗体中屏幕显示的控件
        /// </summary>
        private void InitializeComponent()
        {
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(8, 12);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(179, 23);
            this.progressBar1.TabIndex = 1;
            // 
            // load_simple
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(195, 40);
            this.ControlBox = false;
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "load_simple";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "正在为您创建新的工程，请稍候";
            this.Activated += new System.EventHandler(this.load_simple_Activated);
            this.Load += new System.EventHandler(this.load_simple_Load);
            this.Shown += new System.EventHandler(this.load_simple_Shown);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public load_simple(MainForm f, string dir, string title ,bool[] rtp,int selectUi)
        {
            //
            // Windows 窗体设计器支持的必需
            //
            InitializeComponent();
            this.form = f;
            this.projectDir = dir;
            this.titleText = title;
            this.RTP = rtp;
            this.uiSelect = selectUi;
        }

        /// <summary>
        /// 窗口显示位置
        /// </summary>
        private void load_simple_Load(object sender, EventArgs e)
        {
            this.Left = form.Left + ( form.Width - this.Width ) / 2;
            this.Top = form.Top + ( form.Height - this.Height ) / 2;
        }

        /// <summary>
        /// 新建工程开始时的动作，每10%提升进度条
        /// </summary>
        private void newobj()
        {
            string address = projectDir;
            // 创建目录
            System.IO.Directory.CreateDirectory( address );
            System.IO.Directory.CreateDirectory(address + @"\Data");	// 创建Data目录
            System.IO.Directory.CreateDirectory( address + @"\Save" );   // 创建Save目录
            System.IO.Directory.CreateDirectory(address + @"\Graphics");	// 创建Graphics目录
            System.IO.Directory.CreateDirectory(address + @"\Graphics\Figure");	// 创建Graph子文件夹
            System.IO.Directory.CreateDirectory(address + @"\Graphics\Background");	// 创建Graph子文件夹
            System.IO.Directory.CreateDirectory(address + @"\Graphics\System");	// 创建Graph子文件夹
            System.IO.Directory.CreateDirectory(address + @"\Graphics\Buttons");	// 创建Graph子文件夹
            System.IO.Directory.CreateDirectory( address + @"\Graphics\UI" );  // 创建UI子目录
            System.IO.Directory.CreateDirectory(address + @"\Audio");	// 创建Audio目录
            System.IO.Directory.CreateDirectory(address + @"\Audio\BGM");		// 创建Audio\BGM子文件夹		
            System.IO.Directory.CreateDirectory( address + @"\Audio\SE" );       // 创建Audio\SE子文件夹

            progressBar1.Value += 10;

            //工程基本文件
            string appPath = Application.StartupPath;
            foreach ( string f in Directory.GetFiles( appPath + "\\Data\\" ) )
            {
                string[] parts = f.Split( '\\', '/' );
                string fileName = parts[ parts.Length - 1 ];
                newObjWin.CopyFile( f , address + "\\" + fileName , 1024 );
            }
            progressBar1.Value += 10;

            //UI
            foreach ( string f in Directory.GetFiles( appPath + "\\MATERIAL\\" + this.uiSelect + "\\Buttons" ) )
            {
                string[] parts = f.Split( '\\', '/' );
                string fileName = parts[ parts.Length - 1 ];
                newObjWin.CopyFile( f , address + "\\Graphics\\Buttons\\" + fileName , 1024 );
            }
            progressBar1.Value += 10;
            foreach ( string f in Directory.GetFiles( appPath + "\\MATERIAL\\" + this.uiSelect + "\\System" ) )
            {
                string[] parts = f.Split( '\\', '/' );
                string fileName = parts[ parts.Length - 1 ];
                newObjWin.CopyFile( f , address + "\\Graphics\\System\\" + fileName , 1024 );
            }
            progressBar1.Value += 10;
            foreach ( string f in Directory.GetFiles( appPath + "\\MATERIAL\\" + this.uiSelect + "\\UI" ) )
            {
                string[] parts = f.Split( '\\', '/' );
                string fileName = parts[ parts.Length - 1 ];
                newObjWin.CopyFile( f , address + "\\Graphics\\UI\\" + fileName , 1024 );
            }
            progressBar1.Value += 10;

            //背景
            if ( this.RTP[ 0 ] )
            {
                foreach ( string f in Directory.GetFiles( appPath + "\\MATERIAL\\Background" ) )
                {
                    string[] parts = f.Split( '\\', '/' );
                    string fileName = parts[ parts.Length - 1 ];
                    newObjWin.CopyFile( f , address + "\\Graphics\\Background\\" + fileName , 1024 );
                }
            }
            progressBar1.Value += 10;

            //立绘
            if ( this.RTP[ 1 ] )
            {
                foreach ( string f in Directory.GetFiles( appPath + "\\MATERIAL\\Figure" ) )
                {
                    string[] parts = f.Split( '\\', '/' );
                    string fileName = parts[ parts.Length - 1 ];
                    newObjWin.CopyFile( f , address + "\\Graphics\\Figure\\" + fileName , 1024 );
                }
            }
            progressBar1.Value += 10;

            //音效
            if ( this.RTP[ 2 ] )
            {
                foreach ( string f in Directory.GetFiles( appPath + "\\MATERIAL\\SE" ) )
                {
                    string[] parts = f.Split( '\\', '/' );
                    string fileName = parts[ parts.Length - 1 ];
                    newObjWin.CopyFile( f , address + "\\Audio\\SE\\" + fileName , 1024 );
                }
            }
            progressBar1.Value += 10;

            //BGM
            if ( this.RTP[ 3 ] )
            {
                foreach ( string f in Directory.GetFiles( appPath + "\\MATERIAL\\BGM" ) )
                {
                    string[] parts = f.Split( '\\', '/' );
                    string fileName = parts[ parts.Length - 1 ];
                    newObjWin.CopyFile( f , address + "\\Audio\\BGM\\" + fileName , 1024 );
                }
            }
            progressBar1.Value += 10;

            //建立游戏配置文件
            newObjWin.setup_setting_ini( address , titleText );

            //故事线文件配置
            StreamWriter addressfile = new StreamWriter( address + @"\AvgMaker.ini" );
            addressfile.WriteLine( "[GAME]" );
            addressfile.WriteLine( "Address=" + address );
            addressfile.WriteLine( "Title=" + titleText );
            addressfile.Flush();
            addressfile.Close();

            StreamWriter projectFile = new StreamWriter( address + @"\avgEditor.avgmaker" );
            projectFile.WriteLine( "fileVersion " + NewLoading.fileVersion );
            projectFile.Flush();
            projectFile.Close();

            //打开时用
            MainForm.path = address;

            Entity.system _system = new AVGTOOL.Entity.system( address );
            if ( !RTP[ 2 ] )
            {
                _system.EnterSE = "";
                _system.ErrorSE = "";
                _system.WarningSE = "";
                _system.ChooseSE = "";
            }
            if ( !RTP[ 3 ] )
                _system.TitleBGM = "";
            if ( !RTP[ 2 ] || !RTP[ 3 ] )
                MainForm.save_hash.saveObject( "System" , _system );

            //两大工程数据对象载入
            Story story = new AVGTOOL.Entity.Story();
            StoryInfos storyinfo = new AVGTOOL.Entity.StoryInfos();
            page mypage = new AVGTOOL.Entity.page();

            //win平台工程设置和数据快和载入
            MainForm.gameCode = new byte[MainForm.iProjectInfoSize];
            MainForm.retunGame = new byte[20];
            int iRet = MainForm.avgsfm.project_new( MainForm.gameCode , MainForm.retunGame );
            if ( iRet != 0 )
            {
                string strTemp = "错误" + iRet;
                MessageBox.Show( strTemp , "错误" ,
                    MessageBoxButtons.OK , MessageBoxIcon.Hand );
                return;
            }
            MainForm.bOwnProject = MainForm.avgsfm.project_is_own( MainForm.gameCode );
            MainForm.bFreeProject = MainForm.avgsfm.project_is_free( MainForm.gameCode );

            MainForm.save_hash = new saveHash();
            if ( !RTP[ 2 ] || !RTP[ 3 ] )
                MainForm.save_hash.saveObject( "System" , _system );

            //规则:预留32byte,4字节为游戏描述长度，用于快速定位
            byte[] u8array = newObjWin.GetBinaryFormatData( MainForm.save_hash );
            byte[] tmp = BitConverter.GetBytes( u8array.Length );
            byte[] code = new byte[MainForm.gameCode.Length + tmp.Length + u8array.Length];
            MainForm.gameCode.CopyTo( code , 0 );
            tmp.CopyTo( code , MainForm.gameCode.Length );
            u8array.CopyTo( code , MainForm.gameCode.Length + tmp.Length );
            int err = MainForm.avgsfm.project_save_binary( code , MainForm.retunGame );
            if ( err != 0 )
            {
                string strTemp = "ERROR" + err;
                MessageBox.Show( strTemp , "错误" ,
                    MessageBoxButtons.OK , MessageBoxIcon.Hand );
                return;
            }
            System.Array.Copy( code , 0 , MainForm.gameCode , 0 , MainForm.gameCode.Length );	//保存需要使用gameCode,所以使用copy
            //新建project.avgdata
            FileStream fs = new FileStream( address + "\\Data\\project.avgdata" , FileMode.Create );
            BinaryWriter bw = new BinaryWriter( fs );
            bw.Write( code );
            progressBar1.Value += 10;

            bw.Close();
            fs.Close();
            string infsPath = address + "\\Data\\Scripts.infs";
            StreamWriter infs = new StreamWriter( infsPath );
            infs.Write( MainForm.versionNum );
            infs.Close();
		}        

        /// <summary>
        /// 窗口加载动作
        /// </summary>
        private void load_simple_Shown(object sender, EventArgs e)
        {
            newobj();

            this.Close();
        }
        /// <summary>
        /// 窗口显示
        /// </summary>
        private void load_simple_Activated(object sender, EventArgs e)
        {
        }
    }
}
