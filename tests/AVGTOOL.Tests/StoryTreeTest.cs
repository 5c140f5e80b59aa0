/*
 * Tests drive the editor's story tree and event list through the form's own handlers, menu items
 * and controls, then check that every view of the story agrees. The views are the tree nodes, the
 * chapter hashtables in storyInfos, the per-segment pages in listPage, the event list and its
 * rows. TreeMenu runs a tree-menu command on a node, answering the NENode naming dialog when a
 * name is given. Segments reads a chapter's segment table. AssertInStep checks that the events,
 * the open page's list and the row controls hold the same sequence. Each test builds its own
 * Editor inside a using block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AVGTOOL.Dialog;
using AVGTOOL.Entity;
using Xunit;
using Message = AVGTOOL.Entity.Message;

namespace AVGTOOL.Tests
{
    /// <summary>The story tree (chapters, segments) and the event list.</summary>
    public class StoryTreeTest
    {
        /// <summary>
        /// Selects the node first because the menu command acts on the selected node; the NENode
        /// answer is set up before the menu click that opens the dialog, and is skipped when name
        /// is null (delete needs no name).
        /// </summary>
        private static void TreeMenu(Editor editor, TreeNode node, string item, string name = null)
        {
            editor.Tree.SelectedNode = node;
            Ui.Call(editor.Form, "TreeMenuStrip_BeginDrag", editor.Form, EventArgs.Empty);
            if (name != null)
            {
                Ui.Expect<NENode>(w => { Ui.Get<TextBox>(w, "textBox1").Text = name; Ui.Get<Button>(w, "button1").PerformClick(); });
            }
            editor.Click(item);
        }

        /// <summary>
        /// Reads the "pageList" entry of one chapter's hashtable; each segment entry holds at least
        /// "name" and the chapter index under "parent", as the tests below read them.
        /// </summary>
        private static List<Hashtable> Segments(Editor editor, int chapter)
        {
            return (List<Hashtable>)editor.Form.storyInfos.List[chapter]["pageList"];
        }

        /// <summary>
        /// Checks three views at once: Editor.Events, the List of the page at editor.Page, and the
        /// number of rows, so an insert or delete that updates only one of them fails here.
        /// </summary>
        private static void AssertInStep(Editor editor, params string[] texts)
        {
            Assert.Equal(texts, editor.Events.Select(m => m.sgText));
            Assert.Equal(texts, editor.Form.listPage[editor.Page].List.Select(m => m.sgText));
            Assert.Equal(texts.Length, editor.Rows.Count);
        }

        [Fact]
        public void NewChapterAndSegmentChangeTreeAndStory()
        {
            using (Editor editor = new Editor())
            {
                // On the root node 新建 appends a chapter after the default 第1章; the new chapter
                // starts with one segment, which becomes page 1 because pages are numbered across
                // all chapters.
                TreeMenu(editor, editor.Tree.Nodes[0], "新建", "第二章");
                Assert.Equal(new[] { "第1章", "第二章" }, editor.Tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal("第二章", editor.Form.storyInfos.List[1]["name"]);
                Assert.Equal(1, Segments(editor, 1).Count);
                Assert.Equal(1, editor.Page);

                // On a chapter node 新建 adds a segment to that chapter: both segments carry parent
                // 0, the new one is selected and opened as page 2, and listPage grows to 3 (two
                // segments in chapter 0 plus one in chapter 1).
                TreeMenu(editor, editor.Tree.Nodes[0].Nodes[0], "新建", "相遇");
                Assert.Equal(new[] { "第1段", "相遇" }, Segments(editor, 0).Select(p => (string)p["name"]));
                Assert.Equal(new[] { 0, 0 }, Segments(editor, 0).Select(p => (int)p["parent"]));
                Assert.Equal("相遇", editor.Tree.SelectedNode.Text);
                Assert.Equal(2, editor.Page);
                Assert.Equal(3, editor.Form.listPage.Count);
            }
        }

        [Fact]
        public void RenameAndDeleteKeepTheLastChapterAndSegment()
        {
            using (Editor editor = new Editor())
            {
                TreeNode chapter = editor.Tree.Nodes[0].Nodes[0];
                // Renaming a chapter changes both the node text and the storyInfos name; renaming
                // a segment also renames its page in listPage.
                TreeMenu(editor, chapter, "编辑ToolStripMenuItem", "序章");
                Assert.Equal("序章", chapter.Text);
                Assert.Equal("序章", editor.Form.storyInfos.List[0]["name"]);
                TreeMenu(editor, chapter.Nodes[0], "编辑ToolStripMenuItem", "开场");
                Assert.Equal("开场", Segments(editor, 0)[0]["name"]);
                Assert.Equal("开场", editor.Form.listPage[0].Name);

                // Deleting the only segment and then the only chapter are both refused, each with
                // its own message in this order, so one chapter with one segment always remains.
                TreeMenu(editor, chapter.Nodes[0], "删除");
                TreeMenu(editor, chapter, "删除");
                Assert.Equal(new[] { "章节中至少需要一段剧情", "故事结构中至少需要一个章节" }, Ui.Messages);
                Assert.Single(editor.Form.storyInfos.List);

                // With a second segment present, deleting the newly selected one succeeds and
                // leaves the chapter with a single segment and a single child node.
                TreeMenu(editor, chapter, "新建", "第2段");
                TreeMenu(editor, editor.Tree.SelectedNode, "删除");
                Assert.Single(Segments(editor, 0));
                Assert.Single(chapter.Nodes);
            }
        }

        [Fact]
        public void AddInsertAndDeleteKeepListsAndRowsInStep()
        {
            using (Editor editor = new Editor())
            {
                editor.Add("甲", "一");
                editor.Add("乙", "三");
                // Row 1 is selected, so toolStripMenuItem6 inserts a blank event before it, giving
                // 一, "", 三; deleting row 0 then leaves "", 三 and the status label counts 2 events.
                editor.Call("selectEventPanl", 1);
                editor.Click("toolStripMenuItem6");
                AssertInStep(editor, "一", "", "三");
                editor.Call("selectEventPanl", 0);
                editor.Click("删除ToolStripMenuItem");
                AssertInStep(editor, "", "三");
                Assert.Equal("[章节：第1章][剧情：第1段][共有对话：2段]", Ui.Get<Label>(editor.Form, "label1").Text);
            }
        }

        [Fact]
        public void InsertButtonWithNothingSelectedAppendsTheComposedEvent()
        {
            using (Editor editor = new Editor())
            {
                // No row is selected, so button6 appends the event being composed in Current
                // instead of inserting before a selection.
                Assert.Empty(editor.Selection);
                editor.Current.sgText = "新的";
                editor.Click("button6");
                AssertInStep(editor, "新的");
            }
        }

        [Fact]
        public void DeletingTheOpenSegmentOpensARemainingOne()
        {
            using (Editor editor = new Editor())
            {
                TreeNode chapter = editor.Tree.Nodes[0].Nodes[0];
                // The new segment 第2段 is open and gets one event before being deleted, so the
                // editor must fall back to the remaining segment with its own, empty, list.
                TreeMenu(editor, chapter, "新建", "第2段");
                editor.Add("乙", "二");
                TreeMenu(editor, editor.Tree.SelectedNode, "删除");
                Assert.Same(chapter.Nodes[0], editor.Tree.SelectedNode);
                // Page 0 and a label count of 0 show the deleted segment's event did not carry
                // over; inserting into the empty list then yields exactly one blank event.
                Assert.Equal(0, editor.Page);
                Assert.Equal("[章节：第1章][剧情：第1段][共有对话：0段]", Ui.Get<Label>(editor.Form, "label1").Text);
                editor.Click("toolStripMenuItem6");
                AssertInStep(editor, "");
            }
        }

        [Fact]
        public void CopyPasteAndSmartPaste()
        {
            using (Editor editor = new Editor())
            {
                // Scene pictures are set on Current before adding, so the first added event 一
                // carries background.png and figure.png that smart paste later inherits.
                editor.Current.sgBackgroundPic[1] = "background.png";
                editor.Current.sgFigurePic[0] = "figure.png";
                editor.Add("甲", "一");
                editor.Add("乙", "二");
                editor.Call("selectEventPanl", 1);
                // toolStripMenuItem1 copies row 1 (二) and toolStripMenuItem3 pastes it before row
                // 0, giving 二, 一, 二.
                editor.Click("toolStripMenuItem1");
                editor.Call("selectEventPanl", 0);
                editor.Click("toolStripMenuItem3");
                AssertInStep(editor, "二", "一", "二");

                editor.Events[0].sgBGM = "title.wav";
                editor.Events[0].sgWeather = 2;
                editor.Events[0].sgText = "有音乐的";
                // The event fields were edited directly, so updateEventList runs before row 0 is
                // selected and copied.
                editor.Call("updateEventList");
                editor.Call("selectEventPanl", 0);
                editor.Click("toolStripMenuItem1");
                editor.Call("selectEventPanl", 2);
                // Pasting before row 2 puts the pasted event at index 2 with 一 at index 1 before
                // it, and the page grows to 4 events.
                editor.Click("智能粘贴ToolStripMenuItem");
                // 文字和角色取自剪贴板，场景继承前一条（"一"），音乐和天气复位
                Message pasted = editor.Events[2];
                Assert.Equal("有音乐的", pasted.sgText);
                Assert.Equal("", pasted.sgBGM);
                Assert.Equal(-1, pasted.sgWeather);
                Assert.Equal("background.png", pasted.sgBackgroundPic[1]);
                Assert.Equal("figure.png", pasted.sgFigurePic[0]);
                Assert.Equal(4, editor.Form.listPage[editor.Page].List.Count);
            }
        }

        [Fact]
        public void PastedEventsShareNothingWithTheClipboardOrEachOther()
        {
            using (Editor editor = new Editor())
            {
                editor.Add("甲", "一");
                editor.Add("乙", "二");
                editor.Call("selectEventPanl", 1);
                editor.Click("toolStripMenuItem1");
                editor.Call("selectEventPanl", 0);
                // Pasting twice before row 0 adds two separate copies: 二, 二, 一, 二.
                editor.Click("toolStripMenuItem3");
                editor.Click("toolStripMenuItem3");
                AssertInStep(editor, "二", "二", "一", "二");

                // Rows 0 and 2 selected together get the new speed; the second paste keeps its own.
                MouseEventArgs left = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
                editor.Call("eventPanlClick", editor.Rows[0], left);
                Ui.Get<AVGTOOL.html.form.eventList>(editor.Form, "eventListPanel").ctrl = true;
                editor.Call("eventPanlClick", editor.Rows[2], left);
                Ui.Get<ComboBox>(editor.Form, "YScomboBox2").SelectedIndex = 0;
                // Rows 0 and 2 take the value from index 0 (-1), while row 1, the other copy,
                // keeps 2 and so does the clipboard entry, so none of them share one Message
                // object.
                Assert.Equal(new[] { -1, 2, -1, 2 }, editor.Events.Select(m => m.sgSpeed));
                Assert.Equal(2, Ui.Get<List<Message>>(editor.Form, "clipboardEvents")[0].sgSpeed);
            }
        }

        [Fact]
        public void SmartPasteIntoAnEmptySegmentTakesABlankScene()
        {
            using (Editor editor = new Editor())
            {
                editor.Current.sgBackgroundPic[1] = "background.png";
                editor.Add("甲", "一");
                editor.Call("selectEventPanl", 0);
                editor.Click("toolStripMenuItem1");
                // The new segment is empty, so eventPanlClick2 on addEventPanel is clicked before
                // smart paste, and there is no previous event to inherit a scene from.
                TreeMenu(editor, editor.Tree.Nodes[0].Nodes[0], "新建", "第2段");
                editor.Call("eventPanlClick2", Ui.Get<eventPanel>(editor.Form, "addEventPanel"), new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                editor.Click("智能粘贴ToolStripMenuItem");
                AssertInStep(editor, "一");
                // The speaker and text come from the copied event, but the background slot is
                // blank even though the copied event had background.png.
                Assert.Equal("甲", editor.Events[0].Name);
                Assert.Equal("", editor.Events[0].sgBackgroundPic[1]);
            }
        }

        [Fact]
        public void ShiftSelectsARangeAndCtrlTogglesOne()
        {
            using (Editor editor = new Editor())
            {
                foreach (string text in new[] { "一", "二", "三", "四" })
                {
                    editor.Add("", text);
                }
                MouseEventArgs left = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
                editor.Call("eventPanlClick", editor.Rows[1], left);
                // With the select flag set, clicking row 3 after row 1 marks the range 1 to 3;
                // selectProof is called before each Selection read.
                Ui.Get<AVGTOOL.html.form.eventList>(editor.Form, "eventListPanel").select = true;
                editor.Call("eventPanlClick", editor.Rows[3], left);
                editor.Call("selectProof");
                Assert.Equal(new[] { 1, 2, 3 }, editor.Selection);

                Ui.Get<AVGTOOL.html.form.eventList>(editor.Form, "eventListPanel").select = false;
                // With ctrl set instead, clicking row 2 inside the range toggles only that row
                // off, leaving 1 and 3.
                Ui.Get<AVGTOOL.html.form.eventList>(editor.Form, "eventListPanel").ctrl = true;
                editor.Call("eventPanlClick", editor.Rows[2], left);
                editor.Call("selectProof");
                Assert.Equal(new[] { 1, 3 }, editor.Selection);

                // A shorter range drops the highlighted entries beyond the clicked one.
                Ui.Get<AVGTOOL.html.form.eventList>(editor.Form, "eventListPanel").ctrl = false;
                Ui.Get<AVGTOOL.html.form.eventList>(editor.Form, "eventListPanel").select = true;
                editor.Call("eventPanlClick", editor.Rows[2], left);
                editor.Call("selectProof");
                Assert.Equal(new[] { 1, 2 }, editor.Selection);
            }
        }
    }
}
