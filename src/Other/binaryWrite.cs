/*
 * Static helpers that turn a string, int or bool into bytes: UTF-8 for text, and BitConverter's
 * four-byte machine-order form for numbers.
 */
using System;
using System.Text;
namespace AVGTOOL.Other
{
    class binaryWrite
    {
        public binaryWrite()
        {
        }
        public static byte[] writeString(string s)
        {

            return System.Text.Encoding.UTF8.GetBytes(s);
        }
        public static byte[] writeInt32(int i)
        {
            return BitConverter.GetBytes(i);
        }
        public static byte[] writeBool(bool bl)
        {
            // true becomes 1 and false becomes 0 before conversion.
            return BitConverter.GetBytes(Convert.ToInt32(bl));
        }

    }
}
