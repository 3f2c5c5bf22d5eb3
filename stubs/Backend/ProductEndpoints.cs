// Stand-in for the program's web API: the product catalogue (categories and their filters,
// series and product searches, a series by id, matching a product from chosen options).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Backend
{
    public static class ProductEndpoints
    {
        /// <summary>payload.product holds all four arrays of the client's ProductSearchContainer,
        /// the ones this call does not fill empty.</summary>
        static IResult Product(JsonObject container)
        {
            foreach (var key in new[] { "attributes", "product", "productCategories", "series" })
                if (!container.ContainsKey(key)) container[key] = new JsonArray();
            return Http.Ok(new JsonObject { ["product"] = container });
        }

        public static void Map(RouteGroupBuilder authed, Store store)
        {
            authed.MapGet("/product/categories", () =>
                Product(new JsonObject { ["productCategories"] = store.Categories["productCategories"].DeepClone() }));

            // The filter groups of a category, its attributes. Their options are the attribute's
            // values in the series of the category.
            authed.MapGet("/product/categories/{id:long}/filters", (long id) =>
            {
                if (!((JsonArray)store.Categories["productCategories"]).SelectMany(g => (JsonArray)g["productTypes"]).Any(t => J.Long(t["id"]) == id))
                    throw new ApiError(404, "No category " + id);
                lock (store.Gate)
                {
                    var series = store.Series.OfType<JsonObject>().Where(s => J.Long(s["category"]) == id).ToList();
                    var groups = new JsonArray();
                    foreach (JsonObject def in store.Categories["filters"][id.ToString()] as JsonArray ?? new JsonArray())
                    {
                        string key = J.Str(def["value"]);
                        var options = series.SelectMany(s => (s["attributes"]?[key]?["values"] as JsonArray ?? new JsonArray()).Select(v => (value: J.Str(v["value"]), label: J.Str(v["description"]))));
                        var values = new JsonArray(options.Where(o => o.value != null).DistinctBy(o => o.value)
                            .Select(o => (JsonNode)new JsonObject { ["value"] = o.value, ["label"] = o.label }).ToArray());
                        groups.Add(new JsonObject { ["value"] = key, ["label"] = J.Str(def["label"]), ["values"] = values });
                    }
                    return Product(new JsonObject { ["attributes"] = groups });
                }
            });

            authed.MapPost("/product/search", async (HttpContext ctx) =>
            {
                var body = await Http.Body(ctx);
                lock (store.Gate)
                {
                    var (page, count) = FilterEngine.Search(store.Products.OfType<JsonObject>(), body);
                    return Product(new JsonObject { ["product"] = J.Array(page), ["count"] = count });
                }
            });

            authed.MapPost("/product/series/search", async (HttpContext ctx) =>
            {
                var body = await Http.Body(ctx);
                lock (store.Gate)
                {
                    var (page, count) = FilterEngine.Search(store.Series.OfType<JsonObject>(), body);
                    return Product(new JsonObject { ["series"] = J.Array(page), ["count"] = count });
                }
            });

            authed.MapGet("/product/series/{id:long}", (long id) =>
            {
                lock (store.Gate)
                {
                    var series = Store.Find(store.Series, id) ?? throw new ApiError(404, "No series " + id);
                    return Product(new JsonObject { ["series"] = J.Array(new[] { series }) });
                }
            });

            // {"attributes":{key:{...,"values":[chosen]}},"location":...}: the products of the
            // series that have one of the chosen values for every key, and for each option the
            // values still open given the choices made for the other options.
            authed.MapPost("/product/series/{id:long}/match", async (HttpContext ctx, long id) =>
            {
                var body = await Http.Body(ctx);
                lock (store.Gate)
                {
                    var series = Store.Find(store.Series, id) ?? throw new ApiError(404, "No series " + id);
                    var products = store.Products.OfType<JsonObject>().Where(p => J.Long(p["series"]) == id).ToList();
                    products = FilterEngine.Search(products, new JsonObject { ["location"] = body?["location"]?.DeepClone() }).Page;
                    var chosen = new Dictionary<string, HashSet<string>>();
                    foreach (var (key, attr) in body?["attributes"] as JsonObject ?? new JsonObject())
                    {
                        var values = (attr?["values"] as JsonArray ?? new JsonArray()).Select(v => J.Str(v?["value"])).Where(v => v != null).ToHashSet();
                        if (values.Count > 0) chosen[key] = values;
                    }
                    bool Fits(JsonObject p, string except) => chosen.Where(c => c.Key != except)
                        .All(c => FilterEngine.Values(p, "attributes." + c.Key + ".values.value").Any(v => c.Value.Contains(J.Str(v))));

                    var open = new JsonObject();
                    foreach (var (key, attr) in series["attributes"] as JsonObject ?? new JsonObject())
                    {
                        if (J.Bool(attr["isAttribute"])) continue;
                        var left = products.Where(p => Fits(p, key)).SelectMany(p => FilterEngine.Values(p, "attributes." + key + ".values.value")).Select(J.Str).ToHashSet();
                        var copy = (JsonObject)attr.DeepClone();
                        copy["values"] = J.Array(((JsonArray)attr["values"]).Where(v => left.Contains(J.Str(v["value"]))));
                        open[key] = copy;
                    }
                    return Product(new JsonObject { ["attribute"] = open, ["product"] = J.Array(products.Where(p => Fits(p, null))) });
                }
            });
        }
    }
}
