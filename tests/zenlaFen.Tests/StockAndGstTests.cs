/*
 * Tests the stock pages and the GST reports, using data saved through the transaction pages or
 * seeded with SQL. SaveMoves books opening stock and three documents for item 2, so the item
 * ledger and the stock register read 5 received and 3 issued against an opening 10. SeedGstSales
 * provides November's bills to one B2B customer and one cash customer. OpenGst loads these by
 * month in the GST register, and the GSTR1 button exports them as a workbook. The last test checks
 * that the rate update applies the average sales rate to a purchase challan and bills that challan
 * only once.
 */
using OfficeOpenXml;
using zenlaFen.Model;
using zenlaFen.Pages;
using zenlaFen.Pages.Masters;
using zenlaFen.Pages.Reports;
using zenlaFen.Pages.Transactions;

namespace zenlaFen.Tests;

/// <summary>The home stock page, the item ledger, the stock register, the GST register with its GSTR1 export, and the rate update.</summary>
public class StockAndGstTests : RegisterTest
{
    /// <summary>10 soaps in stock, then a purchase of 5, a sales challan of 2 and a purchase return of 1, each saved on its page.</summary>
    private async Task SaveMoves()
    {
        SeedItems();
        // The balances of all items are rebuilt, so the documents below start from 10.
        Db.Execute("INSERT INTO @YEAR.M_ITEM_OPEN_STOCK (DEPT_ID, ITEM_ID, OPEN_QTY1) VALUES (1, 2, 10); SELECT @YEAR.UPDATE_ITEM_STK_BAL(NULL, NULL, NULL);");
        await SaveDocument<PurMst>("#cmbSUPPLIER_ID", "Shree Traders", (2, "QTY1", "5"));
        await SaveDocument<SalChlnMst>("#cmbSupId", "Krishna Stores", (2, "QTY1", "2"));
        // Stock ends at 10 + 5 − 2 − 1 = 12.
        await SaveDocument<PurReturn>("#cmbSupId", "Shree Traders", (2, "QTY1", "1"));
    }

    [Fact]
    public async Task The_home_page_shows_the_stock_that_update_stock_works_out()
    {
        SeedItems();
        // Only the opening row is written, without the balance update, so the page shows 0 until
        // its refresh runs the update.
        Db.Execute("INSERT INTO @YEAR.M_ITEM_OPEN_STOCK (DEPT_ID, ITEM_ID, OPEN_QTY1) VALUES (1, 2, 10)");
        var page = Render<HomePageINV>();
        page.WaitForState(() => Shown(page, "rptGridStk").Count == 2);
        Assert.Equal([("Soap", "0"), ("Sugar", "0")], Shown(page, "rptGridStk").Select(r => (r["Item"], r["Stock"])));

        // The refresh button recomputes the stock, after which soap shows its 10.
        await Press(page.Find("button.bi-arrow-repeat"));
        page.WaitForState(() => Shown(page, "rptGridStk").Any(r => r["Stock"] == "10"));
    }

    [Fact]
    public async Task The_item_ledger_runs_the_balance_from_the_opening_stock_in_details_and_sums_it_in_summary()
    {
        await SaveMoves();
        var page = OpenReport<RptItemLedger>("#cmbITEM_IDs option");
        page.WaitForState(() => Shown(page).Count == 2);
        // In the details view, the opening 10 is one row and the three documents fold into a
        // second row: 5 received, 3 issued, 12 closing.
        Assert.Equal([("Opening", "10.00", "0.00", "10.00"), ("", "5.00", "3.00", "12.00")],
            Shown(page).Select(r => (r["Narration"], r["Receive"], r["Issue"], r["Closing"])));

        // The second view option lists each document in turn. The closing balance runs 10, then 15
        // after the purchase, 13 after the challan and 12 after the return.
        await page.FindAll("#rptView input")[1].ChangeAsync(new());
        page.WaitForState(() => Shown(page).Count == 4);
        Assert.Equal([("Opening", "10.00"), ("Shree Traders", "15.00"), ("Krishna Stores", "13.00"), ("Shree Traders", "12.00")],
            Shown(page).Select(r => (r["Narration"], r["Closing"])));
        Assert.Equal(("15.00", "3.00", "12.00"), (Footer(page)["Receive"], Footer(page)["Issue"], Footer(page)["Closing"]));
    }

