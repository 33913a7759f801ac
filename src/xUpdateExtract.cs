/*
 * Holds a source path, file name and destination path for an extraction.
 */
namespace UpdaterVersion10
{
    public class xUpdateExtract
    {
        public string srcPath { get; set; }
        public string fileName { get; set; }
        public string dstPath { get; set; }

        /// <summary>
        /// Every field starts empty rather than null.
        /// </summary>
        public xUpdateExtract()
        {
            // clear values
            this.srcPath = string.Empty;
            this.fileName = string.Empty;
            this.dstPath = string.Empty;
        }
    }
}
