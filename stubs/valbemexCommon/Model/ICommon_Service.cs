// Stand-in for the maker's valbemexCommon library: the common lists and settings service and its
// row types, read from the M_STD_LIST and M_APP_SETTINGS tables of stubs/Database.
using DataAccessLib;

namespace valbemexCommon.Model;

/// <summary>One entry of a fixed list (LIST_NAME) such as UNIT_TYPE.</summary>
public class M_STD_LIST
{
    public byte STD_ID { get; set; }
    public string? STD_VALUE { get; set; }
    /// <summary>For pay types: the account type id of the parties the type is paid by.</summary>
    public int NUM_VALUE { get; set; }
}

/// <summary>A setting of a page: NAME and VALUE, or a FROM_VAL to TO_VAL pair.</summary>
public class M_APP_SETTINGS
{
    public string? NAME { get; set; }
    public string? VALUE { get; set; }
    public string? FROM_VAL { get; set; }
    public string? TO_VAL { get; set; }
}

/// <summary>How a menu prints: the procedure giving the rows and the workbook they go into.</summary>
public class M_PRINT_SETUP
{
    public string? SP_NAME { get; set; }
    public string? XLS_FILE_NAME { get; set; }
    public bool DIRECT_PRINT { get; set; }
    public string? DEFAULT_PRINTER { get; set; }
    public byte NO_OF_COPY { get; set; }
}

public interface ICommon_Service
{
    Task<List<M_STD_LIST>> GetStdList(string lCardName, string cWhere = "", string cOrderBy = "");
    Task<List<M_APP_SETTINGS>> GetDefValues(string pageName);
    List<M_STD_LIST> QryMonthList();
}

public class Common_Service(ISqlDataAccess db) : ICommon_Service
{
    /// <summary>The entries of a list; cWhere adds a condition and cOrderBy replaces the order by STD_ID.</summary>
    public Task<List<M_STD_LIST>> GetStdList(string lCardName, string cWhere = "", string cOrderBy = "")
        => db.LoadDataAsync<M_STD_LIST>(
            "SELECT STD_ID, STD_VALUE, NUM_VALUE FROM @YEAR.M_STD_LIST WHERE LIST_NAME = @lCardName"
            + (string.IsNullOrWhiteSpace(cWhere) ? "" : $" AND ({cWhere})")
            + " ORDER BY " + (string.IsNullOrWhiteSpace(cOrderBy) ? "STD_ID" : cOrderBy),
            new { lCardName });

    /// <summary>The settings of a page (its menu name).</summary>
    public Task<List<M_APP_SETTINGS>> GetDefValues(string pageName)
        => db.LoadDataAsync<M_APP_SETTINGS>(
            "SELECT NAME, VALUE, FROM_VAL, TO_VAL FROM @YEAR.M_APP_SETTINGS WHERE MENU_NAME = @pageName ORDER BY ID",
            new { pageName });

    /// <summary>The months, numbered 1 (January) to 12.</summary>
    public List<M_STD_LIST> QryMonthList()
        => Enumerable.Range(1, 12).Select(m => new M_STD_LIST
            { STD_ID = (byte)m, STD_VALUE = System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(m) }).ToList();
}
