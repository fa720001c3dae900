/*
 * Wraps SQL Server access for scan jobs, the classification patterns they use and the
 * classification results they produce, kept in three tables whose names are fixed in fields. The
 * constructor picks a connection string, either straight from settings or from a config file. It
 * then blocks until the tables exist and the pattern table is seeded. Each public method opens its
 * own short-lived SqlConnection, so calls share only the connection string and table names and do
 * not depend on each other's order. Most methods catch and log errors instead of throwing,
 * returning an empty list, null, -1 or 0 where a value is expected, while UpdateJob and
 * UpdatePattern let exceptions reach the caller.
 */
using BelroLio.Common;
using System.Data.SqlClient;
using Microsoft.Extensions.Options;
using System.Data;
using Microsoft.Extensions.Logging;
using System.IO;
using CsvHelper;
using CsvHelper.Configuration;
using System.Globalization;
using System.Data.Common;
using LTADatabaseAccess;

namespace BelroLio.Data
{
	public class DatabaseService
	{
		private readonly string _connectionString;
		private readonly ILogger<DatabaseService> _logger;

		/// <summary>
		/// These names are concatenated into every SQL statement below, so changing one makes
		/// startup create a new empty table under the new name and leaves rows in the old table
		/// unused.
		/// </summary>
		private string ClassDataTable = "LTADataClassificationData";
		private string ScanDataClassJobsTable = "LTADataClassScanJobs";
		private string DataClassTypesTable = "LTADataClassTypesTable";
		private string dbConnectionString = string.Empty;

		public DatabaseService(IOptions<AppSettings> settings, ILogger<DatabaseService> logger)
		{
			_logger = logger;

			// Any value other than 1 uses the settings connection string directly; only 1 switches
			// to reading it from the config file.
			if(settings.Value.UseDRAVEVAN != 1)
			{
				_connectionString = settings.Value.ConnectionString;
			}
			else
			{
				ReadDBFile dbFile = new ReadDBFile();
				// Climbs parent directories from the application base directory and looks for
				// Config\DBConfig.cfg there, so the file's location depends on where the binaries
				// are deployed.
				string dbFilePath = Path.Combine(Directory.GetParent(Directory.GetParent(Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory).FullName).FullName).FullName, "Config\\DBConfig.cfg");                
                if (!File.Exists(dbFilePath))
				{
                    _logger.LogError("LT Auditor+ database config is missing: " + dbFilePath);
                    // Returning here skips EnsureTablesExistAsync and leaves _connectionString
                    // null, so every later method fails when it opens a connection and either logs
                    // the error or throws it.
                    return;
                }
				_connectionString =  dbFile.GetConnectionString(dbFilePath);
                if (string.IsNullOrEmpty(_connectionString))
				{
                    _logger.LogError("Failed to retrieve connection string from LT Auditor+ database config file.");
                    // Same outcome as a missing file: no table setup runs and all later database
                    // calls fail at connection time.
                    return;
                }
            }
            // Waits on the thread pool, so the tables and default patterns exist before the
            // constructor returns. Errors inside it are caught and logged, never thrown to the caller.
            Task.Run(EnsureTablesExistAsync).GetAwaiter().GetResult();
		}