    [Fact]
    public async Task The_stock_register_gives_opening_receipts_issues_and_value_after_a_purchase_a_sale_and_a_return()
    {
        await SaveMoves();
        var page = OpenReport<RptStockRegister>("#cmbDEPT_IDs option");
        page.WaitForState(() => Shown(page).Count == 1);
        // For Main Store: opening 10, received 5, issued 3 and closing 12, with the purchase
        // amount shown as 240.
        Assert.Equal([("Main Store", "10", "5", "3", "12", "240")],
            Shown(page).Select(r => (r["Department"], r["Opening"], r["Receive"], r["Issue"], r["Closing"], r["Purchase Amount"])));
        Assert.Equal("12", Footer(page)["Closing"]);
    }

    /// <summary>November's sales: a bill to Krishna Stores (GST number) at 5% and 18%, and a cash bill at 18%.</summary>
    private void SeedGstSales() => Db.Execute("""
        INSERT INTO @YEAR.T_SAL_BILL (ID, VOU_TYPE, TRANS_NO, TRANS_DATE, BOOK_ID, CUSTOMER_ID, TOT_NET_AMT, IS_OPEN) VALUES
            (1, 'SLBL', 1, '2026-11-10', @book, @b2b, 538, 0), (2, 'SLBL', 2, '2026-11-12', @book, @cash, 118, 0);
        INSERT INTO @YEAR.T_SAL_BILL_DET (ID, SAL_BILL_ID, SR_NO, ITEM_ID, QTY1, QTY2, AMOUNT, TAX1_PER, TAX1_AMT, TAX2_PER, TAX2_AMT, NET_AMOUNT) VALUES
            (1, 1, 1, 1, 0, 10, 400, 2.5, 10, 2.5, 10, 420), (2, 1, 2, 2, 5, 0, 100, 9, 9, 9, 9, 118), (3, 2, 1, 2, 5, 0, 100, 9, 9, 9, 9, 118);
        """, new { book = Account("Sales"), b2b = Account("Krishna Stores"), cash = Account("Cash") });

    private async Task<IRenderedComponent<RptGstSum>> OpenGst()
    {
        // The report is ready once GST type 1 is among its options. Type 1 and month 11 then
        // select the seeded November bills.
        var page = OpenReport<RptGstSum>("#cmbGstType option[value='1']");
        await Set(page.Find("#cmbGstType"), "1");
        await Set(page.Find("#cmbMonth"), "11");
        return page;
    }

    [Fact]
    public async Task The_gst_register_splits_b2b_and_b2c_amounts_a_rate_in_summary_and_a_bill_in_details()
    {
        SeedItems();
        SeedGstSales();
        var page = await OpenGst();
        await Load(page, 2);
        // The 18% row's B2B and B2C amounts are the 100 of soap billed to Krishna Stores and the
        // 100 of the cash bill. The 5% row holds only the B2B 400 of sugar.
        Assert.Equal([("GST 18%", "100.00", "100.00", "118.00"), ("GST 5%", "400.00", "0.00", "420.00")],
            Shown(page).Select(r => (r["TAX"], r["B2B_TAXABLE_AMT"], r["B2C_TAXABLE_AMT"], r["GST Sales"])));

        await page.FindAll("#rptView input")[1].ChangeAsync(new());
        page.WaitForState(() => Shown(page).Count == 3);
        // Details give one row per bill and rate, so bill 1 appears twice, once at 18% and once at
        // 5%.
        Assert.Equal([("Cash", "", "18.00", "0.00", "100.00"), ("Krishna Stores", "24AAAPK1234A1Z5", "18.00", "538.00", "0.00"),
                      ("Krishna Stores", "24AAAPK1234A1Z5", "5.00", "538.00", "0.00")],
            Shown(page).Select(r => (r["PARTY"], r["GST_NO"], r["TAX_PER"], r["GST Sales"], r["B2C_TAXABLE_AMT"])));
        // Each bill row links to its sales entry by id.
        Assert.Equal("sales?entryid=1", page.FindAll("#rptGrid tbody a")[1].GetAttribute("href"));
    }

