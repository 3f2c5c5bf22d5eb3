// Stand-in for the program's web API: evaluates the search body that the client's RequestQueries
// build: {"filters":F,"options":{"limit":L,"offset":O,"orderBy":{"field":-1|1}},"location":{...}}.
// F is {"and":[C...]} or {"or":[C...]}; C is F again or {"<field>":{"eq":v}} / {"<field>":{"like":"s"}}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Backend
{
    public static class FilterEngine
    {
        /// <summary>
        /// The records that pass the filters and the location, ordered, with the page that the
        /// options ask for; Count is the number of matches before paging.
        /// </summary>
        public static (List<JsonObject> Page, int Count) Search(IEnumerable<JsonObject> records, JsonNode body)
        {
            var filters = body?["filters"];
            var options = body?["options"] as JsonObject;
            var hits = records.Where(r => (filters == null || Match(r, filters)) && Available(r, body?["location"] as JsonObject)).ToList();

            if (options?["orderBy"] is JsonObject order)
                foreach (var (field, dir) in order.Reverse())
                {
                    var keyed = hits.Select(r => (r, key: Values(r, field).FirstOrDefault())).ToList();
                    var sorted = J.Long(dir) < 0 ? keyed.OrderByDescending(x => x.key, Comparer) : keyed.OrderBy(x => x.key, Comparer);
                    hits = sorted.Select(x => x.r).ToList();
                }

            int count = hits.Count;
            long offset = Math.Max(0, J.Long(options?["offset"]));
            long limit = J.Long(options?["limit"]);
            var page = hits.Skip((int)Math.Min(offset, int.MaxValue));
            if (limit > 0) page = page.Take((int)Math.Min(limit, int.MaxValue));
            return (page.ToList(), count);
        }

        public static bool Match(JsonObject record, JsonNode filter)
        {
            if (filter is not JsonObject o)
                throw new ApiError(400, "A filter must be an object, not " + (filter?.ToJsonString() ?? "null"));
            foreach (var (key, value) in o)
            {
                bool ok;
                if (key == "and") ok = Clauses(value).All(c => Match(record, c));
                else if (key == "or") ok = Clauses(value).Any(c => Match(record, c));
                else ok = Test(record, key, value);
                if (!ok) return false;
            }
            return true;
        }

        static JsonArray Clauses(JsonNode n) => n as JsonArray ?? throw new ApiError(400, "\"and\" and \"or\" take an array");

        static bool Test(JsonObject record, string field, JsonNode condition)
        {
            if (condition is not JsonObject ops)
                throw new ApiError(400, $"The condition on \"{field}\" must be an object like {{\"eq\":v}} or {{\"like\":\"s\"}}");
            foreach (var (op, target) in ops)
            {
                bool ok;
                if (op == "eq")
                    ok = Values(record, field).Any(v => Equal(v, target));
                else if (op == "like")
                {
                    string s = J.Str(target) ?? "";
                    // An empty pattern matches every record, also one without the field.
                    ok = s.Length == 0 || Values(record, field).Any(v => (J.Str(v) ?? "").Contains(s.Trim('%'), StringComparison.OrdinalIgnoreCase));
                }
                else throw new ApiError(400, $"Unknown operator \"{op}\": only and, or, eq and like are understood");
                if (!ok) return false;
            }
            return true;
        }

        /// <summary>
        /// The values a field names in a record. A dotted name walks objects and fans out over
        /// arrays, so "attributes.finish.values.value" gives every finish a series offers. A
        /// product holds one value per attribute, without "values", and that step is then skipped.
        /// "vsbMediaType" gives the platforms that have an asset bundle.
        /// </summary>
        public static IEnumerable<JsonNode> Values(JsonObject record, string field)
        {
            if (field == "vsbMediaType")
                return (record["file"]?["unity"] as JsonObject ?? new JsonObject())
                    .Where(kv => kv.Value is JsonObject p && !string.IsNullOrEmpty(J.Str(p["assetBundle"])))
                    .Select(kv => (JsonNode)JsonValue.Create(kv.Key)).ToList();
            var found = new List<JsonNode>();
            Walk(record, field.Split('.'), 0, found);
            return found;
        }

        static void Walk(JsonNode node, string[] parts, int i, List<JsonNode> found)
        {
            if (node is JsonArray a)
            {
                foreach (var item in a) Walk(item, parts, i, found);
                return;
            }
            if (i == parts.Length)
            {
                if (node is JsonValue) found.Add(node);
                return;
            }
            if (node is JsonObject o)
            {
                if (o[parts[i]] is JsonNode child) Walk(child, parts, i + 1, found);
                else if (parts[i] == "values") Walk(o, parts, i + 1, found);
            }
        }

        /// <summary>
        /// Numbers compare as numbers, also against a string that holds one; strings compare
        /// without regard to case; so `id eq ""` matches nothing and `category eq -1` matches none
        /// of the records, whose categories are all positive.
        /// </summary>
        static bool Equal(JsonNode value, JsonNode target)
        {
            if (value is not JsonValue v || target is not JsonValue t) return false;
            var vk = v.GetValueKind();
            var tk = t.GetValueKind();
            if (vk == JsonValueKind.Number || tk == JsonValueKind.Number)
                return decimal.TryParse(J.Str(v), NumberStyles.Float, CultureInfo.InvariantCulture, out var a)
                    && decimal.TryParse(J.Str(t), NumberStyles.Float, CultureInfo.InvariantCulture, out var b) && a == b;
            return string.Equals(J.Str(v), J.Str(t), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>A record is left out where the location's country, province or city is listed
        /// in its unavailability.</summary>
        static bool Available(JsonObject record, JsonObject location)
        {
            if (location == null || record["unavailability"]?["default"] is not JsonObject un) return true;
            foreach (var part in new[] { "country", "province", "city" })
            {
                long id = J.Long(location[part]?["id"]);
                if (id != 0 && un[part] is JsonArray list && list.Any(x => J.Long(x?["id"]) == id)) return false;
            }
            return true;
        }

        static readonly Comparer<JsonNode> Comparer = Comparer<JsonNode>.Create((x, y) =>
        {
            if (x == null || y == null) return x == null ? (y == null ? 0 : -1) : 1;
            string a = J.Str(x), b = J.Str(y);
            if (decimal.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out var m) && decimal.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out var n))
                return m.CompareTo(n);
            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        });
    }
}
