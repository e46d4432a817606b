/*
 * Saves purchase documents through their entry pages, or writes rows straight into the year's
 * tables, then reads each purchase register's grid by column caption. The tests check totals,
 * drill-down links, the views switched by the #rptView radios, grouping by the #rptGroup radios,
 * and filters by book, date and item category. Several tests add an A-prefixed copy of a document
 * with SameNumberUnderPrefixA to show that each document's total counts once in the footer.
 * Purchase returns, and the return register, read rows of T_SAL_BILL.
 */
using zenlaFen.Pages.Reports;
using zenlaFen.Pages.Transactions;

namespace zenlaFen.Tests;

/// <summary>The purchase registers and the supplier summary, on documents saved through their pages.</summary>
public class PurchaseRegisterTests : RegisterTest
{
    [Fact]
    public async Task The_bill_register_shows_a_bill_with_its_add_less_columns_its_lines_and_groups_and_filters_by_book_and_date()
    {
        SeedItems();
        var toasts = RenderToasts();
        var bill = Open<PurMst>();
        await Press(bill.Find(".pg-add"));
        // Pay type 3 and a supplier, then 12.5 of item 1 by weight and 3 pieces of item 2. Row 2
        // of alGrid takes an add-less amount of 10.
        await Set(bill.Find("#cmbPAY_TYPE"), "3");
        await Set(bill.Find("#cmbSUPPLIER_ID"), Account("Shree Traders").ToString());
        await Press(bill.Find("#detGrid .dg-add-row"));
        await Press(bill.Find("#detGrid .dg-add-row"));
        await Line(bill, "detGrid", 1, ("ITEM_ID", "1"), ("QTY2", "12.5"));
        await Line(bill, "detGrid", 2, ("ITEM_ID", "2"), ("QTY1", "3"));
        await Line(bill, "alGrid", 2, ("AL_AMT", "10"));
        await Press(bill.Find(".pg-save"));
        toasts.WaitForAssertion(() => Assert.Contains("Entry Save Successfully.", toasts.Markup));
        // The received amount is written to the table directly, so the Received Amount column
        // shows 100 although the page never entered it.
        Db.Execute("UPDATE @YEAR.T_PUR_BILL SET RCVD_AMOUNT = 100");
        int id = Db.Query<int>("SELECT ID FROM @YEAR.T_PUR_BILL").Single();

        var page = OpenReport<RptPurBillRegister>();
        await Pick(page, "#cmbBOOK_IDs", Account("Purchase"));
        await Load(page, 1);
        var row = Shown(page)[0];
        // 606.00 is the 605.80 net plus the 0.20 round off, and 605.80 is the lines' 595.80 plus
        // the 10 freight.
        Assert.Equal(("Shree Traders", "560.00", "17.90", "0.20", "10.00", "605.80", "606.00", "100"),
            (row["Supplier"], row["Total Amount"], row["CGST"], row["Round Off (M)"], row["Freight (M)"], row["Net Amount"],
             row["Total Net Amount"], row["Received Amount"]));
        Assert.Equal($"purchase?entryid={id}", page.Find("#rptGrid tbody a").GetAttribute("href"));
        Assert.Equal(("1", "606.00"), (Footer(page)["Bill No."], Footer(page)["Total Net Amount"]));

        // The second #rptView radio switches to details, with one row per line and the bill's
        // total net shown on its first line only.
        await page.FindAll("#rptView input")[1].ChangeAsync(new());
        page.WaitForState(() => Shown(page).Count == 2);
        Assert.Equal([("Sugar", "525.00", "606.00"), ("Soap", "70.80", "")],
            Shown(page).Select(r => (r["Item Name"], r["Net Amount"], r["Total Net Amount"])));
        Assert.Equal(("595.80", "606.00"), (Footer(page)["Net Amount"], Footer(page)["Total Net Amount"]));

        // The third #rptGroup radio groups by supplier, and the Supplier column is then dropped
        // from the grid.
        await page.FindAll("#rptGroup input")[2].ChangeAsync(new());
        page.WaitForState(() => Groups(page).SequenceEqual(["Shree Traders"]));
        Assert.DoesNotContain("Supplier", page.FindAll("#rptGrid thead th").Select(th => th.TextContent));

        // The Sales book finds nothing, and Pick with no values clears the box before the next
        // load.
        await Pick(page, "#cmbBOOK_IDs", Account("Sales"));
        await Load(page, 0);
        await Pick(page, "#cmbBOOK_IDs");

        // A bill of another prefix with the same number: each total counts once.
        SameNumberUnderPrefixA("PUR_BILL", "VOU_TYPE, TRANS_NO, TRANS_DATE, BOOK_ID, SUPPLIER_ID, IS_OPEN");
        await Load(page, 4);
        // 1,106.00 is this bill's 606 plus the copy's 500, each counted once across the four
        // detail rows.
        Assert.Equal("1,106.00", Footer(page)["Total Net Amount"]);
        // A range from tomorrow to the day after leaves today's bills out, so nothing loads.
        await Set(page.Find("#txtInftDate"), DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"));
        await Set(page.Find("#txtInftDate_to"), DateTime.Today.AddDays(2).ToString("yyyy-MM-dd"));
        await Load(page, 0);
    }

    [Fact]
    public async Task The_bill_register_groups_the_details_by_the_supplier_area()
    {
        SeedItems();
        // Writes a bill with one soap line straight into the tables, with its supplier placed in
        // area North.
        Db.Execute("""
            INSERT INTO @YEAR.M_AREA (ID, AREA_NAME) VALUES (1, 'North');
            UPDATE @YEAR.M_ACCOUNT SET AREA_ID = 1 WHERE ACC_NAME = 'Shree Traders';
            INSERT INTO @YEAR.T_PUR_BILL (ID, VOU_TYPE, TRANS_NO, TRANS_DATE, BOOK_ID, SUPPLIER_ID, IS_OPEN) VALUES (1, 'PRBL', 1, CURRENT_DATE, @book, @party, 0);
            INSERT INTO @YEAR.T_PUR_BILL_DET (ID, PUR_BILL_ID, SR_NO, ITEM_ID, QTY1, AMOUNT, NET_AMOUNT) VALUES (1, 1, 1, 2, 5, 100, 118);
            """, new { book = Account("Purchase"), party = Account("Shree Traders") });
        var page = OpenReport<RptPurBillRegister>();
        await page.FindAll("#rptView input")[1].ChangeAsync(new());
        page.WaitForState(() => Shown(page).Count == 1 && page.Find(".rpt-load").GetAttribute("disabled") == null);
        // The fourth #rptGroup radio groups the details by the supplier's area, giving one North
        // group over the single line.
        await Anew(() => page.FindAll("#rptGroup input")[3].ChangeAsync(new()));
        page.WaitForState(() => Groups(page).SequenceEqual(["North"]) && Shown(page).Count == 1);
    }

    [Fact]
    public async Task The_challan_register_filters_by_the_category_of_the_item()
    {
        SeedItems();
        // Item 2 moves into category 2. Of the two challans, each with one line, only the second
        // holds an item of that category.
        Db.Execute("""
            INSERT INTO @YEAR.M_ITEM_GROUP (ID, GROUP_CODE, ITEM_GROUP, IS_ACTIVE) VALUES (2, 'T', 'Toiletry', 1);
            UPDATE @YEAR.M_ITEM SET GROUP_ID = 2 WHERE ID = 2;
            INSERT INTO @YEAR.T_PUR_CHLN (ID, TRANS_NO, TRANS_DATE, BOOK_ID, SUPPLIER_ID, IS_OPEN) VALUES (1, 1, CURRENT_DATE, @book, @party, 0), (2, 2, CURRENT_DATE, @book, @party, 0);
            INSERT INTO @YEAR.T_PUR_CHLN_DET (ID, PUR_CHLN_ID, SR_NO, ITEM_ID, QTY1, QTY2) VALUES (1, 1, 1, 1, 0, 10), (2, 2, 1, 2, 5, 0);
            """, new { book = Account("Purchase"), party = Account("Shree Traders") });
        var page = OpenReport<RptPurChlnRegister>("#cmbITEM_GRP_IDs option");
        page.WaitForState(() => Shown(page).Count == 2);
        // Picking category 2 leaves one row, the soap, and switching back to summary still finds
        // that one challan.
        await Pick(page, "#cmbITEM_GRP_IDs", 2);
        await Load(page, 1);
        Assert.Equal("Soap", Shown(page)[0]["Item Name"]);
        await Anew(() => page.FindAll("#rptView input")[0].ChangeAsync(new()));
        await Load(page, 1);
    }

    [Fact]
    public async Task The_return_register_takes_the_totals_of_each_return_once_in_details()
    {
        SeedItems();
        // Two purchase returns stored in T_SAL_BILL as PRBLR, with three lines between them. Only
        // the first return has a less entry, of 0.40.
        Db.Execute("""
            INSERT INTO @YEAR.T_SAL_BILL (ID, VOU_TYPE, TRANS_NO, TRANS_DATE, BOOK_ID, CUSTOMER_ID, TOT_NET_AMT, IS_OPEN) VALUES
                (1, 'PRBLR', 1, CURRENT_DATE, @book, @party, 236, 0), (2, 'PRBLR', 2, CURRENT_DATE, @book, @party, 60, 0);
            INSERT INTO @YEAR.T_SAL_BILL_DET (ID, SAL_BILL_ID, SR_NO, ITEM_ID, QTY1, AMOUNT, NET_AMOUNT) VALUES (1, 1, 1, 2, 4, 80, 94.40), (2, 1, 2, 2, 6, 120, 141.60), (3, 2, 1, 2, 2, 50, 60);
            INSERT INTO @YEAR.T_SAL_BILL_DET_AL (ID, SAL_BILL_ID, SR_NO, AL_TYPE, AL_AMT) VALUES (1, 1, 1, '-', 0.40);
            """, new { book = Account("Purchase"), party = Account("Shree Traders") });
        var page = OpenReport<RptPurchaseReturn>();
        await page.FindAll("#rptView input")[1].ChangeAsync(new());
        await Load(page, 3);
        // 24.67 matches the lines' net amounts, 296, over their 12 pieces. The -0.40 round off
        // appears once, although the first return has two lines.
        Assert.Equal(("24.67", "-0.40"), (Footer(page)["Rate"], Footer(page)["Round"]));
    }

    [Fact]
    public async Task The_order_register_counts_each_order_once_in_its_footer_and_shows_the_average_rate()
    {
        SeedItems();
        // Saves one order of 10 by weight of item 1 and 5 pieces of item 2, whose net comes to 538
        // as in the order page tests.
        await SaveDocument<PurOrdrMst>("#cmbSupId", "Shree Traders", (1, "QTY2", "10"), (2, "QTY1", "5"));
        int id = Db.Query<int>("SELECT ID FROM @YEAR.T_PUR_ORDR").Single();

        // The register loads as it opens.
        var page = OpenReport<RptPurOrdrRegister>();
        page.WaitForState(() => Shown(page).Count == 1);
        Assert.Equal($"purchaseorder?entryid={id}", page.Find("#rptGrid tbody a").GetAttribute("href"));
        await page.FindAll("#rptView input")[1].ChangeAsync(new());
        page.WaitForState(() => Shown(page).Count == 2);
        Assert.Equal(["Sugar", "Soap"], Shown(page).Select(r => r["Item Name"]));
        // The details footer shows the 538 net, and the asserted 53.80 is 538 divided by 10.
        Assert.Equal(("538.00", "53.80"), (Footer(page)["Net Amount"], Footer(page)["Rate"]));

        // An order of another prefix with the same number and date: each total counts once.
        SameNumberUnderPrefixA("PUR_ORDR", "TRANS_NO, TRANS_DATE, BOOK_ID, SUPPLIER_ID");
        await Load(page, 4);
        // The expected total is the table's own sum, formatted without decimals, so the copy's 500
        // must be added exactly once.
        Assert.Equal(Db.Query<decimal>("SELECT SUM(TOT_NET_AMT) FROM @YEAR.T_PUR_ORDR").Single().ToString("N0"), Footer(page)["Total.Amount"]);
    }

    [Fact]
    public async Task The_challan_register_groups_by_book_and_in_details_by_challan()
    {
        SeedItems();
        // Saves one challan of 5 pieces of item 2, whose net is 118.
        await SaveDocument<PurChlnMst>("#cmbSUPPLIER_ID", "Shree Traders", (2, "QTY1", "5"));

        // The register loads as it opens, in its starting view, Details.
        var page = OpenReport<RptPurChlnRegister>();
        // Details groups first by book, then by challan under a header that starts with the
        // supplier's name.
        page.WaitForState(() => Groups(page).Count == 2 && Shown(page).Count == 1);
        Assert.Equal("Purchase", Groups(page)[0]);
        Assert.StartsWith("Shree Traders - ", Groups(page)[1]);
        Assert.Equal(("Soap", "118.00"), (Shown(page)[0]["Item Name"], Shown(page)[0]["Net Amount"]));
        await Anew(() => page.FindAll("#rptView input")[0].ChangeAsync(new()));
        page.WaitForState(() => Groups(page).SequenceEqual(["Purchase"]) && Shown(page).Count == 1);
        // Summary keeps only the book grouping, with one row per challan.
        Assert.Equal(("Shree Traders", "118", "5"), (Shown(page)[0]["Supplier"], Shown(page)[0]["Net Amount"], Footer(page)["Total Piece"]));
    }

    [Fact]
    public async Task The_return_register_lists_purchase_returns()
    {
        SeedItems();
        // The saved purchase return lands in T_SAL_BILL, and its ID feeds the purchasereturn link.
        await SaveDocument<PurReturn>("#cmbSupId", "Shree Traders", (2, "QTY1", "4"));
        int id = Db.Query<int>("SELECT ID FROM @YEAR.T_SAL_BILL").Single();

        var page = OpenReport<RptPurchaseReturn>();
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
        // A credit note of 2 soaps for Krishna Stores. Summary shows one row by supplier, details
        // brings in the soap line, and summary hides it again.
        await SaveDocument<CreditNote>("#cmbSUPPLIER_ID", "Krishna Stores", (2, "QTY1", "2"));

        // The register loads as it opens.
        var page = OpenReport<RptCreditNote>();
        page.WaitForState(() => Shown(page).Count == 1);
        Assert.Equal("Krishna Stores", Shown(page)[0]["Supplier"]);
        await Anew(() => page.FindAll("#rptView input")[1].ChangeAsync(new()));
        page.WaitForState(() => Shown(page).Any(r => r.ContainsValue("Soap")));
        await page.FindAll("#rptView input")[0].ChangeAsync(new());
        page.WaitForState(() => Shown(page).Count == 1 && !Shown(page)[0].ContainsValue("Soap"));
    }

    [Fact]
    public Task The_supplier_summary_sums_the_bills_by_supplier_month_group_item_and_area()
        => SummaryByEachView<RptPartyPurSummary>("PUR_BILL", "PRBL", "SUPPLIER_ID", "Purchase", "Supplier");
}
