using BelroLio.Common;
using BelroLio.Data;
using BelroLio.UI;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelroLio.Tests
{
    /// <summary>
    /// Joins the program's parts through Program's own host builder, and drives its windows.
    /// </summary>
    static class App
    {
        // The stand-in that the test command starts; the shipped appsettings.json names port 1433, where nothing listens here.
        public const string StandIn = "Server=127.0.0.1,14330;Database=BelroLio;User Id=sa;Password=standin;Encrypt=False";
        // Where the program puts Jobs and the scanner share, worked out as it does (the test domain's BaseDirectory has no trailing separator).
        public static readonly string ProgramParent = Directory.GetParent(Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory).FullName).FullName;
        static readonly ConcurrentQueue<string> log = new ConcurrentQueue<string>();

        class Capture : ILogEventSink
        {
            public void Emit(LogEvent logEvent) => log.Enqueue(logEvent.RenderMessage());
        }

        static App()
        {
            Log.Logger = new LoggerConfiguration().MinimumLevel.Debug().WriteTo.Sink(new Capture()).CreateLogger();
        }

        /// <summary>
        /// Resolves T as Main does; a connection string or UseDRAVEVAN given replaces the shipped one.
        /// </summary>
        public static T Resolve<T>(string connectionString = null, int useDravevan = 0)
        {
            var builder = (IHostBuilder)typeof(MainForm).Assembly.GetType("BelroLio.UI.Program")
                .GetMethod("CreateHostBuilder", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            var services = builder.Build().Services;
            var config = services.GetRequiredService<IConfiguration>();
            if (connectionString != null) config["AppSettings:ConnectionString"] = connectionString;
            if (useDravevan != 0) config["AppSettings:UseDRAVEVAN"] = useDravevan.ToString();
            return services.CreateScope().ServiceProvider.GetRequiredService<T>();
        }

        /// <summary>
        /// A DatabaseService on the stand-in; its constructor waits for the tables and default patterns.
        /// </summary>
        public static DatabaseService Db() => Resolve<DatabaseService>(StandIn);

        public static Job NewJob(string name) => new Job { JobName = name, Server = "fs01", Path = @"\\fs01\data", FileInclusions = "*.txt", Patterns = "US SSN", PatternIds = "1", JobStatus = "Pending" };

        public static void ClearLog()
        {
            while (log.TryDequeue(out _)) { }
        }

        public static bool Logged(string text) => log.Any(m => m.Contains(text));

        public static void Until(Func<bool> done, int seconds = 40)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Waits for the task while the message loop runs, so that continuations posted to the window's thread go on.
        /// </summary>
        public static void Await(Task task)
        {
            Until(() => task.IsCompleted);
            task.GetAwaiter().GetResult();
        }

        public static T Await<T>(Task<T> task)
        {
            Await((Task)task);
            return task.Result;
        }

        /// <summary>
        /// Shows the main window and waits until its Load handler has filled both grids.
        /// </summary>
        public static MainForm Show(string connectionString = StandIn)
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            if (connectionString != null) Db();
            var form = Resolve<MainForm>(connectionString);
            form.Show();
            Until(() => Grid(form, "gridClassTypes").DataSource != null);
            return form;
        }

        public static T Find<T>(Control form, string name) where T : Control => (T)form.Controls.Find(name, true)[0];

        public static DataGridView Grid(Form form, string name) => Find<DataGridView>(form, name);

        public static List<Job> Jobs(Form form) => (List<Job>)Grid(form, "gridScanJobs").DataSource;

        public static List<ClassTypes> Patterns(Form form) => (List<ClassTypes>)Grid(form, "gridClassTypes").DataSource;

        public static void Select(DataGridView grid, Func<DataGridViewRow, bool> which)
        {
            grid.ClearSelection();
            foreach (var row in grid.Rows.Cast<DataGridViewRow>().Where(which)) row.Selected = true;
        }

        public static bool Fill(Form form, string box, string text)
        {
            Find<TextBox>(form, box).Text = text;
            return true;
        }

        public static bool Ok(Form form)
        {
            Click(form, "btnOK");
            return true;
        }

        /// <summary>
        /// Clicks the button from the message loop, so that a modal window it opens does not block the caller.
        /// </summary>
        public static void Click(Form form, string button)
        {
            var target = Find<Button>(form, button);
            form.BeginInvoke(new Action(() => typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { EventArgs.Empty })));
        }

        /// <summary>
        /// Clicks a button, then hands the topmost window to each step in turn until that step takes it.
        /// </summary>
        public static void Drive(Form form, string button, params Func<Form, bool>[] steps)
        {
            int next = 0;
            using var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                if (next < steps.Length && steps[next](Application.OpenForms.Cast<Form>().Last())) next++;
            };
            timer.Start();
            Click(form, button);
            Until(() => next == steps.Length);
        }

        /// <summary>
        /// A step that closes a message box (any window but the main one and the dialogs), checking its text.
        /// </summary>
        public static Func<Form, bool> CloseMessage(string text = "") => f =>
        {
            if (f is MainForm || f is JobForm || f is DataClassType) return false;
            var texts = f.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(x => x.FieldType == typeof(string)).Select(x => x.GetValue(f));
            Assert.Contains(texts, t => t is string s && s.Contains(text));
            f.BeginInvoke(new Action(f.Close));
            return true;
        };

        public static object Scalar(string sql, int id)
        {
            using var connection = new SqlConnection(StandIn);
            connection.Open();
            using var cmd = new SqlCommand(sql, connection);
            cmd.Parameters.AddWithValue("@ID", id);
            return cmd.ExecuteScalar();
        }
    }
}
