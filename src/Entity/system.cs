/*
 * Holds every game-wide setting as public serializable fields with default values, which the
 * settings dialog reads and writes field by field. The default file fields are bare file names.
 */
using System;
using System.Drawing;

namespace AVGTOOL.Entity
{
    /// <summary>
    /// 游戏系统设定。默认值指向随程序附带的素材（MATERIAL\0\System、BGM、SE），
    /// 对话框位于 800x600 画面的底部。
    /// </summary>
    [Serializable]
    public class system
    {
        public string TitlePic = "title.png";
        public string TitleBGM = "title.wav";
        public string EnterSE = "enter.wav";
        public string ChooseSE = "choose.wav";
        public string ErrorSE = "error.wav";
        public string WarningSE = "warning.wav";
        public string MessageSkins = "message.png";
        public string Skins = "skin.png";
        public string FontName = "宋体";
        public string NameFont = "宋体";
        public string NameSkins = "name.png";
        public int ButtonX = 340;
        public int ButtonY = 350;
        public int ButtonIndex = 0;
        public int FontSize = 22;
        public int NameSize = 20;
        public int MX = 0;
        /// <summary>
        /// MX is the dialogue box offset from the screen's left edge and MY its offset from the
        /// bottom; NX and NY place the name box relative to the dialogue box.
        /// </summary>
        public int MY = 0;
        public int NX = 10;
        public int NY = 0;
        public bool OpenCG = true;
        public bool OpenBGM = true;
        public bool Namecenter = false;
        public bool MessageHelp = true;
        public Point TextPoint = new Point(30, 25);
        public Point NamePoint = new Point(10, 5);
        /// <summary>
        /// Colours start fully opaque, and the settings dialog also forces alpha 255 when it saves
        /// them.
        /// </summary>
        public Color FontColor = Color.FromArgb(255, 255, 255, 255);
        public Color NameColor = Color.FromArgb(255, 255, 255, 255);

        public system()
        {
        }

        /// <summary>
        /// 新工程的设定：素材已复制到 address，默认值即指向其中的文件。
        /// </summary>
        public system(string address) : this()
        {
        }
    }
}
