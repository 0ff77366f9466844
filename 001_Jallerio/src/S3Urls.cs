/*
 * Builds the addresses of pages, JSON files and banner images kept under a storage bucket URL.
 * Every public method picks PROD_BUCKET when GameMaster.IsDebugConnectMode is 1 and DEV_BUCKET for
 * any other value, then appends a fixed path. Most paths also take a language suffix from
 * GetSuffix or GetJPorENSuffix, keyed on LanguageConfig.CurrentLanguage. Config.WebURLCredit reads
 * CreditUrl from here.
 */
using System;

using UnityEngine;
public static class S3Urls
{
	/// <summary>
	/// Both bucket fields are public and not readonly, so reassigning one at runtime changes every
	/// URL built afterwards. Each base must end with a slash, because the paths are appended to it
	/// directly.
	/// </summary>
	public static string PROD_BUCKET = "https://s3-ap-northeast-1.amazonaws.com/example-bucket/";

	public static string DEV_BUCKET = "https://s3-ap-northeast-1.amazonaws.com/example-bucket/";

	public static string HelpUrl(string timestamp)
	{
		if (GameMaster.IsDebugConnectMode == 1) {
			return string.Format (PROD_BUCKET + "help{0}/index.html", GetSuffix(LanguageConfig.CurrentLanguage));
		}

		return String.Format(DEV_BUCKET + "help{0}/index.html", GetSuffix(LanguageConfig.CurrentLanguage));
	}
	public static string GetBucket()
	{
		if (GameMaster.IsDebugConnectMode == 1) {
			return PROD_BUCKET;
		}

		return DEV_BUCKET;
	}

	public static string TermUrl()
	{
		if (GameMaster.IsDebugConnectMode == 1) {
			return string.Format (PROD_BUCKET + "Term/term{0}.html", GetSuffix(LanguageConfig.CurrentLanguage));
		}
			
		return String.Format(DEV_BUCKET + "Term/term{0}.html", GetSuffix(LanguageConfig.CurrentLanguage));
	}

	public static string Tokusho()
	{
		if (GameMaster.IsDebugConnectMode == 1) {
			return string.Format (PROD_BUCKET + "tokushoho/tokushoho.html");
		}
			
		return String.Format(DEV_BUCKET + "tokushoho/tokushoho.html");
	}

	public static string Shikinkessai()
	{
		if (GameMaster.IsDebugConnectMode == 1) {
			return string.Format (PROD_BUCKET + "shikinkessaihou/shikinkessaihou.html");
		}

		return String.Format(DEV_BUCKET + "shikinkessaihou/shikinkessaihou.html");
	}

	public static string PrivacyPolisy()
	{
		if (GameMaster.IsDebugConnectMode == 1) {
			return string.Format (PROD_BUCKET + "privacy_policy/privacy_policy{0}.html", GetJPorENSuffix(LanguageConfig.CurrentLanguage));
		}

		return String.Format(DEV_BUCKET + "privacy_policy/privacy_policy{0}.html", GetJPorENSuffix(LanguageConfig.CurrentLanguage));
	}


	public static string GachaPickupUrl()
	{
		if (GameMaster.IsDebugConnectMode == 1) {
			return string.Format (PROD_BUCKET + "gacha_pickup{0}/index.html", GetSuffix(LanguageConfig.CurrentLanguage));
		}

		return String.Format(DEV_BUCKET + "gacha_pickup{0}/index.html", GetSuffix(LanguageConfig.CurrentLanguage));
	}

	public static string GachaProbabilityUrl()
	{
		if (GameMaster.IsDebugConnectMode == 1) {
			return string.Format (PROD_BUCKET + "gacha_probability{0}/index.html", GetSuffix(LanguageConfig.CurrentLanguage));
		}

		return String.Format(DEV_BUCKET + "gacha_probability{0}/index.html", GetSuffix(LanguageConfig.CurrentLanguage));
	}

	public static string CreditUrl()
	{
		if (GameMaster.IsDebugConnectMode == 1) {
			return PROD_BUCKET + "credit/credit.html";
		}

		return (DEV_BUCKET + "credit/credit.html");
	}

	/// <summary>
	/// Only this method uses different file names per branch. Mode 1 reads news{suffix}.json, and
	/// any other mode reads news_dev{suffix}.json.
	/// </summary>
	public static string NewsJsonUrl(string timestamp)
	{
		if (GameMaster.IsDebugConnectMode == 1) {
			return string.Format (PROD_BUCKET + "webview/news{0}.json", GetSuffix(LanguageConfig.CurrentLanguage));
		}

		return string.Format (DEV_BUCKET + "webview/news_dev{0}.json", GetSuffix(LanguageConfig.CurrentLanguage));
	}
	/// <summary>
	/// The banner id goes directly before the suffix. With the current empty suffix, id "12" gives
	/// bucket + "Banner/12.png".
	/// </summary>
	public static string GetBannerURL (string bannerId)
	{
		if (GameMaster.IsDebugConnectMode == 1) {
			return string.Format (PROD_BUCKET + "Banner/{0}{1}.png", bannerId, GetSuffix (LanguageConfig.CurrentLanguage));
		}

		return string.Format (DEV_BUCKET + "Banner/{0}{1}.png", bannerId, GetSuffix (LanguageConfig.CurrentLanguage));
	}

	/// <summary>
	/// Both cases return an empty string, so every language yields the same path; for example,
	/// HelpUrl turns "help{0}" into "help/index.html". Unknown or null language names fall to the
	/// default case.
	/// </summary>
	private static string GetSuffix (string language)
	{
		switch (language) {
		case "Japanese":
			return "";

		default:
			return "";

		}
	}

	/// <summary>
	/// Same shape as GetSuffix, and it also returns an empty string for every language, giving
	/// "privacy_policy/privacy_policy.html".
	/// </summary>
	private static string GetJPorENSuffix (string language)
	{
		switch (language) {
			case "Japanese":
				return "";

		default:
				return "";

		}
	}
}
