// Stand-in for the maker's DataAccessLib: the query interface Inventory_Services is built on, run on
// PostgreSQL through the same translation as ISqlDB.
using valbemexBlazor;

namespace DataAccessLib;

public interface ISqlDataAccess
{
    Task<List<T>> LoadDataAsync<T>(string sql, object param);
    string ConnectionString { get; }
}

public class SqlDataAccess(SqlSettings settings) : ISqlDataAccess
{
    private readonly PgDb db = new(settings);

    public Task<List<T>> LoadDataAsync<T>(string sql, object param) => db.QueryAsync<T>(sql, param);

    public string ConnectionString => settings.ConnectionString;
}
