/*
 * These helpers share the data folders under the test executable's startup path. Parallel runs are
 * turned off because every test clears and refills those folders.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MySimpleTest.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MySimpleTest.Tests
{
    /// <summary>
    /// The data folders beside the test exe, emptied of what earlier tests wrote.
    /// </summary>
    static class Folders
    {
        public static string Startup { get { return Application.StartupPath; } }

        public static void Fresh()
        {
            // InitSystem is built first; after that only files are deleted, and subfolders stay.
            new InitSystem();
            foreach (string dir in new[] { "Data/TestData", "Data/NewTestData", "Data/System", "SimpleTest_Images" })
            {
                string full = Path.Combine(Startup, dir);
                if (Directory.Exists(full))
                    foreach (string file in Directory.GetFiles(full))
                        File.Delete(file);
            }
        }

        /// <summary>
        /// Makes a test through the bank, as 新建测试 does, and gives its file.
        /// </summary>
        public static string NewTest(string name, string showanswers = "1", string tips = "1", string cover = "")
        {
            // Fails the test if the bank rejects the name, as it does for a name already under 高中
            // and 物理, so callers reuse a name only after Fresh.
            Assert.True(new ManageTestBank().InsertNewTestBank("高中", "物理", name, "王老师", "说明", showanswers, tips, "一中", cover));
            TreeView tree = new TreeView();
            new ManageTestBank().LoadTreeView(tree);
            return (string)tree.Nodes.Cast<TreeNode>().First(l => l.Text == "高中").Nodes.Cast<TreeNode>()
                .First(s => s.Text == "物理").Nodes.Cast<TreeNode>().First(t => t.Text == name).Tag;
        }

        public static void Add(string path, Config.TestType type, params Test[] tests)
        {
            // Appends to the questions already stored for that type and writes the whole file
            // back.
            ManageTest manager = new ManageTest(type);
            manager.Load(path);
            manager.Tests.AddRange(tests);
            manager.Save(path);
        }
    }
}
