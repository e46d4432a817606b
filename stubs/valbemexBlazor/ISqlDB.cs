// Stand-in for the maker's valbemexBlazor.ISqlDB, the data layer the pages inject: runs their SQL
// Server queries on PostgreSQL (see TSql.cs), batches a save into one transaction, and writes model
// rows from their [Key] and [IsSave] properties.
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Reflection;
using Dapper;
using valbemexBlazor.Controls;

namespace valbemexBlazor;

public interface ISqlDB
{
    Task<List<T>> GetDataAsync<T>(string sql, object? param = null, CommandType commandType = CommandType.Text);
    /// <summary>The same, as the GST register names the command type.</summary>
    Task<List<T>> GetDataAsync<T>(string sql, object? param, CommandType? aType) => GetDataAsync<T>(sql, param, aType ?? CommandType.Text);
    Task UpdateSqlAsync(string sql, object? param, CommandType commandType = CommandType.Text);
    /// <summary>The first value of a query on the database of the connection string given, as text.</summary>
    string getString(string sql, string connStr);
    Task<List<M_XL_SETTING>> GetXL_Settings(string xlName);
    Task<List<M_XL_SETTING_DET>> GetXL_SettingDet(int xlId);
    Task<T> ExecScalerAsync<T>(string sql, object? param = null, CommandType commandType = CommandType.Text);
    T ExecScaler<T>(string sql, object? param = null, CommandType commandType = CommandType.Text);
    Task<int> GetNewIDAsync(string table, string column, int step = 1);
    Task<int> GetMaxNoAsync(string table, string column, string where = "");
    void Beging();
    void AddSql(string sql);
    Task<string> End();
    string GetUpdateSql<T>(string table, AEDVStatus status, T newRow, T? oldRow = default);
    string GetUpdateSql<T>(string table, AEDVStatus status, List<T> newRows, List<T> oldRows);
    Task UpdateAutoAsync<T>(string table, AEDVStatus status, T newRow, T oldRow);
    void CopyClassValue<T>(T dest, T src);
    List<T> CopyClass<T>(List<T> src) where T : new();
}

/// <summary>One per circuit: the batch of Beging/AddSql/End and its parameters live here.</summary>
public class SqlDB(SqlSettings settings) : ISqlDB
{
    private readonly PgDb db = new(settings);
    private readonly List<string> batch = new();
    private DynamicParameters args = new();

    public Task<List<T>> GetDataAsync<T>(string sql, object? param = null, CommandType commandType = CommandType.Text)
        => db.QueryAsync<T>(sql, param, commandType);

    public Task<T> ExecScalerAsync<T>(string sql, object? param = null, CommandType commandType = CommandType.Text)
        => db.ScalarAsync<T>(sql, param);

    public T ExecScaler<T>(string sql, object? param = null, CommandType commandType = CommandType.Text)
        => db.Scalar<T>(sql, param);

    public Task UpdateSqlAsync(string sql, object? param, CommandType commandType = CommandType.Text)
        => db.ExecuteAsync(sql, param);

    public string getString(string sql, string connStr) => new PgDb(settings with { ConnectionString = connStr }).Scalar<string>(sql, null) ?? "";

    /// <summary>The sheets an Excel export fills (M_XL_SETTING), in order.</summary>
    public Task<List<M_XL_SETTING>> GetXL_Settings(string xlName)
        => db.QueryAsync<M_XL_SETTING>("SELECT * FROM @YEAR.M_XL_SETTING WHERE XL_NAME = @xlName ORDER BY ID", new { xlName });

    /// <summary>Which sheet column takes which report field (M_XL_SETTING_DET).</summary>
    public Task<List<M_XL_SETTING_DET>> GetXL_SettingDet(int xlId)
        => db.QueryAsync<M_XL_SETTING_DET>("SELECT * FROM @YEAR.M_XL_SETTING_DET WHERE XL_ID = @xlId", new { xlId });

    /// <summary>
    /// A new key: with no table, the next of the counter shared by every document row (the
    /// sequence named by the column); with a table, its highest key plus one.
    /// </summary>
    public Task<int> GetNewIDAsync(string table, string column, int step = 1)
        => table.isEmpty()
            ? db.ScalarAsync<int>($"SELECT nextval('{settings.Year}.{column}')", null)
            : db.ScalarAsync<int>($"SELECT COALESCE(MAX({column}), 0) + @step FROM {TSql.Table(table, settings.Year)}", new { step });

    /// <summary>The highest number plus one among the rows the condition (a WHERE without the word) keeps.</summary>
    public Task<int> GetMaxNoAsync(string table, string column, string where = "")
        => db.ScalarAsync<int>($"SELECT COALESCE(MAX({column}), 0) + 1 FROM {TSql.Table(table, settings.Year)}"
                               + (where.isEmpty() ? "" : " WHERE " + where), null);

    public void Beging()
    {
        batch.Clear();
        args = new DynamicParameters();
    }

    public void AddSql(string sql)
    {
        sql = sql.Trim().TrimEnd(';');
        if (sql.Length > 0)
            batch.Add(sql);
    }

    public async Task<string> End()
    {
        string result = batch.Count == 0 ? "" : await db.RunBatchAsync(batch, args);
        Beging();
        return result;
    }

