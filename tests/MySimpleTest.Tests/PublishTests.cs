/*
 * Each test builds a test through the bank with every question type, publishes it to a temporary
 * folder, and checks the page text and the files beside it. xUnit makes a new instance per test,
 * so the constructor clears the data folders and the output folder every time.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MySimpleTest.Common;
using Xunit;

namespace MySimpleTest.Tests
{
    public class PublishTests
    {
        private readonly string output = Path.Combine(Path.GetTempPath(), "simpletest-publish");

        public PublishTests()
        {
            Folders.Fresh();
            if (Directory.Exists(output))
                Directory.Delete(output, true);
            Directory.CreateDirectory(output);
        }

        /// <summary>
        /// Messages are built from the title with tags removed, so the picture question gets 错了难题
        /// as its error text and 对了难题 as its correct text.
        /// </summary>
        private static Test Q(string title, string answer, string point, string difficulty, string feedback = "")
        {
            string name = Regex.Replace(title, "<.*?>", "");
            return new Test(title, answer, feedback, point, difficulty, "错了" + name, "对了" + name);
        }

        /// <summary>
        /// A test with questions of every type, a picture and a cover, published as the 发布 button does.
        /// </summary>
        private string Publish(string showanswers, string tips, bool sort)
        {
            string media = Path.Combine(Folders.Startup, "SimpleTest_Images");
            Directory.CreateDirectory(media);
            // pic.png is referenced by the first choice question; unused.png is not and must not
            // be copied.
            File.WriteAllText(Path.Combine(media, "pic.png"), "picture");
            File.WriteAllText(Path.Combine(media, "unused.png"), "picture");
            string cover = Path.Combine(output, "cover.jpg");
            File.WriteAllText(cover, "cover");
            // The cover path becomes the background image, expected in the page folder as
            // backimage.jpg.
            string path = Folders.NewTest("期末", showanswers, tips, cover);
            Folders.Add(path, Config.TestType.choose,
                Q("难题<img src=\"SimpleTest_Images/pic.png\">", "甲______1______乙______0", "2", "很难", "提示甲______提示乙"),
                Q("易题", "丙______1______丁______1______戊______0", "3", "简单", "______丁对______"));
            Folders.Add(path, Config.TestType.fill, Q("首都是______北京，Beijing______。", "北京，Beijing", "4", "适中"));
            Folders.Add(path, Config.TestType.judge, Q("地球是圆的", "1", "1", "适中", "想想"), Q("太阳绕地球转", "0", "1", "难"));
            Folders.Add(path, Config.TestType.match, Q("配对", "猫______喵______狗______汪______牛______哞", "3", "适中", "猫叫______狗叫______牛叫"));
            Folders.Add(path, Config.TestType.question, Q("简述", "参考答案", "5", "适中"));
            string html = Path.Combine(output, "page.html");
            Assert.True(PublishForm.Publish(path, html, sort, "default"));
            return File.ReadAllText(html);
        }

        [Fact]
        public void PageHoldsInputsAnswersAndMessagesAndItsFilesBesideIt()
        {
            string page = Publish("1", "1", false);

            // Ids name the type, question and option, so choose_2_3 is the third option of the
            // second choice question; the div ids are per question.
            foreach (string id in new[] { "choose_1_1", "choose_1_2", "choose_2_3", "fill_1_1", "judge_1_1", "judge_2_2", "match_1_3", "question_1",
                "choose_div_2", "fill_div_1", "judge_div_2", "match_div_1", "question_div_1" })
                Assert.Matches("id=\"?" + id + "[\" >]", page);
            Assert.Contains("choose_answer=[[1,0],[1,1,0]]", page);
            Assert.Contains("choose_point=[2,3]", page);
            Assert.Contains("fill_answer=[['北京,Beijing']]", page);
            Assert.Contains("judge_answer=['1','0']", page);
            Assert.Contains("question_answer=['参考答案']", page);
            Assert.Contains("var number_match=1;var score_match=new Array(1);", page);
            Assert.Contains("judge_correct=[\"对了地球是圆的\",\"对了太阳绕地球转\"]", page);
            Assert.Contains("question_error=[\"错了简述\"]", page);
            // The total is the sum of the seven questions' points: 2+3+4+1+1+3+5 = 19.
            Assert.Contains("试题总分：19 分", page);
            Assert.Contains("<title>期末</title>", page);
            Assert.Contains("function CheckResult(t, n)", page);

            Assert.DoesNotContain("simpletest_title", page);
            Assert.DoesNotContain("SimpleTest_Images", page);
            // No <!--word--> placeholder may remain in the page.
            Assert.Equal(new string[0], Regex.Matches(page, "<!--(\\w+)-->").Cast<Match>().Select(m => m.Value).ToArray());
            Assert.Contains("page.files/pic.png", page);
            Assert.Contains("page.files/backimage.jpg", page);
            // The list must match exactly, so unused.png must be absent.
            Assert.Equal(new[] { "answer.gif", "backimage.jpg", "css.css", "pic.png" },
                Directory.GetFiles(Path.Combine(output, "page.files")).Select(Path.GetFileName).OrderBy(f => f, System.StringComparer.Ordinal));
        }

        [Fact]
        public void QuotesInAnswersAndMessagesStayInsideTheirScriptStrings()
        {
            string path = Folders.NewTest("引号");
            // As in Q, the sixth argument is the error message and the seventh the correct one.
            // The quotes check escaping inside single- and double-quoted script strings.
            Folders.Add(path, Config.TestType.fill, new Test("Hamlet was written by ______O'Neil______.", "O'Neil", "", "3", "适中", "No", "Right: \"yes\""));
            Folders.Add(path, Config.TestType.question, Q("Who?", "It's Shakespeare", "5", "适中"));
            string html = Path.Combine(output, "quotes.html");
            Assert.True(PublishForm.Publish(path, html, false, "default"));
            string page = File.ReadAllText(html);
            Assert.Contains("fill_answer=[['O\\'Neil']]", page);
            Assert.Contains("fill_correct=[\"Right: \\\"yes\\\"\"]", page);
            Assert.Contains("question_answer=['It\\'s Shakespeare']", page);
        }

        [Fact]
        public void SortingPutsEasierQuestionsFirst()
        {
            string page = Publish("1", "1", true);
            // With sorting, 简单 comes before 很难 and 适中 before 难, which also reorders the choose
            // answers.
            Assert.True(page.IndexOf("易题") < page.IndexOf("难题"));
            Assert.Contains("choose_answer=[[1,1,0],[1,0]]", page);
            Assert.True(page.IndexOf("地球是圆的") < page.IndexOf("太阳绕地球转"));
        }

        [Fact]
        public void MatchAnswersAndTipsFollowTheShuffledRows()
        {
            Dictionary<string, string> pairs = new Dictionary<string, string> { { "猫", "喵" }, { "狗", "汪" }, { "牛", "哞" } };
            string[] right = { "喵", "汪", "哞" };
            // Rows are shuffled on each publish, so this runs three times, and Fresh at the end
            // lets NewTest reuse the name 期末.
            for (int run = 0; run < 3; run++)
            {
                string page = Publish("1", "1", false);
                int[] answer = Regex.Match(page, @"match_answer=\[\[([\d,]+)\]\]").Groups[1].Value.Split(',').Select(int.Parse).ToArray();
                MatchCollection rows = Regex.Matches(page, "<font title=\"(.)叫\">\\((\\d)\\)、(.)</font>");
                Assert.Equal(3, rows.Count);
                foreach (Match row in rows)
                {
                    // The row number is 1-based, and answer[h] indexes the original right-hand
                    // items. The tip title must name the same animal as the row's left item.
                    int h = int.Parse(row.Groups[2].Value) - 1;
                    Assert.Equal(row.Groups[1].Value, row.Groups[3].Value);
                    Assert.Equal(pairs[row.Groups[3].Value], right[answer[h]]);
                }
                Folders.Fresh();
            }
        }

        [Fact]
        public void ShowAnswersAndTipsFlags()
        {
            string page = Publish("1", "1", false);
            Assert.Contains("<img src=\"page.files/answer.gif\" onclick=\"javascript:ShowResult()\"", page);
            Assert.Contains("<font title=\"提示甲\">甲</font>", page);
            Assert.Contains("<font title=\"丁对\">丁</font>", page);
            Assert.Contains("<font title=\"想想\">地球是圆的</font>", page);

            Folders.Fresh();
            // With "2" for both flags, neither the answer image nor any tip appears. The question
            // is numbered 7 because it follows 2 choice, 1 fill, 2 judge and 1 match question.
            page = Publish("2", "2", false);
            Assert.DoesNotContain("ShowResult()\"", page);
            Assert.DoesNotContain("<font title=", page);
            Assert.Contains("7、简述", page);
        }
    }
}
