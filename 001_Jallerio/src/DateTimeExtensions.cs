/*
 * Formats how long ago a local time was, in minute, hour or day units.
 */
using System;

/// <summary>
/// DateTimeの便利メソッド
/// </summary>
public static class DateTimeExtensions
{
	/// <summary>
	/// 今からどれだけ前か("5分前"、"3時間前"、"2日前")
	/// </summary>
	public static string GetLastTime(this DateTime self)
	{
		TimeSpan span = DateTime.Now - self;
		// Future times show 0 minutes; 90 minutes shows as 1 hour.
		if (span.TotalHours < 1) return Math.Max(0, (int)span.TotalMinutes) + "分前";
		if (span.TotalDays < 1) return (int)span.TotalHours + "時間前";
		return (int)span.TotalDays + "日前";
	}
}
