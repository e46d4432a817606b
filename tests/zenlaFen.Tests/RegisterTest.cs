namespace zenlaFen.Tests;

/// <summary>Report pages read as a user sees them: filters picked, loaded, the grid's rows, groups and footer.</summary>
public abstract class RegisterTest : PageTest
{
    /// <summary>The report once its lists are loaded (the ready element shows) and it loads no more.</summary>
    protected IRenderedComponent<T> OpenReport<T>(string ready = "#cmbBOOK_IDs option") where T : Microsoft.AspNetCore.Components.IComponent
    {
        var page = Render<T>();
        page.WaitForState(() => page.FindAll(ready).Count > 0 && page.Find(".rpt-load").GetAttribute("disabled") == null);
        return page;
    }

    /// <summary>Picks the listed values of a multi-select box.</summary>
    protected static Task Pick<T>(IRenderedComponent<T> page, string box, params object[] values) where T : Microsoft.AspNetCore.Components.IComponent
        => Set(page.Find(box), values.Select(v => v.ToString()!).ToArray());

    protected static async Task Load<T>(IRenderedComponent<T> page, int rows) where T : Microsoft.AspNetCore.Components.IComponent
    {
        await Press(page.Find(".rpt-load"));
        page.WaitForState(() => Shown(page).Count == rows && page.Find(".rpt-load").GetAttribute("disabled") == null);
    }

    /// <summary>The report's rows, each cell by the caption of its column.</summary>
    protected static List<Dictionary<string, string>> Shown<T>(IRenderedComponent<T> page, string grid = "rptGrid") where T : Microsoft.AspNetCore.Components.IComponent
        => page.FindAll($"#{grid} tbody tr:not(.dg-group):not(.dg-loading)").Select(tr => Cells(page, tr, grid)).ToList();

    protected static Dictionary<string, string> Footer<T>(IRenderedComponent<T> page) where T : Microsoft.AspNetCore.Components.IComponent
        => Cells(page, page.Find("#rptGrid tfoot tr"), "rptGrid");

    /// <summary>
    /// A copy of the one document of T_{doc} (of its columns named) under prefix A, of 500 in two
    /// lines, whose lines lie between those of the first: an UPDATE moves a row to the table's end.
    /// </summary>
    protected void SameNumberUnderPrefixA(string doc, string columns) => Db.Execute($"""
        INSERT INTO @YEAR.T_{doc} (ID, TRANS_CHR, TOT_NET_AMT, {columns}) SELECT 9001, 'A', 500, {columns} FROM @YEAR.T_{doc};
        INSERT INTO @YEAR.T_{doc}_DET (ID, {doc}_ID, SR_NO, ITEM_ID, QTY1, NET_AMOUNT) VALUES (9001, 9001, 1, 1, 1, 250), (9002, 9001, 2, 2, 1, 250);
        UPDATE @YEAR.T_{doc}_DET SET SR_NO = SR_NO WHERE {doc}_ID <> 9001 AND SR_NO = 2;
        """);

    protected static List<string> Groups<T>(IRenderedComponent<T> page) where T : Microsoft.AspNetCore.Components.IComponent
        => page.FindAll("#rptGrid tr.dg-group").Select(tr => tr.TextContent.Trim()).ToList();

    private static Dictionary<string, string> Cells<T>(IRenderedComponent<T> page, AngleSharp.Dom.IElement tr, string grid) where T : Microsoft.AspNetCore.Components.IComponent
    {
        var cells = new Dictionary<string, string>();
        foreach (var (head, td) in page.FindAll($"#{grid} thead th").Zip(tr.Children))
            cells[head.TextContent] = td.TextContent.Trim();
        return cells;
    }

    /// <summary>
    /// A purchase or sales summary (T) over two bills of two parties in two months and areas, and
    /// a note of another kind that stays out, by each view: party, month, item group, item, area.
    /// </summary>
    protected async Task SummaryByEachView<T>(string doc, string voucher, string party, string book, string partyCaption)
        where T : Microsoft.AspNetCore.Components.IComponent
    {
        SeedItems();
        Db.Execute($"""
            INSERT INTO @YEAR.M_AREA (ID, AREA_NAME) VALUES (1, 'North'), (2, 'South');
            UPDATE @YEAR.M_ACCOUNT SET AREA_ID = CASE ACC_NAME WHEN 'Shree Traders' THEN 1 ELSE 2 END WHERE ACC_NAME IN ('Shree Traders', 'Krishna Stores');
            INSERT INTO @YEAR.T_{doc} (ID, VOU_TYPE, TRANS_NO, TRANS_DATE, BOOK_ID, {party}, IS_OPEN) VALUES
                (1, '{voucher}', 1, '2026-11-10', @book, @s1, 0), (2, '{voucher}', 2, '2026-12-01', @book, @c1, 0), (3, 'NOTE', 1, '2026-12-01', @book, @c1, 0);
            INSERT INTO @YEAR.T_{doc}_DET (ID, {doc}_ID, ITEM_ID, QTY1, QTY2, AMOUNT, NET_AMOUNT) VALUES
                (1, 1, 1, 0, 10, 400, 420), (2, 2, 2, 5, 0, 100, 118), (3, 2, 1, 0, 5, 200, 210), (4, 3, 2, 9, 0, 900, 900);
            """, new { book = Account(book), s1 = Account("Shree Traders"), c1 = Account("Krishna Stores") });

        var page = OpenReport<T>();
        await Set(page.Find("#txtInftDate_to"), "2026-12-31");
        await Pick(page, "#cmbBOOK_IDs", Account(book));
        await Load(page, 2);
        Assert.Equal([("Krishna Stores", "South", "5", "5", "328.00", "43.85"), ("Shree Traders", "North", "0", "10", "420.00", "56.15")],
            Shown(page).Select(r => (r[partyCaption], r["Area"], r["Piece"], r["Weight/Litre"], r["Total Amount"], r["%"])));
        Assert.Equal(("2", "748.00", "100.00"), (Footer(page)[partyCaption], Footer(page)["Total Amount"], Footer(page)["%"]));

        async Task<List<Dictionary<string, string>>> View(int sumOf, int rows)
        {
            await page.FindAll("#redSUM_OF input")[sumOf - 1].ChangeAsync(new());
            page.WaitForState(() => Shown(page).Count == rows && page.Find(".rpt-load").GetAttribute("disabled") == null);
            return Shown(page);
        }
        Assert.Equal([("Nov-2026", "420.00"), ("Dec-2026", "328.00")], (await View(2, 2)).Select(r => (r["Month"], r["Total Amount"])));
        Assert.Equal([("Grocery", "748.00")], (await View(3, 1)).Select(r => (r["Item Group"], r["Total Amount"])));
        Assert.Equal([("Soap", "118.00", "20.00"), ("Sugar", "630.00", "40.00")],
            (await View(4, 2)).Select(r => (r["Item"], r["Total Amount"], r["Avg. Rate"])));
        Assert.Equal([("North", "420.00"), ("South", "328.00")], (await View(5, 2)).Select(r => (r["Area"], r["Total Amount"])));
    }
}