		public async Task EnsureTablesExistAsync()
		{
			using (var connection = new SqlConnection(_connectionString))
			{
				try
				{
					await connection.OpenAsync();

					// Each statement is guarded by an IF NOT EXISTS check against sysobjects for
					// user tables, so running this at every startup is harmless; an existing table
					// is never altered, so a column added here will not appear in a database that
					// already has the table.
					var createTableCommands = new[]
					{
						$@"
		IF NOT EXISTS (SELECT * FROM sysobjects WHERE name='{ClassDataTable}' AND xtype='U')
		CREATE TABLE {ClassDataTable} (
			Id INT IDENTITY(1,1) PRIMARY KEY,
			JobId INT,
			FileName NVARCHAR(Max),
			ClassType NVARCHAR(255),
			ClassName NVARCHAR(255),
			Data NVARCHAR(Max)
		)",
						$@"
		IF NOT EXISTS (SELECT * FROM sysobjects WHERE name='{ScanDataClassJobsTable}' AND xtype='U')
		CREATE TABLE {ScanDataClassJobsTable} (
			JobId INT IDENTITY(1,1) PRIMARY KEY,
			JobName NVARCHAR(255),
			Server NVARCHAR(255),
			Path NVARCHAR(MAX),
			FileInclusions NVARCHAR(MAX), -- Optional field for file exclusions
			Patterns NVARCHAR(MAX),
			PatternIds NVARCHAR(MAX),
			RecordsInserted INT DEFAULT 0,
			JobStatus NVARCHAR(50)
		)",
						$@"
		IF NOT EXISTS (SELECT * FROM sysobjects WHERE name='{DataClassTypesTable}' AND xtype='U')
		CREATE TABLE {DataClassTypesTable} (
			Id INT IDENTITY(1,1) PRIMARY KEY,
			ClassName NVARCHAR(255),
			ClassType NVARCHAR(255),
			Pattern NVARCHAR(255)
		)"
					};

					// Runs the statements one after another on the same open connection; a failure
					// in one stops the rest and skips the seeding below.
					foreach (var commandText in createTableCommands)
					{
						using (var cmd = new SqlCommand(commandText, connection))
						{
							await cmd.ExecuteNonQueryAsync();
						}
					}				

					// In this interpolated verbatim string, doubled braces are escapes, so \d{{3}}
					// reaches SQL Server as \d{3}, and backslashes pass through unchanged. The
					// insert runs only when the table has no rows at all, so deleting every
					// pattern brings all the defaults back on the next startup, while deleting
					// just some of them does not.
					string insertDefaultRecords = $@"
				IF NOT EXISTS (SELECT 1 FROM {DataClassTypesTable})
				BEGIN
					INSERT INTO {DataClassTypesTable} (ClassName, ClassType, Pattern)
					VALUES 
					('US SSN', 'PII', '\b\d{{3}}[- ]?\d{{2}}[- ]?\d{{4}}\b'),
					('US SSN STRICT', 'PII', '\b\d{{3}}([ -])\d{{2}}\1\d{{4}}\b'),
					('US PASSPORT', 'PII', '\b\d{{9}}\b'),
					('UK PASSPORT', 'PII', '\b\d{{9}}\b'),
					('UK NI NUMBER', 'PII', '\b[A-CEGHJ-PR-TW-Z]{{2}}\s?\d{{2}}\s?\d{{2}}\s?\d{{2}}\s?[A-DFM]\b'),
					('UK DRIVING LICENSE', 'PII', '\b[A-Z9]{{5}}\d{{6}}[A-Z]{{2}}[A-Z0-9]{{3}}\b'),
					('UK NHS NUMBER', 'PII', '\b\d{{3}}\s?\d{{3}}\s?\d{{4}}\b'),
					('UK POSTCODE', 'PII', '\b[A-Z]{{1,2}}[0-9][0-9]?[A-Z]?\s?[0-9][A-Z]{{2}}\b'),
					('Credit Card', 'Sensitive', '\b\d{{4}}[- ]?\d{{4}}[- ]?\d{{4}}[- ]?\d{{4}}\b'),
					('UK_NI_STRICT', 'PII', '\b[A-CEGHJ-PR-TW-Z]{{2}}([ -])\d{{2}}\1\d{{2}}\1\d{{2}}\1[A-DFM]\b'),
					('UK_NHS_STRICT', 'PII', '\b\d{{3}}([ -])\d{{3}}\1\d{{4}}\b'),
					('UK DRIVING LICENSE STRICT', 'PII', '\b[A-Z9]{{5}}([ -])\d{{6}}\1[A-Z]{{2}}\1[A-Z0-9]{{3}}\b'),
					('Credit Card STRICT', 'Sensitive', '\b\d{{4}}([ -])\d{{4}}\1\d{{4}}\1\d{{4}}\b')
				END";

					using (var cmd = new SqlCommand(insertDefaultRecords, connection))
					{
						await cmd.ExecuteNonQueryAsync();
						_logger.LogInformation("Inserted default records into " + DataClassTypesTable + " if empty.");
					}
					// Logged only after every create statement and the seeding step succeed.
					_logger.LogInformation("Successfully connected to database");
				}
				catch (Exception ex)
				{
					// Only the message is logged, and the constructor continues, so a service
					// whose tables could not be created is still handed out.
					_logger.LogError("An error occurred while ensuring tables exist: " + ex.Message);
				}
				finally
				{
					connection?.Close();
				}
			}
		}

