// Stand-in for the game runtime AvgSim.r32: it only reads GameData.d and prints what it holds.
using System;
using System.IO;
using System.Text;
using AVGTOOL;

namespace AvgSim
{
    // Thrown when GameData.d is damaged
    class BadDataException : Exception
    {
        public BadDataException(string msg) : base(msg) { }
    }

    // Little-endian reader over a byte array with bounds checks
    class Reader
    {
        private readonly byte[] buf;
        public int Pos;

        public Reader(byte[] buf, int pos)
        {
            this.buf = buf;
            Pos = pos;
        }

        public int Left { get { return buf.Length - Pos; } }

        public int Int()
        {
            if (Left < 4)
                throw new BadDataException("unexpected end of data at offset " + Pos);
            int v = BitConverter.ToInt32(buf, Pos);
            Pos += 4;
            return v;
        }

        public string Str()
        {
            int at = Pos;
            int len = Int();
            if (len < 0 || len > Left)
                throw new BadDataException("bad string length " + len + " at offset " + at);
            string s = Encoding.UTF8.GetString(buf, Pos, len);
            Pos += len;
            return s;
        }

        // Reads an Int32 record length and returns where the record must end
        public int Record(string what)
        {
            int at = Pos;
            int len = Int();
            if (len < 0 || len > Left)
                throw new BadDataException("bad " + what + " record length " + len + " at offset " + at);
            return Pos + len;
        }

        public void End(int end, string what)
        {
            if (Pos != end)
                throw new BadDataException(what + " record ends at offset " + Pos + ", expected " + end);
        }
    }

    class Program
    {
        // Settings fields stored as raw Int32, the rest are strings
        static readonly int[] intFields = { 8, 9, 10, 11, 12, 14, 15, 16, 19, 20, 21, 24, 25, 26, 27, 28, 30 };
        static readonly string[] msgLabels = { "author", "e-mail", "QQ", "phone", "game type", "note" };

        static int Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            string path = "GameData.d";
            foreach (string a in args)
                if (!a.StartsWith("-"))
                    path = a;
            try
            {
                byte[] data;
                try
                {
                    data = File.ReadAllBytes(path);
                }
                catch (Exception e)
                {
                    throw new BadDataException("cannot read " + path + ": " + e.Message);
                }
                // Parse everything first so a damaged file prints nothing on stdout
                StringWriter output = new StringWriter();
                Print(data, output);
                Console.Write(output.ToString());
                return 0;
            }
            catch (BadDataException e)
            {
                Console.Error.WriteLine("GameData.d: " + e.Message);
                return 1;
            }
        }

        static bool TagAt(byte[] data, int pos)
        {
            return data.Length >= pos + 6 && Encoding.ASCII.GetString(data, pos, 6) == "AVGDAT";
        }

        static void Print(byte[] data, TextWriter o)
        {
            // Skip the protection wrapper (32-byte project-info block + Int32 length)
            int start = 0;
            if (!TagAt(data, 0) && data.Length >= 36
                && BitConverter.ToInt32(data, 32) == data.Length - 36 && TagAt(data, 36))
                start = 36;

            // Header
            if (!TagAt(data, start))
                throw new BadDataException("missing AVGDAT tag");
            if (data.Length - start < 30)
                throw new BadDataException("header too short");
            Reader r = new Reader(data, start + 6);
            int[] head = new int[5];
            for (int i = 0; i < 5; i++)
                head[i] = r.Int();
            uint crc = (uint)r.Int();
            byte[] body = new byte[data.Length - r.Pos];
            Array.Copy(data, r.Pos, body, 0, body.Length);
            Crc32 computed = new Crc32();
            computed.CrcAdd(body, body.Length);
            if (computed.CrcGet() != crc)
                throw new BadDataException(string.Format("CRC mismatch (stored {0:X8}, computed {1:X8})", crc, computed.CrcGet()));
            o.WriteLine("version: " + head[0]);
            o.WriteLine("numbers: {0} {1} {2} {3}", head[1], head[2], head[3], head[4]);

            // Settings
            int setEnd = r.Record("settings");
            string[] set = new string[37];
            for (int i = 0; i < 37; i++)
                set[i] = Array.IndexOf(intFields, i) >= 0 ? r.Int().ToString() : r.Str();
            r.End(setEnd, "settings");
            o.WriteLine("title: " + set[29]);
            for (int i = 0; i < 6; i++)
                if (set[31 + i] != "")
                    o.WriteLine(msgLabels[i] + ": " + set[31 + i]);

            // Stories, pages, lines
            int lines = 0;
            int stories = r.Int();
            if (stories < 0)
                throw new BadDataException("bad story count " + stories);
            for (int s = 0; s < stories; s++)
            {
                int storyEnd = r.Record("story");
                o.WriteLine("story: " + r.Str());
                int pages = r.Int();
                if (pages < 0)
                    throw new BadDataException("bad page count " + pages);
                for (int p = 0; p < pages; p++)
                {
                    int pageEnd = r.Record("page");
                    o.WriteLine("  page: " + r.Str());
                    int count = r.Int();
                    if (count < 0)
                        throw new BadDataException("bad line count " + count);
                    for (int l = 0; l < count; l++)
                    {
                        int lineEnd = r.Record("line");
                        r.Int();                // priority
                        string name = r.Str();
                        string text = r.Str();
                        r.Str();                // name colour
                        for (int k = 0; k < 3; k++)
                        {
                            r.Int();            // mirror
                            r.Str();            // figure
                        }
                        for (int k = 0; k < 3; k++)
                            r.Str();            // background
                        r.Int(); r.Str();       // BGM volume, BGM
                        r.Int(); r.Str();       // SE volume, SE
                        // speed, weather, vibration, text style, text position, wait,
                        // opacity0..2, backfade0..2, figurefade0..2, cgswitch
                        for (int k = 0; k < 16; k++)
                            r.Int();
                        r.End(lineEnd, "line");
                        o.WriteLine(name == "" ? "    " + text : "    " + name + ": " + text);
                        lines++;
                    }
                    r.End(pageEnd, "page");
                }
                r.End(storyEnd, "story");
            }
            if (r.Left != 0)
                throw new BadDataException(r.Left + " extra bytes after the last story");
            o.WriteLine("lines: " + lines);
        }
    }
}
