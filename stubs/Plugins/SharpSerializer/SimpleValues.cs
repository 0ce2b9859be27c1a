// Stand-in for the SharpSerializer library: the values written as one piece (numbers, text, enums, dates) and their invariant text.
using System;
using System.Globalization;

namespace Polenter.Serialization
{
	internal static class SimpleValues
	{
		public static bool IsSimple(Type type)
		{
			if (type.IsEnum)
			{
				return true;
			}
			if (type.IsPrimitive)
			{
				return type != typeof(IntPtr) && type != typeof(UIntPtr);
			}
			return type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
				|| type == typeof(TimeSpan) || type == typeof(Guid);
		}

		/// <summary>
		/// The value as kept in a graph node: enums by name, everything else as it is.
		/// </summary>
		public static object ToNodeValue(object value)
		{
			return value is Enum ? value.ToString() : value;
		}

		public static string ToText(object value)
		{
			if (value is string text)
			{
				return text;
			}
			if (value is float single)
			{
				return single.ToString("R", CultureInfo.InvariantCulture);
			}
			if (value is double number)
			{
				return number.ToString("R", CultureInfo.InvariantCulture);
			}
			if (value is char character)
			{
				return ((int)character).ToString(CultureInfo.InvariantCulture);
			}
			if (value is DateTime date)
			{
				return date.ToString("o", CultureInfo.InvariantCulture);
			}
			if (value is TimeSpan span)
			{
				return span.ToString("c", CultureInfo.InvariantCulture);
			}
			if (value is Guid guid)
			{
				return guid.ToString("D");
			}
			if (value is bool flag)
			{
				return flag ? "true" : "false";
			}
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Turns a node value (text from XML, a typed value from the binary form) into target.
		/// </summary>
		public static object ToTarget(object value, Type target)
		{
			Type type = Nullable.GetUnderlyingType(target) ?? target;
			if (type == typeof(object) || type.IsInstanceOfType(value))
			{
				return value;
			}
			if (value is string text)
			{
				if (type.IsEnum)
				{
					return Enum.Parse(type, text);
				}
				if (type == typeof(char))
				{
					return (char)int.Parse(text, CultureInfo.InvariantCulture);
				}
				if (type == typeof(bool))
				{
					return bool.Parse(text);
				}
				if (type == typeof(DateTime))
				{
					return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
				}
				if (type == typeof(TimeSpan))
				{
					return TimeSpan.ParseExact(text, "c", CultureInfo.InvariantCulture);
				}
				if (type == typeof(Guid))
				{
					return Guid.Parse(text);
				}
				return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
			}
			if (type.IsEnum)
			{
				return Enum.ToObject(type, value);
			}
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
	}
}
