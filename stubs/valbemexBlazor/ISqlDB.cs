// Stand-in for the maker's valbemexBlazor.ISqlDB, the data layer the pages inject: runs their SQL
// Server queries on PostgreSQL (see TSql.cs) and writes model rows from their [Key] and [IsSave]
// properties.
using System.ComponentModel.DataAnnotations;
using System.Data;
using Dapper;
using valbemexBlazor.Controls;

namespace valbemexBlazor;

public interface ISqlDB
{
    Task<T> ExecScalerAsync<T>(string sql, object? param = null, CommandType commandType = CommandType.Text);
    Task UpdateAutoAsync<T>(string table, AEDVStatus status, T newRow, T oldRow);
    void CopyClassValue<T>(T dest, T src);
}

public class SqlDB(SqlSettings settings) : ISqlDB
{
    private readonly PgDb db = new(settings);

    public Task<T> ExecScalerAsync<T>(string sql, object? param = null, CommandType commandType = CommandType.Text)
        => db.ScalarAsync<T>(sql, param);

    /// <summary>Writes one row at once; the old row is the before-image and names no key.</summary>
    public async Task UpdateAutoAsync<T>(string table, AEDVStatus status, T newRow, T oldRow)
    {
        var args = new DynamicParameters();
        string sql = RowSql(table, status, newRow, args);
        if (sql.Length > 0)
            await db.ExecuteAsync(sql, args);
    }

    public void CopyClassValue<T>(T dest, T src)
    {
        foreach (var p in typeof(T).GetProperties())
            if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                p.SetValue(dest, p.GetValue(src));
    }

    /// <summary>
    /// INSERT, UPDATE or DELETE of one row. The columns are the [IsSave] properties; the [Key]
    /// property keys UPDATE and DELETE, and a key without [IsSave] is an identity left out of
    /// INSERT. Values go in as parameters.
    /// </summary>
    internal static string RowSql<T>(string table, AEDVStatus status, T row, DynamicParameters args)
    {
        var props = typeof(T).GetProperties();
        var key = props.FirstOrDefault(p => p.IsDefined(typeof(KeyAttribute), true));
        var cols = props.Where(p => p.IsDefined(typeof(IsSaveAttribute), true)).ToList();
        string Arg(object? value)
        {
            string name = "@w" + args.ParameterNames.Count();
            args.Add(name, DbValue(value));
            return name;
        }
        string Where() => $" WHERE {key!.Name} = {Arg(key.GetValue(row))}";

        switch (status)
        {
            case AEDVStatus.Add:
                return $"INSERT INTO {table} ({string.Join(", ", cols.Select(c => c.Name))}) " +
                       $"VALUES ({string.Join(", ", cols.Select(c => Arg(c.GetValue(row))))})";
            case AEDVStatus.Edit:
                return $"UPDATE {table} SET " +
                       string.Join(", ", cols.Where(c => c != key).Select(c => $"{c.Name} = {Arg(c.GetValue(row))}")) + Where();
            case AEDVStatus.Delete:
                return $"DELETE FROM {table}" + Where();
            default:
                return "";
        }
    }

    /// <summary>Bit columns are smallint (the SQL compares them with 1/0); an unset date is NULL.</summary>
    private static object? DbValue(object? value) => value switch
    {
        null => DBNull.Value,
        bool b => (short)(b ? 1 : 0),
        byte n => (short)n,
        char c => c.ToString(),
        DateTime d when d == DateTime.MinValue => DBNull.Value,
        _ => value,
    };
}
