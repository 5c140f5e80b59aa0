// SKELETON - to be written
using System.Windows.Forms;

namespace AVGTOOL
{
    public class textStyle : Form
    {
        public bool ok; public int position; public int style;
        public textStyle(MainForm form, int position, int style) { }
    }
}
