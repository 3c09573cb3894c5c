/*
 * Backs the dialog that creates a new test. InitNewTest fills the school and teacher combo boxes
 * from their stored lists and selects the first entry of each. SaveNewTest turns two checkboxes
 * into "1"/"2" flags and keeps the cover path only if that file exists. It then inserts the test
 * through ManageTestBank. Only when the insert succeeds does it add the teacher and school to
 * their lists and refresh the tree view. When the insert fails it returns false, and the lists and
 * tree are left as they were.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace MySimpleTest.Common
{
    /// <summary>
    /// Like ManageEditTest, it holds references to the dialog controls and reads their current
    /// values only when asked.
    /// </summary>
    internal class ManageNewTest
    {
        private ComboBox comboBox_level;
        private ComboBox comboBox_subject;
        private TextBox textbox_testname;
        private ComboBox comboBox_teacher;
        private ComboBox comboBox_school;
        private TextBox textbox_memo;
        private CheckBox r1;
        private CheckBox r2;
        private TreeView treeview;
        private TextBox img;

        public ManageNewTest(ComboBox comboBox_level, ComboBox comboBox_subject, TextBox textbox_testname,
            ComboBox comboBox_teacher, ComboBox comboBox_school, TextBox textbox_memo,
            CheckBox r1, CheckBox r2, TreeView treeview, TextBox textbox_img)
        {
            this.comboBox_teacher = comboBox_teacher;
            this.comboBox_subject = comboBox_subject;
            this.comboBox_school = comboBox_school;
            this.comboBox_level = comboBox_level;
            this.textbox_memo = textbox_memo;
            this.textbox_testname = textbox_testname;
            this.r1 = r1;
            this.r2 = r2;
            this.treeview = treeview;
            this.img = textbox_img;

        }

        /// <summary>
        /// Items are appended without clearing first, so each call adds the stored entries again.
        /// </summary>
        public void InitNewTest()
        {
            Init_ComboBox_School();
            Init_ComboBox_Teacher();
        }

        private void Init_ComboBox_Teacher()
        {
            // 从教师表中读出教师列表
            if (comboBox_teacher != null)
            {
                System.Collections.Generic.List<string> teachers = ManageTeacher.ReadTeachers();
                // Entries keep the order ReadTeachers returns them in.
                foreach (string tchr in teachers)
                {
                    comboBox_teacher.Items.Add(tchr);
                }
                // The guard matters because setting SelectedIndex to 0 on an empty ComboBox throws
                // ArgumentOutOfRangeException.
                if (teachers.Count != 0)
                {
                    comboBox_teacher.SelectedIndex = 0;
                }
            }
        }

        private void Init_ComboBox_School()
        {
            // 从学校表中读出学校列表
            if (comboBox_teacher != null)
            {
                System.Collections.Generic.List<string> schools = ManageSchool.ReadSchools();
                foreach (string scl in schools)
                {
                    comboBox_school.Items.Add(scl);
                }
                // The same empty-list guard as for teachers keeps SelectedIndex from being set to
                // 0 when there are no schools.
                if (schools.Count != 0)
                {
                    comboBox_school.SelectedIndex = 0;
                }
            }
        }

        // 保存新建测试
        public bool SaveNewTest()
        {
            string isselect;
            // Both flags use the same encoding as the edit path: checked gives "1", unchecked
            // gives "2".
            if (r1.Checked)
            {
                isselect = "1";
            }
            else
            {
                isselect = "2";
            }
            string charorder;
            if (r2.Checked)
            {
                charorder = "1";
            }
            else
            {
                charorder = "2";
            }
            string cover;
            // The cover is the trimmed path only if that file exists; blank text or a missing file
            // both give "". For example, " C:\a.png " naming an existing file is stored as
            // "C:\a.png".
            if (img.Text.Trim() != "")
            {
                if (File.Exists(img.Text.Trim()))
                {
                    cover = img.Text.Trim();
                }
                else
                {
                    cover = "";
                }
            }
            else
            {
                cover = "";
            }
            ManageTestBank testbank = new ManageTestBank();
            // Level, subject, name, teacher, memo and school go to the insert as typed, untrimmed;
            // a false result ends the save at once.
            bool result = testbank.InsertNewTestBank(comboBox_level.Text, comboBox_subject.Text, textbox_testname.Text,
                comboBox_teacher.Text, textbox_memo.Text, isselect, charorder, comboBox_school.Text,cover);
            if (!result)
            {
                return false;
            }
            // 成功保存新建测试
            // 存储教师和学校列表
            Save_ComboBox_Teacher();
            Save_ComboBox_School();
            if (treeview != null)
            {
                treeview.Nodes.Clear();
                testbank.LoadTreeView(treeview);
                // Here level and subject are trimmed before ShowATest, unlike the untrimmed values
                // passed to the insert.
                testbank.ShowATest(treeview, comboBox_level.Text.Trim(), comboBox_subject.Text.Trim());
            }
            return true;
        }

        // 存储教师列表
        private void Save_ComboBox_Teacher()
        {
            string item = "";

            if (comboBox_teacher == null) return;
            // Blank teacher text is skipped; otherwise it is trimmed and inner CR/LF characters
            // are removed before it is stored.
            if (comboBox_teacher.Text.Trim() != "")
            {
                item = comboBox_teacher.Text.Trim();
                item = item.Replace('\r'.ToString(), "");
                item = item.Replace('\n'.ToString(), "");
                ManageTeacher.AddTeacher(item);
            }
        }

        // 存储学校列表
        private void Save_ComboBox_School()
        {
            string item = "";

            if (comboBox_school == null) return;
            // The school text gets the same blank check and line-break removal as the teacher
            // text.
            if (comboBox_school.Text.Trim() != "")
            {
                item = comboBox_school.Text.Trim();
                item = item.Replace('\r'.ToString(), "");
                item = item.Replace('\n'.ToString(), "");
                ManageSchool.AddSchool(item);
            }
        }
    }
}
