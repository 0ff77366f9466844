/// <summary>
/// 認証トークンの持ち主(APIの応答ごとに新しいトークンに入れ替える)
/// </summary>
public interface IAccessTokenContainer
{
	string AccessToken { get; set; }
}
