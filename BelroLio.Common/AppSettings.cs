namespace BelroLio.Common
{
    public class AppSettings
    {
        public string JobsFolder { get; set; }
        public string InboxFolder { get; set; }
        public string OutboxFolder { get; set; }
        public string LogFolder { get; set; }
        public int LoggingLevel { get; set; }
        public string ConnectionString { get; set; }
        /// <summary>
        /// UseDRAVEVAN is an int rather than a bool and defaults to 1 when the setting is absent, so
        /// code reading it must treat any value as a number, not a flag.
        /// </summary>
        public int UseDRAVEVAN { get; set; } = 1;
        }
}
