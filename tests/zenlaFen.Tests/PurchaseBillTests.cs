/*
 * Drives the purchase bill page PurMst through its rendered markup and checks the results in the
 * database, in the toast area and in the workbook passed to the excelForPrint JS call. Each test
 * seeds items and any earlier documents with SQL, opens a bill through StartOnCredit, fills the
 * grids by row number and column name, and then saves, prints or deletes by pressing the toolbar
 * buttons. Results are waited for rather than read at once, because saving and loading finish in
 * the background after a press.
 */
using Microsoft.Extensions.DependencyInjection;
using OfficeOpenXml;
using zenlaFen.Model;
using zenlaFen.Pages.Transactions;

namespace zenlaFen.Tests;

/// <summary>Purchase bills (/purchase): direct or by challan, with taxes, add/less and round-off.</summary>
public class PurchaseBillTests : PageTest
{
    /// <summary>
    /// Opens a new bill with pay type 3 and Shree Traders as supplier. Each test in the class calls
    /// it, and it must come after Open so that the .pg-add button exists.
    /// </summary>
    private async Task StartOnCredit(IRenderedComponent<PurMst> page)
    {
        await Press(page.Find(".pg-add"));
        await Set(page.Find("#cmbPAY_TYPE"), "3");
        await Set(page.Find("#cmbSUPPLIER_ID"), Account("Shree Traders").ToString());
    }

    [Fact]
    public async Task The_stock_footer_reads_a_whole_number_of_pieces()
    {
        SeedItems();
        // Adds an opening stock of 10 pieces of item 2 in department 1. The UPDATE_ITEM_STK_BAL
        // call turns that opening row into the balance that the footer reads.
        Db.Execute("INSERT INTO @YEAR.M_ITEM_OPEN_STOCK (DEPT_ID, ITEM_ID, OPEN_QTY1) VALUES (1, 2, 10); SELECT @YEAR.UPDATE_ITEM_STK_BAL(2, NULL, NULL);");
        var page = Open<PurMst>();
        await StartOnCredit(page);
        await Press(page.Find("#detGrid .dg-add-row"));
        await Line(page, "detGrid", 1, ("ITEM_ID", "2"));
        // The figure is read in the background and shows at the page's next render, a quantity typed.
        for (int n = 1; n < 100 && !page.Find("#detGrid tfoot").TextContent.Contains("Stock"); n++)
        {
            await Task.Delay(100);
            // Typing a new quantity on each pass forces the render that shows the figure. The
            // counter n also limits the wait to 99 tries of 100 ms each.
            await Line(page, "detGrid", 1, ("QTY1", n));
        }
        // Only the prefix "10." is checked, so the digits after the point are not fixed by this
        // test.
        Assert.Contains("Stock : 10.", page.Find("#detGrid tfoot").TextContent);
    }

