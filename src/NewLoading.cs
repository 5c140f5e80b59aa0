/*
 * Holds the project file format version as one shared static string.
 */
namespace AVGTOOL
{
    class NewLoading
    {
        /// <summary>
        /// 工程文件（avgEditor.avgmaker）的版本。
        /// </summary>
        public static string fileVersion = "1.16";
    }
}
