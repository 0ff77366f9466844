// Stand-in for NGUI's Localization: there are no localisation tables here, so a key is its own text.
public static class Localization
{
	public static string Get(string key, bool warnIfMissing = true) => key;
	public static string Format(string key, params object[] parameters) => string.Format(Get(key), parameters);
	public static string language { get; set; } = "Japanese";
}
