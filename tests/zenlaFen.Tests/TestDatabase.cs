using Dapper;
using Host;
using Microsoft.Extensions.Configuration;
using Npgsql;
using valbemexBlazor;

// The pages load and save in the background (async void); tests run one at a time so that no
// other test's load delays them past a wait.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace zenlaFen.Tests;

/// <summary>
/// A fresh database for each test, built by the host's own setup from the same scripts as the
/// start, with the host's settings.
/// </summary>
public sealed class TestDatabase : IAsyncLifetime
{
    public IConfiguration Configuration { get; }
    public SqlSettings Settings { get; }

    public TestDatabase()
    {
        var host = new ConfigurationBuilder().SetBasePath(AppContext.BaseDirectory).AddJsonFile("appsettings.json").Build();
        var cs = new NpgsqlConnectionStringBuilder(host.GetConnectionString("zenlaFen"))
        {
            Database = "zenlafen_test_" + Guid.NewGuid().ToString("N")[..12],
        };
        Configuration = new ConfigurationBuilder().AddConfiguration(host)
            .AddInMemoryCollection(new Dictionary<string, string?> { ["ConnectionStrings:zenlaFen"] = cs.ConnectionString })
            .Build();
        Settings = new SqlSettings(cs.ConnectionString, Configuration["YEAR"]!);
    }

    public Task InitializeAsync() => ZenlaFenSetup.EnsureDatabaseAsync(Settings);

    public async Task DisposeAsync()
    {
        NpgsqlConnection.ClearAllPools();
        var server = new NpgsqlConnectionStringBuilder(Settings.ConnectionString);
        string name = server.Database!;
        server.Database = "postgres";
        await using var conn = new NpgsqlConnection(server.ConnectionString);
        await conn.ExecuteAsync($"DROP DATABASE IF EXISTS \"{name}\" WITH (FORCE)");
    }

    /// <summary>Rows read straight from the database; @YEAR stands for the year's schema.</summary>
    public List<T> Query<T>(string sql, object? param = null)
    {
        using var conn = new NpgsqlConnection(Settings.ConnectionString);
        return conn.Query<T>(sql.Replace("@YEAR", Settings.Year), param).ToList();
    }

    public void Execute(string sql, object? param = null)
    {
        using var conn = new NpgsqlConnection(Settings.ConnectionString);
        conn.Execute(sql.Replace("@YEAR", Settings.Year), param);
    }
}

/// <summary>Renders pages with the host's own service registrations over a fresh TestDatabase.</summary>
public abstract class PageTest : BunitContext, IAsyncLifetime
{
    protected TestDatabase Db { get; } = new();

    static PageTest() => DefaultWaitTimeout = TimeSpan.FromSeconds(15);

    protected PageTest()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        JSInterop.Setup<int[]>("getBrowserDimension").SetResult([900, 1400]);
        Services.AddZenlaFen(Db.Configuration);
    }

    Task IAsyncLifetime.InitializeAsync() => Db.InitializeAsync();

    Task IAsyncLifetime.DisposeAsync() => Db.DisposeAsync();

    /// <summary>Two units (pieces; kilograms of type weight), a category and two items taxed in the state.</summary>
    protected void SeedItems() => Db.Execute("""
        INSERT INTO @YEAR.M_UOM (ID, U_CODE, U_NAME, U_TYPE_ID, IS_ACTIVE) VALUES (1, 'PCS', 'Pieces', 1, 1), (2, 'KG', 'Kilogram', 2, 1);
        INSERT INTO @YEAR.M_ITEM_GROUP (ID, GROUP_CODE, ITEM_GROUP, USE_AS, IS_ACTIVE) VALUES (1, 'G', 'Grocery', 1, 1);
        INSERT INTO @YEAR.M_ITEM (ID, ITEM_CODE, ITEM_NAME, GROUP_ID, UNIT_ID, BUY_RATE, SALE_RATE, TAX1_PER, TAX2_PER, TAX3_PER, IS_ACTIVE)
            VALUES (1, 1, 'Sugar', 1, 2, 40, 45, 2.5, 2.5, 5, 1), (2, 2, 'Soap', 1, 1, 20, 25, 9, 9, 18, 1);
        """);

    /// <summary>The id of the seeded account with the name given (stubs/Database).</summary>
    protected short Account(string name) => Db.Query<short>("SELECT ID FROM @YEAR.M_ACCOUNT WHERE ACC_NAME = @name", new { name }).Single();

    /// <summary>Sets the cells of line n (from 1) of a grid, as name/value pairs, each as a user would.</summary>
    protected static async Task Line<T>(IRenderedComponent<T> page, string grid, int n, params (string name, object value)[] cells)
        where T : Microsoft.AspNetCore.Components.IComponent
    {
        foreach (var (name, value) in cells)
            await Anew(() => Set(page.FindAll($"#{grid} tbody tr")[n - 1].QuerySelector($"[name={name}]")!, value));
    }

    /// <summary>Acts again on the element found anew when the page rendered in the background (a stock figure, say) in between.</summary>
    protected static async Task Anew(Func<Task> act)
    {
        for (int attempt = 0; ; attempt++)
            try
            {
                await act();
                return;
            }
            catch (Bunit.Rendering.UnknownEventHandlerIdException) when (attempt < 5)
            {
            }
    }

    /// <summary>Page T once its lists are loaded: the element given (the Add button) is there and enabled.</summary>
    protected IRenderedComponent<T> Open<T>(string ready = ".pg-add") where T : Microsoft.AspNetCore.Components.IComponent
    {
        var page = Render<T>();
        page.WaitForState(() => page.FindAll(ready).Any(b => b.GetAttribute("disabled") == null));
        return page;
    }

    /// <summary>
    /// Adds a document on page T as a user would: on credit where the page asks a pay type, for the
    /// party of the name given in the party box, with lines of item id and a quantity box's value.
    /// </summary>
    protected async Task SaveDocument<T>(string partyBox, string party, params (int item, string qty, object value)[] lines)
        where T : Microsoft.AspNetCore.Components.IComponent
    {
        var toasts = RenderToasts();
        var page = Open<T>();
        await Press(page.Find(".pg-add"));
        if (page.FindAll("#cmbPAY_TYPE").Count > 0)
            await Set(page.Find("#cmbPAY_TYPE"), "3");
        await Set(page.Find(partyBox), Account(party).ToString());
        for (int n = 1; n <= lines.Length; n++)
        {
            await Press(page.Find("#detGrid .dg-add-row"));
            await Line(page, "detGrid", n, ("ITEM_ID", lines[n - 1].item), (lines[n - 1].qty, lines[n - 1].value));
        }
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Save Successfully.", toasts.Markup));
    }

    /// <summary>The toast container of the host's layout, to read the messages pages show.</summary>
    protected IRenderedComponent<Blazored.Toast.BlazoredToasts> RenderToasts() => Render<Blazored.Toast.BlazoredToasts>();

    /// <summary>A click or a change, returning once the page has handled it and rendered.</summary>
    protected static Task Press(AngleSharp.Dom.IElement element) => element.ClickAsync(new());

    protected static Task Set(AngleSharp.Dom.IElement element, object value) => element.ChangeAsync(new() { Value = value });

    /// <summary>The grid row with a cell that reads text.</summary>
    protected static AngleSharp.Dom.IElement Row<T>(IRenderedComponent<T> page, string text) where T : Microsoft.AspNetCore.Components.IComponent
        => page.FindAll("tbody tr").First(tr => tr.Children.Any(td => td.TextContent.Trim() == text));
}
