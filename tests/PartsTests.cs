/*
 * Exercises the download, extraction and database backup directly, without the form. Each test
 * records the State values passed to its progress callback and checks the last one, which is Done
 * on success and Cancel on a failed download. The download test needs the HTTP server started by
 * the test entry point and the DownloadUrl app setting, and the backup test needs the database
 * laid down by Install. xUnit creates a new instance for each test, and every constructor deletes
 * m_Temp, so no test sees another's files.
 */
using AsyncTypes;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using static UpdaterVersion10.Tests.Installation;

namespace UpdaterVersion10.Tests
{
    /// <summary>The download, extraction and backup that the update rests on.</summary>
    public class PartsTests
    {
        private readonly string m_Temp = Path.Combine(Path.GetTempPath(), "UpdaterV10.Parts");
        private readonly List<State> m_States = new List<State>();

        public PartsTests()
        {
            if (Directory.Exists(m_Temp))
                Directory.Delete(m_Temp, true);
        }

        /// <summary>
        /// The lock is needed because callbacks arrive off the test thread: extraction runs inside
        /// Task.Run, and download callbacks may resume on pool threads after awaits.
        /// </summary>
        private void Progress(State state, string msg, long total, long done)
        {
            lock (m_States)
                m_States.Add(state);
        }

        [Fact]
        public void Download_LandsWholeOrReturnsFalse()
        {
            var downloader = new FileDownloader.FileDownloader();
            string url = ConfigurationManager.AppSettings["DownloadUrl"];
            string zip = Path.Combine(m_Temp, "xLab", "bin.zip");

            // Task.Run keeps the awaits off the test thread, so blocking on Result cannot deadlock
            // on a captured synchronization context; the downloaded bytes must then equal the file
            // the server serves from Downloads.
            Assert.True(Task.Run(() => downloader.StartDownload(url + "xLab/Version1910/Release/bin.zip", zip, CancellationToken.None, TimeSpan.FromSeconds(15), Progress)).Result);
            Assert.Equal(File.ReadAllBytes(Path.Combine(Downloads, "xLab", "Version1910", "Release", "bin.zip")), File.ReadAllBytes(zip));
            Assert.Equal(State.Done, m_States[m_States.Count - 1]);

            string missing = Path.Combine(m_Temp, "missing.zip");
            // The server answers this path with an error status, so StartDownload returns false
            // before creating any file and reports Cancel last.
            Assert.False(Task.Run(() => downloader.StartDownload(url + "xLab/Version1910/Release/missing.zip", missing, CancellationToken.None, TimeSpan.FromSeconds(15), Progress)).Result);
            Assert.False(File.Exists(missing));
            Assert.Equal(State.Cancel, m_States[m_States.Count - 1]);
        }

        [Fact]
        public void Extract_ReplacesTheFilesOfAFolder()
        {
            string source = Path.Combine(m_Temp, "new");
            string target = Path.Combine(m_Temp, "bin");
            string zip = Path.Combine(m_Temp, "bin.zip");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "xLab.exe"), "new");
            File.WriteAllText(Path.Combine(source, "sub", "xLab.dll"), "new");
            // Without the base folder the entries are xLab.exe and sub/xLab.dll, so extracting
            // over target overwrites the old exe and creates the sub folder.
            ZipFile.CreateFromDirectory(source, zip);
            Directory.CreateDirectory(target);
            File.WriteAllText(Path.Combine(target, "xLab.exe"), "old");

            new FileExtractor.ExtractFile().ExtractAsync(zip, target, Progress).Wait();

            Assert.Equal("new", File.ReadAllText(Path.Combine(target, "xLab.exe")));
            Assert.Equal("new", File.ReadAllText(Path.Combine(target, "sub", "xLab.dll")));
            Assert.Equal(State.Done, m_States[m_States.Count - 1]);
            // The missing zip makes OpenRead throw inside Task.Run, and Wait wraps that in an
            // AggregateException, so only ThrowsAny matches.
            Assert.ThrowsAny<Exception>(() => new FileExtractor.ExtractFile().ExtractAsync(zip + ".missing", target, Progress).Wait());
        }

        [Fact]
        public void Backup_ZipsADumpOfTheDatabaseOrSaysWhatFailed()
        {
            Install();
            string folder = Path.Combine(m_Temp, "temp", "Backup");
            // With askForTarget and waitForClose false, the dialog backs up and closes itself in
            // its Shown handler, so ShowDialog returns without input.
            using (var backup = new xdbBackup.dbBackup(Db.connection, m_Temp, false, false))
            {
                backup.ShowDialog();
                Assert.Null(backup.exitCondition);
                // The zip is named after the database in the connection string plus a timestamp,
                // which gives this prefix.
                Assert.StartsWith(Path.Combine(folder, "xlab-"), backup.TargetFile);
                using (ZipArchive zip = ZipFile.OpenRead(backup.TargetFile))
                using (var reader = new StreamReader(Assert.Single(zip.Entries).Open()))
                {
                    string dump = reader.ReadToEnd();
                    Assert.Contains("CREATE TABLE IF NOT EXISTS `versions`", dump);
                    Assert.Contains("'xLab setup','19','10','1','0'", dump);
                }
            }
            // Removing the single zip leaves the folder empty but present for the failing case,
            // whose GetFiles needs the folder to exist.
            File.Delete(Directory.GetFiles(folder)[0]);

            // The wrong password makes Open throw before any file is made, so exitCondition is
            // set, TargetFile stays null and no zip remains.
            using (var backup = new xdbBackup.dbBackup(Db.connection.Replace("xlab1910", "wrong"), m_Temp, false, false))
            {
                backup.ShowDialog();
                Assert.NotNull(backup.exitCondition);
                Assert.Null(backup.TargetFile);
                Assert.Empty(Directory.GetFiles(folder));
            }
        }
    }
}
