/// <summary>
/// お知らせパネルのタブ(お知らせ、ログ)
/// </summary>
public enum NoticeTab
{
	Information,
	Log
}
