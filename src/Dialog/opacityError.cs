// SKELETON - to be written
using System.Windows.Forms;

namespace AVGTOOL.Dialog
{
    public class opacityError : Form
    {
        public opacityError() { }
    }
}
