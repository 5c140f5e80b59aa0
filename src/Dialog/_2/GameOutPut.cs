// SKELETON - to be written
using System.Windows.Forms;

namespace AVGTOOL.Dialog._2
{
    public class GameOutPut : Form
    {
        public GameOutPut(MainForm form) { }
    }
}
