using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide scene, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AssemblyCSharp.Tests
{
    /// <summary>
    /// Base of the tests that reach the web API: a fresh backend in-process on a free port, the
    /// program pointed at it, an empty scene and a PlayerPrefs folder of the test's own.
    /// </summary>
    public abstract class BackendTest : IDisposable
    {
        protected readonly WebApplication Backend;
        protected readonly string BaseUrl;
        protected readonly string DataFolder;

        protected BackendTest()
        {
            Debug.ToConsole = false;
            EngineLoop.Reset();
            Backend = global::Backend.BackendHost.Start("http://127.0.0.1:0");
            BaseUrl = Backend.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.GetEnumerator() is var e && e.MoveNext() ? e.Current : null;
            Environment.SetEnvironmentVariable("API_BASE_URL", BaseUrl);
            DataFolder = Path.Combine(Path.GetTempPath(), "acs-tests", Guid.NewGuid().ToString("N"));
            Application.persistentDataPath = DataFolder;
        }

        protected global::Backend.Store Store => Backend.Services.GetRequiredService<global::Backend.Store>();

        /// <summary>Runs async program code on the main loop, running frames until it ends.</summary>
        protected static T Run<T>(Func<Task<T>> work, float maxSeconds = 30f)
        {
            _ = EngineLoop.MainContext;
            var task = work();
            var started = DateTime.UtcNow;
            while (!task.IsCompleted)
            {
                if ((DateTime.UtcNow - started).TotalSeconds > maxSeconds) throw new TimeoutException("The program did not finish in time.");
                EngineLoop.Frame();
                System.Threading.Thread.Sleep(1);
            }
            return task.GetAwaiter().GetResult();
        }

        protected static void Run(Func<Task> work, float maxSeconds = 30f) => Run(async () => { await work(); return true; }, maxSeconds);

        public virtual void Dispose()
        {
            EngineLoop.Reset();
            Backend.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)Backend).Dispose();
            try { Directory.Delete(DataFolder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
