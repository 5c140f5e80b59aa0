/*
 * Supplies the activation dialog's background; each read of the property creates a new blank 600
 * by 386 bitmap.
 */
using System.Drawing;

namespace AVGTOOL.Properties
{
    /// <summary>
    /// 程序资源。图片素材缺失，以空白图代替。
    /// </summary>
    internal class Resources
    {
        /// <summary>激活对话框的背景图（空白占位）。</summary>
        internal static Bitmap 激活
        {
            get { return new Bitmap(600, 386); }
        }
    }
}
