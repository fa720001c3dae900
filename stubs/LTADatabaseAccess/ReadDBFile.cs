// Stand-in for the maker's LTADatabaseAccess library, which is not to be had: it reads only
// the connection string that the config file holds as plain text.
namespace LTADatabaseAccess
{
    public class ReadDBFile
    {
        /// <summary>
        /// Returns the file's trimmed text, or an empty string when it holds none.
        /// </summary>
        public string GetConnectionString(string path)
        {
            return System.IO.File.ReadAllText(path).Trim();
        }
    }
}
