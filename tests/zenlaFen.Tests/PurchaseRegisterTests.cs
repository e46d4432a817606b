using zenlaFen.Pages.Reports;
using zenlaFen.Pages.Transactions;

namespace zenlaFen.Tests;

/// <summary>The purchase registers and the supplier summary, on documents saved through their pages.</summary>
public class PurchaseRegisterTests : PageTest
{
    internal static IRenderedComponent<T> OpenReport<T>(BunitContext test) where T : Microsoft.AspNetCore.Components.IComponent
    {
        var page = test.Render<T>();
        page.WaitForState(() => page.FindAll("#cmbBOOK_IDs option").Count > 0 && page.Find(".rpt-load").GetAttribute("disabled") == null);
        return page;
    }

    /// <summary>Picks the listed values of a multi-select box.</summary>
    internal static Task Pick<T>(IRenderedComponent<T> page, string box, params object[] values) where T : Microsoft.AspNetCore.Components.IComponent
        => Set(page.Find(box), values.Select(v => v.ToString()!).ToArray());

    internal static async Task Load<T>(IRenderedComponent<T> page, int rows) where T : Microsoft.AspNetCore.Components.IComponent
    {
        await Press(page.Find(".rpt-load"));
        page.WaitForState(() => Shown(page).Count == rows && page.Find(".rpt-load").GetAttribute("disabled") == null);
    }

    /// <summary>The report's rows, each cell by the caption of its column.</summary>
    internal static List<Dictionary<string, string>> Shown<T>(IRenderedComponent<T> page) where T : Microsoft.AspNetCore.Components.IComponent
        => page.FindAll("#rptGrid tbody tr:not(.dg-group)").Select(tr => Cells(page, tr)).ToList();

    internal static Dictionary<string, string> Footer<T>(IRenderedComponent<T> page) where T : Microsoft.AspNetCore.Components.IComponent
        => Cells(page, page.Find("#rptGrid tfoot tr"));

    internal static List<string> Groups<T>(IRenderedComponent<T> page) where T : Microsoft.AspNetCore.Components.IComponent
        => page.FindAll("#rptGrid tr.dg-group").Select(tr => tr.TextContent.Trim()).ToList();

    private static Dictionary<string, string> Cells<T>(IRenderedComponent<T> page, AngleSharp.Dom.IElement tr) where T : Microsoft.AspNetCore.Components.IComponent
    {
        var cells = new Dictionary<string, string>();
        foreach (var (head, td) in page.FindAll("#rptGrid thead th").Zip(tr.Children))
            cells[head.TextContent] = td.TextContent.Trim();
        return cells;
    }

