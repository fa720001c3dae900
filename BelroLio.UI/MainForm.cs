/*
 * Main window for managing scan jobs and data class types, both read from and written to the
 * database through the injected service. The constructor prepares the Jobs and scanner share
 * folders beside the application directory, then the Load event fills both grids. Add, delete and
 * duplicate handlers change the database and then reload the grid they affect. Adding or
 * duplicating a job also writes a trigger file named after the new job id into the Jobs folder.
 */
using BelroLio.Common;
using BelroLio.Data;
using System.Diagnostics;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Extensions.Logging;

namespace BelroLio.UI
{
    public partial class MainForm : Form
    {
        private readonly DatabaseService _dbService;
        private readonly AppSettings _settings;
        private readonly ILogger<MainForm> _logger;

        /// <summary>
        /// Paths are filled in by SetupFolders in the constructor and read later by the job add and
        /// duplicate handlers.
        /// </summary>
        private Folders _folders = new Folders();

        public MainForm(DatabaseService dbService, Microsoft.Extensions.Options.IOptions<AppSettings> settings, ILogger<MainForm> logger)
        {
            _dbService = dbService;
            _settings = settings.Value;
            _logger = logger;

            // The controls must exist before anything touches the grids, and _logger is already
            // assigned because SetupFolders logs.
            InitializeComponent();
            SetupFolders();

            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;

            // Loading runs on Load rather than in the constructor, so the grids are bound once the
            // form is shown.
            Load += async (s, e) => await LoadData();
        }

        private async Task LoadData()
        {
            // Jobs are loaded first and class types second, one after the other.
            await LoadJobs();
            await LoadClassTypes();
        }

        /// <summary>
        /// Manually loads the jobs infomation into grid
        /// </summary>
        private async Task LoadJobs()
        {
            // Binding auto-generates one column per property of the returned items, so each name
            // indexed below must match a property exactly, or the lookup returns null and the line
            // throws.
            var jobs = await _dbService.GetJobs();           

            //Set job display
            gridScanJobs.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            // Auto-sizing is switched off first so the fixed widths set below are not recalculated
            // by the designer's DisplayedCells mode.
            gridScanJobs.DataSource = jobs;
            // The hidden JobId cell still holds the value that the delete handler reads.
            gridScanJobs.Columns["JobId"].Visible = false;
            gridScanJobs.Columns["JobName"].HeaderText = "Job Name";
            gridScanJobs.Columns["JobName"].Width = 75;
            gridScanJobs.Columns["Server"].HeaderText = "Server";
            gridScanJobs.Columns["Server"].Width = 105;
            gridScanJobs.Columns["Path"].HeaderText = "Path";
            gridScanJobs.Columns["Path"].Width = 150;
            gridScanJobs.Columns["FileInclusions"].HeaderText = "File Inclusions";
            gridScanJobs.Columns["FileInclusions"].Width = 150;
            gridScanJobs.Columns["Patterns"].HeaderText = "Scan for";
            gridScanJobs.Columns["Patterns"].Width = 110;
            // Hidden, but the duplicate handler still copies this cell into the new job.
            gridScanJobs.Columns["PatternIds"].Visible = false;
            gridScanJobs.Columns["RecordsInserted"].HeaderText = "Records";
            gridScanJobs.Columns["RecordsInserted"].Width = 75;
            gridScanJobs.Columns["JobStatus"].HeaderText = "Job Status";
            gridScanJobs.Columns["JobStatus"].Width = 100;
        }

        /// <summary>
        /// Manually loads the class type infomation into grid
        /// </summary>
        private async Task LoadClassTypes()
        {
            var classTypes = await _dbService.GetPatterns();

            //Set class type display
            gridClassTypes.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            gridClassTypes.DataSource = classTypes;
            // The hidden Id cell supplies the key that deleteClassType_Click passes to
            // DeletePattern.
            gridClassTypes.Columns["Id"].Visible = false;
            gridClassTypes.Columns["ClassName"].HeaderText = "Class Name";
            gridClassTypes.Columns["ClassName"].Width = 250;
            gridClassTypes.Columns["ClassType"].HeaderText = "Class Type";
            gridClassTypes.Columns["ClassType"].Width = 110;
            gridClassTypes.Columns["Pattern"].HeaderText = "RegEx Search Expression";
            gridClassTypes.Columns["Pattern"].Width = 410;

        }

