/*
 * Static file helpers. DirSize sums file lengths through a whole folder tree by recursing into
 * each subfolder, and FileNames returns the bare file names of one folder in case-insensitive
 * order.
 */
using System.IO;

namespace AVGTOOL.Root
{
    public class FileClass
    {

        //获取指定文件夹大小
        public static long DirSize(string dirPath)
        {
            long size = 0;

            DirectoryInfo di = new DirectoryInfo(dirPath);
            foreach (System.IO.FileInfo file in di.GetFiles())
            {
                size += file.Length;
            }
            DirectoryInfo[] diInfos = di.GetDirectories();


            // A folder with no subfolders ends the recursion; a missing folder makes GetFiles
            // throw.
            if (diInfos.Length > 0)
            {
                for (int i = 0; i < diInfos.Length; i++)
                {
                    size += DirSize(diInfos[i].FullName);
                }
            }

            return size;
        }

        //获取指定文件夹中的文件名，按名称排序；文件夹不存在时为空
        public static string[] FileNames(string dirPath)
        {
            if (!Directory.Exists(dirPath))
            {
                return new string[0];
            }
            string[] files = Directory.GetFiles(dirPath);
            for (int i = 0; i < files.Length; i++)
            {
                // Backslashes become forward slashes before the name is taken, so either separator
                // splits off the folder part.
                files[i] = Path.GetFileName(files[i].Replace('\\', '/'));
            }
            // The ordinal, case-insensitive comparison does not depend on the current culture.
            System.Array.Sort(files, System.StringComparer.OrdinalIgnoreCase);
            return files;
        }




    }
}
