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
}
