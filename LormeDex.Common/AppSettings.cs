/*
 * Settable holder for folder paths, a numeric logging level and a connection string, with no
 * checks.
 */
namespace LormeDex.Common
{
    public class AppSettings
    {
        public string JobsFolder { get; set; }
        public string InboxFolder { get; set; }
        public string OutboxFolder { get; set; }
        public string LogFolder { get; set; }
        public int LoggingLevel { get; set; }
        public string ConnectionString { get; set; }
    }
}
