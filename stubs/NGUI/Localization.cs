// Stand-in for NGUI's Localization: there are no localisation tables here, so each key answers itself.
public static class Localization
{
	public static string language { get; set; } = "Japanese";

	public static string Get(string key) => key;
	public static string Get(string key, bool warnIfMissing) => key;
	public static string Format(string key, params object[] parameters) => string.Format(Get(key), parameters);
}
