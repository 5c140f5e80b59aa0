// SKELETON - to be written
using System.Windows.Forms;

namespace AVGTOOL
{
    public class waitWin : Form
    {
        public bool close; public int num;
        public waitWin(MainForm form) { }
    }
}
