/*
 * Gives the current Unix time in seconds as a double, keeping sub-second precision.
 */
using System;

namespace TALNETRO
{
	public static class Utilities
	{
		/// <summary>
		/// Seconds since 1970-01-01 UTC.
		/// </summary>
		public static double GetUTCTimeStamp()
		{
			// Subtracting two UTC values avoids any local time zone offset; TotalSeconds keeps the
			// fraction.
			return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		}
	}
}
