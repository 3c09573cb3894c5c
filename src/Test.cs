/*
 * Holds the fields of one question, all as strings; ManageTest reads and writes them directly, and
 * Save compares point with "0" as text.
 */
namespace MySimpleTest.Common
{
    class Test
    {
        public string title = string.Empty;
        public string answer = string.Empty;
        public string feedback = string.Empty;
        public string point = "0";  //分值
        public string difficlut = "";   //難度
        /// <summary>
        /// The parameterless constructor keeps these default messages.
        /// </summary>
        public string back_error = "做错了，继续努力哦～";
        public string back_correct = "对啦，你真棒～";

        public Test(string title, string answer, string feedback, string point, string difficlut,string back_error,string back_correct)
        {
            this.title = title;
            this.point = point;
            this.answer = answer;
            this.feedback = feedback;
            this.difficlut = difficlut;
            this.back_correct = back_correct;
            this.back_error = back_error;
        }

        public Test()
        { }
    }
}
