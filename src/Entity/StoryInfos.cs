using System;
using System.Collections;
using System.Collections.Generic;

namespace AVGTOOL.Entity
{
    /// <summary>
    /// 故事结构：每个章节 {"id": int, "name": string, "pageList": List&lt;Hashtable&gt;}，
    /// 每个段落 {"id": int（listPage 的下标）, "name": string, "parent": int}。
    /// </summary>
    [Serializable]
    public class StoryInfos
    {
        public List<Hashtable> List = new List<Hashtable>();
    }
}
