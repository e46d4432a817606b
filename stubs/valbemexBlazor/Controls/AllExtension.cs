// Stand-in for the maker's valbemexBlazor.Controls.AllExtension: null-safe helpers on values.
namespace valbemexBlazor.Controls;

public static class AllExtension
{
    public static bool isEmpty(this string? value) => string.IsNullOrWhiteSpace(value);

    public static bool isEmpty(this short value) => value == 0;

    public static string toString(this object? value) => value?.ToString() ?? "";

    public static bool equals(this string? value, string? other)
        => string.Equals(value ?? "", other ?? "", StringComparison.OrdinalIgnoreCase);
}
