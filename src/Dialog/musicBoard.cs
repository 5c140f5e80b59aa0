// SKELETON - to be written
using System.Windows.Forms;

namespace AVGTOOL.Dialog
{
    public class musicBoard : Form
    {
        public musicBoard(MainForm form) { }
    }
}
