// Stand-in for UnityEngine.Resources: there are no assets, so a load gives a blank placeholder named after
// the path's last part (a prefab carries the game's MonoBehaviour of that name where there is one).
// LoadAll(folder) gives one per asset that the game's listing "Resources.txt" (embedded in its assembly) names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path, Type type)
		{
			string key = type.FullName + ":" + path;
			if (loaded.TryGetValue(key, out var cached) && cached != null) return cached;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			Object asset = null;
			if (type == typeof(Object) || type == typeof(GameObject)) asset = Engine.Resource(path, name);
			else if (typeof(Component).IsAssignableFrom(type)) asset = Engine.Prefab(name, type).GetComponent(type);
			else if (!type.IsAbstract && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				asset = (Object)Activator.CreateInstance(type, true);
				asset.name = name;
			}
			loaded[key] = asset;
			return asset;
		}

		public static Object[] LoadAll(string path)
		{
			return Listing().Where(p => p.StartsWith(path.TrimEnd('/') + "/", StringComparison.Ordinal) && AssetType(p) != null)
				.Select(p => Load(p.Substring(0, p.Length - Path.GetExtension(p).Length), AssetType(p))).ToArray();
		}

		static Type AssetType(string file)
		{
			switch (Path.GetExtension(file))
			{
				case ".ogg": case ".wav": case ".mp3": return typeof(AudioClip);
				default: return null;
			}
		}

		static List<string> listing;

		/// <summary>The asset paths that a loaded assembly lists in its embedded "Resources.txt" (one a line, '#' comments).</summary>
		static List<string> Listing()
		{
			if (listing != null) return listing;
			listing = new List<string>();
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
				using (var stream = assembly.GetManifestResourceStream("Resources.txt"))
					if (stream != null)
						listing.AddRange(new StreamReader(stream).ReadToEnd().Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && l[0] != '#'));
			return listing;
		}

		internal static void Forget() => loaded.Clear();
	}
}
