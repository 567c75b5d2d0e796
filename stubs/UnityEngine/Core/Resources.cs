// Stand-in for UnityEngine (plain stand-in of the engine): Resources, TextAsset, ScriptableObject.
// Resources.Load returns an asset registered by the host (EngineHost.RegisterPrefab) or, for a
// text asset, the file under EngineHost.ResourcesRoot whose name without its last extension is the
// path ("Config/X.config" is "Config/X.config.xml"). Anything else is a blank placeholder for art
// types (ArtPlaceholders), or null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] data;

        public TextAsset() : this("") { }

        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }

        internal TextAsset(byte[] bytes) { data = bytes; }

        public string text
        {
            get
            {
                // a UTF-8 byte order mark is not part of the text
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }

        public override string ToString() { return text; }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            // An abstract type, or a type that is not a ScriptableObject, makes
            // Activator.CreateInstance or the cast throw here. Unity logs an error and returns
            // null instead.
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Messages.Call(so, "Awake");
            Messages.Call(so, "OnEnable");
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, TextAsset> textCache = new Dictionary<string, TextAsset>(StringComparer.OrdinalIgnoreCase);

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            Object asset = EngineHost.FindAsset(path);
            if (asset != null)
            {
                return type.IsInstanceOfType(asset) ? asset : null;
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                TextAsset text = LoadText(path);
                if (text != null)
                {
                    return text;
                }
            }
            return ArtPlaceholders.Make(EngineHost.NormalizePath(path), type);
        }

        private static TextAsset LoadText(string path)
        {
            string key = EngineHost.NormalizePath(path);
            string file = FindFile(EngineHost.ResourcesRoot, key);
            if (file == null)
            {
                return null;
            }
            TextAsset asset;
            if (!textCache.TryGetValue(file, out asset))
            {
                asset = new TextAsset(File.ReadAllBytes(file));
                asset.name = Path.GetFileNameWithoutExtension(file);
                textCache[file] = asset;
            }
            return asset;
        }

        /// <summary>Walks the folders of the path ignoring case; the last part is a file name without its extension.</summary>
        private static string FindFile(string root, string path)
        {
            if (string.IsNullOrEmpty(path) || !Directory.Exists(root))
            {
                return null;
            }
            string[] parts = path.Split('/');
            string dir = root;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                string next = null;
                foreach (string d in Directory.GetDirectories(dir))
                {
                    if (string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase))
                    {
                        next = d;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                dir = next;
            }
            string last = parts[parts.Length - 1];
            string[] files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string f in files)
            {
                string n = Path.GetFileName(f);
                if (n.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (string.Equals(Path.GetFileNameWithoutExtension(n), last, StringComparison.OrdinalIgnoreCase))
                {
                    return f;
                }
            }
            return null;
        }
    }
}
