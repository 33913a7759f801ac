/*
 * Runs a two-panel Windows Forms updater: the start panel only lets the user go on or quit, and
 * the Start button on the update panel runs the whole upgrade in order. That order is: check the
 * installed version against the build read from Version.ini, back up the MySQL database when its
 * service is installed, check disk space, copy the installed program tree to a backup folder, and
 * run an SQL script. It then stops the installed services, downloads and extracts one zip per
 * installed component, and restarts the services. The Shown handler fills the path and database
 * fields that every later step reads. Every step reports through rtbAdd, which writes the same
 * text to a log file and to the progress box.
 */
using AsyncTypes;
using Dapper;
using FileDownloader;
using FileExtractor;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using xEngine.Framework;

namespace UpdaterVersion10
{
    public partial class UpdaterV10 : Form
    {
        /// <summary>
        /// Total size in bytes of the installed program tree, filled by
        /// CalculateDiskSpaceRequirements.
        /// </summary>
        private long m_ProgramFiles = 0;
        private long m_FreeSpace = 0;
        /// <summary>
        /// Build number to upgrade to, taken from the third dot-separated part of Version.ini; it
        /// stays 0 if that part doesn't parse.
        /// </summary>
        private int m_UpdateToBuild = 0;
        /// <summary>
        /// Database settings and connection string read from the settings XML; left null when the
        /// MySQL service isn't installed.
        /// </summary>
        private dbMySQLInfo m_dbInfo = null;
        /// <summary>
        /// Replaced with a new source before each download and extract step; only the download
        /// receives its token.
        /// </summary>
        private CancellationTokenSource m_cts = null;
        private string m_LogFile = string.Empty;
        private string m_xLabXml = string.Empty;
        /// <summary>
        /// Path of the zip written by the database backup dialog, later moved into the program
        /// backup folder.
        /// </summary>
        private string m_BackUpZip = string.Empty;
        private string m_ProgramFilesPath = string.Empty;
        private string m_TorsaLorProgramPath = string.Empty;
        private string m_ProgramFilesBackup = string.Empty;
        private string m_ExecutablePath = string.Empty;
        private string m_UpdateVersion = string.Empty;
        private string m_XlabProgramDir = string.Empty;
        private string m_DataServerProgramDir = string.Empty;
        private string m_XengineProgramDir = string.Empty;
        private string m_ProgramDataPath = string.Empty;
        private string m_Redistributables = string.Empty;
        /// <summary>
        /// Overwritten in the Shown handler, so this starting value only matters before the form is
        /// shown.
        /// </summary>
        private bool m_HasMySql = true;
        /// <summary>
        /// Filled by the Start handler and drained one item at a time by DownloadUnZipAsync; items
        /// after a failure stay queued.
        /// </summary>
        private Queue<xUpdateDownload> m_DlQue = new Queue<xUpdateDownload>();
        private string m_TorsaLorData = string.Empty;

