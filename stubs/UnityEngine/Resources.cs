// Stand-in for UnityEngine.Resources: there are no assets, so a load gives a blank placeholder named after
// the path's last part (a prefab carries the game's MonoBehaviour of that name where there is one).
using System;
using System.Collections.Generic;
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

		public static Object[] LoadAll(string path) => new Object[0];

		internal static void Forget() => loaded.Clear();
	}
}
