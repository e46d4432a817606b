/*
 * Tests three pages. The purchase return page saves into the sales bill table, while the sales
 * return and credit note pages save into the purchase bill table. Each test seeds items and stock
 * with SQL, fills a page or calls SaveDocument, then checks the saved voucher, the stock balance
 * and the journal rows. The credit note test also walks through the page's modes: add, cancel back
 * to the saved note, edit, a cancelled edit, a refused duplicate number and delete.
 */
using zenlaFen.Model;
using zenlaFen.Pages.Transactions;

namespace zenlaFen.Tests;

/// <summary>Purchase returns (/purchasereturn, kept in T_SAL_BILL) and credit notes (/creditnote, in T_PUR_BILL).</summary>
public class ReturnAndNoteTests : PageTest
{
    [Fact]
    public async Task A_purchase_return_takes_goods_out_of_stock_posts_prints_and_is_deleted()
    {
        SeedItems();
        // Seeds an opening stock of 10 of item 2, booked into the balance so the return has goods
        // to take out.
        Db.Execute("INSERT INTO @YEAR.M_ITEM_OPEN_STOCK (DEPT_ID, ITEM_ID, OPEN_QTY1) VALUES (1, 2, 10); SELECT @YEAR.UPDATE_ITEM_STK_BAL(2, NULL, NULL);");
        var toasts = RenderToasts();
        var page = Open<PurReturn>();
        await Press(page.Find(".pg-add"));
        await Set(page.Find("#cmbPAY_TYPE"), "3");
        await Set(page.Find("#cmbSupId"), Account("Shree Traders").ToString());
        await Press(page.Find("#detGrid .dg-add-row"));
        await Line(page, "detGrid", 1, ("ITEM_ID", "2"), ("QTY1", "4"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Save Successfully.", toasts.Markup));

        var bill = Db.Query<T_SAL_BILL>("SELECT * FROM @YEAR.T_SAL_BILL").Single();
        // The supplier is stored in CUSTOMER_ID, and the voucher type is PRBLR.
        Assert.Equal(("PRBLR", Account("Shree Traders"), 80m, 94m), (bill.VOU_TYPE, bill.CUSTOMER_ID, bill.TOT_AMT, bill.TOT_NET_AMT));
        // The 10 in stock less the 4 returned leaves 6.
        Assert.Equal([6m], Db.Query<decimal>("SELECT SUM(BAL_QTY1) FROM @YEAR.M_ITEM_STK_DET"));
        // The journal is the reverse of a purchase: the supplier is debited and the Purchase book
        // credited by the net of 94.
        Assert.Equal([(Account("Shree Traders"), 94m), (Account("Purchase"), -94m)], Db.Query<(short, decimal)>("SELECT ACC_ID, AMOUNT FROM @YEAR.T_ACC_JRNL ORDER BY AMOUNT DESC"));

        // The page starts the next return at once: Cancel shows the one saved.
        page.WaitForAssertion(() => Assert.Equal("2", page.Find("#txtTRANS_CHR_no").GetAttribute("value")));
        // Cancel leaves return 2, which was started but not saved, and shows return 1.
        await Press(page.WaitForElement(".pg-cancel"));
        page.WaitForAssertion(() => Assert.Equal("1", page.Find("#txtTRANS_CHR_no").GetAttribute("value")));
        await Press(page.WaitForElement(".pg-print"));
        await Press(page.Find("#btnDownload"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Print Successfully.", toasts.Markup));
        Assert.Equal("PurchaseReturn.xlsx", JSInterop.VerifyInvoke("excelForPrint").Arguments[0]);

        await Press(page.Find(".pg-delete"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Delete Successfully.", toasts.Markup));
        // Deleting the return puts the 4 back, restoring the opening 10.
        Assert.Equal([10m], Db.Query<decimal>("SELECT SUM(BAL_QTY1) FROM @YEAR.M_ITEM_STK_DET"));
        Assert.Empty(Db.Query<int>("SELECT ID FROM @YEAR.T_SAL_BILL UNION ALL SELECT ID FROM @YEAR.T_ACC_JRNL"));
    }

    [Fact]
    public async Task A_return_moves_the_stock_of_the_department_the_pages_start_with()
    {
        SeedItems();
        Db.Execute("INSERT INTO @YEAR.M_ITEM_OPEN_STOCK (DEPT_ID, ITEM_ID, OPEN_QTY1) VALUES (1, 2, 20); SELECT @YEAR.UPDATE_ITEM_STK_BAL(2, NULL, NULL);");
        // Saves a sales return of 3 pieces of item 2 from Krishna Stores through the shared
        // helper.
        await SaveDocument<SaleReturn>("#cmbSUPPLIER_ID", "Krishna Stores", (2, "QTY1", "3"));
        // Stock rises from 20 to 23 in department 1, the department where the opening stock was
        // seeded.
        Assert.Equal([((short)1, 23m)], Db.Query<(short, decimal)>("SELECT DEPT_ID, BAL_QTY1 FROM @YEAR.M_ITEM_STK_DET"));
    }

    [Fact]
    public async Task A_return_from_the_company_state_takes_cgst_and_sgst_and_one_from_another_state_igst()
    {
        SeedItems();
        // Adds a customer with STATE_ID 27.
        Db.Execute("INSERT INTO @YEAR.M_ACCOUNT (ACC_CODE, ACC_NAME, ACC_TYPE_IDs, STATE_ID) VALUES ('202', 'Mumbai Mart', '1', 27)");
        await SaveDocument<SaleReturn>("#cmbSUPPLIER_ID", "Krishna Stores", (2, "QTY1", "2"));
        await SaveDocument<SaleReturn>("#cmbSUPPLIER_ID", "Mumbai Mart", (2, "QTY1", "2"));
        // The same 2 pieces give 3.6 each of CGST and SGST for Krishna Stores, and 7.2 of IGST
        // (both halves together) for Mumbai Mart. Both returns are stored in T_PUR_BILL in the
        // order they were saved.
        Assert.Equal([(3.6m, 3.6m, 0m), (0m, 0m, 7.2m)], Db.Query<(decimal, decimal, decimal)>("SELECT TOT_TAX1, TOT_TAX2, TOT_TAX3 FROM @YEAR.T_PUR_BILL ORDER BY ID"));
    }

    [Fact]
    public async Task A_credit_note_is_added_edited_refused_a_used_number_and_deleted()
    {
        SeedItems();
        var toasts = RenderToasts();
        var page = Open<CreditNote>();
        await Press(page.Find(".pg-add"));
        await Set(page.Find("#cmbPAY_TYPE"), "3");
        await Set(page.Find("#cmbSUPPLIER_ID"), Account("Krishna Stores").ToString());
        await Press(page.Find("#detGrid .dg-add-row"));
        await Line(page, "detGrid", 1, ("ITEM_ID", "2"), ("QTY1", "2"));
        await Line(page, "alGrid", 2, ("AL_AMT", "10"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Save Successfully.", toasts.Markup));
        var note = Db.Query<T_PUR_BILL>("SELECT * FROM @YEAR.T_PUR_BILL").Single();
        // The first CRNT voucher gets number 1, and the net includes the freight row.
        Assert.Equal(("CRNT", Account("Krishna Stores"), 1, 57m), (note.VOU_TYPE, note.SUPPLIER_ID, note.TRANS_NO, note.TOT_NET_AMT));
        // The credit note adds its 2 pieces to stock, which started with none.
        Assert.Equal([2m], Db.Query<decimal>("SELECT BAL_QTY1 FROM @YEAR.M_ITEM_STK_DET"));

        // The page stays in Add mode after an add: Cancel shows the note saved.
        await Press(page.WaitForElement(".pg-cancel"));
        await Task.Delay(500); // the page reads the note back in the background
        await Press(page.WaitForElement(".pg-edit"));
        await Line(page, "detGrid", 1, ("QTY1", "3"));
        await Press(page.Find(".pg-save"));
        // Editing the quantity to 3 sets the stock balance to 3 rather than adding the 3 to the
        // earlier 2.
        page.WaitForAssertion(() => Assert.Equal([3m], Db.Query<decimal>("SELECT BAL_QTY1 FROM @YEAR.M_ITEM_STK_DET")));

        // A cancelled edit shows the saved line again.
        await Press(page.WaitForElement(".pg-edit"));
        await Line(page, "detGrid", 1, ("QTY1", "5"));
        await Press(page.Find(".pg-cancel"));
        // The grid shows 3 again, not the 5 typed before Cancel.
        page.WaitForAssertion(() => Assert.Contains(page.FindAll("#detGrid tbody td"), td => td.TextContent == "3"));

        await Press(page.WaitForElement(".pg-add"));
        await Set(page.Find("#cmbPAY_TYPE"), "3");
        await Set(page.Find("#cmbSUPPLIER_ID"), Account("Krishna Stores").ToString());
        await Press(page.Find("#detGrid .dg-add-row"));
        await Line(page, "detGrid", 1, ("ITEM_ID", "2"), ("QTY1", "1"));
        // Forcing number 1, which the saved note already uses, makes the save fail.
        await Set(page.Find("#txtTRANS_CHR_no"), "1");
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("already exist!", toasts.Markup));
        await Press(page.Find(".pg-cancel"));
        // Cancelling the refused add returns to the saved note with its quantity of 3.
        page.WaitForAssertion(() => Assert.Contains(page.FindAll("#detGrid tbody td"), td => td.TextContent == "3"));

        await Press(page.WaitForElement(".pg-delete"));
        await Press(page.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Delete Successfully.", toasts.Markup));
        // Deleting the note also removes its stock row.
        Assert.Empty(Db.Query<int>("SELECT ID FROM @YEAR.T_PUR_BILL UNION ALL SELECT ID FROM @YEAR.M_ITEM_STK_DET"));
    }
}
