using System.Windows.Forms;

namespace AVGTOOL.Entity
{
    /// <summary>
    /// 故事树节点：章节节点的 storyId 是章节 id，段落节点的 storyId 是段落（page）id。
    /// </summary>
    public class StoryNode : TreeNode
    {
        public int storyId;

        public StoryNode(string text, int id) : base(text)
        {
            storyId = id;
        }
    }
}
