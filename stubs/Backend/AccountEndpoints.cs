// Stand-in for the program's web API: login, sign up, passwords, the user, the lookup lists and
// the white-label config.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Backend
{
    public static class AccountEndpoints
    {
        public static void Map(WebApplication app, RouteGroupBuilder authed, Store store)
        {
            // Form post username=&password=; answers payload.auth.token.
            app.MapPost("/auth/login", async (HttpContext ctx) =>
            {
                if (!ctx.Request.HasFormContentType) throw new ApiError(400, "Login takes a form: username=&password=");
                var form = await ctx.Request.ReadFormAsync();
                lock (store.Gate)
                {
                    var user = store.UserByEmail(form["username"]);
                    if (user == null || J.Str(user["password"]) != form["password"])
                        return Http.Error(401, "Invalid username or password");
                    return Http.Ok(new JsonObject { ["auth"] = new JsonObject { ["token"] = store.IssueToken(user), ["user"] = Store.PublicUser(user) } });
                }
            });

            // Body of RequestQueries.SignUpData; the new user can log in at once.
            app.MapPost("/auth/signup", async (HttpContext ctx) =>
            {
                var b = await Http.Body(ctx) ?? throw new ApiError(400, "Sign up needs a body");
                string email = J.Str(b["email"])?.Trim() ?? "", password = J.Str(b["password"]) ?? "";
                if (email.IndexOf('@') <= 0 || email.LastIndexOf('.') <= email.IndexOf('@') + 1) throw new ApiError(400, "The email is not valid");
                if (password.Length == 0 || password != J.Str(b["confirmPassword"])) throw new ApiError(400, "The passwords are empty or differ");
                if (string.IsNullOrWhiteSpace(J.Str(b["firstName"])) || string.IsNullOrWhiteSpace(J.Str(b["lastName"]))) throw new ApiError(400, "First and last name are needed");
                lock (store.Gate)
                {
                    if (store.UserByEmail(email) != null) throw new ApiError(409, "The email is already registered");
                    var location = b["location"]?.DeepClone() as JsonObject ?? new JsonObject();
                    foreach (var part in new[] { "country", "province", "city" })
                        if (location[part] is JsonObject l) l["id"] = J.Long(l["id"]);
                    var user = new JsonObject
                    {
                        ["id"] = store.NewId(), ["email"] = email, ["password"] = password,
                        ["firstName"] = J.Str(b["firstName"]), ["lastName"] = J.Str(b["lastName"]), ["companyName"] = J.Str(b["companyName"]) ?? "",
                        ["jobTitle"] = J.Str(b["jobTitle"]) ?? "", ["firmTypeId"] = J.Long(b["firmTypeId"]), ["imageId"] = "",
                        ["postalZip"] = J.Str(b["postalZip"]) ?? "", ["address1"] = J.Str(b["address1"]) ?? "", ["location"] = location,
                    };
                    store.Users.Add(user);
                    return Http.Ok(new JsonObject { ["auth"] = new JsonObject { ["token"] = store.IssueToken(user), ["user"] = Store.PublicUser(user) } });
                }
            });

            // {"email":...} or ?email=; isUnique is true when no account has that email.
            app.MapMethods("/auth/email", new[] { "GET", "POST" }, async (HttpContext ctx) =>
            {
                string email = ctx.Request.Query["email"].FirstOrDefault() ?? J.Str((await Http.Body(ctx))?["email"]);
                if (string.IsNullOrWhiteSpace(email)) throw new ApiError(400, "An email is needed");
                lock (store.Gate)
                    return Http.Ok(new JsonObject { ["auth"] = new JsonObject { ["isUnique"] = store.UserByEmail(email) == null } });
            });

            // Records a reset key for the account; the mail that would carry its link is the log line.
            app.MapPost("/auth/password/forgot", async (HttpContext ctx) =>
            {
                string email = J.Str((await Http.Body(ctx))?["email"]);
                lock (store.Gate)
                {
                    var user = store.UserByEmail(email) ?? throw new ApiError(404, "No account has that email");
                    user["resetKey"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
                    Console.WriteLine($"Password reset link for {J.Str(user["email"])}: dorratec-vsb://reset-password?key={J.Str(user["resetKey"])}");
                    return Http.Ok(new JsonObject { ["auth"] = new JsonObject { ["sent"] = true } });
                }
            });

            // {"key":...,"password":...}; a key works once.
            app.MapPost("/auth/password/reset", async (HttpContext ctx) =>
            {
                var b = await Http.Body(ctx);
                string key = J.Str(b?["key"]), password = J.Str(b?["password"]);
                if (string.IsNullOrEmpty(password)) throw new ApiError(400, "A new password is needed");
                lock (store.Gate)
                {
                    var user = store.Users.OfType<JsonObject>().FirstOrDefault(u => !string.IsNullOrEmpty(key) && J.Str(u["resetKey"]) == key)
                        ?? throw new ApiError(400, "The reset key is not valid");
                    user["password"] = password;
                    user.Remove("resetKey");
                    return Http.Ok(new JsonObject { ["auth"] = new JsonObject { ["reset"] = true } });
                }
            });

            // {"password":...}: whether it is the caller's password.
            authed.MapPost("/auth/password/verify", async (HttpContext ctx) =>
            {
                string password = J.Str((await Http.Body(ctx))?["password"]);
                lock (store.Gate)
                    return Http.Ok(new JsonObject { ["auth"] = new JsonObject { ["verified"] = password != null && password == J.Str(Http.User(ctx)["password"]) } });
            });

            // {"currentPassword":...,"newPassword":...}
            authed.MapPost("/auth/password/change", async (HttpContext ctx) =>
            {
                var b = await Http.Body(ctx);
                string current = J.Str(b?["currentPassword"]), next = J.Str(b?["newPassword"]);
                if (string.IsNullOrEmpty(next)) throw new ApiError(400, "A new password is needed");
                lock (store.Gate)
                {
                    var user = Http.User(ctx);
                    if (current != J.Str(user["password"])) throw new ApiError(403, "The current password is wrong");
                    user["password"] = next;
                    return Http.Ok(new JsonObject { ["auth"] = new JsonObject { ["changed"] = true } });
                }
            });

            authed.MapGet("/account/user", (HttpContext ctx) =>
            {
                lock (store.Gate) return Http.Ok(new JsonObject { ["user"] = Store.PublicUser(Http.User(ctx)) });
            });

            // The white-label config for the site url in {"url":...}, else the default one.
            app.MapPost("/auth/config", async (HttpContext ctx) =>
            {
                string url = J.Str((await Http.Body(ctx))?["url"])?.Trim().TrimEnd('/') ?? "";
                var configs = ((JsonArray)store.WhiteLabel["configs"]).OfType<JsonObject>().ToList();
                var config = configs.FirstOrDefault(c => string.Equals(J.Str(c["url"]), url, StringComparison.OrdinalIgnoreCase))
                    ?? configs.First(c => J.Bool(c["default"]));
                return Http.Ok(new JsonObject { ["auth"] = config.DeepClone() });
            });

            //---- LISTS ----
            IResult List(JsonNode items, string name = "listItems") =>
                Http.Ok(new JsonObject { ["list"] = new JsonObject { [name] = items?.DeepClone() ?? new JsonArray() } });
            app.MapGet("/list/countries", () => List(store.Lists["countries"]));
            app.MapGet("/list/countries/{id:long}/states", (long id) => List(store.Lists["states"][id.ToString()]));
            app.MapGet("/list/states/{id:long}/cities", (long id) => List(store.Lists["cities"][id.ToString()]));
            app.MapGet("/list/building-classes", () => List(store.Lists["buildingClasses"]));
            app.MapGet("/list/building-classes/{id:long}/types", (long id) => List(store.Lists["buildingTypes"][id.ToString()]));
            app.MapGet("/list/firm-types", () => List(store.Lists["firmTypes"], "firmTypes"));
        }
    }
}
