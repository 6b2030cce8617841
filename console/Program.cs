using System;
using System.IO;

namespace AgricultureApp.Console
{
    /// <summary>
    /// The platform head: what a platform project does before it hands the app to its platform.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            FormsConsole.Forms.Init();

            App.BACKENDADDR = Environment.GetEnvironmentVariable("AGRI_BACKEND") ?? "http://127.0.0.1:5080";

            App.SetDatabaseConnection(Path.Combine(Services.DataFolder, "agriculture.db3"), false);

            FormsConsole.Forms.Run(new App(), System.Console.In, System.Console.Out);
        }
    }
}
