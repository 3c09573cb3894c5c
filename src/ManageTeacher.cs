/*
 * Keeps a list of teacher names in Teacher.xml under Data\NewTestData, built from the startup
 * folder plus DotNetPath.GetPath(). ReadTeachers and AddTeacher each first create the file with an
 * empty teachers root if it is missing. Both then load it with no XmlResolver: reading returns the
 * trimmed, non-empty texts of the root's children, and adding appends a teacher element unless
 * that trimmed name is already present.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Xml;
namespace MySimpleTest.Common
{
    class ManageTeacher
    {
        public static List<string> ReadTeachers()
        {
            string fileName = Application.StartupPath + DotNetPath.GetPath() + "\\Data\\NewTestData\\Teacher.xml";
            if (!File.Exists(fileName))
                CreateTeacherFile(); //如果文件不存在就创建老师名单文件
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities named in the file are not fetched.
            doc.XmlResolver = null;
            // CreateTeacherFile hides its own errors, so if it could not write the file, Load
            // throws here.
            doc.Load(fileName);
            List<string> ls = new List<string>();
            XmlNode xnode = doc.SelectSingleNode("teachers");  //获取根结点
            // Every child node is read, whatever its name, so the list is not limited to teacher
            // elements.
            XmlNodeList nlist = xnode.ChildNodes;
            foreach (XmlNode xn in nlist)
            {
                if (xn.InnerText.Trim().Length != 0)
                    ls.Add(xn.InnerText.Trim());
            }
            return ls;
        }
        private static void CreateTeacherFile()
        {
            string fileName = Application.StartupPath + DotNetPath.GetPath() + "\\Data\\NewTestData\\Teacher.xml";
            try
            {
                // OpenOrCreate does not truncate, but this method only runs when the file is
                // missing, so the file starts empty.
                FileStream fs = new FileStream(fileName, FileMode.OpenOrCreate);
                StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);
                sw.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
                sw.WriteLine("<teachers>");
                sw.WriteLine("</teachers>");
                sw.Close();
                fs.Close();
            }
            catch { }
        }
        public static void AddTeacher(string teachername)
        {
            string fileName = Application.StartupPath + DotNetPath.GetPath() + "\\Data\\NewTestData\\Teacher.xml";
            if (!File.Exists(fileName)) CreateTeacherFile();
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(fileName);
            XmlNode xnode = doc.SelectSingleNode("teachers");  //获取根结点
            foreach (XmlNode xn in xnode.ChildNodes)
            {
                // The match ignores surrounding spaces but not case: " Ann " matches "Ann", while
                // "ann" is added as a new name.
                if (xn.InnerText.Trim() == teachername.Trim())
                    return;
            }
            XmlElement xele = doc.CreateElement("teacher");
            // The name is stored untrimmed; ReadTeachers trims it when reading.
            xele.InnerText = teachername;
            xnode.AppendChild(xele);
            try
            {
                // A failed save is ignored, and the caller is not told that the name was not
                // stored.
                doc.Save(fileName);
            }
            catch { }
            
        }
    }
}
