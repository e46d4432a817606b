/*
 * Drives the sales pages through bUnit-style rendering and checks each saved document against the
 * database, covering orders, challans, bills, returns, debit notes and opening bills. Each test
 * seeds items and often opening stock, opens a page, then presses buttons and fills grid lines
 * through the PageTest helpers. After each toast it queries the year tables to check totals,
 * detail rows, journal rows and stock balances. Deleting the document at the end of most tests
 * shows that stock and linked lines return to their seeded values. Two private helpers are shared
 * by the tests: one sums a stock column for an item, and one saves a bill built from a line picked
 * off an earlier order or challan.
 */
using OfficeOpenXml;
using zenlaFen.Model;
using zenlaFen.Pages.Transactions;

namespace zenlaFen.Tests;

/// <summary>The sales documents: orders, challans, bills, returns, debit notes and opening bills.</summary>
public class SalesTests : PageTest
{
    /// <summary>Opening stock in department 1: 100 kg of sugar and 20 soaps.</summary>
    private void SeedStock() => Db.Execute("""
        INSERT INTO @YEAR.M_ITEM_OPEN_STOCK (DEPT_ID, ITEM_ID, OPEN_QTY1, OPEN_QTY2) VALUES (1, 1, 0, 100), (1, 2, 20, 0);
        SELECT @YEAR.UPDATE_ITEM_STK_BAL(NULL, NULL, NULL);
        """);

    /// <summary>
    /// Sums the named column over every stock detail row of the item, giving 0 when the item has
    /// none. The column name is spliced into the SQL text, so callers pass a column such as
    /// BAL_QTY1 or BAL_QTY2, not a value.
    /// </summary>
    private decimal Stock(int item, string qty) => Db.Query<decimal>($"SELECT COALESCE(SUM({qty}), 0) FROM @YEAR.M_ITEM_STK_DET WHERE ITEM_ID = @item", new { item }).Single();

