/*
 * Checks the DatabaseService calls a scanner uses: reading one job, updating a job, a pattern or a
 * job's status, and bulk-loading findings from CSV. Findings queries the findings table directly
 * to see what the load stored. The last test runs the example Scanner.exe as a separate process
 * and watches the job complete in MainForm.
 */
using BelroLio.Common;
using BelroLio.Data;
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;
using static BelroLio.Tests.App;

namespace BelroLio.Tests
{
    /// <summary>
    /// DatabaseService's calls that serve the scanner, against the SQL Server stand-in.
    /// </summary>
    public class ScannerTests
    {
        [Fact]
        public void GetJobById_ReturnsThatJob_OrNull()
        {
            var db = Db();
            int id = Await(db.InsertJob(NewJob("by id")));

            var job = Await(db.GetJobById(id));
            Assert.Equal((id, "by id", "fs01", @"\\fs01\data", "*.txt", "US SSN", "1", 0, "Pending"),
                (job.JobId, job.JobName, job.Server, job.Path, job.FileInclusions, job.Patterns, job.PatternIds, job.RecordsInserted, job.JobStatus));
            // An id with no row gives null rather than an exception.
            Assert.Null(Await(db.GetJobById(int.MaxValue)));
        }

        [Fact]
        public void UpdateJob_ChangesEveryField_AndThrowsWithNothingListening()
        {
            var db = Db();
            int id = Await(db.InsertJob(NewJob("before")));
            // An empty FileInclusions is written and read back as null, as the assertion below
            // shows.
            var changed = new Job { JobId = id, JobName = "after", Server = "fs09", Path = "/srv", FileInclusions = "", Patterns = "UK POSTCODE,Credit Card", PatternIds = "8,9", JobStatus = "Running" };

            Await(db.UpdateJob(changed));

            var job = Await(db.GetJobById(id));
            Assert.Equal(("after", "fs09", "/srv", null, "UK POSTCODE,Credit Card", "8,9", "Running"),
                (job.JobName, job.Server, job.Path, job.FileInclusions, job.Patterns, job.PatternIds, job.JobStatus));
            // Unlike InsertJob, UpdateJob lets the SqlException out when nothing is listening.
            Assert.Throws<SqlException>(() => Await(Resolve<DatabaseService>().UpdateJob(changed)));
        }

        [Fact]
        public void UpdatePattern_ChangesThatPattern_AndAnUnknownIdNothing()
        {
            var db = Db();
            Await(db.InsertPattern(new ClassTypes { ClassName = "EMAIL", ClassType = "PII", Pattern = @"\S+@\S+" }));
            // Relies on the newly inserted pattern coming last in GetPatterns order.
            var pattern = Await(db.GetPatterns()).Last();

            Await(db.UpdatePattern(new ClassTypes { Id = pattern.Id, ClassName = "E-MAIL", ClassType = "Sensitive", Pattern = @"\b\S+@\S+\b" }));
            var before = Await(db.GetPatterns()).Select(p => (p.Id, p.ClassName, p.ClassType, p.Pattern)).ToList();
            // Id -1 matches no row, so the call changes nothing and raises no error.
            Await(db.UpdatePattern(new ClassTypes { Id = -1, ClassName = "none", ClassType = "PII", Pattern = "x" }));

            Assert.Contains((pattern.Id, "E-MAIL", "Sensitive", @"\b\S+@\S+\b"), before);
            Assert.Equal(before, Await(db.GetPatterns()).Select(p => (p.Id, p.ClassName, p.ClassType, p.Pattern)));
        }

        [Fact]
        public void UpdateJobStatus_WritesStatusAndCount_AndTheGridShowsThem()
        {
            var db = Db();
            int id = Await(db.InsertJob(NewJob("counted")));

            Await(db.UpdateJobStatus(id, "Completed", 7));

            using var form = Show();
            var job = Jobs(form).Single(j => j.JobId == id);
            Assert.Equal(("Completed", 7), (job.JobStatus, job.RecordsInserted));
        }

        [Fact]
        public void BulkInsertCsv_LoadsEachFieldWhereItBelongs_AndDeleteJobRemovesThem()
        {
            var db = Db();
            int id = Await(db.InsertJob(NewJob("scanned")));
            var csv = Path.GetTempFileName();
            // The second row quotes fields holding commas; the load must keep "b, c.txt" and "4111
            // 1111, 1111 1111" whole without quotes.
            File.WriteAllText(csv, $"{id},a.txt,PII,US SSN,123-45-6789\n{id},\"b, c.txt\",Sensitive,Credit Card,\"4111 1111, 1111 1111\"\n{id},d.txt,PII,UK POSTCODE,SW1A 1AA\n");

            Assert.Equal(3, Await(db.BulkInsertCsv(csv)));
            // Rows come back in insert order, each as FileName|ClassType|ClassName|Data.
            Assert.Equal(new[] { "a.txt|PII|US SSN|123-45-6789", "b, c.txt|Sensitive|Credit Card|4111 1111, 1111 1111", "d.txt|PII|UK POSTCODE|SW1A 1AA" }, Findings(id));

            File.WriteAllText(csv, "x,a.txt,PII,US SSN,1\n");
            // A JobId of "x" is not a number, so nothing is loaded and the count is 0.
            Assert.Equal(0, Await(db.BulkInsertCsv(csv)));

            Await(db.DeleteJob(id));
            Until(() => Findings(id).Length == 0);
        }

        /// <summary>
        /// Opens its own connection to StandIn and returns the four text columns of each finding
        /// for the job, joined with "|".
        /// </summary>
        static string[] Findings(int jobId)
        {
            using var connection = new SqlConnection(StandIn);
            connection.Open();
            using var cmd = new SqlCommand("SELECT FileName, ClassType, ClassName, Data FROM LTADataClassificationData WHERE JobId = @ID", connection);
            cmd.Parameters.AddWithValue("@ID", jobId);
            using var reader = cmd.ExecuteReader();
            var rows = new System.Collections.Generic.List<string>();
            while (reader.Read()) rows.Add(string.Join("|", Enumerable.Range(0, 4).Select(reader.GetString)));
            return rows.ToArray();
        }

        [Fact]
        public void Example_CompletesTheJobWithTheCountOfItsFindings()
        {
            int id = Await(Db().InsertJob(NewJob("example")));
            var csv = Path.GetTempFileName();
            File.WriteAllText(csv, $"{id},a.txt,PII,US SSN,123-45-6789\n{id},b.txt,PII,US SSN,987-65-4321\n");
            using var form = Show();

            // Runs the example scanner under mono with the job id and CSV path as arguments, from
            // its build folder four levels above the test binaries.
            var run = new ProcessStartInfo("mono", $"Scanner.exe {id} {csv}")
            {
                WorkingDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../examples/Scanner/bin/Debug/net48"),
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            // Hands StandIn to the scanner through the environment.
            run.EnvironmentVariables["AppSettings__ConnectionString"] = StandIn;
            using var scanner = Process.Start(run);
            // Reads all output before waiting, so a full output pipe cannot block the child while
            // the test waits for it.
            var output = scanner.StandardOutput.ReadToEnd();
            scanner.WaitForExit();

            // Two CSV rows give 2 records and the status Completed.
            Assert.Contains($"Job {id} example: Completed, 2 records", output);
            // The form loaded before the scan, so only a refresh shows the new status and count.
            Click(form, "btn_Refresh");
            Until(() => Jobs(form).Any(j => j.JobId == id && j.JobStatus == "Completed" && j.RecordsInserted == 2));
        }
    }
}
