// Stand-in for the host's player: `dotnet run --project stubs/Player [-- [commands-file] [--port N]]`.
// Starts the backend in-process (unless API_BASE_URL is set), lays out the scene, then runs the
// frames and the typed commands (from the file, else from standard input) until quit or the end.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string file = null, port = "0";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port") port = args[++i];
                else if (args[i] == "--url") UnityEngine.Application.absoluteURL = args[++i];
                else file = args[i];
            }
            WebApplication backend = null;
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("API_BASE_URL")))
            {
                backend = Backend.BackendHost.Start("http://127.0.0.1:" + port);
                string url = backend.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
                Environment.SetEnvironmentVariable("API_BASE_URL", url);
                Console.WriteLine("Backend (stand-in for the web API) on " + url);
            }
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                using (TextReader input = file == null ? Console.In : File.OpenText(file))
                    for (string line; (line = input.ReadLine()) != null;) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };

            // The program's log, without its rich-text colour tags.
            UnityEngine.Debug.ToConsole = false;
            UnityEngine.Debug.Logged += (text, type) =>
                Console.WriteLine((type == UnityEngine.LogType.Log ? "" : "[" + type + "] ") + Regex.Replace(text, "</?color[^>]*>", ""));
            PutExplorerOnPath();
            var scene = new Scene();
            UnityEngine.EngineLoop.Settle();
            Console.WriteLine("State: " + StateManager.Instance.animator.currentStateName + ". Type a command (an unknown one lists them).");
            reader.Start();
            // The frames run in real time while no command waits.
            while (!lines.IsCompleted)
            {
                if (!lines.TryTake(out string line, 16))
                {
                    UnityEngine.EngineLoop.Frame();
                    continue;
                }
                if (file != null || Console.IsInputRedirected) Console.WriteLine("> " + line);
                if (!scene.Do(line, Console.Out)) break;
            }
            // Off the main thread's context, which no longer runs.
            if (backend != null) Task.Run(() => backend.StopAsync()).Wait();
            return 0;
        }

        /// <summary>Puts the folder of the explorer.exe stand-in first on this process's PATH, where Process.Start looks.</summary>
        public static void PutExplorerOnPath() => Environment.SetEnvironmentVariable("PATH",
            Path.Combine(AppContext.BaseDirectory, "Explorer") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
    }
}