		public async Task<List<Job>> GetJobs()
		{
			List<Job> jobs = new List<Job>();

			using (var connection = new SqlConnection(_connectionString))
			{
				try
				{
					await connection.OpenAsync();
					// Columns are read by name, so the column order of SELECT * does not matter.
					using (var cmd = new SqlCommand("SELECT * FROM " + ScanDataClassJobsTable, connection))
					using (var reader = await cmd.ExecuteReaderAsync())
					{
						while (await reader.ReadAsync())
						{
							// Only FileInclusions is checked for NULL; a NULL in any other column
							// makes its getter throw, the catch below logs it, and the method
							// returns just the jobs read before that row.
							jobs.Add(new Job
							{
								JobId = reader.GetInt32("JobId"),
								JobName = reader.GetString("JobName"),
								Server = reader.GetString("Server"),
								Path = reader.GetString("Path"),
								FileInclusions = reader.IsDBNull("FileInclusions") ? null : reader.GetString("FileInclusions"),
								Patterns = reader.GetString("Patterns"),
								PatternIds = reader.GetString("PatternIds"),
								RecordsInserted = reader.GetInt32("RecordsInserted"),
								JobStatus = reader.GetString("JobStatus")
							});
						}
					}
				}
				catch (Exception ex)
				{
					_logger.LogError("An error occurred while retrieving jobs from the database. " + ex.Message);
				}
				finally
				{
					connection?.Close();
				}
			}

			return jobs;
		}

		/// <summary>
		/// Returns null both when no job has this id and when the query fails, so callers cannot
		/// tell the two apart.
		/// </summary>
		public async Task<Job> GetJobById(int id)
		{
			using (var connection = new SqlConnection(_connectionString))
			{
				try
				{
					await connection.OpenAsync();
					using (var cmd = new SqlCommand("SELECT * FROM " + ScanDataClassJobsTable + " WHERE JobId = @ID", connection))
					{
						cmd.Parameters.AddWithValue("@ID", id);
						using (var reader = await cmd.ExecuteReaderAsync())
						{
							if (await reader.ReadAsync())
							{
								return new Job
								{
									JobId = reader.GetInt32("JobId"),
									JobName = reader.GetString("JobName"),
									Server = reader.GetString("Server"),
									Path = reader.GetString("Path"),
									FileInclusions = reader.IsDBNull("FileInclusions") ? null : reader.GetString("FileInclusions"),
									Patterns = reader.GetString("Patterns"),
									PatternIds = reader.GetString("PatternIds"),
									RecordsInserted = reader.GetInt32("RecordsInserted"),
									JobStatus = reader.GetString("JobStatus")
								};
							}
						}
					}
				}
				catch (Exception ex)
				{
					_logger.LogError($"An error occurred while retrieving job with ID {id} from the database. {ex.Message}");
				}
				finally
				{
					connection?.Close();
				}
			}
			return null;
		}

