/*
 * Holds one job's location, file inclusions, patterns, inserted-record count and status as plain
 * properties, with no checks; patterns and pattern ids are single strings.
 */
namespace BelroLio.Common
{
    public class Job
    {
        public int JobId { get; set; }

        public string JobName { get; set; }

        public string Server { get; set; }

        public string Path { get; set; }

        public string FileInclusions { get; set; }

        public string Patterns { get; set; }

        public string PatternIds { get; set; }

        public int RecordsInserted { get; set; }

        public string JobStatus { get; set; }
    }
}
