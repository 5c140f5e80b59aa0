// SKELETON - to be written
using System.Windows.Forms;

namespace AVGTOOL.Dialog
{
    public class systemForm : Form
    {
        public systemForm(AVGTOOL.Entity.system sys, MainForm form) { }
    }
}
