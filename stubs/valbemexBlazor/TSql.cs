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

    public static string Translate(string sql, string year)
    {
        sql = sql.Replace("@YEAR", year);
        sql = Brackets().Replace(sql, "$1");
        return IsNull().Replace(sql, "COALESCE(");
    }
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
}
