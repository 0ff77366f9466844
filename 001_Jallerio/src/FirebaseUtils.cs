using Firebase.Analytics;

/// <summary>
/// Firebase Analytics へのイベント送信
/// </summary>
public static class FirebaseUtils
{
	public static void LogEvent(string name)
	{
		FirebaseAnalytics.LogEvent(name);
	}
}
