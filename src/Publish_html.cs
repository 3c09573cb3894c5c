/*
 * Builds a self-scoring HTML quiz page from an XML test file and an HTML template. The constructor
 * reads the template into template_string. ToHtml loads five ManageTest collections (choose, fill,
 * judge, match, question) from the same XML and optionally calls SortTest on each. It then runs
 * one Fill method per type: each replaces that type's marker comment with question markup and
 * collects JavaScript array literals into per-type fields. ToHtml joins those fields into script,
 * FillTitle substitutes the header placeholders (script among them), and the page is written out
 * as UTF-8. The fields shared across these steps (template_string, increase, index and the script
 * pieces) are only ever appended to or advanced, so each instance expects a single ToHtml call.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace MySimpleTest.Common
{
    /// <summary>
    /// publish_html的摘要说明。
    /// </summary>
    class Publish_html
    {
        /// <summary>
        /// Used only by the constructor to read the template file; closed once it has been read.
        /// </summary>
        FileStream fs;
        StreamReader reader;
        private string Source_XML = "";                 //模板xml文件
        private string Destine_html = "";               //输出的html文件位置
        private string publish_template = "";           //发布的html模板位置
        /// <summary>
        /// Section numerals for headings. Each Fill method that emits a section takes the next one
        /// through index, so numbering follows the order of the Fill calls in ToHtml, not the order
        /// of the markers in the template.
        /// </summary>
        private string[] show_index = { "一、", "二、", "三、", "四、", "五、" };
        /// <summary>
        /// Letters labelling the right-hand items and dropdown options of a match test; FillMatch
        /// indexes this by item position, so one match test can label at most six pairs.
        /// </summary>
        private string[] match_array = { "A", "B", "C", "D", "E", "F" };
        /// <summary>
        /// Next entry of show_index; advanced once for each section actually written.
        /// </summary>
        private int index = 0;                         //第几题
        /// <summary>
        /// Running display number shared by all sections. It starts at 1 and is never reset, so
        /// with 3 choose tests and 2 fill tests the fill items are shown as 4 and 5.
        /// </summary>
        private int increase = 1;                      //试题的增长指数
        /// <summary>
        /// The page being built. It is loaded by the constructor, rewritten in place by every Fill
        /// method and by FillTitle, and written to the output by ToHtml.
        /// </summary>
        private string template_string;                //显示页面

        /// <summary>
        /// One collection per test type. ToHtml loads all five from the same Source_XML and reads
        /// the header values (name, school, teacher, notes) from question and the page options
        /// (feedbackinfo, backgraphics) from choose.
        /// </summary>
        private ManageTest question = new ManageTest(Config.TestType.question);
        private ManageTest choose = new ManageTest(Config.TestType.choose);
        private ManageTest fill = new ManageTest(Config.TestType.fill);
        private ManageTest judge = new ManageTest(Config.TestType.judge);
        private ManageTest match = new ManageTest(Config.TestType.match);

        /// <summary>
        /// JavaScript text assembled in ToHtml from the per-type fields below and injected at the
        /// &lt;!--javascript--&gt; marker by FillTitle.
        /// </summary>
        private string script = "";
        /// <summary>
        /// Each answer/point field first collects a comma-prefixed list, one entry per test, such
        /// as ",5,3". After its loop, the Fill method wraps it into "var x=new Array();x=[5,3]"
        /// with no trailing semicolon, so ToHtml appends ";" itself. A field stays empty when its
        /// section is not written.
        /// </summary>
        private string question_answer = "";
        private string question_point = "";
        private string judge_answer = "";
        private string judge_point = "";
        private string choose_answer = "";
        private string choose_point = "";
        private string fill_answer = "";
        private string fill_point = "";
        private string match_answer = "";   //保存匹配题的正确答案
        private string match_point = "";

        //正确回答与错误回答的反馈信息
        private string choose_correct = "";
        /// <summary>
        /// The correct/error feedback fields hold one quoted string per test. Unlike the answer and
        /// point fields, they are wrapped with a trailing ";", so ToHtml appends them as they are.
        /// </summary>
        private string choose_error = "";

        private string fill_correct = "";
        private string fill_error = "";

        private string judge_correct = "";
        private string judge_error = "";
                
        private string question_correct = "";
        private string question_error = "";
            

        private string match_correct = "";
        private string match_error = "";


        /// <summary>
        /// 传入源xml文件，目标html文件的位置，题目是否按照题型打乱
        /// </summary>
        /// <param name="source_xml"></param>
        /// <param name="destin_html"></param>
        /// <param name="sort"></param>
        public Publish_html(string source_xml, string destin_html, bool sort, string theme)
        {
            // Only stores the paths here; the XML is read later, in ToHtml.
            Source_XML = source_xml;
            Destine_html = destin_html;
            
            // When true, ToHtml calls SortTest on every collection before any markup is built.
            sortTest = sort;
            //读入模板
            publish_template = Application.StartupPath + DotNetPath.GetPath() + "\\Data\\Publish\\" + theme+ "\\template.html";
            
            // With no template file, template_string stays null. ToHtml checks the same path again
            // and returns false before touching it.
            if (!File.Exists(publish_template))
                return;   // ToHtml reports the missing template
            fs = new FileStream(publish_template, FileMode.Open, FileAccess.Read);
            // Encoding.Default is the system ANSI code page, so the template is decoded with it
            // and re-encoded as UTF-8 on output.
            reader = new StreamReader(fs, Encoding.Default);
            template_string = reader.ReadToEnd();
            reader.Close();
            fs.Close();
        }

        private bool sortTest = false;
        
        private int totalnum = 0;

        /// <summary>
        /// 转换成html
        /// </summary>
        /// <returns></returns>
        public bool ToHtml()
        {
            // Both the template and the XML must exist. The same message is shown whichever of the
            // two is missing, and nothing is written.
            if (!File.Exists(publish_template)||!File.Exists(Source_XML))
            {
                MessageBox.Show("Html模板不存在");
                return false;
            }

            // Each collection was constructed with its own test type, but all five are loaded from
            // the one XML file.
            question.Load(Source_XML);
            choose.Load(Source_XML);
            fill.Load(Source_XML);
            judge.Load(Source_XML);
            match.Load(Source_XML);

            if (sortTest)
            {
                choose.SortTest();
                fill.SortTest();
                judge.SortTest();
                match.SortTest();
                question.SortTest();
            }

            totalnum = choose.GetLength() + fill.GetLength() + judge.GetLength()+match.GetLength()+question.GetLength();

            // The call order here fixes both the section numerals and the running item numbers:
            // choose, fill, judge, match, question. A null Tests list skips that section and
            // leaves its marker in the page.
            if (choose.Tests != null)
            {
                FillChoose(choose);
            }

            if (fill.Tests != null)
            {
                FillFill(fill);
            }
            
            if (judge.Tests != null)
            {
                FillJudge(judge);
            }

            if (match.Tests != null)
            {
                FillMatch(match);
            }

            if (question.Tests != null)
            {
                FillQuestion(question);
            }

            #region script中的常量设置
            //选择
            if (choose.GetLength() != 0)
            {
                // For example, 3 choose tests give "var number_choose=3;var score_choose=new
                // Array(3);". With none, only the count 0 is declared and no score array exists.
                script += "var number_choose=" + choose.GetLength().ToString() + ";" + "var score_choose=new Array(" + choose.GetLength() + ");";
            }
            else
            {
                script += "var number_choose=0;";
            }

            //填空
            if (fill.GetLength() != 0)
            {
                script += "var number_fill=" + fill.GetLength().ToString() + ";" + "var score_fill=new Array(" + fill.GetLength() + ");";
            }
            else
            {
                script += "var number_fill=0;";
            }

            //判断
            if (judge.GetLength() != 0)
            {
                script += "var number_judge=" + judge.GetLength().ToString() + ";" + "var score_judge=new Array(" + judge.GetLength() + ");";
            }
            else
            {
                script += "var number_judge=0;";
            }

            //问答
            if (question.GetLength()!=0)
            {
                script +="var number_question="+question.GetLength().ToString()+";"+"var score_question=new Array(" + question.GetLength() + ");";
            }
            else
            {
                script += "var number_question=0;";
            }

            //匹配
            if (match.GetLength() != 0)
            {
                script += "var number_match=" + match.GetLength().ToString() + ";" + "var score_match=new Array(" + match.GetLength() + ");";
            }
            else
            {
                script += "var number_match=0;";
            }
            #endregion

            #region 保存正确的答案
            // The answer and point statements end without a semicolon, so one is added here. Empty
            // fields, from sections that were not written, add nothing.
            if (question_answer != "")
            {
                script += question_answer + ";";
            }

            if (match_answer != "")
            {
                script += match_answer + ";";
            }
            if (judge_answer != "")
            {
                script += judge_answer + ";";
            }

            if (choose_answer != "")
            {
                script += choose_answer + ";";
            }

            if (fill_answer != "")
            {
                script += fill_answer + ";";
            }

            //分数
            if (judge_point != "")
            {
                script += judge_point + ";";
            }

            if (fill_point != "")
            {
                script += fill_point + ";";
            }

            if (choose_point != "")
            {
                script += choose_point + ";";
            }
            if (question_point != "")
            {
                script += question_point + ";";
            }

            if (match_point != "")
            {
                script += match_point + ";";
            }
            #endregion

            #region 反馈信息
            if (choose_correct != "")
            {
                // The feedback statements already end in ";" from their Fill method.
                script += choose_correct;
            }
            if (choose_error != "")
            {
                script += choose_error;
            }
            if (fill_correct != "")
            {
                script += fill_correct;
            }
            if (fill_error != "")
            {
                script += fill_error;
            }
            if (judge_correct != "")
            {
                script += judge_correct;
            }
            if (judge_error != "")
            {
                script += judge_error;
            }
            if (question_correct!="")
            {
                script += question_correct;
            }
            if (question_error!="")
            {
                script += question_error;
            }
            if (match_correct!="")
            {
                script += match_correct;
            }
            if (match_error!="")
            {
                script += match_error;
            }

            #endregion
            //填充标题和其他
            FillTitle(question);

            // The existing file is deleted first because FileMode.OpenOrCreate does not truncate.
            // Without this, an older and longer file would keep stale bytes after the new content.
            if (File.Exists(Destine_html))
                File.Delete(Destine_html);

            FileStream fs1 = new FileStream(Destine_html, FileMode.OpenOrCreate, FileAccess.Write);
            // Encoding.UTF8 writes a byte order mark before the page text.
            StreamWriter sw = new StreamWriter(fs1, System.Text.Encoding.UTF8);
            sw.Write(template_string);
            sw.Close();
            fs1.Close();

            return true;
        }
        /// <summary>
        /// 填充title信息
        /// </summary>
        /// <param name="test"></param>
        public void FillTitle(ManageTest test)
        {
            // A plain token rather than a comment marker. ReplaceTemplate replaces every
            // occurrence, so the name can appear in both <title> and the body.
            template_string = ReplaceTemplate(template_string, "simpletest_title", test.testname);
            template_string = ReplaceTemplate(template_string, "<!--buttonname-->", "查看得分");
            template_string = ReplaceTemplate(template_string, "<!--testname-->", test.testname);
            template_string = ReplaceTemplate(template_string, "<!--javascript-->", script);
            template_string = ReplaceTemplate(template_string, "<!--schoolstr-->", "所在学校：");
            template_string = ReplaceTemplate(template_string, "<!--testinfostr-->", "试题说明：");
            template_string = ReplaceTemplate(template_string, "<!--teacherstr-->", "出题教师：");
            template_string = ReplaceTemplate(template_string, "<!--tecsupport-->", "技术支持：<a href='http://www.support.example' target='_blank'>示例研究组</a>");
            template_string = ReplaceTemplate(template_string, "<!--testresult-->", "您的得分为：");

            // The show-result button is inserted only when the choose collection's feedbackinfo is
            // "1". Otherwise the marker stays as an invisible HTML comment.
            if (choose.feedbackinfo == "1")
                template_string = ReplaceTemplate(template_string, "<!--showresult-->", "<img src=\"SimpleTest_Images/answer.gif\" onclick=\"javascript:ShowResult()\" style=\"cursor:pointer\" />");

            // Total of all point values across the five types. For example, 3 choose tests worth 5
            // and 2 judge tests worth 2 give "试题总分：19 分".
            int totalScore = 0;
            totalScore += CountPoint(judge);
            totalScore += CountPoint(choose);
            totalScore += CountPoint(fill);
            totalScore += CountPoint(question);
            totalScore += CountPoint(match);

            template_string = ReplaceTemplate(template_string, "<!--testinfo-->", test.otherinfo);
            template_string = ReplaceTemplate(template_string, "<!--school-->", test.school);
            template_string = ReplaceTemplate(template_string, "<!--teacher-->", test.teachername);
            template_string = ReplaceTemplate(template_string, "<!--score-->", "试题总分：" + totalScore.ToString() + " 分");

            Regex re;
            string[] tempSplite;

            // The background marker becomes a relative path that keeps only the extension of the
            // configured file: "bg.jpg" gives "SimpleTest_Images/backimage.jpg". That path is then
            // renamed by the step below.
            if (choose.backgraphics != "")
            {
                re = new Regex("<!--backgraphics-->");
                if (re.IsMatch(template_string, 0))
                {
                    tempSplite = re.Split(template_string);
                    // If the marker occurs more than once, the method returns here, so the
                    // image-folder rewrite below is also skipped.
                    if (tempSplite.Length != 2) return;
                    template_string = tempSplite[0] + "SimpleTest_Images/backimage" + Path.GetExtension(choose.backgraphics) + tempSplite[1];
                }
            }

            // Every "SimpleTest_Images" reference, including the background path just inserted, is
            // pointed at a folder named after the output file. For "C:\out\exam.html",
            // ChangeExtension(null) gives "C:\out\exam", GetFileName gives "exam", and the folder
            // becomes "exam.files".
            re = new Regex("SimpleTest_Images");
            if (re.IsMatch(template_string, 0))
            {
                string filePath = Path.ChangeExtension(Destine_html, null);
                filePath = Path.GetFileName(filePath);
                template_string = re.Replace(template_string, filePath + ".files");
            }
        }
        /// <summary>
        /// 填充选择题
        /// </summary>
        /// <param name="choose"></param>
        /// <returns></returns>
        public bool FillChoose(ManageTest choose)
        {
            // Returns false with nothing collected if the marker is absent. ToHtml then skips the
            // empty choose fields, though it still declares number_choose from the test count.
            Regex re = new Regex("<!--Choose-->");
            string tempAllStr = "";
            if (re.IsMatch(template_string, 0))
            {
                string[] tempSplite = re.Split(template_string);
                // Exactly one marker is required; with more, the page is left unchanged and false
                // is returned.
                if (tempSplite.Length != 2) return false;

                int i = 0;
                // With no tests, true is returned but the marker stays in the page and no choose
                // arrays are emitted.
                if (choose.Tests.Count >= 1)
                {
                    while (i < choose.Tests.Count)
                    {
                        //替换反馈信息
                        choose_correct += ",\"" + PublishHTML.JsString(choose.Tests[i].back_correct) + "\"";
                        choose_error += ",\"" + PublishHTML.JsString(choose.Tests[i].back_error) + "\"";

                        tempAllStr += "<div id=\"testdiv" + increase.ToString() + "\">" + increase.ToString() + "、" + choose.Tests[i].title.Replace("\n", "<br>") + "(" + choose.Tests[i].point + "分)<br>";
                        //遍历匹配
                        Regex contentRege = new Regex("______");
                        // The answer text alternates option text and a correctness flag, separated
                        // by six underscores. "Paris______1______London______0" gives aarray
                        // [Paris, London] and barray [1, 0]. An unpaired trailing segment is
                        // dropped by the integer division.
                        string[] contents = contentRege.Split(choose.Tests[i].answer.Replace("\n", "<br>"));
                        string[] aarray = new string[contents.Length / 2];
                        string[] barray = new string[contents.Length / 2];

                        // The point text is inserted unquoted, so it becomes a JavaScript number
                        // literal in choose_point.
                        choose_point += "," + choose.Tests[i].point;
                        string strarray = "";
                        for (int t = 0; t < contents.Length / 2; t++)
                        {
                            aarray[t] = contents[2 * t];
                            barray[t] = contents[2 * t + 1];
                        }
                        //反馈信息
                        string[] feedbackarray = contentRege.Split(choose.Tests[i].feedback);

                        //求总的正确选项总数
                        int countN = 0;
                        // Builds the flag array and counts correct options. Flags [1, 0] give
                        // ",1,0", which Substring turns into "[1,0]" with countN = 1. An answer
                        // with no option pair leaves strarray empty, and Substring then throws.
                        for (int t = 0; t < barray.Length; t++)
                        {
                            strarray += "," + barray[t];
                            if (barray[t] == "1")
                            {
                                countN++;
                            }
                        }
                        strarray = "[" + strarray.Substring(1, strarray.Length - 1) + "]";
                        choose_answer += "," + strarray;

                        //由于算法的关系，由于在判断选择题对错的时候，如果只有一个是正确的话，那么针对上面 的<input>是改成 radio 的， 如果有多个正确选项，则改成 checkbox的
                        if (countN > 1)
                        {
                            for (int t = 0; t < aarray.Length; t++)
                            {
                                // The element id uses the position within the choose section,
                                // while CheckResult receives increase. Choose is filled first and
                                // increase starts at 1, so the two numbers are equal here. The
                                // first argument, 1, is the type code that this method passes for
                                // choose items.
                                tempAllStr += "<input id=\"choose_" + (i + 1).ToString() + "_" + (t + 1).ToString() + "\" type=\"checkbox\"  onclick=\"javascript:CheckResult(1," + increase.ToString() + ")\" />";
                                if (feedbackarray[t] != null)
                                {
                                    // With tip set to "1", each option's feedback text becomes a
                                    // hover tooltip on that option.
                                    if (feedbackarray[t] != "" && choose.tip == "1")
                                        tempAllStr += "<font title=\"" + feedbackarray[t] + "\">" + aarray[t] + "</font><br>";
                                    else
                                        tempAllStr += aarray[t] + "<br>";
                                }
                            }
                        }
                        else
                        {
                            for (int t = 0; t < aarray.Length; t++)
                            {
                                // All radios of one test share the name choose_i (zero-based), so
                                // the browser allows only one selection per test.
                                tempAllStr += "<input id=\"choose_" + (i + 1).ToString() + "_" + (t + 1).ToString() + "\" type=\"radio\" name=\"choose_" + i.ToString() + "\" onclick=\"javascript:CheckResult(1," + increase.ToString() + ")\"/>";
                                if (feedbackarray[t] != null)
                                {
                                    if (feedbackarray[t] != "" && choose.tip == "1")
                                        tempAllStr += "<font title=\"" + feedbackarray[t] + "\">" + aarray[t] + "</font><br>";
                                    else
                                        tempAllStr += aarray[t] + "<br>";
                                }
                            }
                        }

                        // Hidden result area, addressed by the test's one-based position in the
                        // section.
                        tempAllStr += "<div style='display:none' id=choose_div_" + (i + 1) + "><br></div>";
                        i++;
                        increase++;
                    }
                    //对test_correct，test_error  test_point  test_answer做一个特殊处理
                    choose_correct = "var choose_correct=new Array();choose_correct=[" + choose_correct.Substring(1, choose_correct.Length - 1) + "];";
                    choose_error = "var choose_error=new Array();choose_error=[" + choose_error.Substring(1, choose_error.Length - 1) + "];";
                    choose_point = "var choose_point=new Array();choose_point=[" + choose_point.Substring(1, choose_point.Length - 1) + "]";
                    choose_answer = "var choose_answer=new Array();choose_answer=[" + choose_answer.Substring(1, choose_answer.Length - 1) + "]";

                    // Replaces the single marker with the section heading (numeral, type name and
                    // total points) followed by all items, so a second call finds no marker.
                    template_string = tempSplite[0] + "<div id='choose_title_div'>" + show_index[index++] + "选择题(共" + CountPoint(choose).ToString() + "分)</div>" + tempAllStr + tempSplite[1];

                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 填空
        /// </summary>
        /// <param name="fill"></param>
        /// <returns></returns>
        public bool FillFill(ManageTest fill)
        {
            Regex re = new Regex("<!--Fill-->");
            string tempAllStr = "";
            if (re.IsMatch(template_string, 0))
            {
                string[] tempSplite = re.Split(template_string);
                if (tempSplite.Length != 2) return false;

                int i = 0;
                if (fill.Tests.Count >= 1)
                {
                    while (i < fill.Tests.Count)
                    {
                        //替换反馈信息
                        fill_correct += ",\"" + PublishHTML.JsString(fill.Tests[i].back_correct) + "\"";
                        fill_error += ",\"" + PublishHTML.JsString(fill.Tests[i].back_error) + "\"";

                        Regex contentRege = new Regex("______");
                        // The title holds the blanks, with each answer enclosed in paired
                        // delimiters. "Capital is ______Paris______ city" splits into ["Capital is
                        // ", "Paris", " city"], giving answers [Paris] and contents2 ["Capital is
                        // ", " city"]. The loop below needs an odd segment count: an even count
                        // reads past the end of contents.
                        string[] contents = contentRege.Split(fill.Tests[i].title.Replace("\n", "<br>"));
                        string[] contents2 = new string[contents.Length / 2 + 1];
                        string[] answers = new string[contents.Length / 2];
                        contents2[0] = contents[0];

                        fill_point += "," + fill.Tests[i].point;

                        for (int h = 1; h <= answers.Length; h++)
                        {
                            contents2[h] = contents[2 * h];
                            answers[h - 1] = contents[2 * h - 1];
                        }
                        string strarray = "";

                        for (int h = 0; h < answers.Length; h++)
                            strarray += ",\'" + PublishHTML.JsString(answers[h].Replace("，", ",")) + "\'";

                        // A title with no blank leaves strarray empty, and Substring then throws.
                        strarray = "[" + strarray.Substring(1, strarray.Length - 1) + "]";
                        fill_answer += "," + strarray;

                        string questionStr = contents2[0];

                        for (int h = 1; h < contents2.Length; h++)
                        {
                            // One text box goes before each text segment after the first. Ids are
                            // fill_{test}_{blank}, and CheckResult gets type code 2 with the
                            // test's position within the fill section.
                            questionStr += "<input id=\"fill_" + (i + 1).ToString() + "_" + h.ToString() + "\" type=\"text\"  onchange=\"javascript:CheckResult(2," + (i + 1) + ")\" />" + contents2[h];
                        }
                        // The displayed number uses the running count across sections, not the
                        // position within fill.
                        tempAllStr += "<div id=\"testdiv" + increase.ToString() + "\">" + increase.ToString() + "、" + questionStr + "(" + fill.Tests[i].point + "分)";

                        //填充到页面
                        tempAllStr += "<div style='display:none' id=fill_div_" + (i + 1) + "></div><br>";

                        i++;
                        increase++;
                    }
                    fill_correct = "var fill_correct=new Array();fill_correct=[" + fill_correct.Substring(1, fill_correct.Length - 1) + "];";
                    fill_error = "var fill_error=new Array();fill_error=[" + fill_error.Substring(1, fill_error.Length - 1) + "];";
                    fill_point = "var fill_point=new Array();fill_point=[" + fill_point.Substring(1, fill_point.Length - 1) + "]";
                    fill_answer = "var fill_answer=new Array();fill_answer=[" + fill_answer.Substring(1, fill_answer.Length - 1) + "]";
                    // Same wrapping and marker replacement as the choose section.
                    template_string = tempSplite[0] + "<div id='fill_title_div'>" + show_index[index++] + "填空题(共" + CountPoint(fill).ToString() + "分)</div>" + tempAllStr + tempSplite[1];
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断
        /// </summary>
        /// <param name="judge"></param>
        /// <returns></returns>
        public bool FillJudge(ManageTest judge)
        {
            Regex re = new Regex("<!--Judge-->");
            string tempAllStr = "";
            if (re.IsMatch(template_string, 0))
            {
                string[] tempSplite = re.Split(template_string);
                if (tempSplite.Length != 2) return false;

                int i = 0;
                if (judge.Tests.Count >= 1)
                {
                    while (i < judge.Tests.Count)
                    {
                        //替换反馈信息
                        judge_correct += ",\"" + PublishHTML.JsString(judge.Tests[i].back_correct) + "\"";
                        judge_error += ",\"" + PublishHTML.JsString(judge.Tests[i].back_error) + "\"";

                        string feedback = judge.Tests[i].feedback;
                        judge_point += "," + judge.Tests[i].point;

                        // With tip set to "1" and non-empty feedback, the whole title gets the
                        // feedback as a tooltip.
                        if (judge.tip == "1" && feedback != "")
                        {
                            tempAllStr += "<div id=\"testdiv" + increase.ToString() + "\">" + increase.ToString() + "、<font title=\"" + feedback + "\">" + judge.Tests[i].title.Replace("\n", "<br>") + "</font>(" + judge.Tests[i].point + "分)<br>";
                        }
                        else
                        {
                            tempAllStr += "<div id=\"testdiv" + increase.ToString() + "\">" + increase.ToString() + "、" + judge.Tests[i].title.Replace("\n", "<br>") + "(" + judge.Tests[i].point + "分)<br>";
                        }

                        // Two radios share the name judge_i. Id suffix _1 is the "correct" choice
                        // and _2 the "wrong" choice, and CheckResult gets type code 3.
                        tempAllStr += "<input id=\"judge_" + (i + 1).ToString() + "_1\" type=\"radio\" name=\"judge_" + i.ToString() + "\" onclick=\"javascript:CheckResult(3," + (i + 1).ToString() + ")\" />正确    ";
                        tempAllStr += "<input id=\"judge_" + (i + 1).ToString() + "_2\" type=\"radio\" name=\"judge_" + i.ToString() + "\" onclick=\"javascript:CheckResult(3," + (i + 1).ToString() + ")\" />错误";

                        //填充到页面
                        tempAllStr += "<div style='display:none' id=judge_div_" + (i + 1) + "></div><br>";

                        // The answer value is single-quoted as stored, without going through
                        // JsString.
                        judge_answer += ",'" + judge.Tests[i].answer + "'";

                        i++;
                        increase++;
                    }
                    judge_correct = "var judge_correct=new Array();judge_correct=[" + judge_correct.Substring(1, judge_correct.Length - 1) + "];";
                    judge_error = "var judge_error=new Array();judge_error=[" + judge_error.Substring(1, judge_error.Length - 1) + "];";
                    judge_point = "var judge_point=new Array();judge_point=[" + judge_point.Substring(1, judge_point.Length - 1) + "]";
                    judge_answer = "var judge_answer=new Array();judge_answer=[" + judge_answer.Substring(1, judge_answer.Length - 1) + "]";
                    // Dropping the last four characters removes the "<br>" that follows the final
                    // item's hidden result div.
                    template_string = tempSplite[0] + "<div id='judge_title_div'>" + show_index[index++] + "判断题(共" + CountPoint(judge).ToString() + "分)</div>" + tempAllStr.Substring(0, tempAllStr.Length - 4) + tempSplite[1];
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// 匹配题
        /// </summary>
        /// <param name="match"></param>
        /// <returns></returns>
        public bool FillMatch(ManageTest match)
        {
            Regex re = new Regex("<!--Match-->");
            string tempAllStr = "";
            if (re.IsMatch(template_string, 0))
            {
                string[] tempSplite = re.Split(template_string);
                if (tempSplite.Length != 2) return false;

                int i = 0;
                // j starts at 1 and advances with i, so it always equals i + 1; it numbers the
                // dropdowns.
                int j = i + 1;
                if (match.Tests.Count >= 1)
                {
                    while (i < match.Tests.Count)
                    {
                        //保存score_match[i]
                        match_point += "," + match.Tests[i].point;
                        //替换反馈信息

                        match_correct += ",\"" + PublishHTML.JsString(match.Tests[i].back_correct) + "\"";
                        match_error += ",\"" + PublishHTML.JsString(match.Tests[i].back_error) + "\"";

                        Regex contentRege = new Regex("______");
                        // Same alternating layout as choose answers, but here each pair is a left
                        // item and its matching right item: "cat______meow______dog______woof"
                        // gives aarray [cat, dog] and barray [meow, woof].
                        string[] contents = contentRege.Split(match.Tests[i].answer.Replace("\n", "<br>"));
                        string[] aarray = new string[contents.Length / 2];
                        string[] barray = new string[contents.Length / 2];
                        for (int h = 0; h < contents.Length / 2; h++)
                        {
                            aarray[h] = contents[2 * h];
                            barray[h] = contents[2 * h + 1];
                        }
                        //生成下拉列表，但要先随机化过

                        string controlStr = "<option>请选择</option>";
                        // The entries of this array are used as indexes into aarray and feedback,
                        // one per row, so they must lie in 0 to n-1.
                        int[] brandom = Commonfunction.GetRandom(aarray.Length);

                        //保存随机化后的正确的答案
                        string strarray = brandom[0].ToString();
                        // The stored answer is brandom itself. For n = 2 and brandom [1, 0], row 0
                        // shows "dog" on the left while the right column lists "A、meow" and
                        // "B、woof". The correct choice for row 0 is woof, which is option value 1
                        // = brandom[0].
                        for (int k = 1; k < brandom.Length; k++)
                        {
                            strarray += "," + brandom[k].ToString();
                        }
                        strarray = "[" + strarray + "]";
                        match_answer += "," + strarray;

                        //提示信息
                        string srcFeedback = match.Tests[i].feedback;
                        // Feedback segments follow the original left-item order, so they are read
                        // through brandom[h] to match the item shown in row h.
                        string[] feedback = contentRege.Split(srcFeedback);

                        // Option values 0 to n-1 carry the letters that label the right column, so
                        // the selected value is the index of the right item.
                        for (int h = 0; h < aarray.Length; h++)
                        {
                            controlStr += "<option value=\"" + h.ToString() + "\">" + match_array[h] + "</option>";
                        }

                        string str2 = "";
                        str2 = "<table width=700 border=0 class=\"match_class\">";
                        for (int h = 0; h < aarray.Length; h++)
                        {
                            //放置下拉列表
                            string comboxStr = "<select name=\"match_" + j + "_" + (h + 1).ToString() + "\" id=\"match_" + j + "_" + (h + 1).ToString() + "\"  onchange=\"javascript:CheckResult(4," + (i + 1).ToString() + ")\" >";
                            comboxStr += controlStr;
                            if (match.tip == "1" && feedback[brandom[h]] != "")
                            {
                                // Row h pairs the shuffled left item aarray[brandom[h]] with the
                                // unshuffled right item barray[h] under letter h.
                                str2 += "<tr><td width=\"6%\">" + comboxStr + "</td><td  width=\"50%\"><font title=\"" + feedback[brandom[h]] + "\">(" + (h + 1) + ")、" + aarray[brandom[h]] + "</font></td><td>" + match_array[h] + "、" + barray[h] + "</td></tr>";
                            }
                            else
                            {
                                str2 += "<tr><td width=\"6%\">" + comboxStr + "</td><td  width=\"50%\">(" + (h + 1) + ")、" + aarray[brandom[h]] + "</td><td>" + match_array[h] + "、" + barray[h] + "</td></tr>";
                            }
                        }
                        str2 += "</table>";

                        tempAllStr += "<div id=\"testdiv" + increase.ToString() + "\">" + increase.ToString() + "、" + match.Tests[i].title.Replace("\n", "<br>") + "(" + match.Tests[i].point + "分)<br>";
                        tempAllStr += str2;

                        //填充到页面
                        tempAllStr += "<div style='display:none' id=match_div_" + (i + 1).ToString() + "></div>";

                        i++;
                        j++;
                        increase++;
                    }
                    // The marker is replaced before the arrays are wrapped; the two steps do not
                    // depend on each other.
                    template_string = tempSplite[0] + "<div id='match_title_div'>" + show_index[index++] + "匹配题(共" + CountPoint(match).ToString() + "分)</div>" + tempAllStr + tempSplite[1];
                    match_point = "var match_point=new Array();match_point=[" + match_point.Substring(1, match_point.Length - 1) + "]";
                    match_answer = "var match_answer=new Array();match_answer=[" + match_answer.Substring(1, match_answer.Length - 1) + "]";
                    match_correct = "var match_correct=new Array();match_correct=[" + match_correct.Substring(1, match_correct.Length - 1) + "];";
                    match_error = "var match_error=new Array();match_error=[" + match_error.Substring(1, match_error.Length - 1) + "];";
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// 问答题
        /// </summary>
        /// <param name="question"></param>
        /// <returns></returns>
        public bool FillQuestion(ManageTest question)
        {
            Regex re = new Regex("<!--Question-->");
            string tempAllStr = "";
            if (re.IsMatch(template_string, 0))
            {
                string[] tempSplite = re.Split(template_string);
                if (tempSplite.Length != 2) return false;

                int i = 0;
                if (question.Tests.Count >= 1)
                {
                    while (i < question.Tests.Count)
                    {
                        //替换反馈信息
                        //问答题的反馈信息针对的是正确答案，单独处理

                        question_correct += ",\"" + PublishHTML.JsString(question.Tests[i].back_correct) + "\"";
                        question_error += ",\"" + PublishHTML.JsString(question.Tests[i].back_error)+ "\"";

                        string feedback = question.Tests[i].feedback;
                        question_point += "," + question.Tests[i].point;

                        // The tooltip branch wraps the item in a testdiv element and keeps line
                        // breaks as <br>.
                        if (feedback != "" && question.tip == "1")
                        {
                            tempAllStr += "<div id=\"testdiv" + increase.ToString() + "\">" + increase.ToString() + "、<font title=\"" + feedback + "\">" + question.Tests[i].title.Replace("\n", "<br>") + "</font>(" + question.Tests[i].point + "分)<br>";
                        }
                        else
                        {
                            // Without a tooltip, the item is not wrapped in a testdiv element, and
                            // carriage returns, newlines and existing <br> tags are all removed
                            // from the title.
                            tempAllStr += increase.ToString() + "、" + question.Tests[i].title.Replace("\r", "").Replace("\n", "").Replace("<br>","") + "(" + question.Tests[i].point + "分)<br>";
                        }
                        // Free-text answer box question_{i+1}; CheckResult gets type code 5 with
                        // the position within the question section.
                        tempAllStr += "<textarea id=\"question_" + (i + 1).ToString() + "\"  onchange=\"javascript:CheckResult(5," + (i + 1) + ")\"></textarea>";

                        tempAllStr += "<div style='display:none' id=\"question_div_" + (i + 1) + "\"></div><br>";
                        

                        // The model answer is escaped through JsString and placed in single quotes
                        // for the question_answer array.
                        question_answer += ",\'" + PublishHTML.JsString(question.Tests[i].answer) + "\'";

                        i++;
                        increase++;
                    }
                    //对test_correct，test_error  test_point  test_answer做一个特殊处理
                    question_correct = "var question_correct=new Array();question_correct=[" + question_correct.Substring(1, question_correct.Length - 1) + "];";
                    question_error = "var question_error=new Array();question_error=[" + question_error.Substring(1, question_error.Length - 1) + "];";
                    question_point = "var question_point=new Array();question_point=[" + question_point.Substring(1, question_point.Length - 1) + "]";
                    question_answer = "var question_answer=new Array();question_answer=[" + question_answer.Substring(1, question_answer.Length - 1) + "]";
                    // Same wrapping and marker replacement as the other sections.
                    template_string = tempSplite[0] + "<div id='question_title_div'>" + show_index[index++] + "问答题(共" + CountPoint(question).ToString() + "分)</div>" + tempAllStr + tempSplite[1];
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 计算总分
        /// </summary>
        /// <param name="test"></param>
        /// <returns></returns>
        public int CountPoint(ManageTest test)
        {
            // Sums every test's point value. Reading Tests.Count directly means Tests must not be
            // null.
            int point = 0;
            int tempPoint = 0;
            for (int i = 0; i < test.Tests.Count; i++)
            {
                try
                {
                    // A point value that cannot be converted, such as "abc" or a number beyond the
                    // int range, counts as 0. So "5", "abc" and "3" total 8.
                    tempPoint = Convert.ToInt32(test.Tests[i].point);
                }
                catch
                {
                    tempPoint = 0;
                }
                point += tempPoint;
            }
            return point;
        }

        /// <summary>
        /// 实现字符串替换
        /// </summary>
        /// <param name="temp">源字符串</param>
        /// <param name="rep_ori">被替换的字符串</param>
        /// <param name="rep_now">目标字符串</param>
        /// <returns></returns>
        private string ReplaceTemplate(string temp, string rep_ori, string rep_now)
        {
            // rep_ori is compiled as a regular expression, so metacharacters in it would act as
            // pattern syntax. The callers here pass marker text that is matched literally.
            Regex re = new Regex(rep_ori);
            if (re.IsMatch(temp, 0))
            {
                // Every match is replaced. The replacement is joined between the pieces rather
                // than passed to Regex.Replace, so characters such as "$" in rep_now are inserted
                // as written. "a<!--x-->b<!--x-->c" splits into [a, b, c] and becomes "a" + R +
                // "b" + R + "c".
                string[] tempSplite = re.Split(temp);
                if (tempSplite.Length >= 2)
                {
                    string strtemp = "";
                    for (int i = 0; i < tempSplite.Length - 1; i++)
                    {
                        strtemp += tempSplite[i] + rep_now;
                    }
                    return strtemp + tempSplite[tempSplite.Length - 1];
                }
                else
                {
                    return temp;
                }

            }
            return temp;
        }

    }
}
