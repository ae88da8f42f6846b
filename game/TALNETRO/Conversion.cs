using System.Globalization;

namespace TALNETRO
{
	public static class Conversion
	{
		/// <summary>
		/// Groups thousands with commas, e.g. 1250000 gives "1,250,000".
		/// </summary>
		public static string AddCommas(long value)
		{
			return value.ToString("#,0", CultureInfo.InvariantCulture);
		}
	}
}
