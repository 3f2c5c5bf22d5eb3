// Stand-in for the program's web API: images, file downloads and uploads. Seeded images are blank
// placeholder PNGs made here in their file's colour; other seeded files (Revit families, spec
// sheets, asset bundles) are short stand-in texts; uploads are kept as sent.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Backend
{
    public static class FileEndpoints
    {
        public static void Map(WebApplication app, RouteGroupBuilder authed, Store store)
        {
            // The image by its id, 64x64 for a seeded one; needs no token.
            app.MapGet("/image/{id}", (string id) => Image(store, id, 64, 64));
            authed.MapGet("/image/category/{id}", (string id) => Image(store, id, 64, 64));
            authed.MapGet("/image/{id}/resize/{width:int}/{height:int}", (string id, int width, int height) =>
            {
                if (width < 1 || height < 1 || width > 2048 || height > 2048) throw new ApiError(400, "Width and height go from 1 to 2048");
                return Image(store, id, width, height);
            });

            // The token may come in the query, as when a browser downloads it.
            authed.MapGet("/file/{id}", (string id, string download) =>
            {
                var (meta, bytes) = Load(store, id);
                string name = J.Str(meta["filename"]);
                bytes ??= Png(64, 64, J.Str(meta["color"]) ?? "#cccccc");
                return Results.File(bytes, J.Str(meta["mimeType"]) ?? "application/octet-stream", download == "true" ? name : null);
            });

            // Multipart form; each file part is stored. Answers payload.file.files[].id.
            authed.MapPost("/file/upload", async (HttpContext ctx) =>
            {
                if (!ctx.Request.HasFormContentType) throw new ApiError(400, "An upload is a multipart form");
                var form = await ctx.Request.ReadFormAsync();
                if (form.Files.Count == 0) throw new ApiError(400, "The form holds no file");
                var files = new JsonArray();
                foreach (var f in form.Files)
                {
                    using var ms = new MemoryStream();
                    await f.CopyToAsync(ms);
                    var meta = new JsonObject
                    {
                        ["id"] = "up-" + store.NewId(), ["field"] = f.Name, ["filename"] = f.FileName,
                        ["mimeType"] = string.IsNullOrEmpty(f.ContentType) ? "application/octet-stream" : f.ContentType, ["size"] = ms.Length,
                    };
                    lock (store.Gate)
                    {
                        store.Files.Add(meta);
                        store.Uploads[J.Str(meta["id"])] = ms.ToArray();
                    }
                    files.Add(meta.DeepClone());
                }
                return Http.Ok(new JsonObject { ["file"] = new JsonObject { ["files"] = files } });
            });
        }

        static (JsonObject meta, byte[] bytes) Load(Store store, string id)
        {
            lock (store.Gate)
            {
                var meta = store.Files.OfType<JsonObject>().FirstOrDefault(f => J.Str(f["id"]) == id) ?? throw new ApiError(404, "No file " + id);
                if (store.Uploads.TryGetValue(id, out var bytes)) return (meta, bytes);
                if (meta["text"] != null) return (meta, Encoding.UTF8.GetBytes(J.Str(meta["text"])));
                return (meta, null);
            }
        }

        /// <summary>An uploaded image as it was sent; a seeded one as a blank PNG of the size
        /// asked.</summary>
        static IResult Image(Store store, string id, int width, int height)
        {
            var (meta, bytes) = Load(store, id);
            string mime = J.Str(meta["mimeType"]) ?? "";
            if (!mime.StartsWith("image/")) throw new ApiError(415, $"File {id} is not an image");
            return Results.File(bytes ?? Png(width, height, J.Str(meta["color"]) ?? "#cccccc"), mime);
        }

        /// <summary>A PNG of one colour (#rrggbb), 8-bit RGB, rows unfiltered.</summary>
        public static byte[] Png(int width, int height, string color)
        {
            byte r = Convert.ToByte(color.Substring(1, 2), 16), g = Convert.ToByte(color.Substring(3, 2), 16), b = Convert.ToByte(color.Substring(5, 2), 16);
            var raw = new byte[height * (1 + width * 3)];
            for (int y = 0, i = 0; y < height; y++)
            {
                raw[i++] = 0;
                for (int x = 0; x < width; x++) { raw[i++] = r; raw[i++] = g; raw[i++] = b; }
            }
            using var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BigEndian(ihdr, 0, (uint)width);
            BigEndian(ihdr, 4, (uint)height);
            ihdr[8] = 8; // bit depth
            ihdr[9] = 2; // colour type: RGB
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BigEndian(head, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head);
            s.Write(data);
            var crc = new byte[4];
            BigEndian(crc, 0, Crc32(head.Skip(4).Concat(data)));
            s.Write(crc);
        }

        static void BigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static uint Crc32(System.Collections.Generic.IEnumerable<byte> bytes)
        {
            uint c = 0xFFFFFFFF;
            foreach (var x in bytes)
            {
                c ^= x;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return ~c;
        }
    }
}
