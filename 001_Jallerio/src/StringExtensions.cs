/// <summary>
/// ローカライズ文字列の置き換え
/// </summary>
public static class StringExtensions
{
	/// <summary>
	/// %%COIN%% をコイン数(3桁区切り)にする
	/// </summary>
	public static string ReplaceCoin(this string text, int coin)
	{
		return text.Replace("%%COIN%%", coin.ToString("#,0"));
	}

	/// <summary>
	/// %%GEM%% を宝玉の数(3桁区切り)にする
	/// </summary>
	public static string ReplaceGem(this string text, int gem)
	{
		return text.Replace("%%GEM%%", gem.ToString("#,0"));
	}

	/// <summary>
	/// %%COUNT%% をアイテムの個数にする
	/// </summary>
	public static string ReplaceItem(this string text, int count)
	{
		return text.Replace("%%COUNT%%", count.ToString("D"));
	}
}
