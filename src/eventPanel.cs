/*
 * Builds one 70-pixel row of the event list, either as the clickable blank row at the end or as a
 * row showing speaker, dialogue, tag and the image slots. Label clicks are forwarded as the row's
 * own MouseDown, and the row's context menu is copied to every label, so the whole row acts as one
 * target. setPanlMessage can be called again later to refresh an existing row's text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AVGTOOL
{
    /// <summary>
    /// 事件列表中的一行（70 像素高）：角色名、最多两行对话、立绘和背景名、事件标签。
    /// eventPanel(int) 是列表末尾用于添加新事件的空行。
    /// </summary>
    public class eventPanel : Panel
    {
        /// <summary>
        /// The four labels are created with the row, so initPanel can style them and hook their
        /// mouse events before either constructor adds them to Controls.
        /// </summary>
        private Label nameLabel = new Label();
        private Label textLabel = new Label();
        private Label tagLabel = new Label();
        private Label picLabel = new Label();

        /// <summary>
        /// 列表末尾的空行
        /// </summary>
        public eventPanel(int num)
        {
            initPanel();
            // The argument is not read; this row only carries the centered grey prompt, which
            // fills the whole panel.
            textLabel.Text = "（点击此处添加新的对话）";
            textLabel.ForeColor = Color.Gray;
            textLabel.TextAlign = ContentAlignment.MiddleCenter;
            textLabel.Dock = DockStyle.Fill;
            Controls.Add(textLabel);
        }

        /// <summary>
        /// texts：立绘 0-2、背景 0-2、角色名、对话、标签
        /// </summary>
        public eventPanel(string[] texts, bool[] mirror)
        {
            initPanel();
            // A bold copy of the panel's current font is used, so the speaker name follows any
            // font the row inherits.
            nameLabel.Font = new Font(Font, FontStyle.Bold);
            nameLabel.Location = new Point(6, 3);
            nameLabel.AutoSize = true;
            textLabel.Location = new Point(6, 20);
            textLabel.Size = new Size(170, 30);
            textLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tagLabel.Location = new Point(6, 51);
            tagLabel.Size = new Size(300, 16);
            tagLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            tagLabel.ForeColor = Color.FromArgb(160, 40, 40);
            picLabel.Dock = DockStyle.Right;
            picLabel.Width = 120;
            picLabel.ForeColor = Color.FromArgb(60, 60, 120);
            Controls.Add(nameLabel);
            Controls.Add(textLabel);
            Controls.Add(tagLabel);
            Controls.Add(picLabel);
            // The labels must already be in Controls before setPanlMessage fills them, because the
            // context menu copying works over Controls.
            setPanlMessage(texts, mirror);
        }

        private void initPanel()
        {
            // Lets the row itself take a transparent back color; the labels below are transparent
            // so the row's background shows behind the text.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            Height = 70;
            Width = 320;
            foreach (Label label in new Label[] { nameLabel, textLabel, tagLabel, picLabel })
            {
                label.BackColor = Color.Transparent;
                // 标签上的鼠标按下交给本行处理
                label.MouseDown += delegate (object sender, MouseEventArgs e) { OnMouseDown(e); };
            }
        }

        public void setPanlMessage(string[] texts, bool[] mirror)
        {
            // texts needs at least 9 entries: 0 to 2 are portraits, 3 to 5 backgrounds, 6 the
            // name, 7 the dialogue and 8 the tag; mirror needs at least 3 entries.
            nameLabel.Text = texts[6];
            textLabel.Text = texts[7];
            tagLabel.Text = texts[8];
            string[] slots = new string[] { "左", "中", "右", "远", "背", "前" };
            string pics = "";
            // Empty slots are skipped and the mirror mark is only added for slots 0 to 2. Example:
            // texts[0] = "A", mirror[0] = true, texts[4] = "B" gives "左：A(镜像)\n背：B\n".
            for (int i = 0; i < 6; i++)
            {
                if (texts[i] != "")
                {
                    pics += slots[i] + "：" + texts[i] + (i < 3 && mirror[i] ? "(镜像)" : "") + "\n";
                }
            }
            picLabel.Text = pics;
        }

        /// <summary>
        /// Copying the menu to every child makes a right click on any label open the same menu as
        /// the row; eventList sets each added row's menu, which raises this.
        /// </summary>
        protected override void OnContextMenuStripChanged(EventArgs e)
        {
            base.OnContextMenuStripChanged(e);
            foreach (Control control in Controls)
            {
                control.ContextMenuStrip = ContextMenuStrip;
            }
        }
    }
}
