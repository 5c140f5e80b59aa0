/*
 * Hosts the event rows in a scrolling panel that can take keyboard focus and records which
 * modifier keys are held, so selection code can tell range selection from single toggling.
 */
using System.Windows.Forms;

namespace AVGTOOL.html.form
{
    /// <summary>
    /// 事件列表：可滚动、可获得焦点的面板。按住 Shift 时 select 为 true（范围选择），
    /// 按住 Ctrl 时 ctrl 为 true（逐个选择）。
    /// </summary>
    public class eventList : Panel
    {
        public bool select = false;
        public bool ctrl = false;

        public eventList()
        {
            SetStyle(ControlStyles.Selectable, true);
            TabStop = true;
            AutoScroll = true;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Both flags are refreshed on key down and key up, so releasing Shift or Ctrl resets
            // them to false.
            select = e.Shift;
            ctrl = e.Control;
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            select = e.Shift;
            ctrl = e.Control;
            base.OnKeyUp(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Focusing on click is what lets the list receive the key events that update select
            // and ctrl.
            Focus();
            base.OnMouseDown(e);
        }

        /// <summary>
        /// 每一行都使用列表的右键菜单
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // Only the menu assigned at the moment a row is added is copied; rows added earlier
            // keep whatever they had.
            e.Control.ContextMenuStrip = ContextMenuStrip;
        }
    }
}
