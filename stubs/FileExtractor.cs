// Replacement for the maker's FileExtractor library: unpacks a zip over a folder and reports
// its progress as AsyncTypes.State through the caller's callback.
using AsyncTypes;
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace FileExtractor
{
    public class ExtractFile
    {
        /// <summary>
        /// Extracts every entry of zipPath into unzipPath, making folders and overwriting the
        /// files already there. A missing or broken zip throws.
        /// </summary>
        public Task ExtractAsync(string zipPath, string unzipPath, Action<State, string, long, long> progress)
        {
            return Task.Run(() =>
            {
                using (ZipArchive zip = ZipFile.OpenRead(zipPath))
                {
                    long total = zip.Entries.Count;
                    long done = 0;
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        string target = Path.Combine(unzipPath, entry.FullName);
                        if (entry.Name.Length == 0)
                        {
                            Directory.CreateDirectory(target);
                        }
                        else
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(target));
                            entry.ExtractToFile(target, true);
                        }
                        progress(State.Extract, "Extracted " + target, total, ++done);
                    }
                    progress(State.Done, $"Extracted {done} entries of {zipPath}", total, done);
                }
            });
        }
    }
}
