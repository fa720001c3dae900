/*
 * Starts the Windows Forms app: it sets up a daily rolling Serilog file log in a Logs folder near
 * the executable, then builds a generic host that provides configuration and the main form. Main
 * takes MainForm from a DI scope and runs it. Any exception escaping host building or the message
 * loop is logged as fatal, and the log is flushed on exit.
 */
using BelroLio.Common;
using BelroLio.Data;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Serilog;

namespace BelroLio.UI;

static class Program
{
    [STAThread]
    static void Main()
    {
        // BaseDirectory usually ends with a separator, so the first GetParent only strips it and
        // Logs lands one level above the executable's folder.
        var logFolder = Path.Combine(Directory.GetParent(Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory).FullName).FullName, "Logs");
        if (!Directory.Exists(logFolder))
        {
            Directory.CreateDirectory(logFolder);
        }

        // With a daily interval, Serilog inserts the date before ".log", so each day gets its own
        // file; only seven files are kept.
        Log.Logger = new LoggerConfiguration()
            .MinimumLevel.Debug()
            .WriteTo.File(Path.Combine(logFolder, "ui-log-.log"),
                rollingInterval: RollingInterval.Day,
                outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss} [{Level}] {Message}{NewLine}{Exception}",
                fileSizeLimitBytes: 1_073_741_824, // 1 GB per file
                retainedFileCountLimit: 7)
            .CreateLogger();

        ApplicationConfiguration.Initialize(); // visual styles and text rendering
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);

        try
        {
            Log.Information("Starting Win application");
            // The host is built but never started. Disposing the scope after Run returns keeps the
            // scoped MainForm alive for the whole session.
            using var scope = CreateHostBuilder().Build().Services.CreateScope();            
            var mainForm = scope.ServiceProvider.GetRequiredService<MainForm>();
            Application.Run(mainForm);
        }
        catch (Exception ex)
        {
            Log.Fatal(ex, "Application terminated unexpectedly");
        }
        finally
        {
            Log.CloseAndFlush();
        }
    }

    private static IHostBuilder CreateHostBuilder()
    {
        return Host.CreateDefaultBuilder()
            .UseSerilog()
            .ConfigureAppConfiguration((context, config) =>
            {
                var exeDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var jsonPath = Path.Combine(exeDir, "appsettings.json");
                config.SetBasePath(exeDir);
                config.AddJsonFile("appsettings.json", optional: false, reloadOnChange: true);
                // This lambda runs during Build(), inside Main's try, so the exception ends up in
                // the fatal log.
                if (!File.Exists(jsonPath))
                {
                    throw new FileNotFoundException($"appsettings.json not found at: {jsonPath}. Ensure the file is in the project root and set to 'Copy if newer' in properties.");
                }
            })
            .ConfigureServices((context, services) =>
            {
                services.AddScoped<MainForm>();
                services.AddScoped<DatabaseService>();

                // Binds the "AppSettings" section so that AppSettings can be injected through
                // IOptions.
                services.Configure<AppSettings>(context.Configuration.GetSection("AppSettings"));
            });
    }
}
