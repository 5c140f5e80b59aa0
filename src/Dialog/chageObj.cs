// SKELETON - to be written
using System.Windows.Forms;

namespace AVGTOOL.Dialog
{
    public class chageObj : Form
    {
        public bool OK; public chageObj(MainForm form) { }
    }
}
