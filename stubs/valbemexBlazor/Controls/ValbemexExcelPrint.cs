// Stand-in for the maker's Excel print control (the older flavour's SwfExcelPrint, under a valbemex
// name) and its amount-in-words helper (Nums). The rows go into a workbook written with EPPlus,
// one sheet per document, which the browser downloads (excelForPrint); printing it, and how many
// copies, is then the user's printer's part.
using Microsoft.JSInterop;
using OfficeOpenXml;

namespace valbemexBlazor.Controls;

public static class ValbemexExcelPrint
{
    /// <summary>
    /// Writes the rows into a workbook named xlsFile: a sheet for each value of groupKey (one
    /// document), with a header of the row fields. options: [0] '1' shows the workbook rather than
    /// printing it straight away, [1] the number of copies, [3] '1' previews.
    /// </summary>
    public static Task PrintExcel<T>(IJSRuntime js, string xlsFile, List<T> rows, string groupKey, string options)
        => js.InvokeVoidAsync("excelForPrint", xlsFile, Convert.ToBase64String(Workbook(rows, groupKey))).AsTask();

    internal static byte[] Workbook<T>(List<T> rows, string groupKey)
    {
        var props = typeof(T).GetProperties();
        var key = typeof(T).GetProperty(groupKey);
        using var package = new ExcelPackage();
        foreach (var group in rows.GroupBy(r => key?.GetValue(r)?.ToString() ?? ""))
        {
            var sheet = package.Workbook.Worksheets.Add($"{groupKey} {group.Key}");
            for (int c = 0; c < props.Length; c++)
                sheet.Cells[1, c + 1].Value = props[c].Name;
            int r = 2;
            foreach (var row in group)
            {
                for (int c = 0; c < props.Length; c++)
                    sheet.Cells[r, c + 1].Value = props[c].GetValue(row);
                r++;
            }
        }
        return package.GetAsByteArray();
    }
}

public static class Nums
{
    private static readonly string[] Ones =
    [
        "", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten", "Eleven", "Twelve",
        "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Nineteen",
    ];
    private static readonly string[] Tens = ["", "", "Twenty", "Thirty", "Forty", "Fifty", "Sixty", "Seventy", "Eighty", "Ninety"];

    /// <summary>
    /// The amount in words, in rupees and paise; an Indian culture (such as gu-IN) counts in
    /// lakhs and crores, any other in thousands and millions.
    /// </summary>
    public static string InWords(decimal amount, string culture)
    {
        bool indian = culture.EndsWith("-IN", StringComparison.OrdinalIgnoreCase);
        long rupees = (long)Math.Truncate(Math.Abs(amount));
        int paise = (int)Math.Round((Math.Abs(amount) - rupees) * 100);
        string words = "Rupees " + (rupees == 0 ? "Zero" : Whole(rupees, indian));
        if (paise > 0)
            words += " and Paise " + Whole(paise, indian);
        return (amount < 0 ? "Minus " : "") + words + " Only";
    }

    private static string Whole(long n, bool indian)
    {
        var scales = indian
            ? new (long size, string name)[] { (10_000_000, "Crore"), (100_000, "Lakh"), (1_000, "Thousand"), (100, "Hundred") }
            : new (long size, string name)[] { (1_000_000_000, "Billion"), (1_000_000, "Million"), (1_000, "Thousand"), (100, "Hundred") };
        var parts = new List<string>();
        foreach (var (size, name) in scales)
            if (n >= size)
            {
                parts.Add(Whole(n / size, indian) + " " + name);
                n %= size;
            }
        if (n >= 20)
            parts.Add(Tens[n / 10] + (n % 10 > 0 ? " " + Ones[n % 10] : ""));
        else if (n > 0)
            parts.Add(Ones[n]);
        return string.Join(" ", parts);
    }
}
