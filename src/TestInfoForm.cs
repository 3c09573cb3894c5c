/*
 * Handles both creating and editing a test's info. A null node means new: combo boxes are filled
 * and saved by ManageNewTest. A test node means edit: text boxes are filled from the test file and
 * saved by ManageEditTest. Field stacks the rows using the running top, which also sizes the form.
 */
using System;
using System.Windows.Forms;
using MySimpleTest.Common;

namespace MySimpleTest
{
    /// <summary>
    /// 新建测试 (node null: combo boxes, saved by ManageNewTest) and 修改测试 (a test node: text boxes,
    /// saved by ManageEditTest).
    /// </summary>
    public class TestInfoForm : Form
    {
        /// <summary>
        /// Running y of the next row; the buttons and ClientSize are placed from it after the last
        /// row.
        /// </summary>
        private int top = 10;

        internal TestInfoForm(TreeView treeview, TreeNode node)
        {
            bool isnew = node == null;
            Text = isnew ? "新建测试" : "修改测试";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            // The cast to Control lets the conditional mix ComboBox and TextBox; the casts back
            // below rely on isnew.
            Control level = Field("级别", isnew ? (Control)new ComboBox() : new TextBox());
            Control subject = Field("科目", isnew ? (Control)new ComboBox() : new TextBox());
            TextBox testname = (TextBox)Field("测试名称", new TextBox());
            Control teacher = Field("出题教师", isnew ? (Control)new ComboBox() : new TextBox());
            Control school = Field("所在学校", isnew ? (Control)new ComboBox() : new TextBox());
            TextBox memo = new TextBox();
            memo.Multiline = true;
            // Height is set before Field so that the row uses it, and top moves 68 past this box.
            memo.Height = 60;
            Field("试题说明", memo);
            TextBox img = (TextBox)Field("背景图片", new TextBox());
            // Narrowed by 30 to fit the 26-pixel browse button plus a 4-pixel gap, so the button
            // ends where the box used to.
            img.Width -= 30;
            Button browse = new Button();
            browse.Text = "...";
            browse.SetBounds(img.Right + 4, img.Top - 1, 26, 22);
            browse.Click += delegate
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = Config.Image_allow;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    img.Text = dialog.FileName;
            };
            Controls.Add(browse);
            CheckBox r1 = new CheckBox();
            r1.Text = "显示答案";
            r1.SetBounds(90, top, 100, 22);
            CheckBox r2 = new CheckBox();
            r2.Text = "显示提示";
            r2.SetBounds(200, top, 100, 22);
            Button ok = new Button();
            ok.Text = "确定";
            ok.SetBounds(220, top + 30, 80, 26);
            Button cancel = new Button();
            cancel.Text = "取消";
            cancel.SetBounds(310, top + 30, 80, 26);
            cancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { r1, r2, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new System.Drawing.Size(400, top + 66);

            if (isnew)
            {
                ManageNewTest manager = new ManageNewTest((ComboBox)level, (ComboBox)subject, testname, (ComboBox)teacher,
                    (ComboBox)school, memo, r1, r2, treeview, img);
                manager.InitNewTest();
                ok.Click += delegate
                {
                    // A false result leaves the dialog open with the message giving the rules.
                    if (manager.SaveNewTest())
                        DialogResult = DialogResult.OK;
                    else
                        MessageBox.Show(this, "级别、科目和测试名称不能为空，同一科目下的测试名称不能重复。", Text);
                };
            }
            else
            {
                string path = (string)node.Tag;
                ManageTest test = new ManageTest(Config.TestType.choose);
                test.Load(path);
                // The node must be a test node two levels down: its grandparent is the level and
                // its parent the subject. Both are read-only here.
                level.Text = node.Parent.Parent.Text;
                subject.Text = node.Parent.Text;
                ((TextBox)level).ReadOnly = true;
                ((TextBox)subject).ReadOnly = true;
                testname.Text = test.testname;
                teacher.Text = test.teachername;
                school.Text = test.school;
                memo.Text = test.otherinfo;
                img.Text = test.backgraphics;
                // The two flags are stored as strings, and only "1" checks a box.
                r1.Checked = test.feedbackinfo == "1";
                r2.Checked = test.tip == "1";
                ManageEditTest manager = new ManageEditTest((TextBox)level, (TextBox)subject, testname, (TextBox)teacher,
                    (TextBox)school, memo, r1, r2, treeview, img, path, test.testname);
                ok.Click += delegate
                {
                    try
                    {
                        manager.Save();
                        DialogResult = DialogResult.OK;
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(this, "保存失败：" + e.Message, Text);
                    }
                };
            }
        }

        /// <summary>
        /// Puts a caption at x 10 and the control at x 90, 300 wide at the control's own height,
        /// then moves top down by that height plus 8. It returns the control so callers can cast
        /// it.
        /// </summary>
        private Control Field(string caption, Control control)
        {
            Label label = new Label();
            label.Text = caption + "：";
            label.SetBounds(10, top + 3, 80, 20);
            control.SetBounds(90, top, 300, control.Height);
            Controls.Add(label);
            Controls.Add(control);
            top += control.Height + 8;
            return control;
        }
    }
}