    [Fact]
    public async Task The_bill_register_shows_a_bill_with_its_add_less_columns_its_lines_and_groups_and_filters_by_book_and_date()
    {
        SeedItems();
        var toasts = RenderToasts();
        var bill = Render<PurMst>();
        bill.WaitForState(() => bill.Find(".pg-add").GetAttribute("disabled") == null);
        await Press(bill.Find(".pg-add"));
        await Set(bill.Find("#cmbPAY_TYPE"), "3");
        await Set(bill.Find("#cmbSUPPLIER_ID"), Account("S1").ToString());
        await Press(bill.Find("#detGrid .dg-add-row"));
        await Press(bill.Find("#detGrid .dg-add-row"));
        await Line(bill, "detGrid", 1, ("ITEM_ID", "1"), ("QTY2", "12.5"));
        await Line(bill, "detGrid", 2, ("ITEM_ID", "2"), ("QTY1", "3"));
        await Line(bill, "alGrid", 2, ("AL_AMT", "10"));
        await Press(bill.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Save Successfully.", toasts.Markup));
        Db.Execute("UPDATE @YEAR.T_PUR_BILL SET RCVD_AMOUNT = 100");
        int id = Db.Query<int>("SELECT ID FROM @YEAR.T_PUR_BILL").Single();

        var page = OpenReport<RptPurBillRegister>(this);
        await Pick(page, "#cmbBOOK_IDs", Account("PB"));
        await Load(page, 1);
        var row = Shown(page)[0];
        Assert.Equal(("Shree Traders", "560.00", "17.90", "0.20", "10.00", "605.80", "606.00", "100"),
            (row["Supplier"], row["Total Amount"], row["CGST"], row["Round Off (M)"], row["Freight (M)"], row["Net Amount"],
             row["Total Net Amount"], row["Received Amount"]));
        Assert.Equal($"purchase?entryid={id}", page.Find("#rptGrid tbody a").GetAttribute("href"));
        Assert.Equal(("1", "606.00"), (Footer(page)["Bill No."], Footer(page)["Total Net Amount"]));

        await page.FindAll("#rptView input")[1].ChangeAsync(new());
        page.WaitForState(() => Shown(page).Count == 2);
        Assert.Equal([("Sugar", "525.00", "606.00"), ("Soap", "70.80", "")],
            Shown(page).Select(r => (r["Item Name"], r["Net Amount"], r["Total Net Amount"])));
        Assert.Equal(("595.80", "606.00"), (Footer(page)["Net Amount"], Footer(page)["Total Net Amount"]));

        await page.FindAll("#rptGroup input")[2].ChangeAsync(new());
        page.WaitForState(() => Groups(page).SequenceEqual(["Shree Traders"]));
        Assert.DoesNotContain("Supplier", page.FindAll("#rptGrid thead th").Select(th => th.TextContent));

        await Pick(page, "#cmbBOOK_IDs", Account("SB"));
        await Load(page, 0);
        await Pick(page, "#cmbBOOK_IDs");
        await Set(page.Find("#txtInftDate"), DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
        await Set(page.Find("#txtInftDate_to"), DateTime.Today.AddDays(2).ToString("yyyy-MM-dd"));
        await Load(page, 0);
    }

    [Fact]
    public async Task The_order_register_counts_each_order_once_in_its_footer_and_shows_the_average_rate()
    {
        SeedItems();
        await SaveDocument<PurOrdrMst>("#cmbSupId", "S1", (1, "QTY2", "10"), (2, "QTY1", "5"));
        int id = Db.Query<int>("SELECT ID FROM @YEAR.T_PUR_ORDR").Single();

        // The register loads as it opens.
        var page = OpenReport<RptPurOrdrRegister>(this);
        page.WaitForState(() => Shown(page).Count == 1);
        Assert.Equal($"purchaseorder?entryid={id}", page.Find("#rptGrid tbody a").GetAttribute("href"));
        await page.FindAll("#rptView input")[1].ChangeAsync(new());
        page.WaitForState(() => Shown(page).Count == 2);
        Assert.Equal(["Sugar", "Soap"], Shown(page).Select(r => r["Item Name"]));
        Assert.Equal(("538.00", "53.80"), (Footer(page)["Net Amount"], Footer(page)["Rate"]));
    }

    [Fact]
    public async Task The_challan_register_groups_by_book_and_in_details_by_challan()
    {
        SeedItems();
        await SaveDocument<PurChlnMst>("#cmbSUPPLIER_ID", "S1", (2, "QTY1", "5"));

        var page = OpenReport<RptPurChlnRegister>(this);
        await Load(page, 1);
        Assert.Equal(("Shree Traders", "118"), (Shown(page)[0]["Supplier"], Shown(page)[0]["Net Amount"]));
        await page.FindAll("#rptView input")[1].ChangeAsync(new());
        page.WaitForState(() => Groups(page).Count == 2);
        Assert.Equal("Purchase", Groups(page)[0]);
        Assert.StartsWith("Shree Traders - ", Groups(page)[1]);
        Assert.Equal(("Soap", "118.00"), (Shown(page)[0]["Item Name"], Shown(page)[0]["Net Amount"]));
        await page.FindAll("#rptView input")[0].ChangeAsync(new());
        page.WaitForState(() => Groups(page).SequenceEqual(["Purchase"]));
    }

    [Fact]
    public async Task The_return_register_lists_purchase_returns()
    {
        SeedItems();
        await SaveDocument<PurReturn>("#cmbSupId", "S1", (2, "QTY1", "4"));
        int id = Db.Query<int>("SELECT ID FROM @YEAR.T_SAL_BILL").Single();

        var page = OpenReport<RptPurchaseReturn>(this);
        await Load(page, 1);
        Assert.Equal($"purchasereturn?entryid={id}", page.Find("#rptGrid tbody a").GetAttribute("href"));
        Assert.Equal("94", Footer(page)["Net Amount"]);
        await page.FindAll("#rptView input")[1].ChangeAsync(new());
        page.WaitForState(() => Shown(page).Any(r => r.ContainsValue("Soap")));
    }

    [Fact]
    public async Task The_credit_note_register_switches_between_summary_and_details()
    {
        SeedItems();
        await SaveDocument<CreditNote>("#cmbSUPPLIER_ID", "C1", (2, "QTY1", "2"));

        var page = OpenReport<RptCreditNote>(this);
        await Load(page, 1);
        Assert.Equal("Krishna Stores", Shown(page)[0]["Supplier"]);
        await page.FindAll("#rptView input")[1].ChangeAsync(new());
        page.WaitForState(() => Shown(page).Any(r => r.ContainsValue("Soap")));
        await page.FindAll("#rptView input")[0].ChangeAsync(new());
        page.WaitForState(() => Shown(page).Count == 1 && !Shown(page)[0].ContainsValue("Soap"));
    }

    [Fact]
    public async Task The_supplier_summary_sums_the_bills_by_supplier_month_group_item_and_area()
    {
        SeedItems();
        Db.Execute("""
            INSERT INTO @YEAR.M_AREA (ID, AREA_NAME) VALUES (1, 'North'), (2, 'South');
            UPDATE @YEAR.M_ACCOUNT SET AREA_ID = CASE ACC_CODE WHEN 'S1' THEN 1 ELSE 2 END WHERE ACC_CODE IN ('S1', 'C1');
            INSERT INTO @YEAR.T_PUR_BILL (ID, VOU_TYPE, TRANS_NO, TRANS_DATE, BOOK_ID, SUPPLIER_ID, IS_OPEN) VALUES
                (1, 'PRBL', 1, '2026-11-10', @book, @s1, 0), (2, 'PRBL', 2, '2026-12-01', @book, @c1, 0), (3, 'CRNT', 1, '2026-12-01', @book, @c1, 0);
            INSERT INTO @YEAR.T_PUR_BILL_DET (ID, PUR_BILL_ID, ITEM_ID, QTY1, QTY2, AMOUNT, NET_AMOUNT) VALUES
                (1, 1, 1, 0, 10, 400, 420), (2, 2, 2, 5, 0, 100, 118), (3, 2, 1, 0, 5, 200, 210), (4, 3, 2, 9, 0, 900, 900);
            """, new { book = Account("PB"), s1 = Account("S1"), c1 = Account("C1") });

        var page = OpenReport<RptPartyPurSummary>(this);
        await Set(page.Find("#txtInftDate_to"), "2026-12-31");
        await Pick(page, "#cmbBOOK_IDs", Account("PB"));
        await Load(page, 2);
        Assert.Equal([("Krishna Stores", "South", "5", "5", "328.00", "43.85"), ("Shree Traders", "North", "0", "10", "420.00", "56.15")],
            Shown(page).Select(r => (r["Supplier"], r["Area"], r["Piece"], r["Weight/Litre"], r["Total Amount"], r["%"])));
        Assert.Equal(("2", "748.00", "100.00"), (Footer(page)["Supplier"], Footer(page)["Total Amount"], Footer(page)["%"]));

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
