/*
 * Keeps a list of school names in an XML file under the application's startup folder, creating a
 * file with an empty schools root when none exists. Reading returns the trimmed, non-blank text of
 * each root child. Adding appends a school element unless a child with the same trimmed text
 * exists, then saves the document. Each public method rebuilds the path and reloads the file per
 * call, sharing no state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Windows.Forms;


namespace MySimpleTest.Common
{
    internal class ManageSchool
    {
        public static List<string>  ReadSchools()
        {
            string sSchoolFileName = Application.StartupPath + DotNetPath.GetPath() + @"\Data\NewTestData\School.xml";
            if (!File.Exists(sSchoolFileName))
            {
                CreateSchoolFile();
            }

            XmlDocument xdoc = new XmlDocument();
            // With no resolver, Load does not fetch external entities or DTDs named in the file.
            xdoc.XmlResolver = null;
            xdoc.Load(sSchoolFileName);
            

            List<string> schools = new List<string>();
            
            XmlNode  root = xdoc.SelectSingleNode("schools");
            XmlNodeList nl = root.ChildNodes;
            foreach (XmlNode node in nl)
            {
                // Whitespace-only children are skipped, so an element holding only spaces adds
                // nothing.
                if (node.InnerText.Trim().Length > 0)
                {
                    schools.Add(node.InnerText.Trim());
                }
            }                       

            return schools;
        }

        private static void CreateSchoolFile()
        {
            string sSchoolFileName = Application.StartupPath + DotNetPath.GetPath() + @"\Data\NewTestData\School.xml";
            try
            {
                using (FileStream fs = new FileStream(sSchoolFileName, FileMode.OpenOrCreate))
                {
                    using (StreamWriter sw = new StreamWriter(fs, Encoding.UTF8))
                    {
                        sw.WriteLine(@"<?xml version=""1.0"" encoding=""utf-8"" ?>");
                        sw.WriteLine(@"<schools>");
                        sw.WriteLine(@"</schools>");
                        sw.Close();
                        fs.Close();
                    }
                }
            } 
            catch { }
        }

        public static void AddSchool(string schoolname)
        {
            string sSchoolFileName = Application.StartupPath + DotNetPath.GetPath() + @"\Data\NewTestData\School.xml";
            if (!File.Exists(sSchoolFileName))
            {
                CreateSchoolFile();
            }

            XmlDocument xdoc = new XmlDocument();
            xdoc.XmlResolver = null;
            xdoc.Load(sSchoolFileName);

            XmlNode root = xdoc.SelectSingleNode("schools");
            foreach (XmlNode node in root.ChildNodes)
            {
                // The match is case-sensitive after trimming, so "Oak School " matches "Oak
                // School" but "oak school" does not.
                if (node.InnerText.Trim() == schoolname.Trim())
                {
                    return;
                }
            }

            XmlElement newnode = xdoc.CreateElement("school");
            // The name is stored untrimmed, though duplicate checks and reads trim it.
            newnode.InnerText = schoolname;
            root.AppendChild(newnode);
            try
            {
                // A failed save is swallowed, so the caller cannot tell whether the name was
                // written.
                xdoc.Save(sSchoolFileName);
            }
            catch { }
        }

        
    }
}
