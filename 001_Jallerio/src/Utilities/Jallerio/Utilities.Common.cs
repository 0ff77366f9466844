using System;

namespace Utilities.Jallerio {
	public static class Common {
		static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Unix時刻(秒)
		/// </summary>
		public static long GetUnixTime(DateTime dateTime) {
			return (long)(dateTime.ToUniversalTime() - UnixEpoch).TotalSeconds;
		}
	}
}
