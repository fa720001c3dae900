/*
 * Covers what happens when the app starts: the main window's title and tabs, load errors logged
 * when no database is set, the scanner folders created and shared on a first start only, and add
 * dialogs refusing OK with a field empty. It also checks that useDravevan 1 reads nothing when the
 * config file is missing and that pattern objects display their names.
 */
using BelroLio.Common;
using BelroLio.Data;
using BelroLio.UI;
using LormeDex.Common;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static BelroLio.Tests.App;

namespace BelroLio.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_OpensMainWindow_AndWithNoDatabaseLogsTheLoadErrors()
        {
            ClearLog();
            // A null connection string makes both loads fail; the errors are logged and both grids
            // stay empty.
            using var form = Show(connectionString: null);

            Assert.Contains("Sensitive Data Scanner", form.Text);
            Assert.Equal(new[] { "Scan Jobs", "Data Class Types" }, Find<TabControl>(form, "ClassTypes").TabPages.Cast<TabPage>().Select(p => p.Text));
            Assert.Empty(Jobs(form));
            Assert.Empty(Patterns(form));
            Assert.True(Logged("An error occurred while retrieving jobs"));
            Assert.True(Logged("An error occurred while retrieving patterns"));
        }

        [Fact]
        public void FirstStart_CreatesAndSharesTheFolders_SecondLeavesThemBe()
        {
            // The share folder is named after the machine plus "_scanner"; deleting it first makes
            // the next start a first start.
            var share = Path.Combine(ProgramParent, Environment.MachineName + "_scanner");
            if (Directory.Exists(share)) Directory.Delete(share, true);
            ClearLog();

            // Creating and disposing MainForm is enough to create the Jobs folder and the share.
            Resolve<MainForm>(StandIn).Dispose();
            Assert.True(Directory.Exists(Path.Combine(ProgramParent, "Jobs")));
            Assert.True(Directory.Exists(share));
            Assert.True(Logged($"Shared folder '{Environment.MachineName}_scanner': {Environment.MachineName}_scanner shares {share} read-only"));

            ClearLog();
            Resolve<MainForm>(StandIn).Dispose();
            // The folder now exists, so the second start must not create it again.
            Assert.False(Logged("Created scanner folder"));
        }

        [Fact]
        public void Dialogs_OpenFromTheirAddButtons_AndRefuseOkWithAnEmptyField()
        {
            using var form = Show();
            // Clicks Cancel on either dialog, returning false for any other form.
            Func<Form, bool> cancel = f =>
            {
                if (!(f is JobForm || f is DataClassType)) return false;
                Click(f, "btnCancel");
                return true;
            };

            // Only the class name is filled; OK is refused with a message about the class name,
            // which is closed before the dialog is cancelled.
            Drive(form, "addClassType",
                f => f is DataClassType d && Fill(d, "txtClassName", "IBAN") && Ok(d),
                CloseMessage("class name"),
                cancel);
            // Name, server and path are filled but no pattern is checked, so OK is refused with a
            // message to check one.
            Drive(form, "btn_AddJob",
                f => f is JobForm j && Find<CheckedListBox>(j, "clbPatterns").Items.Count > 0 && Fill(j, "txtJobName", "x") && Fill(j, "txtServer", "s") && Fill(j, "txtPath", "p") && Ok(j),
                CloseMessage("check at least one pattern"),
                cancel);
            // Both dialogs were cancelled, so nothing was saved.
            Assert.DoesNotContain(Patterns(form), p => p.ClassName == "IBAN");
        }

        [Fact]
        public void UseDravevan1_WithNoConfigFile_LogsItAndReadsNothing()
        {
            File.Delete(Path.Combine(Directory.GetParent(ProgramParent).FullName, "Config", "DBConfig.cfg"));
            ClearLog();
            // StandIn is passed, yet with useDravevan 1 the connection comes only from the absent
            // file, so both reads return empty lists.
            var db = Resolve<DatabaseService>(StandIn, useDravevan: 1);

            Assert.True(Logged("database config is missing"));
            Assert.Empty(Await(db.GetJobs()));
            Assert.Empty(Await(db.GetPatterns()));
        }

        [Fact]
        public void Patterns_ShowTheirNames()
        {
            // ToString returns the name alone, which is how CheckedListBox items read "US SSN".
            Assert.Equal("US SSN", new PIIPattern { PIITypes = "US SSN", PIIRegExExpressions = @"\d{9}" }.ToString());
            Assert.Equal("UK POSTCODE", new ClassTypes { ClassName = "UK POSTCODE", ClassType = "PII" }.ToString());
        }
    }
}