    [Fact]
    public async Task The_gstr1_workbook_holds_the_b2b_bills_the_b2c_rates_and_the_hsn_sums_of_each_rate()
    {
        SeedItems();
        SeedGstSales();
        // A second B2B customer buys soap too: hsn(b2b) sums both, and b2cs has no row for the B2B-only 5%.
        Db.Execute("""
            UPDATE @YEAR.M_ITEM SET HSN_CODE = CASE ID WHEN 1 THEN '1701' ELSE '3401' END;
            INSERT INTO @YEAR.T_SAL_BILL (ID, VOU_TYPE, TRANS_NO, TRANS_DATE, BOOK_ID, CUSTOMER_ID, TOT_NET_AMT, IS_OPEN) VALUES (3, 'SLBL', 3, '2026-11-13', @book, @b2b, 47, 0);
            INSERT INTO @YEAR.T_SAL_BILL_DET (ID, SAL_BILL_ID, SR_NO, ITEM_ID, QTY1, AMOUNT, TAX1_PER, TAX1_AMT, TAX2_PER, TAX2_AMT, NET_AMOUNT) VALUES (4, 3, 1, 2, 2, 40, 9, 3.6, 9, 3.6, 47.2);
            """, new { book = Account("Sales"), b2b = Account("Shree Traders") });
        var page = await OpenGst();
        // The export uses the GST type and month already set, without pressing Load.
        await Press(page.FindAll("button").First(b => b.TextContent == "GSTR1"));
        page.WaitForAssertion(() => JSInterop.VerifyInvoke("excelForPrint"));
        var export = JSInterop.VerifyInvoke("excelForPrint");
        Assert.StartsWith("GSTR1_", (string)export.Arguments[0]!);
        using var book = new ExcelPackage(new MemoryStream(Convert.FromBase64String((string)export.Arguments[1]!)));
        string[] Row(string sheet, int row, int cols) => Enumerable.Range(1, cols).Select(c => book.Workbook.Worksheets[sheet].Cells[row, c].Text).ToArray();
        // Row 3 of the b2b sheet is bill 1's 5% line, with a taxable value of 400 and an invoice
        // value of 538.
        Assert.Equal(["24AAAPK1234A1Z5", "Krishna Stores", "1", "10-11-2026", "538", "24-Gujarat", "N", "Regular", "5", "400"], Row("b2b", 3, 10));
        Assert.Equal("Shree Traders", Row("b2b", 4, 2)[1]);
        // The b2cs sheet holds only the cash bill's 18%; the 5% rate, sold only to a B2B customer,
        // gets no row.
        Assert.Equal([["OE", "24-Gujarat", "18", "100"], ["", "", "", ""]], [Row("b2cs", 2, 4), Row("b2cs", 3, 4)]);
        // The hsn(b2b) sheet sums by code: 3401 takes 5 + 2 pieces, 118 + 47.2 = 165.2 in value
        // and 100 + 40 = 140 taxable.
        Assert.Equal([["1701", "Grocery", "", "0", "10", "420", "5", "400"], ["3401", "Grocery", "", "7", "0", "165.2", "18", "140"], ["", "", "", "", "", "", "", ""]],
            [Row("hsn(b2b)", 2, 8), Row("hsn(b2b)", 3, 8), Row("hsn(b2b)", 4, 8)]);
        // The hsn(b2c) sheet holds only the cash bill's soap line.
        Assert.Equal(["3401", "Grocery", "", "5", "0", "118", "18", "100"], Row("hsn(b2c)", 2, 8));
    }

