// Stand-in for UnityEngine.Resources (Unity engine), written for this project's callers:
// FindObjectsOfTypeAll answers from the live objects (active or not, assets included), and Load
// reads the files shipped in the Resources folder next to the running program: images (.png) as
// Texture2D or Sprite, anything else as TextAsset. The program ships no prefab, so loading a
// GameObject logs a warning and gives null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        /// <summary>The Resources folder next to the running program.</summary>
        public static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.AllObjects().OfType<T>().ToArray();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (typeof(GameObject).IsAssignableFrom(systemTypeInstance) || typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                Debug.LogWarning("Resources.Load: prefabs are not available in this build, '" + path + "' gives null");
                return null;
            }
            var key = (path.Replace('\\', '/').ToLowerInvariant(), systemTypeInstance);
            if (loaded.TryGetValue(key, out var cached) && cached) return cached;
            string file = FindFile(path);
            if (file == null) return null;
            Object asset = Read(file, systemTypeInstance);
            if (asset == null) return null;
            asset.name = Path.GetFileNameWithoutExtension(file);
            loaded[key] = asset;
            return asset;
        }

        /// <summary>The file whose name without extension matches the path (case ignored), or null.</summary>
        private static string FindFile(string path)
        {
            string relative = path.Replace('\\', '/').Trim('/');
            string folder = Path.Combine(Folder, Path.GetDirectoryName(relative) ?? "");
            string name = Path.GetFileName(relative);
            if (!Directory.Exists(folder)) return null;
            return Directory.EnumerateFiles(folder)
                .Where(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
        }

        private static Object Read(string file, Type type)
        {
            byte[] bytes = File.ReadAllBytes(file);
            bool image = string.Equals(Path.GetExtension(file), ".png", StringComparison.OrdinalIgnoreCase);
            if (image && (type.IsAssignableFrom(typeof(Texture2D)) || type == typeof(Sprite)))
            {
                var texture = new Texture2D(2, 2);
                if (!texture.LoadImage(bytes)) return null;
                if (type != typeof(Sprite)) return texture;
                return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                return new TextAsset(bytes);
            }
            return null;
        }
    }
}
