// SKELETON - to be written
using System.Windows.Forms;

namespace AVGTOOL.Dialog
{
    public class findWindow : Form
    {
        public findWindow(MainForm form) { }
    }
}
