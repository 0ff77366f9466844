/// <summary>
/// 動画広告で得られる報酬の種類(Zanki: 残機ボーナス、Favarite: お気に入りキャラのボーナス)
/// </summary>
public enum VideoRewardType
{
	Zanki,
	Favarite
}
