/*
 * Keeps project objects in one serializable Hashtable keyed by name. saveObject replaces any
 * earlier entry with the same key. loadObject returns null for an unknown key, and the caller must
 * cast the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace AVGTOOL.Entity
{
    /// <summary>
    /// 工程对象仓库：按名称保存 System、StoryInfos 和 "page"+id 等对象。
    /// 新建时已带有默认的 System、只含一个章节、一个段落（第1段，id 0）的 StoryInfos 及该段落。
    /// </summary>
    [Serializable]
    public class saveHash
    {
        private Hashtable objects = new Hashtable();

        public saveHash()
        {
            // The system constructor receives MainForm.path, so that static path must be set
            // before a saveHash is created.
            saveObject("System", new system(MainForm.path));

            Hashtable pageInfo = new Hashtable();
            pageInfo.Add("id", 0);
            pageInfo.Add("name", "第1段");
            pageInfo.Add("parent", 0);
            Hashtable storyInfo = new Hashtable();
            storyInfo.Add("id", 0);
            storyInfo.Add("name", "第1章");
            storyInfo.Add("pageList", new List<Hashtable> { pageInfo });
            StoryInfos storyInfos = new StoryInfos();
            storyInfos.List.Add(storyInfo);
            saveObject("StoryInfos", storyInfos);
            page first = new page();
            first.Name = "第1段";
            saveObject("page0", first);
        }

        public void saveObject(string name, object obj)
        {
            objects[name] = obj;
        }

        public object loadObject(string name)
        {
            return objects[name];
        }
    }
}
