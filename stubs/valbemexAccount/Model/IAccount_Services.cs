// Stand-in for the maker's valbemexAccount library: the account lists (parties, books, transports,
// drivers ...) and departments that the inventory pages pick from, read from the M_ACCOUNT,
// M_AREA and M_DEPARTMENT tables of stubs/Database.
using DataAccessLib;

namespace valbemexAccount.Model;

/// <summary>
/// The account list a page asks for. The value is the account type id that the accounts of the
/// list carry in M_ACCOUNT.ACC_TYPE_IDs; names of the same list share the value.
/// </summary>
public enum AccTypes : short
{
    TRANSPORT = 6,
    DRIVER = 9,
}

public class AccList
{
    public short ID { get; set; }
    public string? ACC_CODE { get; set; }
    public string? ACC_NAME { get; set; }
    public string ACC_TYPE_IDs { get; set; } = "";
    public string? AREA_NAME { get; set; }
    public short STATE_ID { get; set; }
    public short TAX_TYPE { get; set; }
}

public class M_DEPARTMENT
{
    public short ID { get; set; }
    public string? DEPARTMENT { get; set; }
}

public interface IAccount_Services
{
    Task<List<AccList>> GetAccList(AccTypes accType, string cWhere = "", bool WithCode = true);
    Task<List<M_DEPARTMENT>> GetDepartmentList(short id = 0);
}

public class Account_Services(ISqlDataAccess db) : IAccount_Services
{
    /// <summary>
    /// The accounts of a type, by name; cWhere adds a condition on M_ACCOUNT A, and WithCode puts
    /// the account code before the name.
    /// </summary>
    public Task<List<AccList>> GetAccList(AccTypes accType, string cWhere = "", bool WithCode = true)
        => db.LoadDataAsync<AccList>(
            "SELECT A.ID, A.ACC_CODE, "
            + (WithCode ? "COALESCE(RTRIM(A.ACC_CODE) || '-', '') || A.ACC_NAME" : "A.ACC_NAME") + " AS ACC_NAME, "
            + "COALESCE(A.ACC_TYPE_IDs, '') AS ACC_TYPE_IDs, AR.AREA_NAME, A.STATE_ID, A.TAX_TYPE "
            + "FROM @YEAR.M_ACCOUNT A LEFT JOIN @YEAR.M_AREA AR ON A.AREA_ID = AR.ID "
            + "WHERE @type = ANY (string_to_array(A.ACC_TYPE_IDs COLLATE \"C\", ',')::int[])"
            + (string.IsNullOrWhiteSpace(cWhere) ? "" : $" AND ({cWhere})")
            + " ORDER BY A.ACC_NAME",
            new { type = (int)accType });

    /// <summary>The departments, or the one of the id given.</summary>
    public Task<List<M_DEPARTMENT>> GetDepartmentList(short id = 0)
        => db.LoadDataAsync<M_DEPARTMENT>(
            "SELECT ID, DEPARTMENT FROM @YEAR.M_DEPARTMENT WHERE @id = 0 OR ID = @id ORDER BY ID", new { id });
}