        /// <summary>
        /// Initializes and sets up all required folders
        /// </summary>
        private void SetupFolders()
        {
            //UI is setup as subfolder of working directory so we must go up 1 directory
            //then go up again to create Jobs and Share Folder
            var parentFolder = Directory.GetParent(Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory).FullName).FullName;
            // With a base directory such as C:\App\UI\, the first GetParent drops only the
            // trailing separator, giving C:\App\UI, and the second gives C:\App, so this folder is
            // C:\App\Jobs.
            _folders.JobsFolder = Path.Combine(parentFolder, "Jobs");
            if (!Directory.Exists(_folders.JobsFolder))
            {
                try
                {
                    Directory.CreateDirectory(_folders.JobsFolder);
                }
                catch (Exception ex)
                {
                    // A failure is only reported, and startup continues with JobsFolder still set
                    // to the uncreated path.
                    MessageBox.Show("Unable to create Jobs folder: " + ex.Message);
                }
            }

            //Create folder for scanner files            
            var folderName = Environment.MachineName + "_scanner";
            // On a machine named HOST1 this folder is HOST1_scanner, and that name is also used as
            // the share name.
            _folders.ShareFolder = Path.Combine(parentFolder, folderName);
            if (!Directory.Exists(_folders.ShareFolder))
            {
                // This call has no try block, so an error here propagates out of the constructor.
                Directory.CreateDirectory(_folders.ShareFolder);
                _logger.LogInformation("Created scanner folder: " + _folders.ShareFolder);
                // Sharing happens only when the folder is created in this run; an existing folder
                // is left as it is.
                ShareFolder(_folders.ShareFolder, folderName);
            }
        }

