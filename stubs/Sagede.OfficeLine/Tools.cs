// Stand-in for the Sage 100 helper library (Sagede.Core.Tools): not the real product. Conversions
// use the current culture, as the host does; null converts to the type's default.
using System;

namespace Sagede.Core.Tools
{
    public static class ConversionHelper
    {
        public static string ToString(object value) => value == null || value is DBNull ? string.Empty : Convert.ToString(value);
        public static double ToDouble(object value) => value == null || value is DBNull || value as string == "" ? 0 : Convert.ToDouble(value);
        public static short ToInt16(object value) => value == null || value is DBNull || value as string == "" ? (short)0 : Convert.ToInt16(value);
    }

    public static class SqlStrings
    {
        /// <summary>A quoted T-SQL string literal.</summary>
        public static string ToSqlString(string value) => "'" + (value ?? string.Empty).Replace("'", "''") + "'";
    }

    public static class Extensions
    {
        public static DateTime ToDateTime(this object value) => value is DateTime d ? d : Convert.ToDateTime(value);
        public static short ToInt16(this object value) => ConversionHelper.ToInt16(value);
        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);
    }
}
