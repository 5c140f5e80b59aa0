/*
 * Checks activation and the licence check on saving by setting registry values before an Editor
 * opens or a save runs. Each test clears what it set in finally, so a failing assertion does not
 * carry CertFree or CertVip into the next test.
 */
using System.Windows.Forms;
using AVGTOOL.Dialog;
using Microsoft.Win32;
using Xunit;

namespace AVGTOOL.Tests
{
    /// <summary>Activation and the licence check on saving.</summary>
    public class ActivationTest
    {
        /// <summary>
        /// Subkey of HKEY_CURRENT_USER holding CertFree and CertVip; CreateSubKey opens it if it
        /// already exists.
        /// </summary>
        private const string Key = "software\\CALRANOR\\AvgMaker";

        /// <summary>
        /// A present value is stored as the one-byte binary {1}; DeleteValue with false does
        /// nothing when the value is absent, so clearing twice is harmless.
        /// </summary>
        private static void SetValue(string name, bool present)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Key))
            {
                if (present)
                {
                    key.SetValue(name, new byte[] { 1 });
                }
                else
                {
                    key.DeleteValue(name, false);
                }
            }
        }

        [Fact]
        public void SerialIsRefusedAndNothingIsWritten()
        {
            SetValue("CertFree", true);
            SetValue("CertVip", false);
            try
            {
                using (Editor editor = new Editor(false))
                {
                    // Fills textBox1 to textBox5 with ABCDE and presses button2 in the activation
                    // window that the click on toolStripButton7 brings up.
                    Ui.Expect<activationWin>(w =>
                    {
                        foreach (string box in new[] { "textBox2", "textBox3", "textBox4", "textBox5" })
                        {
                            Ui.Get<TextBox>(w, box).Text = "ABCDE";
                        }
                        Ui.Get<TextBox>(w, "textBox1").Text = "ABCDE";
                        Ui.Get<Button>(w, "button2").PerformClick();
                    });
                    editor.Click("toolStripButton7");
                    Assert.Equal(new[] { "激活失败，序列号无效。如有疑问请登录www.calranor.com，我们将及时为您解答。" }, Ui.Messages);
                    // Beyond the single invalid-serial message, find_vip staying false and
                    // toolStripButton7 staying visible show the refused serial left no VIP state.
                    Assert.False(MainForm.find_vip());
                    Assert.True(Ui.Get<ToolStripButton>(editor.Form, "toolStripButton7").Visible);
                }
            }
            finally
            {
                SetValue("CertFree", false);
            }
        }

        [Fact]
        public void VipLetsAProjectNeitherOwnNorFreeBeSaved()
        {
            SetValue("CertVip", false);
            using (Editor editor = new Editor())
            {
                string data = System.IO.Path.Combine(editor.Dir, "Data/project.avgdata");
                byte[] before = System.IO.File.ReadAllBytes(data);
                // With both static flags false, whether saveObj writes depends on CertVip alone.
                MainForm.bOwnProject = false;
                MainForm.bFreeProject = false;
                editor.Add("小明", "保存");
                editor.Call("saveObj");
                Assert.Equal(before, System.IO.File.ReadAllBytes(data));
                SetValue("CertVip", true);
                try
                {
                    Assert.True(MainForm.find_vip());
                    editor.Call("saveObj");
                    Assert.NotEqual(before, System.IO.File.ReadAllBytes(data));
                }
                finally
                {
                    SetValue("CertVip", false);
                }
            }
        }
    }
}
