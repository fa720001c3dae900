using System.Data.Common;

namespace BelroLio.Data
{
	/// <summary>
	/// Reads a column by its name, as DatabaseService does; .NET Framework has only the ordinal forms.
	/// </summary>
	internal static class DataReaderExtensions
	{
		public static int GetInt32(this DbDataReader reader, string name) => reader.GetInt32(reader.GetOrdinal(name));

		public static string GetString(this DbDataReader reader, string name) => reader.GetString(reader.GetOrdinal(name));

		public static bool IsDBNull(this DbDataReader reader, string name) => reader.IsDBNull(reader.GetOrdinal(name));
	}
}
