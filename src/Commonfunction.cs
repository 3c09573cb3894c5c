/*
 * Static helpers that fill and read a five-level difficulty list by index, sort a file into a type
 * by its extension, and turn an attached file into an HTML fragment that points into
 * SimpleTest_Images. SetFileInfo calls GetFileType to pick the markup, reads image or SWF sizes
 * from the file itself, and falls back to AddALinkStr, which asks for link text in a modal dialog.
 * The difficulty helpers share the difficlut array, whose order is the index mapping. GetRandom
 * builds a random permutation of 0 to num-1.
 */
using System;
using System.Windows.Forms;
using MySimpleTest;
using System.Drawing;
using MySimpleTest.Common;
using System.Text.RegularExpressions;
using System.IO;
namespace MySimpleTest.Common
{
    public class Commonfunction
    {
        /// <summary>
        /// Categories that SetFileInfo switches on; anything not recognised ends up as otherfile.
        /// </summary>
        public enum filetypes
        {
            imgfile,
            musicfile,
            swffile,
            otherfile
        }
        /// <summary>
        /// The position of each label is its difficulty index (0 to 4), so reordering entries
        /// changes what stored indexes mean; index 2 is the middle entry and serves as the default.
        /// </summary>
        static string[] difficlut = new string[]{      
            "很难",
            "难",
            "适中",
            "简单",
            "很简单"
        };



        /// <summary>
        /// A null combobox is ignored. Items are appended, so calling this twice on the same box
        /// lists each label twice.
        /// </summary>
        public static void SetDifficulty(ComboBox combobox)
        {
            if (combobox != null)
            {
                for (int i = 0; i < difficlut.Length; i++)
                {
                    combobox.Items.Add(difficlut[i]);
                }
                combobox.SelectedIndex = 2;
            }
        }
        //获取下拉框的选择项
        public static int GetSelectDifficlut(string diff)
        {
            // An empty or unmatched label (null also falls through the loop without a match) gives
            // index 2, the middle entry.
            if (diff != "")
            {
                for (int i = 0; i < difficlut.Length; i++)
                {
                    if (difficlut[i] == diff)
                        return i;
                }
            }
            return 2;
        }
        public static string GetSelectDifficlut(int diff)
        {
            // Out-of-range indexes map to the label at index 0, not to the middle default that the
            // string overload uses.
            if (diff < 0 || diff >= difficlut.Length)
            {
                return (difficlut[0]);
            }
            else
            {
                return (difficlut[diff]);
            }
        }

        /// <summary>
        /// Only the displayed text is set, e.g. 5 becomes "5"; no list item is selected.
        /// </summary>
        public static void SetComboBox(int i, ToolStripComboBox combobox)
        {
            combobox.Text = i.ToString();
        }
        public static string GetRandomStr()
        {
            // The result depends on the current culture's date format (its separators are dropped)
            // and has only one-second resolution, so two calls in the same second give the same string.
            return DateTime.Now.ToString().Replace(" ", "").Replace(":", "").Replace("-", "").Replace("/", "");

        }
        public static string[] GetSeparateString(string str)
        {
            // The pattern is six literal underscores. For example, "a______b" splits into "a" and
            // "b", text without the separator gives a one-element array, and seven underscores
            // leave one "_" at the start of the second part.
            Regex re = new Regex("______");
            string[] words = re.Split(str);
            return words;
        }

        public static filetypes GetFileType(string path)
        {
            string[] img = { ".bmp", ".jpg", ".png", ".gif" };
            string[] music = { ".mp3", ".wma", ".wav" };
            string swf = ".swf";
            string ext;
            try
            {
                // ToLower makes the match case-insensitive, so ".JPG" counts as an image. A null
                // path yields a null extension, whose ToLower throws, and the catch then reports
                // otherfile.
                ext = Path.GetExtension(path).ToLower();
                // Only the listed extensions are recognised; for example ".jpeg" is not in the
                // list and falls through to otherfile.
                foreach (string i in img)
                {
                    if (i == ext)
                    {
                        return filetypes.imgfile;
                    }
                }
                foreach (string i in music)
                {
                    if (i == ext)
                    {
                        return filetypes.musicfile;
                    }
                }
                if (ext == swf)
                {
                    return filetypes.swffile;
                }
                return filetypes.otherfile;
            }
            catch
            {
                return filetypes.otherfile;
            }
        }

