/*
 * Carries a failed API call; the message reads "path : error".
 */
using System;

/// <summary>
/// API通信の失敗(接続エラー、サーバーのエラー応答)
/// </summary>
public class ApiErrorException : Exception
{
	public ApiErrorException(string path, string error) : base(path + " : " + error)
	{
	}
}
