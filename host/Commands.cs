// Further typed commands: `call` runs a game method where no screen in the build calls it yet, and object paths
// may name the n-th of same-named children ("Grid/Button(Clone)[1]", counted from 0).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

namespace Jallerio.Host
{
	public static class Commands
	{
		/// <summary>An active object by path; a part "name[i]" is the i-th child of that name.</summary>
		public static GameObject Find(string path)
		{
			if (!path.Contains("[")) return GameObject.Find(path);
			Transform t = null;
			foreach (var part in path.Trim('/').Split('/'))
			{
				string name = part;
				int open = part.LastIndexOf('['), index = 0;
				if (open > 0 && part.EndsWith("]") && int.TryParse(part.Substring(open + 1, part.Length - open - 2), out index)) name = part.Substring(0, open);
				var candidates = t == null ? Engine.Roots().Select(g => g.transform) : t.Cast<Transform>();
				t = candidates.Where(c => c.name == name).Skip(index).FirstOrDefault();
				if (t == null) return null;
			}
			return t.gameObject.activeInHierarchy ? t.gameObject : null;
		}

		/// <summary>
		/// call Type.Method [args]: a public method of a game type (an instance one on the first active object
		/// carrying it), with the words as its first arguments (the rest take their defaults). Callback arguments
		/// print when called, a returned observable is subscribed and prints what it sends, other results print.
		/// </summary>
		public static void Call(string line, TextWriter output)
		{
			var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).ToArray();
			int dot = words.Length > 0 ? words[0].LastIndexOf('.') : -1;
			var type = dot > 0 ? typeof(DialogManager).Assembly.GetTypes().FirstOrDefault(t => t.FullName == words[0].Substring(0, dot)) : null;
			var method = type?.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance)
				.FirstOrDefault(m => m.Name == words[0].Substring(dot + 1) && m.GetParameters().Length >= words.Length - 1
					&& m.GetParameters().Skip(words.Length - 1).All(p => p.IsOptional || IsCallback(p.ParameterType)));
			if (method == null) { output.WriteLine("usage: call <Type>.<Method> [args] (a public method of a game type)"); return; }
			// an instance method of a type that is no component runs on the type's static Current (SROptions, the debug panel's options)
			var target = method.IsStatic ? null : typeof(Component).IsAssignableFrom(type) ? UnityEngine.Object.FindObjectOfType(type) : type.GetProperty("Current", BindingFlags.Public | BindingFlags.Static)?.GetValue(null);
			if (!method.IsStatic && target == null) { output.WriteLine("no active " + type.Name); return; }
			var args = method.GetParameters().Select((p, i) =>
				IsCallback(p.ParameterType) ? Callback(p.ParameterType, p.Name, output)
				: i + 1 < words.Length ? Convert(words[i + 1], p.ParameterType)
				: p.DefaultValue).ToArray();
			var result = method.Invoke(target, args);
			var observable = result?.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IObservable<>));
			if (observable != null) typeof(Commands).GetMethod(nameof(Print), BindingFlags.NonPublic | BindingFlags.Static)
				.MakeGenericMethod(observable.GetGenericArguments()).Invoke(null, new[] { result, words[0], output });
			else if (method.ReturnType != typeof(void)) output.WriteLine(words[0] + " -> " + (result is System.Collections.IDictionary d
				? "{" + string.Join(", ", d.Keys.Cast<object>().Select(k => k + "=" + d[k])) + "}" : result ?? "null"));
		}

		static bool IsCallback(Type type) => typeof(Delegate).IsAssignableFrom(type) && type.GetMethod("Invoke").GetParameters().Length == 0;

		static Delegate Callback(Type type, string name, TextWriter output)
		{
			Action print = () => output.WriteLine("callback " + name);
			return Delegate.CreateDelegate(type, print.Target, print.Method);
		}

		/// <summary>send's word as the type of the one parameter of the method it reaches on the object (as it is where that is a string).</summary>
		public static object Word(GameObject target, string method, string word)
		{
			var type = target.GetComponents<MonoBehaviour>().SelectMany(c => c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				.FirstOrDefault(m => m.Name == method && m.GetParameters().Length == 1)?.GetParameters()[0].ParameterType;
			return type == null || type == typeof(string) || type == typeof(object) ? word : Convert(word, type);
		}

		static object Convert(string word, Type type)
		{
			if (type.IsEnum) return Enum.Parse(type, word);
			if (type == typeof(GameObject)) return Find(word);
			if (typeof(Component).IsAssignableFrom(type)) return Find(word)?.GetComponent(type);
			if (type == typeof(Vector2)) { var xy = word.Split(',').Select(w => (float)Convert(w, typeof(float))).ToArray(); return new Vector2(xy[0], xy[1]); }
			// Type.Method: what a game type's static method without parameters returns, e.g. AdConfig+Interstitial.GameClear
			var factory = !type.IsPrimitive && type != typeof(string) && word.LastIndexOf('.') > 0 ? typeof(DialogManager).Assembly.GetType(word.Substring(0, word.LastIndexOf('.')))?.GetMethod(word.Substring(word.LastIndexOf('.') + 1), Type.EmptyTypes) : null;
			if (factory != null && factory.IsStatic && type.IsAssignableFrom(factory.ReturnType)) return factory.Invoke(null, null);
			return System.Convert.ChangeType(word, type, System.Globalization.CultureInfo.InvariantCulture);
		}

		static void Print<T>(IObservable<T> source, string name, TextWriter output)
		{
			UniRx.ObservableExtensions.Subscribe(source, v => output.WriteLine(name + " -> " + v), e => output.WriteLine(name + " error " + e.Message), () => output.WriteLine(name + " completed"));
		}
	}
}