    public string GetUpdateSql<T>(string table, AEDVStatus status, T newRow, T? oldRow = default)
        => RowSql(table, status, newRow, args);

    /// <summary>
    /// The lines of a document: on Add every row is inserted (the old rows are the previous
    /// document's); on Edit new keys are inserted, kept ones updated and missing ones deleted; on
    /// Delete the rows are deleted.
    /// </summary>
    public string GetUpdateSql<T>(string table, AEDVStatus status, List<T> newRows, List<T> oldRows)
    {
        var key = Key<T>();
        var statements = new List<string>();
        if (status == AEDVStatus.Edit)
        {
            var newKeys = newRows.Select(r => key.GetValue(r)).ToHashSet();
            var oldKeys = oldRows.Select(r => key.GetValue(r)).ToHashSet();
            statements.AddRange(oldRows.Where(r => !newKeys.Contains(key.GetValue(r))).Select(r => RowSql(table, AEDVStatus.Delete, r, args)));
            statements.AddRange(newRows.Select(r => RowSql(table, oldKeys.Contains(key.GetValue(r)) ? AEDVStatus.Edit : AEDVStatus.Add, r, args)));
        }
        else
            statements.AddRange(newRows.Select(r => RowSql(table, status, r, args)));
        return string.Join(";\n", statements.Where(s => s.Length > 0));
    }

    /// <summary>Writes one row at once; the old row is the before-image and names no key.</summary>
    public async Task UpdateAutoAsync<T>(string table, AEDVStatus status, T newRow, T oldRow)
    {
        var rowArgs = new DynamicParameters();
        string sql = RowSql(table, status, newRow, rowArgs);
        if (sql.Length > 0)
            await db.ExecuteAsync(sql, rowArgs);
    }

    public void CopyClassValue<T>(T dest, T src)
    {
        foreach (var p in typeof(T).GetProperties())
            if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                p.SetValue(dest, p.GetValue(src));
    }

    public List<T> CopyClass<T>(List<T> src) where T : new()
        => src.Select(row => { var copy = new T(); CopyClassValue(copy, row); return copy; }).ToList();

    private static PropertyInfo Key<T>() => typeof(T).GetProperties().First(p => p.IsDefined(typeof(KeyAttribute), true));

    /// <summary>
    /// INSERT, UPDATE or DELETE of one row. The columns are the [IsSave] properties; the [Key]
    /// property keys UPDATE and DELETE, and a key without [IsSave] is an identity left out of
    /// INSERT. Values go in as parameters.
    /// </summary>
    internal static string RowSql<T>(string table, AEDVStatus status, T row, DynamicParameters args)
    {
        var key = Key<T>();
        var cols = typeof(T).GetProperties().Where(p => p.IsDefined(typeof(IsSaveAttribute), true)).ToList();
        string Arg(object? value)
        {
            string name = "@w" + args.ParameterNames.Count();
            args.Add(name, DbValue(value));
            return name;
        }
        // A reference left unpicked (an _ID of 0) is NULL: the registers read ISNULL(DELIVERY_ID, SUPPLIER_ID).
        object? Value(PropertyInfo c) => c != key && c.Name.EndsWith("_ID") && Convert.ToInt32(c.GetValue(row)) == 0 ? null : c.GetValue(row);
        string Where() => $" WHERE {key.Name} = {Arg(key.GetValue(row))}";

        switch (status)
        {
            case AEDVStatus.Add:
                return $"INSERT INTO {table} ({string.Join(", ", cols.Select(c => c.Name))}) " +
                       $"VALUES ({string.Join(", ", cols.Select(c => Arg(Value(c))))})";
            case AEDVStatus.Edit:
                return $"UPDATE {table} SET " +
                       string.Join(", ", cols.Where(c => c != key).Select(c => $"{c.Name} = {Arg(Value(c))}")) + Where();
            case AEDVStatus.Delete:
                return $"DELETE FROM {table}" + Where();
            default:
                return "";
        }
    }

    /// <summary>
    /// Bit columns are smallint (the SQL compares them with 1/0); an unset date is NULL. An unset
    /// char is a blank: PostgreSQL text holds no '\0', and Dapper reads no NULL into a char.
    /// </summary>
    private static object? DbValue(object? value) => value switch
    {
        null => null,
        bool b => (short)(b ? 1 : 0),
        byte n => (short)n,
        char c => c == '\0' ? " " : c.ToString(),
        DateTime d when d == DateTime.MinValue => null,
        _ => value,
    };
}

/// <summary>A sheet of an Excel export: its name and the first row and column the rows go to.</summary>
public class M_XL_SETTING
{
    public int ID { get; set; }
    public string? XL_NAME { get; set; }
    public string XL_SHEET_NAME { get; set; } = "";
    public int ROW_START { get; set; }
    public int COL_START { get; set; }
}

/// <summary>The sheet column (1-based, as text) that takes a report field.</summary>
public class M_XL_SETTING_DET
{
    public int ID { get; set; }
    public int XL_ID { get; set; }
    public string COL_NAME { get; set; } = "";
    public string? XL_COL_INDEX { get; set; }
}