        public static string SetFileInfo(string path, ManageOjbectSetting manageobjectsetting, string filename)
        {
            filetypes type = GetFileType(path);
            string ext = Path.GetExtension(path).ToLower();
            string str = "";
            switch (type)
            {
                case filetypes.imgfile:
                    // The image is loaded only to read its size and is disposed straight after, so
                    // the file is not held open.
                    System.Drawing.Image i = System.Drawing.Image.FromFile(path);
                    int width = i.Width;
                    int height = i.Height;
                    i.Dispose();
                    int maxwidth = 400;
                    int maxheight = 300;
                    double shorten = 50;
                    // The settings are converted one by one, so if a later conversion fails, the
                    // earlier values are already applied and the rest keep their defaults.
                    try
                    {
                        maxwidth = Convert.ToInt32(manageobjectsetting.max_width);
                        maxheight = Convert.ToInt32(manageobjectsetting.max_height);
                        shorten = Convert.ToInt32(manageobjectsetting.shorten);

                    }
                    catch { }
                    // Exceeding either limit scales both sides by the same percentage. For
                    // example, 800x600 with shorten 50 becomes 400x300, but the result is not
                    // checked against the limits again.
                    if (width > maxwidth || height > maxheight)
                    {
                        int scaledwidth = (int)(width * shorten / 100);
                        int scaledheight = (int)(height * shorten / 100);
                        str = " width=\"" + scaledwidth + "\" height=\"" + scaledheight + "\"";
                    }
                    str = "<img src=\"SimpleTest_Images/" + filename + "\"" + str + ">";
                    return str;
                case filetypes.musicfile:
                    // Only the exact string "1" turns autoplay on; any other value, including
                    // null, gives autostart false.
                    if (manageobjectsetting.autoplay == "1")
                    {
                        str = "<embed src=\"SimpleTest_Images/" + filename + "\" autostart=\"true\"";
                    }
                    else
                    {
                        str = "<embed src=\"SimpleTest_Images/" + filename + "\" autostart=\"false\"";
                    }
                    // The visible setting is inverted into the hidden attribute: "1" gives
                    // hidden="false", and any other value hides the player.
                    if (manageobjectsetting.visible == "1")
                    {
                        str += " hidden=\"false\"";
                    }
                    else
                    {
                        str += " hidden=\"true\"";
                    }
                    str += ">";
                    return str;
                case filetypes.swffile:
                    try
                    {
                        // The width and height come from the SWF header. Any failure while reading
                        // it drops to the link dialog instead of the object markup.
                        SwfDotNet.IO.SwfReader swfreader = new SwfDotNet.IO.SwfReader(path, false);
                        SwfDotNet.IO.SwfHeader header = swfreader.ReadSwfHeader();
                        int swfwidth = header.Width;
                        int swfheight = header.Height;
                        str = "<object type=\"application/x-shockwave-flash\" data=\"SimpleTest_Images/" + filename +
                                    "\" width=\"" + swfwidth
                                                  + "\" height=\"" + swfheight + "\" id=\"FlashMovie\">";
                        str += "<param name=\"movie\" value=\"SimpleTest_Images/" + filename + "\" />";
                        str += "<embed type=\"application/x-shockwave-flash\" src=\"SimpleTest_Images/" + filename
                                                  + "\" width=\"" + swfwidth + "\" height=\"" + swfheight
                                                   + "\" name=\"FlashMovie\"></embed>";
                        str += "</object>";
                        return str;
                    }
                    catch
                    {
                        return AddALinkStr(filename, path);
                    }

                default:
                    return AddALinkStr(filename, path);
            }

        }

        public static string AddALinkStr(string filename, string path)
        {
            AddALink addalink = new AddALink();
            // The dialog blocks until closed, and its Link value decides the anchor text.
            addalink.ShowDialog();
            addalink.Dispose();   // Link is a plain field and stays readable
            // An empty Link uses the file name from path as the visible text; the href always uses
            // filename.
            if (addalink.Link == "")
                return "<a href=\"SimpleTest_Images/" + filename + "\" target=\"_blank\">" + Path.GetFileName(path) + "</a>";
            else
                return "<a href=\"SimpleTest_Images/" + filename + "\" target=\"_blank\">" + addalink.Link + "</a>";
        }

        /// <summary>
        /// Only num-1 slots are drawn at random; the last slot is then filled with the one value
        /// still missing.
        /// </summary>
        public static int[] GetRandom(int num)
        {
            Random random = new Random();
            int[] Rnum = new int[num];
            int i;
            for (i = 0; i < num; i++)
            {
                Rnum[i] = -1;
            }
            int Rnum_index = 0;
            bool Is_ok;
            int r;
            int c;
            while (Rnum_index < num - 1)
            {
                Is_ok = true;
                // Next() is never negative, so r lies in 0..num-1. Draws that repeat an earlier
                // slot are rejected and redrawn, which needs more attempts as the slots fill up.
                r = random.Next() % num;

                for (c = 0; c < Rnum_index; c++)
                {
                    if (r == Rnum[c])
                    {
                        Is_ok = false;
                        break;
                    }
                }
                if (Is_ok)
                {
                    Rnum[Rnum_index] = r;
                    Rnum_index++;
                }

            }

            // Finds the smallest value not yet among the first num-1 slots. For num 3 with slots 2
            // and 0 drawn, value 1 is missing and the result is [2,0,1].
            int lastindex = -1;
            int slot;
            bool isused;
            for (i = 0; i < num; i++)
            {
                lastindex = i;
                isused = false;
                for (slot = 0; slot < num - 1; slot++)
                {
                    if (Rnum[slot] == lastindex)
                    {
                        isused = true;
                        break;
                    }
                }
                if (!isused)
                {
                    break;
                }
            }
            // For num 1 the loops are skipped and the result is [0]. For num 0 this index is -1
            // and the call throws.
            Rnum[num - 1] = lastindex;
            return Rnum;
        }
    }
}
