// The scanner's part, through DatabaseService: mono Scanner.exe JOB_ID FINDINGS.csv
// Reads the job, marks it Running, loads the findings CSV, marks it Completed with their count and
// prints the job as it reads back. Settings come from appsettings.json, as for BelroLio.UI; an
// environment variable such as AppSettings__ConnectionString overrides one.
using BelroLio.Common;
using BelroLio.Data;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using System;

var builder = Host.CreateApplicationBuilder(new HostApplicationBuilderSettings { ContentRootPath = AppDomain.CurrentDomain.BaseDirectory });
builder.Services.Configure<AppSettings>(builder.Configuration.GetSection("AppSettings"));
builder.Services.AddSingleton<DatabaseService>();
var db = builder.Build().Services.GetRequiredService<DatabaseService>();

var job = await db.GetJobById(int.Parse(args[0]));
if (job == null)
{
    Console.WriteLine("No job " + args[0]);
    return 1;
}
await db.UpdateJobStatus(job.JobId, "Running", 0);
int records = await db.BulkInsertCsv(args[1]);
await db.UpdateJobStatus(job.JobId, "Completed", records);
job = await db.GetJobById(job.JobId);
Console.WriteLine($"Job {job.JobId} {job.JobName}: {job.JobStatus}, {job.RecordsInserted} records");
return 0;
