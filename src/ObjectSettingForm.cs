/*
 * ShowSetting reads the stored media settings into the controls, Save writes the trimmed text and
 * the two flags back, and 默认值 restores the defaults and rereads them. Flags are kept as the
 * strings "1" and "0".
 */
using System;
using System.Windows.Forms;
using MySimpleTest.Common;

namespace MySimpleTest
{
    /// <summary>
    /// 设置：how inserted sounds and pictures are shown (ManageOjbectSetting).
    /// </summary>
    public class ObjectSettingForm : Form
    {
        private ManageOjbectSetting setting = new ManageOjbectSetting();
        private CheckBox autoplay = new CheckBox();
        private CheckBox visible = new CheckBox();
        private TextBox max_width = new TextBox();
        private TextBox max_height = new TextBox();
        private TextBox shorten = new TextBox();

        public ObjectSettingForm()
        {
            Text = "设置";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(300, 200);
            autoplay.Text = "声音自动播放";
            autoplay.SetBounds(10, 10, 130, 22);
            visible.Text = "显示播放控件";
            visible.SetBounds(150, 10, 130, 22);
            Controls.AddRange(new Control[] { autoplay, visible });
            Field("图片最大宽度", max_width, 40);
            Field("图片最大高度", max_height, 70);
            Field("缩放比例(%)", shorten, 100);
            Button save = new Button();
            save.Text = "保存";
            save.SetBounds(30, 160, 80, 26);
            save.Click += delegate
            {
                // Text boxes are stored as typed apart from trimming; no number check is made
                // here.
                setting.autoplay = autoplay.Checked ? "1" : "0";
                setting.visible = visible.Checked ? "1" : "0";
                setting.max_width = max_width.Text.Trim();
                setting.max_height = max_height.Text.Trim();
                setting.shorten = shorten.Text.Trim();
                try
                {
                    setting.SaveObjectSetting();
                    // Setting DialogResult closes the modal dialog only after a successful save;
                    // on an exception the dialog stays open with the message.
                    DialogResult = DialogResult.OK;
                }
                catch (Exception e)
                {
                    MessageBox.Show(this, "保存失败：" + e.Message, Text);
                }
            };
            Button reset = new Button();
            reset.Text = "默认值";
            reset.SetBounds(120, 160, 80, 26);
            reset.Click += delegate
            {
                try
                {
                    // Even when Default throws, a fresh ManageOjbectSetting is made and reread, so
                    // the controls show whatever is stored.
                    setting.Default();
                }
                catch (Exception e)
                {
                    MessageBox.Show(this, "恢复默认值失败：" + e.Message, Text);
                }
                setting = new ManageOjbectSetting();
                ShowSetting();
            };
            Button cancel = new Button();
            cancel.Text = "取消";
            cancel.SetBounds(210, 160, 80, 26);
            cancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { save, reset, cancel });
            // Escape closes the dialog through the cancel button.
            CancelButton = cancel;
            ShowSetting();
        }

        /// <summary>
        /// Puts a caption and its box on one row at y. The label sits 3 px lower so its text lines
        /// up with the text in the box.
        /// </summary>
        private void Field(string caption, TextBox textbox, int y)
        {
            Label label = new Label();
            label.Text = caption + "：";
            label.SetBounds(10, y + 3, 110, 20);
            textbox.SetBounds(120, y, 100, 20);
            Controls.Add(label);
            Controls.Add(textbox);
        }

        private void ShowSetting()
        {
            // Reread on every call, so after a reset the values come from storage and not from
            // this instance's fields.
            setting.ReadOjbectSetting();
            autoplay.Checked = setting.autoplay == "1";
            visible.Checked = setting.visible == "1";
            max_width.Text = setting.max_width;
            max_height.Text = setting.max_height;
            shorten.Text = setting.shorten;
        }
    }
}
