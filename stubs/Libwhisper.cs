// Stand-in for the packer library Libwhisper.Interchange.File (not available here). GamePack
// copies the files named through GetInnername into the project's PSM folder; GameData saves the
// game's settings and command lists there with BinaryFormatter. Both return null or the error text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Libwhisper.Interchange.File
{
    [Serializable]
    public class GameData
    {
        public const string FileName = "GameData.psm";

        [NonSerialized]
        private string path;

        public string gameTitle;
        public string titlePic, titleBGM, decisionSE, cancelSE, cursorSE, buzzerSE;
        public string msgboxSkin, namelbSkin;
        public string startBTNa, startBTNb, continueBTNa, continueBTNb, exitBTNa, exitBTNb;
        public int buttonX, buttonY, buttonIndex;
        public int textPosX, textPosY, msgboxX, msgboxY, namePosX, namePosY, nameLbX, nameLbY;
        public int textFontSize, nameFontSize;
        public bool nameCenter;
        public int[] textColor, nameColor;
        public object[] storyData;

        public GameData(string path)
        {
            this.path = path;
        }

        public string Save()
        {
            try
            {
                string folder = GamePack.OutputFolder(path);
                Directory.CreateDirectory(folder);
                using (FileStream stream = new FileStream(Path.Combine(folder, FileName), FileMode.Create))
                {
                    new BinaryFormatter().Serialize(stream, this);
                }
                return null;
            }
            catch (Exception e)
            {
                return "游戏数据保存失败：" + e.Message;
            }
        }
    }

    public class GamePack
    {
        private readonly string path;
        private readonly List<string> files = new List<string>();

        public GamePack(string path)
        {
            this.path = path;
        }

        public static string OutputFolder(string path)
        {
            return Path.Combine(path.Replace('\\', '/'), "PSM");
        }

        /// <summary>
        /// The name a file of the project has inside the pack (its path under the project folder);
        /// "" for a path that names no file.
        /// </summary>
        public string GetInnername(string file)
        {
            string name = file.Replace('\\', '/');
            string root = path.Replace('\\', '/').TrimEnd('/') + "/";
            if (name.EndsWith("/"))
            {
                return "";
            }
            if (name.StartsWith(root))
            {
                name = name.Substring(root.Length);
            }
            if (!files.Contains(name))
            {
                files.Add(name);
            }
            return name;
        }

        public string Pack(GameData data)
        {
            string folder = OutputFolder(path);
            List<string> missing = new List<string>();
            try
            {
                foreach (string name in files)
                {
                    string source = Path.Combine(path.Replace('\\', '/'), name);
                    if (!System.IO.File.Exists(source))
                    {
                        missing.Add(name);
                        continue;
                    }
                    string target = Path.Combine(folder, name);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    System.IO.File.Copy(source, target, true);
                }
            }
            catch (Exception e)
            {
                return "游戏文件打包失败：" + e.Message;
            }
            if (missing.Count > 0)
            {
                return "游戏文件打包失败，找不到：" + string.Join("，", missing.ToArray());
            }
            return null;
        }
    }
}
