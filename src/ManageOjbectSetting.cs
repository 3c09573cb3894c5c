/*
 * Holds sound and picture display settings as strings in public fields and keeps them in an XML
 * file under the application's startup folder. ReadOjbectSetting copies values from the file into
 * the fields, SaveObjectSetting writes the fields back, and Default replaces the file with
 * built-in values. Each of these creates the file first when it is missing. The fields start with
 * the same values NewXMLFile writes, so a new object and a new file agree.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using SwfDotNet.IO;

namespace MySimpleTest.Common
{
    /// <summary>
    /// 题库对象的设置
    /// </summary>
    public class ManageOjbectSetting
    {
        /// <summary>
        /// Path
        /// </summary>
        string path = System.Windows.Forms.Application.StartupPath + DotNetPath.GetPath() + "\\Data\\System\\ObjectSetting.xml";
        /// <summary>
        /// 音乐自动播放
        /// </summary>
        public string autoplay = "0";
        /// <summary>
        /// 音频播放控件可见
        /// </summary>
        public string visible = "1";
        /// <summary>
        /// 创建一个新的文件
        /// </summary>
        private void NewXMLFile()
        {
            // Returning early keeps an existing file, so Default must delete the file before
            // calling this to reset it.
            if (System.IO.File.Exists(path))
            {
                return;
            }
            FileStream fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);
            // Each value is written on its own line, so after loading, the element text includes
            // line breaks; ReadOjbectSetting strips them.
            sw.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
            sw.WriteLine("<setting>");
            sw.WriteLine("<sound>");
            sw.WriteLine("<autoplay>");
            sw.WriteLine("0");
            sw.WriteLine("</autoplay>");
            sw.WriteLine("<visible>");
            sw.WriteLine("1");
            sw.WriteLine("</visible>");
            sw.WriteLine("</sound>");
            sw.WriteLine("<picture>");
            sw.WriteLine("<max_width>");
            sw.WriteLine("400");
            sw.WriteLine("</max_width>");
            sw.WriteLine("<max_height>");
            sw.WriteLine("300");
            sw.WriteLine("</max_height>");
            sw.WriteLine("<shorten>");
            sw.WriteLine("50");
            sw.WriteLine("</shorten>");
            sw.WriteLine("</picture>");
            sw.WriteLine("</setting>");
            // Closing the writer flushes the buffered text to the file; the stream is closed after
            // it.
            sw.Close();
            fs.Close();
        }
        public void Default()
        {
            // A failure to delete or recreate the file is thrown to the caller.
            //如果存在配置文件，则删除文件
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
            //创建新文件
            NewXMLFile();
        }
        /// <summary>
        /// 读取对象配置文件的属性
        /// </summary>
        public void ReadOjbectSetting()
        {
            //如果配置文件不存在，则新建
            if (!System.IO.File.Exists(path))
            {
                // A missing file is created with defaults, and the fields are left as they are
                // rather than read back.
                NewXMLFile();
                return;
            }
            XmlDocument doc = new XmlDocument();

            doc.Load(path);

            //得到根目录
            XmlNode xnRoot = doc.DocumentElement;

            //得到根目录的节点
            //读取sound的设置
            XmlNode xn = xnRoot.SelectSingleNode("sound");
            // The file needs sound and picture elements under its root; if either is missing,
            // SelectSingleNode returns null and reading ChildNodes throws.
            XmlNodeList xnlTest = xn.ChildNodes;
            // Children are taken by position, not by name: autoplay first, then visible. With any
            // other child count the fields keep their current values.
            if (xnlTest.Count == 2)
            {
                // Only carriage returns and line feeds are removed, not spaces, so a line break, 0
                // and a line break becomes 0.
                this.autoplay = xnlTest[0].InnerText.Replace('\r'.ToString(), "").Replace('\n'.ToString(), "");
                this.visible = xnlTest[1].InnerText.Replace('\r'.ToString(), "").Replace('\n'.ToString(), "");
            }
            //读取picture的设置
            xn = xnRoot.SelectSingleNode("picture");
            xnlTest = xn.ChildNodes;
            // The same positional rule applies here: width, height, then shorten, read only when
            // exactly three children exist.
            if (xnlTest.Count == 3)
            {
                this.max_width = xnlTest[0].InnerText.Replace('\r'.ToString(), "").Replace('\n'.ToString(), "");
                this.max_height = xnlTest[1].InnerText.Replace('\r'.ToString(), "").Replace('\n'.ToString(), "");
                this.shorten = xnlTest[2].InnerText.Replace('\r'.ToString(), "").Replace('\n'.ToString(), "");
            }

        }
        /// <summary>
        /// 保存对象设置
        /// </summary>
        public void SaveObjectSetting()
        {
            //如果配置文件不存在，则新建
            // A failure to create or write the file is thrown to the caller.
            if (!System.IO.File.Exists(path))
            {
                NewXMLFile();
            }
            XmlDocument doc = new XmlDocument();

            doc.Load(path);

            //得到根目录
            XmlNode xnRoot = doc.DocumentElement;

            //得到根目录的节点
            //保存sound的设置
            XmlNode xn = xnRoot.SelectSingleNode("sound");
            XmlNodeList xnlTest = xn.ChildNodes;
            if (xnlTest.Count == 2)
            {
                // Setting InnerText replaces the whole child content, so the line breaks written
                // by NewXMLFile are gone after the first save.
                xnlTest[0].InnerText = this.autoplay;
                xnlTest[1].InnerText = this.visible;
            }
            //保存picture的设置
            xn = xnRoot.SelectSingleNode("picture");
            xnlTest = xn.ChildNodes;
            if (xnlTest.Count == 3)
            {
                xnlTest[0].InnerText = this.max_width;
                xnlTest[1].InnerText = this.max_height;
                xnlTest[2].InnerText = this.shorten;
            }
            //保存
            doc.Save(path);
        }
        /// <summary>
        /// 显示图片大小
        /// </summary>
        public string max_width = "400";
        /// <summary>
        /// 显示图片大小
        /// </summary>
        public string max_height = "300";
        /// <summary>
        /// Like the other settings, this is kept as text and saved without any check that it is a
        /// number.
        /// </summary>
        public string shorten = "50";
    }
}
