// Stand-in for the maker's valbemexBlazor.Controls.AllExtension: null-safe helpers on values, and
// SQL literals of them (toSql) for the queries the pages build.
using System.Globalization;

namespace valbemexBlazor.Controls;

public static class AllExtension
{
    public static bool isEmpty(this string? value) => string.IsNullOrWhiteSpace(value);

    public static bool isEmpty(this short value) => value == 0;

    public static string toString(this object? value) => value?.ToString() ?? "";

    public static int toInteger(this int? value) => value ?? 0;

    public static bool equals(this string? value, string? other)
        => string.Equals(value ?? "", other ?? "", StringComparison.OrdinalIgnoreCase);

    /// <summary>A quoted text literal; an empty text is NULL, or '' when nullIfEmpty is false.</summary>
    public static string toSql(this string? value, string type = "S", bool nullIfEmpty = true)
        => value.isEmpty() ? (nullIfEmpty ? "NULL" : "''") : "'" + value!.Replace("'", "''") + "'";

    /// <summary>A number literal; 0 is NULL when nullIfEmpty is true.</summary>
    public static string toSql(this int value, string type = "N", bool nullIfEmpty = false)
        => nullIfEmpty && value == 0 ? "NULL" : value.ToString(CultureInfo.InvariantCulture);

    public static string toSql(this short value, string type = "N", bool nullIfEmpty = false)
        => ((int)value).toSql(type, nullIfEmpty);
}
