using System.Diagnostics;
namespace AVGTOOL.Other
{
    class starter
    {

        public static void Main(string[] args)
        {

            //如果需要重定向输入/输出流（同时也限定了异步执行），则这个属性必须为false。
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.UseShellExecute = true;

            //所以这里要设置为真,如果需要重定向输入输出流就不用这个字段了要么为假
            for (int index = 0; index < args.Length; index++)
            {
                // Paths that don't exist are skipped without notice; each existing file opens in
                // its own process through its shell association.
                if (System.IO.File.Exists(args[index]))
                {
                    startInfo.FileName = args[index];
                    Process.Start(startInfo);

                }
            }



        }



    }
}
