/*
 * Writes every file directly inside a folder, but not its subfolders, into a new zip archive at
 * the highest compression level, with an optional password. The return value reports whether an
 * exception occurred.
 */
using System;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.GZip;
using System.IO;
using System.Windows.Forms;

namespace AVGTOOL.Other
{
    class zip
    {
        public static bool success;
 
        public static bool ZipFile1(string FolderToZip, string FileToZip, string PassWord)
        {
            bool result = true;
            string[] filenames = null;
            ZipEntry entry = null;
            FileStream fs = null;
            // File.Create overwrites any existing archive and runs before the try, so a failure to
            // create it escapes the method.
            ZipOutputStream s = new ZipOutputStream(File.Create(FileToZip));
            s.SetLevel(9); // 压缩质量和压缩速度的平衡点值越大压缩越慢，压缩后的文件越小
            s.Password = PassWord; // null or empty writes the entries unencrypted
            try
            {
                filenames = Directory.GetFiles(FolderToZip);

                foreach (string file in filenames)
                {
                    fs = File.OpenRead(file);
                    // Each file is read whole into memory before its entry is written.
                    byte[] buffer = new byte[fs.Length];
                    fs.Read(buffer, 0, buffer.Length);
                    entry = new ZipEntry(Path.GetFileName(file));
                    entry.DateTime = DateTime.Now;
                    entry.Size = fs.Length;
                    fs.Close();
                    s.PutNextEntry(entry);
                    s.Write(buffer, 0, buffer.Length);
                }
                // The static success flag is set only here and nothing in this class resets it, so
                // it stays true after a later failing call.
                success = true;
                s.Finish();
                s.Close();

            }
            catch (Exception)
            {
                result = false;
            }
            finally
            {
                // Closes the archive and the last file stream if an exception left them open.
                s.Close();
                if (fs != null)
                {
                    fs.Close();
                    fs = null;

                }
                if (entry != null)
                {
                    entry = null;
                }
                GC.Collect();
                GC.Collect(1);
            }
            return result;
        }

    }
}
