/*
 * Base of the app tests. Each test gets its own backend from BackendHost and its own data folder.
 * It runs the console app as a child dotnet process, feeds it a command script on standard input
 * and reads back the printed output. Settings adds environment variables for that process, and
 * DisposeAsync stops the backend and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using AgricultureApp.Backend;
using SQLite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AgricultureApp.Tests
{
    /// <summary>
    /// Starts the backend replacement in this process and runs the app, as a user would, through
    /// console/ and FormsConsole on a fresh data folder.
    /// </summary>
    public abstract class AppTest : IAsyncLifetime
    {
        protected BackendHost Backend;
        protected Store Store => Backend.Store;
        /// <summary>
        /// A new random name per test instance, handed to the app as AGRI_DATA, so no run sees
        /// another test's database or credentials.
        /// </summary>
        protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "agri-test-" + Guid.NewGuid().ToString("N"));
        protected readonly Dictionary<string, string> Settings = new Dictionary<string, string>();

        public const string Email = "maria.borg@farm.example", Password = "olive2026";
        /// <summary>
        /// Command prefix that signs in as Email from the dashboard.
        /// </summary>
        public static readonly string[] Login = { "menu", "tap LOGIN", "type 1 " + Email, "type 2 " + Password, "tap LOGIN" };

        public async Task InitializeAsync()
        {
            Backend = await BackendHost.StartAsync();
        }

        public async Task DisposeAsync()
        {
            await Backend.App.StopAsync();
            if (Directory.Exists(DataFolder))
                Directory.Delete(DataFolder, true);
        }

        static string ConsoleDll()
        {
            // The configuration is read off the test output folder, e.g. tests/bin/Debug/net10.0
            // gives Debug, so the console build of the same configuration is run.
            var dir = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var configuration = dir.Parent.Name;
            while (!File.Exists(Path.Combine(dir.FullName, "AgricultureApp.sln")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "console", "bin", configuration, "net10.0", "AgricultureApp.Console.dll");
        }

        /// <summary>
        /// Types the commands, one a line, and returns all the app printed.
        /// </summary>
        protected string Run(params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = System.Text.Encoding.UTF8
            };
            start.ArgumentList.Add(ConsoleDll());
            start.Environment["AGRI_BACKEND"] = Backend.Address;
            start.Environment["AGRI_DATA"] = DataFolder;
            // Values inherited from the runner's environment are dropped, so without Settings the
            // app has no GPS fix, uses the placeholder photo and fails social sign-in.
            foreach (var name in new[] { "AGRI_PHOTO", "AGRI_GPS", "AGRI_SOCIAL_ACCOUNT" })
                start.Environment.Remove(name);
            foreach (var setting in Settings)
                start.Environment[setting.Key] = setting.Value;
            using (var process = Process.Start(start))
            {
                // Both streams are drained asynchronously before input is written, so a full pipe
                // can't stall the child while the test waits on it.
                var output = process.StandardOutput.ReadToEndAsync();
                var error = process.StandardError.ReadToEndAsync();
                // The trailing quit ends the app; its echoed prompt is cut from the result below.
                process.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
                process.StandardInput.Close();
                // Two minutes at most, and anything on standard error fails the test.
                Assert.True(process.WaitForExit(120000), "the app did not end");
                Assert.Equal("", error.Result);
                return output.Result.Replace("> quit\n", "");
            }
        }

        /// <summary>
        /// What the app printed after the last command.
        /// </summary>
        protected static string Last(string output) => output.Substring(output.LastIndexOf("\n> ", StringComparison.Ordinal) + 1);

        /// <summary>
        /// The app's own database, as the app left it.
        /// </summary>
        protected Database AppDatabase() =>
            new Database(new SQLiteConnection(Path.Combine(DataFolder, "agriculture.db3"), false), false);
    }
}
