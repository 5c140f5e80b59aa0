/*
 * Creates, renames, deletes and runs the chapters and pages of the story tree. It keeps three
 * structures in step: the tree nodes, storyInfos.List with its per-chapter pageList tables, and
 * listPage with the page contents. Handlers dispatch on the clicked menu item's text, which
 * ToolStripItem.ToString returns. A new chapter's id is the last entry's id plus one. A new page's
 * id is its index in listPage at creation, and its tree node carries the same number as storyId.
 */
using AVGTOOL.Dialog;
using AVGTOOL.Entity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AVGTOOL
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// 新建章节、剧情段
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 新建_Click(object sender, EventArgs e)
        {
            string text = sender.ToString();
            NENode nENode;
            StoryNode storyNode = new StoryNode("", 0);
            // If the selected node is not a StoryNode, the cast throws and the empty placeholder
            // node is kept.
            try
            {
                storyNode = (StoryNode)MaintreeView.SelectedNode;   
            }
            catch
            {
                
            }

            if (text == "新建章节")
            {
                closeHotKey();
                nENode = new NENode(this, 1, true, 0);
                nENode.ShowDialog();
                if (nENode.OK1)
                {
                    // The new id is the last entry's id plus one, for example 5 after 4. This
                    // needs at least one chapter, with the largest id at the end of the list.
                    int lastId = (int)storyInfos.List[storyInfos.List.Count-1]["id"];

                    List<Hashtable> pageInfos = new List<Hashtable>();
                    Hashtable pageInfo = new Hashtable();
                    // The page id is listPage.Count, the index this page gets when it is appended
                    // below.
                    pageInfo.Add("id", listPage.Count);
                    pageInfo.Add("name", "第1段");
                    pageInfo.Add("parent", lastId + 1);
                    pageInfos.Add(pageInfo);

                    Hashtable storyInfo = new Hashtable();
                    storyInfo.Add("id", lastId + 1);
                    storyInfo.Add("name", nENode.Name1);
                    storyInfo.Add("pageList" , pageInfos);

                    storyInfos.List.Add(storyInfo);

                    StoryNode node = new StoryNode(nENode.Name1, lastId + 1);

                    List<Hashtable> list = (List<Hashtable>)storyInfos.List[storyInfos.List.Count-1]["pageList"];
                    StoryNode pageNode = new StoryNode((string)list[list.Count - 1]["name"], listPage.Count);
                    node.Nodes.Add(pageNode);

                    page page = new page();
                    page.Name = (string)list[list.Count - 1]["name"];

                    listPage.Add(page);

                    // The chapter node is added under the currently selected node, and its first
                    // page is then selected.
                    MaintreeView.SelectedNode.Nodes.Add(node);
                    MaintreeView.SelectedNode = pageNode;
                }
                activatingHotKey();
            }
            else if (text == "新建段落")
            {
                closeHotKey();
                int num = 0; //插入位置
                // num is the chapter's page count, whether the chapter or one of its pages is
                // selected. The dialog gets num + 1, for example 4 for a chapter with 3 pages.
                if (MaintreeView.SelectedNode.Level == 1)
                {
                    num = MaintreeView.SelectedNode.Nodes.Count;
                }
                else if (MaintreeView.SelectedNode.Level == 2)
                {
                    num = MaintreeView.SelectedNode.Parent.Nodes.Count;
                }
                nENode = new NENode(this, 1, false, num + 1);//新建窗体
                nENode.ShowDialog();
                if (nENode.OK1)
                {
                    int chapterId;
                    if (storyNode.Level == 2)
                    {
                        chapterId = ((StoryNode)storyNode.Parent).storyId;
                    }
                    else
                    {
                        chapterId = storyNode.storyId;
                    }

                    // Only the chapter whose id matches gets the new page entry, and its list is
                    // then replaced by a deep copy of itself.
                    for (int i = 0; i < storyInfos.List.Count; i++)//找对应关系
                    {
                        if ((int)storyInfos.List[i]["id"] == chapterId)
                        {
                            List<Hashtable> list = (List<Hashtable>)storyInfos.List[i]["pageList"];

                            Hashtable pageInfo = new Hashtable();
                            pageInfo.Add("id", listPage.Count);
                            pageInfo.Add("name", nENode.Name1);
                            pageInfo.Add("parent", chapterId);
                            list.Add(pageInfo);

                            storyInfos.List[i]["pageList"] = (List<Hashtable>)DeepCopy(list);

                            break;
                        }
                    }

                    TreeNode chapterNode;
                    if(storyNode.Level == 2)
                    {
                        chapterNode = storyNode.Parent;
                    }
                    else
                    {
                        chapterNode = storyNode;
                    }

                    // The node's storyId and the entry's id both use listPage.Count before the
                    // page is appended, so both equal the page's index.
                    StoryNode pageNode = new StoryNode(nENode.Name1, listPage.Count);
                    chapterNode.Nodes.Add(pageNode);

                    page page = new page();
                    page.Name = nENode.Name1;
                    listPage.Add(page);

                    MaintreeView.SelectedNode = pageNode;
                    
                }
                activatingHotKey();
            }
            nENode = null;
        }

        /// <summary>
        /// 编辑章节、剧情段
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 编辑ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string text = sender.ToString();
            NENode nENode;
            StoryNode storyNode = (StoryNode)MaintreeView.SelectedNode;
            // The dialog opens in mode 2 on the node's current text, for both chapter and page
            // edits.
            nENode = new NENode(this, 2, storyNode.Text);
            if (text == "编辑章节")
            {
                closeHotKey();
                nENode.ShowDialog();
                if (nENode.OK1)
                {
                    storyNode.Text = nENode.Name1;
                    for (int i = 0; i < storyInfos.List.Count; i++)
                    {
                        if (storyNode.storyId == (int)storyInfos.List[i]["id"])
                        {
                            storyInfos.List[i]["name"] = nENode.Name1;
                            break;
                        }
                    }
                }
                activatingHotKey();
            }
            else if (text == "编辑段落")
            {
                closeHotKey();
                nENode.ShowDialog();
                if (nENode.OK1)
                {
                    storyNode.Text = nENode.Name1;
                    // Page entries are searched in every chapter, and the break ends only the
                    // inner loop.
                    for (int i = 0; i < storyInfos.List.Count; i++)
                    {
                        List<Hashtable> pageList = (List<Hashtable>)storyInfos.List[i]["pageList"];
                        for (int j = 0; j < pageList.Count; j++)
                        {
                            if (storyNode.storyId == (int)pageList[j]["id"])
                            {
                                pageList[j]["name"] = nENode.Name1;
                                storyInfos.List[i]["pageList"] = pageList;
                                break;
                            }
                        }
                    }

                    try
                    {
                        // The page content renamed is the one at choosePage, and errors here are
                        // ignored.
                        listPage[choosePage].Name = nENode.Name1;
                    }
                    catch
                    {
                        
                    }
                }
                activatingHotKey();
            }
        }

        /// <summary>
        /// 删除章节、剧情段
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 删除_Click(object sender, EventArgs e)
        {
            string text = sender.ToString();
            StoryNode selNode = (StoryNode)MaintreeView.SelectedNode;
            int id = selNode.storyId;

            if (text == "删除章节")
            {
                // The last chapter, or the last page in a chapter, cannot be deleted.
                if (MaintreeView.SelectedNode.Parent.Nodes.Count == 1)
                {
                    MessageBox.Show("故事结构中至少需要一个章节", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                else if (MessageBox.Show("您将要删除本章节，下属所有剧情段落都将被删除，是否继续？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK)
                {
                    // Every chapter entry with this id is removed. listPage is not touched, so
                    // page contents stay at the indexes that page ids refer to.
                    for (int i = 0; i < storyInfos.List.Count; i++)
                    {
                        if (id == (int)storyInfos.List[i]["id"])
                        {
                            storyInfos.List.RemoveAt(i);
                        }
                    }
                    selNode.Remove();
                    selectNode();
                }
            }

            else if (text == "删除段落")
            {
                if (MaintreeView.SelectedNode.Parent.Nodes.Count == 1)
                {
                    MessageBox.Show("章节中至少需要一段剧情", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
                else if (MessageBox.Show("您将要删除本剧情段，是否继续？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK)
                {
                    for (int i = 0; i < storyInfos.List.Count; i++)
                    {
                        List<Hashtable> pageList = (List<Hashtable>)storyInfos.List[i]["pageList"];

                        for (int j = 0; j < pageList.Count; j++)
                        {
                            if (id == (int)pageList[j]["id"])
                            {
                                pageList.RemoveAt(j);
                                storyInfos.List[i]["pageList"] = (List<Hashtable>)DeepCopy(pageList);
                                break;
                            }
                        }
                    }

                    // The page is removed from the tree and from storyInfos only, and its content
                    // stays in listPage.
                    selNode.Remove();
                    selectNode();
                }
            }
        }

        /// <summary>
        /// 运行章节、段落
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 测试ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string text = sender.ToString();
            StoryNode selNode = new StoryNode("",0);
            try
            {
                selNode = (StoryNode)MaintreeView.SelectedNode;
            }
            catch
            {
            }

            int storyId = 0, pageId = 0;
            if (text == "运行此章节")
            {
                // The storyId passed on is the chapter's position in storyInfos.List, not its id.
                // An unmatched node leaves 0.
                for(int i = 0; i < storyInfos.List.Count; i++)
                {
                    if(selNode.storyId == (int)storyInfos.List[i]["id"])
                    {
                        storyId = i;
                        break;
                    }
                }

                StoryGameStart(1,storyId);
            }
            else if (text == "运行游戏")
            {
                startGame();
            }
            else if (text == "运行此段落")
            {
                // For a page, storyId is the chapter's position and pageId is the page's position
                // in that chapter's pageList. The break ends only the inner loop.
                for (int i = 0; i < storyInfos.List.Count; i++)
                {
                    List<Hashtable> pageInfos = (List<Hashtable>)storyInfos.List[i]["pageList"];

                    for (int j = 0; j < pageInfos.Count; j++)
                    {
                        if (selNode.storyId == (int)pageInfos[j]["id"])
                        {
                            storyId = i;
                            pageId = j;
                            break;
                        }
                    }
                }

                StoryGameStart(2, storyId,pageId);
            }
        }
    }
}