    [Fact]
    public async Task A_bill_print_leaves_out_a_credit_note_of_the_same_book_and_number()
    {
        SeedItems();
        // Seeds a credit note (CRNT), number 1 in the Purchase book, for Krishna Stores. The new
        // bill shares its book and number, and this party must stay out of the bill's print.
        Db.Execute("""
            INSERT INTO @YEAR.T_PUR_BILL (ID, VOU_TYPE, TRANS_NO, TRANS_DATE, BOOK_ID, SUPPLIER_ID, IS_OPEN) VALUES (900, 'CRNT', 1, CURRENT_DATE, @book, @party, 0);
            INSERT INTO @YEAR.T_PUR_BILL_DET (ID, PUR_BILL_ID, SR_NO, ITEM_ID, QTY1) VALUES (901, 900, 1, 1, 1);
            """, new { book = Account("Purchase"), party = Account("Krishna Stores") });
        var toasts = RenderToasts();
        var page = Open<PurMst>();
        await StartOnCredit(page);
        await Press(page.Find("#detGrid .dg-add-row"));
        await Line(page, "detGrid", 1, ("ITEM_ID", "2"), ("QTY1", "3"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Save Successfully.", toasts.Markup));
        await Press(page.WaitForElement(".pg-print"));
        await Press(page.Find("#btnSave"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Print Successfully.", toasts.Markup));
        // The workbook comes back as base64 in the second argument of the excelForPrint call and
        // is opened in memory so its cells can be read.
        using var book = new ExcelPackage(new MemoryStream(Convert.FromBase64String((string)JSInterop.VerifyInvoke("excelForPrint").Arguments[1]!)));
        var sheet = book.Workbook.Worksheets.Single();
        // The column is found by its header text in row 1, so the check holds whatever column
        // order the print uses.
        int party = Enumerable.Range(1, sheet.Dimension.Columns).First(c => sheet.Cells[1, c].Text == "PARTY_NAME");
        // Every data row from row 2 down names Shree Traders, so no row of the credit note's party
        // reached the print.
        Assert.Equal(["Shree Traders"], Enumerable.Range(2, sheet.Dimension.Rows - 1).Select(r => sheet.Cells[r, party].Text));
    }

    [Fact]
    public async Task A_bill_with_taxes_and_add_less_rows_rounds_off_posts_moves_stock_prints_and_is_deleted()
    {
        SeedItems();
        var toasts = RenderToasts();
        var page = Open<PurMst>();
        await StartOnCredit(page);
        // The supplier list starts with an empty choice and is ordered by name, which puts 302
        // before 301.
        Assert.Equal(["", "302-Ganesh Suppliers", "301-Shree Traders"], page.FindAll("#cmbSUPPLIER_ID option").Select(o => o.TextContent));
        await Press(page.Find("#detGrid .dg-add-row"));
        await Press(page.Find("#detGrid .dg-add-row"));
        await Line(page, "detGrid", 1, ("ITEM_ID", "1"), ("QTY2", "12.5"));
        await Line(page, "detGrid", 2, ("ITEM_ID", "2"), ("QTY1", "3"));
        // Row 2 of the add/less grid is Freight, as the saved order below shows; row 1 holds the
        // round-off.
        await Line(page, "alGrid", 2, ("AL_AMT", "10"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Save Successfully.", toasts.Markup));

        var bill = Db.Query<T_PUR_BILL>("SELECT * FROM @YEAR.T_PUR_BILL").Single();
        // The totals add up: 560 plus 17.90 of each tax is 595.80. Freight's 10 makes 605.80, and
        // the 0.20 round-off row lifts the net to a whole 606.
        Assert.Equal(("PRBL", 560m, 17.90m, 17.90m, 606m), (bill.VOU_TYPE, bill.TOT_AMT, bill.TOT_TAX1, bill.TOT_TAX2, bill.TOT_NET_AMT));
        Assert.Equal([("Round Off", "+", 0.20m), ("Freight", "+", 10m), ("Discount", "-", 0m)],
            Db.Query<(string, string, decimal)>("SELECT AL_CAPTION, AL_TYPE, AL_AMT FROM @YEAR.T_PUR_BILL_DET_AL ORDER BY SR_NO"));
        // The journal debits the Purchase book and credits the supplier by the same net, so the
        // two rows sum to zero.
        Assert.Equal([(Account("Purchase"), 606m), (Account("Shree Traders"), -606m)],
            Db.Query<(short, decimal)>("SELECT ACC_ID, AMOUNT FROM @YEAR.T_ACC_JRNL ORDER BY AMOUNT DESC"));
        // Item 1 was entered by QTY2 and item 2 by QTY1, so each stock row carries its quantity in
        // that column only. This leaves item 1's BAL_QTY1 null.
        Assert.Equal([(1, (decimal?)null, 12.5m), (2, 3m, 0m)],
            Db.Query<(int, decimal?, decimal)>("SELECT ITEM_ID, BAL_QTY1, BAL_QTY2 FROM @YEAR.M_ITEM_STK_DET ORDER BY ITEM_ID"));

        await Press(page.WaitForElement(".pg-print"));
        await Press(page.Find("#btnSave"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Print Successfully.", toasts.Markup));
        using (var book = new ExcelPackage(new MemoryStream(Convert.FromBase64String((string)JSInterop.VerifyInvoke("excelForPrint").Arguments[1]!))))
        {
            var sheet = book.Workbook.Worksheets.Single();
            int Col(string name) => Enumerable.Range(1, sheet.Dimension.Columns).First(c => sheet.Cells[1, c].Text == name);
            // The first add/less row sits in the AL columns of row 2, beside the first item line.
            // The second sits in the AL2 columns of row 3, where TOT_NET_AMT is read as well.
            Assert.Equal(("Shree Traders", "Kilogram", "525", "Round Off", "0.2", "Freight", "10", "606"),
                (sheet.Cells[2, Col("PARTY_NAME")].Text, sheet.Cells[2, Col("RATE_ON")].Text, sheet.Cells[2, Col("NET_AMOUNT")].Text,
                 sheet.Cells[2, Col("AL_CAPTION")].Text, sheet.Cells[2, Col("AL_AMT")].Text, sheet.Cells[3, Col("AL2_CAPTION")].Text,
                 sheet.Cells[3, Col("AL2_AMT")].Text, sheet.Cells[3, Col("TOT_NET_AMT")].Text));
        }

        await Press(page.Find(".pg-delete"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Delete Successfully.", toasts.Markup));
        // Deleting the bill also removes its lines, add/less rows, stock rows and journal rows, so
        // the union of all five tables is empty.
        Assert.Empty(Db.Query<int>("""
            SELECT ID FROM @YEAR.T_PUR_BILL UNION ALL SELECT ID FROM @YEAR.T_PUR_BILL_DET UNION ALL SELECT ID FROM @YEAR.T_PUR_BILL_DET_AL
            UNION ALL SELECT ID FROM @YEAR.M_ITEM_STK_DET UNION ALL SELECT ID FROM @YEAR.T_ACC_JRNL
            """));
    }

    [Fact]
    public async Task A_bill_by_challan_takes_its_lines_marks_them_billed_and_leaves_the_stock_as_it_was()
    {
        SeedItems();
        // Seeds challan 4 of Shree Traders with one open line (IS_ACTIVE 1) of 6 pieces of item 2.
        // The stock update books those 6 before the bill is made.
        Db.Execute("""
            INSERT INTO @YEAR.T_PUR_CHLN (ID, TRANS_NO, TRANS_DATE, BOOK_ID, SUPPLIER_ID, DEPARTMENT_ID, IS_OPEN) VALUES (800, 4, CURRENT_DATE, @book, @supplier, 1, 0);
            INSERT INTO @YEAR.T_PUR_CHLN_DET (ID, PUR_CHLN_ID, SR_NO, ITEM_ID, QTY1, RATE, RATE_ON, AMOUNT, TAX1_PER, TAX2_PER, NET_AMOUNT, IS_ACTIVE)
                VALUES (801, 800, 1, 2, 6, 20, 1, 120, 9, 9, 141.60, 1);
            SELECT @YEAR.UPDATE_ITEM_STK_BAL(NULL, NULL, NULL);
            """, new { book = Account("Purchase"), supplier = Account("Shree Traders") });
        var toasts = RenderToasts();
        var page = Open<PurMst>();
        await StartOnCredit(page);
        await Press(page.Find(".pg-save"));
        // A bill with no lines is refused.
        toasts.WaitForAssertion(() => Assert.Contains("at least 1 line", toasts.Markup));

        // The third base-type option switches the bill to lines taken from challans.
        await Anew(() => page.FindAll("#radBaseType input")[2].ChangeAsync(new() { Value = "3" }));
        await Press(page.Find("#detGrid .dg-add-row"));
        // The challan-number cell button opens the picker of challan lines. The wait ends when the
        // one seeded line is listed.
        await Press(page.Find("#detGrid .dg-cell-btn[name=PUR_CHLN_NO]"));
        page.WaitForState(() => page.FindAll("#chlnDetGrid .dg-pick").Count == 1);
        await page.Find("#chlnDetGrid .dg-pick").ChangeAsync(new() { Value = true });
        await Press(page.Find(".dlg-ok"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Save Successfully.", toasts.Markup));

        Assert.Equal([(801, "4 (1)", 141.60m)], Db.Query<(int, string, decimal)>("SELECT PUR_CHLN_DET_ID, PUR_CHLN_NO, NET_AMOUNT FROM @YEAR.T_PUR_BILL_DET"));
        // The challan line that was used is set inactive.
        Assert.Equal([0], Db.Query<int>("SELECT IS_ACTIVE FROM @YEAR.T_PUR_CHLN_DET"));
        // After that, the service lists no challan lines.
        Assert.Empty(await Services.GetRequiredService<IInventory_Services>().GetPurChallanDet(0, 0));
        // Stock stays at the 6 the challan booked, because the bill adds no second movement.
        Assert.Equal([6m], Db.Query<decimal>("SELECT BAL_QTY1 FROM @YEAR.M_ITEM_STK_DET"));
    }
}
