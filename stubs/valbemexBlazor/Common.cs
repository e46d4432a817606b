// Stand-in for the maker's valbemexBlazor.Common: the session values the ERP shell keeps in the
// browser (financial year, company, state). Here the host hands them over from its settings.
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using valbemexBlazor.Controls;

namespace valbemexBlazor;

public static class Common
{
    /// <summary>The host's session settings (S_DATE, E_DATE, CMP_NAME, STATE_ID, REQD_CESS).</summary>
    public static IConfiguration? Session { get; set; }

    public static Task<string> GetValue(string key, IJSRuntime? js = null, string def = "")
        => Task.FromResult(Session?[key] ?? def);

    /// <summary>
    /// A company-level table (the company's settings CO_SETT, its tax table M_TAX), which lives
    /// beside the year schemas in the schema COMPANY.
    /// </summary>
    public static string IncludeCompId(string table) => "COMPANY." + table;

    /// <summary>The column of the list with the name given.</summary>
    public static DGColumn GetColumn(List<DGColumn> columns, string name) => columns.GetColumn(name);
}
