// SKELETON - to be written
using System.Windows.Forms;

namespace AVGTOOL.net66rpg.Music
{
    public class EventmusicBoard : Form
    {
        public string selectText = ""; public int value; public bool close;
        public EventmusicBoard() { }
        public EventmusicBoard(MainForm form, string title, string select, int value) { }
    }
}
