/*
 * Serializable data classes: a page holds a name and its ordered dialogue events, and Story has no
 * fields.
 */
using System;
using System.Collections.Generic;

namespace AVGTOOL.Entity
{
    /// <summary>
    /// 剧情段：名称和对话事件列表。
    /// </summary>
    [Serializable]
    public class page
    {
        public string Name = "";
        public List<Message> List = new List<Message>();
    }

    /// <summary>
    /// 新建工程时创建的故事对象。
    /// </summary>
    [Serializable]
    public class Story
    {
    }
}
