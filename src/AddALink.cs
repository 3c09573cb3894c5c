using System;
using System.Windows.Forms;

namespace MySimpleTest
{
    /// <summary>
    /// 插入链接：asks for the text of a link to an inserted file.
    /// </summary>
    public class AddALink : Form
    {
        private TextBox textbox_link = new TextBox();

        /// <summary>
        /// The text typed, empty when nothing was typed.
        /// </summary>
        public string Link = "";

        public AddALink()
        {
            Text = "插入链接";
            ClientSize = new System.Drawing.Size(320, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Label label = new Label();
            label.Text = "链接文字：";
            label.SetBounds(10, 14, 70, 20);
            textbox_link.SetBounds(80, 10, 230, 20);
            Button ok = new Button();
            ok.Text = "确定";
            ok.SetBounds(230, 44, 80, 26);
            ok.Click += delegate { Link = textbox_link.Text.Trim(); DialogResult = DialogResult.OK; };
            AcceptButton = ok;
            Controls.AddRange(new Control[] { label, textbox_link, ok });
        }
    }
}