		public async Task<int> InsertJob(Job job)
		{
			using (var connection = new SqlConnection(_connectionString))
			{
				try
				{
					await connection.OpenAsync();
					// OUTPUT INSERTED.JobId hands back the identity value SQL Server assigned.
					// RecordsInserted is not listed, so a new job starts at the column default of
					// 0.
					using (var cmd = new SqlCommand("INSERT INTO " + ScanDataClassJobsTable + " (JobName, Server, Path, FileInclusions, Patterns, PatternIds, JobStatus) OUTPUT INSERTED.JobId VALUES (@JobName, @Server, @Path, @FileInclusions, @Patterns, @PatternIds, @JobStatus)", connection))
					{
						cmd.Parameters.AddWithValue("@JobName", job.JobName);
						cmd.Parameters.AddWithValue("@Server", job.Server);
						cmd.Parameters.AddWithValue("@Path", job.Path);
						// Only null becomes SQL NULL here; an empty string is stored as an empty
						// string, whereas UpdateJob turns empty into NULL.
						cmd.Parameters.AddWithValue("@FileInclusions", (object)job.FileInclusions ?? DBNull.Value);
                        cmd.Parameters.AddWithValue("@Patterns", job.Patterns);
                        cmd.Parameters.AddWithValue("@PatternIds", job.PatternIds);                        
                        cmd.Parameters.AddWithValue("@JobStatus", job.JobStatus);
						// The scalar is the boxed int from the OUTPUT clause, so the cast gives
						// the new JobId directly.
						return (int)await cmd.ExecuteScalarAsync();
					}
				}
				catch (Exception ex)
				{
					_logger.LogError("An error occurred while inserting job into the database. " + ex.Message);
				}
				finally
				{
					connection?.Close();
				}
			}
			// Reached only when an exception was caught, so -1 marks a failed insert.
			return -1;
		}

		public async Task DeleteJob(int id)
		{
			using (var connection = new SqlConnection(_connectionString))
			{
				try
				{
					await connection.OpenAsync();

					using (var cmd = new SqlCommand("DELETE FROM " + ScanDataClassJobsTable + " WHERE JobId = @ID", connection))
					{
						cmd.Parameters.AddWithValue("@ID", id);
						await cmd.ExecuteNonQueryAsync();
						// The job's classification rows are removed in a fire-and-forget task on
						// its own connection, after the job row delete has completed. DeleteJob
						// can return before that task finishes, and a failure there is logged only
						// as a warning.
						_ = Task.Run(async () =>
						{
							try
							{
								using var classConnection = new SqlConnection(_connectionString);
								await classConnection.OpenAsync();
								using var classCmd = new SqlCommand(
									"DELETE FROM " + ClassDataTable + " WHERE JobId = @ID",
									classConnection);
								classCmd.Parameters.AddWithValue("@ID", id);
								await classCmd.ExecuteNonQueryAsync();
							}
							catch (Exception ex)
							{
								_logger.LogWarning(
									$"Deferred delete from {ClassDataTable} failed for JobId {id}: {ex.Message}");
							}
						});
					}
				}
				catch (Exception ex)
				{
					_logger.LogError($"An error occurred while deleting job with ID {id} from the database. {ex.Message}");
				}
				finally
				{
					connection?.Close();
				}
			}
		}

		public async Task<List<ClassTypes>> GetPatterns()
		{
			List<ClassTypes> patterns = new List<ClassTypes>();

			using (var connection = new SqlConnection(_connectionString))
			{
				try
				{
					await connection.OpenAsync();
					using (var cmd = new SqlCommand("SELECT * FROM " + DataClassTypesTable, connection))
					using (var reader = await cmd.ExecuteReaderAsync())
					{
						while (await reader.ReadAsync())
						{
							patterns.Add(new ClassTypes
							{
								Id = reader.GetInt32("Id"),
								ClassName = reader.GetString("ClassName"),
								ClassType = reader.GetString("ClassType"),
								Pattern = reader.GetString("Pattern")
							});
						}
						// The normal path returns from inside the using block; the return at the
						// end is reached only after an error, with whatever patterns were read
						// before it.
						return patterns;
					}
				}
				catch (Exception ex)
				{
					_logger.LogError("An error occurred while retrieving patterns from the database. " + ex.Message);
				}
				finally
				{
					connection?.Close();
				}
			}
			return patterns;
		}


