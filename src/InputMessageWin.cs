// SKELETON - to be written
using System.Windows.Forms;

namespace AVGTOOL
{
    public class InputMessageWin : Form
    {
        public bool ok; public string[] stringList; public bool chageNameColor; public System.Drawing.Color nameColor;
        public InputMessageWin(MainForm form, string text, string name, System.Drawing.Color nameColor, bool switchColor) { }
    }
}
