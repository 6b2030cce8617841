// Replacement for the app's backend: the framework's own web server, bound to 127.0.0.1.
// Start: dotnet run --project stubs/Backend --urls http://127.0.0.1:5080
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace AgricultureApp.Backend
{
    public class BackendHost
    {
        public WebApplication App { get; private set; }
        public Store Store { get; private set; }
        public string Address { get; private set; }

        public static void Main(string[] args)
        {
            var host = Create(args);
            host.App.Run();
        }

        static BackendHost Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            var store = new Store(Path.Combine(AppContext.BaseDirectory, "data.json"));
            Api.Map(app, store);
            return new BackendHost { App = app, Store = store };
        }

        /// <summary>
        /// Starts it in this process on a free loopback port, as tests do.
        /// </summary>
        public static async Task<BackendHost> StartAsync()
        {
            var host = Create(new[] { "--urls", "http://127.0.0.1:0" });
            await host.App.StartAsync();
            host.Address = host.App.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return host;
        }
    }
}
