/*
 * Edits the questions of one type in a test file through ManageTest, which holds the question
 * list, the shown index edittest, and the load and save calls. The fields show the question held
 * in current. Each move first copies the fields back with Keep, then ShowTest takes the next
 * question and redraws the list. Saving rebuilds fill answers, pads choose and match tips, runs
 * the manager's checks, writes the file and reloads it with the same question shown.
 */
using System;
using System.IO;
using System.Windows.Forms;
using MySimpleTest.Common;

namespace MySimpleTest
{
    /// <summary>
    /// 试题编辑：one form for the five question types of a test.
    /// </summary>
    public class EditTestForm : Form
    {
        // in the order of Config.TestType
        private static readonly string[] answer_tips = {
            "答案：选项______1______选项______0（1为正确选项）",
            "答案：由题目中的______答案______生成（多个答案用,分隔）",
            "答案：参考答案",
            "答案：左项______右项______左项______右项",
            "答案：1 正确，0 错误" };

        private ManageTest manager;
        private string path;
        /// <summary>
        /// The question whose text is in the fields; when it is null, Keep does nothing.
        /// </summary>
        private Test current;
        private ListView listview = new ListView();
        private TextBox title = new TextBox();
        private TextBox answer = new TextBox();
        private TextBox feedback = new TextBox();
        private TextBox back_correct = new TextBox();
        private TextBox back_error = new TextBox();
        private ToolStripComboBox point = new ToolStripComboBox();
        private ComboBox difficulty = new ComboBox();
        private int top = 35;

        internal EditTestForm(Config.TestType type, string path)
        {
            this.path = path;
            manager = new ManageTest(type);
            manager.Load(path);
            Text = "试题编辑 - " + manager.testname;
            ClientSize = new System.Drawing.Size(760, 470);
            ToolStrip toolstrip = new ToolStrip();
            // Keep runs before every move so that typed text lands in the question being left
            // instead of being lost.
            toolstrip.Items.Add("第一题", null, delegate { Keep(); ShowTest(manager.First()); });
            toolstrip.Items.Add("上一题", null, delegate { Keep(); ShowTest(manager.Prev()); });
            toolstrip.Items.Add("下一题", null, delegate { Keep(); ShowTest(manager.Next()); });
            toolstrip.Items.Add("最后一题", null, delegate { Keep(); ShowTest(manager.Final()); });
            toolstrip.Items.Add("新建", null, delegate { Keep(); ShowTest(manager.NewTest()); });
            toolstrip.Items.Add("删除", null, delegate
            {
                // There is no Keep here, because the removed question's edits go with it. The
                // shown index is then looked up again, falling back to the first question when
                // GetTest gives null.
                manager.RemoveTest(current);
                ShowTest(manager.GetTest(manager.edittest) ?? manager.First());
            });
            toolstrip.Items.Add("保存", null, delegate { SaveTests(); });
            toolstrip.Items.Add("插入文件", null, delegate { InsertFile(); });
            toolstrip.Items.Add(new ToolStripLabel("分值："));
            for (int i = 1; i <= 10; i++)
                point.Items.Add(i.ToString());
            point.Width = 50;
            toolstrip.Items.Add(point);

            listview.View = View.Details;
            listview.FullRowSelect = true;
            listview.HideSelection = false;
            listview.Columns.Add("序号", 40);
            listview.Columns.Add("试题", 200);
            listview.SetBounds(10, top, 250, 425);
            listview.Click += delegate
            {
                if (listview.SelectedIndices.Count == 0)
                    return;
                Keep();
                // The list row index is used directly as edittest, so the list must stay in the
                // manager's order; ShowInListView redraws it on every ShowTest.
                manager.edittest = listview.SelectedIndices[0];
                ShowTest(manager.GetTest(manager.edittest));
            };
            Controls.Add(listview);
            Field("题目", title, 90);
            Field(answer_tips[(int)type], answer, 60);
            Field(type == Config.TestType.choose || type == Config.TestType.match
                ? "提示：每个选项（每对）一条，用______分隔" : "提示", feedback, 50);
            Field("正确信息", back_correct, 20);
            Field("错误信息", back_error, 20);
            Field("难度", difficulty, 20);
            difficulty.DropDownStyle = ComboBoxStyle.DropDownList;
            Commonfunction.SetDifficulty(difficulty);
            Controls.Add(toolstrip);
            ShowTest(manager.First());
        }

        /// <summary>
        /// Stacks a caption and its control at x 270 using the running top. For example, the first
        /// call puts the caption at 35 and the title box at 55 with height 90, leaving top at 153.
        /// Text boxes taller than 20 become multiline with a vertical scroll bar.
        /// </summary>
        private void Field(string caption, Control control, int height)
        {
            Label label = new Label();
            label.Text = caption;
            label.SetBounds(270, top, 480, 18);
            top += 20;
            if (control is TextBox && height > 20)
            {
                ((TextBox)control).Multiline = true;
                ((TextBox)control).ScrollBars = ScrollBars.Vertical;
            }
            control.SetBounds(270, top, 480, height);
            top += height + 8;
            Controls.Add(label);
            Controls.Add(control);
        }

