/*
 * Drives the purchase challan page PurChlnMst from a seeded purchase order through save, print and
 * delete. At each step it checks the stored challan, its lines, the order lines' active flag and
 * the stock balance. Order lines picked in the dialog become challan lines and are closed on the
 * order; deleting the challan opens them again.
 */
using OfficeOpenXml;
using zenlaFen.Model;
using zenlaFen.Pages.Transactions;

namespace zenlaFen.Tests;

/// <summary>Purchase challans (/purchasechallan): goods received by hand or from order lines.</summary>
public class PurchaseChallanTests : PageTest
{
    /// <summary>Order 1 of the supplier: 10 kg of sugar at 40 and 5 soaps at 20.</summary>
    private void SeedOrder() => Db.Execute("""
        INSERT INTO @YEAR.T_PUR_ORDR (ID, TRANS_NO, TRANS_DATE, BOOK_ID, SUPPLIER_ID, IS_OPEN) VALUES (900, 1, CURRENT_DATE, @book, @supplier, 0);
        INSERT INTO @YEAR.T_PUR_ORDR_DET (ID, PUR_ORDR_ID, SR_NO, ITEM_GRP_ID, ITEM_ID, QTY1, QTY2, RATE, RATE_ON, AMOUNT, IS_ACTIVE)
            VALUES (901, 900, 1, 1, 1, 0, 10, 40, 2, 400, 1), (902, 900, 2, 1, 2, 5, 0, 20, 1, 100, 1);
        """, new { book = Account("Purchase"), supplier = Account("Shree Traders") });

    [Fact]
    public async Task A_challan_takes_order_lines_moves_stock_prints_and_is_deleted()
    {
        SeedItems();
        SeedOrder();
        var toasts = RenderToasts();
        var page = Open<PurChlnMst>();
        await Press(page.Find(".pg-add"));
        await Set(page.Find("#cmbSUPPLIER_ID"), Account("Shree Traders").ToString());
        // The second base-type option takes lines from purchase orders, and the saved challan
        // records this as BASE_BY 2.
        await Anew(() => page.FindAll("#radBaseType input")[1].ChangeAsync(new() { Value = "2" }));
        await Press(page.Find("#detGrid .dg-cell-btn[name=PUR_ORDR_NO]"));
        page.WaitForState(() => page.FindAll(".dg-pick").Count == 2);
        // Each order line is labelled by order number and, in brackets, line number.
        Assert.Equal(["1 (1)", "1 (2)"], page.FindAll("#ordDetGrid tbody tr").Select(tr => tr.Children[1].TextContent));
        for (int i = 0; i < 2; i++)
            await page.FindAll(".dg-pick")[i].ChangeAsync(new() { Value = true });
        await Press(page.Find(".dlg-ok"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Save Successfully.", toasts.Markup));

        var challan = Db.Query<T_PUR_CHLN>("SELECT * FROM @YEAR.T_PUR_CHLN").Single();
        // TOT_QTY1 takes the 5 soaps and TOT_QTY2 the 10 kg of sugar. The net of 538 is 420 plus
        // 118.
        Assert.Equal((2, 5m, 10m, 538m), ((int)challan.BASE_BY, challan.TOT_QTY1, challan.TOT_QTY2, challan.TOT_NET_AMT));
        // Each line's net adds tax to the order amount: 400 becomes 420 and 100 becomes 118. Each
        // line keeps the id of its order line.
        Assert.Equal([("1 (1)", 901, 420m), ("1 (2)", 902, 118m)],
            Db.Query<(string, int, decimal)>("SELECT PUR_ORDR_NO, PUR_ORDR_DET_ID, NET_AMOUNT FROM @YEAR.T_PUR_CHLN_DET ORDER BY SR_NO"));
        // Both order lines are closed once the challan uses them.
        Assert.Equal([0, 0], Db.Query<int>("SELECT IS_ACTIVE FROM @YEAR.T_PUR_ORDR_DET"));
        // Sugar's 10 is booked in the weight column and soap's 5 in the piece column.
        Assert.Equal([(1, (decimal?)null, 10m), (2, 5m, 0m)],
            Db.Query<(int, decimal?, decimal)>("SELECT ITEM_ID, BAL_QTY1, BAL_QTY2 FROM @YEAR.M_ITEM_STK_DET ORDER BY ITEM_ID"));

        await Press(page.WaitForElement(".pg-print"));
        await Press(page.Find("#btnSave"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Print Successfully.", toasts.Markup));
        var print = JSInterop.VerifyInvoke("excelForPrint");
        // The first argument of the call is the file name of the download.
        Assert.Equal("PurchaseChallan.xlsx", print.Arguments[0]);
        using (var book = new ExcelPackage(new MemoryStream(Convert.FromBase64String((string)print.Arguments[1]!))))
        {
            var sheet = book.Workbook.Worksheets.Single();
            int Col(string name) => Enumerable.Range(1, sheet.Dimension.Columns).First(c => sheet.Cells[1, c].Text == name);
            Assert.Equal(["Sugar", "Soap"], new[] { 2, 3 }.Select(r => sheet.Cells[r, Col("ITEM_NAME")].Text));
            // The amount in words spells out the net of 538.
            Assert.Equal("Rupees Five Hundred Thirty Eight Only.", sheet.Cells[2, Col("TOT_AMT_IN_WORDS")].Text);
        }

        await Press(page.Find(".pg-delete"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Delete Successfully.", toasts.Markup));
        Assert.Empty(Db.Query<int>("SELECT ID FROM @YEAR.T_PUR_CHLN UNION ALL SELECT ID FROM @YEAR.T_PUR_CHLN_DET UNION ALL SELECT ID FROM @YEAR.M_ITEM_STK_DET"));
        // Deleting the challan opens both order lines again.
        Assert.Equal([1, 1], Db.Query<int>("SELECT IS_ACTIVE FROM @YEAR.T_PUR_ORDR_DET"));
    }
}
