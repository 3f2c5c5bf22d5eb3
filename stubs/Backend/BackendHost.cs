// Stand-in for the program's web API: the host. `dotnet run --project stubs/Backend -- --urls
// http://127.0.0.1:PORT` runs it; tests start it in-process with BackendHost.Start.
using System;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Backend
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            bool hasUrls = args.Any(a => a.StartsWith("--urls", StringComparison.Ordinal));
            var app = BackendHost.Build(args, hasUrls ? null : "http://127.0.0.1:5080", null, true);
            app.Lifetime.ApplicationStarted.Register(() =>
                Console.WriteLine("Backend (stand-in for the web API) listening on " + string.Join(", ", app.Urls)));
            app.Run();
        }
    }

    public static class BackendHost
    {
        /// <summary>
        /// Starts the backend on url (e.g. "http://127.0.0.1:5081"; port 0 picks a free port, then
        /// read app.Urls) over a store seeded from dataFolder, by default the data/ folder next to
        /// this assembly. The store is app.Services.GetRequiredService&lt;Store&gt;().
        /// </summary>
        public static WebApplication Start(string url, string dataFolder = null)
        {
            var app = Build(new string[0], url, dataFolder, false);
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        public static WebApplication Build(string[] args, string url, string dataFolder, bool logRequests)
        {
            string baseDir = Path.GetDirectoryName(typeof(BackendHost).Assembly.Location);
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = baseDir });
            builder.Logging.ClearProviders();
            builder.Logging.AddSimpleConsole(o => o.SingleLine = true);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Logging.AddFilter("Backend", logRequests ? LogLevel.Information : LogLevel.Warning);
            if (url != null) builder.WebHost.UseUrls(url);
            var store = new Store(dataFolder ?? Path.Combine(baseDir, "data"));
            builder.Services.AddSingleton(store);

            var app = builder.Build();
            var log = app.Services.GetRequiredService<ILoggerFactory>().CreateLogger("Backend");
            app.Use(async (ctx, next) =>
            {
                try
                {
                    // Every call names the application, in a header or, for a browser download, in
                    // the query.
                    string appId = Http.Named(ctx, "X-ATS-APP-ID");
                    if (string.IsNullOrEmpty(appId)) throw new ApiError(403, "X-ATS-APP-ID is missing");
                    if (!((JsonArray)store.WhiteLabel["apps"]).Any(a => J.Str(a) == appId)) throw new ApiError(403, "Unknown application " + appId);
                    await next(ctx);
                }
                catch (ApiError e)
                {
                    await Http.Error(e.Status, e.Message).ExecuteAsync(ctx);
                }
                catch (Exception e) when (!ctx.Response.HasStarted)
                {
                    log.LogError(e, "{Method} {Path} failed", ctx.Request.Method, ctx.Request.Path);
                    await Http.Error(500, e.Message).ExecuteAsync(ctx);
                }
                log.LogInformation("{Method} {Path} -> {Status}", ctx.Request.Method, ctx.Request.Path, ctx.Response.StatusCode);
            });

            // Calls in this group need the token that login gave, in the X-ATS-TOKEN header or query.
            var authed = app.MapGroup("").AddEndpointFilter(async (ic, next) =>
            {
                var ctx = ic.HttpContext;
                string token = Http.Named(ctx, "X-ATS-TOKEN");
                var user = store.UserFromToken(token);
                if (user == null) return Http.Error(401, string.IsNullOrEmpty(token) ? "X-ATS-TOKEN is missing" : "The token is not valid");
                ctx.Items["user"] = user;
                return await next(ic);
            });
            AccountEndpoints.Map(app, authed, store);
            ProductEndpoints.Map(authed, store);
            ProjectEndpoints.Map(authed, store);
            FileEndpoints.Map(app, authed, store);
            app.MapFallback(() => Http.Error(404, "No such endpoint"));
            return app;
        }
    }

    public static class Http
    {
        static readonly JsonSerializerOptions output = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary>Every answer is {"payload":{...}}.</summary>
        public static IResult Ok(JsonObject payload) =>
            Results.Text(new JsonObject { ["payload"] = payload }.ToJsonString(output), "application/json");

        public static IResult Error(int status, string message) =>
            Results.Text(new JsonObject { ["payload"] = new JsonObject { ["error"] = new JsonObject { ["status"] = status, ["message"] = message } } }.ToJsonString(output),
                "application/json", null, status);

        public static async Task<JsonNode> Body(HttpContext ctx)
        {
            using var reader = new StreamReader(ctx.Request.Body);
            return J.Parse(await reader.ReadToEndAsync());
        }

        /// <summary>A header's value, else the query parameter of that name.</summary>
        public static string Named(HttpContext ctx, string name)
        {
            string value = ctx.Request.Headers[name].FirstOrDefault();
            return string.IsNullOrEmpty(value) ? ctx.Request.Query[name].FirstOrDefault() : value;
        }

        /// <summary>The user whose token the call carries (authed calls only).</summary>
        public static JsonObject User(HttpContext ctx) => (JsonObject)ctx.Items["user"];
    }
}
