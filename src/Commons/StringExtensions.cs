using System;
using System.Xml.Linq;

namespace Ixtelin.License.Commons
{


/// <summary>
/// 对<see cref="String"/>的静态帮助类。
/// </summary>
internal static class StringExtensions
{


	/// <summary>
	/// 内容转换为<see cref="XElement"/>。
	/// </summary>
	/// <param name="s">要转换的内容</param>
	/// <returns>转换好的XML对象，如果内容无法转换则返回<c>null</c></returns>
	public static XElement ToXml(this string s)
	{
		try
		{
			var xDocument = XDocument.Parse(s);
			return xDocument.Root;
		}
		catch { return null; }
	}


	/// <summary>
	/// 将枚举类型的文本转换为枚举<see cref="Enum"/>。
	/// </summary>
	/// <typeparam name="T">枚举类型</typeparam>
	/// <param name="s">要转换的内容</param>
	/// <param name="defaultValue">如果<paramref name="s"/>无法转换为枚举时返回的默认值</param>
	/// <returns>转换为的<see cref="Enum"/>对象，如果<paramref name="s"/>无法转换为枚举则返回<paramref name="defaultValue"/></returns>
	public static T ToEnum<T>(this string s, T defaultValue) where T : struct
	{
		T t;
		// Enum.TryParse also accepts numeric text, including numbers that match no named member.
		return !string.IsNullOrEmpty(s) && Enum.TryParse<T>(s, out t) ? t : defaultValue;
	}


	/// <summary>
	/// 内容转换为整数。
	/// </summary>
	/// <param name="s">要转换的内容</param>
	/// <param name="defaultValue">如果<paramref name="s"/>无法转换为整数时返回的默认值</param>
	/// <returns>转换为的整数值，如果<paramref name="s"/>无法转换为整数则返回<paramref name="defaultValue"/></returns>
	public static int ToInt(this string s, int defaultValue = 0)
	{
		int n;
		return !string.IsNullOrEmpty(s) && int.TryParse(s, out n) ? n : defaultValue;
	}


	/// <summary>
	/// 内容转换为<see cref="DateTime"/>。
	/// </summary>
	/// <param name="s">要转换的内容</param>
	/// <param name="defaultValue">如果<paramref name="s"/>无法转换为<see cref="DateTime"/>时返回的默认值</param>
	/// <returns>转换为的<see cref="DateTime"/>对象，如果<paramref name="s"/>无法转换为<see cref="DateTime"/>则返回<paramref name="defaultValue"/></returns>
	public static DateTime ToDateTime(this string s, DateTime? defaultValue = null)
	{
		var dt = defaultValue ?? DateTime.MinValue;
		if (string.IsNullOrEmpty(s)) return dt;

		DateTime tm;
		// Date text is tried first, so a string that parses as a date never reaches the seconds
		// branch.
		if (DateTime.TryParse(s, out tm)) return tm;

		long seconds;
		// A whole number that is not a date is read as seconds since 1970-01-01, so "60" becomes
		// 00:01:00 that day; the result has unspecified kind.
		if (long.TryParse(s, out seconds)) return (new DateTime(1970, 1, 1, 0, 0, 0)).AddSeconds(seconds);

		return dt;
	}


	/// <summary>
	/// 内容转换为当前区域时间的<see cref="DateTime"/>。
	/// </summary>
	/// <param name="s">要转换的内容</param>
	/// <param name="defaultValue">如果<paramref name="s"/>无法转换为<see cref="DateTime"/>时返回的默认值</param>
	/// <returns>转换为的<see cref="DateTime"/>对象，如果<paramref name="s"/>无法转换为<see cref="DateTime"/>则返回<paramref name="defaultValue"/></returns>
	public static DateTime ToLocalTime(this string s, DateTime? defaultValue = null)
	{
		var dt = s.ToDateTime(DateTime.MinValue);
		// MinValue marks failure here, so a parsed value exactly equal to MinValue also returns
		// the default.
		if (dt == DateTime.MinValue) return defaultValue ?? DateTime.MinValue;

		return dt.ToLocalTime();
	}


}


}