		public async Task InsertPattern(ClassTypes pattern)
		{
			using (var connection = new SqlConnection(_connectionString))
			{
				try
				{
					await connection.OpenAsync();
					using (var cmd = new SqlCommand("INSERT INTO " + DataClassTypesTable + " (ClassName, ClassType,Pattern) VALUES (@ClassName, @ClassType, @Pattern)", connection))
					{
						cmd.Parameters.AddWithValue("@ClassName", pattern.ClassName);
						cmd.Parameters.AddWithValue("@ClassType", pattern.ClassType);
						cmd.Parameters.AddWithValue("@Pattern", pattern.Pattern);
						await cmd.ExecuteNonQueryAsync();
					}
				}
				catch (Exception ex)
				{
					_logger.LogError("An error occurred while inserting pattern into the database. " + ex.Message);
				}
				finally
				{
					connection?.Close();
				}
			}
		}

		public async Task DeletePattern(int id)
		{
			using (var connection = new SqlConnection(_connectionString))
			{
				try
				{
					await connection.OpenAsync();
					using (var cmd = new SqlCommand("DELETE FROM " + DataClassTypesTable + " WHERE Id = @Id", connection))
					{
						cmd.Parameters.AddWithValue("@Id", id);
						await cmd.ExecuteNonQueryAsync();
					}
				}
				catch (Exception ex)
				{
					_logger.LogError($"An error occurred while deleting pattern with ID {id} from the database. {ex.Message}");
				}
				finally
				{
					connection?.Close();
				}
			}
		}

