// Stand-in for UnityEngine's Resources: text files from the Resources folder beside the program as TextAssets,
// blank placeholders for other asset kinds, and FindObjectsOfTypeAll.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] s_TextExtensions = { ".json", ".txt", ".bytes" };
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        internal static void ResetStatics()
        {
            s_Cache.Clear();
        }

        static string Folder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            return Load(path, null);
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            string key = path + "|" + (systemTypeInstance == null ? "" : systemTypeInstance.FullName);
            Object cached;
            if (s_Cache.TryGetValue(key, out cached) && Object.IsAlive(cached))
            {
                return cached;
            }
            Object loaded = LoadUncached(path, systemTypeInstance);
            if ((object)loaded != null)
            {
                s_Cache[key] = loaded;
            }
            return loaded;
        }

        static Object LoadUncached(string path, Type type)
        {
            string baseName = Path.GetFileName(path);
            if (type == null || type == typeof(Object) || type == typeof(TextAsset))
            {
                foreach (string ext in s_TextExtensions)
                {
                    string file = Path.Combine(Folder, path + ext);
                    if (File.Exists(file))
                    {
                        TextAsset ta = new TextAsset();
                        ta.m_Text = File.ReadAllText(file);
                        ta.m_Name = baseName;
                        return ta;
                    }
                }
                if (type == typeof(TextAsset))
                {
                    return null;
                }
            }
            if (type == null || type == typeof(Object))
            {
                // Untyped: the kind of asset is told by a (possibly empty) file of that name and a known extension.
                type = KindOfFile(path);
                if (type == null)
                {
                    return null;
                }
            }
            // A type given by the caller, other than TextAsset, gets an object whether or not any
            // file exists at the path; Unity's Resources.Load gives null when nothing of that type
            // is found there.
            if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract)
            {
                return null;
            }
            if (type == typeof(GameObject))
            {
                // A prefab comes back as an empty GameObject named after the last part of the
                // path, without the components and children the prefab holds in Unity; a Component
                // type gets a new GameObject holding just that component.
                return new GameObject(baseName, true);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = new GameObject(baseName, true);
                return prefab.AddComponent(type);
            }
            Object o;
            try
            {
                o = (Object)Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                o = (Object)RuntimeHelpers.GetUninitializedObject(type);
                o.m_InstanceId = Object.NewInstanceId();
            }
            o.m_Name = baseName;
            return o;
        }

        static Type KindOfFile(string path)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Folder, path));
            string name = Path.GetFileName(path);
            if (dir == null || !Directory.Exists(dir))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(dir, name + ".*"))
            {
                switch (Path.GetExtension(file).ToLowerInvariant())
                {
                    case ".prefab":
                        return typeof(GameObject);
                    case ".ttf":
                    case ".otf":
                    case ".fontsettings":
                        return typeof(Font);
                    case ".shader":
                        return typeof(Shader);
                    case ".png":
                    case ".jpg":
                    case ".tga":
                    case ".psd":
                        return typeof(Texture2D);
                    case ".wav":
                    case ".ogg":
                    case ".mp3":
                        return typeof(AudioClip);
                    case ".mat":
                        return typeof(Material);
                    case ".guiskin":
                        return typeof(GUISkin);
                }
            }
            return null;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return (T[])Engine.FindObjects(typeof(T), true);
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return Engine.FindObjects(type, true);
        }
    }
}
