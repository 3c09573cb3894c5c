/*
 * Drives InitSystem end to end: it expands the PHP/Apache and MySQL configuration templates,
 * respects the lock file, starts both servers and stops them. Real processes are started, so every
 * wait polls through Within instead of asserting at once. The finally block tears everything down
 * even when an assertion fails.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using MySimpleTest.Common;
using Xunit;

namespace MySimpleTest.Tests
{
    public class ServerTests
    {
        /// <summary>
        /// Checks the condition every 100 ms for at most 50 tries, about five seconds, then returns
        /// one last evaluation, so a condition that turns true during the final sleep still passes.
        /// </summary>
        private static bool Within(System.Func<bool> condition)
        {
            for (int i = 0; i < 50 && !condition(); i++)
                Thread.Sleep(100);
            return condition();
        }

        [Fact]
        public void StartExpandsTemplatesRunsAndStopsTheServers()
        {
            string dir = Path.Combine(Folders.Startup, "PHPApache");
            // Removing the lock and both generated files makes IniPHPApache expand the templates
            // again instead of keeping output from an earlier run.
            foreach (string file in new[] { "lock.lo", "etc/httpd.conf", "etc/mysql.ini" })
                File.Delete(Path.Combine(dir, file));
            // A template with no placeholders must be copied unchanged to its name without
            // ".template".
            File.WriteAllText(Path.Combine(dir, "etc/plain.conf.template"), "Listen 80\n");
            InitSystem init = new InitSystem();
            try
            {
                Assert.True(init.IniPHPApache());
                Assert.Equal("Listen 80\n", File.ReadAllText(Path.Combine(dir, "etc/plain.conf")));
                string conf = File.ReadAllText(Path.Combine(dir, "etc/httpd.conf"));
                Assert.DoesNotContain("%SimpleTest%", conf);
                Assert.Contains("Listen 127.0.0.1:", conf);
                Assert.Contains("ServerRoot \"" + Folders.Startup + "\\PHPApache/apache2\"", conf);
                Assert.Contains("datadir=" + Folders.Startup + "\\PHPApache/mysql5/data", File.ReadAllText(Path.Combine(dir, "etc/mysql.ini")));
                Assert.True(File.Exists(Path.Combine(dir, "lock.lo")));
                // While lock.lo exists, a second call leaves hand edits alone; deleting the lock
                // and calling again regenerates httpd.conf, so the servers below start from
                // expanded text rather than "edited".
                File.WriteAllText(Path.Combine(dir, "etc/httpd.conf"), "edited");
                Assert.True(init.IniPHPApache());
                Assert.Equal("edited", File.ReadAllText(Path.Combine(dir, "etc/httpd.conf")));
                File.Delete(Path.Combine(dir, "lock.lo"));
                init.IniPHPApache();

                Assert.True(init.RunServer());
                Assert.True(Within(() => init.IsPHPApacheRunning()));
                // Exactly one mysqld-nt is expected, so a copy left from another run fails this
                // check; the finally block kills every one by name.
                Assert.True(Within(() => Process.GetProcessesByName("mysqld-nt").Length == 1));
                Thread.Sleep(1500); // both have read their configuration and keep running
                Assert.True(init.IsPHPApacheRunning());
                Assert.Single(Process.GetProcessesByName("mysqld-nt"));
                init.KillPHPApache();
                // a process that ends while the list is read makes IsPHPApacheRunning throw: read it again
                Assert.True(Within(() => { try { return !init.IsPHPApacheRunning(); } catch (System.InvalidOperationException) { return false; } }));
            }
            finally
            {
                File.Delete(Path.Combine(dir, "etc/plain.conf.template"));
                File.Delete(Path.Combine(dir, "etc/plain.conf"));
                // KillPHPApache is repeated because the body may fail before reaching it, and the
                // extra template and its output are removed so later runs see only the templates
                // the folder ships with.
                init.KillPHPApache();
                foreach (Process p in Process.GetProcessesByName("mysqld-nt"))
                    p.Kill();
            }
        }
    }
}
