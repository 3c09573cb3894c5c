/*
 * Saves the edits made to an existing test from a form whose controls are handed over at
 * construction. Save first writes the test details to the file at xmlpath through
 * ManageTest.SaveOtherInfo. It then updates the bank entry with the old and new test names. Next
 * it adds the teacher and school to their stored lists, and last it rebuilds the tree view.
 * Checkbox states are written as "1" or "2".
 */
using System;
using System.Windows.Forms;
namespace MySimpleTest.Common
{
    internal class ManageEditTest
    {
        /// <summary>
        /// Only references to the form's controls are kept, so Save reads whatever the user has
        /// entered at the moment it is called.
        /// </summary>
        private TextBox textbox_level;
        private TextBox textbox_subject;
        private TextBox textbox_testname;
        private TextBox textbox_teacher;
        private TextBox textbox_school;
        private TextBox textbox_memo;
        private CheckBox r1;
        private CheckBox r2;
        private TreeView treeview;
        private TextBox img;
        /// <summary>
        /// Path of the test file that SaveOtherInfo writes the edited details into.
        /// </summary>
        private string xmlpath = "";
        /// <summary>
        /// Name the test had before editing; it is sent to ModifyTestBank together with the current
        /// name.
        /// </summary>
        private string prev_testname = "";

        public ManageEditTest(TextBox textbox_level, TextBox textbox_subject, TextBox textbox_testname,
            TextBox textbox_teacher, TextBox textbox_school, TextBox textbox_memo,
            CheckBox r1, CheckBox r2, TreeView treeview, TextBox textbox_img, string xml_path, string prev_testname)
        {
            this.textbox_teacher = textbox_teacher;
            this.textbox_subject = textbox_subject;
            this.textbox_school = textbox_school;
            this.textbox_level = textbox_level;
            this.textbox_memo = textbox_memo;
            this.textbox_testname = textbox_testname;
            this.r1 = r1;
            this.r2 = r2;
            this.treeview = treeview;
            this.img = textbox_img;
            this.xmlpath = xml_path;
            this.prev_testname = prev_testname;
        }

        public void Save()
        {
            ManageTest testMgr = new ManageTest(Config.TestType.choose);
            string testname, isselect, memo, school, teacher, level, order;
            string image = img.Text;
            // A checked box becomes "1" and an unchecked box becomes "2", so the flag is never
            // empty.
            if (r1.Checked)
            {
                isselect = "1";
            }
            else
            {
                isselect = "2";
            }
            if (r2.Checked)
            {
                order = "1";
            }
            else
            {
                order = "2";
            }

            memo = textbox_memo.Text;

            school = textbox_school.Text;

            teacher = textbox_teacher.Text;

            testname = textbox_testname.Text;
            // The image text is passed as typed, with no trimming and no check that the file
            // exists.
            testMgr.SaveOtherInfo(xmlpath, testname, teacher, isselect, memo, school, order, image);

            ManageTestBank testBankMgr = new ManageTestBank();
            // Level and subject come straight from the text boxes, untrimmed, and the same values
            // are used again for ShowATest below.
            testBankMgr.ModifyTestBank(textbox_level.Text, textbox_subject.Text,
                prev_testname, textbox_testname.Text);

            // 存储教师列表和学校列表
            Save_Teacher();
            // These run after the bank update, and each helper skips blank input.
            Save_School();

            if (treeview != null)
            {
                // The tree is emptied before LoadTreeView so it is rebuilt from scratch; ShowATest
                // then acts on the level and subject just saved.
                treeview.Nodes.Clear();
                testBankMgr.LoadTreeView(treeview);
                testBankMgr.ShowATest(treeview, textbox_level.Text, textbox_subject.Text);
            }
        }

        // 存储教师列表
        private void Save_Teacher()
        {
            string item = "";

            // The null check comes first so that Text is never read from a missing control.
            if (textbox_teacher == null) return;
            if (textbox_teacher.Text.Trim() != "")
            {
                item = textbox_teacher.Text.Trim();
                // Trimming happens before CR and LF are removed, so a line break inside the text
                // joins the parts with no space: " Li\r\nWang " becomes "LiWang".
                item = item.Replace('\r'.ToString(), "");
                item = item.Replace('\n'.ToString(), "");
                ManageTeacher.AddTeacher(item);
            }
        }

        // 存储学校列表
        private void Save_School()
        {
            string item = "";

            // Follows the same rules as Save_Teacher: blank input is skipped, and the text is
            // trimmed before inner line breaks are removed.
            if (textbox_school == null) return;
            if (textbox_school.Text.Trim() != "")
            {
                item = textbox_school.Text.Trim();
                item = item.Replace('\r'.ToString(), "");
                item = item.Replace('\n'.ToString(), "");
                ManageSchool.AddSchool(item);
            }
        }
    }
}
