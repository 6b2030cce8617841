// Stand-in for a Xamarin.Forms platform (renderer) on a text console: it shows the shown page as
// text after every command and takes the user's commands from standard input:
//   tap TEXT | type N TEXT | search TEXT | toggle N | step N VALUE | menu | back | answer TEXT | quit
using System;
using System.IO;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsConsole
{
    public static class Forms
    {
        static UiContext ui;
        static Screen screen;

        /// <summary>
        /// What a platform's Forms.Init does: platform services, system resources, the idiom and
        /// the UI thread, before the Application is made.
        /// </summary>
        public static void Init()
        {
            ui = new UiContext();
            SynchronizationContext.SetSynchronizationContext(ui);
            Device.PlatformServices = new ConsolePlatformServices(ui);
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, ConsoleResourcesProvider>();
            screen = new Screen(ui);
        }

        /// <summary>
        /// Shows the application and runs the commands read from input until quit or its end.
        /// </summary>
        public static void Run(Application app, TextReader input, TextWriter output)
        {
            screen.Start(app, output);
            string line;
            while (!ui.Quitting && (line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                    continue;
                output.WriteLine("> " + line);
                if (line == "quit")
                    break;
                try
                {
                    screen.Command(line);
                }
                catch (Exception e)
                {
                    output.WriteLine("ERROR: " + e.GetType().Name + ": " + e.Message);
                }
                screen.Settle();
            }
        }
    }
}
