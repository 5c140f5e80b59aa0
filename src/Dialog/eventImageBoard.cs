// SKELETON - to be written
using System.Windows.Forms;

namespace AVGTOOL.Dialog
{
    public class eventImageBoard : Form
    {
        public string selectText = ""; public bool fade, mirror, opacity, cg, close;
        public eventImageBoard(MainForm form, string title, bool fade, int type, string select, bool mirror, bool cg, bool opacity) { }
    }
}
