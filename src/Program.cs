/*
 * Entry point: enables visual styles and runs MainForm until it closes, forwarding any
 * command-line arguments so a project file can be opened at startup.
 */
using System;
using System.Windows.Forms;

namespace AVGTOOL
{
    static class Program
    {
        /// <summary>
        /// 程序入口：命令行给出工程文件时直接打开它。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Any argument at all selects the MainForm(args) constructor; with none, the
            // parameterless form starts empty.
            if (args.Length > 0)
            {
                Application.Run(new MainForm(args));
            }
            else
            {
                Application.Run(new MainForm());
            }
        }
    }
}