		/// <summary>
		/// Has no try/catch, so connection and SQL errors propagate to the caller. An unknown JobId
		/// updates zero rows without any error.
		/// </summary>
		public async Task UpdateJob(Job job)
		{
			using (var connection = new SqlConnection(_connectionString))
			{
				await connection.OpenAsync();
				using (var cmd = new SqlCommand("UPDATE " + ScanDataClassJobsTable + " SET JobName = @JobName, Server = @Server, Path = @Path, FileInclusions = @FileInclusions, Patterns = @Patterns, PatternIds = @PatternIds, JobStatus = @JobStatus WHERE JobId = @ID", connection))
				{
					cmd.Parameters.AddWithValue("@ID", job.JobId);
					cmd.Parameters.AddWithValue("@JobName", job.JobName);
					cmd.Parameters.AddWithValue("@Server", job.Server);
					cmd.Parameters.AddWithValue("@Path", job.Path);
                    // Both null and empty FileInclusions are stored as SQL NULL, which GetJobs and
                    // GetJobById read back as null.
                    cmd.Parameters.AddWithValue("@FileInclusions", !string.IsNullOrEmpty(job.FileInclusions) ? job.FileInclusions : (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@Patterns", job.Patterns);
					cmd.Parameters.AddWithValue("@PatternIds", job.PatternIds);					
					cmd.Parameters.AddWithValue("@JobStatus", job.JobStatus);
					await cmd.ExecuteNonQueryAsync();
				}
			}
		}

		/// <summary>
		/// Like UpdateJob, errors are not caught here, and an Id with no matching row changes
		/// nothing silently.
		/// </summary>
		public async Task UpdatePattern(ClassTypes pattern)
		{
			using (var connection = new SqlConnection(_connectionString))
			{
				await connection.OpenAsync();
				using (var cmd = new SqlCommand("UPDATE " + DataClassTypesTable + " SET ClassName = @ClassName, ClassType = @ClassType, Pattern = @Pattern WHERE Id = @Id", connection))
				{
					cmd.Parameters.AddWithValue("@Id", pattern.Id);
					cmd.Parameters.AddWithValue("@ClassName", pattern.ClassName);
					cmd.Parameters.AddWithValue("@ClassType", pattern.ClassType);
					cmd.Parameters.AddWithValue("@Pattern", pattern.Pattern);
					await cmd.ExecuteNonQueryAsync();
				}
			}
		}

		/// <summary>
		/// Overwrites RecordsInserted with the given value rather than adding to it, so callers
		/// pass the running total.
		/// </summary>
		public async Task UpdateJobStatus(int jobId, string status,int RecordsInserted)
		{
			using (var connection = new SqlConnection(_connectionString))
			{
				try
				{
					await connection.OpenAsync();
					using (var cmd = new SqlCommand("UPDATE " + ScanDataClassJobsTable + " SET RecordsInserted = @RecordsInserted,JobStatus = @Status WHERE JobId = @ID", connection))
					{
						cmd.Parameters.AddWithValue("@ID", jobId);
						cmd.Parameters.AddWithValue("@Status", status);
						cmd.Parameters.AddWithValue("@RecordsInserted", RecordsInserted);
						await cmd.ExecuteNonQueryAsync();
					}
				}
				catch (Exception ex)
				{
					_logger.LogError($"An error occurred while updating job status for job ID {jobId}. {ex.Message}");
				}
				finally
				{
					connection?.Close();
				}
			}
		}

		/// <summary>
		/// Loads the whole CSV into an in-memory DataTable, then sends it to the classification
		/// table in one bulk copy.
		/// </summary>
		public async Task<int> BulkInsertCsv(string filePath)
		{
			int recordsInserted = 0;
			try
			{
				using (var connection = new SqlConnection(_connectionString))
				{
					await connection.OpenAsync();
					using (var bulkCopy = new SqlBulkCopy(connection))
					{
						bulkCopy.DestinationTableName = ClassDataTable;
						using (var reader = new StreamReader(filePath))
						{
							// Without a header record, the first line is treated as data. Fields
							// are trimmed, and setting BadDataFound to null means malformed fields
							// raise no callback.
							var csvConfig = new CsvConfiguration(CultureInfo.InvariantCulture)
							{
								HasHeaderRecord = false,
								TrimOptions = TrimOptions.Trim,
								BadDataFound = null // Skip bad data
							};
							using (var csvReader = new CsvReader(reader, csvConfig))
							{
								// Create DataTable to hold the CSV data
								var dataTable = new System.Data.DataTable();
								dataTable.Columns.Add("JobId", typeof(int));
								dataTable.Columns.Add("FileName", typeof(string));
								dataTable.Columns.Add("ClassType", typeof(string));
								dataTable.Columns.Add("ClassName", typeof(string));
								dataTable.Columns.Add("Data", typeof(string));

								// Fields are read by position: job id, file name, class type,
								// class name, data. A line such as "7, report.docx ,PII,US
								// SSN,text" yields 7, "report.docx", "PII", "US SSN", "text" after
								// trimming. A first field that is not an integer throws, ending
								// the whole import.
								while (await csvReader.ReadAsync())
								{
									dataTable.Rows.Add(
										csvReader.GetField<int>(0),
										csvReader.GetField<string>(1),
										csvReader.GetField<string>(2),
										csvReader.GetField<string>(3),
										csvReader.GetField<string>(4)
									);
								}
								// Counted before the write, so the count reflects rows parsed; if
								// the write then fails, the catch resets it to 0.
								recordsInserted = dataTable.Rows.Count;
								// Mapping by name is needed because the destination table begins
								// with the identity column Id; with no mappings, SqlBulkCopy maps
								// by column position and JobId would be sent to Id.
								bulkCopy.ColumnMappings.Add("JobId", "JobId");
								bulkCopy.ColumnMappings.Add("FileName", "FileName");
								bulkCopy.ColumnMappings.Add("ClassType", "ClassType");
								bulkCopy.ColumnMappings.Add("ClassName", "ClassName");
								bulkCopy.ColumnMappings.Add("Data", "Data");

								await bulkCopy.WriteToServerAsync(dataTable);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure, whether opening the file, parsing a field or writing to the server,
				// returns 0.
				recordsInserted = 0;
				_logger.LogError("Error during bulk insert: " + ex.Message);
			}
			return recordsInserted;
		}
	}
}