        /// <summary>
        /// Shares folder with everyone read permissions
        /// </summary>
        private void ShareFolder(string folderPath, string shareName)
        {
            // This builds a net share command that exposes the folder under the given name with
            // read access for everyone.
            string arguments = $"share {shareName}=\"{folderPath}\" /GRANT:everyone,READ";

            using Process process = new Process();
            process.StartInfo = new ProcessStartInfo
            {
                FileName = "net",
                Arguments = arguments,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            // Only standard output is redirected, and the exit code is not examined, so the result
            // is judged only from the logged text.
            process.Start();
            // Output is read to the end before WaitForExit, which avoids the child blocking on a
            // full output pipe while this method waits for it.
            string result = process.StandardOutput.ReadToEnd();
            process.WaitForExit();

            // Log the output
            _logger.LogInformation($"Shared folder '{shareName}': {result}");
        }

        /// <summary>
        /// The designer wires this to Load, but it does nothing; the data is loaded by the handler
        /// added in the constructor.
        /// </summary>
        private void MainForm_Load_1(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Adds a new data type definition through GUI
        /// </summary>
        private async void addClassType_Click(object sender, EventArgs e)
        {
            using var form = new DataClassType();
            form.StartPosition = FormStartPosition.CenterParent;

            // If the dialog is cancelled, nothing is inserted and the grid is not reloaded.
            if (form.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // The class type grid is reloaded only after the insert succeeds; any failure
                    // is shown in a message box.
                    await _dbService.InsertPattern(form.SelectedClassType);
                    await LoadClassTypes();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error adding pattern: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Deletes a data class type
        /// </summary>
        private async void deleteClassType_Click(object sender, EventArgs e)
        {
            if (gridClassTypes.SelectedRows.Count > 0)
            {
                // Only the first selected row is used, and nothing happens when no row is
                // selected.
                int patternId = (int)gridClassTypes.SelectedRows[0].Cells["Id"].Value;
                await _dbService.DeletePattern(patternId);
                await LoadClassTypes();
            }
        }

        /// <summary>
        /// Launches the Add Job GUI and inserts a job into the database
        /// </summary>
        private async void btn_AddJob_Click(object sender, EventArgs e)
        {
            // JobForm receives the share folder path along with the database service.
            using var form = new JobForm(_dbService, _folders.ShareFolder);
            form.StartPosition = FormStartPosition.CenterParent;

            if (form.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // The trigger file is written after the insert because its name and content
                    // need the new job id; for id 42 the file is job_42.trigger and contains 42.
                    int jobId = await _dbService.InsertJob(form.JobClass);

                    string triggerFile = Path.Combine(_folders.JobsFolder, $"job_{jobId}.trigger");
                    // FileMode.Create overwrites an existing trigger of the same name, and
                    // FileShare.None keeps other processes from opening it while it is written.
                    using (var stream = new FileStream(triggerFile, FileMode.Create, FileAccess.Write, FileShare.None))
                    using (var writer = new StreamWriter(stream))
                    {
                        await writer.WriteAsync(jobId.ToString());
                    }
                    await LoadJobs();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error adding job: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Deletes the job selected and reloads grid
        /// </summary>
        private async void btn_DeleteJob_Click(object sender, EventArgs e)
        {
            if (gridScanJobs.SelectedRows.Count > 0)
            {
                // The id comes from the hidden JobId cell of the first selected row.
                int jobId = (int)gridScanJobs.SelectedRows[0].Cells["JobId"].Value;
                await _dbService.DeleteJob(jobId);
                await LoadJobs();
            }
        }

        /// <summary>
        /// Refreshes Jobs grid
        /// </summary>
        private async void btn_Refresh_Click(object sender, EventArgs e)
        {
            // Only the jobs grid is reloaded; class types are left unchanged.
            await LoadJobs();
        }

        private async void btnDuplicate_Click(object sender, EventArgs e)
        {
            if (gridScanJobs.SelectedRows.Count > 0)
            {
                try
                {
                    // Get selected job data
                    var selectedRow = gridScanJobs.SelectedRows[0];
                    // The copy is built from the grid cells, not reloaded from the database; an
                    // empty File Inclusions cell is copied as null.
                    var newJob = new Job
                    {
                        JobName = selectedRow.Cells["JobName"].Value.ToString() + "_copy",
                        Server = selectedRow.Cells["Server"].Value.ToString(),
                        Path = selectedRow.Cells["Path"].Value.ToString(),
                        FileInclusions = selectedRow.Cells["FileInclusions"].Value?.ToString(),
                        Patterns = selectedRow.Cells["Patterns"].Value.ToString(),
                        PatternIds = selectedRow.Cells["PatternIds"].Value.ToString(),
                        JobStatus = "Pending", // Reset status
                        RecordsInserted = 0 // Reset count
                    };

                    // Insert new job
                    int newJobId = await _dbService.InsertJob(newJob);

                    // Create trigger file
                    string triggerFile = Path.Combine(_folders.JobsFolder, $"job_{newJobId}.trigger");
                    // This writer uses default sharing, unlike the FileShare.None stream in
                    // btn_AddJob_Click, and it overwrites any existing file of the same name.
                    using (var writer = new StreamWriter(triggerFile))
                    {
                        await writer.WriteAsync(newJobId.ToString());
                    }

                    // Reload grid
                    await LoadJobs();
                }
                catch (Exception ex)
                {
                    // This also reports a NullReferenceException from an empty JobName, Server,
                    // Path, Patterns or PatternIds cell, since those values are converted with
                    // ToString without a null check.
                    MessageBox.Show("Error duplicating job: " + ex.Message, "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                // Reached only when no row is selected; no job is inserted.
                MessageBox.Show("Please select a job to duplicate.");
            }
        }
    }
}
