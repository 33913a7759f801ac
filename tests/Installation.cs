/*
 * Shared fixture for the tests: fixed paths under the temp folder, the database connection, and
 * helpers that rebuild the installation with a bash script, run SQL, and drive the updater form
 * from the test thread. Install has to run before a test touches files or the database, and it
 * makes Work the working folder. Show, Click and Pump act for a user: each action runs
 * synchronously on the calling thread, and Pump keeps Windows messages flowing so the form's
 * handlers advance while the test waits.
 */
using Dapper;
using MySql.Data.MySqlClient;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace UpdaterVersion10.Tests
{
    /// <summary>The xLab 19.10.1 installation of stubs/install.sh, and the form that works on it.</summary>
    static class Installation
    {
        public static readonly string Work = Path.Combine(Path.GetTempPath(), "UpdaterV10.Tests");
        public static readonly string Downloads = Path.Combine(Work, "downloads");
        /// <summary>
        /// Under Mono on Linux "C:\\" is not a rooted path, so Path.Combine keeps Work in front and
        /// the Windows-style program folder becomes an ordinary subfolder of Work.
        /// </summary>
        public static readonly string Programs = Path.Combine(Work, "C:\\", "Program Files", "TorsaLor");
        public static readonly string ProgramData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        public static readonly dbMySQLInfo Db = new dbMySQLInfo { connection = "server=localhost;user=xlab;database=xlab;port=3306;password=xlab1910" };

        /// <summary>Lays the installation anew and makes Work the working folder.</summary>
        public static void Install()
        {
            // Both paths are quoted so spaces survive, and UseShellExecute false starts bash
            // directly; a non-zero exit fails the test before anything checks a half-built
            // installation.
            var install = Process.Start(new ProcessStartInfo("bash",
                $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stubs", "install.sh")}\" \"{Work}\"") { UseShellExecute = false });
            install.WaitForExit();
            Assert.Equal(0, install.ExitCode);
            // Any relative path used afterwards resolves inside Work.
            Environment.CurrentDirectory = Work;
        }

        public static void Sql(string sql)
        {
            // Dapper's Execute opens the closed connection itself; the using disposes it
            // afterwards.
            using (var connection = new MySqlConnection(Db.connection))
                connection.Execute(sql);
        }

        /// <summary>Shows the form as Program does and pumps its messages until Shown has run.</summary>
        public static UpdaterV10 Show()
        {
            var form = new UpdaterV10();
            form.Show();
            // Returns only once the form's log box shows the creation line, which appears only
            // after the pumped messages have let the form finish showing.
            Pump(() => Find(form, "rtb_Progress").Text.Contains("Log File Created at:"), 10);
            return form;
        }

        public static Control Find(Form form, string name)
        {
            // Searching all children reaches controls inside group boxes; an unknown name leaves
            // the array empty, so [0] throws and fails the test.
            return form.Controls.Find(name, true)[0];
        }

        public static void Click(Form form, string button)
        {
            ((Button)Find(form, button)).PerformClick();
        }

        /// <summary>
        /// The condition is checked before each round, so a condition that is already true returns
        /// at once; with seconds 10 it polls every 10 ms plus DoEvents time until about 10 s have
        /// passed.
        /// </summary>
        public static void Pump(Func<bool> until, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!until())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }
}
