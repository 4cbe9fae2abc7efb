/*
 * Data for one logged error. The constructor sets only module and title, the rest are set by
 * property, and XmlLogger.WriteError writes each field as a child element.
 */
namespace ErrorSystem
{
    public enum SeverityLevel
    {
        Critical,
        Error,
        Fatal
    }

    public enum LogEntryType
    {
        Application,
        Infrastructure,
        General
    }

    public class LogEntry
    {
        public LogEntry(string module, string title)
        {
            Module = module;
            Title = title;
        }

        public string Title { get; set; }
        /// <summary>
        /// Left unset, Severity is Critical and EntryType Application, the first members of their
        /// enums.
        /// </summary>
        public SeverityLevel Severity { get; set; }
        public LogEntryType EntryType { get; set; }
        public string Id { get; set; }
        public string Message { get; set; }
        public string StackTrace { get; set; }
        public string Module { get; set; }
        public string Method { get; set; }
    }
}
