// Replacement for the maker's AsyncTypes library: the progress states that the downloader
// and the extractor report through their callbacks.
namespace AsyncTypes
{
    public enum State
    {
        Download,
        Extract,
        Cancel,
        Done
    }
}
