/*
 * Turns a test stored in an XML file into a self-grading HTML page built from a themed template.
 * The constructor reads the theme's template.html into template_string. ToHtml loads five
 * ManageTest collections from the same XML and can sort them. Each Fill method then replaces its
 * section placeholder with generated form controls and collects JavaScript array literals in
 * per-type string fields. ToHtml joins those fields into script, FillTitle fills the remaining
 * placeholders, including <!--javascript-->, and the finished template_string is written to the
 * destination file. Every step edits the shared template_string field, so the call order inside
 * ToHtml decides what each step sees.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Text.RegularExpressions;
namespace MySimpleTest.Common
{
    /// <summary>
    /// Holds one publish job: the template text, the destination path and the accumulated script
    /// fragments all live in instance fields that are appended to and never reset.
    /// </summary>
    class PublishHTML
    {
        /// <summary>
        /// Path of the XML test file that each ManageTest loads in ToHtml; ToHtml checks that it
        /// exists before any loading.
        /// </summary>
        private string Source_XML = "";
        /// <summary>
        /// Output HTML path; FillTitle also derives the "&lt;name&gt;.files" image folder name from
        /// it.
        /// </summary>
        private string Destine_html = "";
        /// <summary>
        /// Full path of the theme's template.html, built in the constructor and checked again by
        /// ToHtml.
        /// </summary>
        private string publish_template = "";
        
        /// <summary>
        /// Only used while the constructor reads the template; closed right after reading.
        /// </summary>
        private FileStream fs;
        private StreamReader reader;
        /// <summary>
        /// Counts how many sections have been written so far and picks the section heading number
        /// from show_index, so numbering follows call order, not template order.
        /// </summary>
        private int index=0;
        /// <summary>
        /// Working copy of the template; every Fill method and FillTitle splits it on a placeholder
        /// and rebuilds it, so each edit sees the previous ones.
        /// </summary>
        private string template_string = "";
        /// <summary>
        /// Five heading numerals, one per question type; index advances once per filled section, so
        /// five entries are enough.
        /// </summary>
        private string[] show_index = { "一、", "二、", "三、", "四、", "五、" };
        /// <summary>
        /// Option letters for match items; a match item can use only as many pairs as this array
        /// has letters.
        /// </summary>
        private string[] match_array = { "A", "B", "C", "D", "E", "F" };

        /// <summary>
        /// JavaScript text that ToHtml assembles from the fragments below and FillTitle inserts at
        /// the &lt;!--javascript--&gt; placeholder.
        /// </summary>
        private string script = "";
        /// <summary>
        /// While a Fill method runs, each of these holds a list with a leading comma per item;
        /// after the loop it becomes "var x=new Array();x=[...]". The *_answer and *_point forms
        /// get no trailing semicolon, so ToHtml appends one, while the *_correct and *_error forms
        /// already end in ";".
        /// </summary>
        private string question_answer = "";
        private string question_point = "";
        private string judge_answer = "";
        private string judge_point = "";
        private string choose_answer = "";
        private string choose_point = "";
        private string fill_answer = "";
        private string fill_point = "";
        private string match_answer = "";
        private string match_point = "";
        private string choose_correct = "";
        private string choose_error= "";
        private string fill_correct = "";
        private string fill_error = "";
        private string judge_correct="";
        private string judge_error="";
        private string question_correct="";
        private string question_error="";
        private string match_correct="";
        private string match_error = "";
        /// <summary>
        /// When true, ToHtml calls SortTest on every collection after loading and before any HTML
        /// is generated.
        /// </summary>
        private bool sortTest = false;
        /// <summary>
        /// One collection per question type, each loaded from the same XML. The feedbackinfo and
        /// backgraphics settings of choose control the answer buttons and background image for
        /// every section.
        /// </summary>
        ManageTest question = new ManageTest(Config.TestType.question);
        ManageTest choose = new ManageTest(Config.TestType.choose);
        ManageTest fill = new ManageTest(Config.TestType.fill);
        ManageTest judge = new ManageTest(Config.TestType.judge);
        ManageTest match = new ManageTest(Config.TestType.match);
        /// <summary>
        /// Stores the paths and sort flag, then reads the themed template; if the template is
        /// missing, template_string stays empty and ToHtml reports the problem later.
        /// </summary>
        public PublishHTML(string source_xml,string destin_html,bool sort,string theme)
        {
            Source_XML = source_xml;
            Destine_html = destin_html;
            sortTest = sort;
            // The path is built as StartupPath + DotNetPath.GetPath() +
            // \Data\Publish\<theme>\template.html, so theme must be a folder name under
            // Data\Publish.
            publish_template = Application.StartupPath+DotNetPath.GetPath()+"\\Data\\Publish\\" + theme + "\\template.html";
            if (!File.Exists(publish_template))
                return;   // ToHtml reports the missing template
            fs = new FileStream(publish_template, FileMode.Open, FileAccess.Read);
            // The template is decoded with the system default code page, while ToHtml writes the
            // output as UTF-8, so the page is re-encoded on the way out.
            reader = new StreamReader(fs, System.Text.Encoding.Default);
            template_string = reader.ReadToEnd();
            reader.Close();
            fs.Close();
        }
        /// <summary>
        /// Runs the whole publish: load, optional sort, section generation, script assembly, title
        /// and placeholder filling, then writing the file. Returns false only when the template or
        /// the source XML is missing; Fill return values are ignored.
        /// </summary>
        public bool ToHtml()
        {
            #region 获取试题信息
            // Both files are checked together, so a missing XML file also produces this message
            // and returns false before anything is written.
            if (!File.Exists(publish_template) || !File.Exists(Source_XML))
            {
                MessageBox.Show("Html模板不存在");
                return false;
            }
            // Every collection reads the same source file; which items each one holds is decided
            // by the Config.TestType it was built with.
            question.Load(Source_XML);
            choose.Load(Source_XML);
            fill.Load(Source_XML);
            judge.Load(Source_XML);
            match.Load(Source_XML);
            // Sorting happens before the Fill calls so that question numbers, element ids and
            // answer arrays all follow the sorted order.
            if (sortTest)
            {
                choose.SortTest();
                fill.SortTest();
                judge.SortTest();
                match.SortTest();
                question.SortTest();
            }
            // The Fill order here (choose, fill, judge, match, question) sets the section numerals
            // from show_index: only sections that are actually filled take a numeral, so with no
            // choose items the fill section becomes the first one.
            if (choose.Tests != null)
                FillChoose(choose);
            if (fill.Tests != null)
                FillFill(fill);
            if (judge.Tests != null)
                FillJudge(judge);
            if (match.Tests != null)
                FillMatch(match);
            if (question.Tests != null)
                FillQuestion(question);
            #endregion
            #region 脚本
            // Each type's item count becomes a global variable such as number_choose, and a zero
            // count still declares the variable with 0, so the page script can always read all
            // five.
            if(choose.GetLength()!=0)
                script += "var number_choose=" + choose.GetLength().ToString()+";" ;
            else
                script += "var number_choose=0;";
            if (fill.GetLength() != 0)
                script += "var number_fill=" + fill.GetLength().ToString() + ";";
            else
                script += "var number_fill=0;";
            if (judge.GetLength() != 0)
                script += "var number_judge=" + judge.GetLength().ToString() + ";";
            else
                script += "var number_judge=0;";
            if (question.GetLength() != 0)
                script += "var number_question=" + question.GetLength().ToString() + ";";
            else
                script += "var number_question=0;";
            if (match.GetLength() != 0)
                script += "var number_match=" + match.GetLength().ToString() + ";";
            else
                script += "var number_match=0;";

            // The answer arrays are added only when their Fill method produced them; the ";" is
            // appended here because those fragments are built without one.
            if (question_answer != "")
                script += question_answer+";";
            if (match_answer != "")
                script +=  match_answer + ";";
            if (judge_answer != "")
                script += judge_answer+";";
            if (choose_answer!="")
                script +=choose_answer+";";
            if (fill_answer!="")
                script +=fill_answer+";";

            // The point arrays likewise lack a terminating semicolon, so one is appended as each
            // is added.
            if (judge_point!="")
                script +=  judge_point+";";
            if (fill_point!="")
                script +=  fill_point+";";
            if (choose_point!="")
                script +=  choose_point+";";
            if (question_point!="")
                script +=  question_point+";";
            if (match_point!="")
                script += match_point+";";

            // The correct and error feedback arrays already end in ";", so they are appended as
            // they are.
            if (choose_correct!="")
                script+=choose_correct;
            if (choose_error!="")
                script+=choose_error;
            if (fill_correct!="")
                script+=fill_correct;
            if (fill_error!="")
                script+=fill_error;
            if (judge_correct!="")
                script+=judge_correct;
            if (judge_error!="")
                script+=judge_error;
            if (question_correct!="")
                script+=question_correct;
            if (question_error!="")
                script+=question_error;
            if (match_correct!="")
                script+=match_correct;
            if (match_error!="")
                script+=match_error;
            #endregion

            // Must run after script is complete, because it copies script into the
            // <!--javascript--> placeholder; it also runs after the sections, so image paths
            // inside question text are rewritten too.
            FillTitle(question);

            #region 创建Html
            // An existing output file is deleted first, so OpenOrCreate below always starts from
            // an empty file and no stale tail from a longer earlier page remains.
            if (File.Exists(Destine_html))
                File.Delete(Destine_html);
            FileStream fs = new FileStream(Destine_html,FileMode.OpenOrCreate,FileAccess.Write);
            // The page is written as UTF-8 whatever encoding the template was read with.
            StreamWriter writer = new StreamWriter(fs,Encoding.UTF8);
            writer.Write(template_string);
            writer.Close();
            fs.Close();
            #endregion
            return true;
        }
        /// <summary>
        /// Fills the fixed placeholders of the template, mostly with literal labels and fields of
        /// test (the question collection in ToHtml). Most placeholders are handled by splitting on
        /// the marker and require exactly one occurrence: if a marker appears more than once, the
        /// method returns at once and all later placeholders stay unfilled.
        /// </summary>
        public void FillTitle(ManageTest test)
        {
            Regex myRegex;
            string[] str_array;

            #region hidemyanswer
            // Unlike the split-based sections below, hidemyanswer and showmyanswer are replaced
            // everywhere they occur.
            myRegex = new Regex("hidemyanswer");
            if (myRegex.IsMatch(template_string, 0))
                template_string = template_string.Replace("hidemyanswer","隐藏");
            #endregion

            #region showmyanswer
            myRegex = new Regex("showmyanswer");
            if (myRegex.IsMatch(template_string, 0))
                template_string = template_string.Replace("showmyanswer", "答案");
            #endregion

            #region simpletest_title
            // simpletest_title is matched as plain text, not as a comment marker, so it can sit
            // inside the template's <title> element or anywhere else.
            myRegex=new Regex("simpletest_title");
            
            if(myRegex.IsMatch(template_string,0))
            {
                str_array = myRegex.Split(template_string);
                // Split yields exactly two parts only for a single occurrence; with two
                // occurrences it yields three and the method stops here.
                if(str_array.Length !=2)return;
                template_string = str_array[0] + test.testname + str_array[1];
            }
            #endregion

            #region buttonname
            myRegex = new Regex("<!--buttonname-->");

            if (myRegex.IsMatch(template_string, 0))
            {
                str_array = myRegex.Split(template_string);
                if (str_array.Length != 2) return;
                template_string = str_array[0] + "查看得分" + str_array[1];
            }
            #endregion

            #region 测试名称
            // Inserts the test name as a centred bold paragraph; the <p> is not closed here, so
            // the template's following markup ends it.
            myRegex = new Regex("<!--testname-->");
            if (myRegex.IsMatch(template_string, 0))
            {
                str_array = myRegex.Split(template_string);
                if (str_array.Length != 2) return;
                template_string = str_array[0] + "<p align=center><font><b>" + test.testname + "</b></font>";
                template_string += str_array[1];
            }
            #endregion

            #region 脚本
            // When script is empty the marker is left in the page, which is harmless because it is
            // an HTML comment.
            myRegex = new Regex("<!--javascript-->");
            if (myRegex.IsMatch(template_string, 0))
            {
                str_array = myRegex.Split(template_string);
                if (str_array.Length != 2) return;
                if (script != "")
                {
                    template_string = str_array[0] + script + str_array[1];
                }
            }
            #endregion

            #region question_title
            // Fills a question-type label placeholder with the fixed essay-question text.
            myRegex = new Regex("question_title");

            if (myRegex.IsMatch(template_string, 0))
            {
                str_array = myRegex.Split(template_string);
                if (str_array.Length != 2) return;
                template_string = str_array[0] + "问答题" + str_array[1];
            }
            #endregion
            
            #region 您的得分为
            // Inserts the score label that the page script presumably completes; only the label
            // text comes from here.
            myRegex = new Regex("<!--testresult-->");
            if (myRegex.IsMatch(template_string, 0))
            {
                str_array = myRegex.Split(template_string);
                if (str_array.Length != 2) return;
                template_string = str_array[0] + "您的得分为：" + str_array[1];
            }
            #endregion

            #region 查看正确答案
            // The "show correct answers" button is emitted only when the choose collection's
            // feedbackinfo is "1"; otherwise the marker stays in the page as an HTML comment.
            myRegex = new Regex("<!--showresult-->");
            if (choose.feedbackinfo == "1")
            {
                if (myRegex.IsMatch(template_string, 0))
                {
                    str_array = myRegex.Split(template_string);
                    if (str_array.Length != 2) return;
                    template_string = str_array[0] + "<input type=\"button\" name=\"showresult\" value=\"查看正确答案\" onclick=\"javascript:ShowResult()\"/>" + str_array[1];
                }
            }
            #endregion

            #region 考试信息
            // Builds the header block: optional school and teacher lines, the full-marks total,
            // and optional instructions with newlines turned into <br>.
            myRegex = new Regex("<!--testinfo-->");
            if (myRegex.IsMatch(template_string, 0))
            {
                str_array = myRegex.Split(template_string);
                if (str_array.Length != 2) return;
                template_string = str_array[0];
                if (test.school != null && test.school != "")
                    template_string +="<br><font  align=center>" + test.school+"</font>";
                if (test.teachername != null && test.teachername != "")
                {
                    template_string +="<br><font align=center>" + test.teachername + "</font>";
                }
                // The full-marks total is the sum of CountPoint over all five types, e.g. 20 + 30
                // + 10 + 0 + 40 = 100, so items with non-numeric points add nothing.
                int i=0;
                i += CountPoint(judge);
                i += CountPoint(choose);
                i += CountPoint(fill);
                i += CountPoint(question);
                i += CountPoint(match);
                template_string += "<br><font align=center>(满分" + i.ToString() + "分)</font>";

                if (test.otherinfo != null && test.otherinfo != "")
                {
                    template_string += "<p align=left>试题说明：" + test.otherinfo.Replace('\n'.ToString(),"<br>");
                }

                template_string+=str_array[1];
            }
            #endregion

            // The background placeholder is filled only when the choose collection names a
            // background file; the path keeps only that file's extension, e.g. "pic.jpg" gives
            // SimpleTest_Images/backimage.jpg.
            if (choose.backgraphics != "")
            {
            #region backgraphics
            myRegex = new Regex("<!--backgraphics-->");
            if (myRegex.IsMatch(template_string, 0))
            {
                str_array = myRegex.Split(template_string);
                if (str_array.Length != 2) return;
                template_string = str_array[0] + "SimpleTest_Images/backimage"+Path.GetExtension(choose.backgraphics)+str_array[1];
            }
            #endregion
            }

            #region SimpleTest_Images替换为文件名.files
            // Runs last so it also rewrites the backgraphics path set above and any image
            // references inside generated questions.
            myRegex=new Regex("SimpleTest_Images");
            if(myRegex.IsMatch(template_string,0))
            {
                string filename = Path.ChangeExtension(Destine_html, null);
                filename = Path.GetFileName(filename);
                template_string = myRegex.Replace(template_string, filename + ".files");
            }
            #endregion
        }
        /// <summary>
        /// Replaces &lt;!--Choose--&gt; with the multiple-choice section and builds the choose_*
        /// script arrays. Returns false when the marker is absent or appears more than once, and
        /// true otherwise, even when there are no items; in that case the marker is left in the
        /// page.
        /// </summary>
        public bool FillChoose(ManageTest choose)
        {
            Regex myRegex = new Regex("<!--Choose-->");
            string template_choose = "";
            if (myRegex.IsMatch(template_string, 0))
            {

                // str_array[0] and str_array[1] are the template text before and after the marker;
                // the section is spliced between them at the end.
                string[] str_array = myRegex.Split(template_string);
                if (str_array.Length != 2) return false;
                int i = 0;
                int count = i + 1;
                
                // The Substring(1, ...) calls after the loop strip the leading comma, which is
                // only valid when the loop has run at least once, hence this guard.
                if (choose.Tests.Count >= 1)
                {
                    while (i < choose.Tests.Count)
                    {
                        // Feedback strings are escaped by JsString because they are emitted inside
                        // double-quoted JavaScript literals.
                        choose_correct += ",\"" + JsString(choose.Tests[i].back_correct) + "\"";
                        choose_error += ",\"" + JsString(choose.Tests[i].back_error) + "\"";
                        
                        // The question number count starts at 1 and moves in step with i, so it
                        // always equals i + 1.
                        template_choose += count.ToString() + "、" + choose.Tests[i].title.Replace('\n'.ToString(), "<br>") + "(";
                        template_choose += choose.Tests[i].point + "分)<br>";
                        myRegex = new Regex("______");
                        // answer alternates option text and a correctness flag, split on six
                        // underscores: "Red______1______Blue______0" gives ["Red","1","Blue","0"],
                        // so str holds ["Red","Blue"] and str2 holds ["1","0"]. An odd trailing
                        // piece is dropped by the integer division.
                        string[] str_a = myRegex.Split(choose.Tests[i].answer.Replace('\n'.ToString(), "<br>"));
                        string[] str = new string[str_a.Length / 2];
                        string[] str2 = new string[str_a.Length / 2];
                        choose_point += "," + choose.Tests[i].point;
                        string ch_answer = "";
                        // Even positions of str_a go to the option texts and odd positions to
                        // their flags.
                        for (int j = 0; j < str_a.Length / 2; j++)
                        {
                            str[j] = str_a[2 * j];
                            str2[j] = str_a[2 * j + 1];
                        }
                        // feedback is split on the same separator and indexed by option position,
                        // so it needs at least as many pieces as there are options.
                        string[] feedback = myRegex.Split(choose.Tests[i].feedback);
                        int num = 0;
                        // Builds the answer row from the raw flags and counts the options flagged
                        // "1"; for ["1","0","1"] the row is [1,0,1] and num is 2.
                        for (int j = 0; j < str2.Length; j++)
                        {
                            ch_answer += "," + str2[j];
                            if (str2[j] == "1")
                            {
                                num++;
                            }
                        }
                        // Drops the leading comma and wraps the row in brackets, giving one inner
                        // array per question inside choose_answer.
                        ch_answer = "[" + ch_answer.Substring(1, ch_answer.Length - 1) + "]";
                        choose_answer = choose_answer + "," + ch_answer;
                        // More than one correct option renders checkboxes; one or zero renders
                        // radio buttons.
                        if (num > 1) //多选
                        {
                            for (int j = 0; j < str.Length; j++)
                            {
                                // Checkbox ids follow choose_<question>_<option>, both 1-based,
                                // which the page script uses to read the answers.
                                template_choose += "<input id=\"choose_" + (i + 1).ToString() + "_" + (j + 1).ToString() + "\" type=\"checkbox\" />";
                                if (feedback[j] != null && feedback[j] != "")
                                    template_choose += "<font title=\"" + WebUtility.HtmlEncode(feedback[j]) + "\">" + str[j] + "</font><br>";
                                else
                                    template_choose += str[j] + "<br>";
                            }
                        }
                        else//单选
                        {
                            for (int j = 0; j < str.Length; j++)
                            {
                                // Radios share the group name choose_<i> with a 0-based index,
                                // while their ids stay 1-based like the checkbox ids.
                                template_choose += "<input id=\"choose_" + (i + 1).ToString() + "_" + (j + 1).ToString() + "\" type=\"radio\" name=\"choose_" + i.ToString() + "\"/>";
                                // Single-answer options show a feedback tooltip only when the
                                // collection's tip is "1"; multiple-answer options show it
                                // whenever feedback is non-empty.
                                if (feedback[j] != null && feedback[j] != "" && choose.tip == "1")
                                    template_choose += "<font title=\"" + WebUtility.HtmlEncode(feedback[j]) + "\">" + str[j] + "</font><br>";
                                else
                                    template_choose += str[j] + "<br>";
                            }
                        }
                        // The per-question answer button calls CheckResult with type code 1 and
                        // the 0-based index; fill, judge, match and question use codes 2 to 5.
                        if (choose.feedbackinfo == "1")
                            template_choose += "<input type=\"button\" name=\"chooseresult_" + i + "\" id=\"chooseresult_" + i + "\"" + " value=\"答案\" onclick=\"javascript:CheckResult(1," + i + ")\"/><br>";
                        // Each question gets a hidden result div choose_div_<i+1> for the page
                        // script to reveal.
                        template_choose += ("<div style='display:none' id=choose_div_" + (i + 1) + "></div><br>");
                        i++;
                        count++;
                    }
                    // Strips the leading comma and wraps each list as a JavaScript array
                    // declaration; the correct and error forms end with ";", while point and
                    // answer do not.
                    choose_correct = "var choose_correct=new Array();choose_correct=[" + choose_correct.Substring(1, choose_correct.Length - 1) + "];";
                    choose_error = "var choose_error=new Array();choose_error=[" + choose_error.Substring(1, choose_error.Length - 1) + "];";
                    choose_point = "var choose_point=new Array();choose_point=[" + choose_point.Substring(1, choose_point.Length - 1) + "]";
                    choose_answer = "var choose_answer=new Array();choose_answer=[" + choose_answer.Substring(1, choose_answer.Length - 1) + "]";
                    // The heading shows the next numeral and the section total from CountPoint;
                    // index is advanced only when the section is actually written.
                    template_string = str_array[0] + "<b>" + show_index[index++] + "选择题(共" +CountPoint(choose).ToString()+ "分)</b><br>" + template_choose + str_array[1];
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Replaces &lt;!--Fill--&gt; with the fill-in-the-blank section and builds the fill_*
        /// arrays. It returns the same values as FillChoose and keeps the same placeholder and
        /// empty-list rules.
        /// </summary>
        public bool FillFill(ManageTest fill)
        {
            Regex myRegex = new Regex("<!--Fill-->");
            string template_fill = "";
            if (myRegex.IsMatch(template_string, 0))
            {
                string[] str_array = myRegex.Split(template_string);
                if (str_array.Length != 2) return false;
                int i = 0;
                int count = i + 1;
                if (fill.Tests.Count >= 1)
                {
                    while (i < fill.Tests.Count)
                    {
                        fill_correct += ",\"" + JsString(fill.Tests[i].back_correct) + "\"";
                        fill_error += ",\"" + JsString(fill.Tests[i].back_error) + "\"";
                        myRegex = new Regex("______");
                        // Here the title holds the answers inline: "Capital is ______Beijing______
                        // city" splits into ["Capital is ","Beijing"," city"], so even positions
                        // are text and odd positions are answers.
                        string[] str_a = myRegex.Split(fill.Tests[i].title.Replace('\n'.ToString(), "<br>")); //按正确答案拆分
                        string[] str = new string[str_a.Length / 2 + 1];
                        string[] str2 = new string[str_a.Length / 2];
                        str[0] = str_a[0];
                        fill_point += "," + fill.Tests[i].point;
                        // For that example, str becomes ["Capital is "," city"] and str2 becomes
                        // ["Beijing"]: str keeps one more text piece than there are blanks.
                        for (int j = 1; j <= str2.Length; j++)
                        {
                            str[j] = str_a[2 * j];
                            str2[j - 1] = str_a[2 * j - 1];
                        }
                        string fi_answer = "";
                        for (int j = 0; j < str2.Length; j++)
                        {
                            // Full-width commas in an answer become ASCII commas before escaping,
                            // and each answer is emitted as a single-quoted string.
                            fi_answer += ",'" + JsString(str2[j].Replace("，", ",")) + "'";
                        }
                        fi_answer = "[" + fi_answer.Substring(1, fi_answer.Length - 1) + "]";
                        fill_answer = fill_answer + "," + fi_answer;
                        string temp = str[0];
                        // Each blank becomes a text input fill_<question>_<blank> (both 1-based)
                        // placed before the next text piece.
                        for (int j = 1; j < str.Length; j++)
                        {
                            temp += "<input id=\"fill_" + (i + 1).ToString() + "_" + j.ToString() + "\" type=\"text\" />" + str[j];
                        }
                        template_fill += count.ToString() + "、" + temp + "(" + fill.Tests[i].point + "分)";
                        // The answer button for every section type depends on the choose
                        // collection's feedbackinfo, not this collection's.
                        if (choose.feedbackinfo == "1")
                            template_fill += "<br><input type=\"button\" name=\"fillresult_" + i + "\" id=\"fillresult_" + i + "\"" + " value=\"答案\" onclick=\"javascript:CheckResult(2," + i + ")\"/><br>";
                        template_fill += ("<div style='display:none' id=fill_div_" + (i + 1) + "></div><br>");
                        i++;
                        count++;
                    }
                    fill_correct = "var fill_correct=new Array();fill_correct=[" + fill_correct.Substring(1, fill_correct.Length - 1) + "];";
                    fill_error = "var fill_error=new Array();fill_error=[" + fill_error.Substring(1, fill_error.Length - 1) + "];";
                    fill_point = "var fill_point=new Array();fill_point=[" + fill_point.Substring(1, fill_point.Length - 1) + "]";
                    fill_answer = "var fill_answer=new Array();fill_answer=[" + fill_answer.Substring(1, fill_answer.Length - 1) + "]";
                    // Builds the section heading with the next numeral and the fill total, then
                    // splices it between the two halves of the template.
                    template_string = str_array[0] + "<b>" + show_index[index++] + "填空题(共" + CountPoint(fill).ToString() + "分)</b><br>" + template_fill + str_array[1];
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Replaces &lt;!--Judge--&gt; with the true/false section and builds the judge_* arrays,
        /// following the same placeholder and return rules as FillChoose.
        /// </summary>
        public bool FillJudge(ManageTest judge)
        {
            Regex myRegex = new Regex("<!--Judge-->");
            string template_judge = "";
            if (myRegex.IsMatch(template_string, 0))
            {
                string[] str_array = myRegex.Split(template_string);
                if (str_array.Length != 2) return false;
                int i = 0;
                int count = i + 1;
                if (judge.Tests.Count >= 1)
                {
                    while (i < judge.Tests.Count)
                    {
                        judge_correct += ",\"" + JsString(judge.Tests[i].back_correct) + "\"";
                        judge_error += ",\"" + JsString(judge.Tests[i].back_error) + "\"";
                        string feedback = judge.Tests[i].feedback;
                        judge_point += "," + judge.Tests[i].point;
                        // The title is wrapped in a tooltip only when tip is "1" and the item has
                        // feedback.
                        if (judge.tip == "1" && feedback != "")
                            template_judge += count.ToString() + "、<font title=\"" + WebUtility.HtmlEncode(feedback) + "\">" + judge.Tests[i].title.Replace('\n'.ToString(), "<br>") + "</font>(" + judge.Tests[i].point + "分)<br>";
                        else
                            template_judge += count.ToString() + "、" + judge.Tests[i].title.Replace('\n'.ToString(), "<br>") + "(" + judge.Tests[i].point + "分)<br>";
                        // Each item has two radios sharing the group judge_<i>: id suffix _1 is
                        // true and _2 is false.
                        template_judge += "<input id=\"judge_" + (i + 1).ToString() + "_1\" type=\"radio\" name=\"judge_" + i + "\"/>正确    ";
                        template_judge += "<input id=\"judge_" + (i + 1).ToString() + "_2\" type=\"radio\" name=\"judge_" + i + "\"/>错误";
                        if (choose.feedbackinfo == "1")
                            template_judge += "<br><input type=\"button\" name=\"judgeresult_" + i + "\" id=\"judgeresult_" + i + "\"" + "  value=\"答案\" onclick=\"javascript:CheckResult(3," + i + ")\"/><br>";
                        template_judge += ("<div style='display:none' id=judge_div_" + (i + 1) + "></div><br>");
                        // The stored answer is emitted as an escaped single-quoted string, with no
                        // reading of its value.
                        judge_answer += ",'" + JsString(judge.Tests[i].answer) + "'";
                        i++;
                        count++;
                    }
                    judge_correct = "var judge_correct=new Array();judge_correct=[" + judge_correct.Substring(1, judge_correct.Length - 1) + "];";
                    judge_error = "var judge_error=new Array();judge_error=[" + judge_error.Substring(1, judge_error.Length - 1) + "];";
                    judge_point = "var judge_point=new Array();judge_point=[" + judge_point.Substring(1, judge_point.Length - 1) + "]";
                    judge_answer = "var judge_answer=new Array();judge_answer=[" + judge_answer.Substring(1, judge_answer.Length - 1) + "]";
                    // The last four characters cut here are the closing "<br>" after the final
                    // result div, so the section ends without a trailing break.
                    template_string = str_array[0] + "<b>" + show_index[index++] + "判断题(共" + CountPoint(judge).ToString() + "分)</b><br>" + template_judge.Substring(0, template_judge.Length - 4) + str_array[1];
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Replaces &lt;!--Match--&gt; with the matching section and builds the match_* arrays. The
        /// left items are shown in shuffled order, each next to a select of letters, while the
        /// right items keep their order and are labelled with match_array letters.
        /// </summary>
        public bool FillMatch(ManageTest match)
        {
            Regex myRegex = new Regex("<!--Match-->");
            string template_match = "";
            if (myRegex.IsMatch(template_string, 0))
            {
                string[] str_array = myRegex.Split(template_string);
                if (str_array.Length != 2) return false;
                int i = 0;
                int count = i + 1;
                if (match.Tests.Count >= 1)
                {
                    while(i<match.Tests.Count)
                    {
                        match_point += "," + match.Tests[i].point;
                        match_correct += ",\"" + JsString(match.Tests[i].back_correct) + "\"";
                        match_error += ",\"" + JsString(match.Tests[i].back_error) + "\"";
                        myRegex = new Regex("______");
                        // answer alternates left and right items:
                        // "Cat______Meow______Dog______Woof" gives left ["Cat","Dog"] and right
                        // ["Meow","Woof"].
                        string[] str_a = myRegex.Split(match.Tests[i].answer.Replace('\n'.ToString(), "<br>"));
                        string[] left = new string[str_a.Length / 2];
                        string[] right = new string[str_a.Length / 2];
                        for (int j = 0; j < str_a.Length / 2; j++)
                        {
                            left[j] = str_a[2 * j];
                            right[j] = str_a[2 * j + 1];
                        }
                        string option = "<option>请选择</option>";
                        // Row j shows left[rand_array[j]], whose partner is right[rand_array[j]]
                        // with option value rand_array[j], so the emitted rand_answer row is the
                        // correct option value for each row.
                        int[] rand_array = Commonfunction.GetRandom(left.Length);
                        string rand_answer = rand_array[0].ToString();
                        for (int j = 1; j < rand_array.Length; j++)
                        {
                            rand_answer += "," + rand_array[j].ToString();
                        }
                        rand_answer = "[" + rand_answer + "]";
                        match_answer += "," + rand_answer;
                        string feedback = match.Tests[i].feedback;
                        string[] feedback_array = myRegex.Split(feedback);
                        for (int j = 0; j < left.Length; j++)
                        {
                            // The option list is the same for every row of the item: a prompt,
                            // then values 0..n-1 labelled with letters from match_array.
                            option += "<option value=\"" + j.ToString() + "\">" + match_array[j] + "</option>";
                        }
                        string match_temp = "";
                        match_temp = "<table width=700 border=1>";
                        // Select ids and names use count, which equals i + 1, and the 1-based row
                        // number; tooltips use feedback_array indexed by row, not by the shuffled
                        // left index.
                        for (int j = 0; j < left.Length; j++)
                        {
                            string select = "<select name=\"match_" + count + "_" + ((j + 1)).ToString() + "\" id=\"match_" + count + "_" + ((j + 1)).ToString() + "\">";
                            select += option;
                            if (match.tip == "1" && feedback_array[j] != "")
                                match_temp += "<tr><td width=\"6%\">" + select + "</td><td  width=\"50%\"><font title=\"" + WebUtility.HtmlEncode(feedback_array[j]) + "\">(" + (j + 1) + ")、" + left[rand_array[j]] + "</font></td><td>" + match_array[j] + "、" + right[j] + "</td></tr>";
                            else
                                match_temp += "<tr><td width=\"6%\">" + select + "</td><td  width=\"50%\">(" + (j + 1) + ")、" + left[rand_array[j]] + "</td><td>" + match_array[j] + "、" + right[j] + "</td></tr>";
                        }
                        match_temp += "</table>";
                        template_match += count.ToString() + "、" + match.Tests[i].title.Replace('\n'.ToString(), "<br>") +"(" + match.Tests[i].point + "分)<br>";
                        template_match += match_temp;
                        if (choose.feedbackinfo == "1")
                            template_match += "<br><input type=\"button\" name=\"matchresult_" + i + "\" id=\"matchresult_" + i + "\"" + " value=\"答案\" onclick=\"javascript:CheckResult(4," + i + ")\"/><br>";
                        template_match += ("<div style='display:none' id=match_div_" + (i + 1) + "></div>");
                        i++;
                        count++;
                    }
                    // Unlike the other sections, the template is spliced before the arrays are
                    // wrapped; the wrapping below only changes script fields and does not depend
                    // on template_string.
                    template_string = str_array[0] + "<b>" + show_index[index++] + "匹配题(共" + CountPoint(match).ToString() + "分)</b><br>" + template_match + str_array[1];
                    // rand_answer already has its own brackets, so match_answer becomes an array
                    // of per-item arrays such as [[1,0],[0,2,1]].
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
        /// Replaces &lt;!--Question--&gt; with the essay section and builds the question_* arrays,
        /// following the same placeholder and return rules as FillChoose.
        /// </summary>
        public bool FillQuestion(ManageTest question)
        {
            Regex myRegex = new Regex("<!--Question-->");
            string template_question = "";
            if (myRegex.IsMatch(template_string, 0))
            {
                string[] str_array = myRegex.Split(template_string);
                if (str_array.Length != 2) return false;
                int i = 0;
                int count = i + 1;
                if (question.Tests.Count >= 1)
                {
                    while(i<question.Tests.Count)
                    {
                        question_correct += ",\"" + JsString(question.Tests[i].back_correct) + "\"";
                        question_error += ",\"" + JsString(question.Tests[i].back_error) + "\"";
                        string feedback = question.Tests[i].feedback;
                        question_point += "," + question.Tests[i].point;
                        // With a tooltip, newlines in the title become <br>. Without one, carriage
                        // returns, newlines and any <br> are removed, so that title renders on one
                        // line.
                        if (feedback != "" && question.tip == "1")
                            template_question += (i + 1) + "、<font title=\"" + WebUtility.HtmlEncode(feedback) + "\">" + question.Tests[i].title.Replace('\n'.ToString(), "<br>") + "</font>(" + question.Tests[i].point + "分)<br>";
                        else
                            template_question += count.ToString() + "、" + question.Tests[i].title.Replace('\r'.ToString(), "").Replace('\n'.ToString(), "").Replace("<br>", "") + "(" + question.Tests[i].point + "分)<br>";
                        // Each answer box is a textarea question_<i+1>, with no name attribute;
                        // the page script finds it by id.
                        template_question += "<textarea id=\"question_" + (i + 1).ToString() + "\" style=\"width: 560px; height: 40px\"></textarea>";
                        if (choose.feedbackinfo == "1")
                            template_question += "<br><input type=\"button\" name=\"questionresult_" + i + "\" id=\"questionresult_" + i + "\"" + " value=\"答案\" onclick=\"javascript:CheckResult(5," + i + ")\"/><br>";
                        template_question += ("<div style='display:none' id=question_div_" + (i + 1) + "></div><br>");
                        // The model answer is stored as an escaped single-quoted string in
                        // question_answer for the page script.
                        question_answer += ",'" + JsString(question.Tests[i].answer) + "'";
                        i++;
                        count++;
                    }
                    question_correct = "var question_correct=new Array();question_correct=[" + question_correct.Substring(1, question_correct.Length - 1) + "];";
                    question_error = "var question_error=new Array();question_error=[" + question_error.Substring(1, question_error.Length - 1) + "];";
                    question_point = "var question_point=new Array();question_point=[" + question_point.Substring(1, question_point.Length - 1) + "]";
                    question_answer = "var question_answer=new Array();question_answer=[" + question_answer.Substring(1, question_answer.Length - 1) + "]";
                    template_string = str_array[0] + "<b>" + show_index[index++] + "问答题(共" + CountPoint(question).ToString() + "分)</b><br>" + template_question + str_array[1];
                }
                
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sums the point values of a collection, e.g. points "5", "x" and "3" give 8, because any
        /// value Convert.ToInt32 rejects counts as 0.
        /// </summary>
        public int CountPoint(ManageTest test)
        {
            int total_point = 0;
            int i = 0;
            int count = 0;
            for (i = 0; i < test.Tests.Count; i++)
            {
                try
                {
                    // Points are stored as strings, so the conversion is attempted item by item
                    // and a failure affects only that item.
                    count = Convert.ToInt32(test.Tests[i].point);
                }
                catch
                {
                    count = 0;
                }
                total_point += count;
            }
            return total_point;
        }

        /// <summary>
        /// Escapes text for use inside a single- or double-quoted JavaScript literal inside HTML;
        /// null gives "".
        /// </summary>
        internal static string JsString(string s)
        {
            if (s == null) return "";
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                switch (c)
                {
                    // Backslash and both quote kinds are escaped so the text cannot end the
                    // surrounding literal, whichever quote the caller used.
                    case '\\': sb.Append("\\\\"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\'': sb.Append("\\'"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '<':
                    case '>':
                    case '&':
                    case '\u2028':
                    case '\u2029':
                        sb.Append("\\u").Append(((int)c).ToString("x4")); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

    }
}