        public UpdaterV10()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The designer leaves the start panel small and near the bottom, so both panels are given
        /// the same place and size here, and only their Visible flags decide which one shows.
        /// </summary>
        private void UpdaterV10_Shown(object sender, EventArgs e)
        {
            this.gb_Start.Location = new Point(15, 22);
            this.gb_Start.Size = new Size(778, 491);
            this.gb_Update.Visible = false;

            this.gb_Update.Location = new Point(15, 22);
            this.gb_Update.Size = new Size(778, 491);
            // Must run before anything calls rtbAdd, because rtbAdd appends to the path this sets.
            createLogFile();
            if (ServiceInstaller.ServiceIsInstalled("MYSQL_TORSALOR") == true)
            {
                m_HasMySql = true;
                m_xLabXml = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TorsaLor", "xLab", "xLab.xml");
                // Reads the database settings only when the service exists, so m_dbInfo stays null
                // on machines without it.
                m_dbInfo = getInfo(m_xLabXml);
            }
            else
            {
                m_HasMySql = false;
            }

            // We are going to hard code the ProgramFiles c:/Program Files for this Updater
            m_ProgramFilesPath = Path.Combine("C:\\", "Program Files");
            m_XlabProgramDir = Path.Combine(m_ProgramFilesPath, "xLab");
            m_DataServerProgramDir = Path.Combine(m_ProgramFilesPath, "xDataServer");
            m_XengineProgramDir = Path.Combine(m_ProgramFilesPath, "xEngine");
            m_ProgramDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TorsaLor");
            m_ExecutablePath = Application.ExecutablePath;
            m_ExecutablePath = Path.GetDirectoryName(m_ExecutablePath);
            // Version.ini must sit next to the executable and hold at least three dot-separated
            // parts, or the Split index below throws.
            m_UpdateVersion = File.ReadAllText(Path.Combine(m_ExecutablePath, "Version.ini"));
            // For example "19.10.150" gives 150; a third part that isn't a number leaves 0, and
            // then the build check rejects any installed build of 0 or more.
            int.TryParse(m_UpdateVersion.Split('.')[2], out m_UpdateToBuild);
            m_ProgramFilesBackup = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "xLabProgramBackup");
            m_Redistributables = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TorsaLor", "redistributables");
            m_TorsaLorProgramPath = Path.Combine(m_ProgramFilesPath, "TorsaLor");
        }

