/*
 * Keeps the in-memory list of questions for one question type and syncs it with an XML file that
 * must already exist. Load fills the header fields from the Info element by child position, then
 * fills the list from the section chosen by the type. Save rewrites only that section, and
 * SaveOtherInfo rewrites Info in the order Load expects. The edittest cursor is shared by the
 * navigation methods, NewTest and RemoveTest, while the Check methods delete malformed questions
 * from the list before use.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;

namespace MySimpleTest.Common
{
    class ManageTest
    {
        #region 初始化
        /// <summary>
        /// Chosen at construction; it decides which XML section Load and Save touch, so changing
        /// Testtype between them writes the loaded list into another section.
        /// </summary>
        private Config.TestType type;   //獲取題型
        /// <summary>
        /// Index of the question being edited; it stays 0 when the list is empty. Only the
        /// navigation methods, NewTest and RemoveTest move it.
        /// </summary>
        public int edittest;
        public Config.TestType Testtype
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        private List<Test> tests = new List<Test>();    //試題列表
        public string testname = "";   //考試的名稱
        public string teachername = "";  //教師的名稱
        public string feedbackinfo = "";    //反饋信息
        public string otherinfo = "";   //其它信息
        public string school = "";
        public string tip = "";
        public string backgraphics = "";

        /// <summary>
        /// 創建試題管理器
        /// </summary>
        /// <param name="type">試題類型</param>
        public ManageTest(Config.TestType type)
        {
            this.type = type;
        }
        #endregion

        /// <summary>
        /// 載入試題數據
        /// </summary>
        /// <param name="path">試題路徑</param>
        public void Load(string path)
        {
            // A missing file returns before Clear, so the current list and header fields stay as
            // they were.
            if (!File.Exists(path))
                return;
            tests.Clear();
            XmlDocument document = new XmlDocument();
            document.Load(path);
            XmlNode dm = document.DocumentElement;
            XmlNode inf = dm.SelectSingleNode("Info");
            // The Info children are read by position, not by name. The order has to match what
            // SaveOtherInfo writes: test info, teacher, feedback, other, school, tip, background.
            // CR and LF are stripped, so "a\r\nb" becomes "ab".
            XmlNodeList nodes = inf.ChildNodes;
            testname = nodes[0].InnerText.Replace('\r'.ToString(), "").Replace('\n'.ToString(), "");
            teachername = nodes[1].InnerText.Replace('\r'.ToString(), "").Replace('\n'.ToString(), "");
            feedbackinfo = nodes[2].InnerText.Replace('\r'.ToString(), "").Replace('\n'.ToString(), "");
            otherinfo = nodes[3].InnerText.Replace('\r'.ToString(), "").Replace('\n'.ToString(), "");
            school = nodes[4].InnerText.Replace('\r'.ToString(), "").Replace('\n'.ToString(), "");
            tip = nodes[5].InnerText.Replace('\r'.ToString(), "").Replace('\n'.ToString(), "");
            backgraphics = nodes[6].InnerText.Replace('\r'.ToString(), "").Replace('\n'.ToString(), "");
            // For a type with no section, the method returns with the header loaded but the
            // question list left empty.
            XmlNode type_root = null;
            switch (type)
            {
                case Config.TestType.question:
                    type_root = dm.SelectSingleNode("Questions");
                    break;
                case Config.TestType.choose:
                    type_root = dm.SelectSingleNode("Choices");
                    break;
                case Config.TestType.fill:
                    type_root = dm.SelectSingleNode("Fills");
                    break;
                case Config.TestType.judge:
                    type_root = dm.SelectSingleNode("Judges");
                    break;
                case Config.TestType.match:
                    type_root = dm.SelectSingleNode("Matchs");
                    break;
                default:
                    return;
            }
            XmlNodeList test_list = type_root.ChildNodes;
            string title, answer, feedback, point, difficlut,back_correct,back_error;
            // Each question's first seven children are read by position, in the order Save writes
            // them: title, answer, feedback, point, difficulty, correct message, error message.
            foreach (XmlNode node in test_list)
            {
                XmlNode son = node.FirstChild;
                title = son.InnerText;
                son = son.NextSibling;
                answer = son.InnerText;
                son = son.NextSibling;
                feedback = son.InnerText;
                son = son.NextSibling;
                point = son.InnerText;
                son = son.NextSibling;
                difficlut = son.InnerText;
                son = son.NextSibling;
                back_correct = son.InnerText;
                son = son.NextSibling;
                back_error = son.InnerText;
                // The constructor takes back_error before back_correct, which is why the last two
                // arguments appear in this order.
                Test test =new Test(title, answer, feedback, point, difficlut,back_error,back_correct);
                tests.Add(test);//新建一個test，將其插入試題列表
            }
        }

        /// <summary>
        /// 保存試題
        /// </summary>
        /// <param name="path"></param>
        public void Save(string path)
        {
            // Save never creates a file; if the path does not exist, nothing is written and no
            // error is raised.
            if (!File.Exists(path))
                return;
            XmlDocument document = new XmlDocument();
            document.Load(path);
            XmlNode dm = document.DocumentElement; 
            XmlNode type_root = null;
            switch (type)
            {
                case Config.TestType.question:
                    type_root = dm.SelectSingleNode("Questions");
                    break;
                case Config.TestType.choose:
                    type_root = dm.SelectSingleNode("Choices");
                    break;
                case Config.TestType.fill:
                    type_root = dm.SelectSingleNode("Fills");
                    break;
                case Config.TestType.judge:
                    type_root = dm.SelectSingleNode("Judges");
                    break;
                case Config.TestType.match:
                    type_root = dm.SelectSingleNode("Matchs");
                    break;
                default:
                    return;
            }
            // Empties the section and rebuilds it from the list; the other type sections and Info
            // stay as loaded from disk.
            type_root.RemoveAll();
            for(int i = 0;i<tests.Count;i++)
            {
                Test test = tests[i];
                // Line breaks are stripped from the text fields, but point and difficulty are
                // written as they are.
                string title = test.title.Replace('\r'.ToString(), "").Replace('\n'.ToString(), "");
                string answer = test.answer.Replace('\r'.ToString(), "").Replace('\n'.ToString(), "");
                string feedback = test.feedback.Replace('\r'.ToString(), "").Replace('\n'.ToString(), "");
                string point = test.point;
                string difficlut = test.difficlut;
                string back_correct = test.back_correct.Replace('\r'.ToString(), "").Replace('\n'.ToString(), "");
                string back_error = test.back_error.Replace('\r'.ToString(), "").Replace('\n'.ToString(), "");
                // An incomplete question is left out of the file but stays in the in-memory list.
                // The point is compared as text, so "0" is skipped while "00" is saved.
                if (title.Length == 0 || answer.Length == 0 || point.Length == 0 || point == "0")
                    continue;
                XmlElement element = null;
                switch (type)
                {
                    case Config.TestType.question:
                        element = document.CreateElement("Question");
                        break;
                    case Config.TestType.choose:
                        element = document.CreateElement("Choice");
                        break;
                    case Config.TestType.fill:
                        element = document.CreateElement("Fill");
                        break;
                    case Config.TestType.judge:
                        element = document.CreateElement("Judge");
                        break;
                    case Config.TestType.match:
                        element = document.CreateElement("Match");
                        break;
                    default:
                        return;
                }
                // The child order below is the positional order Load depends on.
                type_root.AppendChild(element);
                XmlElement title_node = document.CreateElement("問題");
                title_node.InnerText = title;
                XmlElement answer_node = document.CreateElement("答案");
                answer_node.InnerText = answer;
                XmlElement feedback_node = document.CreateElement("反饋");
                feedback_node.InnerText = feedback;
                XmlElement point_node = document.CreateElement("分數");
                point_node.InnerText = point;
                XmlElement difficlut_node = document.CreateElement("難度");
                difficlut_node.InnerText = difficlut;
                XmlElement back_correct_node = document.CreateElement("正確信息");
                back_correct_node.InnerText = back_correct;
                XmlElement back_error_node = document.CreateElement("錯誤信息");
                back_error_node.InnerText = back_error;
                element.AppendChild(title_node);
                element.AppendChild(answer_node);
                element.AppendChild(feedback_node);
                element.AppendChild(point_node);
                element.AppendChild(difficlut_node);
                element.AppendChild(back_correct_node);
                element.AppendChild(back_error_node);
            }
            // A write failure is thrown to the caller.
            document.Save(path);
        }

        /// <summary>
        /// 保存其他信息
        /// </summary>
        /// <param name="path">路徑</param>
        /// <param name="str_testinfo">試題說明</param>
        /// <param name="str_teacher">教師信息</param>
        /// <param name="str_backinfo">反饋信息</param>
        /// <param name="str_otherinfo">其它信息</param>
        /// <param name="str_school">學校信息</param>
        /// <param name="str_tip">失敗提示</param>
        /// <param name="str_graphics">背景圖片</param>
        public void SaveOtherInfo(string path,string str_testinfo,string str_teacher,string str_backinfo,string str_otherinfo,
            string str_school,string str_tip,string str_graphics)
        {
            // Rewrites Info completely. Load ignores the element names and depends only on this
            // append order.
            if (!File.Exists(path))
                return;
            XmlDocument document = new XmlDocument();
            document.Load(path);
            XmlNode dm = document.DocumentElement;
            XmlNode info = dm.SelectSingleNode("Info");
            info.RemoveAll();
            XmlElement element = document.CreateElement("TestInfo");
            element.InnerText = str_testinfo;
            XmlElement element2 = document.CreateElement("TeacherInfo");
            element2.InnerText = str_teacher;
            XmlElement element3 = document.CreateElement("BackInfo");
            element3.InnerText = str_backinfo;
            XmlElement element4 = document.CreateElement("OtherInfo");
            element4.InnerText = str_otherinfo;
            XmlElement element5 = document.CreateElement("School");
            element5.InnerText = str_school;
            XmlElement element6 = document.CreateElement("Tip");
            element6.InnerText = str_tip;
            XmlElement element7 = document.CreateElement("BackGraphics");
            element7.InnerText = str_graphics;
            info.AppendChild(element);
            info.AppendChild(element2);
            info.AppendChild(element3);
            info.AppendChild(element4);
            info.AppendChild(element5);
            info.AppendChild(element6);
            info.AppendChild(element7);
            document.Save(path);
        }

        /// <summary>
        /// 通過下標（index）獲取試題
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public Test GetTest(int index)
        {
            // Callers use null as the "no such question" signal; Next and Prev rely on it to stop
            // at the ends.
            if (index < 0 || index >= tests.Count)
                return null;
            return tests[index];
        }

        /// <summary>
        /// 獲取試題的個數
        /// </summary>
        /// <returns></returns>
        public int GetLength()
        {
            return tests.Count; 
        }

        /// <summary>
        /// 獲取當前試題列表下的第一個試題
        /// </summary>
        /// <returns></returns>
        public Test First()
        {
            // With an empty list, a blank question is appended so the caller always gets a Test;
            // NewTest then sets edittest to 0.
            edittest = 0;
            if (tests.Count == 0)
            {
                return NewTest();
            }
            return GetTest(0);
        }

        /// <summary>
        /// 獲取當前試題列表下的最後一個試題
        /// </summary>
        /// <returns></returns>
        public Test Final()
        {
            // Behaves like First on an empty list; otherwise it moves the cursor to the last
            // index.
            if(tests.Count==0)
            {
                edittest = 0;
                return NewTest();
            }
            edittest = tests.Count - 1;
            return GetTest(tests.Count - 1);              
        }

        /// <summary>
        /// 獲取試題列表的下一個試題
        /// </summary>
        /// <returns></returns>
        public Test Next()
        {
            // At the last question the cursor stays put and the same question is returned. For
            // example, with 3 questions and edittest 2, GetTest(3) is null, so tests[2] comes
            // back; an empty list returns null.
            if (GetTest(edittest + 1) != null)
            {
                edittest++;
                return GetTest(edittest);
            }
            else
            {
                return GetTest(edittest);
            }
        }

        /// <summary>
        /// 獲取試題列表的上一個試題
        /// </summary>
        /// <returns></returns>
        public Test Prev()
        {
            // At index 0, GetTest(-1) is null, so the first question is returned again.
            if (GetTest(edittest-1) != null)
            {
                edittest--;
                return GetTest(edittest);
            }
            else
            {
                return GetTest(edittest);
            }
        }

        /// <summary>
        /// 新建一個試題，並將其返回
        /// </summary>
        /// <returns></returns>
        public Test NewTest()
        {
            // The new blank question becomes the current one.
            Test test = new Test();
            tests.Add(test);//新建一個test，將其插入試題列表
            edittest = tests.Count - 1;
            return test;
        }

        /// <summary>
        /// 移除目前指向的試題
        /// </summary>
        /// <param name="test"></param>
        public void RemoveTest(Test test)
        {
            // The cursor drops by one whenever a removal succeeds, wherever the removed item was.
            // Removing the last of 3 with edittest 2 leaves edittest 1, the new last. Removing at
            // 0 gives -1, which is clamped back to 0.
            if (tests.Count == 0)
            {
                edittest = 0;
                return;
            }
            if (tests.Remove(test))
            {
                edittest--;
            }
            if (edittest < 0)
                edittest = 0;
        }

        /// <summary>
        /// 移除所有試題
        /// </summary>
        public void RemoveAll()
        {
            tests.Clear();
        }

        /// <summary>
        /// 顯示試題信息在列表窗體
        /// </summary>
        /// <param name="listview">試題列表窗體</param>
        public void ShowInListView(ListView listview)
        {
            // The first column holds the 1-based position and the second holds the title,
            // shortened by MaxinumCharShowInListView.
            listview.Items.Clear();
            if (tests.Count == 0)
                return;
            for (int i = 0; i < tests.Count; i++)
            {
                int value = i + 1;
                ListViewItem i1 = listview.Items.Add(value.ToString());
                if (tests[i].title.Length < Config.MaxinumCharShowInListView)
                {
                    i1.SubItems.Add(tests[i].title);
                }
                else
                {
                    i1.SubItems.Add(tests[i].title.Substring(0, Config.MaxinumCharShowInListView) + "...");                
                }
            }
        }

        //刪除其中第i項試題
        public void RemoveATest(int i)
        {
            // Indices out of range are ignored, and edittest is not adjusted here.
            if (i < 0 || i >= tests.Count)
                return;
            tests.Remove(tests[i]);
        }

        /// <summary>
        /// Returns the live list, so callers' changes act directly on this manager.
        /// </summary>
        public List<Test> Tests
        {
            get
            {
                return tests;
            }
        }


        public void CheckChoose()
        {
            // Splits each answer on the separator and keeps the question only if some odd-indexed
            // piece is not "0". "A______1______B______0______" splits to A,1,B,0,"" and is kept
            // because piece 1 is "1". An answer with no separator gives one piece, so the loop
            // never runs and the question is removed.
            Regex spearator = new Regex(Config.Spearate);
            for(int i = 0 ;i < tests.Count;i++)
            {
                bool right = false;
                Test test = tests[i];
                string[] strs = spearator.Split(test.answer);
                for(int j = 1;j<strs.Length; j += 2)
                {
                    if(strs[j]!="0")
                    {
                        right = true;
                        break;
                    }
                }
                if(!right)
                {
                    tests.Remove(test);
                    // Stepping back makes the next pass look at the item that moved into the
                    // removed slot.
                    i--;
                }
            }
        }

        public void CheckFill()
        {
            // The title must contain an even number of separators, at least two, which gives an
            // odd number of pieces greater than one. "1+1=______2______" gives 3 pieces and is
            // kept; a single separator gives 2 pieces, and none gives 1, so both are removed.
            Regex spearator = new Regex(Config.Spearate);
            for (int i = 0; i < tests.Count; i++)
            {
                Test test = tests[i];
                string[] strs = spearator.Split(test.title);
                if (strs.Length%2!=1||strs.Length==1)
                {
                    tests.Remove(test);
                    i--;
                }
            }
        }

        //刪除空的匹配题
        public void CheckMatch()
        {
            // Questions with a blank answer are removed first. The rest are split and checked in
            // pairs (0,1), (2,3) and so on, so "a______b______ ______ " fails on its second pair.
            Regex spearator = new Regex(Config.Spearate);
            for (int i = 0; i < tests.Count; i++)
            {
                bool right = true;
                Test test = tests[i];
                if(test.answer.Trim() =="")
                {

                    tests.Remove(test);
                    i--;
                    continue;
                }
                string[] strs = spearator.Split(test.answer);
                // A pair where both sides are blank invalidates the question. A lone last item
                // without a partner is not a pair and is not checked.
                for (int j = 0; j + 1 < strs.Length; j += 2)
                {
                    if (strs[j].Trim() == "" && strs[j + 1].Trim() == "")
                    {
                        right = false;
                        break;
                    }
                }
                if (!right)
                {
                    tests.Remove(test);
                    i--;
                }
            }
        }


        public void SortTest()
        {
            // Sorts in place with a comparer of class SortTest; edittest is not updated, so it may
            // point to a different question afterward.
            tests.Sort(new SortTest());
        }

    }
}
