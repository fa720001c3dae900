/*
 * Drives the scan-jobs and data-class-types tabs of MainForm end to end, checking every change
 * both in the grids and through DatabaseService against StandIn. Each test makes its own rows,
 * opens the form with Show, and acts through named controls. Dialogs are handled by callbacks
 * given to Drive, and Until polls for results that arrive asynchronously. Jobs and Patterns read
 * back the rows bound to the two grids.
 */
using BelroLio.Common;
using BelroLio.UI;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static BelroLio.Tests.App;

namespace BelroLio.Tests
{
    /// <summary>
    /// The jobs of both tabs, through MainForm and the real DatabaseService against the SQL Server stand-in.
    /// </summary>
    public class ScanJobTests
    {
        /// <summary>
        /// Expected class names after seeding, in GetPatterns order; index 0 is "US SSN" and index
        /// 8 is "Credit Card", which AddJob relies on below.
        /// </summary>
        static readonly string[] DefaultPatterns = { "US SSN", "US SSN STRICT", "US PASSPORT", "UK PASSPORT", "UK NI NUMBER", "UK DRIVING LICENSE", "UK NHS NUMBER", "UK POSTCODE", "Credit Card", "UK_NI_STRICT", "UK_NHS_STRICT", "UK DRIVING LICENSE STRICT", "Credit Card STRICT" };

        [Fact]
        public void Start_SeedsTheDefaultPatternsOnlyWhenThereAreNone()
        {
            var db = Db();
            // Deletes every pattern so the next starts see an empty table.
            foreach (var pattern in Await(db.GetPatterns())) Await(db.DeletePattern(pattern.Id));

            Db(); // a start with no patterns left
            Db(); // and one more

            // Two starts on an empty table must yield the 13 defaults exactly once, in this order;
            // seeding twice would give 26 rows and fail the sequence check.
            var patterns = Await(db.GetPatterns());
            Assert.Equal(DefaultPatterns, patterns.Select(p => p.ClassName));
            // Index 1 is "US SSN STRICT"; the \1 backreference makes the second separator repeat
            // the first, so "123-45-6789" matches but "123-45 6789" does not.
            Assert.Equal(@"\b\d{3}([ -])\d{2}\1\d{4}\b", patterns[1].Pattern);
        }

        [Fact]
        public void ScanJobsTab_ListsTheJobsWithTheirHeaders()
        {
            int id = Await(Db().InsertJob(NewJob("listed")));
            using var form = Show();
            var grid = Grid(form, "gridScanJobs");

            Assert.Contains(Jobs(form), j => j.JobId == id && j.JobName == "listed" && j.FileInclusions == "*.txt");
            // The id columns stay bound for code such as Delete and Duplicate but hidden from the
            // user.
            Assert.False(grid.Columns["JobId"].Visible);
            Assert.False(grid.Columns["PatternIds"].Visible);
            Assert.Equal(new[] { "Job Name", "Server", "Path", "File Inclusions", "Scan for", "Records", "Job Status" },
                grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).Select(c => c.HeaderText));
        }

        [Fact]
        public void AddJob_InsertsTheCheckedPatterns_AndWritesItsTrigger()
        {
            using var form = Show();
            Drive(form, "btn_AddJob", f =>
            {
                // Returns false for any other form, or until the pattern list has filled to all 13
                // defaults, so checks never run on a half-loaded list.
                if (!(f is JobForm dialog) || Find<CheckedListBox>(dialog, "clbPatterns").Items.Count < 13) return false;
                var list = Find<CheckedListBox>(dialog, "clbPatterns");
                Assert.Equal("US SSN", list.GetItemText(list.Items[0]));
                // Index 8 is checked before index 0, yet the stored names and ids below come out
                // in list order, "US SSN" then "Credit Card".
                list.SetItemChecked(8, true);
                list.SetItemChecked(0, true);
                Fill(dialog, "txtJobName", "added");
                Fill(dialog, "txtServer", "fs02");
                Fill(dialog, "txtPath", @"D:\Shares");
                return Ok(dialog);
            });
            Until(() => Jobs(form).Any(j => j.JobName == "added"));

            var job = Jobs(form).Single(j => j.JobName == "added");
            var patterns = Await(Db().GetPatterns());
            Assert.Equal("US SSN,Credit Card", job.Patterns);
            Assert.Equal($"{patterns[0].Id},{patterns[8].Id}", job.PatternIds);
            // File inclusions were left empty in the dialog and read back as null; a new job
            // starts as "Pending".
            Assert.Equal(("fs02", @"D:\Shares", null, "Pending"), (job.Server, job.Path, job.FileInclusions, job.JobStatus));
            // Saving a job writes Jobs/job_{id}.trigger under ProgramParent containing just the id
            // as text.
            Assert.Equal(job.JobId.ToString(), File.ReadAllText(Path.Combine(ProgramParent, "Jobs", $"job_{job.JobId}.trigger")));
        }

        [Fact]
        public void Delete_RemovesTheSelectedJobAndItsFindings()
        {
            var db = Db();
            int id = Await(db.InsertJob(NewJob("doomed")));
            var csv = Path.GetTempFileName();
            // CSV columns are JobId, FileName, ClassType, ClassName, Data; one row ties a finding
            // to this job.
            File.WriteAllText(csv, $"{id},a.txt,PII,US SSN,123-45-6789\n");
            Assert.Equal(1, Await(db.BulkInsertCsv(csv)));
            using var form = Show();

            Select(Grid(form, "gridScanJobs"), r => (int)r.Cells["JobId"].Value == id);
            Click(form, "btn_DeleteJob");

            Until(() => Jobs(form).All(j => j.JobId != id));
            // Findings are removed along with the job, checked separately because they may go
            // after the grid refreshes.
            Until(() => (int)Scalar("SELECT COUNT(*) FROM LTADataClassificationData WHERE JobId = @ID", id) == 0);
        }

