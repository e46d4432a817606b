/*
 * Saves sales documents through their entry pages, or inserts rows into the year's tables, then
 * reads each sales report's grid, links and footer by column caption. SaveBill builds the one
 * credit sale that the bill register and price register tests start from. Debit notes, opening
 * bills and bills of other books share T_SAL_BILL with sales bills, so several tests add such rows
 * to show which ones each report leaves out. SameNumberUnderPrefixA, or direct inserts, show that
 * each document's total counts once.
 */
using zenlaFen.Pages.Reports;
using zenlaFen.Pages.Transactions;

namespace zenlaFen.Tests;

/// <summary>The sales registers, the customer summary, the sales price register and item sales.</summary>
public class SalesRegisterTests : RegisterTest
{
    /// <summary>A sales bill on credit to Krishna Stores, 5 kg of sugar and 2 soaps, with freight of 10.</summary>
    private async Task<int> SaveBill()
    {
        // Returns the ID of the only T_SAL_BILL row, so it must run on a table with no bills.
        var toasts = RenderToasts();
        var bill = Open<SaleMst>(".pg-save");
        bill.WaitForAssertion(() => Assert.Equal("1", bill.Find("#txtTRANS_CHR_no").GetAttribute("value")));
        await Set(bill.Find("#cmbPAY_TYPE"), "3");
        await Set(bill.Find("#cmbSupId"), Account("Krishna Stores").ToString());
        await Press(bill.Find("#detGrid .dg-add-row"));
        await Press(bill.Find("#detGrid .dg-add-row"));
        // Item 1 takes 5 by weight and item 2 takes 2 pieces. At rates 45 and 25, as the price
        // register shows, these come to 225 and 50.
        await Line(bill, "detGrid", 1, ("ITEM_ID", "1"), ("QTY2", "5"));
        await Line(bill, "detGrid", 2, ("ITEM_ID", "2"), ("QTY1", "2"));
        await Line(bill, "alGrid", 2, ("AL_AMT", "10"));
        await Press(bill.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Save Successfully.", toasts.Markup));
        return Db.Query<int>("SELECT ID FROM @YEAR.T_SAL_BILL").Single();
    }

    [Fact]
    public async Task The_bill_register_shows_the_round_off_and_freight_of_a_bill_and_its_lines()
    {
        SeedItems();
        int id = await SaveBill();

        var page = OpenReport<RptSaleBillRegister>();
        await Pick(page, "#cmbBOOK_IDs", Account("Sales"));
        await Load(page, 1);
        var row = Shown(page)[0];
        // 305.00 is the lines' 295.26 net plus the 10 freight less the 0.26 round off, and the
        // 275.00 total is 225 plus 50.
        Assert.Equal(("Krishna Stores", "275.00", "10.00", "-0.26", "295.26", "305.00"),
            (row["Customer"], row["Total Amount"], row["Freight (M)"], row["Round Off (M)"], row["Net Amount"], row["Total Net Amount"]));
        Assert.Equal($"sales?entryid={id}", page.Find("#rptGrid tbody a").GetAttribute("href"));

        await page.FindAll("#rptView input")[1].ChangeAsync(new());
        page.WaitForState(() => Shown(page).Count == 2);
        // In details, Sugar's 236.26 and Soap's 59.00 make up the 295.26 net.
        Assert.Equal([("Sugar", "236.26"), ("Soap", "59.00")], Shown(page).Select(r => (r["Item Name"], r["Net Amount"])));
        Assert.Equal("305.00", Footer(page)["Total Net Amount"]);
        await page.FindAll("#rptGroup input")[2].ChangeAsync(new());
        page.WaitForState(() => Groups(page).SequenceEqual(["Krishna Stores"]));
        // The area is written after the customer grouping is shown, and the area grouping picked
        // next shows it as North.
        Db.Execute("INSERT INTO @YEAR.M_AREA (ID, AREA_NAME) VALUES (1, 'North'); UPDATE @YEAR.M_ACCOUNT SET AREA_ID = 1 WHERE ACC_NAME = 'Krishna Stores'");
        await Anew(() => page.FindAll("#rptGroup input")[3].ChangeAsync(new()));
        page.WaitForState(() => Groups(page).Contains("North") && Shown(page).Count == 2);

        // A bill of another prefix with the same number: each total counts once.
        SameNumberUnderPrefixA("SAL_BILL", "VOU_TYPE, TRANS_NO, TRANS_DATE, BOOK_ID, CUSTOMER_ID, IS_OPEN");
        await Load(page, 4);
        // 805.00 is this bill's 305 plus the copy's 500.
        Assert.Equal("805.00", Footer(page)["Total Net Amount"]);
    }

    [Fact]
    public async Task The_order_register_links_each_order_to_the_order_page()
    {
        SeedItems();
        // Saves an order of 10 by weight of item 1 and 4 pieces of item 2.
        await SaveDocument<SaleOrdrMst>("#cmbSupId", "Krishna Stores", (1, "QTY2", "10"), (2, "QTY1", "4"));
        int id = Db.Query<int>("SELECT ID FROM @YEAR.T_SAL_ORDR").Single();

        var page = OpenReport<RptSaleOrdRegister>();
        await Load(page, 1);
        Assert.Equal($"salesorder?entryid={id}", page.Find("#rptGrid tbody a").GetAttribute("href"));
        Assert.Equal("591", Footer(page)["Total.Amount"]);

        // An order of another prefix with the same number and date: each total counts once.
        SameNumberUnderPrefixA("SAL_ORDR", "TRANS_NO, TRANS_DATE, BOOK_ID, CUSTOMER_ID");
        await Anew(() => page.FindAll("#rptView input")[1].ChangeAsync(new()));
        page.WaitForState(() => Shown(page).Count == 4);
        // 1,091 is the order's 591 plus the copy's 500, read in the details view where the four
        // lines show.
        Assert.Equal("1,091", Footer(page)["Total.Amount"]);
    }

    [Fact]
    public async Task The_challan_register_lists_the_lines_of_a_challan_in_details()
    {
        SeedItems();
        await SaveDocument<SalChlnMst>("#cmbSupId", "Krishna Stores", (2, "QTY1", "2"));

        // The register loads as it opens.
        var page = OpenReport<RptSaleChlnRegister>();
        // The challan of 2 soaps shows as one summary row for its customer, and its soap line
        // appears in details.
        page.WaitForState(() => Shown(page).Count == 1);
        Assert.Equal("Krishna Stores", Shown(page)[0]["Customer"]);
        await Anew(() => page.FindAll("#rptView input")[1].ChangeAsync(new()));
        page.WaitForState(() => Shown(page).Any(r => r.ContainsValue("Soap")));

        // Two challans of two books with the same number and date: each one's total counts once.
        Db.Execute("""
            INSERT INTO @YEAR.T_SAL_CHLN (ID, TRANS_NO, TRANS_DATE, BOOK_ID, CUSTOMER_ID, IS_OPEN, TOT_NET_AMT) VALUES (9001, 1, CURRENT_DATE, @sales, @party, 0, 300), (9002, 1, CURRENT_DATE, @purchase, @party, 0, 500);
            INSERT INTO @YEAR.T_SAL_CHLN_DET (ID, SAL_CHLN_ID, SR_NO, ITEM_ID, QTY1, NET_AMOUNT) VALUES (9001, 9001, 1, 1, 1, 100), (9002, 9002, 1, 1, 1, 250), (9003, 9001, 2, 2, 1, 200), (9004, 9002, 2, 2, 1, 250);
            """, new { sales = Account("Sales"), purchase = Account("Purchase"), party = Account("Krishna Stores") });
        // Five detail rows load: the saved line plus the four inserted lines of two challans
        // numbered 1 in the Sales and Purchase books. The footer must equal the sum of
        // TOT_NET_AMT, formatted without decimals.
        await Load(page, 5);
        Assert.Equal(Db.Query<decimal>("SELECT SUM(TOT_NET_AMT) FROM @YEAR.T_SAL_CHLN").Single().ToString("N0"), Footer(page)["Total.Amount"]);
    }

    [Fact]
    public async Task The_return_register_switches_between_summary_and_details()
    {
        SeedItems();
        // A sales return of 2 soaps, listed under the Supplier caption. Details brings in its soap
        // line, and summary hides it again.
        await SaveDocument<SaleReturn>("#cmbSUPPLIER_ID", "Krishna Stores", (2, "QTY1", "2"));

        // The register loads as it opens.
        var page = OpenReport<RptSalesReturn>();
        page.WaitForState(() => Shown(page).Count == 1);
        Assert.Equal("Krishna Stores", Shown(page)[0]["Supplier"]);
        await Anew(() => page.FindAll("#rptView input")[1].ChangeAsync(new()));
        page.WaitForState(() => Shown(page).Any(r => r.ContainsValue("Soap")));
        await page.FindAll("#rptView input")[0].ChangeAsync(new());
        page.WaitForState(() => Shown(page).Count == 1 && !Shown(page)[0].ContainsValue("Soap"));
    }

    [Fact]
    public async Task The_debit_note_register_lists_debit_notes()
    {
        SeedItems();
        // A debit note of one soap for Shree Traders, stored in T_SAL_BILL, whose ID feeds the
        // debitnote link.
        await SaveDocument<DebitNote>("#cmbSupId", "Shree Traders", (2, "QTY1", "1"));
        int id = Db.Query<int>("SELECT ID FROM @YEAR.T_SAL_BILL").Single();

        var page = OpenReport<RptDebitNote>();
        await Load(page, 1);
        Assert.Equal($"debitnote?entryid={id}", page.Find("#rptGrid tbody a").GetAttribute("href"));
        Assert.Equal("24", Footer(page)["Net Amount"]);
    }

    [Fact]
    public Task The_customer_summary_sums_the_bills_by_customer_month_group_item_and_area()
        => SummaryByEachView<RptPartySalSummary>("SAL_BILL", "SLBL", "CUSTOMER_ID", "Sales", "Customer");

    [Fact]
    public async Task The_price_register_lists_the_rate_of_each_bill_line_and_the_average_rate()
    {
        SeedItems();
        await SaveBill();
        // A debit note and an opening bill in the same table are no sales.
        Db.Execute("""
            INSERT INTO @YEAR.T_SAL_BILL (ID, VOU_TYPE, TRANS_NO, TRANS_DATE, BOOK_ID, CUSTOMER_ID, IS_OPEN) VALUES
                (900, 'DRNT', 1, CURRENT_DATE, @book, @party, 0), (901, 'SLBL', 9, CURRENT_DATE, @book, @party, 1);
            INSERT INTO @YEAR.T_SAL_BILL_DET (ID, SAL_BILL_ID, SR_NO, ITEM_ID, QTY2, RATE, AMOUNT) VALUES (900, 900, 1, 1, 3, 44, 132);
            """, new { book = Account("Sales"), party = Account("Krishna Stores") });

        // Only the credit sale's two lines load, because the DRNT note and the bill with IS_OPEN 1
        // stay out. The footer's 55.00 is the 275 amount divided by 5.
        var page = OpenReport<RptSalesPriceReg>();
        await Load(page, 2);
        Assert.Equal([("201", "45.00", "225.00"), ("201", "25.00", "50.00")], Shown(page).Select(r => (r["A/c. No."], r["Rate"], r["Amount"])));
        Assert.Equal(("55.00", "275.00"), (Footer(page)["Rate"], Footer(page)["Amount"]));
    }

    [Fact]
    public async Task Item_sales_are_chosen_by_pay_type_book_and_customer_and_summed_by_customer()
    {
        SeedItems();
        // Bill 1 is the only one that is SLBL, pay type 3 and in the Sales book. Bill 2 is pay
        // type 1 to Cash, bill 3 is in the Purchase book, and bill 4 is a DRNT note.
        Db.Execute("""
            INSERT INTO @YEAR.T_SAL_BILL (ID, VOU_TYPE, PAY_TYPE, TRANS_NO, TRANS_DATE, BOOK_ID, CUSTOMER_ID, TOT_NET_AMT, IS_OPEN) VALUES
                (1, 'SLBL', 3, 1, '2026-11-10', @book, @c1, 538, 0), (2, 'SLBL', 1, 2, '2026-11-11', @book, @cash, 118, 0),
                (3, 'SLBL', 3, 3, '2026-11-12', @other, @c1, 50, 0), (4, 'DRNT', 3, 1, '2026-11-12', @book, @c1, 70, 0);
            INSERT INTO @YEAR.T_SAL_BILL_DET (ID, SAL_BILL_ID, SR_NO, ITEM_ID, QTY1, QTY2, AMOUNT, NET_AMOUNT) VALUES
                (1, 1, 1, 1, 0, 10, 400, 420), (2, 1, 2, 2, 5, 0, 100, 118), (3, 2, 1, 2, 5, 0, 100, 118), (4, 3, 1, 2, 2, 0, 50, 50),
                (5, 4, 1, 2, 3, 0, 70, 70);
            """, new { book = Account("Sales"), other = Account("Purchase"), c1 = Account("Krishna Stores"), cash = Account("Cash") });

        var page = OpenReport<RptItemSales>();
        await Set(page.Find("#cmbPAY_TYPE"), "3");
        await Pick(page, "#cmbBOOK_IDs", Account("Sales"));
        await Load(page, 2);
        // These are bill 1's lines, Sugar 420 and Soap 118. The bill's 538 appears on its first
        // line only, so the footer reads 538 in both columns.
        Assert.Equal([("Sugar", "420.00", "538.00"), ("Soap", "118.00", "0.00")],
            Shown(page).Select(r => (r["Item"], r["Sales Amount"], r["Bill Amount"])));
        Assert.Equal(("538.00", "538.00"), (Footer(page)["Sales Amount"], Footer(page)["Bill Amount"]));

        // Cash with pay type 3 finds nothing, and with pay type 1 bill 2 loads.
        await Pick(page, "#cmbACC_IDs", Account("Cash"));
        await Load(page, 0);
        await Set(page.Find("#cmbPAY_TYPE"), "1");
        await Load(page, 1);
        // With both boxes cleared and pay type back at 3, the summary view grouped by book puts
        // bill 3 under Purchase and bill 1 under Sales, and the DRNT note still stays out.
        await Pick(page, "#cmbACC_IDs");
        await Pick(page, "#cmbBOOK_IDs");
        await Set(page.Find("#cmbPAY_TYPE"), "3");
        await page.FindAll("#rptView input")[0].ChangeAsync(new());
        await Anew(() => page.FindAll("#rptGroup input")[0].ChangeAsync(new()));
        page.WaitForState(() => Groups(page).SequenceEqual(["Purchase", "Sales"]) && page.Find(".rpt-load").GetAttribute("disabled") == null);
        Assert.Equal([("Krishna Stores", "50.00"), ("Krishna Stores", "538.00")], Shown(page).Select(r => (r["Customer"], r["Sales Amount"])));
    }
}
