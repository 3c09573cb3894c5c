/*
 * Round-trips questions of all five types through one test file and checks which questions the
 * loaders and the Check methods drop. It then checks how Commonfunction.SetFileInfo turns picture,
 * sound and Flash files into HTML under ManageOjbectSetting limits, and that those settings
 * persist. Answers pack several parts into one string joined by six underscores. Every test starts
 * from Folders.Fresh, and the first settings read relies on that to find no settings file.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using MySimpleTest.Common;
using Xunit;

namespace MySimpleTest.Tests
{
    public class QuestionTests
    {
        /// <summary>
        /// xUnit builds a new instance for every [Fact], so this reset runs before each test, not
        /// once per class.
        /// </summary>
        public QuestionTests()
        {
            Folders.Fresh();
        }

        /// <summary>
        /// The round trip shows how the positional arguments map: the sixth becomes back_error and
        /// the seventh back_correct, so every question reads back with difficlut "难", back_error
        /// "错了" and back_correct "对了"; point defaults to "2" and feedback to empty.
        /// </summary>
        private static Test Q(string title, string answer, string point = "2", string feedback = "")
        {
            return new Test(title, answer, feedback, point, "难", "错了", "对了");
        }

        /// <summary>
        /// Each call uses a new manager because a manager only yields questions of the type it was
        /// built for; the same file is read once per type below.
        /// </summary>
        private static ManageTest Loaded(string path, Config.TestType type)
        {
            ManageTest manager = new ManageTest(type);
            manager.Load(path);
            return manager;
        }

        [Fact]
        public void EachTypeSavesAndLoadsBackAndDropsIncompleteQuestions()
        {
            string path = Folders.NewTest("题目");
            // Each Add pairs a complete question with one that must be dropped on load: here an
            // empty title, then an empty answer, a point of "0" and an empty point; Single() fails
            // if a bad one survives. In the choice answer, option texts alternate with 0/1 flags,
            // so "2" is the right option and "3" a wrong one.
            Folders.Add(path, Config.TestType.choose, Q("1+1=?", "2______1______3______0", "3", "对______错"), Q("", "a______1"));
            Folders.Add(path, Config.TestType.fill, Q("首都是______北京______。", "北京"), Q("填空", ""));
            Folders.Add(path, Config.TestType.judge, Q("地球是圆的", "1"), Q("无分", "0", "0"));
            Folders.Add(path, Config.TestType.match, Q("配对", "猫______喵______狗______汪"));
            Folders.Add(path, Config.TestType.question, Q("简述", "参考答案"), Q("空分", "答", ""));

            Test choose = Loaded(path, Config.TestType.choose).Tests.Single();
            Assert.Equal(new[] { "1+1=?", "2______1______3______0", "对______错", "3", "难", "对了", "错了" },
                new[] { choose.title, choose.answer, choose.feedback, choose.point, choose.difficlut, choose.back_correct, choose.back_error });
            Assert.Equal("北京", Loaded(path, Config.TestType.fill).Tests.Single().answer);
            Assert.Equal("地球是圆的", Loaded(path, Config.TestType.judge).Tests.Single().title);
            Assert.Equal("猫______喵______狗______汪", Loaded(path, Config.TestType.match).Tests.Single().answer);
            Assert.Equal("参考答案", Loaded(path, Config.TestType.question).Tests.Single().answer);
            Assert.Equal("题目", Loaded(path, Config.TestType.question).testname);

            using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read)) // locked: the save fails and says so
                Assert.Throws<IOException>(() => Folders.Add(path, Config.TestType.judge, Q("锁住", "1")));
        }

        [Fact]
        public void ChecksDropChoicesWithoutRightOptionFillsWithoutBlankAndMatchesWithBlankPair()
        {
            ManageTest choose = new ManageTest(Config.TestType.choose);
            // Choice answers are read in text/flag pairs: a has two options that are both flagged
            // 0, and c has no flag at all, so only b, with y flagged 1, stays.
            choose.Tests.AddRange(new[] { Q("a", "x______0______y______0"), Q("b", "x______0______y______1"), Q("c", "x") });
            choose.CheckChoose();
            Assert.Equal(new[] { "b" }, choose.Tests.Select(t => t.title));

            ManageTest fill = new ManageTest(Config.TestType.fill);
            // A fill title needs a six-underscore blank and the answer must be non-empty;
            // survivors keep their order of addition.
            fill.Tests.AddRange(new[] { Q("no blank", ""), Q("a______b______c", "b"), Q("a______b", "") });
            fill.CheckFill();
            Assert.Equal(new[] { "a______b______c" }, fill.Tests.Select(t => t.title));

            ManageTest match = new ManageTest(Config.TestType.match);
            // a is only a space and b ends in a pair of blank texts, so both go; d ends in one
            // empty segment yet is kept, so a trailing separator alone doesn't count as a blank
            // pair.
            match.Tests.AddRange(new[] { Q("a", " "), Q("b", "x______y______ ______ "), Q("c", "x______y______z______w"), Q("d", "x______y______") });
            match.CheckMatch();
            Assert.Equal(new[] { "c", "d" }, match.Tests.Select(t => t.title));
        }

        [Fact]
        public void SetFileInfoScalesPicturesEmbedsSoundAndSizesFlash()
        {
            string big = Path.Combine(Folders.Startup, "SimpleTest_Images", "big.png");
            Directory.CreateDirectory(Path.GetDirectoryName(big));
            using (Bitmap bitmap = new Bitmap(800, 600))
                bitmap.Save(big);

            ManageOjbectSetting setting = new ManageOjbectSetting();
            setting.ReadOjbectSetting(); // a new machine: no settings file yet
            // With no settings file the read falls back to the defaults asserted in
            // SettingsSaveReadBackAndReset (400 by 300, shorten 50), and the 800x600 picture comes
            // out as 400x300.
            Assert.Equal("<img src=\"SimpleTest_Images/a.png\" width=\"400\" height=\"300\">", Commonfunction.SetFileInfo(big, setting, "a.png"));

            setting.max_width = "1000";
            setting.max_height = "500";
            setting.shorten = "25";
            setting.autoplay = "1";
            setting.visible = "1";
            // Reading into a new object proves SetFileInfo uses values from the saved file, not
            // from memory; with shorten 25 the 800x600 picture becomes 200x150, a quarter of each
            // side and well inside 1000x500.
            setting.SaveObjectSetting();
            setting = new ManageOjbectSetting();
            setting.ReadOjbectSetting();
            Assert.Equal("<img src=\"SimpleTest_Images/a.png\" width=\"200\" height=\"150\">", Commonfunction.SetFileInfo(big, setting, "a.png"));
            // The sound file needn't exist; autoplay "1" and visible "1" come out as
            // autostart="true" and hidden="false".
            Assert.Equal("<embed src=\"SimpleTest_Images/s.mp3\" autostart=\"true\" hidden=\"false\">", Commonfunction.SetFileInfo("x.mp3", setting, "s.mp3"));

            // an SWF header: "FWS", version, length, then the frame RECT 0..11000 x 0..8000 twips in 15-bit fields
            string swf = Path.Combine(Folders.Startup, "SimpleTest_Images", "movie.swf");
            // Rect(15, ...) adds 5+4*15=65 bits, padded to 72, which gives nine bytes after the
            // eight header bytes; SWF extents are in twips, twenty per pixel, so 11000 and 8000
            // must come out as 550 and 400.
            File.WriteAllBytes(swf, new byte[] { 0x46, 0x57, 0x53, 10, 30, 0, 0, 0 }.Concat(Rect(15, 0, 11000, 0, 8000)).ToArray());
            string flash = Commonfunction.SetFileInfo(swf, setting, "m.swf");
            Assert.Contains("data=\"SimpleTest_Images/m.swf\" width=\"550\" height=\"400\"", flash);
            Assert.Contains("<embed type=\"application/x-shockwave-flash\" src=\"SimpleTest_Images/m.swf\" width=\"550\" height=\"400\"", flash);
        }

        /// <summary>
        /// Packs values most significant bit first into an SWF-style bit field: a 5-bit count, then
        /// each value in nbits bits, then zero padding to a whole byte. Values must be non-negative
        /// and below 2 to the nbits, or Convert.ToString returns a longer string and shifts every
        /// later field.
        /// </summary>
        private static byte[] Rect(int nbits, params int[] fields)
        {
            string bits = System.Convert.ToString(nbits, 2).PadLeft(5, '0');
            foreach (int field in fields)
                bits += System.Convert.ToString(field, 2).PadLeft(nbits, '0');
            // For 65 bits, (65 + 7) / 8 * 8 = 72 rounds up to a multiple of eight; an already
            // aligned length stays unchanged.
            bits = bits.PadRight((bits.Length + 7) / 8 * 8, '0');
            return Enumerable.Range(0, bits.Length / 8).Select(i => System.Convert.ToByte(bits.Substring(i * 8, 8), 2)).ToArray();
        }

        [Fact]
        public void SettingsSaveReadBackAndReset()
        {
            ManageOjbectSetting setting = new ManageOjbectSetting();
            setting.autoplay = "1";
            setting.visible = "0";
            setting.max_width = "640";
            setting.max_height = "480";
            setting.shorten = "70";
            setting.SaveObjectSetting();

            ManageOjbectSetting read = new ManageOjbectSetting();
            read.ReadOjbectSetting();
            Assert.Equal(new[] { "1", "0", "640", "480", "70" }, new[] { read.autoplay, read.visible, read.max_width, read.max_height, read.shorten });

            read.Default();
            read = new ManageOjbectSetting();
            read.ReadOjbectSetting();
            Assert.Equal(new[] { "0", "1", "400", "300", "50" }, new[] { read.autoplay, read.visible, read.max_width, read.max_height, read.shorten });
        }
    }
}