    [Fact]
    public async Task The_rate_update_applies_the_average_sales_rate_to_the_challans_and_bills_each_challan_once()
    {
        SeedItems();
        // Seeds two sales lines of item 1, 450 for 10 and 240 for 5, giving an average of 690 / 15
        // = 46.
        Db.Execute("""
            INSERT INTO @YEAR.T_SAL_BILL (ID, VOU_TYPE, TRANS_NO, TRANS_DATE, BOOK_ID, CUSTOMER_ID, IS_OPEN) VALUES (1, 'SLBL', 1, CURRENT_DATE, @book, @party, 0);
            INSERT INTO @YEAR.T_SAL_BILL_DET (ID, SAL_BILL_ID, SR_NO, ITEM_ID, QTY2, AMOUNT) VALUES (1, 1, 1, 1, 10, 450), (2, 1, 2, 1, 5, 240);
            """, new { book = Account("Sales"), party = Account("Krishna Stores") });
        // Saves a purchase challan of 20 of item 1, which the rate update will price.
        await SaveDocument<PurChlnMst>("#cmbSUPPLIER_ID", "Shree Traders", (1, "QTY2", "20"));
        int challan = Db.Query<int>("SELECT ID FROM @YEAR.T_PUR_CHLN").Single();

        var toasts = RenderToasts();
        var page = Render<RateUpdate>();
        page.WaitForState(() => page.FindAll("#cmbPUR_BOOK_ID option").Count > 1);
        async Task Apply()
        {
            await Set(page.Find("#cmbSAL_BOOK_ID"), Account("Sales").ToString());
            await Set(page.Find("#cmbPUR_BOOK_ID"), Account("Purchase").ToString());
            await Press(page.Find("button.btn-info"));
            // The info button computes the average, and it must be shown before the primary button
            // applies it.
            page.WaitForAssertion(() => Assert.Equal("46.00", page.Find("#numAVG_RATE").GetAttribute("value")));
            await Press(page.Find("button.btn-primary"));
            toasts.WaitForAssertion(() => Assert.Contains("Entry Save Successfully.", toasts.Markup));
            // The page then starts the next range in the background.
            page.WaitForState(() => page.Find("#txtftDate").GetAttribute("value") is { Length: > 0 });
        }
        await Apply();
        // The challan line is priced at 46, giving 20 × 46 = 920, and is closed.
        Assert.Equal([(46m, 920m, 0)], Db.Query<(decimal, decimal, int)>("SELECT RATE, AMOUNT, IS_ACTIVE FROM @YEAR.T_PUR_CHLN_DET"));
        var bill = Db.Query<T_PUR_BILL>("SELECT * FROM @YEAR.T_PUR_BILL").Single();
        // One purchase bill is made from the challan (BASE_BY 3) for 920.
        Assert.Equal(("PRBL", 3, 920m), (bill.VOU_TYPE, (int)bill.BASE_BY, bill.TOT_NET_AMT));
        Assert.Equal([challan], Db.Query<int>("SELECT PUR_CHLN_ID FROM @YEAR.T_PUR_BILL_DET"));

        // A new toast area is rendered so that the second wait needs a new success message and
        // does not pass on the first one.
        toasts = RenderToasts();
        await Apply();
        // The second run bills nothing more, because the challan line is closed, but it still
        // records a second rate row.
        Assert.Single(Db.Query<int>("SELECT ID FROM @YEAR.T_PUR_BILL"));
        Assert.Equal(2, Db.Query<int>("SELECT ID FROM @YEAR.M_PUR_RATE").Count);
    }
}
