using System.IO;

namespace AVGTOOL.Root
{
    public class FileClass
    {

        //获取指定文件夹大小
        public static long DirSize(string filePath)
        {
            long size = 0;

            DirectoryInfo di = new DirectoryInfo(filePath);
            FileInfo[] fileInfos = di.GetFiles();
            foreach (System.IO.FileInfo temp in fileInfos)
            {
                size += temp.Length;
            }
            DirectoryInfo[] diInfos = di.GetDirectories();


            if (diInfos.Length > 0)
            {
                for (int i = 0; i < diInfos.Length; i++)
                {
                    // Recursion covers the whole tree; a folder with no files and no subfolders
                    // adds zero.
                    size += DirSize(diInfos[i].FullName);
                }
            }

            return size;
        }




    }
}
