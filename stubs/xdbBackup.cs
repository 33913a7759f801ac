// Replacement for the maker's xdbBackup tool: a dialog that, when shown, dumps the database
// named in the connection string with MySqlBackup.NET, zips the dump to
// <baseFolder>/temp/Backup/<database>-<yyyyMMddHHmmss>.zip and closes itself.
using MySqlConnector;
using System;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;

namespace xdbBackup
{
    public class dbBackup : Form
    {
        private readonly string m_Connection;
        private readonly string m_BaseFolder;

        /// <summary>The backup zip, once the backup worked.</summary>
        public string TargetFile { get; private set; }

        /// <summary>What went wrong; null when the backup worked.</summary>
        public string exitCondition { get; private set; }

        /// <param name="askForTarget">false: the zip goes to baseFolder/temp/Backup without asking.</param>
        /// <param name="waitForClose">false: the dialog closes itself when the backup ends.</param>
        public dbBackup(string connection, string baseFolder, bool askForTarget, bool waitForClose)
        {
            m_Connection = connection;
            m_BaseFolder = baseFolder;
            Text = "xLab Database Backup";
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(new Label { Text = "Backing up the xLab database...", Dock = DockStyle.Fill });
            Shown += (sender, e) =>
            {
                Refresh();
                Backup();
                Close();
            };
        }

        private void Backup()
        {
            string dump = null;
            string zip = null;
            try
            {
                using (var conn = new MySqlConnection(m_Connection))
                using (var cmd = new MySqlCommand())
                using (var backup = new MySqlBackup(cmd))
                {
                    conn.Open();
                    cmd.Connection = conn;
                    string folder = Path.Combine(m_BaseFolder, "temp", "Backup");
                    string name = conn.Database + "-" + DateTime.Now.ToString("yyyyMMddHHmmss");
                    Directory.CreateDirectory(folder);
                    dump = Path.Combine(folder, name + ".sql");
                    zip = Path.Combine(folder, name + ".zip");
                    backup.ExportToFile(dump);
                    using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
                    {
                        archive.CreateEntryFromFile(dump, Path.GetFileName(dump));
                    }
                }
                TargetFile = zip;
            }
            catch (Exception ex)
            {
                exitCondition = ex.Message;
                if (zip != null && File.Exists(zip))
                    File.Delete(zip);
            }
            finally
            {
                if (dump != null && File.Exists(dump))
                    File.Delete(dump);
            }
        }
    }
}
