/// <summary>
/// ショップ画面
/// </summary>
public class ShopLogic : BaseLogic
{
	/// <summary>
	/// ショップの並び(宝玉、コイン、スタミナ)
	/// </summary>
	public enum ShopLineupEnum
	{
		Money,
		GameCurrency,
		Stamina
	}

	/// <summary>
	/// ショップを開いた時に見せる並び(開く前に決める)
	/// </summary>
	public static ShopLineupEnum DefaultShopLineupEnum = ShopLineupEnum.Money;
}
