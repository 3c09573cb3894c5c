/*
 * The theme list is the subfolders of Data\Publish. OK asks for an .html path and calls Publish,
 * which writes the page with Publish_html and then copies its resources into a folder beside the
 * page.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using MySimpleTest.Common;

namespace MySimpleTest
{
    /// <summary>
    /// 发布：the theme and the order, then the page X.html and its folder X.files.
    /// </summary>
    public class PublishForm : Form
    {
        internal PublishForm(string testfile)
        {
            Text = "发布";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(280, 110);
            Label label = new Label();
            label.Text = "主题：";
            label.SetBounds(10, 13, 50, 20);
            ComboBox theme = new ComboBox();
            theme.DropDownStyle = ComboBoxStyle.DropDownList;
            theme.SetBounds(60, 10, 200, 22);
            foreach (string dir in Directory.GetDirectories(Application.StartupPath + DotNetPath.GetPath() + "\\Data\\Publish"))
                theme.Items.Add(Path.GetFileName(dir));
            // With no theme folders nothing is selected, and OK returns without publishing.
            if (theme.Items.Count > 0)
                theme.SelectedIndex = 0;
            CheckBox sort = new CheckBox();
            sort.Text = "按难度排序";
            sort.SetBounds(60, 40, 200, 22);
            Button ok = new Button();
            ok.Text = "发布";
            ok.SetBounds(100, 72, 80, 26);
            ok.Click += delegate
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Filter = "html|*.html";
                if (theme.SelectedItem == null || dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                if (Publish(testfile, dialog.FileName, sort.Checked, (string)theme.SelectedItem))
                {
                    MessageBox.Show(this, "发布完成：" + dialog.FileName, Text);
                    DialogResult = DialogResult.OK;
                }
            };
            Button cancel = new Button();
            cancel.Text = "取消";
            cancel.SetBounds(190, 72, 80, 26);
            cancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { label, theme, sort, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Writes the page and fills X.files with the media the test uses, the stylesheet, the
        /// theme's answer image and the background image.
        /// </summary>
        internal static bool Publish(string testfile, string html, bool sort, string theme)
        {
            // When the page is not written, nothing is copied and false is returned.
            if (!new Publish_html(testfile, html, sort, theme).ToHtml())
                return false;
            // The folder is named after the page, so out\page.html gives out\page.files.
            // CreateDirectory leaves an existing folder as it is, and every copy below overwrites,
            // so publishing again to the same path works.
            string files = Path.ChangeExtension(html, null) + ".files";
            Directory.CreateDirectory(files);
            string media = Application.StartupPath + Config.publish_fold;
            ImageFunction images = new ImageFunction();
            // Only images both named in the test XML and present in the media folder are copied.
            // Unused files stay behind, and a missing media folder means no images are copied.
            ArrayList have = Directory.Exists(media) ? images.GetImageFromDirectory(media) : new ArrayList();
            foreach (string name in images.GetImageFromXML(testfile))
            {
                if (have.Contains(name))
                    File.Copy(media + name, Path.Combine(files, name), true);
            }
            string data = Application.StartupPath + DotNetPath.GetPath() + "\\Data\\Publish\\";
            File.Copy(Application.StartupPath + DotNetPath.GetPath() + Config.cssfile, Path.Combine(files, Config.cssdestifilename), true);
            // The answer image is copied only when the chosen theme has one.
            if (File.Exists(data + theme + "\\answer.gif"))
                File.Copy(data + theme + "\\answer.gif", Path.Combine(files, "answer.gif"), true);
            // The choose type is used here only to read the test's info, such as the background
            // image path.
            ManageTest test = new ManageTest(Config.TestType.choose);
            test.Load(testfile);
            // The background keeps its extension under a fixed base name, so a .jpg cover becomes
            // Config.back_graphics_name_noextend plus .jpg.
            if (test.backgraphics != "" && File.Exists(test.backgraphics))
                File.Copy(test.backgraphics, Path.Combine(files, Config.back_graphics_name_noextend + Path.GetExtension(test.backgraphics)), true);
            return true;
        }
    }
}
