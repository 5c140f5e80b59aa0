// SKELETON - to be written
using System.Windows.Forms;

namespace AVGTOOL.Dialog
{
    public class batchProcessing : Form
    {
        public bool ok; public System.Collections.Generic.List<string> messageList = new System.Collections.Generic.List<string>(), nameList = new System.Collections.Generic.List<string>(); public string backG = ""; public int point; public System.Collections.Hashtable ht = new System.Collections.Hashtable();
        public batchProcessing(MainForm form) { }
    }
}