        private void ShowTest(Test test)
        {
            current = test;
            manager.ShowInListView(listview);
            if (test == null)
                return;
            title.Text = test.title;
            answer.Text = test.answer;
            feedback.Text = test.feedback;
            back_correct.Text = test.back_correct;
            back_error.Text = test.back_error;
            int value;
            // A point that is not a number leaves value at 0 when it is passed to SetComboBox.
            int.TryParse(test.point, out value);
            Commonfunction.SetComboBox(value, point);
            difficulty.SelectedIndex = Commonfunction.GetSelectDifficlut(test.difficlut);
            if (manager.edittest < listview.Items.Count)
                listview.Items[manager.edittest].Selected = true;
        }

        /// <summary>
        /// Keeps what was typed in the question shown.
        /// </summary>
        private void Keep()
        {
            if (current == null)
                return;
            current.title = title.Text;
            current.answer = answer.Text;
            current.feedback = feedback.Text;
            current.back_correct = back_correct.Text;
            current.back_error = back_error.Text;
            // The point is taken from the combo box text, trimmed, so a typed value is kept as
            // well as a listed one. The difficulty goes through the other overload of
            // GetSelectDifficlut, from list index back to the stored form.
            current.point = point.Text.Trim();
            current.difficlut = Commonfunction.GetSelectDifficlut(difficulty.SelectedIndex);
        }

        private void SaveTests()
        {
            Keep();
            foreach (Test test in manager.Tests)
            {
                if (manager.Testtype == Config.TestType.fill)
                {
                    // A fill answer is rebuilt from its title, taking the odd-indexed pieces of
                    // GetSeparateString as the blanks. A title in 3 pieces gives one blank, piece
                    // 1; a title in 5 pieces gives pieces 1 and 3.
                    string[] parts = Commonfunction.GetSeparateString(test.title);
                    string[] blanks = new string[parts.Length / 2];
                    for (int i = 0; i < blanks.Length; i++)
                        blanks[i] = parts[2 * i + 1];
                    test.answer = string.Join(Config.Spearate, blanks);
                }
                else if (manager.Testtype == Config.TestType.choose || manager.Testtype == Config.TestType.match)
                {
                    // one tip for each option or pair, empty ones kept
                    string[] tips = new string[Commonfunction.GetSeparateString(test.answer).Length / 2];
                    // With an answer in 4 pieces, tips has length 2. Typed tips beyond that are
                    // dropped and missing ones become empty strings, so tip i always lines up with
                    // option i.
                    string[] typed = Commonfunction.GetSeparateString(test.feedback);
                    for (int i = 0; i < tips.Length; i++)
                        tips[i] = i < typed.Length ? typed[i] : "";
                    test.feedback = string.Join(Config.Spearate, tips);
                }
            }
            if (manager.Testtype == Config.TestType.choose)
                manager.CheckChoose();
            else if (manager.Testtype == Config.TestType.fill)
                manager.CheckFill();
            else if (manager.Testtype == Config.TestType.match)
                manager.CheckMatch();
            try
            {
                manager.Save(path);
            }
            catch (Exception e)
            {
                MessageBox.Show(this, "保存失败：" + e.Message, Text);
                return;
            }
            // edittest is saved before Load and set back after it, so the same question is shown
            // after the reload. If it no longer exists, the first question is shown.
            int shown = manager.edittest;
            manager.Load(path);
            manager.edittest = shown;
            ShowTest(manager.GetTest(shown) ?? manager.First());
        }

        private void InsertFile()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            if (dialog.ShowDialog(this) != DialogResult.OK)
                return;
            // The chosen file is copied into this folder, created when missing, under a random
            // name. On a clash a counter is appended, so the name tries name.png, then name1.png,
            // then name2.png.
            string dir = Application.StartupPath + Config.publish_fold;
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            string name = Commonfunction.GetRandomStr();
            string filename = name + Path.GetExtension(dialog.FileName);
            for (int i = 1; File.Exists(dir + filename); i++)
                filename = name + i + Path.GetExtension(dialog.FileName);
            File.Copy(dialog.FileName, dir + filename);
            ManageOjbectSetting setting = new ManageOjbectSetting();
            setting.ReadOjbectSetting();
            // The text from SetFileInfo, built with the current media settings, replaces the
            // selection in the title box or goes in at the caret.
            title.SelectedText = Commonfunction.SetFileInfo(dialog.FileName, setting, filename);
        }
    }
}
