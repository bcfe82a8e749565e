// Stand-in for the Unity engine: assets read from the data folder (Resources, WWW, asset bundles) and the asset types.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture2D : Object
    {
        public int width { get; internal set; }

        public int height { get; internal set; }
    }

    public class AudioClip : Object
    {
    }

    public class Sprite : Object
    {
        internal Texture2D m_Texture;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The rect and pivot arguments are ignored; the sprite only keeps the texture and its
            // name, whereas Unity's Sprite.Create cuts the sprite from that rect and places it
            // around that pivot.
            return new Sprite { m_Texture = texture, name = texture.name };
        }
    }

    /// <summary>Named float properties, read from a .mat file of "name value" lines.</summary>
    public class Material : Object
    {
        internal readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) { m_Floats[name] = value; }

        public float GetFloat(string name) { return m_Floats.TryGetValue(name, out float v) ? v : 0f; }
    }

    public class AssetBundleManifest : Object
    {
        internal string[] m_Bundles;

        public string[] GetAllAssetBundles() { return (string[])m_Bundles.Clone(); }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            string full = Path.Combine(Application.dataPath, "Resources", path);
            if (s_Cache.TryGetValue(full, out Object cached) && cached) return cached;
            string file = AssetFiles.Find(Path.GetDirectoryName(full), Path.GetFileName(full));
            Object asset = file == null ? null : AssetFiles.Load(file);
            s_Cache[full] = asset;
            return asset;
        }

        internal static void Clear() { s_Cache.Clear(); }
    }

    public class WWW : IDisposable
    {
        readonly string m_Path;
        AssetBundle m_Bundle;

        public WWW(string url)
        {
            m_Path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
            // Existence is checked at construction and error is set at once; Unity's WWW fills
            // error only after its request completes.
            if (!File.Exists(m_Path) && !Directory.Exists(m_Path)) error = "Couldn't open " + m_Path;
        }

        public string error { get; private set; }

        public AssetBundle assetBundle
        {
            get
            {
                if (m_Bundle == null && error == null) m_Bundle = new AssetBundle(m_Path);
                return m_Bundle;
            }
        }

        public void Dispose() { }
    }

    /// <summary>A folder of asset files, or a file listing bundle names (the manifest bundle).</summary>
    public class AssetBundle : Object
    {
        readonly string m_Path;
        readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();
        bool m_Unloaded;

        internal AssetBundle(string path)
        {
            m_Path = path;
            name = Path.GetFileName(path);
        }

        public Object LoadAsset(string name)
        {
            if (m_Unloaded) return null;
            if (m_Loaded.TryGetValue(name, out Object cached)) return cached;
            Object asset = null;
            if (Directory.Exists(m_Path))
            {
                string file = AssetFiles.Find(m_Path, name);
                if (file != null) asset = AssetFiles.Load(file);
            }
            else if (name == "AssetBundleManifest")
            {
                List<string> names = new List<string>();
                foreach (string line in File.ReadAllLines(m_Path))
                {
                    if (line.Trim().Length > 0) names.Add(line.Trim());
                }
                asset = new AssetBundleManifest { name = name, m_Bundles = names.ToArray() };
            }
            m_Loaded[name] = asset;
            return asset;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            m_Unloaded = true;
            if (unloadAllLoadedObjects)
            {
                foreach (Object o in m_Loaded.Values)
                {
                    if (o) o.m_Destroyed = true;
                }
            }
        }
    }

    internal static class AssetFiles
    {
        /// <summary>The file "name" itself, or "name.ext" for any extension.</summary>
        internal static string Find(string dir, string name)
        {
            if (dir == null || !Directory.Exists(dir)) return null;
            string exact = Path.Combine(dir, name);
            if (File.Exists(exact)) return exact;
            foreach (string f in Directory.GetFiles(dir, name + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(f) == name) return f;
            }
            return null;
        }

        internal static Object Load(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".prefab":
                    return ViewLoader.Load(file);
                case ".xml":
                case ".txt":
                    return new TextAsset { name = name, text = File.ReadAllText(file) };
                case ".png":
                    byte[] png = File.ReadAllBytes(file);
                    return new Texture2D { name = name, width = BigEndian(png, 16), height = BigEndian(png, 20) };
                case ".wav":
                    // Only the name is kept and no samples are read, unlike a Unity AudioClip,
                    // which carries the sound's data.
                    return new AudioClip { name = name };
                case ".mat":
                    Material mat = new Material { name = name };
                    foreach (string line in File.ReadAllLines(file))
                    {
                        string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length == 2) mat.SetFloat(parts[0], float.Parse(parts[1], CultureInfo.InvariantCulture));
                    }
                    return mat;
            }
            return null;
        }

        static int BigEndian(byte[] b, int at)
        {
            return b.Length < at + 4 ? 0 : (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
        }
    }
}
