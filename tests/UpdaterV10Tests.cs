/*
 * Drives the updater form end to end on a freshly installed environment: each test calls Install,
 * opens the form with Show and clicks through the start and update panels as a user would. Private
 * fields of the form are read through reflection to check what it loaded at start. The checks
 * cover the log file, the switch between panels, a full update of database, program files and
 * services, recovery after a failed download, and refusal of installations it cannot update.
 * Service states are read from the per-service files that ServiceInstaller writes.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;
using static UpdaterVersion10.Tests.Installation;

namespace UpdaterVersion10.Tests
{
    public class UpdaterV10Tests
    {
        [Fact]
        public void Start_CreatesTheLogAndReadsVersionIniAndXLabXml()
        {
            Install();
            using (var form = Show())
            {
                string log = (string)typeof(UpdaterV10).GetField("m_LogFile", Private).GetValue(form);
                Assert.StartsWith(Path.Combine(ProgramData, "TorsaLor", "installLog", "Migration-"), log);
                Assert.Contains("Log File Created at: " + log, File.ReadAllText(log));
                // Both values are compared as boxed objects, so this holds only while the field is
                // an int.
                Assert.Equal(2, typeof(UpdaterV10).GetField("m_UpdateToBuild", Private).GetValue(form));
                var db = (dbMySQLInfo)typeof(UpdaterV10).GetField("m_dbInfo", Private).GetValue(form);
                Assert.Equal("server=localhost;user=xlab;database=xlab;port=3306;password=xlab1910", db.connection);
                Assert.True(Find(form, "gb_Start").Visible);
                Assert.False(Find(form, "gb_Update").Visible);
            }
        }

        [Fact]
        public void Next_ShowsTheUpdatePanel()
        {
            Install();
            using (var form = Show())
            {
                Click(form, "btn_NextStart");
                Assert.False(Find(form, "gb_Start").Visible);
                Assert.True(Find(form, "gb_Update").Visible);
            }
        }

        [Fact]
        public void Start_UpdatesDatabaseProgramsAndServices()
        {
            Install();
            string services = Path.Combine(ProgramData, "ServiceStandIn");
            // Marking both services Stopped first means Running at the end proves the update
            // started them again.
            File.WriteAllText(Path.Combine(services, "xEngine"), "Stopped");
            File.WriteAllText(Path.Combine(services, "xDataServer"), "Stopped");
            using (var form = Show())
            {
                Click(form, "btn_NextStart");
                Click(form, "btn_UpdateStart");
                // The long timeout covers the backups, downloads and extractions of a full update.
                Pump(() => Find(form, "btn_Done").Visible, 120);

                string backup = Path.Combine(ProgramData, "xLabProgramBackup");
                // Installed program files are text holding name and version, so contents tell the
                // old backed-up exe from the new one; exactly one database backup zip must exist.
                Assert.Equal("xLab.exe 19.10.1", File.ReadAllText(Path.Combine(backup, "xLab", "bin", "xLab.exe")).Trim());
                Assert.Single(Directory.GetFiles(backup, "xlab-*.zip"));
                Assert.Equal("2", Task.Run(() => VersionInfo.GetVersionInfo(Db)).Result.ver_build);
                foreach (string file in new[] { "xEngine/bin/xEngine.exe", "xEngine/Updater/xUpdate.exe", "xDataServer/bin/DataServer.exe", "xLab/bin/xLab.exe" })
                    Assert.Equal(Path.GetFileName(file) + " 19.10.2", File.ReadAllText(Path.Combine(Programs, file)).Trim());
                Assert.Equal("Running", File.ReadAllText(Path.Combine(services, "xEngine")));
                Assert.Equal("Running", File.ReadAllText(Path.Combine(services, "xDataServer")));
                Assert.Contains("Update of Version 19.10 complete", Find(form, "rtb_Progress").Text);
            }
        }

        [Fact]
        public void Start_RestartsTheServicesWhenADownloadFails()
        {
            Install();
            // With this file gone, the server answers its download with an error status.
            File.Delete(Path.Combine(Downloads, "xLab", "Version1910", "Release", "bin.zip"));
            using (var form = Show())
            {
                Click(form, "btn_NextStart");
                Click(form, "btn_UpdateStart");
                // Waits for the log line of the last service restart, then checks that the error
                // was logged, both services run and Done stays hidden.
                Pump(() => Find(form, "rtb_Progress").Text.Contains("Starting xDataServer Service"), 120);
                Assert.Contains("something went wrong", Find(form, "rtb_Progress").Text);
                Assert.Equal("Running", File.ReadAllText(Path.Combine(ProgramData, "ServiceStandIn", "xEngine")));
                Assert.Equal("Running", File.ReadAllText(Path.Combine(ProgramData, "ServiceStandIn", "xDataServer")));
                Assert.False(Find(form, "btn_Done").Visible);
            }
        }

        /// <summary>
        /// Each case changes the versions table before start: a row at the target version, an older
        /// one, an unparsable build, or no table; the form must log the given text.
        /// </summary>
        [Theory]
        [InlineData("INSERT INTO versions VALUES (2, 1, NOW(), 'test', '19', '10', '2', '0')", "xLab is currently at version 19.10.2")]
        [InlineData("INSERT INTO versions VALUES (2, 1, NOW(), 'test', '19', '09', '5', '0')", "xLab is currently at version 19.09.5")]
        [InlineData("INSERT INTO versions VALUES (2, 1, NOW(), 'test', '19', '10', 'x', '0')", "Cound not parse versions record")]
        [InlineData("DROP TABLE versions", "Failed to read xLab Versions File")]
        public void Start_RefusesWhatItCannotUpdate(string sql, string message)
        {
            Install();
            Sql(sql);
            using (var form = Show())
            {
                Click(form, "btn_NextStart");
                Click(form, "btn_UpdateStart");
                Pump(() => Find(form, "rtb_Progress").Text.Contains(message), 10);
                // The start button stays usable and no backup was begun, so refusal comes before
                // any change.
                Assert.True(Find(form, "btn_UpdateStart").Enabled);
                Assert.DoesNotContain("Backing up", Find(form, "rtb_Progress").Text);
            }
        }

        [Fact]
        public void GetVersionInfo_ReadsTheLatestRowOrNull()
        {
            Install();
            // An older row added later must not displace the installed one as the latest.
            Sql("INSERT INTO versions VALUES (2, 1, '2018-01-01', 'test', '18', '01', '7', '0')");
            Assert.Equal("1", Task.Run(() => VersionInfo.GetVersionInfo(Db)).Result.ver_build);
            Sql("DELETE FROM versions");
            // An empty table yields null rather than an exception.
            Assert.Null(Task.Run(() => VersionInfo.GetVersionInfo(Db)).Result);
        }

        /// <summary>
        /// Flags that reach the form's private instance fields through reflection.
        /// </summary>
        private const System.Reflection.BindingFlags Private = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
    }
}
