/*
 * Holds three folder paths as plain strings, with no defaults or checks.
 */
namespace BelroLio.Common
{
    public class Folders
    {
        public string JobsFolder { get; set; }
        public string ShareFolder { get; set; }
        public string LogFolder { get; set; }
    }
}
