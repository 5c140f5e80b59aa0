// SKELETON - to be written
using System.Windows.Forms;

namespace AVGTOOL.Dialog
{
    public class imageBoard : Form
    {
        public imageBoard(MainForm form, string title, int type) { }
    }
}