        /// <summary>
        /// Runs the whole upgrade on the UI thread; each failed step logs and returns, leaving
        /// later steps undone. The button stays disabled after a failure once the checks have
        /// passed.
        /// </summary>
        private async void btn_UpdateStart_Click(object sender, EventArgs e)
        {
            // Version before updating MUST be 19.10.xxx Build check is >= the version to update this version to.
            VersionsDto version = await VersionInfo.GetVersionInfo(m_dbInfo);

            // A null result means the versions record couldn't be read, so nothing is changed.
            if (version == null)
            {
                rtbAdd($"Failed to read xLab Versions File", false);
                return;
            }

            // MAJOR and Minor must be 19.10
            if (version.ver_major != "19" || version.ver_minor != "10")
            {
                // Major and minor are compared as exact strings, so "19" and "10" must match
                // character for character.
                rtbAdd($"xLab is currently at version {version.ver_major}.{version.ver_minor}.{version.ver_build}\r\n   and you are trying to update to version { m_UpdateVersion}", true);
                return;
            }

            int buildNo;
            if (!int.TryParse(version.ver_build, out buildNo))
            {
                // The installed build has to be an integer before it can be compared with the
                // target build.
                rtbAdd($"Cound not parse versions record", true);
                return;
            }

            // Example: installed 19.10.120 with Version.ini at 19.10.150 goes on; installed 150 or
            // higher is refused, so the same update isn't applied twice.
            if (buildNo >= m_UpdateToBuild)
            {
                rtbAdd($"xLab is currently at version {version.ver_major}.{version.ver_minor}.{version.ver_build}\r\n   and you are trying to update to version {m_UpdateVersion}", true);
                return;
            }

            //This is to prevent Double Clicking on the Start button
            this.btn_UpdateStart.Enabled = false;

            //Backup Database - xLab for MySQL Only
            if (m_HasMySql)
            {
                // The database backup comes before any file changes, so a refused backup leaves
                // the installation untouched.
                if (!BackUpDatabase())
                {
                    rtbAdd($"Backup of the xLab Database failed.", true);
                    return;
                }
            }

            // Perform Disk Space Requirements Calculations
            if (!CalculateDiskSpaceRequirements())
            {
                rtbAdd("Insufficient Disk Space to backup Xlab Programs", true);
                return;
            }

            // Empty Program Directory and Database Backup Directories
            rtbAdd($"Clearing previous {m_ProgramFilesBackup}", false);
            // Clearing the old backup first means the non-overwriting File.Copy calls in
            // CloneDirectory don't meet files left by an earlier run.
            EmptyDirectory(m_ProgramFilesBackup);

            //Copy Program Files to Backup Directory
            rtbAdd("Copying TorsaLor Program Directory to " + m_ProgramFilesBackup, false);
            // Copies the program tree on a worker thread while the progress bar counts files.
            if (!await CloneDirectoryAsync(Path.Combine(m_ProgramFilesPath, "TorsaLor"), m_ProgramFilesBackup))
                return;

            // Move the Database Backup to xLabProgramBackup
            File.Copy(m_BackUpZip, Path.Combine(m_ProgramFilesBackup, Path.GetFileName(m_BackUpZip)));
            // The zip is copied and then deleted, so the database backup ends up only inside the
            // program backup folder.
            File.Delete(m_BackUpZip);

            //Modify the Database
            //This Updater is for 19.10 only - so I can write the mysql changes for it here
            if (!await RunMySqlScriptAsync(Path.Combine(m_ExecutablePath, "Update.sql"), m_dbInfo))
                return;

            // Get Files Updated for this build
            string xDsFile = Path.Combine("xDataServer", "Version1910", "Release", "DataServer.zip");
            string xLabFile = Path.Combine("xLab", "Version1910", "Release", "bin.zip");
            string xFile = Path.Combine("xEngine", "Version1910", "Release", "bin.zip");
            string xUpdateFile = Path.Combine("xEngine", "Version1910", "Release", "xUpdate.zip");

            // Keys are unique, so each component is queued at most once.
            Dictionary<string, xUpdateDownload> dList = new Dictionary<string, xUpdateDownload>();

            //stop the xEngine Service
            rtbAdd("Stopping xEngine Service if it is installed", false);
            if (ServiceInstaller.ServiceIsInstalled("xEngine"))
            {
                // Remote paths go through Unix so the backslashes from Path.Combine become forward
                // slashes in the download URL.
                dList.Add("xEngine", new xUpdateDownload()
                {
                    ftpPath = Unix(xFile),
                    dstPath = Path.Combine(m_Redistributables, "xEngine", "bin.zip"),
                    UnzipPath = Path.Combine(m_TorsaLorProgramPath, "xEngine", "bin")
                });
                dList.Add("xEngineUpdate", new xUpdateDownload()
                {
                    ftpPath = Unix(xUpdateFile),
                    dstPath = Path.Combine(m_Redistributables, "xEngine", "Updater", "xUpdate.zip"),
                    UnzipPath = Path.Combine(m_TorsaLorProgramPath, "xEngine", "Updater")
                });

                // The service is stopped before its files are replaced by the extraction below.
                ServiceInstaller.StopService("xEngine");
            }

            //Stop Data Server Service
            rtbAdd("Stopping xDataServer Service if it is installed", false);
            if (ServiceInstaller.ServiceIsInstalled("xDataServer"))
            {
                dList.Add("DataServer", new xUpdateDownload()
                {
                    ftpPath = Unix(xDsFile),
                    dstPath = Path.Combine(m_Redistributables, "xDataServer", "DataServer.zip"),
                    UnzipPath = Path.Combine(m_TorsaLorProgramPath, "xDataServer", "bin")
                });

                ServiceInstaller.StopService("xDataServer");
            }

            //Look for Old xLab, either Workstation or Client
            if (ApplicationExists(Path.Combine(m_TorsaLorProgramPath, "xLab", "bin"), "xLab.exe"))
            {
                // The client files are updated only when the executable already exists in the
                // program's bin folder.
                dList.Add("Workstation", new xUpdateDownload()
                {
                    ftpPath = Unix(xLabFile),
                    dstPath = Path.Combine(m_Redistributables, "xLab", "bin.Zip"),
                    UnzipPath = Path.Combine(m_TorsaLorProgramPath, "xLab", "bin")
                });
            }

            foreach (var item in dList)
            {
                m_DlQue.Enqueue(item.Value);
            }

            // Downloads and extracts everything queued; on failure it stops at the first bad item.
            bool downloaded = await DownloadUnZipAsync();

            // start the Services, so they are updated.
            //Look for xEngine
            rtbAdd("Starting xEngine Service if it is installed", false);
            // Services are restarted whether or not the downloads succeeded, so a failed update
            // still brings them back up.
            if (ServiceInstaller.ServiceIsInstalled("xEngine"))
                ServiceInstaller.StartService("xEngine");

            //Look for xDataServer
            rtbAdd("Starting xDataServer Service if it is installed", false);
            if (ServiceInstaller.ServiceIsInstalled("xDataServer"))
                ServiceInstaller.StartService("xDataServer");

            // Returning here keeps the completion message and the Done button for successful runs
            // only.
            if (!downloaded)
                return;

            //Completed
            rtbAdd($"Backup of origonal TorsaLor Program Directory and Database Back in {m_ProgramFilesBackup}", false);
            rtbAdd("Database Backup at C:\\ProgramData\\TorsaLor\\temp\\Backup", false);

            // Three arguments select the private overload, so this line is bold, not red.
            rtbAdd("Update of Version 19.10 complete", true, false);

            // Present a Done Btn
            btn_Done.Visible = true;
        }

