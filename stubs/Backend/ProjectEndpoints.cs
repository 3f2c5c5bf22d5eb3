// Stand-in for the program's web API: projects, masters (template projects), specs, their
// drawings with validation against the category rules, and the saved room configs (vsbConfig).
// Each user sees only the records they own.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Backend
{
    public static class ProjectEndpoints
    {
        static readonly string[] projectFields = { "name", "address", "area", "bidDate", "building", "location", "collaborators", "phase", "quotePermission", "specPermission" };
        static readonly string[] specFields = { "name", "area", "bidDate", "address", "internalNo", "tags" };
        static readonly string[] drawingFields = { "name", "description", "note", "useAccessibilityStandard", "products", "doneBy" };

        static IResult Projects(params JsonObject[] views) => Http.Ok(new JsonObject { ["project"] = new JsonObject { ["project"] = J.Array(views) } });
        static IResult Specs(params JsonObject[] views) => Http.Ok(new JsonObject { ["spec"] = new JsonObject { ["spec"] = J.Array(views) } });
        static IResult Drawings(params JsonObject[] drawings) => Http.Ok(new JsonObject { ["spec"] = new JsonObject { ["drawing"] = J.Array(drawings) } });

        public static void Map(RouteGroupBuilder authed, Store store)
        {
            //---- PROJECTS AND MASTERS ----
            foreach (bool master in new[] { false, true })
            {
                string root = master ? "/masters" : "/project";
                string kind = master ? "masters" : "project";

                authed.MapPost(root + "/search", async (HttpContext ctx) =>
                {
                    var body = await Http.Body(ctx);
                    lock (store.Gate)
                    {
                        long owner = J.Long(Http.User(ctx)["id"]);
                        var mine = store.Projects.OfType<JsonObject>().Where(p => J.Long(p["ownerId"]) == owner && J.Bool(p["isMaster"]) == master);
                        var (page, count) = FilterEngine.Search(mine, body);
                        return Http.Ok(new JsonObject { ["project"] = new JsonObject { ["projects"] = J.Array(page.Select(p => ProjectView(store, p))), ["count"] = count } });
                    }
                });

                // Body of RequestQueries.ProjectInfo or MastersInfo.
                authed.MapPost(root, async (HttpContext ctx) =>
                {
                    var body = await Http.Body(ctx) as JsonObject ?? throw new ApiError(400, "A " + kind + " needs a body");
                    if (string.IsNullOrWhiteSpace(J.Str(body["name"]))) throw new ApiError(400, "A " + kind + " needs a name");
                    lock (store.Gate)
                    {
                        var user = Http.User(ctx);
                        var p = new JsonObject
                        {
                            ["id"] = store.NewId(), ["ownerId"] = J.Long(user["id"]), ["isMaster"] = master, ["createdDate"] = J.Now(),
                            ["createdBy"] = Store.Creator(user), ["doneBy"] = Store.Creator(user), ["isCollaborated"] = false, ["permission"] = "owner",
                            ["specPermission"] = "edit", ["quotePermission"] = "none", ["area"] = 0, ["address"] = "", ["bidDate"] = "",
                            ["building"] = new JsonObject { ["buildingClasses"] = new JsonArray() }, ["collaborators"] = new JsonArray(),
                        };
                        Merge(store, p, body, projectFields, user);
                        store.Projects.Add(p);
                        return Projects(ProjectView(store, p));
                    }
                });

                authed.MapGet(root + "/{id:long}", (HttpContext ctx, long id) =>
                {
                    lock (store.Gate) return Projects(ProjectView(store, OwnProject(store, ctx, id, master)));
                });

                // Body: the ProjectResult as edited; fields left out or null stay as they are.
                authed.MapPatch(root + "/{id:long}", async (HttpContext ctx, long id) =>
                {
                    var body = await Http.Body(ctx) as JsonObject ?? throw new ApiError(400, "An edit needs a body");
                    if (body["name"] != null && string.IsNullOrWhiteSpace(J.Str(body["name"]))) throw new ApiError(400, "The name cannot be empty");
                    lock (store.Gate)
                    {
                        var p = OwnProject(store, ctx, id, master);
                        Merge(store, p, body, projectFields, Http.User(ctx));
                        return Projects(ProjectView(store, p));
                    }
                });

                // A project's specs are kept and unlinked; a masters' specs go with it.
                authed.MapDelete(root + "/{id:long}", (HttpContext ctx, long id) =>
                {
                    lock (store.Gate)
                    {
                        var p = OwnProject(store, ctx, id, master);
                        var view = ProjectView(store, p);
                        foreach (var s in store.Specs.OfType<JsonObject>().Where(s => J.Long(s["projectId"]) == id).ToList())
                        {
                            if (master) RemoveSpec(store, s);
                            else s["projectId"] = 0;
                        }
                        store.Projects.Remove(p);
                        store.ProjectConfigs.Remove(id.ToString());
                        return Projects(view);
                    }
                });
            }

            authed.MapPost("/masters/{id:long}/duplicate", (HttpContext ctx, long id) =>
            {
                lock (store.Gate)
                {
                    var user = Http.User(ctx);
                    var source = OwnProject(store, ctx, id, true);
                    var copy = (JsonObject)source.DeepClone();
                    copy["id"] = store.NewId();
                    copy["name"] = J.Str(source["name"]) + " (copy)";
                    copy["createdDate"] = J.Now();
                    copy["modifiedDate"] = J.Now();
                    copy["createdBy"] = Store.Creator(user);
                    store.Projects.Add(copy);
                    foreach (var s in store.Specs.OfType<JsonObject>().Where(s => J.Long(s["projectId"]) == id).ToList())
                        CopySpec(store, s, J.Long(copy["id"]), true, user, null);
                    return Projects(ProjectView(store, copy));
                }
            });

            // Body of RequestQueries.MastersCopyToProjectQuery ({"specs":[]}: every spec) or of
            // MastersCopyDrawingsQuery ({"specs":[{"id":..,"drawings":[{"id":..}]}]}: those specs
            // with those drawings). The copies become specs of the project.
            authed.MapPost("/masters/{id:long}/copy/{projectId:long}", async (HttpContext ctx, long id, long projectId) =>
            {
                var body = await Http.Body(ctx);
                lock (store.Gate)
                {
                    var user = Http.User(ctx);
                    OwnProject(store, ctx, id, true);
                    var project = OwnProject(store, ctx, projectId, false);
                    var masterSpecs = store.Specs.OfType<JsonObject>().Where(s => J.Long(s["projectId"]) == id).ToList();
                    var chosen = (body?["specs"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().ToList();
                    if (chosen.Count == 0)
                        foreach (var s in masterSpecs) CopySpec(store, s, projectId, false, user, null);
                    foreach (var c in chosen)
                    {
                        var s = masterSpecs.FirstOrDefault(m => J.Long(m["id"]) == J.Long(c["id"])) ?? throw new ApiError(404, $"Spec {J.Long(c["id"])} is not in masters {id}");
                        var drawings = (c["drawings"] as JsonArray ?? new JsonArray()).Select(d => J.Long(d["id"]).ToString()).ToHashSet();
                        CopySpec(store, s, projectId, false, user, drawings.Count > 0 ? drawings : null);
                    }
                    return Projects(ProjectView(store, project));
                }
            });

            //---- SPECS ----
            authed.MapPost("/spec/search", async (HttpContext ctx) =>
            {
                var body = await Http.Body(ctx);
                lock (store.Gate)
                {
                    long owner = J.Long(Http.User(ctx)["id"]);
                    var mine = store.Specs.OfType<JsonObject>().Where(s => J.Long(s["ownerId"]) == owner && !J.Bool(s["isMaster"]));
                    var (page, count) = FilterEngine.Search(mine, body);
                    return Http.Ok(new JsonObject { ["spec"] = new JsonObject { ["specs"] = J.Array(page.Select(s => SpecView(store, s))), ["count"] = count } });
                }
            });

            // {"name":...[,"projectId":...]} makes a spec; at /masters/spec the projectId (a
            // masters id, RequestQueries.MastersSpecProjectData) is needed.
            foreach (bool master in new[] { false, true })
                authed.MapPost(master ? "/masters/spec" : "/spec", async (HttpContext ctx) =>
                {
                    var body = await Http.Body(ctx);
                    lock (store.Gate)
                    {
                        var user = Http.User(ctx);
                        long projectId = J.Long(body?["projectId"]);
                        if (master || projectId != 0) OwnProject(store, ctx, projectId, master);
                        string name = J.Str(body?["name"]);
                        var spec = new JsonObject
                        {
                            ["id"] = store.NewId(), ["ownerId"] = J.Long(user["id"]), ["name"] = string.IsNullOrWhiteSpace(name) ? "Untitled" : name,
                            ["projectId"] = projectId, ["isMaster"] = master, ["drawings"] = new JsonArray(), ["area"] = "", ["bidDate"] = "", ["address"] = null,
                            ["collaborators"] = new JsonArray(), ["internalNo"] = "", ["mySqlId"] = "", ["specForecasts"] = new JsonArray(), ["tags"] = new JsonArray(),
                            ["createdDate"] = J.Now(), ["modifiedDate"] = J.Now(), ["modifiedBy"] = Store.Creator(user),
                        };
                        store.Specs.Add(spec);
                        return Specs(SpecView(store, spec));
                    }
                });

            // GET /spec/{id} reads any spec of the user's, masters specs too.
            authed.MapGet("/spec/{id:long}", (HttpContext ctx, long id) => { lock (store.Gate) return Specs(SpecView(store, OwnSpec(store, ctx, id, null))); });
            authed.MapGet("/masters/spec/{id:long}", (HttpContext ctx, long id) => { lock (store.Gate) return Specs(SpecView(store, OwnSpec(store, ctx, id, true))); });
            foreach (bool master in new[] { false, true })
            {
                string root = master ? "/masters/spec" : "/spec";
                // Rename: {"name":...}, or other spec fields.
                authed.MapPatch(root + "/{id:long}", async (HttpContext ctx, long id) =>
                {
                    var body = await Http.Body(ctx) as JsonObject ?? throw new ApiError(400, "An edit needs a body");
                    if (body["name"] != null && string.IsNullOrWhiteSpace(J.Str(body["name"]))) throw new ApiError(400, "The name cannot be empty");
                    lock (store.Gate)
                    {
                        var spec = OwnSpec(store, ctx, id, master);
                        Merge(store, spec, body, specFields, Http.User(ctx));
                        return Specs(SpecView(store, spec));
                    }
                });
                authed.MapDelete(root + "/{id:long}", (HttpContext ctx, long id) =>
                {
                    lock (store.Gate)
                    {
                        var spec = OwnSpec(store, ctx, id, master);
                        RemoveSpec(store, spec);
                        return Specs(SpecView(store, spec));
                    }
                });
            }

            authed.MapPost("/spec/{id:long}/project/{projectId:long}", (HttpContext ctx, long id, long projectId) =>
            {
                lock (store.Gate)
                {
                    var spec = OwnSpec(store, ctx, id, false);
                    OwnProject(store, ctx, projectId, false);
                    spec["projectId"] = projectId;
                    spec["modifiedDate"] = J.Now();
                    return Specs(SpecView(store, spec));
                }
            });

            //---- ROOM CONFIGS ----
            foreach (bool isSpec in new[] { true, false })
            {
                string kind = isSpec ? "spec" : "project";
                JsonObject configs = isSpec ? store.SpecConfigs : store.ProjectConfigs;
                void Own(HttpContext ctx, long id) { if (isSpec) OwnSpec(store, ctx, id, null); else OwnAnyProject(store, ctx, id); }

                authed.MapGet("/" + kind + "/{id:long}/vsb-config", (HttpContext ctx, long id) =>
                {
                    lock (store.Gate)
                    {
                        Own(ctx, id);
                        return Http.Ok(new JsonObject { [kind] = new JsonObject { ["vsbConfig"] = configs[id.ToString()]?.DeepClone() } });
                    }
                });
                // Body of SpecVSBConfig {"config":{...}} or ProjectVSBConfig {"config":[...]}.
                authed.MapMethods("/" + kind + "/{id:long}/vsb-config", new[] { "POST", "PATCH", "PUT" }, async (HttpContext ctx, long id) =>
                {
                    var config = (await Http.Body(ctx))?["config"] ?? throw new ApiError(400, "A vsbConfig body holds \"config\"");
                    lock (store.Gate)
                    {
                        Own(ctx, id);
                        var saved = new JsonObject
                        {
                            ["createdBy"] = configs[id.ToString()]?["createdBy"]?.DeepClone() ?? J.Str(Http.User(ctx)["email"]),
                            ["config"] = config.DeepClone(), ["createdDate"] = configs[id.ToString()]?["createdDate"]?.DeepClone() ?? J.Now(),
                            ["modifiedDate"] = J.Now(), ["referenceId"] = id.ToString(),
                        };
                        configs[id.ToString()] = saved;
                        return Http.Ok(new JsonObject { [kind] = new JsonObject { ["vsbConfig"] = saved.DeepClone() } });
                    }
                });
            }

            //---- DRAWINGS ----
            authed.MapPost("/spec/{id:long}/drawing", async (HttpContext ctx, long id) =>
            {
                var body = await Http.Body(ctx) as JsonObject ?? new JsonObject();
                lock (store.Gate)
                {
                    var user = Http.User(ctx);
                    var spec = OwnSpec(store, ctx, id, null);
                    var drawings = (JsonArray)spec["drawings"];
                    var d = new JsonObject
                    {
                        ["id"] = store.NewId().ToString(), ["name"] = "Drawing " + (drawings.Count + 1), ["description"] = "", ["note"] = "", ["mySqlId"] = "",
                        ["useAccessibilityStandard"] = false, ["products"] = new JsonArray(), ["createdBy"] = Store.Creator(user), ["doneBy"] = Store.Creator(user),
                        ["createdDate"] = J.Now(),
                    };
                    Merge(store, d, body, drawingFields, user);
                    drawings.Add(d);
                    spec["modifiedDate"] = J.Now();
                    return Drawings(d);
                }
            });

            authed.MapGet("/spec/{id:long}/drawing/{drawingId}", (HttpContext ctx, long id, string drawingId) =>
            {
                lock (store.Gate) return Drawings(OwnDrawing(store, ctx, id, drawingId).drawing);
            });

            // Body: DrawingPatchResult; the fields it holds replace the drawing's.
            authed.MapPatch("/spec/{id:long}/drawing/{drawingId}", async (HttpContext ctx, long id, string drawingId) =>
            {
                var body = await Http.Body(ctx) as JsonObject ?? throw new ApiError(400, "A patch needs a body");
                if (body["products"] != null && body["products"] is not JsonArray) throw new ApiError(400, "products must be an array");
                lock (store.Gate)
                {
                    var (spec, d) = OwnDrawing(store, ctx, id, drawingId);
                    Merge(store, d, body, drawingFields, Http.User(ctx));
                    spec["modifiedDate"] = J.Now();
                    return Drawings(d);
                }
            });

            authed.MapDelete("/spec/{id:long}/drawing/{drawingId}", (HttpContext ctx, long id, string drawingId) =>
            {
                lock (store.Gate)
                {
                    var (spec, d) = OwnDrawing(store, ctx, id, drawingId);
                    ((JsonArray)spec["drawings"]).Remove(d);
                    spec["modifiedDate"] = J.Now();
                    return Drawings(d);
                }
            });

            // What the drawing misses by its category rules. A rule applies when the drawing holds
            // a product of the rule's category (and, for an accessibility rule, when the drawing
            // follows the accessibility standard); it fails while the drawing holds fewer than
            // "count" products of the required category that pass the rule's filters. Each failed
            // rule gives a missing entry whose filters find what fits. ?categoryId= keeps the
            // missing entries of that category only.
            authed.MapGet("/spec/{id:long}/drawing/{drawingId}/validate", (HttpContext ctx, long id, string drawingId, string categoryId) =>
            {
                lock (store.Gate)
                {
                    var d = OwnDrawing(store, ctx, id, drawingId).drawing;
                    var products = ((JsonArray)d["products"]).OfType<JsonObject>().ToList();
                    var categories = products.Select(p => J.Long(p["category"])).ToHashSet();
                    var missing = new JsonArray();
                    var failed = new JsonArray();
                    foreach (JsonObject rule in (JsonArray)store.Categories["rules"])
                    {
                        if (!categories.Contains(J.Long(rule["category"]))) continue;
                        if (J.Bool(rule["accessibility"]) && !J.Bool(d["useAccessibilityStandard"])) continue;
                        long requires = J.Long(rule["requires"]);
                        var and = new JsonArray { new JsonObject { ["category"] = new JsonObject { ["eq"] = requires } } };
                        foreach (var f in rule["filters"] as JsonArray ?? new JsonArray()) and.Add(f.DeepClone());
                        var filter = new JsonObject { ["and"] = and };
                        int have = products.Count(p => FilterEngine.Match(p, filter));
                        long need = J.Long(rule["count"]);
                        if (have >= need) continue;
                        var r = new JsonObject { ["id"] = J.Long(rule["id"]), ["description"] = J.Str(rule["description"]), ["category"] = J.Long(rule["category"]), ["requires"] = requires };
                        failed.Add(new JsonObject { ["rule"] = r });
                        if (string.IsNullOrEmpty(categoryId) || categoryId == requires.ToString())
                            missing.Add(new JsonObject { ["filters"] = filter, ["category"] = requires, ["categoryName"] = CategoryName(store, requires), ["quantity"] = need - have, ["rule"] = r.DeepClone() });
                    }
                    return Http.Ok(new JsonObject { ["spec"] = new JsonObject { ["missing"] = missing, ["failed"] = failed } });
                }
            });
        }

        //---- HELPERS (called under store.Gate) ----

        static JsonObject OwnProject(Store store, HttpContext ctx, long id, bool master)
        {
            var p = OwnAnyProject(store, ctx, id);
            if (J.Bool(p["isMaster"]) != master) throw new ApiError(404, $"No {(master ? "masters" : "project")} {id}");
            return p;
        }

        static JsonObject OwnAnyProject(Store store, HttpContext ctx, long id)
        {
            var p = Store.Find(store.Projects, id);
            if (p == null || J.Long(p["ownerId"]) != J.Long(Http.User(ctx)["id"])) throw new ApiError(404, "No project " + id);
            return p;
        }

        static JsonObject OwnSpec(Store store, HttpContext ctx, long id, bool? master)
        {
            var s = Store.Find(store.Specs, id);
            if (s == null || J.Long(s["ownerId"]) != J.Long(Http.User(ctx)["id"]) || (master != null && J.Bool(s["isMaster"]) != master))
                throw new ApiError(404, $"No {(master == true ? "masters spec" : "spec")} {id}");
            return s;
        }

        static (JsonObject spec, JsonObject drawing) OwnDrawing(Store store, HttpContext ctx, long id, string drawingId)
        {
            var spec = OwnSpec(store, ctx, id, null);
            var d = ((JsonArray)spec["drawings"]).OfType<JsonObject>().FirstOrDefault(x => J.Str(x["id"]) == drawingId)
                ?? throw new ApiError(404, $"No drawing {drawingId} in spec {id}");
            return (spec, d);
        }

        static JsonObject ProjectView(Store store, JsonObject p)
        {
            var view = (JsonObject)p.DeepClone();
            view.Remove("ownerId");
            view["specs"] = new JsonArray(store.Specs.OfType<JsonObject>().Where(s => J.Long(s["projectId"]) == J.Long(p["id"]))
                .Select(s => (JsonNode)new JsonObject { ["id"] = J.Long(s["id"]), ["name"] = J.Str(s["name"]) }).ToArray());
            return view;
        }

        static JsonObject SpecView(Store store, JsonObject s)
        {
            var view = (JsonObject)s.DeepClone();
            view.Remove("ownerId");
            // A spec of a project is at that project's location.
            if (view["address"] == null && Store.Find(store.Projects, J.Long(s["projectId"])) is JsonObject project)
                view["address"] = project["location"]?.DeepClone();
            return view;
        }

        static string CategoryName(Store store, long id) =>
            J.Str(((JsonArray)store.Categories["productCategories"]).SelectMany(g => (JsonArray)g["productTypes"]).FirstOrDefault(t => J.Long(t["id"]) == id)?["name"]);

        /// <summary>Copies the named, non-null fields of body into record and stamps the change. A
        /// location's ids become numbers and its address follows the project's; new
        /// collaborators get ids.</summary>
        static void Merge(Store store, JsonObject record, JsonObject body, string[] fields, JsonObject user)
        {
            foreach (var f in fields)
                if (body[f] != null) record[f] = body[f].DeepClone();
            if (record["location"] is JsonObject l && fields == projectFields)
            {
                foreach (var part in new[] { "country", "province", "city" })
                    if (l[part] is JsonObject item) item["id"] = J.Long(item["id"]);
                l["address1"] = J.Str(record["address"]) ?? "";
            }
            if (record["collaborators"] is JsonArray cs && fields == projectFields)
                foreach (var c in cs.OfType<JsonObject>())
                {
                    if (J.Long(c["id"]) == 0) c["id"] = store.NewId();
                    c["projectId"] = J.Long(record["id"]);
                }
            if (record["area"] != null && fields == projectFields) record["area"] = J.Long(record["area"]);
            record["modifiedDate"] = J.Now();
            record["modifiedBy"] = Store.Creator(user);
        }

        static void RemoveSpec(Store store, JsonObject spec)
        {
            store.Specs.Remove(spec);
            store.SpecConfigs.Remove(J.Long(spec["id"]).ToString());
        }

        /// <summary>Copies a spec (all its drawings, or those named) with new ids into a project,
        /// with its room config, whose placed drawings follow the new drawing ids.</summary>
        static JsonObject CopySpec(Store store, JsonObject spec, long projectId, bool master, JsonObject user, HashSet<string> drawingIds)
        {
            var copy = (JsonObject)spec.DeepClone();
            long id = store.NewId();
            copy["id"] = id;
            copy["projectId"] = projectId;
            copy["isMaster"] = master;
            copy["createdDate"] = J.Now();
            copy["modifiedDate"] = J.Now();
            copy["modifiedBy"] = Store.Creator(user);
            var newIds = new Dictionary<string, string>();
            var drawings = new JsonArray();
            foreach (JsonObject d in (JsonArray)spec["drawings"])
            {
                if (drawingIds != null && !drawingIds.Contains(J.Str(d["id"]))) continue;
                var dc = (JsonObject)d.DeepClone();
                dc["id"] = store.NewId().ToString();
                newIds[J.Str(d["id"])] = J.Str(dc["id"]);
                drawings.Add(dc);
            }
            if (drawingIds != null && drawingIds.Except(newIds.Keys).FirstOrDefault() is string absent)
                throw new ApiError(404, $"No drawing {absent} in spec {J.Long(spec["id"])}");
            copy["drawings"] = drawings;
            store.Specs.Add(copy);

            if (store.SpecConfigs[J.Long(spec["id"]).ToString()]?.DeepClone() is JsonObject config)
            {
                config["referenceId"] = id.ToString();
                if (config["config"] is JsonObject model)
                {
                    model["specId"] = id.ToString();
                    if (model["drawingsInstances"] is JsonArray instances)
                        model["drawingsInstances"] = J.Array(instances.OfType<JsonObject>().Where(i => newIds.ContainsKey(J.Str(i["drawingId"]) ?? ""))
                            .Select(i => { i["drawingId"] = newIds[J.Str(i["drawingId"])]; return i; }));
                }
                store.SpecConfigs[id.ToString()] = config;
            }
            return copy;
        }
    }
}