        [Fact]
        public void DuplicateJob_CopiesTheSelectedJob_OrAsksForOne()
        {
            var original = NewJob("nightly");
            original.JobStatus = "Completed";
            int id = Await(Db().InsertJob(original));
            // Marks the original Completed with 12 records so the copy can be shown to reset both.
            Await(Db().UpdateJobStatus(id, "Completed", 12));
            var bare = NewJob("bare");
            bare.FileInclusions = null;
            int bareId = Await(Db().InsertJob(bare));
            using var form = Show();
            var grid = Grid(form, "gridScanJobs");

            grid.ClearSelection();
            // With no row selected the button only shows this message, which the callback closes.
            Drive(form, "btnDuplicate", CloseMessage("Please select a job to duplicate."));
            Select(grid, r => (int)r.Cells["JobId"].Value == id);
            Click(form, "btnDuplicate");

            Until(() => Jobs(form).Any(j => j.JobName == "nightly_copy"));
            var copy = Jobs(form).Single(j => j.JobName == "nightly_copy");
            // The copy keeps server, inclusions and patterns but is "Pending" with 0 records,
            // named with a "_copy" suffix.
            Assert.Equal(("fs01", "*.txt", "US SSN", "1", "Pending", 0), (copy.Server, copy.FileInclusions, copy.Patterns, copy.PatternIds, copy.JobStatus, copy.RecordsInserted));
            Assert.Equal(copy.JobId.ToString(), File.ReadAllText(Path.Combine(ProgramParent, "Jobs", $"job_{copy.JobId}.trigger")));

            Select(grid, r => (int)r.Cells["JobId"].Value == bareId);
            // Closes any message the duplicate raises and ends once "bare_copy" is listed.
            Drive(form, "btnDuplicate", f => Jobs(form).Any(j => j.JobName == "bare_copy") || CloseMessage()(f));
            // A null FileInclusions is copied as null rather than turned into text.
            Assert.Contains(Jobs(form), j => j.JobName == "bare_copy" && j.FileInclusions == null);
        }

        [Fact]
        public void Refresh_ShowsAJobInsertedMeanwhile()
        {
            using var form = Show();
            // Inserted after the form loaded, so only the refresh can make it appear.
            int id = Await(Db().InsertJob(NewJob("meanwhile")));

            Click(form, "btn_Refresh");

            Until(() => Jobs(form).Any(j => j.JobId == id));
        }

        [Fact]
        public void DataClassTypesTab_ListsAddsAndDeletesPatterns()
        {
            using var form = Show();
            // The tab lists the same patterns in the same order as the database.
            Assert.Equal(Await(Db().GetPatterns()).Select(p => p.ClassName), Patterns(form).Select(p => p.ClassName));

            Drive(form, "addClassType", f =>
            {
                if (!(f is DataClassType dialog)) return false;
                Fill(dialog, "txtClassName", "IBAN");
                Find<ComboBox>(dialog, "cmbClassType").SelectedItem = "Sensitive";
                Fill(dialog, "txtPattern", @"\bGB\d{2}[A-Z]{4}\d{14}\b");
                return Ok(dialog);
            });
            Until(() => Patterns(form).Any(p => p.ClassName == "IBAN"));
            var added = Patterns(form).Single(p => p.ClassName == "IBAN");
            Assert.Equal(("Sensitive", @"\bGB\d{2}[A-Z]{4}\d{14}\b"), (added.ClassType, added.Pattern));

            Select(Grid(form, "gridClassTypes"), r => (int)r.Cells["Id"].Value == added.Id);
            Click(form, "deleteClassType");
            Until(() => Patterns(form).All(p => p.Id != added.Id));
        }

        [Fact]
        public void UseDravevan1_ConnectsThroughTheConfigFile()
        {
            // Config sits beside ProgramParent, in its parent directory; DBConfig.cfg holds the
            // connection string on its first line.
            var config = Path.Combine(Directory.GetParent(ProgramParent).FullName, "Config");
            Directory.CreateDirectory(config);
            File.WriteAllText(Path.Combine(config, "DBConfig.cfg"), StandIn + "\n");
            ClearLog();
            try
            {
                // No connection string is passed, so with useDravevan 1 the connection can only
                // come from the config file.
                var db = Resolve<BelroLio.Data.DatabaseService>(null, useDravevan: 1);
                Until(() => Logged("Successfully connected to database"));
                Assert.NotEmpty(Await(db.GetPatterns()));
            }
            finally
            {
                // Removes the folder even on failure so later tests do not pick up the file.
                Directory.Delete(config, true);
            }
        }

        [Fact]
        public void InsertJob_WithNothingListening_ReturnsMinusOneAndLogsWhy()
        {
            ClearLog();
            // With no connection string, InsertJob catches the failure, logs it and returns -1
            // instead of throwing.
            Assert.Equal(-1, Await(Resolve<BelroLio.Data.DatabaseService>().InsertJob(NewJob("lost"))));
            Assert.True(Logged("An error occurred while inserting job into the database."));
        }
    }
}
