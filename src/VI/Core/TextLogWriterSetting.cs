namespace VI.Core
{
    /// <summary>
    /// Where a text log writes: the logger's name, its folder under Log/ and its file name.
    /// </summary>
    public class TextLogWriterSetting
    {
        public TextLogWriterSetting(string loggerName, string folder, string fileName)
        {
            LoggerName = loggerName;
            Folder = folder;
            FileName = fileName;
        }

        public string LoggerName { get; }

        public string Folder { get; }

        public string FileName { get; }

        /// <summary>
        /// The size in bytes at which the file rolls over, 10 MB by default.
        /// </summary>
        public long MaxFileSize { get; set; } = 10 * 1024 * 1024;
    }
}
