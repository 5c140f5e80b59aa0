namespace AVGTOOL.Other
{
    class starter
    {

        public static void Main(string[] args)
        {

            for (int index = 0; index < args.Length; index++)
            {
                // Paths that don't exist are skipped without notice; each existing file opens
                // with its associated program (openNode: the shell on Windows, xdg-open elsewhere).
                if (System.IO.File.Exists(args[index]))
                {
                    openNode.openNetwork(args[index]);

                }
            }



        }



    }
}
