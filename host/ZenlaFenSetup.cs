/*
 * Registers the services the zenlaFen pages inject and prepares the PostgreSQL database before the
 * app serves requests. AddZenlaFen puts the Session section in Common.Session and registers one
 * SqlSettings, built from the "zenlaFen" connection string and the YEAR setting, which the scoped
 * data services share. EnsureDatabaseAsync needs that SqlSettings, so it runs only after the
 * service provider is built. It creates the database if missing, then runs the scripts.
 */
using Blazored.Toast;
using DataAccessLib;
using Npgsql;
using valbemexAccount.Model;
using valbemexBlazor;
using valbemexCommon.Model;
using zenlaFen.Model;

namespace Host;

/// <summary>
/// What the ERP shell does for zenlaFen: registers the services its pages inject, hands over the
/// session values, and creates or updates the database from the scripts.
/// </summary>
public static class ZenlaFenSetup
{
    public static IServiceCollection AddZenlaFen(this IServiceCollection services, IConfiguration config)
    {
        Common.Session = config.GetSection("Session");
        services.AddSingleton(new SqlSettings(config.GetConnectionString("zenlaFen")!, config["YEAR"]!));
        services.AddScoped<ISqlDB, SqlDB>();
        services.AddScoped<ISqlDataAccess, SqlDataAccess>();
        services.AddScoped<ICommon_Service, Common_Service>();
        services.AddScoped<IAccount_Services, Account_Services>();
        services.AddScoped<IInventory_Services, Inventory_Services>();
        services.AddLocalization();
        services.AddBlazoredToast();
        return services;
    }

    /// <summary>Creates the database if it is missing, then runs every script on it.</summary>
    public static async Task EnsureDatabaseAsync(SqlSettings settings)
    {
        var target = new NpgsqlConnectionStringBuilder(settings.ConnectionString);
        // The target database may not exist yet, so its existence is checked and it is created
        // from the server's postgres database.
        var server = new NpgsqlConnectionStringBuilder(settings.ConnectionString) { Database = "postgres" };
        await using (var conn = new NpgsqlConnection(server.ConnectionString))
        {
            await conn.OpenAsync();
            await using var find = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = @name", conn);
            find.Parameters.AddWithValue("name", target.Database!);
            // No matching row makes the scalar null, meaning the database is missing.
            if (await find.ExecuteScalarAsync() == null)
                await new NpgsqlCommand($"CREATE DATABASE \"{target.Database}\"", conn).ExecuteNonQueryAsync();
        }

        string root = Path.Combine(AppContext.BaseDirectory, "Database");
        await using var db = new NpgsqlConnection(settings.ConnectionString);
        await db.OpenAsync();
        // Stubs run before sources, files sorted by name within each folder; every startup reruns
        // them all, with @YEAR replaced by the year schema.
        foreach (string dir in new[] { "1-stubs", "2-src" })
            foreach (string file in Directory.GetFiles(Path.Combine(root, dir), "*.sql").Order())
                await new NpgsqlCommand(File.ReadAllText(file).Replace("@YEAR", settings.Year), db).ExecuteNonQueryAsync();
    }
}
