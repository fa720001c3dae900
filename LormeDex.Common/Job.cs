/*
 * Holds an integer ID plus name, server, path, expression and status strings, all settable and
 * unchecked.
 */
namespace LormeDex.Common
{
    public class Job
    {
        public int ID { get; set; }
        public string JobName { get; set; }
        public string Server { get; set; }
        public string Path { get; set; }
        public string PIIExpressions { get; set; }
        public string JobStatus { get; set; }

    }
}
