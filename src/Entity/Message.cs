/*
 * Holds the settings of one dialogue step. These are the speaker name and colour, the text with
 * its speed, layout and weather, and the background music and sound effect with their volumes. It
 * also holds three background layers and three figure slots, each slot with fade, mirror and
 * opacity flags, plus a wait time, a next-story index and two hashtables of named integers. Every
 * field sits behind a plain get/set property, so only the constructor supplies defaults. The class
 * is serializable, so whole instances can be stored. Empty strings mean nothing is set in the
 * text, audio and picture fields.
 */
using System;
using System.Collections;
namespace AVGTOOL.Entity
{
    [System.Serializable]
    public class Message
    {
        // Fields
        private System.Drawing.Color nameColor;
        private int textStyle;
        private int textPosition;
        private int bgmValue;
        private int seValue;
        private string name;
        private bool cgswitch;

        /// <summary>
        /// Starts with the keys "id" and "num", both 0; other keys can be added later through the
        /// property.
        /// </summary>
        private System.Collections.Hashtable variables; //c
        /// <summary>
        /// Starts with the keys "num1", "function" and "num2", all 0.
        /// </summary>
        private System.Collections.Hashtable judge; //j
        private int wait;
        private int Priority;
        private string Text;
        private string BGM;
        private string SE;
        private int nextStory;
        private int Speed;
        private int Weather;
        private bool Vibration;
        /// <summary>
        /// These six arrays each have three slots, indexed as the summaries on sgFigurePic and
        /// sgBackgroundPic describe. Their properties store and return the array object itself, so
        /// writing an element through a getter changes this message. The export reads slots 0 to 2
        /// of each array and so expects three elements.
        /// </summary>
        private bool[] figureFade = new bool[3];
        private bool[] backFade = new bool[3];
        private bool[] opacity = new bool[3];
        private bool[] mirror = new bool[3];
        private string[] FigurePic = new string[3];
        private string[] backgroundPic = new string[3];


        public bool[] FigureFade
        {
            get { return figureFade; }
            set { figureFade = value; }
        }

        public bool[] BackFade
        {
            get { return backFade; }
            set { backFade = value; }
        }


        public bool[] Opacity
        {
            get { return opacity; }
            set { opacity = value; }
        }
        public System.Drawing.Color NameColor
        {
            get { return nameColor; }
            set { nameColor = value; }
        }

        public int TextStyle
        {
            get { return this.textStyle; }
            set { this.textStyle = value; }
        }
        public int TextPosition
        {
            get { return textPosition; }
            set { textPosition = value; }
        }
        public int BgmValue
        {
            get { return bgmValue; }
            set { bgmValue = value; }
        }
        public int SeValue
        {
            get { return seValue; }
            set { seValue = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public bool[] Mirror
        {
            get { return mirror;}
            set { mirror = value; }
        }
        public bool Cgswitch
        {
            get { return cgswitch;}
            set { cgswitch = value;}
        }

        public System.Collections.Hashtable Variables
        {
            get { return variables;}
            set { variables = value;}
        }
        public System.Collections.Hashtable Judge
        {
            get { return judge;}
            set { judge = value;}
        }
        public int Wait
        {
            get { return wait; }
            set { wait = value; }
        }
        /// <summary>
        /// Only the constructor uses these names; sgSpeed and sgWeather store and return plain
        /// ints, so any int value is accepted.
        /// </summary>
        private enum SpeedChoose
        {

            NO = -1,
            SLOWEST = 0,
            SLOW = 1,
            NORMAL = 2,
            FAST = 3,
            MOSR_QUICKLY = 4

        }
        private enum WeatherChoose
        {

            NO = -1,
            SUN = 0,
            WIND = 1,
            RAIN = 2,
            SNOW = 3

        }

        public int sgPriority
        {
            set { Priority = value; }
            get { return Priority; }
        }
        public string sgText
        {
            set { Text = value; }
            get { return Text; }

        }
        /// <summary>
        /// 角色图片对象路径:0:left,1:center,2:right
        /// </summary>
        public string[] sgFigurePic
        {
            set { FigurePic = value; }
            get { return FigurePic; }
        }

        /// <summary>
        /// 背景图片对象路径,0:背景，1：中间层，2：特效层
        /// </summary>
        public string[] sgBackgroundPic
        {
            set { backgroundPic = value; }
            get { return backgroundPic; }
        }

        /// <summary>
        /// 背景音乐
        /// </summary>
        public string sgBGM
        {
            set { BGM = value; }
            get { return BGM; }
        }

        /// <summary>
        /// 效果声音
        /// </summary>
        public string sgSE
        {
            set { SE = value; }
            get { return SE; }
        }
        /// <summary>
        /// 文字速度
        /// </summary>
        public int sgSpeed
        {
            set { Speed = value; }
            get { return Speed; }
        }
        /// <summary>
        /// 系统天气特效
        /// </summary>
        public int sgWeather
        {
            set { Weather = value; }
            get { return Weather; }
        }
        public bool sgVibration
        {
            set { Vibration = value; }
            get { return Vibration; }
        }
        public int sgNextStory
        {
            set { nextStory = value; }
            get { return nextStory; }
        }

        // Methods
        public Message()
        {
            Priority = 0;
            Text = "";
            for (int i = 0; i < FigurePic.Length; i++)
            {
                FigurePic[i] = "";
            }
            for (int j = 0; j < backgroundPic.Length; j++)
            {
                backgroundPic[j] = "";
            }
            BGM = "";
            // The export divides volumes by 100, so this default of 70 becomes 0.7f.
            bgmValue = 70;

            SeValue = 70;
            SE = "";
            // Speed defaults to NORMAL (2) and Weather to NO (-1).
            Speed = (int)SpeedChoose.NORMAL;
            Weather = (int)WeatherChoose.NO;
            Vibration = false;
            for (int k = 0; k < mirror.Length; k++)
            {
                mirror[k] = false;
            }

            variables = new Hashtable();
            variables.Add("id", 0);
            variables.Add("num", 0);
            judge = new Hashtable();
            judge.Add("num1", 0);
            judge.Add("function", 0);
            judge.Add("num2", 0);
            cgswitch = false;
            wait = 0;
            name = "";
            this.textStyle = 0;
            // With textStyle 0 and textPosition 2, the export's position code is 10 * 2 + 1 = 21.
            textPosition = 2;
            // Alpha, red, green and blue are all 255, which is opaque white.
            this.nameColor = System.Drawing.Color.FromArgb(255, 255, 255, 255);
            for (int l = 0; l < opacity.Length; l++)
            {
                opacity[l] = false;
            }
            // Fades default to on for every figure and background slot, while opacity and mirror
            // stay off.
            for (int m = 0; m < figureFade.Length; m++)
            {
                figureFade[m] = true;
            }
            for (int n = 0; n < backFade.Length; n++)
            {
                backFade[n] = true;
            }

        }

    }
}
