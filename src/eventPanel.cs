// SKELETON - to be written
using System.Windows.Forms;

namespace AVGTOOL
{
    public class eventPanel : Panel
    {
        public eventPanel(int n) { }
        public eventPanel(string[] texts, bool[] mirror) { }
        public void setPanlMessage(string[] texts, bool[] mirror) { }
    }
}