        /// <summary>
        /// Creates the log folder if needed and names the log with a 14-digit timestamp accurate to
        /// the second, so runs in different seconds get separate files.
        /// </summary>
        private void createLogFile()
        {
            string installLogDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TorsaLor", "installLog");

            // Setup the Logger
            string fileName = "Migration-" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt";
            if (!Directory.Exists(installLogDir))
            {
                Directory.CreateDirectory(installLogDir);
            }
            m_LogFile = Path.Combine(installLogDir, fileName);
            // The log path is already set here, so this first message also reaches the file.
            rtbAdd($"Log File Created at: {m_LogFile}", false);
        }

        /// <summary>
        /// Writes to the log file before the text box. With two arguments C# picks this overload
        /// over the bold one, so rtbAdd(text, true) prints red, not bold.
        /// </summary>
        public void rtbAdd(string text_, bool error_ = false)
        {
            // An empty m_LogFile path would make this append throw, which is why createLogFile
            // runs first.
            File.AppendAllText(m_LogFile, text_ + Environment.NewLine);
            if (error_)
                rtb_Progress.SelectionColor = Color.Red;

            rtb_Progress.AppendText(text_);
            rtb_Progress.AppendText(Environment.NewLine);
            rtb_Progress.ScrollToCaret();
            rtb_Progress.Refresh();
        }

        /// <summary>
        /// Reached only with three arguments; bold applies an Arial 10.5 bold selection font before
        /// the text is appended.
        /// </summary>
        private void rtbAdd(string text_, bool bold_, bool error_ = false)
        {
            File.AppendAllText(m_LogFile, text_ + Environment.NewLine);
            if (error_)
                rtb_Progress.SelectionColor = Color.Red;

            if (bold_ == true)
            {
                Font boldFont = new Font("Arial", 10.5f, FontStyle.Bold);
                rtb_Progress.SelectionFont = boldFont;
            }

            rtb_Progress.AppendText(text_);
            rtb_Progress.AppendText(Environment.NewLine);
            rtb_Progress.ScrollToCaret();
            rtb_Progress.Refresh();
        }

        public void ResetProgress(int max_)
        {
            Pb_Download.Reset(max_);
        }

