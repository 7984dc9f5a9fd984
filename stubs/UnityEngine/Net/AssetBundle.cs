// Engine stand-in: UnityEngine.AssetBundle, a bundle that is a folder (local, or downloaded) or an empty bundle of blank assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".gif" };
        static readonly string[] textExtensions = { ".txt", ".bytes", ".json", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };

        readonly string folder;
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        // folder: the folder whose files are the bundle's assets, or null for an empty bundle.
        internal AssetBundle(string bundleName, string folder)
        {
            name = bundleName;
            this.folder = folder;
        }

        // The main asset of a folder is its first file; an empty bundle's is a blank texture,
        // the asset most of the game's bundles carry.
        public Object mainAsset
        {
            get
            {
                string first = GetAllAssetNames().FirstOrDefault();
                return first != null ? LoadAsset(first, typeof(Object)) : LoadAsset(MainName, typeof(Texture2D));
            }
        }

        string MainName => string.IsNullOrEmpty(name) ? "mainAsset" : name;

        public string[] GetAllAssetNames()
        {
            if (folder == null || !Directory.Exists(folder))
            {
                return new string[0];
            }
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Select(AssetName)
                .OrderBy(n => n, StringComparer.Ordinal)
                .ToArray();
        }

        public bool Contains(string name)
        {
            return FindFile(name) != null;
        }

        public Object Load(string name, Type type)
        {
            return LoadAsset(name, type);
        }

        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            return new AssetBundleRequest(LoadAsset(name, type));
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            return new AssetBundleRequest(LoadAsset(name, type));
        }

        // The same name and type give the same object until the bundle is unloaded.
        public Object LoadAsset(string name, Type type)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            type = type ?? typeof(Object);
            string key = type.FullName + "|" + name.ToLowerInvariant();
            if (loaded.TryGetValue(key, out var asset) && asset != null)
            {
                return asset;
            }
            asset = Make(name, type, FindFile(name));
            if (asset != null)
            {
                loaded[key] = asset;
            }
            return asset;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (var asset in loaded.Values)
                {
                    if (asset != null)
                    {
                        Destroy(asset);
                    }
                }
            }
            loaded.Clear();
            DestroyImmediate(this);
        }

        Object Make(string name, Type type, string file)
        {
            string shortName = Path.GetFileNameWithoutExtension(name.Replace('\\', '/'));
            Type made = Concrete(type, Path.GetExtension(file ?? name).ToLowerInvariant());
            if (made == null)
            {
                return null;
            }
            Object asset;
            if (typeof(TextAsset).IsAssignableFrom(made))
            {
                // A text asset is only what the folder holds.
                if (file == null)
                {
                    return null;
                }
                asset = new TextAsset(File.ReadAllBytes(file));
            }
            else if (made == typeof(Texture2D))
            {
                var texture = new Texture2D(2, 2);
                if (file != null)
                {
                    texture.LoadImage(File.ReadAllBytes(file));
                }
                asset = texture;
            }
            else if (made == typeof(GameObject))
            {
                asset = StandIn.Host.MakePlaceholder(shortName);
                // The host fills a bundle prefab whose root component runs by itself, as it does a Resources prefab.
                StandIn.Host.PrefabBuilder?.Invoke("AssetBundle/" + shortName, (GameObject)asset);
            }
            else if (typeof(Component).IsAssignableFrom(made))
            {
                asset = StandIn.Host.MakePlaceholder(shortName).GetComponent(made);
            }
            else if (typeof(AssetBundle).IsAssignableFrom(made))
            {
                return null;
            }
            else
            {
                return StandIn.SerializedData.BlankAsset(made, shortName);
            }
            if (asset != null && !(asset is Component))
            {
                asset.name = shortName;
            }
            return asset;
        }

        // The type to make for a request: the asked type when it can be made; for Object or an
        // abstract type, what the file's extension says (image -> Texture2D, text -> TextAsset,
        // other -> GameObject) when that fits, else Texture2D when that fits.
        static Type Concrete(Type type, string extension)
        {
            if (!type.IsAbstract && type != typeof(Object) && type != typeof(Texture) || typeof(Component).IsAssignableFrom(type))
            {
                return type;
            }
            Type guess = imageExtensions.Contains(extension) ? typeof(Texture2D)
                : textExtensions.Contains(extension) ? typeof(TextAsset)
                : typeof(GameObject);
            if (type.IsAssignableFrom(guess))
            {
                return guess;
            }
            return type.IsAssignableFrom(typeof(Texture2D)) ? typeof(Texture2D) : null;
        }

        string FindFile(string name)
        {
            if (folder == null || string.IsNullOrEmpty(name) || !Directory.Exists(folder))
            {
                return null;
            }
            string wanted = name.Replace('\\', '/').ToLowerInvariant();
            foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                string asset = AssetName(file);
                string fileName = Path.GetFileName(asset);
                if (asset == wanted || StripExtension(asset) == wanted || fileName == wanted || StripExtension(fileName) == wanted)
                {
                    return file;
                }
            }
            return null;
        }

        string AssetName(string file)
        {
            return Path.GetRelativePath(folder, file).Replace('\\', '/').ToLowerInvariant();
        }

        static string StripExtension(string path)
        {
            string extension = Path.GetExtension(path);
            return extension.Length > 0 ? path.Substring(0, path.Length - extension.Length) : path;
        }
    }
}
