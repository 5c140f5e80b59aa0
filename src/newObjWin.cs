// SKELETON - to be written
using System.Windows.Forms;

namespace AVGTOOL
{
    public class newObjWin : Form
    {
        public newObjWin(MainForm form) { }
        public bool SetupObj() { return false; }
        public static void setup_setting_ini(string path, string title) { }
        public static void setup_ini(string file, System.Collections.Hashtable ht) { }
        public static System.Collections.Hashtable load_ini(string file) { return new System.Collections.Hashtable(); }
        public static string[] loadINI() { return new string[3]; }
        public static byte[] GetBinaryFormatData(object o) { return null; }
        public static object RetrieveObject(byte[] b) { return null; }
        public static void saveEntity(string file, object o) { }
        public static object loadEntity(string file) { return null; }
        public static void CopyFile(string from, string to, int bufferSize) { }
    }
}