    [Fact]
    public async Task A_sales_order_is_added_with_two_lines_edited_and_deleted()
    {
        SeedItems();
        // Adds item group 2 and moves item 2 into it, so the edit step below can choose category 2
        // on the second line.
        Db.Execute("INSERT INTO @YEAR.M_ITEM_GROUP (ID, GROUP_CODE, ITEM_GROUP, IS_ACTIVE) VALUES (2, 'T', 'Toiletry', 1); UPDATE @YEAR.M_ITEM SET GROUP_ID = 2 WHERE ID = 2");
        var toasts = RenderToasts();
        var page = Open<SaleOrdrMst>();
        await Press(page.Find(".pg-add"));
        await Set(page.Find("#cmbSupId"), Account("Krishna Stores").ToString());
        await Press(page.Find("#detGrid .dg-add-row"));
        await Press(page.Find("#detGrid .dg-add-row"));
        // Sugar is entered in QTY2 and soap in QTY1, the same columns SeedStock uses for their
        // opening stock.
        await Line(page, "detGrid", 1, ("ITEM_ID", "1"), ("QTY2", "10"));
        await Line(page, "detGrid", 2, ("ITEM_ID", "2"), ("QTY1", "4"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Save Successfully.", toasts.Markup));
        var order = Db.Query<T_SAL_ORDR>("SELECT * FROM @YEAR.T_SAL_ORDR").Single();
        // The net total is above the line total by 40.50, and the edit below lowers it to 531.50
        // when soap drops from 4 to 2.
        Assert.Equal((Account("Krishna Stores"), 550m, 590.50m), (order.CUSTOMER_ID, order.TOT_AMT, order.TOT_NET_AMT));
        Assert.Equal(2, Db.Query<int>("SELECT ID FROM @YEAR.T_SAL_ORDR_DET WHERE IS_ACTIVE = 1").Count);

        // Saving leaves the page showing the saved order, so Edit can be pressed straight away.
        await Press(page.WaitForElement(".pg-edit"));
        await Line(page, "detGrid", 2, ("ITEM_GRP_ID", "2"), ("QTY1", "2"));
        // The category picked on the second line leaves the first line's item shown.
        Assert.Equal("1", page.Find("#detGrid tbody tr:first-child [name=ITEM_ID] option[selected]").GetAttribute("value"));
        await Press(page.Find(".pg-save"));
        // Cutting soap from 4 to 2 lowers the net total by 59, from 590.50 to 531.50.
        page.WaitForAssertion(() => Assert.Equal(531.50m, Db.Query<decimal>("SELECT TOT_NET_AMT FROM @YEAR.T_SAL_ORDR").Single()));

        await Press(page.WaitForElement(".pg-delete"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Delete Successfully.", toasts.Markup));
        // Delete then Save must remove the header and both detail rows, so the union of the two
        // tables is empty.
        Assert.Empty(Db.Query<int>("SELECT ID FROM @YEAR.T_SAL_ORDR UNION ALL SELECT ID FROM @YEAR.T_SAL_ORDR_DET"));
    }

    [Fact]
    public async Task A_sales_challan_fills_qty2_from_the_second_item_moves_both_stocks_and_prints()
    {
        SeedItems();
        SeedStock();
        // Item 3 carries AUTO_QTY2 50 and 10 units of opening stock in QTY1. The seeded setting
        // for the challan menu reads AUTO_QTY2 > 0, which item 3 meets.
        Db.Execute("""
            INSERT INTO @YEAR.M_ITEM (ID, ITEM_CODE, ITEM_NAME, GROUP_ID, UNIT_ID, SALE_RATE, AUTO_QTY2, IS_ACTIVE) VALUES (3, 3, 'Sugar Bag', 1, 2, 45, 50, 1);
            INSERT INTO @YEAR.M_ITEM_OPEN_STOCK (DEPT_ID, ITEM_ID, OPEN_QTY1) VALUES (1, 3, 10);
            SELECT @YEAR.UPDATE_ITEM_STK_BAL(3, NULL, NULL);
            INSERT INTO @YEAR.M_APP_SETTINGS (MENU_NAME, NAME, VALUE) VALUES ('saleschallan', 'ITEM2_FILTER', 'AUTO_QTY2 > 0');
            """);
        var toasts = RenderToasts();
        var page = Open<SalChlnMst>();
        await Press(page.Find(".pg-add"));
        await Set(page.Find("#cmbSupId"), Account("Krishna Stores").ToString());
        // The challan page starts with one empty row of its own, so no row is added here.
        page.WaitForState(() => page.FindAll("#detGrid tbody tr").Count == 1);
        // The second item is set first, then the item and QTY1, so the QTY2 check below can read
        // the quantity the page works out for the line.
        await Line(page, "detGrid", 1, ("ITEM2_ID", "3"), ("ITEM_ID", "1"), ("QTY1", "4"));
        // QTY2 comes from QTY1 times the second item's AUTO_QTY2: 4 × 50 = 200.
        Assert.Equal("200.000", page.Find("#detGrid [name=QTY2]").GetAttribute("value"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Save Successfully.", toasts.Markup));

        // The amount 9000 equals 200 × 45, and 45 is the sale rate seeded for item 3.
        Assert.Equal([(3, 1, 4m, 200m, 9000m)], Db.Query<(int, int, decimal, decimal, decimal)>("SELECT ITEM2_ID, ITEM_ID, QTY1, QTY2, AMOUNT FROM @YEAR.T_SAL_CHLN_DET"));
        // A challan moves both stocks: sugar's QTY2 goes from 100 to -100 after 200 leave, and
        // item 3's QTY1 goes from 10 to 6.
        Assert.Equal((-100m, 6m), (Stock(1, "BAL_QTY2"), Stock(3, "BAL_QTY1")));

        await Press(page.WaitForElement(".pg-print"));
        await Press(page.Find("#btnDownload"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Print Successfully.", toasts.Markup));
        // The first argument passed to the excelForPrint JS call is the file name.
        Assert.Equal("SalesChallan.xlsx", JSInterop.VerifyInvoke("excelForPrint").Arguments[0]);

        await Press(page.Find(".pg-delete"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Delete Successfully.", toasts.Markup));
        // Deleting the challan returns both stocks to their seeded 100 and 10.
        Assert.Equal((100m, 10m), (Stock(1, "BAL_QTY2"), Stock(3, "BAL_QTY1")));
    }

    [Fact]
    public async Task A_sales_bill_to_another_state_takes_igst_leaves_stock_prints_and_is_deleted()
    {
        SeedItems();
        SeedStock();
        // Mumbai Mart is placed in state 27, so this bill goes out of state.
        Db.Execute("INSERT INTO @YEAR.M_ACCOUNT (ACC_CODE, ACC_NAME, ACC_TYPE_IDs, STATE_ID) VALUES ('202', 'Mumbai Mart', '1', 27)");
        var toasts = RenderToasts();
        var page = Open<SaleMst>(".pg-save");
        // The page opens straight into a new bill, numbered 1.
        page.WaitForAssertion(() => Assert.Equal("1", page.Find("#txtTRANS_CHR_no").GetAttribute("value")));
        await Set(page.Find("#cmbPAY_TYPE"), "3");
        await Set(page.Find("#cmbSupId"), Account("Mumbai Mart").ToString());
        await Press(page.Find("#detGrid .dg-add-row"));
        await Press(page.Find("#detGrid .dg-add-row"));
        await Line(page, "detGrid", 1, ("ITEM_ID", "1"), ("QTY2", "10"));
        await Line(page, "detGrid", 2, ("ITEM_ID", "2"), ("QTY1", "3"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Save Successfully.", toasts.Markup));

        var bill = Db.Query<T_SAL_BILL>("SELECT * FROM @YEAR.T_SAL_BILL").Single();
        // Only TAX3 is charged and TAX1 stays 0, so the net is 525 + 36 = 561.
        Assert.Equal(("SLBL", Account("Mumbai Mart"), 525m, 0m, 36m, 561m), (bill.VOU_TYPE, bill.CUSTOMER_ID, bill.TOT_AMT, bill.TOT_TAX1, bill.TOT_TAX3, bill.TOT_NET_AMT));
        // A bill takes stock itself: sugar falls from 100 to 90 and soap from 20 to 17.
        Assert.Equal((90m, 17m), (Stock(1, "BAL_QTY2"), Stock(2, "BAL_QTY1")));

        // A new bill goes straight to its print.
        await Press(page.WaitForElement("#btnDownload"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Print Successfully.", toasts.Markup));
        var print = JSInterop.VerifyInvoke("excelForPrint");
        Assert.Equal("SalesBill.xlsx", print.Arguments[0]);
        // The second JS argument is the workbook as base64, which is decoded and opened with
        // EPPlus.
        using (var book = new ExcelPackage(new MemoryStream(Convert.FromBase64String((string)print.Arguments[1]!))))
        {
            var sheet = book.Workbook.Worksheets.Single();
            // Finds a column by its header text in row 1. First throws if no header matches, which
            // fails the test.
            int Col(string name) => Enumerable.Range(1, sheet.Dimension.Columns).First(c => sheet.Cells[1, c].Text == name);
            // Row 2 holds the sugar line and row 3 the soap line. Their TAX3 amounts, 22.5 and
            // 13.5, add up to the bill's 36.
            Assert.Equal(("Mumbai Mart", "Sugar", "22.5", "Soap", "13.5"),
                (sheet.Cells[2, Col("PARTY_NAME")].Text, sheet.Cells[2, Col("ITEM_NAME")].Text, sheet.Cells[2, Col("TAX3_AMT")].Text,
                 sheet.Cells[3, Col("ITEM_NAME")].Text, sheet.Cells[3, Col("TAX3_AMT")].Text));
            // The words spell the 561 net total checked above.
            Assert.Equal("Rupees Five Hundred Sixty One Only.", sheet.Cells[2, Col("TOT_AMT_IN_WORDS")].Text);
        }

        await Press(page.Find(".pg-delete"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Delete Successfully.", toasts.Markup));
        // Deleting the bill puts stock back to the seeded 100 sugar and 20 soap.
        Assert.Equal((100m, 20m), (Stock(1, "BAL_QTY2"), Stock(2, "BAL_QTY1")));
    }

    /// <summary>A bill on /sales for Krishna Stores, on the basis given (2 order, 3 challan), of the one line its pick list offers.</summary>
    private async Task<(IRenderedComponent<SaleMst>, IRenderedComponent<Blazored.Toast.BlazoredToasts>)> SaveBillOfPicked(int basis, string cell, string grid)
    {
        // The page opens on a new bill numbered 1, and the payment type and customer are set
        // before the basis so that the pick list can be filled.
        var toasts = RenderToasts();
        var page = Open<SaleMst>(".pg-save");
        page.WaitForAssertion(() => Assert.Equal("1", page.Find("#txtTRANS_CHR_no").GetAttribute("value")));
        await Set(page.Find("#cmbPAY_TYPE"), "3");
        await Set(page.Find("#cmbSupId"), Account("Krishna Stores").ToString());
        // The radio inputs are indexed from zero, so basis 2 picks the second input and basis 3
        // the third.
        await Anew(() => page.FindAll("#radBaseType input")[basis - 1].ChangeAsync(new() { Value = basis.ToString() }));
        await Press(page.Find("#detGrid .dg-add-row"));
        // The button in the given cell of the new line opens the pick grid for that basis.
        await Press(page.Find($"#detGrid .dg-cell-btn[name={cell}]"));
        // Waits until the pick grid lists exactly one line, which is the seeded order or challan
        // line.
        page.WaitForState(() => page.FindAll($"#{grid} .dg-pick").Count == 1);
        await page.Find($"#{grid} .dg-pick").ChangeAsync(new() { Value = true });
        await Press(page.Find(".dlg-ok"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Save Successfully.", toasts.Markup));
        // Returns the page and toasts so that a caller can go on to delete the saved bill.
        return (page, toasts);
    }

    [Fact]
    public async Task A_sales_bill_by_challan_marks_its_lines_billed_and_gives_them_back_when_deleted()
    {
        SeedItems();
        SeedStock();
        // Seeds challan 700 with a single line of 5 soaps and rebuilds balances, so soap stock
        // stands at 15 before any bill exists.
        Db.Execute("""
            INSERT INTO @YEAR.T_SAL_CHLN (ID, TRANS_NO, TRANS_DATE, BOOK_ID, CUSTOMER_ID, DEPARTMENT_ID, IS_OPEN) VALUES (700, 7, CURRENT_DATE, @book, @customer, 1, 0);
            INSERT INTO @YEAR.T_SAL_CHLN_DET (ID, SAL_CHLN_ID, SR_NO, ITEM_ID, QTY1, RATE, RATE_ON, AMOUNT, NET_AMOUNT, IS_ACTIVE)
                VALUES (701, 700, 1, 2, 5, 25, 1, 125, 125, 1);
            SELECT @YEAR.UPDATE_ITEM_STK_BAL(NULL, NULL, NULL);
            """, new { book = Account("Sales"), customer = Account("Krishna Stores") });
        var (page, toasts) = await SaveBillOfPicked(3, "SAL_CHLN_NO", "chlnDetGrid");
        Assert.Equal([(701, "7 (1)")], Db.Query<(int, string)>("SELECT SAL_CHLN_DET_ID, SAL_CHLN_NO FROM @YEAR.T_SAL_BILL_DET"));
        // Billing sets the challan line to inactive, so it no longer appears as open to bill.
        Assert.Equal([0], Db.Query<int>("SELECT IS_ACTIVE FROM @YEAR.T_SAL_CHLN_DET"));
        // Stock stays at 15 because the challan already took the 5 soaps and the bill does not
        // take them again.
        Assert.Equal(15m, Stock(2, "BAL_QTY1"));

        await Press(page.WaitForElement(".pg-delete"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Delete Successfully.", toasts.Markup));
        // Deleting the bill makes the challan line active again.
        Assert.Equal([1], Db.Query<int>("SELECT IS_ACTIVE FROM @YEAR.T_SAL_CHLN_DET"));
        // Stock is still 15 after the delete, since the challan still holds the goods.
        Assert.Equal(15m, Stock(2, "BAL_QTY1"));
    }

    [Fact]
    public async Task A_bill_by_order_keeps_the_rate_of_the_order_line()
    {
        SeedItems();
        SeedStock();
        // The order line prices 2 soaps at 24 each, for an amount of 48.
        Db.Execute("""
            INSERT INTO @YEAR.T_SAL_ORDR (ID, TRANS_NO, TRANS_DATE, BOOK_ID, CUSTOMER_ID) VALUES (600, 6, CURRENT_DATE, @book, @customer);
            INSERT INTO @YEAR.T_SAL_ORDR_DET (ID, SAL_ORDR_ID, SR_NO, ITEM_ID, QTY1, RATE, RATE_ON, AMOUNT, NET_AMOUNT, IS_ACTIVE)
                VALUES (601, 600, 1, 2, 2, 24, 1, 48, 48, 1);
            """, new { book = Account("Sales"), customer = Account("Krishna Stores") });
        await SaveBillOfPicked(2, "SAL_ORDR_NO", "ordDetGrid");
        // The bill line keeps the order line's ID, its rate of 24 and its amount of 48 (2 × 24).
        Assert.Equal([(601, 24m, 48m)], Db.Query<(int, decimal, decimal)>("SELECT SAL_ORDR_DET_ID, RATE, AMOUNT FROM @YEAR.T_SAL_BILL_DET"));
    }

    [Fact]
    public async Task A_sales_return_brings_goods_back_into_stock_and_is_deleted()
    {
        SeedItems();
        SeedStock();
        var toasts = RenderToasts();
        var page = Open<SaleReturn>();
        await Press(page.Find(".pg-add"));
        await Set(page.Find("#cmbPAY_TYPE"), "3");
        await Set(page.Find("#cmbSUPPLIER_ID"), Account("Krishna Stores").ToString());
        await Press(page.Find("#detGrid .dg-add-row"));
        await Line(page, "detGrid", 1, ("ITEM_ID", "2"), ("QTY1", "2"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Save Successfully.", toasts.Markup));
        // A sales return is stored in the purchase bill table with voucher type SLBLR, and the
        // customer is held in SUPPLIER_ID.
        var ret = Db.Query<T_PUR_BILL>("SELECT * FROM @YEAR.T_PUR_BILL").Single();
        Assert.Equal(("SLBLR", Account("Krishna Stores"), 47m), (ret.VOU_TYPE, ret.SUPPLIER_ID, ret.TOT_NET_AMT));
        // The 2 returned soaps raise stock from 20 to 22.
        Assert.Equal(22m, Stock(2, "BAL_QTY1"));

        // The page starts the next return at once: Cancel shows the one saved.
        page.WaitForAssertion(() => Assert.Equal("2", page.Find("#txtTRANS_CHR_no").GetAttribute("value")));
        // Cancel leaves the fresh return numbered 2 and shows return 1, which can then be deleted.
        await Press(page.Find(".pg-cancel"));
        page.WaitForAssertion(() => Assert.Equal("1", page.Find("#txtTRANS_CHR_no").GetAttribute("value")));
        await Press(page.WaitForElement(".pg-delete"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Delete Successfully.", toasts.Markup));
        // Deleting the return brings soap stock back to 20.
        Assert.Equal(20m, Stock(2, "BAL_QTY1"));
    }

    [Fact]
    public async Task A_debit_note_is_added_posted_edited_and_deleted()
    {
        SeedItems();
        SeedStock();
        var toasts = RenderToasts();
        var page = Open<DebitNote>();
        await Press(page.Find(".pg-add"));
        await Set(page.Find("#cmbPAY_TYPE"), "3");
        await Set(page.Find("#cmbSupId"), Account("Shree Traders").ToString());
        await Press(page.Find("#detGrid .dg-add-row"));
        await Line(page, "detGrid", 1, ("ITEM_ID", "2"), ("QTY1", "1"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Save Successfully.", toasts.Markup));
        // A debit note is stored in the sales bill table with voucher type DRNT.
        var note = Db.Query<T_SAL_BILL>("SELECT * FROM @YEAR.T_SAL_BILL").Single();
        Assert.Equal(("DRNT", Account("Shree Traders"), 24m), (note.VOU_TYPE, note.CUSTOMER_ID, note.TOT_NET_AMT));
        // The journal has two rows that cancel out: +24 to the party and -24 to Purchase. Ordering
        // by AMOUNT DESC puts the positive row first.
        Assert.Equal([(Account("Shree Traders"), 24m), (Account("Purchase"), -24m)], Db.Query<(short, decimal)>("SELECT ACC_ID, AMOUNT FROM @YEAR.T_ACC_JRNL ORDER BY AMOUNT DESC"));
        // One soap leaves stock, taking it from 20 to 19.
        Assert.Equal(19m, Stock(2, "BAL_QTY1"));

        // The page stays in Add mode after an add: Cancel shows the note saved.
        await Press(page.WaitForElement(".pg-cancel"));
        await Task.Delay(500); // the page reads the note back in the background
        await Press(page.WaitForElement(".pg-edit"));
        // Raising the line to 2 soaps takes stock down to 18 once the edit is saved.
        await Line(page, "detGrid", 1, ("QTY1", "2"));
        await Press(page.Find(".pg-save"));
        page.WaitForAssertion(() => Assert.Equal(18m, Stock(2, "BAL_QTY1")));

        await Press(page.WaitForElement(".pg-delete"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Delete Successfully.", toasts.Markup));
        // Deleting the note removes both the bill row and its journal rows.
        Assert.Empty(Db.Query<int>("SELECT ID FROM @YEAR.T_SAL_BILL UNION ALL SELECT ID FROM @YEAR.T_ACC_JRNL"));
        Assert.Equal(20m, Stock(2, "BAL_QTY1"));
    }

    [Fact]
    public async Task An_opening_bill_is_a_header_only_and_needs_a_number_of_its_own()
    {
        // No items or stock are seeded here, since an opening bill has no detail lines.
        var toasts = RenderToasts();
        var page = Open<SaleOpen>();
        await Press(page.Find(".pg-add"));
        await Set(page.Find("#cmbSupId"), Account("Krishna Stores").ToString());
        // An opening bill's number is typed in by hand rather than given by the page.
        await Set(page.Find("#txtTRANS_CHR_no"), "1");
        await Set(page.Find("#txtTOT_NET_AMT"), "1500");
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Save Successfully.", toasts.Markup));
        var bill = Db.Query<T_SAL_BILL>("SELECT * FROM @YEAR.T_SAL_BILL").Single();
        // The saved bill is flagged IS_OPEN and carries only the typed net amount.
        Assert.Equal((true, Account("Krishna Stores"), 1500m), (bill.IS_OPEN, bill.CUSTOMER_ID, bill.TOT_NET_AMT));

        // The page starts the next opening bill at once.
        page.WaitForAssertion(() => Assert.Equal("0", page.Find("#txtTRANS_CHR_no").GetAttribute("value")));
        await Set(page.Find("#cmbSupId"), Account("Krishna Stores").ToString());
        await Set(page.Find("#txtTRANS_CHR_no"), "1");
        await Press(page.Find(".pg-save"));
        // Reusing number 1 is refused with a toast, and the table still has a single bill.
        toasts.WaitForAssertion(() => Assert.Contains("already exist!", toasts.Markup));
        Assert.Single(Db.Query<int>("SELECT ID FROM @YEAR.T_SAL_BILL"));

        // With a number of its own the next bill saves; the search, with the dates the page fills
        // in, lists both bills, and a row opens its bill.
        await Set(page.Find("#txtTRANS_CHR_no"), "2");
        await Set(page.Find("#txtTOT_NET_AMT"), "2750.50");
        await Press(page.Find(".pg-save"));
        // A successful save resets the number to 0 for the next opening bill.
        page.WaitForAssertion(() => Assert.Equal("0", page.Find("#txtTRANS_CHR_no").GetAttribute("value")));
        await Press(page.Find(".pg-cancel"));
        await Press(page.Find(".pg-search"));
        // The search button is the parent of the search icon inside the search panel.
        await Press(page.Find(".vx-search .bi-search").ParentElement!);
        page.WaitForState(() => page.FindAll(".vx-search .vx-grid tbody tr").Count == 2);
        // The row showing 1,500.00 belongs to the first bill, and choosing it loads that bill's
        // number 1 back into the page.
        await Press(page.FindAll(".vx-search .vx-grid tbody tr").Single(tr => tr.TextContent.Contains("1,500.00")));
        page.WaitForAssertion(() => Assert.Equal("1", page.Find("#txtTRANS_CHR_no").GetAttribute("value")));
    }
}
