// SKELETON - to be written
using System.Windows.Forms;

namespace AVGTOOL.html.form
{
    public class eventList : Panel
    {
        public bool select; public bool ctrl;
    }
}
