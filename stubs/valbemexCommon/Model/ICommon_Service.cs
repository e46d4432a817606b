// Stand-in for the maker's valbemexCommon library: the common lists service and its row types,
// read from the M_STD_LIST table of stubs/Database.
using DataAccessLib;

namespace valbemexCommon.Model;

/// <summary>One entry of a fixed list (LIST_NAME) such as UNIT_TYPE.</summary>
public class M_STD_LIST
{
    public byte STD_ID { get; set; }
    public string? STD_VALUE { get; set; }
}

public interface ICommon_Service
{
    Task<List<M_STD_LIST>> GetStdList(string lCardName, string cWhere = "", string cOrderBy = "");
}

public class Common_Service(ISqlDataAccess db) : ICommon_Service
{
    /// <summary>The entries of a list; cWhere adds a condition and cOrderBy replaces the order by STD_ID.</summary>
    public Task<List<M_STD_LIST>> GetStdList(string lCardName, string cWhere = "", string cOrderBy = "")
        => db.LoadDataAsync<M_STD_LIST>(
            "SELECT STD_ID, STD_VALUE FROM @YEAR.M_STD_LIST WHERE LIST_NAME = @lCardName"
            + (string.IsNullOrWhiteSpace(cWhere) ? "" : $" AND ({cWhere})")
            + " ORDER BY " + (string.IsNullOrWhiteSpace(cOrderBy) ? "STD_ID" : cOrderBy),
            new { lCardName });
}
