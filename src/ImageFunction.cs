/*
 * Collects the names of media files that question texts refer to, or that sit in a folder.
 * GetImageFromXML loads the same path once for each of five question types, joins each question's
 * title and answer into one string, and passes it to GetImageFromString. That helper pulls out
 * every name that follows the SimpleTest_Images/ prefix in img, embed, a href and Flash object
 * tags. Results are appended without removing duplicates, so a file used twice is listed twice.
 * GetImageFromDirectory lists bare file names from one folder, so the two lists can be compared by
 * name.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;

namespace MySimpleTest.Common
{
    /// <summary>
    /// 管理图片的类
    /// </summary>
    class ImageFunction
    {
        
        /// <summary>
        /// 从题库得到图片的数组
        /// </summary>
        /// <param name="path">题库的路径</param>
        /// <returns>图片的数组</returns>
        public ArrayList GetImageFromXML(string path)
        {
            //创建一个数组来储存图片的文件名
            ArrayList images = new ArrayList();

            //创建五种题库类型来储存五种题库
            ManageTest manageChoose = new ManageTest(Config.TestType.choose);
            ManageTest manageFill = new ManageTest(Config.TestType.fill);
            ManageTest manageJudge = new ManageTest(Config.TestType.judge);
            ManageTest manageMatch = new ManageTest(Config.TestType.match);
            ManageTest manageQuestion = new ManageTest(Config.TestType.question);

            // All five managers are loaded from the same path. Their lists are then scanned in a
            // fixed order (choose, fill, judge, match, question), which is the order their names
            // appear in the result.
            manageChoose.Load(path);
            manageFill.Load(path);
            manageJudge.Load(path);
            manageMatch.Load(path);
            manageQuestion.Load(path);


            //从五大题库的图片数组合并数组

            //先获得选择题题库中的图片
            if (manageChoose.GetLength() != 0)
            {
                // Title and answer are joined with nothing between them, so a single scan finds
                // references in either part.
                foreach (Test t in manageChoose.Tests)
                {
                    //获得每个题库的题目和答案记录里面的图片
                    ArrayList imagetemp = GetImageFromString(t.title + t.answer);
                    //把图片加入到总数组中
                    if(imagetemp != null)
                    {
                        // Names keep the order the helper returns them in and are added even if
                        // already present.
                        for(int i = 0;i<imagetemp.Count;i++)
                        {
                            images.Add(imagetemp[i]);
                        }
                    }
                }
            }
            // The fill, judge, match and question blocks repeat the choose block exactly; only the
            // manager differs.
            if (manageFill.GetLength() != 0)
            {
                foreach (Test t in manageFill.Tests)
                {
                    //获得每个题库的题目和答案记录里面的图片
                    ArrayList imagetemp = GetImageFromString(t.title + t.answer);
                    //把图片加入到总数组中
                    if (imagetemp != null)
                    {
                        for (int i = 0; i < imagetemp.Count; i++)
                        {
                            images.Add(imagetemp[i]);
                        }
                    }
                }
            }
            if (manageJudge.GetLength() != 0)
            {
                foreach (Test t in manageJudge.Tests)
                {
                    //获得每个题库的题目和答案记录里面的图片
                    ArrayList imagetemp = GetImageFromString(t.title + t.answer);
                    //把图片加入到总数组中
                    if (imagetemp != null)
                    {
                        for (int i = 0; i < imagetemp.Count; i++)
                        {
                            images.Add(imagetemp[i]);
                        }
                    }
                }
            }
            if (manageMatch.GetLength() != 0)
            {
                foreach (Test t in manageMatch.Tests)
                {
                    //获得每个题库的题目和答案记录里面的图片
                    ArrayList imagetemp = GetImageFromString(t.title + t.answer);
                    //把图片加入到总数组中
                    if (imagetemp != null)
                    {
                        for (int i = 0; i < imagetemp.Count; i++)
                        {
                            images.Add(imagetemp[i]);
                        }
                    }
                }
            }
            if (manageQuestion.GetLength() != 0)
            {
                foreach (Test t in manageQuestion.Tests)
                {
                    //获得每个题库的题目和答案记录里面的图片
                    ArrayList imagetemp = GetImageFromString(t.title + t.answer);
                    //把图片加入到总数组中
                    if (imagetemp != null)
                    {
                        for (int i = 0; i < imagetemp.Count; i++)
                        {
                            images.Add(imagetemp[i]);
                        }
                    }
                }
            }
            // Empty when no group has questions or no question refers to a file.
            return images;
        }  
        /// <summary>
        /// 获得目录中的图片
        /// </summary>
        /// <param name="directory">用途图片的目录</param>
        /// <returns>存储图片的Arraylist</returns>
        public ArrayList GetImageFromDirectory(string directory)
        {
            ArrayList images = new ArrayList();
            // GetFiles returns full paths of the files directly inside the folder, not in
            // subfolders, and throws if the folder does not exist.
            foreach (string fileName in Directory.GetFiles(directory, "*.*"))
            {
                // Stripping the folder part makes names comparable with the ones taken from
                // question text; for example, pics\a.png becomes a.png.
                string tempStr = System.IO.Path.GetFileName(fileName);
                if (tempStr != null)
                {
                    if (tempStr != "")
                        images.Add(tempStr);
                }
            }

            return images;
        }
        /// <summary>
        /// 从字符串中得到图片的名称
        /// </summary>
        /// <param name="str">带有图片的字符串</param>
        /// <returns></returns>
        private ArrayList GetImageFromString(string str)
        {
            // Splitting on the tag prefix leaves the text before the first match in element 0, and
            // in each later element the text right after one match, starting with the file name.
            // Matching is case-sensitive and the prefix must appear exactly as written, so a tag
            // in other case or with extra spaces is not found.
            Regex reg = new Regex("<img src=\"SimpleTest_Images/");
            string[] tempStrArr = reg.Split(str);
            //存储图片的数组
            ArrayList images = new ArrayList();
            //将分解出来的字符串再分离
            if (tempStrArr.Length > 1)
            {
                // Starting at 1 skips the text before the first tag. If no tag is found, Split
                // returns the whole string alone and the loop does not run.
                for (int i = 1; i < tempStrArr.Length; i++)
                {
                    Regex reg2 = new Regex("\"");
                    // Splitting on a double quote cuts the name at its closing quote. For example,
                    // a<img src="SimpleTest_Images/x.png" /> splits into a and x.png" />, and the
                    // second piece splits into x.png and " />", so x.png is added.
                    string[] tempStrArr2 = reg2.Split(tempStrArr[i]);
                    // An empty first piece, as produced by src="SimpleTest_Images/", is not added.
                    if (tempStrArr2[0] != null)
                    {
                        //检测得知的图片
                        if (tempStrArr2[0] != "")
                            images.Add(tempStrArr2[0]);
                    }
                }
            }
            // The embed, a href and Flash object scans work the same way on the same string. Names
            // are therefore grouped by tag kind rather than by position in the text, and a name
            // used by two tag kinds is added twice.
            Regex reg1 = new Regex("<embed src=\"SimpleTest_Images/");
            string[] tempStrArr1 = reg1.Split(str);
            //将分解出来的字符串再分离
            if (tempStrArr1.Length > 1)
            {
                for (int i = 1; i < tempStrArr1.Length; i++)
                {
                    Regex reg2 = new Regex("\"");
                    string[] tempStrArr2 = reg2.Split(tempStrArr1[i]);
                    if (tempStrArr2[0] != null)
                    {
                        //检测得知的图片
                        if (tempStrArr2[0] != "")
                            images.Add(tempStrArr2[0]);
                    }
                }
            }
            Regex reg3 = new Regex("<a href=\"SimpleTest_Images/");
            string[] tempStrArr3 = reg3.Split(str);
            //将分解出来的字符串再分离
            if (tempStrArr3.Length > 1)
            {
                for (int i = 1; i < tempStrArr3.Length; i++)
                {
                    Regex reg2 = new Regex("\"");
                    string[] tempStrArr2 = reg2.Split(tempStrArr3[i]);
                    if (tempStrArr2[0] != null)
                    {
                        //检测得知的图片
                        if (tempStrArr2[0] != "")
                            images.Add(tempStrArr2[0]);
                    }
                }
            }
            // This prefix must match the object tag's type and data attributes in this order, with
            // a single space between them.
            Regex reg4 = new Regex("<object type=\"application/x-shockwave-flash\" data=\"SimpleTest_Images/");
            string[] tempStrArr4 = reg4.Split(str);
            //将分解出来的字符串再分离
            if (tempStrArr4.Length > 1)
            {
                for (int i = 1; i < tempStrArr4.Length; i++)
                {
                    Regex reg2 = new Regex("\"");
                    string[] tempStrArr2 = reg2.Split(tempStrArr4[i]);
                    if (tempStrArr2[0] != null)
                    {
                        //检测得知的图片
                        if (tempStrArr2[0] != "")
                            images.Add(tempStrArr2[0]);
                    }
                }
            }
            // Never null; empty when no prefix matches.
            return images;
        }
    }
}
