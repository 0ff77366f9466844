// Stand-in for the Firebase Unity SDK (FirebaseApp, Remote Config, Analytics): there is no Firebase
// project here. Remote Config answers the defaults the game sets and a fetch completes with nothing new;
// Analytics writes each event to standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Firebase
{
	public enum DependencyStatus { Available }

	public static class FirebaseApp
	{
		public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
	}
}

namespace Firebase.RemoteConfig
{
	public struct ConfigValue
	{
		readonly string value;

		internal ConfigValue(string value) { this.value = value; }

		public string StringValue => value ?? "";
		public long LongValue => long.TryParse(StringValue, NumberStyles.Any, CultureInfo.InvariantCulture, out long v) ? v : 0;
		public double DoubleValue => double.TryParse(StringValue, NumberStyles.Any, CultureInfo.InvariantCulture, out double v) ? v : 0;
	}

	public static class FirebaseRemoteConfig
	{
		static readonly Dictionary<string, string> defaults = new Dictionary<string, string>();

		public static void SetDefaults(IDictionary<string, object> values)
		{
			defaults.Clear();
			foreach (var kv in values) defaults[kv.Key] = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
		}

		public static ConfigValue GetValue(string key) => new ConfigValue(defaults.TryGetValue(key, out var v) ? v : null);

		public static Task FetchAsync() => Task.FromResult(true);

		public static bool ActivateFetched() => true;
	}
}

namespace Firebase.Analytics
{
	public static class FirebaseAnalytics
	{
		public static string EventLogin => "login";

		public static void LogEvent(string name) => Console.Out.WriteLine("FirebaseAnalytics.LogEvent: " + name);
	}
}
