// Stand-in for the engine's Resources: loads assets from a folder (EngineLoop.ResourcesPath, by default
// <program folder>/Resources). "a/b" is the file a/b.<ext>, case-insensitively. By extension:
// .view -> GameObject prefab (see ViewLoader); .png/.jpg/.jpeg/.tga -> Texture2D (size from the header,
// pixels blank); .wav/.ogg/.mp3 -> AudioClip (silent); .mat -> Material (its text names the shader:
// Shader "name"); .anim -> AnimationClip (plain text, one "key = value" a line: length in seconds,
// wrapMode); anything else -> TextAsset. No file -> null.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly object s_Lock = new object();
		static string s_Root;
		static Dictionary<string, List<string>> s_Index;
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.Ordinal);
		static readonly Dictionary<Object, string> s_CachedFile = new Dictionary<Object, string>();
		static readonly HashSet<string> s_Loading = new HashSet<string>(StringComparer.Ordinal);

		internal static string Root
		{
			get { return s_Root ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
			set
			{
				lock (s_Lock)
				{
					s_Root = value;
					s_Index = null;
					ClearCache();
				}
			}
		}

		static string Key(string path)
		{
			return path.Replace('\\', '/').Trim('/').ToLowerInvariant();
		}

		static Dictionary<string, List<string>> Index
		{
			get
			{
				if (s_Index != null)
					return s_Index;
				Dictionary<string, List<string>> index = new Dictionary<string, List<string>>(StringComparer.Ordinal);
				string root = Root;
				if (Directory.Exists(root))
				{
					List<string> files = new List<string>(Directory.GetFiles(root, "*", SearchOption.AllDirectories));
					files.Sort(StringComparer.Ordinal);
					foreach (string file in files)
					{
						string rel = Path.GetRelativePath(root, file).Replace('\\', '/');
						string ext = Path.GetExtension(rel);
						if (ext.Length > 0)
							rel = rel.Substring(0, rel.Length - ext.Length);
						string key = Key(rel);
						List<string> list;
						if (!index.TryGetValue(key, out list))
							index[key] = list = new List<string>();
						if (IsView(file))
							list.Insert(0, file);
						else
							list.Add(file);
					}
				}
				s_Index = index;
				return index;
			}
		}

		static bool IsView(string file)
		{
			return file.EndsWith(".view", StringComparison.OrdinalIgnoreCase);
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null)
				return null;
			Type type = systemTypeInstance ?? typeof(Object);
			lock (s_Lock)
			{
				List<string> files;
				if (!Index.TryGetValue(Key(path), out files))
					return null;
				foreach (string file in files)
				{
					Object asset = LoadFile(file);
					if ((object)asset == null)
						continue;
					if (type.IsInstanceOfType(asset))
						return asset;
					GameObject go = asset as GameObject;
					if ((object)go != null && typeof(Component).IsAssignableFrom(type))
					{
						Component c = go.GetComponent(type);
						if ((object)c != null)
							return c;
					}
				}
				return null;
			}
		}

		public static Object[] LoadAll(string path)
		{
			return LoadAll(path, typeof(Object));
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> found = new List<Object>();
			lock (s_Lock)
			{
				string key = Key(path ?? string.Empty);
				string prefix = key.Length == 0 ? string.Empty : key + "/";
				List<string> keys = new List<string>(Index.Keys);
				keys.Sort(StringComparer.Ordinal);
				foreach (string k in keys)
				{
					if (k != key && !k.StartsWith(prefix, StringComparison.Ordinal))
						continue;
					foreach (string file in Index[k])
					{
						Object asset = LoadFile(file);
						if ((object)asset != null && systemTypeInstance.IsInstanceOfType(asset))
							found.Add(asset);
					}
				}
			}
			return Object.ToTypedArray(found, systemTypeInstance);
		}

		public static ResourceRequest LoadAsync(string path)
		{
			ResourceRequest r = new ResourceRequest();
			// The load happens at once, on the calling thread, and the request is done before it
			// is returned. Unity loads asynchronously and reports isDone only once the asset is
			// ready.
			r.m_Asset = Load(path);
			r.m_IsDone = true;
			return r;
		}

		// Editor only in the engine: the player finds nothing.
		public static T LoadAssetAtPath<T>(string assetPath) where T : Object
		{
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Every cached asset is dropped, whether still referenced or not, so the next Load of
			// the same path reads the file again and returns a new object. Unity unloads only
			// assets nothing references, and does it as an asynchronous operation.
			ClearCache();
			AsyncOperation op = new AsyncOperation();
			op.m_IsDone = true;
			return op;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			if ((object)assetToUnload != null)
				Forget(assetToUnload);
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> found = new List<Object>();
			HashSet<Object> seen = new HashSet<Object>();
			List<GameObject> gos = EngineLoop.AllSceneObjects(true);
			List<Object> assets;
			lock (s_Lock)
				assets = new List<Object>(s_Cache.Values);
			foreach (Object a in assets)
			{
				GameObject prefab = a as GameObject;
				if ((object)prefab != null)
					foreach (Component t in prefab.GetComponentsInChildren(typeof(Transform), true))
						gos.Add(t.gameObject);
				else if (type.IsInstanceOfType(a) && seen.Add(a))
					found.Add(a);
			}
			foreach (GameObject go in gos)
			{
				if (go.m_Destroyed)
					continue;
				if (type.IsInstanceOfType(go) && seen.Add(go))
					found.Add(go);
				foreach (Component c in go.m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c) && seen.Add(c))
						found.Add(c);
			}
			return Object.ToTypedArray(found, type);
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			return (T[])FindObjectsOfTypeAll(typeof(T));
		}

		// ---- files ----

		static Object LoadFile(string file)
		{
			Object asset;
			if (s_Cache.TryGetValue(file, out asset) && !asset.m_Destroyed)
				return asset;
			if (!s_Loading.Add(file))
			{
				Debug.LogWarning("Resources: " + file + " refers to itself");
				return null;
			}
			try
			{
				asset = Read(file);
			}
			catch (Exception e)
			{
				Debug.LogError("Resources: cannot load " + file + ": " + e.Message);
				asset = null;
			}
			finally
			{
				s_Loading.Remove(file);
			}
			if ((object)asset == null)
				return null;
			s_Cache[file] = asset;
			s_CachedFile[asset] = file;
			return asset;
		}

		static Object Read(string file)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			string ext = Path.GetExtension(file).ToLowerInvariant();
			switch (ext)
			{
				case ".view":
					return ViewLoader.Load(file);
				case ".mat":
					Material mat = new Material(File.ReadAllText(file));
					mat.name = name;
					return mat;
				case ".png":
				case ".jpg":
				case ".jpeg":
				case ".tga":
					Texture2D tex = new Texture2D(2, 2);
					tex.LoadImage(File.ReadAllBytes(file));
					tex.name = name;
					return tex;
				case ".wav":
				case ".ogg":
				case ".mp3":
					AudioClip clip = new AudioClip();
					clip.name = name;
					return clip;
				case ".anim":
					return ReadClip(file, name);
				default:
					TextAsset text = new TextAsset();
					text.m_Bytes = File.ReadAllBytes(file);
					text.name = name;
					return text;
			}
		}

		// A clip as plain text: "length = 0.8", "wrapMode = Loop"; # starts a comment.
		static AnimationClip ReadClip(string file, string name)
		{
			AnimationClip clip = new AnimationClip();
			clip.name = name;
			foreach (string raw in File.ReadAllLines(file))
			{
				string line = raw.Trim();
				int eq = line.IndexOf('=');
				if (line.Length == 0 || line[0] == '#' || eq < 0)
					continue;
				string key = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
				if (key == "length")
					clip.length = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
				else if (key == "wrapMode")
					clip.wrapMode = (WrapMode)Enum.Parse(typeof(WrapMode), value);
				else
					throw new FormatException("unknown clip key " + key);
			}
			return clip;
		}

		internal static void Forget(Object obj)
		{
			lock (s_Lock)
			{
				string file;
				if (s_CachedFile.TryGetValue(obj, out file))
				{
					s_CachedFile.Remove(obj);
					s_Cache.Remove(file);
				}
			}
		}

		internal static void ClearCache()
		{
			lock (s_Lock)
			{
				s_Cache.Clear();
				s_CachedFile.Clear();
			}
		}
	}
}
