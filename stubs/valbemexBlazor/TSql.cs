// Part of the SQL Server stand-in (valbemexBlazor.ISqlDB, DataAccessLib.ISqlDataAccess): runs the
// module's T-SQL on PostgreSQL. What PostgreSQL can't express is rewritten here (@YEAR, brackets,
// ISNULL, TOP, OUTER APPLY, PIVOT, EXEC, the DECLARE @X … SELECT @X print-id scripts and variables,
// DATEADD's unit); the rest is left to the shims of stubs/Database (text +, RTRIM of numbers,
// IDENT_CURRENT, MONTH, OBJECT_ID, DATEADD, GETDATE).
using System.Data;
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

    // EXEC proc a, b, c (a statement of its own) calls the function of that name, for its rows.
    [GeneratedRegex(@"\bEXEC\s+([\w.]+)[ \t]*([^;\r\n]*)", RegexOptions.IgnoreCase)]
    private static partial Regex Exec();

    // SELECT TOP n … (a statement of its own) keeps its first n rows.
    [GeneratedRegex(@"^\s*SELECT\s+TOP\s+(\d+)\s+(.*?)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline)]
    private static partial Regex Top();

    // DECLARE @X VARCHAR(MAX) = ''; SELECT @X += expr FROM …; SELECT @X; joins expr over the rows.
    [GeneratedRegex(@"DECLARE\s+@(\w+)\s+VARCHAR\(MAX\)\s*=\s*''\s*;\s*SELECT\s+@\1\s*\+=\s*(.+?)\s+FROM\s+(.+?);\s*SELECT\s+@\1\s*;?",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline)]
    private static partial Regex Concat();

    // SELECT PT.a, … FROM (rows) ER PIVOT (SUM(v) FOR k IN (a, …)) AS PT: one column a row of k.
    [GeneratedRegex(@"SELECT\s+(?:\w+\.\w+\s*,?\s*)+FROM\s*\((.*?)\)\s*(\w+)\s+PIVOT\s*\(\s*SUM\((\w+)\)\s+FOR\s+(\w+)\s+IN\s*\(([^)]*)\)\s*\)\s*AS\s+\w+",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline)]
    private static partial Regex Pivot();

    // DECLARE @X type on its own declares a variable that the next pattern does without.
    [GeneratedRegex(@"\bDECLARE\s+@\w+\s+\w+(\([\d,\s]*\))?\s*(;\s*|$)", RegexOptions.IgnoreCase)]
    private static partial Regex Declare();

    // SELECT @X = expr FROM …; statement: the statement with @X the value of that query.
    [GeneratedRegex(@"\bSELECT\s+@(\w+)\s*=\s*(.+?)\s+FROM\s+([^;]+);\s*([^;]*)", RegexOptions.IgnoreCase)]
    private static partial Regex Assign();

    // DATEADD(DAY, n, date) names its unit bare; the shim dateadd takes it as text.
    [GeneratedRegex(@"\bDATEADD\s*\(\s*(\w+)\s*,", RegexOptions.IgnoreCase)]
    private static partial Regex DateAdd();

    [GeneratedRegex(@"OUTER\s+APPLY\s*\(", RegexOptions.IgnoreCase)]
    private static partial Regex OuterApply();

    [GeneratedRegex(@"^\s*SELECT\s+TOP\s+(\d+)\s+", RegexOptions.IgnoreCase)]
    private static partial Regex InnerTop();

    public static string Translate(string sql, string year)
    {
        sql = sql.Replace("@YEAR", year);
        sql = Brackets().Replace(sql, "$1");
        sql = Concat().Replace(sql, "SELECT COALESCE(string_agg($2, ''), '') FROM $3");
        sql = Top().Replace(sql, "SELECT $2 LIMIT $1");
        sql = Declare().Replace(sql, "");
        sql = Assign().Replace(sql, m => m.Groups[4].Value.Replace("@" + m.Groups[1].Value, $"(SELECT {m.Groups[2].Value} FROM {m.Groups[3].Value})"));
        sql = DateAdd().Replace(sql, "dateadd('$1',");
        sql = Pivot().Replace(sql, m => "SELECT " + string.Join(", ", m.Groups[5].Value.Split(',').Select(c => c.Trim())
            .Select(c => $"SUM({m.Groups[2].Value}.{m.Groups[3].Value}) FILTER (WHERE {m.Groups[2].Value}.{m.Groups[4].Value} = '{c}') AS {c}"))
            + $" FROM ({m.Groups[1].Value}) {m.Groups[2].Value}");
        sql = LateralJoins(sql);
        sql = Exec().Replace(sql, "SELECT * FROM $1($2)");
        return IsNull().Replace(sql, "COALESCE(");
    }

    // OUTER APPLY (subquery) X is LEFT JOIN LATERAL (subquery) X ON TRUE; a TOP n of the subquery
    // becomes its LIMIT n.
    private static string LateralJoins(string sql)
    {
        for (var m = OuterApply().Match(sql); m.Success; m = OuterApply().Match(sql))
        {
            int depth = 1, end = m.Index + m.Length;
            for (; depth > 0; end++)
                depth += sql[end] == '(' ? 1 : sql[end] == ')' ? -1 : 0;
            string inner = sql[(m.Index + m.Length)..(end - 1)];
            var top = InnerTop().Match(inner);
            if (top.Success)
                inner = "SELECT " + inner[top.Length..] + " LIMIT " + top.Groups[1].Value;
            var alias = Regex.Match(sql[end..], @"^\s*(\w+)");
            sql = sql[..m.Index] + "LEFT JOIN LATERAL (" + inner + ") " + alias.Groups[1].Value + " ON TRUE" + sql[(end + alias.Length)..];
        }
        return sql;
    }

    /// <summary>A stored procedure called by name with the parameters of an object: the rows of its function.</summary>
    public static string Procedure(string name, object? param, string year)
        => $"SELECT * FROM {Translate(name, year)}(" + string.Join(", ",
               (param?.GetType().GetProperties() ?? []).Select(p => $"{p.Name} => @{p.Name}")) + ")";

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

    public async Task<List<T>> QueryAsync<T>(string sql, object? param, CommandType type = CommandType.Text)
    {
        await using var conn = await OpenAsync();
        sql = type == CommandType.StoredProcedure ? TSql.Procedure(sql, param, settings.Year) : Translate(sql);
        return (await conn.QueryAsync<T>(sql, param)).ToList();
    }

    public async Task<T> ScalarAsync<T>(string sql, object? param)
    {
        await using var conn = await OpenAsync();
        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        if (type.IsClass && type != typeof(string))
            return (await conn.QueryFirstOrDefaultAsync<T>(Translate(sql), param))!;
        return Value<T>(await conn.ExecuteScalarAsync(Translate(sql), param));
    }

    public T Scalar<T>(string sql, object? param)
    {
        using var conn = new NpgsqlConnection(settings.ConnectionString);
        return Value<T>(conn.ExecuteScalar(Translate(sql), param));
    }

    // The first column of the first row in T; no row or NULL gives T's default.
    private static T Value<T>(object? value)
        => value is null or DBNull ? default! : (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));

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
