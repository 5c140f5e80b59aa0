// SKELETON - to be written
using System.Windows.Forms;

namespace AVGTOOL.Dialog
{
    public class Storytest : Form
    {
        public bool OK; public int Type; public int StoryID; public int PageID; public Storytest(MainForm form) { }
    }
}
