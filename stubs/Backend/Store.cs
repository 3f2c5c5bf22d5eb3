// Stand-in for the program's web API: the in-memory store, seeded from the JSON files in data/,
// with the token issuer and the JSON helpers the endpoints share.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Backend
{
    /// <summary>An error that the endpoints answer with its status code and message.</summary>
    public class ApiError : Exception
    {
        public readonly int Status;
        public ApiError(int status, string message) : base(message) { Status = status; }
    }

    public class Store
    {
        /// <summary>Every read and write of the records below holds this lock.</summary>
        public readonly object Gate = new object();
        public readonly JsonArray Users, Series, Products, Projects, Specs, Files;
        public readonly JsonObject Lists, Categories, SpecConfigs, ProjectConfigs, WhiteLabel;
        /// <summary>Uploaded file bytes by file id.</summary>
        public readonly Dictionary<string, byte[]> Uploads = new Dictionary<string, byte[]>();
        readonly byte[] secret = RandomNumberGenerator.GetBytes(32);
        long nextId;

        public Store(string folder)
        {
            JsonNode Load(string name) => J.Parse(File.ReadAllText(Path.Combine(folder, name)));
            Users = (JsonArray)Load("users.json");
            Lists = (JsonObject)Load("lists.json");
            Categories = (JsonObject)Load("categories.json");
            Series = (JsonArray)Load("series.json");
            Products = (JsonArray)Load("products.json");
            Projects = (JsonArray)Load("projects.json");
            Specs = (JsonArray)Load("specs.json");
            Files = (JsonArray)Load("files.json");
            WhiteLabel = (JsonObject)Load("whitelabel.json");
            var rooms = (JsonObject)Load("roomconfigs.json");
            SpecConfigs = (JsonObject)rooms["spec"].DeepClone();
            ProjectConfigs = (JsonObject)rooms["project"].DeepClone();

            // A product takes what it does not state itself from its series.
            foreach (JsonObject p in Products)
            {
                var s = Find(Series, J.Long(p["series"]));
                foreach (var key in new[] { "category", "categoryName", "brand", "unavailability", "status", "testStatus", "dateAdded", "isCompetitor" })
                    if (p[key] == null && s?[key] != null) p[key] = s[key].DeepClone();
                if (p["file"] == null && s?["file"] is JsonObject sf)
                {
                    var file = new JsonObject { ["images"] = sf["images"]?.DeepClone(), ["media"] = sf["media"]?.DeepClone() };
                    if (sf["unity"]?["windows"] is JsonObject win)
                        file["unity"] = new JsonObject {
                            ["assetBundle"] = win["assetBundle"]?.DeepClone(), ["windows"] = win.DeepClone(), ["webgl"] = sf["unity"]["webgl"]?.DeepClone(),
                            ["mountingOffsets"] = (sf["unity"]["mountingOffsets"] as JsonObject)?.Select(kv => kv.Value).FirstOrDefault()?.DeepClone() };
                    p["file"] = file;
                }
            }
            // A drawing lists its products by id in the seed; it holds whole products.
            foreach (JsonObject spec in Specs)
                foreach (JsonObject d in (JsonArray)spec["drawings"])
                    d["products"] = new JsonArray(((JsonArray)d["products"]).Select(r => Find(Products, J.Long(r["id"])).DeepClone()).ToArray());

            nextId = new[] { Users, Series, Products, Projects, Specs }.SelectMany(a => a).Select(r => J.Long(r["id"]))
                .Concat(Specs.SelectMany(s => (JsonArray)s["drawings"]).Select(d => J.Long(d["id"]))).Max() + 1000;
        }

        public long NewId() { lock (Gate) return nextId++; }

        public static JsonObject Find(JsonArray records, long id) =>
            records.OfType<JsonObject>().FirstOrDefault(r => J.Long(r["id"]) == id);

        public JsonObject UserByEmail(string email) =>
            Users.OfType<JsonObject>().FirstOrDefault(u => string.Equals(J.Str(u["email"]), email?.Trim(), StringComparison.OrdinalIgnoreCase));

        /// <summary>A user as the client sees it: without the password and the reset key.</summary>
        public static JsonObject PublicUser(JsonObject user)
        {
            var o = (JsonObject)user.DeepClone();
            o.Remove("password");
            o.Remove("resetKey");
            o["givenName"] = o["firstName"]?.DeepClone();
            o["familyName"] = o["lastName"]?.DeepClone();
            return o;
        }

        public static JsonObject Creator(JsonObject user) => new JsonObject {
            ["id"] = J.Long(user["id"]), ["firstName"] = J.Str(user["firstName"]), ["lastName"] = J.Str(user["lastName"]), ["email"] = J.Str(user["email"]) };

        //---- TOKENS ----
        // A token is a JWT signed with HS256 by a key made at start, so tokens die with the process.

        public string IssueToken(JsonObject user)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string head = B64(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
            string body = B64(Encoding.UTF8.GetBytes(new JsonObject {
                ["sub"] = J.Long(user["id"]).ToString(CultureInfo.InvariantCulture), ["email"] = J.Str(user["email"]),
                ["given_name"] = J.Str(user["firstName"]), ["family_name"] = J.Str(user["lastName"]),
                ["iat"] = now, ["exp"] = now + 12 * 3600 }.ToJsonString()));
            return head + "." + body + "." + B64(HMACSHA256.HashData(secret, Encoding.ASCII.GetBytes(head + "." + body)));
        }

        /// <summary>The user a token was issued to, or null when it is not one of ours, has expired
        /// or its user is gone.</summary>
        public JsonObject UserFromToken(string token)
        {
            var parts = (token ?? "").Split('.');
            if (parts.Length != 3) return null;
            var expected = B64(HMACSHA256.HashData(secret, Encoding.ASCII.GetBytes(parts[0] + "." + parts[1])));
            if (!CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(expected), Encoding.ASCII.GetBytes(parts[2]))) return null;
            var claims = JsonNode.Parse(Encoding.UTF8.GetString(Unb64(parts[1])));
            if (J.Long(claims["exp"]) < DateTimeOffset.UtcNow.ToUnixTimeSeconds()) return null;
            lock (Gate) return Find(Users, J.Long(claims["sub"]));
        }

        static string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        static byte[] Unb64(string s)
        {
            s = s.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(s + new string('=', (4 - s.Length % 4) % 4));
        }
    }

    /// <summary>Small JSON helpers over System.Text.Json nodes.</summary>
    public static class J
    {
        static readonly JsonDocumentOptions lenient = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

        public static JsonNode Parse(string text)
        {
            try { return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text, null, lenient); }
            catch (JsonException e) { throw new ApiError(400, "The body is not valid JSON: " + e.Message); }
        }

        /// <summary>A number, or a string holding one; 0 otherwise.</summary>
        public static long Long(JsonNode n)
        {
            if (n is JsonValue v)
            {
                if (v.GetValueKind() == JsonValueKind.Number) return (long)Num(v);
                if (v.GetValueKind() == JsonValueKind.String && long.TryParse(v.GetValue<string>(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var l)) return l;
            }
            return 0;
        }

        /// <summary>The text of a value (numbers and booleans in invariant form); null for objects,
        /// arrays and null.</summary>
        public static string Str(JsonNode n)
        {
            if (n is not JsonValue v) return null;
            switch (v.GetValueKind())
            {
                case JsonValueKind.String: return v.GetValue<string>();
                case JsonValueKind.Number: return Num(v).ToString(CultureInfo.InvariantCulture);
                case JsonValueKind.True: return "true";
                case JsonValueKind.False: return "false";
                default: return null;
            }
        }

        /// <summary>The value of a number node, whatever it was built from.</summary>
        public static decimal Num(JsonValue v) => decimal.Parse(v.ToJsonString(), NumberStyles.Float, CultureInfo.InvariantCulture);

        public static bool Bool(JsonNode n) => n is JsonValue v && v.GetValueKind() == JsonValueKind.True;

        public static JsonArray Array(IEnumerable<JsonNode> items) => new JsonArray(items.Select(i => i?.DeepClone()).ToArray());

        public static string Now() => DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
    }
}
