/*
 * Drives the editor's main window for tests. The constructor resets the shared UI and static
 * project state and shows a fresh MainForm. Unless told not to, it answers the new-project dialog
 * so each editor starts on its own temporary project. The properties read the form's private
 * fields by name through Ui, so a test sees the same lists the form edits. Add, Call and Click act
 * through the form's own buttons, handlers and menu items, and Dispose puts the static fields back
 * for the next editor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using AVGTOOL.Entity;
using Message = AVGTOOL.Entity.Message;

namespace AVGTOOL.Tests
{
    /// <summary>
    /// The editor's main window, shown, with a project made through 新建工程 in a new folder.
    /// </summary>
    sealed class Editor : IDisposable
    {
        public readonly MainForm Form;
        public readonly string Dir;

        public Editor(bool withProject = true)
        {
            Ui.Reset();
            // The project flags are static, so a project made by an earlier test would otherwise
            // still count as owned or free here.
            MainForm.bOwnProject = false;
            MainForm.bFreeProject = false;
            Form = new MainForm();
            Form.Show();
            Ui.Pump();
            if (withProject)
            {
                // A new GUID folder per editor keeps tests apart. The project goes one level down,
                // so its parent can hold sibling output folders such as the publish and Android
                // targets.
                Dir = Path.Combine(Path.GetTempPath(), "avgtest-" + Guid.NewGuid().ToString("N"), "游戏");
                // The dialog answer must be queued before newObj opens the dialog; it fills in the
                // title and folder and confirms.
                Ui.Expect<newObjWin>(w =>
                {
                    Ui.Get<TextBox>(w, "textBox1").Text = "测试游戏";
                    Ui.Get<TextBox>(w, "textBox2").Text = Dir;
                    Ui.Get<Button>(w, "button1").PerformClick();
                });
                Form.newObj();
                Ui.Pump();
            }
        }

        public List<Message> Events { get { return Ui.Get<List<Message>>(Form, "listEvent"); } }
        public List<int> Selection { get { return Ui.Get<List<int>>(Form, "selectListNum"); } }
        public List<eventPanel> Rows { get { return Ui.Get<List<eventPanel>>(Form, "listPanl"); } }
        public int Page { get { return Ui.Get<int>(Form, "choosePage"); } }
        public Message Current { get { return Ui.Get<Message>(Form, "ms"); } }
        public TreeView Tree { get { return Ui.Get<TreeView>(Form, "MaintreeView"); } }

        /// <summary>Adds an event with this speaker and text through the 添加 button.</summary>
        public void Add(string name, string text)
        {
            Current.Name = name;
            Current.sgText = text;
            Ui.Get<Button>(Form, "button5").PerformClick();
        }

        public object Call(string method, params object[] args)
        {
            return Ui.Call(Form, method, args);
        }

        public void Click(string item)
        {
            // Looks up the control by its field name, public or not. Anything that is neither a
            // ToolStripItem nor a Button fails the cast.
            object control = Form.GetType().GetField(item, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(Form);
            if (control is ToolStripItem)
            {
                ((ToolStripItem)control).PerformClick();
            }
            else
            {
                ((Button)control).PerformClick();
            }
            Ui.Pump();
        }

        public void Dispose()
        {
            // Marking the project saved keeps its edits from being treated as unsaved while the
            // form is disposed.
            Ui.Set(Form, "saved", true);
            Ui.DisposeDialogs();
            Form.Dispose();
            // path and save_hash are static and would otherwise carry over into the next editor.
            MainForm.path = "";
            MainForm.save_hash = new saveHash();
            // Pictures are finalized while GDI+ is still up, not when the runner exits.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
