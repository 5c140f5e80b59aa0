// SKELETON - to be written
using System.Windows.Forms;

namespace AVGTOOL.Dialog
{
    public class replaceWindow : Form
    {
        public replaceWindow(MainForm form) { }
    }
}
