// Stand-in for NGUI's Localization: there are no localisation tables here, so a key is its own text, and a
// format's text is its key followed by its parameters.
using System.Linq;

public static class Localization
{
	public static string Get(string key, bool warnIfMissing = true) => key;
	public static string Format(string key, params object[] parameters) => string.Join(" ", new object[] { Get(key) }.Concat(parameters));
	public static string language { get; set; } = "Japanese";
}
