/*
 * The bank tree fills the window, and the toolbar opens modal dialogs for the selected test,
 * passing its file path. The two test-info buttons get the tree itself.
 */
using System;
using System.Windows.Forms;
using MySimpleTest.Common;

namespace MySimpleTest
{
    /// <summary>
    /// 主窗体：题库树和工具栏。
    /// </summary>
    public class MainForm : Form
    {
        private TreeView treeview = new TreeView();
        private InitSystem init;

        internal MainForm(InitSystem init)
        {
            this.init = init;
            Text = "简易测试";
            ClientSize = new System.Drawing.Size(640, 480);
            ToolStrip toolstrip = new ToolStrip();
            toolstrip.Items.Add("新建测试", null, delegate { new TestInfoForm(treeview, null).ShowDialog(this); });
            toolstrip.Items.Add("修改测试", null, delegate
            {
                // Modifying needs a test node, since TestInfoForm reads the level and subject from
                // that node's grandparent and parent.
                if (SelectedTest() != null)
                    new TestInfoForm(treeview, treeview.SelectedNode).ShowDialog(this);
            });
            toolstrip.Items.Add(new ToolStripSeparator());
            AddEditButton(toolstrip, "选择题", Config.TestType.choose);
            AddEditButton(toolstrip, "填空题", Config.TestType.fill);
            AddEditButton(toolstrip, "判断题", Config.TestType.judge);
            AddEditButton(toolstrip, "匹配题", Config.TestType.match);
            AddEditButton(toolstrip, "问答题", Config.TestType.question);
            toolstrip.Items.Add(new ToolStripSeparator());
            toolstrip.Items.Add("发布", null, delegate
            {
                // SelectedTest is called a second time to get the path; with the selection
                // unchanged it returns the same file.
                if (SelectedTest() != null)
                    new PublishForm(SelectedTest()).ShowDialog(this);
            });
            toolstrip.Items.Add("设置", null, delegate { new ObjectSettingForm().ShowDialog(this); });
            treeview.Dock = DockStyle.Fill;
            treeview.HideSelection = false;
            Controls.Add(treeview);
            Controls.Add(toolstrip);
            new ManageTestBank().LoadTreeView(treeview);
            treeview.ExpandAll();
            // Stops the server processes started in Program once the window closes.
            FormClosed += delegate { init.KillPHPApache(); };
        }

        /// <summary>
        /// Each button's handler captures its own type, so one method builds all five editor
        /// buttons.
        /// </summary>
        private void AddEditButton(ToolStrip toolstrip, string text, Config.TestType type)
        {
            toolstrip.Items.Add(text, null, delegate
            {
                if (SelectedTest() != null)
                    new EditTestForm(type, SelectedTest()).ShowDialog(this);
            });
        }

        /// <summary>
        /// The file of the selected test, or null after telling the user to select one.
        /// </summary>
        private string SelectedTest()
        {
            // Only test nodes carry a string Tag, the file path set by LoadTreeView; level and
            // subject nodes fail this check and get the message.
            if (treeview.SelectedNode != null && treeview.SelectedNode.Tag is string)
                return (string)treeview.SelectedNode.Tag;
            MessageBox.Show(this, "请先在题库中选择一个测试。", Text);
            return null;
        }
    }
}
