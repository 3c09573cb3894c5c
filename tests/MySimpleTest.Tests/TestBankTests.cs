/*
 * Exercises creating, editing and listing tests in the bank through the WinForms managers, using
 * bare controls as input so that no form has to be shown. Results are checked in three places. The
 * first is TestBank.xml under Data/TestData, where each test element names its own file. The
 * second is the TreeView of level, subject and test nodes, whose test nodes carry the file path in
 * Tag, and the third is the teacher and school lists.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using MySimpleTest.Common;
using Xunit;

namespace MySimpleTest.Tests
{
    public class TestBankTests
    {
        public TestBankTests()
        {
            // A new instance is built for every [Fact], so each test starts from freshly reset
            // folders.
            Folders.Fresh();
        }

        [Fact]
        public void NewTestGoesIntoBankFileListsAndTree()
        {
            TreeView tree = new TreeView();
            ComboBox level = new ComboBox(), subject = new ComboBox(), teacher = new ComboBox(), school = new ComboBox();
            TextBox name = new TextBox(), memo = new TextBox(), img = new TextBox();
            CheckBox r1 = new CheckBox(), r2 = new CheckBox();
            ManageNewTest manager = new ManageNewTest(level, subject, name, teacher, school, memo, r1, r2, tree, img);
            // InitNewTest runs before the controls are filled, so the values typed afterwards are
            // the ones SaveNewTest stores.
            manager.InitNewTest();
            level.Text = "初中";
            subject.Text = "数学";
            name.Text = "期中测试";
            teacher.Text = "王老师";
            school.Text = "一中";
            memo.Text = "九十分钟";
            // With r1 checked, the test reads back feedbackinfo "1" and tip "2"; the edit test
            // checks r2 and gets the reverse.
            r1.Checked = true;

            Assert.True(manager.SaveNewTest());

            XmlDocument bank = new XmlDocument();
            bank.Load(Path.Combine(Folders.Startup, "Data/TestData/TestBank.xml"));
            // The bank nests test under subject under level, each keyed by its name attribute; the
            // file attribute is relative to Data/TestData.
            XmlElement entry = (XmlElement)bank.SelectSingleNode("/testbank/level[@name='初中']/subject[@name='数学']/test[@name='期中测试']");
            Assert.NotNull(entry);
            Assert.True(File.Exists(Path.Combine(Folders.Startup, "Data/TestData", entry.GetAttribute("file"))));

            TreeNode node = tree.Nodes[0].Nodes[0].Nodes[0];
            Assert.Equal("期中测试", node.Text);
            // After saving, the subject node is selected, not the new test node.
            Assert.Same(tree.Nodes[0].Nodes[0], tree.SelectedNode);
            ManageTest test = new ManageTest(Config.TestType.choose);
            test.Load((string)node.Tag);
            Assert.Equal(new[] { "期中测试", "王老师", "1", "九十分钟", "一中", "2", "" },
                new[] { test.testname, test.teachername, test.feedbackinfo, test.otherinfo, test.school, test.tip, test.backgraphics });
            Assert.Equal(new[] { "王老师" }, ManageTeacher.ReadTeachers());
            Assert.Equal(new[] { "一中" }, ManageSchool.ReadSchools());
        }

        [Fact]
        public void EditRenamesEntryAndRewritesInfo()
        {
            string path = Folders.NewTest("期中测试");
            TreeView tree = new TreeView();
            // ManageEditTest takes plain TextBoxes where ManageNewTest takes ComboBoxes for level,
            // subject, teacher and school.
            TextBox level = new TextBox(), subject = new TextBox(), name = new TextBox(), teacher = new TextBox(),
                school = new TextBox(), memo = new TextBox(), img = new TextBox();
            CheckBox r1 = new CheckBox(), r2 = new CheckBox();
            level.Text = "高中";
            subject.Text = "物理";
            name.Text = "期末测试";
            teacher.Text = "李老师";
            school.Text = "二中";
            memo.Text = "新说明";
            r2.Checked = true;

            ManageEditTest edit = new ManageEditTest(level, subject, name, teacher, school, memo, r1, r2, tree, img, path, "期中测试");
            edit.Save();

            // Single() proves the rename replaced the old entry instead of adding one, and the
            // unchanged Tag shows the file keeps its path while only the stored name changes.
            TreeNode node = tree.Nodes[0].Nodes[0].Nodes.Cast<TreeNode>().Single();
            Assert.Equal("期末测试", node.Text);
            Assert.Equal(path, node.Tag);
            ManageTest test = new ManageTest(Config.TestType.choose);
            test.Load(path);
            Assert.Equal(new[] { "期末测试", "李老师", "2", "新说明", "二中", "1" },
                new[] { test.testname, test.teachername, test.feedbackinfo, test.otherinfo, test.school, test.tip });
            Assert.Contains("李老师", ManageTeacher.ReadTeachers());

            using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read)) // locked: the save fails and says so
                Assert.Throws<IOException>(() => edit.Save());
        }

        [Fact]
        public void BankRefusesBlankAndRepeatedNamesAndKeepsSubjectsUnderOneLevel()
        {
            ManageTestBank bank = new ManageTestBank();
            // A whitespace-only name and an empty level are refused, a repeat under the same level
            // and subject is refused, and the same name under another subject is accepted.
            Assert.False(bank.InsertNewTestBank("高中", "物理", "  ", "", "", "1", "1", "", ""));
            Assert.False(bank.InsertNewTestBank("", "物理", "测验", "", "", "1", "1", "", ""));
            Assert.True(bank.InsertNewTestBank("高中", "物理", "测验", "", "", "1", "1", "", ""));
            Assert.False(bank.InsertNewTestBank("高中", "物理", "测验", "", "", "1", "1", "", ""));
            Assert.True(bank.InsertNewTestBank("高中", "化学", "测验", "", "", "1", "1", "", ""));

            TreeView tree = new TreeView();
            bank.LoadTreeView(tree);
            TreeNode level = tree.Nodes.Cast<TreeNode>().Single();
            // Both subjects sit under a single level node in insertion order, and their two tests
            // point at different files.
            Assert.Equal(new[] { "物理", "化学" }, level.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.NotEqual(level.Nodes[0].Nodes[0].Tag, level.Nodes[1].Nodes[0].Tag);
            // TestData holds TestBank.xml plus one file per test, so subtracting one counts the
            // two tests.
            Assert.Equal(2, Directory.GetFiles(Path.Combine(Folders.Startup, "Data/TestData")).Length - 1);
        }
    }
}
