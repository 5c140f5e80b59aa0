/*
 * Opens a folder or web address with the program the system associates with it.
 */
using System;
using System.Diagnostics;

namespace AVGTOOL.Other
{
    class openNode
    {
        /// <summary>
        /// 用关联程序打开文件夹或网址：Windows 上交给外壳，其他系统交给桌面的 xdg-open。
        /// </summary>
        public static void openNetwork(string address)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(address);
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // Backslashes become forward slashes and the address is quoted, so a path with
                // spaces reaches xdg-open as one argument.
                startInfo = new ProcessStartInfo("xdg-open", "\"" + address.Replace('\\', '/') + "\"");
            }
            // Shell execution is off on Unix because xdg-open is started as a program itself.
            startInfo.UseShellExecute = Environment.OSVersion.Platform != PlatformID.Unix;
            Process.Start(startInfo);
        }
    }
}
