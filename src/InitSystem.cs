/*
 * Prepares the local folders and the bundled Apache and MySQL servers that the program runs on.
 * The constructor creates any missing Data folders under the startup folder. IniPHPApache expands
 * each etc\*.template file by putting the server folder's path in place of every %SimpleTest%
 * marker, then writes a lock file so later calls skip this work. RunServer starts Apache with
 * etc\httpd.conf and mysqld-nt with etc\mysql.ini from that same etc folder, so the expanded files
 * must be in place before it is called. KillPHPApache ends any process named Apache.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
namespace MySimpleTest.Common
{
    class InitSystem
    {
        public InitSystem()
        {
            // Data comes first, and Directory.CreateDirectory also creates any missing parent
            // folders, so the order of this list does not matter.
            string[] ChildDir = { Application.StartupPath + "\\Data",
                                  Application.StartupPath + "\\Data\\Help",
                                  Application.StartupPath + "\\Data\\NewTestData",
                                  Application.StartupPath + "\\Data\\Publish",
                                  Application.StartupPath + "\\Data\\System", 
                                  Application.StartupPath + "\\Data\\TestData",
                                  Application.StartupPath + "\\Data\\Skin"};
            for (int i = 0; i < ChildDir.Length; i++)
            {
                if (ChildDir[i] != "" && ChildDir[i] != null)
                {
                    if (!Directory.Exists(ChildDir[i]))
                    {
                        Directory.CreateDirectory(ChildDir[i]);
                    }
                }
            }
        }
        /// <summary>
        /// 初始化apache、mysql、php的配置文件
        /// </summary>
        public bool IniPHPApache()
        {
            string lockfile = "";
            string filesdir = "";
            string oldstr = "";
            string newstr = "";
            // This folder is where the templates and the lock file are looked up, and it is also
            // the text that replaces each marker.
            string configdir = Application.StartupPath + DotNetPath.GetPHPApachePath();
            FileStream fs;
            StreamReader sr;
            StreamWriter sw;
            string reg = "%SimpleTest%";
            // The pattern has no regex metacharacters, so it matches the marker literally.
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(reg);
            lockfile = configdir + "\\lock.lo";
            if (!File.Exists(lockfile))   //如果锁定文件不存在，则表示是第一次运行
            {
                filesdir = configdir + "\\etc";
                // If etc does not exist, GetFiles throws, and nothing in this method catches it.
                string[] files = Directory.GetFiles(filesdir, "*.template");   //遍历所有已模板结尾的文件，去掉尾部生成新的文件
                for (int i = 0; i < files.Length; i++)
                {

                    oldstr = "";
                    newstr = "";
                    fs = new FileStream(files[i], FileMode.Open, FileAccess.Read);
                    sr = new StreamReader(fs, Encoding.UTF8);
                    oldstr = sr.ReadToEnd();
                    sr.Close();
                    fs.Close();
                    sr = null;
                    fs = null;
                    if (re.IsMatch(oldstr, 0))
                    {
                        // Splitting and rejoining with configdir between the parts swaps out every
                        // marker: "a%SimpleTest%b%SimpleTest%c" splits into "a", "b" and "c",
                        // which become "a" + configdir + "b" + configdir + "c".
                        string[] newvalue = re.Split(oldstr);
                        if (newvalue.Length < 2) return false;
                        for (int j = 0; j < newvalue.Length - 1; j++)
                        {
                            newstr = newstr + newvalue[j] + configdir;
                        }
                        newstr = newstr + newvalue[newvalue.Length - 1];
                    }
                    else newstr = oldstr;   // a template without the placeholder is copied as it is
                    // Replace strips every ".template" in the full path, not only the suffix, so
                    // "etc\httpd.conf.template" becomes "etc\httpd.conf".
                    filesdir = files[i].Replace(".template", "");
                    // FileMode.Create overwrites a generated file that is already there.
                    fs = new FileStream(filesdir, FileMode.Create, FileAccess.Write);
                    sw = new StreamWriter(fs, Encoding.UTF8);
                    sw.Write(newstr);
                    sw.Close();
                    sw = null;
                    fs.Close();
                    fs = null;
                }
                // The lock is created once every template is written, so a failure on a later
                // template leaves it absent and the next start expands them all again.
                fs = new FileStream(lockfile, FileMode.OpenOrCreate);
                fs.Close();
            }
            return true;
        }
        public bool RunServer()
        {
            // IsPHPApacheRunning only detects a process named Apache. If one exists, neither server is
            // started and false is returned, even when mysqld is not running.
            if (!IsPHPApacheRunning())   //如果服务器没有启动则启动服务器
            {
                string apachePHPPath;
                string apachedir;
                string mysqldPHPPath;
                string mysqldir;

                apachedir = Application.StartupPath + DotNetPath.GetPHPApachePath();
                apachePHPPath = apachedir + "\\apache2\\bin\\Apache.exe";
                // The paths are wrapped in quotes inside the argument strings so that a startup
                // folder with spaces still passes as one argument.
                apachedir = "-f \"" + apachedir + "\\etc\\httpd.conf\"";
                mysqldir = Application.StartupPath + DotNetPath.GetPHPApachePath();
                mysqldPHPPath = mysqldir + "\\mysql5\\bin\\mysqld-nt.exe";
                mysqldir = "--defaults-file=\"" + mysqldir + "\\etc\\mysql.ini\"";
                //启动
                try
                {
                    Process apache = new Process();
                    apache.StartInfo.FileName = apachePHPPath;
                    // RedirectStandardOutput only works when UseShellExecute is false.
                    apache.StartInfo.UseShellExecute = false;
                    apache.StartInfo.RedirectStandardOutput = true;
                    apache.StartInfo.CreateNoWindow = true;
                    apache.StartInfo.Arguments = apachedir;
                    apache.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    apache.Start();
                    apache.BeginOutputReadLine();   // drains the redirected output so the server never blocks on it
                    Process mysql = new Process();
                    mysql.StartInfo.FileName = mysqldPHPPath;
                    mysql.StartInfo.UseShellExecute = false;
                    mysql.StartInfo.RedirectStandardOutput = true;
                    mysql.StartInfo.CreateNoWindow = true;
                    mysql.StartInfo.Arguments = mysqldir;
                    mysql.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    mysql.Start();
                    mysql.BeginOutputReadLine();
                    // True means both processes were launched; it does not wait to check that
                    // either server keeps running.
                    return true;
                }
                catch { return false; }
            }
            else return false;
        }
        /// <summary>
        /// 查看服务器是否启动
        /// </summary>
        public bool IsPHPApacheRunning()
        {
            // ProcessName has no ".exe", and Equals compares with case, so a process named
            // "apache" or "httpd" is not counted.
            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
            foreach (System.Diagnostics.Process p in processes)
            {
                if (p.ProcessName.Equals("Apache"))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 关闭Apache服务
        /// </summary>
        public bool KillPHPApache()
        {
            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
            foreach (System.Diagnostics.Process p in processes)
            {
                if (p.ProcessName.Equals("Apache"))
                {
                    // A process that has already exited or cannot be ended is skipped, so the loop
                    // still reaches the others.
                    try { p.Kill(); }
                    catch { }
                }
            }
            // The result is false in every case, whether or not anything was ended.
            return false;
        }
    }
}