        /// <summary>
        /// Routes progress callbacks by state: Download resets the bar to 100 on each callback,
        /// Extract passes the file counts to the bar's Inc helper, Cancel logs the message as an
        /// error, and Done fills the bar. Every state except Cancel logs the message only when it
        /// isn't blank.
        /// </summary>
        public void IncProgress(AsyncTypes.State state, string msg, long totalFiles, long filesExtracted)
        {
            switch (state)
            {
                case AsyncTypes.State.Download:
                    Pb_Download.Reset(100);
                    if (!String.IsNullOrWhiteSpace(msg))
                        rtb_Progress.RtbAdd(msg, m_LogFile);
                    break;
                case AsyncTypes.State.Extract:
                    Pb_Download.Inc(state, msg, totalFiles, filesExtracted);
                    if (!String.IsNullOrWhiteSpace(msg))
                        rtb_Progress.RtbAdd(msg, m_LogFile);
                    break;
                case AsyncTypes.State.Cancel:
                    rtb_Progress.RtbAdd(msg, m_LogFile, true);
                    break;
                case AsyncTypes.State.Done:
                    Pb_Download.Value = Pb_Download.Maximum;
                    if (!String.IsNullOrWhiteSpace(msg))
                        rtb_Progress.RtbAdd(msg, m_LogFile);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets the bar to an absolute value; a value at or above Maximum is ignored, so with 40
        /// script lines the 40th statement leaves the bar at 39.
        /// </summary>
        public void IncProgress(int progressPercent)
        {
            if (progressPercent < Pb_Download.Maximum)
            {
                Pb_Download.Value = progressPercent;
                Pb_Download.Refresh();
            }
        }

        /// <summary>
        /// Steps the bar by one and stops at Maximum, so extra calls can't overflow it.
        /// </summary>
        public void IncProgress()
        {
            if (Pb_Download.Value < Pb_Download.Maximum)
            {
                Pb_Download.Value++;
                Pb_Download.Refresh();
            }
        }

        /// <summary>
        /// Opens the backup dialog modally and blocks until it closes; a non-null exitCondition
        /// counts as failure, otherwise its TargetFile becomes the zip to keep.
        /// </summary>
        private bool BackUpDatabase()
        {
            //Backup dbase for rollback
            string dbBaseFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TorsaLor");
            rtbAdd("Backing up xLab Database", false);
            xdbBackup.dbBackup b = new xdbBackup.dbBackup(m_dbInfo.connection, dbBaseFolder, false, false);
            b.ShowDialog();
            if (b.exitCondition != null)
            {
                rtbAdd("Failed to backup xLab Database", true);
                return false;
            }
            m_BackUpZip = b.TargetFile;
            return true;
        }

        /// <summary>
        /// Uses only the first db element; for example url "host", user "u", database "d", port
        /// "3306" and password "p" give "server=host;user=u;database=d;port=3306;password=p". If
        /// there is no db element, the connection stays null.
        /// </summary>
        private static dbMySQLInfo getInfo(string xmlFile)
        {
            dbMySQLInfo info = new dbMySQLInfo();
            XElement xe = XElement.Load(xmlFile);

            if (xe != null)
            {
                foreach (XElement el in xe.Descendants("db"))
                {
                    buildConnStr(info, el.Element("url").Value, "server");
                    buildConnStr(info, el.Element("user").Value, "user");
                    buildConnStr(info, el.Element("database").Value, "database");
                    buildConnStr(info, el.Element("port").Value, "port");
                    buildConnStr(info, el.Element("password").Value, "password");

                    info.url = el.Element("url").Value;
                    info.user = el.Element("user").Value;
                    info.database = el.Element("database").Value;
                    info.port = el.Element("port").Value;
                    info.password = el.Element("password").Value;
                    break;
                }
            }
            return info;
        }

        /// <summary>
        /// The first call starts the string without a separator; every later call appends
        /// ";node=value", so call order fixes the key order.
        /// </summary>
        private static void buildConnStr(dbMySQLInfo info, string value, string node)
        {
            if (string.IsNullOrEmpty(info.connection))
            {
                info.connection = node + "=" + value;
                return;
            }

            info.connection = info.connection + ";" + node + "=" + value;
        }

        /// <summary>
        /// Runs the script synchronously on the calling thread and returns an already finished
        /// task. Any error sets the result to false first, so the final TrySetResult(true) has no
        /// effect after a failure.
        /// </summary>
        private Task<bool> RunMySqlScriptAsync(string sqlFile, dbMySQLInfo info)
        {
            var tcs = new TaskCompletionSource<bool>();
            // Progress is sized by the file's line count while the bar advances once per executed
            // statement, so the bar ends full only when statements and lines match.
            int lineCount = File.ReadLines(sqlFile).Count();
            int countLine = 0;

            this.InvokeIfRequired(code => { ResetProgress(lineCount); });
            ResetProgress(lineCount);

            using (MySqlConnection conn = new MySqlConnection(info.connection))
            {
                // Statements are split on ";", and each one raises StatementExecuted as it runs.
                MySqlScript script = new MySqlScript(conn, File.ReadAllText(sqlFile))
                {
                    Delimiter = ";",
                };

                script.Error += (sender, e) =>
                {
                    this.InvokeIfRequired(code =>
                    {
                        rtbAdd("Exception: " + e.Exception.ToString(), true);
                    });
                    tcs.TrySetResult(false);
                };
                script.ScriptCompleted += (sender, e) =>
                    {
                        this.InvokeIfRequired(code =>
                        {
                            rtbAdd("Script Completed", false);
                        });
                    };
                script.StatementExecuted += (sender, e) =>
                    {
                        this.InvokeIfRequired(code =>
                        {
                            IncProgress(++countLine);
                            rtbAdd("Executed Stmt: " + e.StatementText, false);
                        });
                    };
                try
                {
                    script.Execute();
                }
                catch (Exception ex)
                {
                    // Logs only when no earlier Error event has already set the result, so one
                    // failure isn't reported twice.
                    if (tcs.TrySetResult(false))
                        rtbAdd("Exception: " + ex.Message, true);
                }
            }

            tcs.TrySetResult(true);
            return tcs.Task;
        }

        /// <summary>
        /// Sizes the bar to the total file count under src, including subfolders, before the copy
        /// starts, so one step per copied file fills it exactly.
        /// </summary>
        private Task<bool> CloneDirectoryAsync(string src, string dest)
        {
            this.InvokeIfRequired(code =>
            {
                ResetProgress(GetFileCount(src));
            });

            // The copy runs on a pool thread, so CloneDirectory reaches the form only through
            // InvokeIfRequired.
            return Task.Factory.StartNew<bool>(() => CloneDirectory(src, dest));
        }

        private string Unix(string path)
        {
            return path.Replace('\\', '/');
        }

        /// <summary>
        /// Missing folder or executable names count as not installed rather than being passed to
        /// File.Exists.
        /// </summary>
        public static bool ApplicationExists(string appfolder_, string appExe_)
        {
            if (String.IsNullOrEmpty(appfolder_) || String.IsNullOrEmpty(appExe_))
                return false;

            return File.Exists(Path.Combine(appfolder_, appExe_));
        }

        /// <summary>
        /// Recurses into subfolders before copying the files at each level, creating missing
        /// folders under dest. Any exception at this level stops the copy, logs it, and returns
        /// false, leaving whatever was already copied in place.
        /// </summary>
        private bool CloneDirectory(string root, string dest)
        {
            try
            {
                foreach (var directory in Directory.GetDirectories(root))
                {
                    string dirname = Path.GetFileName(directory);
                    if (!Directory.Exists(Path.Combine(dest, dirname)))
                    {
                        Directory.CreateDirectory(Path.Combine(dest, dirname));
                    }
                    CloneDirectory(directory, Path.Combine(dest, dirname));
                }

                foreach (var file in Directory.GetFiles(root))
                {
                    // File.Copy without overwrite throws if the target exists, which ends this
                    // level of the copy.
                    File.Copy(file, Path.Combine(dest, Path.GetFileName(file)));
                    this.InvokeIfRequired(code =>
                    {
                        IncProgress();
                    });
                }
            }
            catch (Exception ex)
            {
                this.InvokeIfRequired(code =>
                {
                    rtbAdd("Exception Cloning Directory " + root + " to " + dest, true);
                    rtbAdd("Exception: " + ex.Message, false);
                });
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes the files, then each subfolder recursively, then the folder itself, so
        /// afterwards the folder doesn't exist at all.
        /// </summary>
        private void EmptyDirectory(string directory)
        {
            if (String.IsNullOrWhiteSpace(directory))
                return;

            if (!Directory.Exists(directory))
                return;

            DirectoryInfo di = new DirectoryInfo(directory);

            foreach (FileInfo file in di.EnumerateFiles())
            {
                file.Delete();
            }
            foreach (DirectoryInfo subDirectory in di.EnumerateDirectories())
            {
                subDirectory.Delete(true);
            }
            Directory.Delete(directory);
        }

        private int GetFileCount(string directory)
        {
            // A null directory is turned into an empty string before enumeration.
            return Directory.EnumerateFiles(directory ?? "", "*.*", SearchOption.AllDirectories).Count();
        }

        /// <summary>
        /// Needs free space on the program drive greater than the program tree plus 1,000,000
        /// bytes. For example, 500,000,000 bytes of programs with 500,500,000 free gives
        /// 500,500,000 − 501,000,000 &lt; 0, so it fails.
        /// </summary>
        private bool CalculateDiskSpaceRequirements()
        {
            rtbAdd("Calculating Disk Space Requirements", false);
            //Just estimating
            Cursor.Current = Cursors.WaitCursor;

            //Calculate Free Space
            DirectoryInfo d = new DirectoryInfo(Path.Combine(m_ProgramFilesPath, "TorsaLor"));
            m_ProgramFiles = DirSize(d);
            // Free space is measured on the root of the drive that holds the program folder.
            m_FreeSpace = DriveFreeSpace(Path.GetPathRoot(Path.GetFullPath(m_ProgramFilesPath)));

            Cursor.Current = Cursors.Default;
            if (m_FreeSpace - (m_ProgramFiles + 1000000) < 0)
            {
                rtbAdd("Insufficient free disk space to perform the Migration", true);
                return false;
            }
            return true;
        }

        public static long DriveFreeSpace(string d)
        {
            DriveInfo drive = new DriveInfo(d);
            return drive.TotalFreeSpace;
        }

        /// <summary>
        /// Adds file lengths in bytes at each level and recurses into every subfolder.
        /// </summary>
        public static long DirSize(DirectoryInfo d)
        {
            long Size = 0;
            // Add file sizes.
            FileInfo[] fis = d.GetFiles();
            foreach (FileInfo fi in fis)
            {
                Size += fi.Length;
            }
            // Add subdirectory sizes.
            DirectoryInfo[] dis = d.GetDirectories();
            foreach (DirectoryInfo di in dis)
            {
                Size += DirSize(di);
            }
            return (Size);
        }

        /// <summary>
        /// Processes queued items one at a time: it builds the URL from the DownloadUrl app setting
        /// plus the item's remote path, downloads with a 15-second timeout, then extracts to the
        /// item's target. Returns false at the first invalid URL, failed download or exception, and
        /// true only when the queue empties.
        /// </summary>
        private async Task<bool> DownloadUnZipAsync()
        {
            try
            {
                while(m_DlQue.Count > 0)
                {
                    xUpdateDownload dlItem = m_DlQue.Dequeue();

                    string txtUri = ConfigurationManager.AppSettings["DownloadUrl"] + dlItem.ftpPath;

                    if (!System.Uri.TryCreate(txtUri, UriKind.Absolute, out Uri uri))
                    {
                        // Thrown inside the inner try, so its catch logs the message and returns
                        // false.
                        throw new Exception(txtUri + " is not a valid Url");
                    }

                    this.InvokeIfRequired(code =>
                    {
                        rtbAdd("Downloading: " + txtUri + " To " + dlItem.dstPath, false);
                    });

                    try
                    {
                        FileDownloader.FileDownloader dl = new FileDownloader.FileDownloader();
                        m_cts = new System.Threading.CancellationTokenSource();
                        ResetProgress(100);

                        bool status = await dl.StartDownload(txtUri, dlItem.dstPath, m_cts.Token,
                            TimeSpan.FromSeconds(15),
                            (AsyncTypes.State state, string msg, long totalFiles, long filesExtracted) =>
                            {
                                this.InvokeIfRequired(code =>
                                {
                                    IncProgress(state, msg, totalFiles, filesExtracted);
                                });

                            });

                        // A false status skips extraction, so a partial download is never
                        // unzipped.
                        if (status == false)
                        {
                            this.InvokeIfRequired(code =>
                            {
                                rtbAdd("something went wrong", false);
                            });

                            return false;
                        }

                        this.InvokeIfRequired(code =>//to extract the zip file
                        {
                            rtbAdd("Extracting: " + dlItem.dstPath + " to " + dlItem.UnzipPath, false);
                        });

                        ExtractFile ex = new ExtractFile();
                        m_cts = new System.Threading.CancellationTokenSource();
                        ResetProgress(100);

                        await ex.ExtractAsync(dlItem.dstPath, dlItem.UnzipPath,
                            (AsyncTypes.State state, string msg, long totalFiles, long filesExtracted) =>
                            {
                                this.InvokeIfRequired(code =>
                                {
                                    IncProgress(state, msg, totalFiles, filesExtracted);
                                });
                            });
                    }
                    catch (Exception ex)
                    {
                        this.InvokeIfRequired(code =>
                        {
                            rtbAdd("Exception: " + ex.Message, false);
                        });

                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                this.InvokeIfRequired(code =>
                {
                    rtbAdd("Exception: " + ex.Message, false);
                });

                return false;
            }

            return true;
        }

        /// <summary>
        /// Ends the process at once with exit code 1, before any update work starts.
        /// </summary>
        private void btn_StartCancel_Click(object sender, EventArgs e)
        {
            // Environment.Exit doesn't wait for threads
            // fast but not good
            Environment.Exit(1);
        }

        /// <summary>
        /// Ends the process with exit code 0; this button appears only after a successful run.
        /// </summary>
        private void btn_Done_Click(object sender, EventArgs e)
        {
            // Environment.Exit doesn't wait for threads
            // fast but not good
            Environment.Exit(0);
        }

        /// <summary>
        /// Disabling Next keeps this one-way switch from running twice.
        /// </summary>
        private void btn_NextStart_Click(object sender, EventArgs e)
        {
            this.btn_NextStart.Enabled = false;
            this.gb_Start.Visible = false;
            this.gb_Update.Visible = true;
        }
    }

    public class dbMySQLInfo
    {
        public string url { get; set; }
        public string user { get; set; }
        public string database { get; set; }
        public string port { get; set; }
        public string password { get; set; }
        /// <summary>
        /// Semicolon-separated key=value pairs built by buildConnStr in server, user, database,
        /// port, password order.
        /// </summary>
        public string connection { get; set; }
        public string exePath { get; set; }
    }

    public class xUpdateDownload
    {
        /// <summary>
        /// Relative path with forward slashes, appended directly to the DownloadUrl setting.
        /// </summary>
        public string ftpPath { get; set; } = string.Empty;
        /// <summary>
        /// Local path where the downloaded zip is saved.
        /// </summary>
        public string dstPath { get; set; } = string.Empty;
        /// <summary>
        /// Folder the downloaded zip is extracted into.
        /// </summary>
        public string UnzipPath { get; set; } = string.Empty;
    }
}
