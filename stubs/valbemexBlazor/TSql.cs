// Part of the SQL Server stand-in (valbemexBlazor.ISqlDB, DataAccessLib.ISqlDataAccess): runs the
// module's T-SQL on PostgreSQL. What PostgreSQL can't express is rewritten here; the rest is left to
// the shims of stubs/Database (text +, RTRIM of numbers, IDENT_CURRENT).
using System.Text.RegularExpressions;
using Dapper;
using Npgsql;

namespace valbemexBlazor;

/// <summary>Where the database is and which schema stands for @YEAR.</summary>
public sealed record SqlSettings(string ConnectionString, string Year);

internal static partial class TSql
{
    [GeneratedRegex(@"\[(\w+)\]")]
    private static partial Regex Brackets();

    [GeneratedRegex(@"\bISNULL\s*\(", RegexOptions.IgnoreCase)]
    private static partial Regex IsNull();

    // EXEC proc a, b, c (a statement of its own) calls the function of that name.
    [GeneratedRegex(@"\bEXEC\s+([\w.]+)[ \t]*([^;\r\n]*)", RegexOptions.IgnoreCase)]
    private static partial Regex Exec();

    public static string Translate(string sql, string year)
    {
        sql = sql.Replace("@YEAR", year);
        sql = Brackets().Replace(sql, "$1");
        sql = Exec().Replace(sql, "SELECT $1($2)");
        return IsNull().Replace(sql, "COALESCE(");
    }

    /// <summary>The name of a table as the code gives it, in the year's schema when it names none.</summary>
    public static string Table(string table, string year) => Translate(table.Contains('.') ? table : "@YEAR." + table, year);
}

/// <summary>Each call opens its own connection, as the pages run several calls at once.</summary>
internal sealed class PgDb(SqlSettings settings)
{
    private async Task<NpgsqlConnection> OpenAsync()
    {
        var conn = new NpgsqlConnection(settings.ConnectionString);
        await conn.OpenAsync();
        return conn;
    }

    public string Translate(string sql) => TSql.Translate(sql, settings.Year);

    public async Task<List<T>> QueryAsync<T>(string sql, object? param)
    {
        await using var conn = await OpenAsync();
        return (await conn.QueryAsync<T>(Translate(sql), param)).ToList();
    }

    public async Task<T> ScalarAsync<T>(string sql, object? param)
    {
        await using var conn = await OpenAsync();
        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        if (type.IsClass && type != typeof(string))
            return (await conn.QueryFirstOrDefaultAsync<T>(Translate(sql), param))!;
        object? value = await conn.ExecuteScalarAsync(Translate(sql), param);
        return value is null or DBNull ? default! : (T)Convert.ChangeType(value, type);
    }

    public async Task ExecuteAsync(string sql, object? param)
    {
        await using var conn = await OpenAsync();
        await conn.ExecuteAsync(Translate(sql), param);
    }

    /// <summary>Runs the statements as one transaction; "" when it commits, else the error text.</summary>
    public async Task<string> RunBatchAsync(IEnumerable<string> statements, object? param)
    {
        await using var conn = await OpenAsync();
        await using var tx = await conn.BeginTransactionAsync();
        try
        {
            await conn.ExecuteAsync(Translate(string.Join(";\n", statements)), param, tx);
            await tx.CommitAsync();
            return "";
        }
        catch (Exception e) when (e is NpgsqlException or InvalidOperationException)
        {
            await tx.RollbackAsync();
            return e.Message;
        }
    }
}
