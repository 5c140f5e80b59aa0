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

            byte[] data = System.Text.Encoding.UTF8.GetBytes(s);



            return data;
        }
        public static byte[] writeInt32(int i)
        {
            Int32 v = i;
            // Four bytes in the machine's byte order.
            byte[] data = BitConverter.GetBytes(v);
            return data;
        }
        public static byte[] writeBool(bool bl)
        {
            // A bool becomes a four-byte int, 1 or 0.
            byte[] data = BitConverter.GetBytes(Convert.ToInt32(bl));

            return data;
        }

    }
}
