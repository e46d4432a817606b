// Stand-in for the maker's valbemexBlazor.Controls.AllExtension: null-safe helpers on values, and
// SQL literals of them (toSql) for the queries the pages build.
using System.Globalization;

namespace valbemexBlazor.Controls;

public static class AllExtension
{
    public static bool isEmpty(this string? value) => string.IsNullOrWhiteSpace(value);

    public static bool isEmpty(this short value) => value == 0;

    public static bool isEmpty(this int value) => value == 0;

    public static string toString(this object? value) => value?.ToString() ?? "";

    public static int toInteger(this int? value) => value ?? 0;

    public static int toInteger(this string? value) => int.TryParse(value?.Trim(), out int n) ? n : 0;

    public static decimal toDecimal(this decimal value) => value;

    public static decimal toDecimal(this string? value)
        => decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal n) ? n : 0;

    /// <summary>"True" (in any case) is true; anything else false.</summary>
    public static bool ToBool(this string? value) => bool.TryParse(value?.Trim(), out bool b) && b;

    /// <summary>A date such as "2026/04/01"; text that is no date gives DateTime.MinValue.</summary>
    public static DateTime toDateTime(this string? value)
        => DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : DateTime.MinValue;

    public static DateTime toDateTime(this DateTime value) => value;

    /// <summary>An amount formatted with thousands groups, regrouped the Indian way: 12,34,567.00.</summary>
    public static string toLungNum(this string value)
    {
        var parts = value.Replace(",", "").Split('.');
        string whole = parts[0].TrimStart('-');
        string grouped = whole.Length <= 3 ? whole : whole[^3..];
        for (int i = whole.Length - 3; i > 0; i -= 2)
            grouped = whole[Math.Max(0, i - 2)..i] + "," + grouped;
        return (value.StartsWith('-') ? "-" : "") + grouped + (parts.Length > 1 ? "." + parts[1] : "");
    }

    /// <summary>The column of the list with the name given.</summary>
    public static DGColumn GetColumn(this List<DGColumn> columns, string name) => columns.First(c => c.Name == name);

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

    /// <summary>A date literal 'yyyy-MM-dd'; an unset date is NULL.</summary>
    public static string toSql(this DateTime value, string type = "D", bool nullIfEmpty = true)
        => value == DateTime.MinValue && nullIfEmpty ? "NULL" : "'" + value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "'";

    /// <summary>The literal of whatever the value holds.</summary>
    public static string toSql(this object? value, string type = "S", bool nullIfEmpty = true) => value switch
    {
        DateTime d => d.toSql(type, nullIfEmpty),
        int n => n.toSql(type, nullIfEmpty),
        short n => n.toSql(type, nullIfEmpty),
        _ => value?.ToString().toSql(type, nullIfEmpty) ?? "NULL",
    };
}
