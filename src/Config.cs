/*
 * Shared constants for the test editor. They cover the five question types, the markup fragments
 * that point media at the SimpleTest_Images folder, the placeholders of the HTML publishing
 * template, file-dialog filters and user prompts. ManageTest reads TestType, Spearate and
 * MaxinumCharShowInListView from here.
 */
namespace MySimpleTest.Common
{
    class Config
    {
        /// <summary>
        /// ManageTest maps each value to its own XML section when loading and saving: choose to
        /// Choices, fill to Fills, question to Questions, judge to Judges, match to Matchs.
        /// </summary>
        public enum TestType
        {
            choose,//选择
            fill,  //填空
            question,
            match,
            judge,
        };

        /// <summary>
        /// Test initializes its back_error and back_correct fields to the same text as these two
        /// messages.
        /// </summary>
        public const string feed_error = "做错了，继续努力哦～";
        public const string feed_correct = "对啦，你真棒～";

        /// <summary>
        /// Only the opening part of an img tag; the file name follows it, and Image_end closes the
        /// tag.
        /// </summary>
        public const string Image_start = "<img src=\"SimpleTest_Images/";//图片起始字符
        public const string Image_end = ">";//图片结束字符

        /// <summary>
        /// The start and end markers of a blank are the same six underscores, so a blank is found
        /// by pairing markers, not by their form.
        /// </summary>
        public const string Fill_start = "______";//填空题起始字符
        public const string Fill_end = "______";//填空题结束字符

        public const string Music_start = "<embed src=\"SimpleTest_Images/";//音乐起始字符
        public const string Music_end = " autostart=\"false\"";//音乐结束字符
        public const string Music_end2 = " autostart=\"true\"";//音乐结束字符
        public const string Music_hidden = " hidden=\"true\"";
        public const string Music_show = " hidden=\"false\"";
        public const string object_split = "\"";

        public const string flash_strat = "<object type=\"application/x-shockwave-flash\" data=\"SimpleTest_Images/";
        public const string Other_start = "<a href=\"SimpleTest_Images/";//其他文件起始字符
        public const string Other_end = "\" target=\"_blank\"";//其他文件结束字符

        public const string Title_tip = "请输入试题";
        public const string Answer_tip = "请输入答案";
        public const string Point_tip = "请输入分值";
        public const string Choice_tip = "请输入选项";


        /// <summary>
        /// ManageTest builds a Regex from this string, and underscores have no special meaning in a
        /// pattern, so it matches six underscores literally. When a text is split on it, the
        /// odd-indexed pieces are the parts between paired markers.
        /// </summary>
        public const string Spearate = "______";
        /// <summary>
        /// 最大试题字符显示个数
        /// </summary>
        public const int MaxinumCharShowInListView = 30;

        /// <summary>
        /// Filter text in the description|pattern pairs used by file dialogs.
        /// </summary>
        public const string Image_allow = "jpg|*.jpg|bmp|*.bmp|gif|*.gif|png|*.png";

        public const string music_allow = "mp3|*.mp3|wma|*.wma";

        /// <summary>
        /// Wrapped in backslashes so it can sit between a directory path and a file name.
        /// </summary>
        public const string publish_fold = "\\SimpleTest_Images\\";//相對于路徑執行路徑的子文件夾

        public const string s_fold = "SimpleTest_Images";

        /// <summary>
        /// The leading backslash lets this path be appended directly to a base directory.
        /// </summary>
        public const string publish_html_template = "\\Data\\Publish\\template.html";
        /// <summary>
        /// Unlike the markers below, this one is plain text and not an HTML comment.
        /// </summary>
        public const string publish_html_title = "simpletest_title";
        /// <summary>
        /// The markers are HTML comments, so any marker left in the template does not render in a
        /// browser.
        /// </summary>
        public const string publish_html_buttonname = "<!--buttonname-->";
        public const string publish_html_testname = "<!--testname-->";
        public const string publish_html_Question = "<!--Question-->";
        public const string publish_html_Choose = "<!--Choose-->";
        public const string publish_html_Fill = "<!--Fill-->";
        public const string publish_html_judge = "<!--Judge-->";
        public const string publish_html_match = "<!--Match-->";
        public const string publish_html_javascript = "<!--javascript-->";

        public const string publish_html_school="<!--school-->";
        public const string publish_html_teacher = "<!--teacher-->";

        public const string publish_html_schoolstr = "<!--schoolstr-->";
        public const string html_schoolstr = "所在学校：";

        public const string publish_html_teacherstr = "<!--teacherstr-->";
        public const string html_teacherstr = "出题教师：";
        public const string publish_html_score = "<!--score-->";


        public const string publish_html_question_title = "question_title";
        public const string publish_html_testresult = "<!--testresult-->";
        public const string publish_html_showtestresult = "<!--showresult-->";


        public const string publish_html_testinfo = "<!--testinfo-->";
        public const string publish_html_testinfostr="<!--testinfostr-->";
        public const string html_testinfostr = "试题说明：";

        public const string publish_html_backgraphics="<!--backgraphics-->";
        /// <summary>
        /// The file name carries no extension here; back_graphics_name_noextend is the same name
        /// without the folder.
        /// </summary>
        public const string backgraphicsname = "SimpleTest_Images/backimage";
        public const string back_graphics_name_noextend = "backimage";

        public const string cssfile = "\\Data\\Publish\\css.css";
        public const string cssdestifilename = "css.css";

        public const string QuitEdit = "试题内容填写不完整，是否离开？";
        public const string QuitForm = "试题内容填写不完整，是否离开？选择是，则不保存不完整的题目。";

        //技术支持声明
        public const string publish_html_tec_supprotstr = "<!--tecsupport-->";
        public const string html_tec_supprotstr = "技术支持：<a href='http://www.support-lab.example' target='_blank'>示例软件工作室</a>";
        
    }
}
