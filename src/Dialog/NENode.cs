// SKELETON - to be written
using System.Windows.Forms;

namespace AVGTOOL.Dialog
{
    public class NENode : Form
    {
        public bool OK1; public string Name1 = "";
        public NENode(MainForm form, int type, bool chapter, int num) { }
        public NENode(MainForm form, int type, string text) { }
    }
}
