/*
 * Keeps the bank index as XML: a testbank root holds level elements, each holds subject elements,
 * and each of those holds test elements with a name and the file name of the test's own XML. New
 * tests get a randomly named file beside the index, while renames touch only the index.
 * LoadTreeView turns the index into the three-level tree the rest of the UI works from.
 */
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace MySimpleTest.Common
{
    /// <summary>
    /// 题库索引 Data\TestData\TestBank.xml: levels, their subjects, and the tests under each subject.
    /// </summary>
    class ManageTestBank
    {
        /// <summary>
        /// The index and every test file live in this folder, and tree node tags are built from it.
        /// </summary>
        private string testdir = Application.StartupPath + DotNetPath.GetPath() + "\\Data\\TestData\\";

        private XmlDocument LoadBank()
        {
            XmlDocument doc = new XmlDocument();
            // External resources are not resolved while the index loads.
            doc.XmlResolver = null;
            // A missing index behaves as an empty bank; it is first written when a test is added.
            if (File.Exists(testdir + "TestBank.xml"))
                doc.Load(testdir + "TestBank.xml");
            else
                doc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><testbank />");
            return doc;
        }

        /// <summary>
        /// Finds a child by element tag and name attribute. With create set, a missing child is
        /// appended, so the first test in a new level and subject creates both.
        /// </summary>
        private static XmlElement Child(XmlNode parent, string tag, string name, bool create)
        {
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (node.Name == tag && ((XmlElement)node).GetAttribute("name") == name)
                    return (XmlElement)node;
            }
            if (!create)
                return null;
            XmlElement element = parent.OwnerDocument.CreateElement(tag);
            element.SetAttribute("name", name);
            parent.AppendChild(element);
            return element;
        }

        /// <summary>
        /// 新建测试：写出测试文件并加入题库；名称为空或在同一级别和科目下重复时返回false。
        /// </summary>
        public bool InsertNewTestBank(string level, string subject, string testname, string teacher, string memo,
            string isselect, string charorder, string school, string cover)
        {
            level = level.Trim();
            subject = subject.Trim();
            testname = testname.Trim();
            if (level == "" || subject == "" || testname == "")
                return false;
            XmlDocument doc = LoadBank();
            // Level and subject nodes may be created here even when the duplicate check below
            // fails. The document is saved only on success, so a rejected call leaves the index
            // unchanged.
            XmlElement subjectnode = Child(Child(doc.DocumentElement, "level", level, true), "subject", subject, true);
            if (Child(subjectnode, "test", testname, false) != null)
                return false;

            string name = Commonfunction.GetRandomStr();
            string file = name + ".xml";
            // A clash on the random name gets a counter: x.xml, then x1.xml, then x2.xml.
            for (int i = 1; File.Exists(testdir + file); i++)
                file = name + i + ".xml";
            File.WriteAllText(testdir + file, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<Test><Info /><Choices /><Fills /><Judges /><Matchs /><Questions /></Test>", Encoding.UTF8);
            // The skeleton written above is filled with the test's info before the index points at
            // it.
            new ManageTest(Config.TestType.choose).SaveOtherInfo(testdir + file, testname, teacher, isselect, memo, school, charorder, cover);

            XmlElement test = Child(subjectnode, "test", testname, true);
            test.SetAttribute("file", file);
            doc.Save(testdir + "TestBank.xml");
            return true;
        }

        /// <summary>
        /// 修改题库中测试的名称
        /// </summary>
        public void ModifyTestBank(string level, string subject, string prevname, string newname)
        {
            XmlDocument doc = LoadBank();
            XmlElement levelnode = Child(doc.DocumentElement, "level", level, false);
            XmlElement subjectnode = levelnode == null ? null : Child(levelnode, "subject", subject, false);
            // Each step stays null once a level, subject or test is missing, and then nothing is
            // saved.
            XmlElement test = subjectnode == null ? null : Child(subjectnode, "test", prevname, false);
            if (test == null)
                return;
            test.SetAttribute("name", newname);
            doc.Save(testdir + "TestBank.xml");
        }

        /// <summary>
        /// 把题库载入树：级别、科目、测试；测试节点的Tag是其测试文件的路径。
        /// </summary>
        public void LoadTreeView(TreeView tree)
        {
            foreach (XmlElement level in LoadBank().DocumentElement.ChildNodes)
            {
                TreeNode levelnode = tree.Nodes.Add(level.GetAttribute("name"));
                foreach (XmlElement subject in level.ChildNodes)
                {
                    TreeNode subjectnode = levelnode.Nodes.Add(subject.GetAttribute("name"));
                    foreach (XmlElement test in subject.ChildNodes)
                    {
                        // The tag is the full path of the test file, which SelectedTest hands to
                        // the editors and the publisher.
                        subjectnode.Nodes.Add(test.GetAttribute("name")).Tag = testdir + test.GetAttribute("file");
                    }
                }
            }
        }

        /// <summary>
        /// 展开级别并选中其下的科目
        /// </summary>
        public void ShowATest(TreeView tree, string level, string subject)
        {
            foreach (TreeNode levelnode in tree.Nodes)
            {
                if (levelnode.Text != level)
                    continue;
                levelnode.Expand();
                foreach (TreeNode subjectnode in levelnode.Nodes)
                {
                    // There is no break, so if two subjects share a name the last one stays
                    // selected.
                    if (subjectnode.Text == subject)
                    {
                        subjectnode.Expand();
                        tree.SelectedNode = subjectnode;
                    }
                }
            }
        }
    }
}
