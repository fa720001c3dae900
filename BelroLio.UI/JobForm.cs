using BelroLio.Common;
using BelroLio.Data;
using System;
using System.Linq;
using System.Windows.Forms;

namespace BelroLio.UI
{
    public partial class JobForm : Form
    {
        private readonly DatabaseService _dbService;

        /// <summary>
        /// The job entered, set only when the dialog closes with OK.
        /// </summary>
        public Job JobClass { get; private set; }

        public JobForm(DatabaseService dbService, string shareFolder)
        {
            _dbService = dbService;

            InitializeComponent();
            // Shown for reference only: the scanner reads its files from this share.
            txtShareFolder.Text = shareFolder;
        }

        private async void JobForm_Load(object sender, EventArgs e)
        {
            foreach (var pattern in await _dbService.GetPatterns())
            {
                clbPatterns.Items.Add(pattern);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            var patterns = clbPatterns.CheckedItems.Cast<ClassTypes>().ToList();
            if (string.IsNullOrWhiteSpace(txtJobName.Text) || string.IsNullOrWhiteSpace(txtServer.Text) || string.IsNullOrWhiteSpace(txtPath.Text) || patterns.Count == 0)
            {
                MessageBox.Show("Please enter a job name, server and path, and check at least one pattern to scan for.");
                return;
            }

            // Patterns and PatternIds are built from the same list, so they stay in matching order.
            JobClass = new Job
            {
                JobName = txtJobName.Text.Trim(),
                Server = txtServer.Text.Trim(),
                Path = txtPath.Text.Trim(),
                FileInclusions = string.IsNullOrWhiteSpace(txtFileInclusions.Text) ? null : txtFileInclusions.Text.Trim(),
                Patterns = string.Join(",", patterns.Select(p => p.ClassName)),
                PatternIds = string.Join(",", patterns.Select(p => p.Id)),
                JobStatus = "Pending"
            };
            DialogResult = DialogResult.OK;
        }
    }
}
