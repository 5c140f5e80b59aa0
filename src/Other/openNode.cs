using System.Diagnostics;

namespace AVGTOOL.Other
{
    class openNode
    {
        /// <summary>
        /// 用关联程序打开文件夹或网址。
        /// </summary>
        public static void openNetwork(string address)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(address);
            startInfo.UseShellExecute = true;
            Process.Start(startInfo);
        }
    }
}
